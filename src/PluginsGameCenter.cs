/*
 * Base for each platform's leaderboard and achievement service. It holds int-to-service-id tables
 * that subclasses fill lazily from JSON text assets through LoadTable, and it maps stage themes to
 * leaderboard ids. UpdateAchievement reports each accomplished mission at 100 percent.
 * UpdateLeaderboard reports the opened-character count and the clear time of each cleared theme.
 * Both bulk methods do nothing unless IsAuthenticated is true, and the Android and iOS report
 * methods check it again.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class PluginsGameCenter
{
	public static string GAMECENTER_CONNECT = "gamecenter_connect";
	public static string GAMECENTER_DISCONNECT = "gamecenter_disconnect";

	/// <summary>
	/// Keyed by enum or mission id, with the service's own id string as the value; null until the
	/// first LoadTable call fills it.
	/// </summary>
	protected Dictionary<int, string> mLeaderBoardID;
	protected Dictionary<int, string> mAchivementID;

	public string tempGCID = string.Empty;

	protected PluginsGameCenter()
	{
	}
	
	// 리더보드에 등록할 스코어 항목 정의
	public enum eLeaderBoardID
	{
		/// <summary>
		/// None is what GetDungeonLeaderBoardID returns for a theme that no case maps.
		/// </summary>
		None							= 0,
		CompletionTimeMeadow			= 1,
		CompletionTimeDocks				= 2,
		CompletionTimeSchool			= 3,
		CompletionTimeCrater			= 4,
		CompletionTimeAirlift			= 5,
		CompletionTimeOtherworld		= 6,
		TotalMonsterCollected			= 7,
		TotalNumberofUpgrades			= 8,
		TotalNumberofEvolves			= 9,
		TotalNumberofDungeonPlay		= 10,
		CumulativeGold					= 11,
		TotalNumberOfSendingFriendPoint	= 12,
	}

	// Game events reported through ReportEvent
	public enum eEventID
	{
		/// <summary>
		/// Keys looked up in the event id table. Coins gained are event 1, the id that RewardItemUI
		/// and ClickPausePanelButton also report by number.
		/// </summary>
		TotalNumberofAquired			= 1,
		DropItem						= 2,
	}

	// 리더보드에 등록할 스테이지 항목 정의
	public eLeaderBoardID GetDungeonLeaderBoardID(int theme)
	{
		eLeaderBoardID theRetLeaderboard = eLeaderBoardID.None;
		// The int is cast straight to StageTheme, so callers must pass that enum's numeric values.
		switch((StageTheme)theme)
		{
			case StageTheme.Nature:
				theRetLeaderboard = eLeaderBoardID.CompletionTimeMeadow;
				break;
			case StageTheme.Swamp:
				theRetLeaderboard = eLeaderBoardID.CompletionTimeDocks;
				break;
			case StageTheme.Darkness:
				theRetLeaderboard = eLeaderBoardID.CompletionTimeSchool;
				break;
			case StageTheme.Fire:
				theRetLeaderboard = eLeaderBoardID.CompletionTimeCrater;
				break;
			case StageTheme.Star:
				theRetLeaderboard = eLeaderBoardID.CompletionTimeAirlift;
				break;
			case StageTheme.Hero:
				theRetLeaderboard = eLeaderBoardID.CompletionTimeOtherworld;
				break;
		}
		return theRetLeaderboard;
	}
	
	public abstract void Init();

	public abstract void Connect();

	public abstract void Disconnect();

	public abstract bool IsGameCenterAvailable();
	
	public abstract void ReportScore(eLeaderBoardID leaderBoardID, long score);
	
	public abstract void ReportAchivement(int achivementID, int percent);

	public abstract bool IsAuthenticated();
	
	public abstract void ShowLeaderboard();
	
	public abstract void ShowAchievement();

	/// <summary>
	/// These two have empty bodies so that platforms without events or quests need not override
	/// them; the Android plugin overrides both.
	/// </summary>
	public virtual void ReportEvent(int eventId, int count)
	{
	}

	public virtual void ShowQuest()
	{
	}

	// 업적을 리포트 한다.
	public void UpdateAchievement()
	{
		if(IsAuthenticated())
		{
			MissionData[] missionDatas = MissionManager.GetMissionDataList(2);
			
			for(int i = 0; i < missionDatas.Length; ++i)
			{
				// Only accomplished missions are reported, each at 100 percent; unfinished
				// missions are not sent with partial progress.
				if(missionDatas[i].accomplish_yn == true)
				{
					ReportAchivement(missionDatas[i].id, 100);
				}
			}
		}
	}
	
	// 리더보드에 레포트 한다.
	public void UpdateLeaderboard()
	{
		if(IsAuthenticated())					
		{
			// Reports go through the Plugins.GameCenter instance rather than through this object.
			Plugins.GameCenter.ReportScore(eLeaderBoardID.TotalMonsterCollected, CharacterDataManager.GetOpenedCharacterCount());

			// Themes are numbered from 1 up to and including NumOfTheme. With 6 themes, ids 1 to 6
			// are checked and only the cleared ones send their clear time.
			for(int i = 1; i <= CommonUtil.NumOfTheme; ++i)
			{
				if(CommonUtil.IsClearedTheme(i))
				{
					Plugins.GameCenter.ReportScore(Plugins.GameCenter.GetDungeonLeaderBoardID(i), SharedData.GetThemeClearTime(i));
				}
			}

		}
	}
	
	/// <summary>
	/// Fills the table only while the ref argument is still null, so the file is read on first use
	/// and later calls return at once. The ref parameter lets the method assign the caller's field.
	/// Each JSON object adds one entry when it closes: its index becomes the key and the value of
	/// the property named propertyName becomes the string. A repeated index makes Dictionary.Add
	/// throw.
	/// </summary>
	protected void LoadTable(string fileName, string propertyName, ref Dictionary<int, string> table)
	{
		if(table == null)
		{
			table = new Dictionary<int, string>();
			TextAsset textAsset = AssetBundleLoader.Load("text/data/" + fileName, typeof(TextAsset)) as TextAsset;
			LitJson.JsonReader reader = new LitJson.JsonReader(textAsset.text);
			int index = 0;
			string itemid = string.Empty;
			string type = string.Empty;
			while (reader.Read()) 
			{
				if (JsonUtil.IsObjectStartToken(reader))
				{
					type = string.Empty;
				}else if (JsonUtil.IsObjectEndToken(reader))
				{
					// Only type is cleared at each object start, so index and itemid carry the
					// values read most recently.
					table.Add(index, itemid);
				}
				else if (JsonUtil.IsPropertyToken(reader)) 
				{
					if(JsonUtil.IsPropertyName(reader, "index"))
					{
						index = JsonUtil.GetValueInt(reader);
					}
					else if(JsonUtil.IsPropertyName(reader, "type"))
					{
						type = JsonUtil.GetValue(reader);
					}
					else if(JsonUtil.IsPropertyName(reader, propertyName))
					{
						itemid = JsonUtil.GetValue(reader);
					}
				}           
			}
		}
	}
}
