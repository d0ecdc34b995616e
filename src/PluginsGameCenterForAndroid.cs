/*
 * Android game-services plugin; each call forwards to a static method of one Java class. The
 * report methods check sign-in first, then lazily load the Android id table for their kind
 * (leaderboard, achievement or event) and send the mapped string id. An id with no table entry is
 * dropped without notice. This class also adds Unregister and overrides ShowQuest and ReportEvent.
 */
using System.Collections.Generic;
using UnityEngine;

public class PluginsGameCenterForAndroid : PluginsGameCenter
{
	/// <summary>
	/// Event id table, used only by ReportEvent; the leaderboard and achievement tables are in the
	/// base class.
	/// </summary>
	Dictionary<int, string> mEventID;

	AndroidJavaClass android_jo;

	public PluginsGameCenterForAndroid()
		: base()
	{
		android_jo = new AndroidJavaClass("com.galnevia.unityplugins.UnityPluginGooglePlus");
	}

	public override void Init()
	{
		android_jo.CallStatic("init");
	}
	
	public override void Connect()
	{
		android_jo.CallStatic("connect");
	}
	
	public override void Disconnect()
	{
		android_jo.CallStatic("disconnect");
	}
	
	public override bool IsGameCenterAvailable()
	{
		return android_jo.CallStatic<bool>("isGooglePlayServicesAvailable");
	}

	public override void ReportScore(eLeaderBoardID leaderBoardID, long score)
	{
		if(IsAuthenticated())
		{
			// LoadTable reads the file only on the first call, after which mLeaderBoardID is
			// reused. The enum value is the key, so TotalMonsterCollected looks up entry 7.
			LoadTable("LEADERBOARD_ID_ANDROID.txt", "leaderBoardID", ref mLeaderBoardID);
			if(mLeaderBoardID.ContainsKey((int)leaderBoardID))
			{
				android_jo.CallStatic("reportScore", mLeaderBoardID[(int)leaderBoardID], score);
			}
		}
	}
	
	public override void ReportAchivement(int achivementID, int percent)
	{
		if(IsAuthenticated())
		{
			LoadTable("ACHIEVEMENT_ID_ANDROID.txt", "achievementID", ref mAchivementID);
			if(mAchivementID.ContainsKey(achivementID))
			{
				android_jo.CallStatic("reportAchivement", mAchivementID[achivementID], percent);
			}
		}
	}
	
	public override bool IsAuthenticated()
	{
		return android_jo.CallStatic<bool>("isSignedIn");
	}
	
	public void Unregister()
	{
		android_jo.CallStatic("unregister");
	}

	public override void ShowLeaderboard()
	{
		android_jo.CallStatic("onShowLeaderboardsRequested");
	}
	
	public override void ShowAchievement()
	{
		android_jo.CallStatic("onShowAchievementsRequested");
	}

	public override void ShowQuest()
	{
		android_jo.CallStatic("onShowQuestsRequested");
	}

	public override void ReportEvent(int eventId, int count)
	{
		if(IsAuthenticated())
		{
			// The keys are eEventID values, so DropItem is looked up as 2.
			LoadTable("EVENT_ID_ANDROID.txt", "eventID", ref mEventID);
			if(mEventID.ContainsKey(eventId))
			{
				android_jo.CallStatic("reportEvent", mEventID[eventId], count);
			}
		}
	}
}
