/// <summary>
/// Five attack kinds numbered 0 to 4; None is the default.
/// </summary>
public enum AttackType
{
	None,
	Attack,
	Defense,
	Complex,
	Support
}
