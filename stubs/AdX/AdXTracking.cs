// Stand-in for the AdX install-tracking plugin: nothing is reported.
public static class AdXTracking
{
	public static void reportAppOpen(string clientId, string appleId)
	{
	}

	public static void SendAdXEvent(string clientId, string eventName, string data, string currency)
	{
	}
}
