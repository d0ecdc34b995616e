/// <summary>
/// Names three strategies, valued 0 to 2 in declaration order.
/// </summary>
public enum StrategyType
{
	Attack,
	Defense,
	Support
}
