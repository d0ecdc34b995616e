/// <summary>
/// GUEST is 0, the stored LOGIN_PLATFORM default.
/// </summary>
public enum LoginPlatform
{
	GUEST,
	OPEN,
	GAMECENTER,
	GOOGLEPLAY
}
