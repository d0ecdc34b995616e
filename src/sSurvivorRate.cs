/// <summary>
/// A struct: LoadSurvivorRateData adds a copy to its table and then resets the same local.
/// </summary>
public struct sSurvivorRate
{
	public float init;
	public float interval;
	public float theme;
}
