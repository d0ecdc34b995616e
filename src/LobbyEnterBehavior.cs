/// <summary>
/// What the lobby opens on entry, kept in SharedData.lobbyEnterBehavior.
/// </summary>
public enum LobbyEnterBehavior
{
	None,
	Dungeon,
	Dungeon_Replay,
	Dungeon_Next,
	Dungeon_Prev,
	Survivor,
	Survivor_Replay,
	Boss,
	PvP,
	UserInfo,
	Manage,
	Shop
}
