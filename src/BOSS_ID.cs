/// <summary>
/// Names only NONE, value 0, which is also the default.
/// </summary>
public enum BOSS_ID
{
	NONE
}
