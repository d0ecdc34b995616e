/// <summary>
/// 0 plays for every owner.
/// </summary>
public enum EffectPlayType
{
	Player = 1,
	Mob,
	PlayerAndMob
}
