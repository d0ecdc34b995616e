/// <summary>
/// Ids of lobbyBgData.txt; Default (0) takes the file's current background.
/// </summary>
public enum LobbyBg
{
	Default,
	Christmas,
	WHITE_WALL
}
