/*
 * Shows a dungeon stage's name and a clear-time ranking of the player and friends. OnEnable sets a
 * flag so the next Update refreshes once, and the refresh does nothing while the stage index is
 * unchanged since the last request. The request lists each friend's openid and uses a cached GET.
 * onSuccess parses the records, drops duplicates and records without a time, sorts them fastest
 * first, and fills up to three rank slots plus the player's own slot.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Collections.Generic;
using System.Text;

public class DungeonInfoPanel : MonoBehaviour
{
    public UILabel nameLabel;
    public DungeonUserSlot[]  userSlots;
    public DungeonUserSlot mySlot;

    /// <summary>
    /// Defers the refresh from OnEnable to the next Update.
    /// </summary>
    private bool update_ = false;
    /// <summary>
    /// Starts at -1, so the first refresh sends a request unless the stage index is itself -1.
    /// </summary>
    private int stageIndex_ = -1;

    private void Awake()
    {
        foreach( DungeonUserSlot slot in userSlots )
            slot.gameObject.SetActive(false);

        mySlot.gameObject.SetActive(false);
    }

    private void Start()
    {
        
    }

    void OnEnable()
    {
        update_ = true;
    }

    private void Update()
    {
        if (update_)
        {
            UpdateUI();
            update_ = false;
        }
    }

    private void UpdateUI()
    {
        // Returning to the panel for the same stage keeps the old slots and sends no request.
        if (stageIndex_ == SharedData.stageIndex)
            return;

        stageIndex_ = SharedData.stageIndex;

        
        SendGetClearTime();

        // The theme is the index divided by 10000 and the stage is the last two digits. For
        // example, 30207 gives theme 3 and stage 7, which shows as the localized "CHAPTER3"
        // followed by CHAPTER10 formatted with 7.
        int theme = SharedData.stageIndex / 10000;
        int stage = SharedData.stageIndex % 100;
        nameLabel.text = Localization.Localize("CHAPTER" + theme) + " " + string.Format(Localization.Localize("CHAPTER10"), stage);
    }

    private void SendGetClearTime()
    {
        // Hides every slot before the request so rows from a previous stage do not show while
        // waiting.
        foreach (DungeonUserSlot slot in userSlots)
            slot.gameObject.SetActive(false);

        mySlot.gameObject.SetActive(false);

        StringBuilder builder = new StringBuilder(10000);
        builder.Append("getdungeoncleartime?stage=" + stageIndex_);

        IList<UserData> friendList = FriendManager.instance.GetFriendList();
        for (int i = 0, loop = friendList.Count; i < loop; ++i)
        {
            // Only entries flagged as friends add an fid parameter, for example
            // "getdungeoncleartime?stage=30207&fid=a&fid=b".
            if (true == friendList[i].isFriend)
            {
                builder.Append("&fid=");
                builder.Append(friendList[i].data.openid);
            }
        }

        // The reply may come from a cache (the last argument is 30). A failure calls LoadTitle.
        WWWUtil.instance.CachedGet(builder.ToString(), gameObject, "onSuccess", "LoadTitle", 30f);
    }

    /// <summary>
    /// One parsed ranking record. sec is the clear time in seconds, and the slot fields are
    /// character types.
    /// </summary>
    public struct sUserData
    {
        public string userid;
        public int slot1_ctype;
        public int slot2_ctype;
        public int slot3_ctype;
        public int sec;
    }

    /// <summary>
    /// The myrecord value is read past without use. Inside records, each object starts with sec set
    /// to 99999 as an unset marker. At the object's end the record is kept only if sec was replaced
    /// and its openid is not already listed. The inner loop stops at the first array end.
    /// </summary>
    private void onSuccess(string text)
    {
        List<sUserData> list = new List<sUserData>();
        sUserData data = new sUserData();

        JsonReader reader = new JsonReader(text);
        while (reader.Read())
        {
            if (reader.Token == JsonToken.PropertyName)
            {
                if (JsonUtil.IsPropertyName(reader, "myrecord"))
                {
                    
                }
                else if (JsonUtil.IsPropertyName(reader, "records"))
                {
                    while (reader.Read())
                    {
                        if (reader.Token == JsonToken.ArrayEnd)
                            break;

                        if (JsonUtil.IsObjectStartToken(reader))
                        {
                            data = new sUserData();
                            data.sec = 99999;
                        }
                        else if (reader.Token == JsonToken.ObjectEnd)
                        {
                            bool isResis = false;
                            foreach (sUserData user in list)
                            {
                                if (user.userid == data.userid)
                                {
                                    isResis = true;
                                    break;
                                }
                            }

                            if (false == isResis && data.sec != 99999)
                                list.Add(data);
                        }
                        else if (reader.Token == JsonToken.PropertyName)
                        {
                            if (JsonUtil.IsPropertyName(reader, "sec"))
                                data.sec = JsonUtil.GetValueInt(reader);
                            else if (JsonUtil.IsPropertyName(reader, "openid"))
                                data.userid = JsonUtil.GetValue(reader);
                            else if (JsonUtil.IsPropertyName(reader, "slot1_ctype"))
                                data.slot1_ctype = JsonUtil.GetValueInt(reader);
                            else if (JsonUtil.IsPropertyName(reader, "slot2_ctype"))
                                data.slot2_ctype = JsonUtil.GetValueInt(reader);
                            else if (JsonUtil.IsPropertyName(reader, "slot3_ctype"))
                                data.slot3_ctype = JsonUtil.GetValueInt(reader);
                        }
                    }
                }
            }
        }

        // Sorted ascending, so the fastest time gets rank 1.
        list.Sort(SortByTime);

        // index is the shown rank. Records of users not in the friend list are skipped without
        // using a rank. The player's own record fills mySlot and also takes a ranked slot when it
        // falls in the top three. For example, sorted [me 40s, A 55s, unknown 60s, B 70s] gives me
        // rank 1, A rank 2 and B rank 3.
        int index = 0;
        for (int i = 0; i < list.Count; ++i)
        {
            string userNick;
            string profileUrl;
            string openID;

            if (FriendManager.instance.IsMyUserId(list[i].userid))
            {
                userNick = FriendManager.instance.myData.nick;
                profileUrl = FriendManager.instance.myData.data.pictureUrl;
                openID = FriendManager.instance.myData.data.openid;

                mySlot.gameObject.SetActive(true);
                mySlot.UpdateUI(userNick, profileUrl, index + 1, list[i].sec, list[i].slot1_ctype, list[i].slot2_ctype, list[i].slot3_ctype, openID);
            }
            else
            {
                UserData userData = FriendManager.instance.FindUserData(list[i].userid);
                if (userData == null)
                    continue;

                userNick = userData.nick;
                profileUrl = userData.data.pictureUrl;
                openID = userData.data.openid;
            }

            if (index < 3)
            {
                DungeonUserSlot slot = userSlots[index];
                slot.UpdateUI(userNick, profileUrl, index + 1, list[i].sec, list[i].slot1_ctype, list[i].slot2_ctype, list[i].slot3_ctype, openID);
            }

            ++index;
            
        }
    }

    /// <summary>
    /// Orders by sec ascending and returns 0 for equal times. List.Sort is not stable, so tied
    /// records have no fixed order.
    /// </summary>
    public static int SortByTime(sUserData d1, sUserData d2)
    {
        if (d1.sec < d2.sec)
            return -1;
        if (d2.sec < d1.sec)
            return 1;
        return 0;
    }
}
