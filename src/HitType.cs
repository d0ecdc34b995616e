/// <summary>
/// Reactions held in HitData.hitType; None (0) is the default.
/// </summary>
public enum HitType
{
	None,
	Weak,
	ForcedWeak,
	KnockBack
}
