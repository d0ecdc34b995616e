/*
 * Keeps a table of missions keyed by id, loaded from a JSON text asset the first time the lazily
 * created singleton is used, and merges server state into it. Server mission lists are parsed
 * token by token into accomplishment, reward, count and visibility flags. Newly accomplished
 * missions are flagged as updated, either at once or through a deferred queue, and CheckAlarm
 * gathers flagged missions into one alarm popup. Static queries filter the table by category and
 * by unclaimed rewards. Purchase-accumulation missions get their reward flag from the player's
 * total saved amount.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class MissionManager
{
    private const int MISSION_NEWBIE_DAY = 6; // 新規ユーザー向けミッションID
    private const int MISSION_NEWBIE_WEEK = 1006; // 新規ユーザー向けミッションID
    private static MissionManager instance_;
    /// <summary>
    /// Starts true; SetLoginNewIcon clears it after dispatching the new-mission event once, and
    /// Reset leaves it unchanged.
    /// </summary>
    public static bool login_updated = true;

    private Dictionary<int, MissionData> missionTable_ = new Dictionary<int, MissionData>(); // ミッションIDをキーにした辞書
    /// <summary>
    /// Ids of missions accomplished during a lazy update, waiting for AlarmLazyUpdatedMissions to
    /// flag and announce them.
    /// </summary>
    private List<int> listLazyUpdatedMission = new List<int>();

    private MissionManager()
    {
    }

    public static MissionManager instance
    {
        get
        {
            if (instance_ == null)
            {
                instance_ = new MissionManager();
            }

            // The table is reloaded whenever it is empty, so if the text asset fails to load,
            // every access tries again.
            if (instance_.missionTable_.Count == 0)
            {
                instance_.LoadMissionData();
            }

            return instance_;
        }
    }

    /// <summary>
    /// インスタンスをリセットし、ミッションテーブル再初期化
    /// </summary>
    public static void Reset()
    {
        // The next access builds a new manager and reloads the table, so any server state merged
        // so far is dropped.
        instance_ = null;
    }

    // ミッションテーブルをJSONから読み込む
    private void LoadMissionData()
    {
        missionTable_.Clear();

        // Title and description values in the file are keys looked up in this dictionary, not
        // display text.
        StringDictionary localDic = new StringDictionary("missionList.txt");
        TextAsset textAsset = AssetBundleLoader.Load("text/data/missionList.txt", typeof(TextAsset)) as TextAsset;

        if (null == textAsset)
        {
            return;
        }

        MissionData data = null;
        JsonReader reader = new JsonReader(textAsset.text);

        while (reader.Read())
        { 
            if ("ObjectStart" == reader.Token.ToString()) 
            {
                // Each object in the file becomes one MissionData, and the properties read before
                // its ObjectEnd fill it.
                data = new MissionData();
            } 
            else if ("ObjectEnd" == reader.Token.ToString())
            {
                // Dictionary.Add throws on a repeated key, so every mission id in the file must be
                // unique.
                missionTable_.Add(data.id, data);
            }
            else if ("PropertyName" == reader.Token.ToString())
            {
                if (JsonUtil.IsPropertyName(reader, "id"))
                {
                    data.id = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "title"))
                {
                    data.title = localDic.Get(JsonUtil.GetValue(reader));
                }
                else if (JsonUtil.IsPropertyName(reader, "description"))
                {
                    data.desc = localDic.Get(JsonUtil.GetValue(reader));
                }
                else if (JsonUtil.IsPropertyName(reader, "mission_type"))
                {
                    data.mission_type = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "daily_type"))
                {
                    data.daily_type = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "reward_type"))
                {
                    data.reward_type = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "reward_qty"))
                {
                    data.reward_qty = JsonUtil.GetValueInt(reader);
                }   
                else if (JsonUtil.IsPropertyName(reader, "reward_type_2"))
                {
                    data.reward_type_2 = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "reward_qty_2"))
                {
                    data.reward_qty_2 = JsonUtil.GetValueInt(reader);
                }   
                else if (JsonUtil.IsPropertyName(reader, "cond1"))
                {
                    data.cond1 = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "cond2"))
                {
                    data.cond2 = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "icon_sprite"))
                {
                    data.icon_sprite = JsonUtil.GetValue(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "text_color"))
                {
                    data.text_color = JsonUtil.GetValue(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "required_mission_id"))
                {
                    data.required_mission_id = JsonUtil.GetValueInt(reader);
                }
            }
        }
    }

    /// <summary>
    /// 指定したカテゴリのミッションデータを返す
    /// 0->イベントミッション(カテゴリ4,5)
    /// </summary>
    public static MissionData[] GetMissionDataList(int category)
    {
        List<MissionData> list = new List<MissionData>();

        Dictionary<int, MissionData>.Enumerator e = instance.missionTable_.GetEnumerator();

        while (e.MoveNext())
        {
            // Category 0 combines visible category-4 missions with every category-5 mission,
            // visible or not.
            if (category == 0)
            {
                if ((e.Current.Value.visible && e.Current.Value.category == 4) || (e.Current.Value.category == 5))
                {
                    // The two newbie missions are listed only while FriendManager.ScanNewbieDeck
                    // returns true; other missions need no such check.
                    if (e.Current.Value.id == MISSION_NEWBIE_DAY || e.Current.Value.id == MISSION_NEWBIE_WEEK) 
                    {
                        if (!FriendManager.instance.ScanNewbieDeck()) {
                            continue;
                        }
                        list.Add(e.Current.Value);
                    }
                    else 
                    {
                        list.Add(e.Current.Value);
                    }
                }
            }
            else if (e.Current.Value.visible)
            {
                if (e.Current.Value.category == category)
                {
                    if (e.Current.Value.id == MISSION_NEWBIE_DAY || e.Current.Value.id == MISSION_NEWBIE_WEEK ) 
                    {
                        if (!FriendManager.instance.ScanNewbieDeck()) {
                            continue;
                        }
                        list.Add(e.Current.Value);
                    }
                    else 
                    {
                        list.Add(e.Current.Value);
                    }
                }
            }
        }

        // The order follows the dictionary's enumeration; no sorting is applied.
        return list.ToArray();
    }

    /// <summary>
    /// IDを指定したデータを返す
    /// </summary>
    public static MissionData GetMissionData(int id)
    {
        // Unknown ids return null rather than throwing, and the callers below check for null.
        if (!instance.missionTable_.ContainsKey(id))
        {
            return null;
        }

        return instance.missionTable_[id];
    }

    /// <summary>
    /// まだ受け取っていない報酬が存在するかどうか
    /// </summary>
    public static bool IsRewardExist(int category = -1)
    {
        return (GetRewardCount(category) > 0);
    }

    /// <summary>
    /// まだ受け取っていない報酬の数
    /// -1->全カテゴリ(カテゴリ5を除く) 0->カテゴリ4,5
    /// </summary>
    public static int GetRewardCount(int category = -1)
    {
        // Counts missions that are visible, accomplished and not yet rewarded, then filters by
        // category. A value of -1 takes all but category 5, 0 takes categories 4 and 5, and any
        // other value takes its own category. For example, a visible, accomplished, unclaimed
        // category-5 mission counts for 0 and 5 but not for -1.
        Dictionary<int, MissionData>.Enumerator e = instance.missionTable_.GetEnumerator();

        int cnt = 0;

        if (category == -1)
        {
            while (e.MoveNext())
            {
                if (e.Current.Value.visible)
                {
                    if (!e.Current.Value.reward_yn)
                    {
                        if (e.Current.Value.accomplish_yn)
                        {
                            if (e.Current.Value.category != 5) cnt++; // ログインイベントを含まない。
                        }
                    }
                }
            }
        }
        else if (category == 0)
        {
            while (e.MoveNext())
            {
                if (e.Current.Value.visible)
                {
                    if (!e.Current.Value.reward_yn)
                    {
                        if (e.Current.Value.accomplish_yn)
                        {
                            if (e.Current.Value.category == 4 || e.Current.Value.category == 5)
                            {
                                cnt++;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            while (e.MoveNext())
            {
                if (e.Current.Value.visible)
                {
                    if (!e.Current.Value.reward_yn)
                    {
                        if (e.Current.Value.accomplish_yn)
                        {
                            if (e.Current.Value.category == category) cnt++;
                        }
                    }
                }
            }
        }

        return cnt;
    }

    /// <summary>
    /// ミッションリストを受信する
    /// yn値をinstanceに更新する（アラームは出さない）
    /// </summary>
    public static void ReceiveMissionList(string text)
    {
        JsonReader reader = new JsonReader(text);

        while (reader.Read())
        {
            if (JsonUtil.IsPropertyName(reader, "missionlist"))
            {
                // The reader is handed on at the missionlist property, so UpdateMissionList
                // consumes that array. With update and checkAlarm false, the flags are stored but
                // nothing is marked updated and no alarm opens.
                UpdateMissionList(reader, false, false, false);

                // ホームアイコンに新しいアイコンを表示するかどうか
                SetLoginNewIcon();
            }
        }
    }



    /// <summary>
    /// カテゴリ5のミッションリストを受信する
    /// </summary>
    public static void UpdatePongMissionList(string text)
    {
        JsonReader reader = new JsonReader(text);

        while (reader.Read())
        {
            if (JsonUtil.IsPropertyName(reader, "missionlist"))
            {
                // Unlike UpdateMissionList, this pass touches only category-5 missions not yet
                // accomplished and sets only visibility and accomplishment. It opens no alarm
                // itself, so flagged missions wait for a later CheckAlarm.
                int mid = 0;
                int accomplish = -1;

                while (reader.Read())
                {
                    if (JsonUtil.IsValueNull(reader))
                    {
                        break;
                    }
                    else if ("ArrayEnd" == reader.Token.ToString())
                    {
                        break;
                    }
                    else if ("ObjectEnd" == reader.Token.ToString())
                    {
                        // mid holds the id from the latest mission_id property and is looked up
                        // when the object closes.
                        MissionData data = GetMissionData(mid);

                        if (data != null && data.category == 5 && !data.accomplish_yn)
                        {
                            // ミッションIDに対応するデータが存在する場合
                            data.visible = true;

                            // accomplish stays -1 when the object had no accomplish_yn, which
                            // leaves the stored flag as it was.
                            if (accomplish != -1)
                            {
                                data.accomplish_yn = (accomplish == 1);

                                if (data.accomplish_yn)
                                {
                                    data.updated = true;

                                    NMLog.MissionComplete(data.id);
                                }
                            }
                        }
                    }
                    else if ("ObjectStart" == reader.Token.ToString())
                    {
                        accomplish = -1;
                    }
                    else if ("PropertyName" == reader.Token.ToString())
                    {
                        if (JsonUtil.IsPropertyName(reader, "accomplish_yn"))
                        {
                            accomplish = JsonUtil.GetValueBoolean(reader) ? 1 : 0;
                        }
                        else if (JsonUtil.IsPropertyName(reader, "mission_id"))
                        {
                            mid = JsonUtil.GetValueInt(reader);
                        }
                    }
                }
            }
        }
    }


    /// <summary>
    /// ミッションリストを更新する
    /// </summary>
    public static void UpdateMissionList(JsonReader reader, bool update = true, bool checkAlarm = true, bool lazyUpdate = false)
    {
        if (instance == null)
        {
            return;
        }

        int mid = 0;
        // The value -1 marks a field absent from the current object. ObjectStart resets all three,
        // so absent fields leave the stored values untouched.
        int accomplish = -1;
        int reward = -1;
        int accCnt = -1;

        if (lazyUpdate) 
        {
            // A lazy update starts a fresh queue, dropping any ids that an earlier lazy update
            // queued but never alarmed.
            instance.listLazyUpdatedMission.Clear();
        }

        // Reading ends at a null value or at the end of the array, so the reader is left at the
        // end of the mission list.
        while (reader.Read())
        {
            if (JsonUtil.IsValueNull(reader))
            {
                break;
            }
            else if ("ArrayEnd" == reader.Token.ToString())
            {
                break;
            }
            else if ("ObjectEnd" == reader.Token.ToString())
            {
                MissionData data = GetMissionData(mid);

                if (data != null)
                {
                      // A mission with a prerequisite is visible only if the prerequisite's stored
                      // accomplish_yn is true at this point. If the prerequisite appears later in
                      // the same list, its new state is not yet applied. A missing prerequisite
                      // leaves visibility unchanged.
                      if (data.required_mission_id == 0) 
                    {
                        data.visible = true;
                    }
                    else 
                    {
                        MissionData required = GetMissionData(data.required_mission_id);
                        if (required != null) data.visible = required.accomplish_yn;
                    }

                    if (accomplish != -1)
                    {
                        data.accomplish_yn = (accomplish == 1);

                        // daily_type 2 missions are reported through Plugins.GameCenter with 100
                        // for every accomplished entry, whether or not update is set.
                        if (data.daily_type == 2 && data.accomplish_yn)
                        {
                            Plugins.GameCenter.ReportAchivement(mid, 100);
                        }

                        // With update set, a newly read accomplishment is either flagged for
                        // CheckAlarm right away or, in a lazy update, queued by id. The completion
                        // log is written in both cases.
                        if (update && data.accomplish_yn)
                        {
                            if (!lazyUpdate)
                            {
                                data.updated = true;
                            }
                            else 
                            {
                                instance.listLazyUpdatedMission.Add(mid);
                            }

                            NMLog.MissionComplete(data.id);
                        }
                    }

                    if (reward != -1)
                    {
                        data.reward_yn = (reward == 1);
                    }

                    if (accCnt != -1)
                    {
                        data.acc_cnt = accCnt;
                    }
                }
            }
            else if ("ObjectStart" == reader.Token.ToString())
            {
                accomplish = -1;
                reward = -1;
                accCnt = -1;
            }
            else if ("PropertyName" == reader.Token.ToString())
            {
                if (JsonUtil.IsPropertyName(reader, "accomplish_yn"))
                {
                    accomplish = JsonUtil.GetValueBoolean(reader) ? 1 : 0;
                }
                else if (JsonUtil.IsPropertyName(reader, "reward_yn"))
                {
                    reward = JsonUtil.GetValueBoolean(reader) ? 1 : 0;
                }
                else if (JsonUtil.IsPropertyName(reader, "acc_cnt"))
                {
                    accCnt = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "mission_id"))
                {
                    mid = JsonUtil.GetValueInt(reader);
                }
            }
        }

        if (checkAlarm)
        {
            CheckAlarm();
        }
    }

    /// <summary>
    /// 更新されたミッションを探してアラームを開く
    /// </summary>
    public static void CheckAlarm()
    {
        List<int> updatedMissionList = new List<int>();

        Dictionary<int, MissionData>.Enumerator e = instance.missionTable_.GetEnumerator();

        while (e.MoveNext())
        {
            if (e.Current.Value.updated)
            {
                // Categories 4 and below always alarm, and above that only purchase-accumulation
                // missions do. A flagged mission that does not qualify keeps updated set and is
                // skipped again on later calls.
                if (e.Current.Value.category <= 4)
                {
                    updatedMissionList.Add(e.Current.Value.id);
                    // Clearing the flag means each mission alarms once per accomplishment.
                    e.Current.Value.updated = false;
                }
                else
                { // カテゴリ5以上は累積購入イベントのみアラーム
                    if (e.Current.Value.is_buy_accumulate_event)
                    {
                        updatedMissionList.Add(e.Current.Value.id);
                        e.Current.Value.updated = false;
                    }
                }

            }
        }

        if (updatedMissionList.Count > 0)
        {
            // All missions flagged since the last check open together in one alarm, passed by id.
            MissionAlarmUI.Show(updatedMissionList);
        }
    }

    /// <summary>
    /// 保留したミッションのアラームを一度に開く
    /// </summary>
    public static void AlarmLazyUpdatedMissions()
    {
        // There is nothing to do when no lazy update has queued ids.
        if (instance == null || instance.listLazyUpdatedMission.Count == 0)
        {
            return;
        }
        for (int i = 0; i < instance.listLazyUpdatedMission.Count; i++)
        {
            MissionData data = GetMissionData(instance.listLazyUpdatedMission[i]);
            // Queued ids that are no longer in the table are skipped.
            if (data == null) 
            {
                continue;
            }
            data.updated = true;
        }
        // The queue is emptied before CheckAlarm, so a later call does not flag the same missions
        // again.
        instance.listLazyUpdatedMission.Clear();
        CheckAlarm();
    }

    public static void SetLoginNewIcon()
    {
        if (login_updated) // ログイン新ミッションの更新がある
        {
            // IsRewardExist uses category -1, so only unclaimed rewards outside category 5 trigger
            // the home icon. When there are none, the flag stays true and a later call can still
            // fire.
            if (IsRewardExist())
            {
                // ホームアイコンNEW OPEN
                SingletonMono<EventManager>.Instance.dispatchEvent(new CustomEventObj(CustomEventObj.UI_MISSION_NEW_UPDATE));

                // 一度オープン
                login_updated = false;
            }
        }
    }
    /// <summary>
    /// イベントミッションが存在するかどうか
    /// </summary>
    public static bool IsEventMissionExist()
    {
        Dictionary<int, MissionData>.Enumerator e = instance.missionTable_.GetEnumerator();

        while (e.MoveNext())
        {
            // Purchase-accumulation missions do not count as event missions here, even when
            // visible in category 4.
            if ((e.Current.Value.visible && e.Current.Value.category == 4) )
            {
                if (!e.Current.Value.is_buy_accumulate_event) return true;
            }
        }

        return false;
    }

    public static void UpdateBuyAccumulateEvent(bool checkAlarm = false)
    {
        // Read once, so every mission in the loop compares against the same total.
        int totalSaveAmount = FriendManager.instance.myData.total_save_amount;
        bool acc_yn = false;

        Dictionary<int, MissionData>.Enumerator e = instance.missionTable_.GetEnumerator();

        while (e.MoveNext())
        {
            if (!e.Current.Value.is_buy_accumulate_event) continue;

            // With a total saved amount of 3000, a mission whose cond1 is 5000 gets reward_yn
            // false and one with cond1 2000 gets true. The flag is rewritten on every call, so it
            // can also go back to false.
            acc_yn = totalSaveAmount >= e.Current.Value.cond1; // ユーザーの累積金額で報酬受取決定

            if (checkAlarm && acc_yn)
            {
                // A mission is flagged only when its stored reward_yn was still false, that is,
                // when it has crossed its threshold since the last call.
                if (!e.Current.Value.reward_yn)
                {
                    e.Current.Value.updated = true;
                }
            }

            e.Current.Value.reward_yn = acc_yn;
        }

        if (checkAlarm)
        {
            CheckAlarm();
        }
    }
}
