/// <summary>
/// Three targeting values; None, being 0, is an unset field's default.
/// </summary>
public enum MultiTargetType
{
	None,
	Target,
	Player
}
