/// <summary>
/// Lobby screens, with None at 0, Main at 1 and UserMonsterInfo at 15.
/// </summary>
public enum LobbyScene
{
    None,
    Main,
    Dungeon,
    Games,
    Ready,
    Shop,
    Enchant,
    Manage,
    Friend,
    UserInfo,
    History,
    GameMode,
    Setting,
    Mission,
    Message,
    UserMonsterInfo
}
