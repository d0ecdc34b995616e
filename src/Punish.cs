/// <summary>
/// Ban kinds that PunishData keeps an end time for; None is 0.
/// </summary>
public enum Punish
{
	None,
	Login,
	ZeroProfit,
	SurvivalPlay,
	PVPPlay,
	PVPNewbiePlay,
	BossPlay,
	SurvivalRanking,
	PVPRanking,
	PVPNewbieRanking,
	BossRanking
}
