// Stand-in for the Crittercism crash-reporting plugin: nothing is reported.
public static class CrittercismAndroid
{
	public static void Init(string appID, bool delaySendingAppLoad, bool shouldCollectLogcat, string customVersionName)
	{
	}

	public static void LeaveBreadcrumb(string breadcrumb)
	{
	}

	public static void SetMetadata(string[] keys, string[] values)
	{
	}

	public static void SetUsername(string username)
	{
	}
}
