// Stand-in for the OtherLevels push and analytics plugin: nothing is reported.
public static class OtherLevelsSDK
{
	public static void SetTrackingID(string trackingId)
	{
	}
}
