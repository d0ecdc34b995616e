/// <summary>
/// Five boss attack kinds, Normal (0) to Wide (4); Normal is default.
/// </summary>
public enum BossAttackType
{
	Normal,
	Ground,
	Object,
	Recall,
	Wide
}
