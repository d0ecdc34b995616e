/// <summary>
/// Values are the "mode" numbers of the boss-rate data (key bosstype + mode * 10000). The story
/// stage mode is spelled several ways by its callers; the other names are aliases of Normal.
/// </summary>
public enum GameMode
{
	Normal,
	Survivor,
	PvP,
	Boss,
	Hell,
	Main = Normal,
	Stage = Normal,
	Story = Normal,
	PvE = Normal,
	Adventure = Normal
}
