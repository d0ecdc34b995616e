using UnityEngine;
using System.Collections.Generic;
using LitJson;
using NMSGSV;

/// <summary>
/// Game state shared between scenes for the session: the stage being played and how the lobby is
/// entered, the chosen items and helper friend, the party in the level, and cached clear times.
/// </summary>
public static class SharedData
{
	/// <summary>
	/// The stage being played, and with it the game mode: theme * 10000 + 100 + stage for the
	/// dungeons (theme 6, Hero, is Hell and 9 the event stages), 70101 and up for the boss stages,
	/// 1 for survival, 100 and 101 for PvP, 0 for the stage tutorial, -1 for none.
	/// </summary>
	public static int stageIndex = -1;
	public static LobbyEnterBehavior lobbyEnterBehavior;
	public static StageTheme unlockedStageTheme;
	public static ClearRewardNoticeType clearRewardNoticeType;
	public static string friendUserId;
	public static bool friendAutoSelect;
	public static bool autoPlay;
	public static string gameKey;
	public static bool isRankDataUpdated;
	public static bool isLoadTitleScene;
	public static bool isEnteredFromTitle;
	public static bool isConnected;
	public static bool exp_boosted;
	public static int initial_score;
	public static int initial_coin;
	public static int event_coin;
	public static int event_exp;

	/// <summary>
	/// One-shot items chosen for the next run, one bit per ONESHOT_ITEM_TYPE. prevItemInfo keeps the
	/// last level's choice for a replay, and pvpRetryItemInfo the one for a PvP retry (-1 none).
	/// </summary>
	public static int itemInfo;
	public static int prevItemInfo;
	public static int pvpRetryItemInfo = -1;

	/// <summary>
	/// The party in the level: the playing character, the party slots (csn, 0 empty), the PvP
	/// teams, and experience gained in the level.
	/// </summary>
	public static int myCsn;
	public static CSecureVar<int>[] slot = NewSlots((int)PartyIndex.SummonFriend);
	public static CSecureVar<int>[] pvpSlot = NewSlots(3);
	public static CSecureVar<int>[] enemySlot = NewSlots(3);
	public static List<BuffData> myPlayerBuffList = new List<BuffData>();
	public static int stageExp;

	private const float FRIEND_LIST_TIMEOUT = 900f;
	private static float friendListTime_;
	private static Dictionary<int, CharacterData> characters_ = new Dictionary<int, CharacterData>();
	private static Dictionary<int, CharacterData> enemies_ = new Dictionary<int, CharacterData>();
	private static int playerHP_;
	private static Dictionary<int, int> partyHP_ = new Dictionary<int, int>();
	private static Dictionary<int, int> stageClearTime_ = new Dictionary<int, int>();
	private static List<string> rollNotice_ = new List<string>();

	private static CSecureVar<int>[] NewSlots(int count)
	{
		CSecureVar<int>[] slots = new CSecureVar<int>[count];
		for (int i = 0; i < count; i++)
		{
			slots[i] = new CSecureVar<int>(0);
		}
		return slots;
	}

	public static GameMode GetGameMode()
	{
		if (stageIndex == 1)
			return GameMode.Survivor;
		if (stageIndex == 100 || stageIndex == 101)
			return GameMode.PvP;
		if (stageIndex / 10000 == (int)StageTheme.Hero)
			return GameMode.Hell;
		if (stageIndex / 10000 == 7)
			return GameMode.Boss;
		return GameMode.Normal;
	}

	public static bool IsEventStage()
	{
		return stageIndex / 10000 == (int)StageTheme.Event;
	}

	public static bool IsTutorial()
	{
		return stageIndex == 0;
	}

	public static bool CheckItemInfo(ONESHOT_ITEM_TYPE type)
	{
		return (itemInfo & (1 << (int)type)) != 0;
	}

	public static void SetItemInfo(ONESHOT_ITEM_TYPE type, bool on)
	{
		if (on)
			itemInfo |= 1 << (int)type;
		else
			itemInfo &= ~(1 << (int)type);
	}

	/// <summary>
	/// Coins the chosen items cost, at the prices OneShotItemSlot shows.
	/// </summary>
	public static int GetOneshotItemPrice()
	{
		int price = 0;
		for (int i = 1; i < (int)ONESHOT_ITEM_TYPE.NUM_MAX_NORMAL_ITEM; i++)
		{
			if (CheckItemInfo((ONESHOT_ITEM_TYPE)i))
			{
				switch ((ONESHOT_ITEM_TYPE)i)
				{
				case ONESHOT_ITEM_TYPE.AUTOPLAY: price += CommonData.autoPlayItemCoin; break;
				case ONESHOT_ITEM_TYPE.AUTOSKILL: price += CommonData.autoSkillItemCoin; break;
				case ONESHOT_ITEM_TYPE.SKIP: price += CommonData.skipItemCoin; break;
				default: price += CommonData.oneshotItemCoin; break;
				}
			}
		}
		return price;
	}

	/// <summary>
	/// True while the friend list fetched in the last 900 seconds (the server data cache time of
	/// WWWUtil) is still fresh; false means it is due, and the new fetch starts the next period.
	/// </summary>
	public static bool CheckFriendListUpdate()
	{
		if (Time.realtimeSinceStartup - friendListTime_ < FRIEND_LIST_TIMEOUT)
		{
			return true;
		}
		friendListTime_ = Time.realtimeSinceStartup;
		return false;
	}

	public static void AddCharacter(CharacterData data)
	{
		characters_[data.csn] = data;
	}

	public static void AddEnemy(CharacterData data)
	{
		enemies_[data.csn] = data;
	}

	public static CharacterData GetInGameCharacter(int csn)
	{
		CharacterData data;
		characters_.TryGetValue(csn, out data);
		return data;
	}

	public static CharacterData GetInGameEnemy(int csn)
	{
		CharacterData data;
		enemies_.TryGetValue(csn, out data);
		return data;
	}

	/// <summary>
	/// HP carried from one level of the stage to the next; 0 means none kept.
	/// </summary>
	public static int GetPlayerHP()
	{
		return playerHP_;
	}

	public static int GetPartyHP(int partyIndex)
	{
		int hp;
		partyHP_.TryGetValue(partyIndex, out hp);
		return hp;
	}

	public static void UpdatePlayerHP(int hp)
	{
		playerHP_ = hp;
	}

	public static void UpdatePartyHP(int partyIndex, int hp)
	{
		partyHP_[partyIndex] = hp;
	}

	/// <summary>
	/// The party member in slot index takes over as the playing character and the one playing
	/// moves to that slot.
	/// </summary>
	public static void swapMyCsn(int index)
	{
		int csn = myCsn;
		myCsn = slot[index].Get();
		slot[index].Set(csn);
	}

	public static void AddExp(int exp)
	{
		stageExp += exp;
	}

	/// <summary>
	/// Best clear time in seconds of a stage; 99999 when there is none, so any clear is a record.
	/// </summary>
	public static int GetStageClearTime(int stage)
	{
		int sec;
		return stageClearTime_.TryGetValue(stage, out sec) ? sec : 99999;
	}

	public static void SetStageClearTime(int stage, int sec)
	{
		stageClearTime_[stage] = sec;
	}

	/// <summary>
	/// Number of stage clear times held; 0 until they are fetched.
	/// </summary>
	public static int stageClearTimeCount
	{
		get { return stageClearTime_.Count; }
	}

	/// <summary>
	/// Sum of the clear times of the theme's stages.
	/// </summary>
	public static int GetThemeClearTime(int theme)
	{
		int sum = 0;
		for (int i = 1; i <= CommonUtil.GetNumOfStagePerTheme(theme); i++)
		{
			sum += GetStageClearTime(CommonUtil.MakeStageIndex(theme, i));
		}
		return sum;
	}

	/// <summary>
	/// Reads the roll_notice value the reader stands on, a text or a list of them.
	/// </summary>
	public static void ParseRollNotice(JsonReader reader)
	{
		rollNotice_.Clear();
		int depth = 0;
		while (reader.Read())
		{
			if (JsonUtil.IsObjectStartToken(reader) || JsonUtil.IsArrayStartToken(reader))
				depth++;
			else if (JsonUtil.IsObjectEndToken(reader) || JsonUtil.IsArrayEndToken(reader))
				depth--;
			else if (JsonToken.String == reader.Token)
				rollNotice_.Add(reader.Value.ToString());

			if (depth <= 0)
				break;
		}
	}

	/// <summary>
	/// Clears the level's party and HP, and keeps its item choice as prevItemInfo for a replay.
	/// </summary>
	public static void ResetLevelData()
	{
		prevItemInfo = itemInfo;
		itemInfo = 0;
		characters_.Clear();
		enemies_.Clear();
		playerHP_ = 0;
		partyHP_.Clear();
		foreach (CSecureVar<int>[] slots in new CSecureVar<int>[][] { slot, pvpSlot, enemySlot })
		{
			foreach (CSecureVar<int> s in slots)
			{
				s.Set(0);
			}
		}
		myPlayerBuffList.Clear();
		stageExp = 0;
	}

	/// <summary>
	/// Starts a new session at the title; the login that follows fetches the friend list.
	/// </summary>
	public static void Reset()
	{
		ResetLevelData();
		pvpRetryItemInfo = -1;
		friendUserId = null;
		gameKey = null;
		isRankDataUpdated = false;
		exp_boosted = false;
		stageClearTime_.Clear();
		rollNotice_.Clear();
		friendListTime_ = Time.realtimeSinceStartup;
	}
}
