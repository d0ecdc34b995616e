/// <summary>
/// Type 0 is an empty ability line.
/// </summary>
public enum EquipAbilityType
{
	ATK = 1,
	DEF,
	HP,
	CRI,
	ATKSPEED,
	CRIDAMAGE,
	DODGE,
	TENACITY,
	PENETRATION,
	ATK_RATE,
	DEF_RATE,
	HP_RATE,
	ALL,
	MOVESPEED,
	PASSIVE
}
