/*
 * Holds the signed-in player's profile, characters, inventory, tutorial flags and punishments,
 * plus the list of other users, all in one shared instance. Server JSON is read token by token
 * with LitJson. Login fills the player's data, starts timers and punishments, then loads the
 * friend reward table from an asset bundle. FriendList merges the friend list response into
 * friendList_. ParseMyFacebookData rebuilds realFriendList_, which ParseFriendListData later
 * matches against by fbid. Most other members are lookups and edits over these lists, and Clear
 * resets most per-session state so the same instance can serve a later login.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System.Text;
using System;
using Nettention.Proud;


public class FriendManager
{
    /// <summary>
    /// Highest character grade that still counts as low. ScanNewbieDeck fails as soon as a slotted
    /// character's grade is above it: with the value 4, grade 4 passes and grade 5 fails.
    /// </summary>
    public const int LOW_RANK = 4;

    /// <summary>
    /// 내 정보
    /// </summary>
    public MyData myData = new MyData();
    /// <summary>
    /// 적군 정보
    /// </summary>
    public EnemyData enemyData = new EnemyData();

    /// <summary>
    /// 차단 정보
    /// </summary>
    PunishData punish_ = new PunishData();
	/// <summary>
	/// Facebook friends as read by ParseFacebookFriendsData. Entries are matched to friendList_ by
	/// fbid. isRequested marks entries that GetRealFriendList has already examined. Clear does not
	/// empty this list; RemoveRealFriends and ParseMyFacebookData do.
	/// </summary>
	private List<FriendData> realFriendList_ = new List<FriendData>();
    /// <summary>
    /// Every other user the client knows of: friends, pending requests, and dummy entries made from
    /// server rows. The count properties below filter it by different flags.
    /// </summary>
    private List<UserData> friendList_ = new List<UserData>();
    /// <summary>
    /// Ids of event rewards already claimed. SetEventRewarded adds to it, and UpdateEventRewardList
    /// replaces it wholesale.
    /// </summary>
    private HashSet<int> eventRewardList_ = new HashSet<int>();
    /// <summary>
    /// Rows of the friend reward table. They are sorted ascending by friendCount after loading, so
    /// index order follows the friend count threshold.
    /// </summary>
    private List<FriendRewardData> rewardDataList_ = new List<FriendRewardData>();
    /// <summary>
    /// Read and written only through the prev_reward_cnt property below, which goes through the
    /// CSecureVar Get and Set calls.
    /// </summary>
    NMSGSV.CSecureVar<int> prev_reward_cnt_ = new NMSGSV.CSecureVar<int>();
    /// <summary>
    /// Tutorial step currently running. SetTutorialPlay sets it, and it returns to NONE when that
    /// same step is marked cleared.
    /// </summary>
    TUTORIAL_STEP playingTutorial_;

    /// <summary>
    /// Session play counters. Clear zeroes them and this class does not otherwise change them.
    /// </summary>
    public int stagePlayCount = 0;
    public int survivorPlayCount = 0;
    public int pvpPlayCount = 0;
    public int newbiePvpPlayCount = 0;
    /// <summary>
    /// Lobby background choice. FriendList switches it to Christmas when the response carries a
    /// true xmas flag; a false flag leaves it unchanged.
    /// </summary>
    public LobbyBg lobbyBg = LobbyBg.Default;


    public bool b_newbiePvp
    {
        get
        {
            return false;
        }
        set
        {
        }
    }

    // Singleton instance.
	public static FriendManager instance = new FriendManager();
	private FriendManager() { }
	
    /// <summary>
    /// Counts every Facebook friend, including those GetRealFriendList has already returned, and
    /// gives 0 while the list is null.
    /// </summary>
    public int realFriendCount { get { return realFriendList_ != null ? realFriendList_.Count : 0; } }

    /// <summary>
    /// Last reward count sent by the friend list response. The value lives inside the CSecureVar
    /// wrapper rather than in a plain int.
    /// </summary>
    public int prev_reward_cnt
    {
        get { return prev_reward_cnt_.Get(); }
        set { prev_reward_cnt_.Set(value); }
    }

    /// <summary>
    /// Scans friendList_ on every read and counts entries whose isFriend flag is set. The meaning
    /// of that flag is defined by UserData, not here.
    /// </summary>
    public int friendCount
    {
        get
        {
            int count = 0;
            for (int i = 0, max = friendList_.Count; i < max; ++i)
            {
                if (friendList_[i].isFriend) ++count;
            }
            return count;
        }
    }

    /// <summary>
    /// Counts users whose isRealFriend flag is set, scanning the whole list on each read.
    /// </summary>
    public int rewardFriendCount
    {
        get
        {
            int count = 0;
            foreach (var item in friendList_)
            {
                if (item.isRealFriend) ++count;
            }
            return count;
        }
    }

	/// <summary>
	/// Counts users whose server buddystate is ISFRIEND. This is the same test GetFriendCount uses,
	/// so both give the same number.
	/// </summary>
	public int gameFriendCount
	{
		get
        {
            int count = 0;
            for (int i = 0, max = friendList_.Count; i < max; ++i)
            {
                if (friendList_[i].buddystate == FRIEND_STATE.ISFRIEND) ++count;
            }
            return count;
		}
	}

    /// <summary>
    /// Replaces myData with a fresh object, so a reference to the old MyData taken earlier keeps
    /// the old values. Lists are emptied in place, so references to friendList_ and the enemy list
    /// see them empty. realFriendList_, lobbyBg and the tutorial state are left as they are.
    /// </summary>
    public void Clear()
    {
        myData = null;
        myData = new MyData();
        friendList_.Clear();
        enemyData.character_list.Clear();
        eventRewardList_.Clear();
        stagePlayCount = 0;
        survivorPlayCount = 0;
        pvpPlayCount = 0;
        newbiePvpPlayCount = 0;
        punish_.Clear();
        rewardDataList_.Clear();
    }

	/// <summary>
	/// With isMyData true, the data becomes the player's own FriendData. Otherwise it is wrapped in
	/// a new UserData and appended, with no check for an existing user with the same fbid. The
	/// method returns true in both cases.
	/// </summary>
	public bool AddUser(FriendData data, bool isMyData = false)
    {
        if (isMyData)
        {
            myData.data = data;
        }
        else
        {
            var userData = new UserData();
            userData.data = data;
            AddFriend(userData);
        }
        return true;
    }

    /// <summary>
    /// Appends every entry, then sorts the whole of friendList_ by nickname, so users added earlier
    /// are re-sorted as well.
    /// </summary>
    public void AddFriends(List<FriendData> dataList)
    {
        foreach (var item in dataList)
        {
            AddUser(item);
        }

        friendList_.Sort(SortByName);
    }

    public void UpdateMyData(FriendData data)
    {
        myData.data = data;
    }

	/// <summary>
	/// Returns the Facebook friends that have not been examined before and are not yet in
	/// friendList_. Each entry is flagged isRequested once examined, so a second call returns an
	/// empty list unless new entries arrive. Null is returned only when the list is missing or
	/// empty. Example: with three entries, one of which already matches a user, the first call
	/// returns two and the next call returns none.
	/// </summary>
	public IList<FriendData> GetRealFriendList()
    {
        if (realFriendList_ == null) return null;
        if (realFriendList_.Count == 0) return null;

        var reqList = new List<FriendData>();
        for (int i = 0; i < realFriendList_.Count; ++i)
        {
            if (realFriendList_[i].isRequested) continue;

            // The flag is set even for entries skipped because they match a user, so those are
            // never rechecked on later calls.
            realFriendList_[i].isRequested = true;

            // Each entry does a linear search of friendList_ by fbid, so the cost grows with the
            // product of the two list sizes.
            int index = friendList_.FindIndex(x => x.data.fbid == realFriendList_[i].fbid);
            if (index < 0)
            {
                reqList.Add(realFriendList_[i]);
            }
        }

        return reqList;
	}

	/// <summary>
	/// Drops all Facebook links. Users that exist only through Facebook (buddystate NOT) are
	/// removed. Users that also have a server friendship stay, but their FriendData is cleared. The
	/// player's own FriendData is cleared too.
	/// </summary>
	public void RemoveRealFriends()
	{
        if (realFriendList_ != null) realFriendList_.Clear();

        // i advances only when nothing was removed, because RemoveAt shifts the next entry into
        // position i and it must be checked next.
        int i=0;
        while (i<friendList_.Count)
        {
            // Users without an fbid have no Facebook link and are left untouched whatever their
            // buddystate.
            if (string.IsNullOrEmpty(friendList_[i].data.fbid) == false)
            {
                if (friendList_[i].buddystate == FRIEND_STATE.NOT)
                {
                    friendList_.RemoveAt(i);
                    continue;
                }
                friendList_[i].data.Clear();
            }

            ++i;
        }

        myData.data.Clear();
	}

    /// <summary>
    /// Linear scan of realFriendList_ for the first entry with this fbid. Returns -1 when there is
    /// no match or the list is null. ParseFriendListData uses the index to share the same
    /// FriendData object with the user.
    /// </summary>
    public int GetRealFriendIndex(string fbid)
    {
        if (realFriendList_ == null) return -1;

        for (int i = 0; i < realFriendList_.Count; ++i)
        {
            if (realFriendList_[i].fbid == fbid) return i;
        }
        return -1;
    }
    
    /// <summary>
    /// Orders by nickName with string.Compare, which uses the current culture; a null nickname
    /// sorts before any non-null one. The UserData overload compares the wrapped FriendData.
    /// </summary>
    public static int SortByName(FriendData a, FriendData b) { return string.Compare(a.nickName, b.nickName); }
    public static int SortByName(UserData a, UserData b) { return FriendManager.SortByName(a.data, b.data); }

    /// <summary>
    /// Reads the login response in one forward pass. Scalar fields go straight into myData,
    /// TimerManager, UnlockManager or CommonUtil, nested arrays go to helpers that read them to
    /// their end, and timestamps are held in locals. Timers and punishments are set up only after
    /// the pass, because each needs the server's now value, which may appear anywhere in the
    /// object. Unlisted keys are not skipped as a whole: their nested tokens are walked one by one,
    /// so an inner property name can still match a listed key.
    /// </summary>
    public void Login(string jsonString)
	{
        Plugins.common.NSLog(jsonString);
		// Each local keeps 0 when the response omits its field, and that 0 is what the timer and
		// punishment setup below receives.
		long now = 0;
        long lifeChargeDt = 0;
        long weeklyRankResetDt = 0;
        long expBoosterEntDt = 0;

        long loginBlockEndDt = 0;
        long zeroProfitBlockEndDt = 0;
        long survivalPlayBlockEndDt = 0;
        long pvpPlayBlockEndDt = 0;
        long pvpNewbiePlayBlockEndDt = 0;
        long bossPlayBlockEndDt = 0;
        long survivalRankingBlockEndDt = 0;
        long pvpRankingBlockEndDt = 0;
        long pvpNewbieRankingBlockEndDt = 0;
        long bossRankingBlockEndDt = 0;
        bool isNewUser = false;

        long newbie_pvp_lifechargeDt = 0;
        
        bool isPaySandbox = true;
        long surivival_lifeChargeDt = 0;
        long pvp_lifeChargeDt = 0;
        JsonReader reader = new JsonReader(jsonString);


        while (reader.Read())
        {
            if (reader.Token == JsonToken.PropertyName)
            {
                // The scoreboard array is passed over by reading tokens until the first ArrayEnd,
                // so none of its contents are matched against the keys below.
                if (JsonUtil.IsPropertyName(reader, "scoreboard"))
                {
                    while (reader.Read())
                    {
                        if (reader.Token == JsonToken.ArrayEnd) break;
                    }
                }
                else if (JsonUtil.IsPropertyName(reader, "openid"))
				{
					// Stored as the player's user id, which IsMyUserId compares against and
					// GetRandomFriend uses to skip the player.
					myData.userid = JsonUtil.GetValue(reader);
				}
				else if (JsonUtil.IsPropertyName(reader, "sid"))
				{
					myData.sid = JsonUtil.GetValue(reader);
				}
				else if (JsonUtil.IsPropertyName(reader, "nick"))
				{
					myData.nick = JsonUtil.GetValue(reader);
				}
				else if (JsonUtil.IsPropertyName(reader, "coin"))
				{
					myData.coin = JsonUtil.GetValueInt(reader);
				}
                else if (JsonUtil.IsPropertyName(reader, "csn"))
                {
                    // csn is the character in slot 1. GetMyCharacter, GetMyCharacterData and the
                    // slot lookups use it as the default.
                    myData.csn = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "slot2csn"))
                {
                    myData.slot2csn = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "slot3csn"))
                {
                    myData.slot3csn = JsonUtil.GetValueInt(reader);
                }
				else if (JsonUtil.IsPropertyName(reader, "life"))
				{
					myData.life = JsonUtil.GetValueInt(reader);
				}
				else if (JsonUtil.IsPropertyName(reader, "cash"))
				{
					myData.cash = JsonUtil.GetValueInt(reader);
				}
				else if (JsonUtil.IsPropertyName(reader, "friendship"))
				{
					myData.friendship = JsonUtil.GetValueInt(reader);
				}
				else if (JsonUtil.IsPropertyName(reader, "friendship_recv_cnt"))
				{
					myData.friendship_recv_cnt = JsonUtil.GetValueInt(reader);
				}
				else if (JsonUtil.IsPropertyName(reader, "block-message?"))
				{
					myData.message_blocked = JsonUtil.GetValueBoolean(reader);
				}
				else if (JsonUtil.IsPropertyName(reader, "block_info"))
				{
                    myData.block_info = JsonUtil.GetValueBoolean(reader);
				}
				else if (JsonUtil.IsPropertyName(reader, "stage"))
				{
					myData.stage = JsonUtil.GetValueInt(reader);
				}
                else if (JsonUtil.IsPropertyName(reader, "change"))
                {
                    // The change count goes to AccountManager's LinkDeviceCount rather than to
                    // myData.
                    SingletonMono<AccountManager>.Instance.LinkDeviceCount = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "randomitemid"))
                {
                    myData.randomitemid = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "pvprandomitemid"))
                {
                    myData.pvprandomitemid = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "bossrandomitemid"))
                {
                    myData.bossrandomitemid = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "max_survival_life"))
                {
                    myData.max_survivor_life = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "survival_life"))
                {
                    myData.survivor_life = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "survival_charge_dt"))
                {
                    surivival_lifeChargeDt = JsonUtil.GetValueLong(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "max_pvp_life"))
                {
                    myData.max_pvp_life = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "pvp_life"))
                {
                    myData.pvp_life = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "pvp_charge_dt"))
                {
                    pvp_lifeChargeDt = JsonUtil.GetValueLong(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "max_pvp_newbie_life"))
                {
                    myData.max_newbiepvp_life = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "pvp_newbie_life"))
                {
                    myData.newbiepvp_life = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "pvp_newbie_charge_dt"))
                {
                    newbie_pvp_lifechargeDt = JsonUtil.GetValueLong(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "characters"))
                {
                    // The helper reads up to the end of the characters array, so the outer loop
                    // resumes at the key after it.
                    this.ParseMyCharacterData(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "inventory"))
                {
                    this.ParseMyInventoryData(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "max_life"))
                {
                    // Life limits and cooldowns are written to TimerManager directly; the charge
                    // timers below then use them with the charge times read here.
                    TimerManager.instance.max_life = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "life_cooltime"))
                {
                    TimerManager.instance.life_cooltime = JsonUtil.GetValueFloat(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "survival_cooltime"))
                {
                    TimerManager.instance.survivor_cooltime = JsonUtil.GetValueFloat(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "pvp_cooltime"))
                {
                    TimerManager.instance.pvp_cooltime = JsonUtil.GetValueFloat(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "pvp_newbie_cooltime"))
                {
                    TimerManager.instance.newbiepvp_cooltime = JsonUtil.GetValueFloat(reader);
                }
				else if (JsonUtil.IsPropertyName(reader, "now"))
				{
					now = JsonUtil.GetValueLong(reader);
				}
                else if (JsonUtil.IsPropertyName(reader, "lifecharge"))
                {
                    lifeChargeDt = JsonUtil.GetValueLong(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "weekly_rank_reset_dt"))
                {
                    weeklyRankResetDt = JsonUtil.GetValueLong(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "exp_booster_end_dt"))
                {
                    expBoosterEntDt = JsonUtil.GetValueLong(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "unread_msg_cnt"))
                {
                    myData.unread_msg = JsonUtil.GetValueInt(reader);
                }
        		else if (JsonUtil.IsPropertyName(reader, "new-user?"))
        		{
                    isNewUser = JsonUtil.GetValueBoolean(reader);
        		}
				else if (JsonUtil.IsPropertyName(reader, "tutorial_step"))
				{
					// Bit mask of cleared tutorial steps, tested by CheckTutorialCleared and
					// extended by SetTutorialCleared.
					myData.tutorial_step = JsonUtil.GetValueLong(reader);
				}
                else if (JsonUtil.IsPropertyName(reader, "mission_list"))
                {
                    // MissionManager reads the mission list from the same reader and advances it
                    // past the list.
                    MissionManager.UpdateMissionList(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "hunt_pnt"))
                {
                    myData.hunt_score = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "survival_score"))
                {
                    myData.survival_score = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "buy_life_step"))
                {
                    myData.buy_life_step = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "total_save_amount"))
                {
                    myData.total_save_amount = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "open_pvp"))
                {
                    // Any nonzero value unlocks. For example, 2 gives true and 0 gives false.
                    UnlockManager.unlock_pvp = (JsonUtil.GetValueInt(reader) != 0) ? true : false;
                }
                else if (JsonUtil.IsPropertyName(reader, "open_boss"))
                {
                    UnlockManager.unlock_boss = (JsonUtil.GetValueInt(reader) != 0) ? true : false;
                }
                else if (JsonUtil.IsPropertyName(reader, "open_stage"))
                {
                    UnlockManager.unlock_stage = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "invite_reward_monster"))
                {
                    UnlockManager.invite_reward_character = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "open_ultimate_enchant"))
                {
                    UnlockManager.unlock_ultimateEnchant = JsonUtil.GetValueBoolean(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "max_monster_grade"))
                {
                    UnlockManager.mob_grade_max = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "only_pvp_newbie"))
                {
                    UnlockManager.only_pvp_newbie = JsonUtil.GetValueBoolean(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "open_accessory"))
                {
                    UnlockManager.unlock_accessory = JsonUtil.GetValueBoolean(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "open_chat"))
                {
                    // Chat is unlocked whenever the key is present. Its value is not read here, so
                    // the outer loop reads past it as an ordinary token.
                    UnlockManager.unlock_chat = true;
                }
                else if (JsonUtil.IsPropertyName(reader, "open_theme_clear_reward"))
                {
                    UnlockManager.unlock_theme_clear_reward = JsonUtil.GetValueBoolean(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "unlock_pay"))
                {
                    UnlockManager.unlock_pay = JsonUtil.GetValueBoolean(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "available_nextday_login_reward"))
                {
                    myData.available_nextday_login_reward = JsonUtil.GetValueBoolean(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "available_login_reward"))
                {
                    myData.available_login_reward = JsonUtil.GetValueBoolean(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "available_free_life_charge"))
                {
                    myData.available_free_life_charge = JsonUtil.GetValueBoolean(reader);
                }

                //punish
                else if (JsonUtil.IsPropertyName(reader, "block_login_dt"))
                {
                    loginBlockEndDt = JsonUtil.GetValueLong(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "block_income_dt"))
                {
                    zeroProfitBlockEndDt = JsonUtil.GetValueLong(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "block_survival_dt"))
                {
                    survivalPlayBlockEndDt = JsonUtil.GetValueLong(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "block_pvp_dt"))
                {
                    pvpPlayBlockEndDt = JsonUtil.GetValueLong(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "block_pvp_newbie_dt"))
                {
                    pvpNewbiePlayBlockEndDt = JsonUtil.GetValueLong(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "block_boss_dt"))
                {
                    bossPlayBlockEndDt = JsonUtil.GetValueLong(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "block_survival_ranking_dt"))
                {
                    survivalRankingBlockEndDt = JsonUtil.GetValueLong(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "block_pvp_ranking_dt"))
                {
                    pvpRankingBlockEndDt = JsonUtil.GetValueLong(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "block_pvp_newbie_ranking_dt"))
                {
                    pvpNewbieRankingBlockEndDt = JsonUtil.GetValueLong(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "block_boss_ranking_dt"))
                {
                    bossRankingBlockEndDt = JsonUtil.GetValueLong(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "msg"))
                {
                    // Punishment notice text. HasPunishNotice reports whether it is non-empty.
                    punish_.notice = JsonUtil.GetValue(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "pay_sandbox"))
                {
                    isPaySandbox = JsonUtil.GetValueBoolean(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "roll_notice"))
                {
                    SharedData.ParseRollNotice(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "char_inven_cnt"))
                {
                    // Inventory limits go to CommonUtil. IsCharacterSlotFull compares the
                    // character list against MaxCharacterCount.
                    CommonUtil.MaxCharacterCount = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "item_inven_cnt"))
                {
                    CommonUtil.MaxEquipmentCount = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "fortune_qty"))
                {
                    myData.fortune_qty = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "total_cent_spent"))
                {
                    myData.lifetime_spend = JsonUtil.GetValueLong(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "first_by_dt"))
                {
                    myData.first_buy_dt = JsonUtil.GetValueLong(reader);
                }                
                else if (JsonUtil.IsPropertyName(reader, CommonUtil.IsDanoEmblemProprty))
                {
                    // This is the last branch, so it is reached only by names none of the fixed
                    // keys above matched. The matched property name itself is passed along with
                    // the value.
                    myData.SetDanoEmblem(JsonUtil.GetPropertyName(reader), JsonUtil.GetValueInt(reader));
                }
            }
        }

        // The post-parse steps run in this order only after the whole object has been read.
        MissionManager.UpdateBuyAccumulateEvent(false);

        // Each charge timer gets the server's now and the charge time as read. A field the
        // response omitted passes 0.
        TimerManager.instance.SetupLifeChargeTimer(now, lifeChargeDt);
        TimerManager.instance.SetupSurvivorChargeTimer(now, surivival_lifeChargeDt);
        TimerManager.instance.SetupPVPChargeTimer(now, pvp_lifeChargeDt);
        TimerManager.instance.SetupNewbiePVPChargeTimer(now, newbie_pvp_lifechargeDt);
        TimerManager.instance.weeklyRankResetData.Setup(now, weeklyRankResetDt);
        TimerManager.instance.expBoosterData.Setup(now, expBoosterEntDt);

        // Each punishment kind gets a timer built from now and its block end time. PunishData
        // decides how an end time of 0 is treated.
        punish_.SetTimer(Punish.Login, now, loginBlockEndDt);
        punish_.SetTimer(Punish.ZeroProfit, now, zeroProfitBlockEndDt);
        punish_.SetTimer(Punish.SurvivalPlay, now, survivalPlayBlockEndDt);
        punish_.SetTimer(Punish.PVPPlay, now, pvpPlayBlockEndDt);
        punish_.SetTimer(Punish.PVPNewbiePlay, now, pvpNewbiePlayBlockEndDt);
        punish_.SetTimer(Punish.BossPlay, now, bossPlayBlockEndDt);
        punish_.SetTimer(Punish.SurvivalRanking, now, survivalRankingBlockEndDt);
        punish_.SetTimer(Punish.PVPRanking, now, pvpRankingBlockEndDt);
        punish_.SetTimer(Punish.PVPNewbieRanking, now, pvpNewbieRankingBlockEndDt);
        punish_.SetTimer(Punish.BossRanking, now, bossRankingBlockEndDt);

        CharacterDataManager.UpdateLockedCharacter();

        // Runs on every login and appends rows to rewardDataList_, which only Clear empties.
        LoadFriendRewardData();

        // NMLog.NewUser is called only when the response flags a new user.
        if (isNewUser) NMLog.NewUser();
    }

    /// <summary>
    /// Parses friendReward.txt from the asset bundle as an array of objects. Each ObjectStart
    /// begins a row, the three known keys fill it, and each ObjectEnd appends it. If the asset
    /// cannot be loaded, the method returns and the table stays as it was.
    /// </summary>
    private void LoadFriendRewardData()
    {
        var asset = AssetBundleLoader.Load("text/data/friendReward.txt", typeof(TextAsset)) as TextAsset;
        if (null == asset) return;

        JsonReader reader = new JsonReader(asset.text);

        FriendRewardData data = null;
        while (reader.Read())
        {
            if (JsonUtil.IsObjectStartToken(reader))
            {
                data = new FriendRewardData();
            }
            else if (JsonUtil.IsObjectEndToken(reader))
            {
                rewardDataList_.Add(data);
                data = null;
            }
            else if (JsonUtil.IsPropertyToken(reader))
            {
                if (JsonUtil.IsPropertyName(reader, "friend_cnt"))
                {
                    data.friendCount = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "reward_type"))
                {
                    data.rewardType = (REWARD_TYPE)JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "reward_cnt"))
                {
                    data.rewardCount = JsonUtil.GetValueInt(reader);
                }
            }

        }
        // The subtraction comparator sorts ascending by friendCount. For example, thresholds 10,
        // 5, 20 become 5, 10, 20, so index 0 is the lowest threshold. List.Sort is not stable, so
        // rows with equal thresholds may swap.
        rewardDataList_.Sort(delegate (FriendRewardData x, FriendRewardData y){ return x.friendCount - y.friendCount; });
    }

    /// <summary>
    /// Rebuilds myData.character_list from the characters array. ObjectStart creates a
    /// CharacterData, known keys fill it, and ObjectEnd appends it and tracks the highest grade
    /// seen. The first ArrayEnd stops the loop, and the reader is left at the end of the array for
    /// Login's outer loop.
    /// </summary>
    private void ParseMyCharacterData(JsonReader reader)
    {
        CharacterData data = null;
        int maxGrade = 0;

        myData.character_list.Clear();

        while (true)
        {
            reader.Read();

            // A null characters value ends parsing at once and leaves the list empty.
            if (JsonUtil.IsValueNull(reader))
            {
                break;
            }

            if (reader.Token == JsonToken.ObjectStart)
            {
                data = new CharacterData();
            }
            else if (reader.Token == JsonToken.ObjectEnd)
            {
                // data.grade is not read from JSON here; it comes from CharacterData itself once
                // the keys above are set.
                if (maxGrade < data.grade) maxGrade = data.grade;
                myData.character_list.Add(data);
            }
            else if (reader.Token == JsonToken.ArrayEnd)
            {
                break;
            }
            else if (reader.Token == JsonToken.PropertyName)
            {
                if (JsonUtil.IsPropertyName(reader, "ctype"))
                {
                    data.character = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "csn"))
                {
                    data.csn = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "exp"))
                {
                    data.exp = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "enchant_pnt"))
                {
                    data.enchant_pnt = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "enchant_lv"))
                {
                    data.enchant_lv = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "weapon_isn"))
                {
                    // The four equipment fields hold inventory isn values. EquipInventory compares
                    // these values with the inventory list.
                    data.weapon_isn = JsonUtil.GetValueLong(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "armor_isn"))
                {
                    data.armor_isn = JsonUtil.GetValueLong(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "necklace_isn"))
                {
                    data.necklace_isn = JsonUtil.GetValueLong(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "ring_isn"))
                {
                    data.ring_isn = JsonUtil.GetValueLong(reader);
                }
            }


        }

        if (UnlockManager.isOnlyPVPNewbie()) b_newbiePvp = true;
        else b_newbiePvp = maxGrade <= LOW_RANK;
    }

    /// <summary>
    /// Rebuilds myData.inventory_list with the same token pattern. Each object becomes an
    /// InventoryData with its isn, item id and equipped flag from equip_yn, and the first ArrayEnd
    /// ends the loop.
    /// </summary>
    private void ParseMyInventoryData(JsonReader reader)
    {
        InventoryData data = null;

        myData.inventory_list.Clear();

        while (reader.Read())
        {
            if (reader.Token == JsonToken.ObjectEnd)
            {
                myData.inventory_list.Add(data);
            }
            else if (reader.Token == JsonToken.ObjectStart)
            {
                data = new InventoryData();
            }
            else if (reader.Token == JsonToken.ArrayEnd)
            {
                break;
            }
            else if (reader.Token == JsonToken.PropertyName)
            {
                if (JsonUtil.IsPropertyName(reader, "isn"))
                {
                    data.isn = JsonUtil.GetValueLong(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "item_id"))
                {
                    data.item_id = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "equip_yn"))
                {
                    data.equipped = JsonUtil.GetValueBoolean(reader);
                }
            }

        }

    }

    /// <summary>
    /// Handles the friend list response and returns at once on empty input. now is fetched from the
    /// raw string before the token pass because the friendlist array may come earlier in the object
    /// and its timers need now. A missing now gives 0; a value that is not a number makes
    /// long.Parse throw.
    /// </summary>
    public void FriendList(string jsonString)
	{
        if (string.IsNullOrEmpty(jsonString)) return;

        JsonReader reader = new JsonReader(jsonString);

        string nowString = JsonUtil.GetValue(jsonString, "now");
        long now = string.IsNullOrEmpty(nowString) ? 0 : long.Parse(nowString);

        while (reader.Read())
        {
            if (reader.Token == JsonToken.PropertyName)
            {
                if (JsonUtil.IsPropertyName(reader, "friendlist"))
                {
                    // Friend entries are parsed as soon as the key is seen, using the now value
                    // fetched above.
                    ParseFriendListData(reader, now);
                }
                else if (JsonUtil.IsPropertyName(reader, "attendance_cnt"))
                {
                    myData.attendance_cnt = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "attendance_new"))
                {
                    myData.attendance_new = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "attendance_month"))
                {
                    myData.attendance_month = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "mission_list"))
                {
                    MissionManager.UpdateMissionList(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "boss_id"))
                {
                    myData.boss_id = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "honor_pnt"))
                {
                    myData.honor = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "max_boss_life"))
                {
                    myData.max_boss_life = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "boss_play_cnt"))
                {
                    int cnt = JsonUtil.GetValueInt(reader);
                    // Boss lives left equal max_boss_life minus plays, for example 5 and 2 give 3.
                    // If max_boss_life comes later in the response, or is missing, the earlier
                    // stored value is used.
                    myData.boss_life = myData.max_boss_life - cnt;
                }
                else if(JsonUtil.IsPropertyName(reader, "xmas"))
                {
                    // Only a true value changes the background; false leaves the current choice.
                    if(JsonUtil.GetValueBoolean(reader))
                    {
                        lobbyBg = LobbyBg.Christmas;
                    }
                }
                else if (JsonUtil.IsPropertyName(reader, "event_popup_list"))
                {
                    // Rebuilds the event popup list that GetEventPopupData returns.
                    ParseEventPopupListData(reader);                  
                }
                else if (JsonUtil.IsPropertyName(reader, "buy_life_step"))
                {
                    myData.buy_life_step = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "roll_notice"))
                {
                    SharedData.ParseRollNotice(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "event_fortune"))
                {
                    UnlockManager.event_fortune = JsonUtil.GetValueBoolean(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "prev_reward_cnt"))
                {
                    // Goes through the prev_reward_cnt property, so the value is stored in the
                    // secure wrapper.
                    prev_reward_cnt = JsonUtil.GetValueInt(reader);
                }
            }
        }
    }

    /// <summary>
    /// Reads the player's own Facebook profile into myData.data. On a friends key it replaces the
    /// Facebook friend set: users linked by fbid to the old realFriendList_ are removed from
    /// friendList_ first, then the list is emptied and refilled from the friends data array.
    /// </summary>
    public void ParseMyFacebookData(string text)
    {
        JsonReader reader = new JsonReader(text);

        while (reader.Read())
        {
            if (JsonUtil.IsPropertyToken(reader))
            {
                if (JsonUtil.IsPropertyName(reader, "name"))
                {
                    myData.data.nickName = CommonUtil.UnEscapeUriString(JsonUtil.GetValue(reader));
                }
                else if (JsonUtil.IsPropertyName(reader, "id"))
                {
                    myData.data.fbid = JsonUtil.GetValue(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "url"))
                {
                    myData.data.pictureUrl = JsonUtil.GetValue(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "friends"))
                {
                    // Removes one user per old Facebook friend, the first match by fbid.
                    // Afterwards ParseFriendListData can link users again from the new list.
                    for (int i = 0; i < realFriendList_.Count; ++i)
                    {
                        int index = friendList_.FindIndex(x => x.data.fbid == realFriendList_[i].fbid);
                        if (index >= 0)
                        {
                            friendList_.RemoveAt(index);
                        }
                    }
                    realFriendList_.Clear();

                    // This loop runs to the end of the input and only looks for data keys, so keys
                    // after friends are not checked against name, id or url.
                    while (reader.Read())
                    {
                        if (JsonUtil.IsPropertyName(reader, "data"))
                        {
                            ParseFacebookFriendsData(reader);
                        }
                    }
                }                
            }
        }
    }

    /// <summary>
    /// Reads the friends data array. Each object becomes a FriendData appended to realFriendList_,
    /// with the name URI-unescaped. The loop stops at the first ArrayEnd.
    /// </summary>
    private void ParseFacebookFriendsData(JsonReader reader)
    {
        FriendData data = null;

        while (reader.Read())
        {
            if (JsonUtil.IsArrayEndToken(reader))
            {
                break;
            }

            if (JsonUtil.IsObjectStartToken(reader))
            {
                data = new FriendData();
            }
            else if (JsonUtil.IsObjectEndToken(reader))
            {
                realFriendList_.Add(data);
            }
            else if (JsonUtil.IsPropertyToken(reader))
            {
                if (JsonUtil.IsPropertyName(reader, "name"))
                {
                    data.nickName = CommonUtil.UnEscapeUriString(JsonUtil.GetValue(reader));
                }
                else if (JsonUtil.IsPropertyName(reader, "id"))
                {
                    data.fbid = JsonUtil.GetValue(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "picture"))
                {
                    // Reads up to the ObjectEnd that closes the picture object. The url field is
                    // taken from a nested "data" object, whose end does not stop the scan.
                    int depth = 0;
                    while (reader.Read())
                    {
                        if (JsonUtil.IsObjectStartToken(reader)) ++depth;
                        else if (JsonUtil.IsObjectEndToken(reader) && --depth <= 0) break;

                        if (JsonUtil.IsPropertyToken(reader))
                        {
                            if (JsonUtil.IsPropertyName(reader, "url"))
                            {
                                data.pictureUrl = JsonUtil.GetValue(reader);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Walks the friendlist array once. Each object's fields go into the locals below and are
    /// applied to one UserData at that object's ObjectEnd. Only fbid and firstSetKeyTimer are reset
    /// at ObjectStart, so any other field missing from an entry keeps the value from the entry
    /// before it.
    /// </summary>
    private void ParseFriendListData(JsonReader reader, long now)
    {
        UserData user = null;
        string userid = string.Empty;
        string nick = string.Empty;
        string imageUrl = string.Empty;
        string fbid = string.Empty;
        int rank = 0;
        int character = 0;
        int friendship = 0;
        int survival_score = 0;
        int rating = 0;
        int newbieRating = 0;
        int boss_score = 0;
        int hunt_score = 0;
        bool message_blocked = false;
        // Each timer is set up once per field and copied to every user, so a user whose object
        // lacks a time field gets the value of the last Setup.
        TimerData login_timer = new TimerData(0, 0);
        TimerData send_timer = new TimerData(0, 0);
        TimerData recv_timer = new TimerData(0, 0);
        TimerData pickup_timer = new TimerData(0, 0);
        TimerData key_timer = new TimerData(0, 0);
        bool firstSetKeyTimer = false;
        FRIEND_STATE buddyState = FRIEND_STATE.NOT;

        while (reader.Read())
        {
            if(JsonUtil.IsObjectStartToken(reader))
            {
                // Per-entry reset: the key timer is applied only if this entry has its own
                // key_send_dt, and fbid is not carried over from the last entry.
                firstSetKeyTimer = false;
                fbid = string.Empty;
            }
            else if (reader.Token == JsonToken.ObjectEnd)
            {
                // The player's own row is skipped so the player never appears in friendList_.
                if (!IsMyUserId(userid))
                {
                    // Matching order: a Facebook friend with this fbid wins, and its FriendData
                    // replaces the user's or creates a new user. Otherwise an existing user with
                    // this openid is updated. Otherwise a dummy user is added.
                    int realFriendIndex = GetRealFriendIndex(fbid);

                    user = FindUserData(userid);                    

                    if (realFriendIndex >= 0)
                    {
                        if(user != null)
                        {
                            user.data = realFriendList_[realFriendIndex];
                        }
                        else
                        {
                            AddUser(realFriendList_[realFriendIndex]);
                            // AddUser appends without sorting, so the new user is the last entry.
                            user = friendList_[friendList_.Count - 1];
                        }                        
                    }
                    else if (user == null)
                    {
                        user = AddDummyUser(userid);
                        user.data.openid = userid;
                    }

                    // The server fbid is written only when the FriendData has none, so a linked
                    // Facebook entry keeps its own.
                    if(string.IsNullOrEmpty(user.data.fbid)) user.data.fbid = fbid;

                    // userid is set on every path, including users created from a Facebook entry,
                    // so FindUserData can find them next time.
                    user.userid = userid;
                    user.level = rank;
                    user.character = character;
                    user.friendship = friendship;
                    user.message_blocked = message_blocked;
                    // The same TimerData objects are assigned to every user in this pass, so all
                    // users share these timer instances after the loop.
                    user.pickup_timer = pickup_timer;
                    user.login_timer = login_timer;
                    user.send_timer = send_timer;
                    user.recv_timer = recv_timer;
                    if (firstSetKeyTimer) user.key_timer = key_timer;
                    user.nick = nick;
                    // When the server gives no nickname, the user id is shown instead.
                    if (string.IsNullOrEmpty(user.nick)) user.nick = userid;
                    // Users linked to a Facebook friend keep their existing buddystate; only the
                    // other users take the server value.
                    if(realFriendIndex < 0) user.buddystate = buddyState;
                    user.survival_score = survival_score;
                    user.rating = rating;
                    user.newbie_rating = newbieRating;
                    user.boss_score = boss_score;
                    user.hunt_score = hunt_score;
                }
            }
            else if(reader.Token == JsonToken.ArrayEnd)
            {
                break;
            }
            else if(reader.Token == JsonToken.PropertyName)
            {
                if (JsonUtil.IsPropertyName(reader, "ctype"))
                {
                    character = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "lv"))
                {
                    rank = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "openid"))
                {
                    userid = JsonUtil.GetValue(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "fbid"))
                {
                    fbid = JsonUtil.GetValue(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "nick"))
                {
                    nick = JsonUtil.GetValue(reader);
                }
				else if (JsonUtil.IsPropertyName(reader, "block-message?"))
				{
					message_blocked = JsonUtil.GetValueBoolean(reader);
				}
                else if (JsonUtil.IsPropertyName(reader, "img_url"))
                {
                    imageUrl = CryptUtil.AESDecryptURL(JsonUtil.GetValue(reader));
                }
                else if (JsonUtil.IsPropertyName(reader, "pickup_reset_dt"))
                {
                    // Argument order differs from the timers below: pickup takes now first and the
                    // reset time second, while login, send, recv and key take the event time first
                    // and now second.
                    pickup_timer.Setup(now, JsonUtil.GetValueLong(reader));
                }
				else if (JsonUtil.IsPropertyName(reader, "login_dt"))
				{
                    login_timer.Setup(JsonUtil.GetValueLong(reader), now);
				}
				else if (JsonUtil.IsPropertyName(reader, "send_dt"))
				{
                    send_timer.Setup(JsonUtil.GetValueLong(reader), now);
				}
				else if (JsonUtil.IsPropertyName(reader, "recv_dt"))
				{
                    recv_timer.Setup(JsonUtil.GetValueLong(reader), now);
				}
				else if (JsonUtil.IsPropertyName(reader, "key_send_dt"))
				{
                    firstSetKeyTimer = true;
                    key_timer.Setup(JsonUtil.GetValueLong(reader), now);
				}
				else if (JsonUtil.IsPropertyName(reader, "buddystate"))
				{
					buddyState = (FRIEND_STATE)JsonUtil.GetValueInt(reader);
				}
				else if (JsonUtil.IsPropertyName(reader, "score"))
				{
					survival_score = JsonUtil.GetValueInt(reader);
				}
				else if (JsonUtil.IsPropertyName(reader, "rating"))
				{
					rating = JsonUtil.GetValueInt(reader);
				}
				else if (JsonUtil.IsPropertyName(reader, "newbierating"))
				{
					newbieRating = JsonUtil.GetValueInt(reader);
				}
				else if (JsonUtil.IsPropertyName(reader, "boss_score"))
				{
					boss_score = JsonUtil.GetValueInt(reader);
				}
				else if (JsonUtil.IsPropertyName(reader, "hunt_pnt"))
				{
					hunt_score = JsonUtil.GetValueInt(reader);
				}
            }
        }
    }

    /// <summary>
    /// Appends without a duplicate check and without sorting.
    /// </summary>
    public void AddFriend(UserData data)
    {
        friendList_.Add(data);
    }

    /// <summary>
    /// Removes the first entry equal to data. Nothing happens when it is absent.
    /// </summary>
    public void RemoveFriend(UserData data)
	{
        
        friendList_.Remove(data);
	}

    /// <summary>
    /// A read-only wrapper over the live list, so later changes to friendList_ show through it.
    /// </summary>
    public IList<UserData> GetFriendList()
    {
        return friendList_.AsReadOnly();
    }

	public bool IsRequested()
	{
        return GetRequestedCount() > 0;
	}

    /// <summary>
    /// Counts users whose buddystate is REQUESTED. IsRequested is true when at least one exists.
    /// </summary>
    public int GetRequestedCount()
    {
        int count = 0;

        for (int i = 0; i < friendList_.Count; ++i)
        {
            if (friendList_[i].buddystate == FRIEND_STATE.REQUESTED) count++;
        }
        return count;
    }

    public int GetFriendCount()
    {
        int count = 0;

        for (int i = 0; i < friendList_.Count; ++i)
        {
            if (friendList_[i].buddystate == FRIEND_STATE.ISFRIEND) count++;
        }
        return count;
    }

    public int GetUnreadMessage()
    {
        return myData.unread_msg;
    }

    public void SetUnreadMessage(int ct)
    {
        myData.unread_msg = ct;
    }


    /// <summary>
    /// Returns the first user whose userid equals the argument, or null when there is none.
    /// </summary>
    public UserData FindUserData(string userid)
    {
        for (int i = 0; i < friendList_.Count; ++i)
        {
            if (friendList_[i].userid == userid) return friendList_[i];
        }
        return null;
    }

    /// <summary>
    /// Hashes each userid with Plugins.common.GenerateHash and compares the result to usn. Every
    /// call rehashes entries until a match is found.
    /// </summary>
    public UserData FindUserDataByUsn(int usn)
    {
        for(int i=0; i< friendList_.Count; i++)
        {
            if ((long)Plugins.common.GenerateHash(friendList_[i].userid) == usn)
                return friendList_[i];
        }
        return null;
    }

    /// <summary>
    /// Returns the first user whose shown character matches, or null.
    /// </summary>
    public UserData FindUserDataByCharacter(int characterId)
    {
        for(int i=0; i<friendList_.Count; ++i)
        {
            if(friendList_[i].character == characterId) return friendList_[i];
        }
        return null;
    }

    /// <summary>
    /// The player's own id gives myData's picture. An unknown user gives defaultValue. A known user
    /// gives its stored URL, which may be empty.
    /// </summary>
    public string FindUserPictureURL(string userid, string defaultValue)
    {
        if (IsMyUserId(userid)) return myData.data.pictureUrl;

        var data = FindUserData(userid);
        if (data == null) return defaultValue;
        return data.data.pictureUrl;
    }

    /// <summary>
    /// Returns the character id of the slot-1 character (myData.csn), or 1 when that csn is not in
    /// the list.
    /// </summary>
    public int GetMyCharacter()
    {
        for (int i = 0; i < myData.character_list.Count; ++i)
        {
            if (myData.character_list[i].csn == myData.csn) return myData.character_list[i].character;
        }

        return 1;
    }

    /// <summary>
    /// Gives 1 when the slot is empty or the slot index is not 1 to 3.
    /// </summary>
    public int GetMyCharacterBySlotIndex(int slotIndex)
    {
        CharacterData data = GetMyCharacterDataBySlotIndex(slotIndex);
        if (data == null) return 1;
        return data.character;
    }



    /// <summary>
    /// Marks the character as new, records it in the character history, then reports the
    /// opened-character count to Game Center. The order matters: OpenHistory runs before the count
    /// is read.
    /// </summary>
    public void AddMyCharacter(CharacterData data)
    {
        data.isNew = true;
        myData.character_list.Add(data);
        CharacterDataManager.OpenHistory(data.character);
        Plugins.GameCenter.ReportScore(PluginsGameCenter.eLeaderBoardID.TotalMonsterCollected, CharacterDataManager.GetOpenedCharacterCount());
    }

    public void AddEnemyCharacter(CharacterData data)
    {
        enemyData.character_list.Add(data);
    }

    /// <summary>
    /// Removes only the first character with this csn.
    /// </summary>
    public void RemoveMyCharacter(int csn)
    {
        for (int i = 0; i < myData.character_list.Count; ++i)
        {
            if (myData.character_list[i].csn == csn)
            {
                myData.character_list.RemoveAt(i);
                return;
            }
        }
    }

    public bool IsExistCharacter(int csn)
    {        
        foreach (var data in myData.character_list)
        {
            if (data.csn == csn)
                return true;
        }
        return false;
    }

    /// <summary>
    /// -1 means the slot-1 character. When no match is found, a new CharacterData with myData.csn
    /// and character 1 is returned but not added to the list, so changes made to it are not kept.
    /// </summary>
    public CharacterData GetMyCharacterData(long csn = -1)
    {
        if (csn == -1) csn = myData.csn;

        foreach (var data in myData.character_list)
        {
            if (data.csn == csn) return data;
        }
        return new CharacterData()
        {
            csn = myData.csn,
            character = 1,
        };
    }

    /// <summary>
    /// Slot 1 maps to csn, 2 to slot2csn and 3 to slot3csn. Any other index, or a csn of 0 or less,
    /// means an empty slot and gives null.
    /// </summary>
    public CharacterData GetMyCharacterDataBySlotIndex(int slotIndex)
    {
        int csn = 0;
        if (slotIndex == 1) csn = myData.csn;
        else if (slotIndex == 2) csn = myData.slot2csn;
        else if (slotIndex == 3) csn = myData.slot3csn;
        if (csn <= 0) return null;
        return GetMyCharacterData(csn);
    }

    /// <summary>
    /// Reverse of the slot lookup. Gives 0 when the csn is in no slot.
    /// </summary>
    public int GetSlotIndexByCSN(int csn)
    {
        if (csn == myData.csn) return 1;
        if (csn == myData.slot2csn) return 2;
        if (csn == myData.slot3csn) return 3;
        return 0;
    }

    /// <summary>
    /// Returns the first owned character with this character id, or null.
    /// </summary>
    public CharacterData GetMyCharacterDataByCharacterId(int character)
    {
        foreach (var item in myData.character_list)
        {
            if (item.character == character) return item;
        }

        return null;
    }

    /// <summary>
    /// Same lookup over the enemy team, defaulting to enemyData.csn. It also returns an unlisted
    /// placeholder when nothing matches.
    /// </summary>
    public CharacterData GetEnemyCharacterData(int csn = -1)
    {
        if (csn == -1) csn = enemyData.csn;

        foreach (var data in enemyData.character_list)
        {
            if (data.csn == csn) return data;
        }
        return new CharacterData()
        {
            csn = enemyData.csn,
            character = 1,
        };
    }

    /// <summary>
    /// When the slot-1 character exists, only its exp is updated and the character argument is
    /// ignored. Otherwise a new entry with csn 1 is added.
    /// </summary>
    public CharacterData AddMyCharacterData(int character, int exp)
    {
        foreach (var data in myData.character_list)
        {
            if (data.csn == myData.csn)
            {
                data.exp = exp;
                return data;
            }
        }

        var newData = new CharacterData();
        newData.character = character;
        newData.csn = 1;
        newData.exp = exp;
        myData.character_list.Add(newData);

        return newData;
    }


    /// <summary>
    /// Creates a user with an empty FriendData so later code can read user.data without a null
    /// check, and appends it to friendList_.
    /// </summary>
    public UserData AddDummyUser(string userid)
    {
        var data = new UserData();
        data.userid = userid;
        data.data = new FriendData();
        AddFriend(data);
        return data;
    }


    public bool IsMyUserId(string userid)
    {
        return myData.userid == userid;
    }

    /// <summary>
    /// The player counts as their own real friend. Unknown users are not real friends.
    /// </summary>
    public bool IsMyRealFriend(string userid)
    {
        if (IsMyUserId(userid)) return true;

        var data = FindUserData(userid);
        if (data == null) return false;

        return data.isRealFriend ;
    }

    /// <summary>
    /// Updates the exp of the first character with this csn. Nothing happens when it is absent.
    /// </summary>
    public void SetCharacterExp(int csn, int exp)
    {
        foreach(var data in myData.character_list)
        {
            if(csn == data.csn)
            {
                data.exp = exp;
                return;
            }
        }
    }

    /// <summary>
    /// Same update for the slot-1 character.
    /// </summary>
    public void SetCharacterExp(int exp)
    {
        foreach(var data in myData.character_list)
        {
            if(myData.csn == data.csn)
            {
                data.exp = exp;
                return;
            }
        }
    }

    /// <summary>
    /// Gives 0 when the csn is not owned.
    /// </summary>
    public int GetCharacterExp(int csn)
    {
        foreach(var data in myData.character_list)
        {
            if (csn == data.csn) return data.exp;
        }
        return 0;
    }



    /// <summary>
    /// New items start unequipped, so GetInventoryCount includes them.
    /// </summary>
    public void AddInventory(long isn, int item_id)
    {
        var inven = new InventoryData();
        inven.isn = isn;
        inven.item_id = item_id;
        inven.equipped = false;
        myData.inventory_list.Add(inven);
    }

    /// <summary>
    /// An isn of 0 is ignored. Only the first matching item is removed.
    /// </summary>
    public void RemoveInventory(long isn)
    {
        if (isn == 0) return;

        for (int i = 0; i < myData.inventory_list.Count; ++i)
        {
            if (myData.inventory_list[i].isn == isn)
            {
                myData.inventory_list.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Applies the four new item isn values to a character and updates the equipped flags of the
    /// inventory. The flags are updated before the character's fields are overwritten, so the old
    /// isn values can still be read there. An item that is both old and new stays equipped because
    /// the first test wins.
    /// </summary>
    public void EquipInventory(int csn, long weapon_isn, long armor_isn, long necklace_isn, long ring_isn)
    {
        var data = GetMyCharacterData(csn);
        if (data == null) return;

        // The new items are marked equipped and the ones they replace unequipped, so a replaced
        // item is back in the equipment list.
        foreach (var inven in myData.inventory_list)
        {
            if ((inven.isn == weapon_isn) || (inven.isn == armor_isn) || (inven.isn == necklace_isn) || (inven.isn == ring_isn))
            {
                inven.equipped = true;
            }
            else if ((inven.isn == data.weapon_isn) || (inven.isn == data.armor_isn) || (inven.isn == data.necklace_isn) || (inven.isn == data.ring_isn))
            {
                inven.equipped = false;
            }
        }

        data.weapon_isn = weapon_isn;
        data.armor_isn = armor_isn;
        data.necklace_isn = necklace_isn;
        data.ring_isn = ring_isn;
    }

    /// <summary>
    /// Gives 0 for an isn of 0 or one not in the inventory.
    /// </summary>
    public int FindInventoryItemId(long isn)
    {
        if (isn == 0) return 0;


        for (int i = 0; i < myData.inventory_list.Count; ++i)
        {
            if (myData.inventory_list[i].isn == isn)
            {
                return myData.inventory_list[i].item_id;
            }
        }
        return 0;
    }

    /// <summary>
    /// Counts only unequipped items. For example, 10 items with 3 equipped give 7.
    /// </summary>
    public int GetInventoryCount()
    {
        int count = 0;
        for (int i = 0; i < myData.inventory_list.Count; ++i)
        {
            if (myData.inventory_list[i].equipped == false) count++;
        }
        return count;
    }

    /// <summary>
    /// The UI event is dispatched only when the flag actually changes, so repeated calls with the
    /// same value send nothing.
    /// </summary>
    public void SetFriendTapNewIcon(bool plug)
    {
        if (myData.tap_newicon == plug) return;

        myData.tap_newicon = plug;

        SingletonMono<EventManager>.Instance.dispatchEvent(
            new CustomEventObj(CustomEventObj.UI_FRIEND_TAP_NEW));
    }

    public bool GetFriendTapNewIcon() { return myData.tap_newicon; }

    /// <summary>
    /// The generic tutorial counts as cleared once its reward step bit is set.
    /// </summary>
    public bool IsGenericTutorialCleared() { return CheckTutorialCleared(TUTORIAL_STEP.TUTORIAL_REWARD); }

    /// <summary>
    /// Tests the step's bit in the mask. For example, a mask of 5 (bits 1 and 4) reports a step of
    /// value 4 as cleared and a step of value 2 as not cleared.
    /// </summary>
    public bool CheckTutorialCleared(TUTORIAL_STEP step)
    {
        return (myData.tutorial_step & (long)step) != 0;
    }

    /// <summary>
    /// ORs the step into the mask, so clearing a step twice changes nothing. It also ends the
    /// running tutorial if that step was the one playing.
    /// </summary>
    public void SetTutorialCleared(TUTORIAL_STEP step)
    {
        myData.tutorial_step |= (long)step;

        if (playingTutorial_ == step)
        {
            playingTutorial_ = TUTORIAL_STEP.NONE; // End
        }
    }

    /// <summary>
    /// Marks the step locally first, then sends the whole mask, not just the one step, in a
    /// tutorialend request.
    /// </summary>
    public void SendTutorialEnd(TUTORIAL_STEP step, GameObject eventListener = null, string methodName = null)
    {
        SetTutorialCleared(step);

        string postData = "tutorialend?step=" + myData.tutorial_step;
        WWWUtil.instance.Get(postData, eventListener, methodName, "LoadTitle");
    }

    public void SetTutorialPlay(TUTORIAL_STEP step)
    {
        playingTutorial_ = step;
    }

    public bool IsTutorialPlaying(TUTORIAL_STEP step)
    {
        return playingTutorial_ == step;
    }

    /// <summary>
    /// Returns the first owned character of this grade that sits in none of the three slots, or
    /// null.
    /// </summary>
    public CharacterData GetTutorialRewardCharacter(int grade)
    {
        foreach (var item in myData.character_list)
        {
            if (myData.csn == item.csn) continue;
            if (myData.slot2csn == item.csn) continue;
            if (myData.slot3csn == item.csn) continue;
            if (item.grade == grade)
            { 
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// The slots count as full once the list reaches CommonUtil.MaxCharacterCount, which Login sets
    /// from char_inven_cnt.
    /// </summary>
    public bool IsCharacterSlotFull()
    {
        return myData.character_list.Count >= CommonUtil.MaxCharacterCount;
    }

	/// <summary>
	/// Requests the friend list with login=0 and the current language code. The response is handed
	/// to listener's methodName; FriendList is the parser for that response.
	/// </summary>
	public void SendUpdateFriendList(GameObject listener, string methodName, bool updateFriend = true)
    {
        var url = new StringBuilder(10000);
        url.Append("friendlist?login=0&locale=" + LocalizationModule.GetLanguageCode());
        WWWUtil.instance.Get(url.ToString(), listener, methodName, "LoadTitle");
	}

    /// <summary>
    /// Checks the set by the enum's integer value.
    /// </summary>
    public bool IsEventRewarded(EventReward id)
	{
		return eventRewardList_.Contains((int)id);
	}

	public void SetEventRewarded(int id)
	{
		eventRewardList_.Add (id);
	}

	/// <summary>
	/// Clears the set, then adds the value of every event_id property found anywhere in the JSON,
	/// at any depth.
	/// </summary>
	public void UpdateEventRewardList(string result)
	{
		eventRewardList_.Clear();

		JsonReader reader = new JsonReader(result);

		while (reader.Read())
		{
			if (JsonUtil.IsPropertyName (reader, "event_id"))
			{
				eventRewardList_.Add ( JsonUtil.GetValueInt (reader) );
			}
		}
	}

    /// <summary>
    /// Stays null until an event_popup_list has been parsed. Each parse replaces it with a new
    /// list.
    /// </summary>
    private List<EventPopupData> _eventPopupDataList;

    /// <summary>
    /// Reads the popup array. The first ArrayStart creates a new list, each object becomes an
    /// EventPopupData, and the first ArrayEnd stops the loop.
    /// </summary>
    private void ParseEventPopupListData(JsonReader reader)
    {
        EventPopupData data = null;

        while(reader.Read())
        {
            if (JsonUtil.IsArrayStartToken(reader))
            {
                _eventPopupDataList = new List<EventPopupData>();
            }
            else if (JsonUtil.IsObjectStartToken(reader))
            {
                data = new EventPopupData();
            }
            else if (JsonUtil.IsObjectEndToken(reader))
            {
                _eventPopupDataList.Add(data);
            }
            else
            {
                if (JsonUtil.IsArrayEndToken(reader))
                {
                    break;
                }

                if (JsonUtil.IsPropertyName(reader, "text"))
                {
                    data.text = JsonUtil.GetValue(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "title"))
                {
                    data.title = JsonUtil.GetValue(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "url"))
                {
                    data.webUrl = JsonUtil.GetValue(reader);
                }
            }
        }
    }

    /// <summary>
    /// Gives a copy as an array, or null when there are no popups.
    /// </summary>
    public EventPopupData[] GetEventPopupData()
    {
        if(_eventPopupDataList != null && _eventPopupDataList.Count > 0)
        {
            return _eventPopupDataList.ToArray();
        }
        return null;
    }

    /// <summary>
    /// True when no slotted character is above LOW_RANK. Unslotted characters are ignored, and an
    /// empty list also gives true.
    /// </summary>
    public bool ScanNewbieDeck()
    {
        foreach (CharacterData characterData in myData.character_list)
        {
            if (characterData.csn == instance.myData.csn || characterData.csn == instance.myData.slot2csn || characterData.csn == instance.myData.slot3csn)
            {
                if(characterData.grade > LOW_RANK)
                {
                    return false;
                }                
            }
        }
        return true;
    }

    /// <summary>
    /// Reads an enemy object up to the first ObjectEnd at its own level. Each char key with a
    /// single trailing digit opens that character's object, which is read to its own ObjectEnd and
    /// appended to the enemy list. Party buffs are then computed from the first three characters.
    /// enemyData.character_list is not emptied here; Clear empties it.
    /// </summary>
    public void ParseEnemyData(JsonReader reader)
    {
        int[] seed = new int[3];

        while (reader.Read())
        {
            if (JsonUtil.IsObjectEndToken(reader))
            {
                break;
            }

            if (JsonUtil.IsPropertyToken(reader))
            {
                if (JsonUtil.IsPropertyName(reader, "img_url"))
                {
                    enemyData.profile_image_url = CryptUtil.AESDecryptURL(JsonUtil.GetValue(reader));
                }
                else if (reader.Value.ToString().StartsWith("seed") && reader.Value.ToString().Length == 5)
                {
                    string str = reader.Value.ToString();
                    int wordIndex = int.Parse(str.Substring(str.Length - 1)) - 1;
                    seed[wordIndex] = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "openid"))
                {
                    enemyData.openid = JsonUtil.GetValue(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "nick"))
                {
                    enemyData.nick = CommonUtil.UnEscapeUriString(JsonUtil.GetValue(reader));
                }
                else if (reader.Value.ToString().StartsWith("char") && reader.Value.ToString().Length == 5)
                {
                    string str = reader.Value.ToString();
                    // The slot digit is the csn. For example, char2 gives csn 2 and slot2csn 2,
                    // and it sets enemySlot[1].
                    int wordIndex = int.Parse(str.Substring(str.Length - 1));
                    CharacterData data = new CharacterData();
                    data.csn = wordIndex;
                    switch (wordIndex)
                    {
                        case 1:
                            enemyData.csn = wordIndex;
                            break;
                        case 2:
                            enemyData.slot2csn = wordIndex;
                            break;
                        case 3:
                            enemyData.slot3csn = wordIndex;
                            break;
                    }

                    SharedData.enemySlot[wordIndex - 1].Set(wordIndex);


                    // character enchant

                    while (reader.Read())
                    {
                        if (JsonUtil.IsObjectEndToken(reader))
                        {
                            // The character is appended when its own object closes, so the outer
                            // ObjectEnd check only sees the enemy object's end.
                            AddEnemyCharacter(data);
                            break;
                        }
                        if (JsonUtil.IsPropertyName(reader, "enchant"))
                        {
                            data.enchant_lv = JsonUtil.GetValueInt(reader);
                        }
                        else if (JsonUtil.IsPropertyName(reader, "ctype"))
                        {
                            data.character = JsonUtil.GetValueInt(reader);
                        }
                        else if (JsonUtil.IsPropertyName(reader, "lv"))
                        {
                            data.level = JsonUtil.GetValueInt(reader);
                        }
                        else if (JsonUtil.IsPropertyName(reader, "strategy"))
                        {
                            data.strategyType = (StrategyType)JsonUtil.GetValueInt(reader);
                        }
                        else if (JsonUtil.IsPropertyName(reader, "item1"))
                        {
                            data.weapon_item_id = JsonUtil.GetValueInt(reader);
                        }
                        else if (JsonUtil.IsPropertyName(reader, "item2"))
                        {
                            data.armor_item_id = JsonUtil.GetValueInt(reader);
                        }
                        else if (JsonUtil.IsPropertyName(reader, "item3"))
                        {
                            data.necklace_item_id = JsonUtil.GetValueInt(reader);
                        }
                        else if (JsonUtil.IsPropertyName(reader, "item4"))
                        {
                            data.ring_item_id = JsonUtil.GetValueInt(reader);
                        }

                    }
                }
            }

        }

        var enemyCharacterData = enemyData.character_list;

        // With fewer than three enemy characters, the party buffs keep their earlier values.
        if(enemyCharacterData.Count < 3)
        {
            return;
        }

        int seedValue;
        AttackType attackType;

        PARTY_BUFF partyBuff1 = CommonUtil.CheckPartyBuff1(enemyCharacterData[0], enemyCharacterData[1], enemyCharacterData[2], out seedValue, out seedValue);
        PARTY_BUFF partyBuff2 = CommonUtil.CheckPartyBuff2(enemyCharacterData[0], enemyCharacterData[1], enemyCharacterData[2], out attackType, out seedValue);

        enemyData.partyBuff1 = partyBuff1;
        enemyData.partyBuff2 = partyBuff2;
    }

    /// <summary>
    /// Builds a new UserData from myData each call. The data field refers to the same FriendData
    /// object as myData.data, so changes to it show in both.
    /// </summary>
    public UserData GetMyUserData()
    {
        return new UserData()
        {
            boss_score = myData.boss_score,
            character = GetMyCharacter(),
            data = myData.data,
            hunt_score = myData.hunt_score,
            nick = myData.nick,
            userid = myData.userid,
        };
    }

    /// <summary>
    /// The punishment queries all go through punish_, which Login fills from the block end times.
    /// </summary>
    public bool CheckPunished(Punish punish)
    {
        return punish_.Check(punish);
    }

    public string GetPunishText(Punish punish)
    {
        return punish_.GetText(punish);
    }

    public string GetPunishRemainTimeString(Punish punish)
    {
        return punish_.GetRemainTimeString(punish);
    }

    public bool HasPunishNotice()
    {
        return string.IsNullOrEmpty(punish_.notice) == false;
    }

    public string GetPunishNotice()
    {
        return punish_.notice;
    }

    /// <summary>
    /// Gives null for an out-of-range index, for example any index while the table is empty.
    /// </summary>
    public FriendRewardData GetFriendRewardDataByIndex(int index)
    {
        if (index < 0 || index >= rewardDataList_.Count)
            return null;

        return rewardDataList_[index];
    }

    /// <summary>
    /// Random friend pool and current choice, set from outside through the properties below.
    /// </summary>
    private UserData mRandomFriendData;

    private List<UserData> mRandomFriendList;

    public List<UserData> RandomFriendList
    {
        get { return mRandomFriendList; }
        set { mRandomFriendList = value; }
    }

    public UserData RandomFriendData
    {
        get { return mRandomFriendData; }
        set { mRandomFriendData = value; }
    }

    /// <summary>
    /// Picks a random entry and removes it from the pool. If the pick is already a known user or
    /// the player, it tries again. It returns null once the pool is empty or null, so repeated
    /// calls use up the pool.
    /// </summary>
    public UserData GetRandomFriend()
    {
        if (null != mRandomFriendList && mRandomFriendList.Count > 0)
        {
            // UnityEngine.Random.Range with int arguments excludes the upper bound, so r is always
            // a valid index.
            int r = UnityEngine.Random.Range(0, mRandomFriendList.Count);
            UserData ud = mRandomFriendList[r];
            mRandomFriendList.RemoveAt(r);

            if (CheckRandomFriend(ud.userid) || FriendManager.instance.myData.userid == ud.userid)
                return GetRandomFriend();
            else
                return ud;
        }

        return null;
    }

    /// <summary>
    /// Appends to the pool. The pool must already have been set through RandomFriendList.
    /// </summary>
    public void AddRandomFriend(UserData data)
    {
        mRandomFriendList.Add(data);
    }

    /// <summary>
    /// True when the id is already in friendList_. GetRandomFriend uses this to skip known users.
    /// </summary>
    public bool CheckRandomFriend(string userID)
    {
        return null != FindUserData(userID);
    }

    public void RemoveRandomFriend(string userID)
    {
        for (int i = 0; i < mRandomFriendList.Count; i++)
            if (mRandomFriendList[i].userid == userID)
                mRandomFriendList.RemoveAt(i);
    }
}
