/// <summary>
/// 1 to 5 are the dynamic types picked at random; the rest are the static ones of each strategy.
/// </summary>
public enum TargetingType
{
	Off,
	Closest,
	HighHP,
	HighHPRate,
	LowHP,
	LowHPRate,
	HighAtk,
	HighDef,
	HighMaxHP,
	LowAtk,
	LowDef,
	LowMaxHP
}
