/*
 * iOS game-services plugin; every call goes to a native function linked into the app through
 * __Internal. Reporting mirrors the Android version but uses the iOS id tables. Authentication
 * also requires the AccountManager singleton to hold a GcID. Connect clears a saved cancel flag
 * before connecting. Disconnect does nothing, and ReportEvent and ShowQuest keep the base class's
 * empty bodies.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class PluginsGameCenterForiOS : PluginsGameCenter
{	
	[DllImport ("__Internal")]
	private static extern bool _isGameCenterAvailable();
		
	[DllImport ("__Internal")]
	private static extern bool _isAuthenticated();

	[DllImport ("__Internal")]
	private static extern void _authenticate();
	[DllImport ("__Internal")]
	private static extern void _connect();
	
	[DllImport ("__Internal")]
	private static extern void _initGameCenter();

	[DllImport ("__Internal")]
	private static extern void _reportScore(string leaderBoardID, long score);

	[DllImport ("__Internal")]
	private static extern void _reportAchievement(string ahievementID, int percent);
	
	[DllImport ("__Internal")]
	private static extern void _showLeaderboard();

	[DllImport ("__Internal")]
	private static extern void _showAchievement();
	
	public override void Init()
	{
		_initGameCenter();
	}

	public override void Connect()
	{
		PlayerPrefs.SetInt("gc_cancel_state", (int)0);		// 연결되기 전까지는 취소 한 적이 없는 상태여야 한다.
		_connect();
	}
	
	public override void Disconnect()
	{
	}

	public override bool IsGameCenterAvailable()
	{
		return _isGameCenterAvailable();
	}
	
	/// <summary>
	/// The native check and a non-null GcID must both hold. While GcID is null, every report below
	/// is skipped even if the native side says it is authenticated.
	/// </summary>
	public override bool IsAuthenticated()
	{
		return _isAuthenticated()
					&& SingletonMono<AccountManager>.Instance.GcID != null;
	}

	public override void ReportScore(eLeaderBoardID leaderBoardID, long score)
	{
		if(IsAuthenticated())
		{
			// This is the same lazy load as on Android but from the iOS file, so each platform
			// keeps its own id strings for the same enum key.
			LoadTable("LEADERBOARD_ID_IOS.txt", "leaderBoardID", ref mLeaderBoardID);
			if(mLeaderBoardID.ContainsKey((int)leaderBoardID))
			{
				_reportScore(mLeaderBoardID[(int)leaderBoardID], score);
			}
		}
	}
	
	public override void ReportAchivement(int achivementID, int percent)
	{
		if(IsAuthenticated())
		{
			LoadTable("ACHIEVEMENT_ID_IOS.txt", "achievementID", ref mAchivementID);
			if(mAchivementID.ContainsKey(achivementID))
			{
				_reportAchievement(mAchivementID[achivementID], percent);
			}
		}
	}

	public override void ShowLeaderboard()
	{
		_showLeaderboard();
	}
	
	public override void ShowAchievement()
	{
		_showAchievement();
	}
}
