/*
 * Lists Facebook friends who can be invited, sorted by name, and sends an invite to the ones the
 * player checked. OnShow wraps each entry of the JSON friend list in FacebookInvitableFriendData
 * and hands the sorted list to a grid that builds rows from the prefab; the isChecked flags on
 * those same objects are read back in OnClickInvite. Both JSONData wrappers read their fields from
 * the JSON on each property access.
 */
using System;
using System.Collections.Generic;
using Facebook;
using UnityEngine;



public class InviteFacebookPopupUI : AbstractPopupUI<InviteFacebookPopupUI>
{

    public UICustomGrid mGridList;

    public GameObject invitePrefab;


    List<object> mViewList = new List<object>();

    private void OnShow(string jsonData, GameObject eventListener = null, string methodName = "")
    {
        base.OnShow();

        FacebookInvitableFriendListdData listData = new FacebookInvitableFriendListdData(new JSONObject(jsonData));
        FacebookInvitableFriendData data = null;
        // mViewList is not cleared here; entries are only removed in OnDestroy.
        for (int i = 0;i<listData.friendList.Length;i++)
        {
            data = new FacebookInvitableFriendData(listData.friendList[i]);            
            mViewList.Add(data);
        }
        mViewList.Sort((object l_value, object r_value) =>
        {
            FacebookInvitableFriendData lValue = l_value as FacebookInvitableFriendData;
            FacebookInvitableFriendData rValue = r_value as FacebookInvitableFriendData;

            // string.Compare orders names culture-sensitively, with a null name sorting first.
            return string.Compare(lValue.name, rValue.name);
        }       
        );

        mGridList.SetDataList(invitePrefab, mViewList);
    }

    public static void Show(string jsonData)
    {
        instance.OnShow(jsonData);
    }

    private void OnClickInvite()
    {
        List<string> list = new List<string>();

        for(int i=0;i<mViewList.Count;i++)
        {
            FacebookInvitableFriendData data = mViewList[i] as FacebookInvitableFriendData;
            if(data.isChecked == true)
            {
                list.Add(data.id);
                Debug.LogError("data.id = " + data.id);
            }
        }

        // Nothing is sent when no friend is checked.
        if(list.Count == 0)
        {
            return;
        }

        // The checked ids go to the Facebook invite call, with Callback run on completion.
        Plugins.facebook.InviteFriends(list.ToArray(), "Invite", "Come and Play Creature Academy with me to collect Super Cool Monsters!!!", Callback);
    }

    private void Callback(FBResult result)
    {
        // Calls OnDestroy directly, which empties the list and runs the base teardown.
        OnDestroy();
        Debug.Log("Callback = " + result.Error);
    }

    protected override void OnDestroy()
    {
        mViewList.Clear();

        base.OnDestroy();
    }
}



public class FacebookInvitableFriendListdData : JSONData
{
    public FacebookInvitableFriendListdData(JSONObject data)
    {
        jsonData = data;
    }

    /// <summary>
    /// Returns the data array under invitable_friends, or an empty array when that object is
    /// missing, so callers can loop without a null check.
    /// </summary>
    public JSONObject[] friendList
    {
        get
        {            
            JSONObject invitable_friends = jsonData.GetJSONObject("invitable_friends");
            if (invitable_friends != null)
            { 
                 return invitable_friends.GetJSONArray("data");
            }

            return new JSONObject[0] ;
        }
    }    
}


public class FacebookInvitableFriendData : JSONData
{
    public bool isChecked = false;

    public FacebookInvitableFriendData(JSONObject data)
    {
        jsonData = data;
    }

    public string name
    {
        get
        {
            return jsonData.GetString("name");
        }
    }

    public string id
    {
        get
        {
            return jsonData.GetString("id");
        }
    }

    /// <summary>
    /// Both picture properties walk picture.data and expect that nested path to exist.
    /// </summary>
    public bool is_silhouette
    {
        get
        {
            return jsonData.GetJSONObject("picture").GetJSONObject("data").GetBoolean("is_silhouette");
        }
    }

    public string url
    {
        get
        {
            return jsonData.GetJSONObject("picture").GetJSONObject("data").GetString("url");
        }
    }


    
}
