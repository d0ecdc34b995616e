/// <summary>
/// 0 keeps the effect's own height.
/// </summary>
public enum EffectBaseY
{
	Center = 1,
	Top
}
