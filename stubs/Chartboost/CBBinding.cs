// Stand-in for the Chartboost ads SDK's CBBinding: no ads are ever shown.
namespace Chartboost
{
	public static class CBBinding
	{
		public static void init(string appId, string appSignature)
		{
		}

		public static void showInterstitial(string location)
		{
		}

		// No ad is on screen, so the back key is never taken by an ad.
		public static bool onBackPressed()
		{
			return false;
		}

		public static void pause(bool paused)
		{
		}

		public static void destroy()
		{
		}
	}
}
