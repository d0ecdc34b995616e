/// <summary>
/// Mode screen order: panel index, and reward ids id / 100000 - 1.
/// </summary>
public enum GAME_MODE
{
	SURVIVOR,
	PVP,
	PVPNEWBIE,
	BOSS,
	GUILDBATTLE,
	VALENTINE_SEND,
	VALENTINE_RCV
}
