/*
 * Keeps the Game Center account id and a linked-device count in PlayerPrefs, and asks the server
 * to relink the player's account. ChangeLinkBygcID builds a request from the link type, an id and
 * the device uuid. WWWUtil then passes the JSON reply to OnChangeLinkBygcID, which either asks the
 * player through a popup or stores the new id and dispatches GAMECENTER_CONNECT. The popup
 * callbacks finish the flow, and OnUsePrevData can send a second request of the device type.
 * mCurrrenChangeLinkType is the shared state that tells the reply handler which request it is
 * answering.
 */
using UnityEngine;
using System.Text;

public class AccountManager : SingletonMono<AccountManager> {
	public const string iOS_GC_CANCEL_STATE = "gc_cancel_state";
	public const string GCID_REF_KEY = "gcid_ref_key";
	public const string LINKDEVICE_COUNT_REF_KEY = "linkdevice_count_ref_key";

	private string mGcID;
	private int	mLinkDeviceCount;
	/// <summary>
	/// Remembers the type of the last request, because OnChangeLinkBygcID receives only the reply
	/// text and must branch on it.
	/// </summary>
	private CHANGE_LINK_TYPE mCurrrenChangeLinkType = CHANGE_LINK_TYPE.OpenIDConnectGCID;

	public int LinkDeviceCount {
		get {
			// Reads PlayerPrefs on each get, so the field is only a copy of the stored value; the
			// result is 0 when nothing has been stored.
			mLinkDeviceCount = PlayerPrefs.GetInt(LINKDEVICE_COUNT_REF_KEY, 0);

			Debug.Log("get LinkDeviceCount = " + mLinkDeviceCount);	

			return mLinkDeviceCount;
		}
		set {
			mLinkDeviceCount = value;

			Debug.Log("set LinkDeviceCount = " + mLinkDeviceCount + "==" + value);		

			PlayerPrefs.SetInt(LINKDEVICE_COUNT_REF_KEY, mLinkDeviceCount);
		}
	}

	public string GcID {
		get {
			return mGcID;
		}
		set {
			Debug.Log("set GcID = " + value + "==" + mGcID);			

			mGcID = value;

			PlayerPrefs.SetString(GCID_REF_KEY, mGcID);
		}
	}

	void Awake() {
		// With the null default, mGcID stays null when no id has been stored, which OnUsePrevData
		// tests.
		mGcID = PlayerPrefs.GetString(GCID_REF_KEY, null);
	}

	public enum CHANGE_LINK_TYPE {
		OpenIDConnectGCID = 1,
		OpenIDConnectDeviceID = 2,
	}

	public void ChangeLinkBygcID(CHANGE_LINK_TYPE type) {
		// Without a session id no request is sent, and mCurrrenChangeLinkType keeps its previous
		// value.
		if (string.IsNullOrEmpty (FriendManager.instance.myData.sid)) {
			return;
		}

        mCurrrenChangeLinkType = type;

		StringBuilder sb = new StringBuilder();
		sb.Append("changelinkbygcid?gcid=");
        // The GCID type sends the id just received from Game Center, while the device type sends
        // the stored GcID. For example, a device-type request with a stored id "x" becomes
        // "changelinkbygcid?gcid=x&change_type=2&cn=" followed by the uuid.
        if (mCurrrenChangeLinkType == CHANGE_LINK_TYPE.OpenIDConnectGCID)
        {
		    sb.Append(Plugins.GameCenter.tempGCID);
        }
        else
        {
            sb.Append(mGcID);   
        }
		sb.Append("&change_type=");
		sb.Append((int)type);
		sb.Append("&cn=");
		sb.Append(Plugins.common.uuid);
		WWWUtil.instance.Get(sb.ToString(), gameObject, "OnChangeLinkBygcID", "LoadTitle");
	}

	void OnChangeLinkBygcID(string text) {
		ChangelinkbygcidData data = new ChangelinkbygcidData(new JSONObject(text));
		if (data.error == 0) {
			Debug.Log ("OnChangeLinkBygcID success prevAccount= " + data.loaddata);
            if (mCurrrenChangeLinkType == CHANGE_LINK_TYPE.OpenIDConnectGCID)
            {
			    // For loaddata 2 or 3 the player sees a localized question, and the answer
			    // continues in OnUsePrevData or OnDontUsePrevDATA. For any other value, tempGCID
			    // is stored at once, achievements and leaderboard are pushed, and the connection
			    // is announced.
			    if (data.loaddata == 2) {
				    PopupUI.instance.ShowOkCancel(Localization.LocalizeStatic("ACCOUNT29"), gameObject, "OnUsePrevData", "OnDontUsePrevDATA");
			    } else if (data.loaddata == 3) {
				    PopupUI.instance.ShowOkCancel(Localization.LocalizeStatic("ACCOUNT30"), gameObject, "OnUsePrevData", "OnDontUsePrevDATA");
			    } else {
				    GcID = Plugins.GameCenter.tempGCID;

				    Plugins.GameCenter.UpdateAchievement();
				    Plugins.GameCenter.UpdateLeaderboard();

				    CustomEvent e = new CustomEvent(PluginsGameCenter.GAMECENTER_CONNECT);		
				    EventManager.Instance.dispatchEvent(e);
			    }
            }
            else
            {
                // A successful device-type reply reloads the title level.
                LevelLoaderUtil.LoadTitleLevel();
            }
		} else {
			// Errors are only logged; mCurrrenChangeLinkType keeps the type of the failed request.
			Debug.Log ("OnChangeLinkBygcID error = " + data.reason);
		}
	}

	void OnUsePrevData() {
		// Setting GcID stores tempGCID before the follow-up request, so that device-type request
		// sends this id.
		GcID = Plugins.GameCenter.tempGCID;

		CustomEvent e = new CustomEvent(PluginsGameCenter.GAMECENTER_CONNECT);		
		EventManager.Instance.dispatchEvent(e);

		// mGcID was just set from tempGCID, so this is false only when tempGCID is null.
		if (mGcID != null) {
			ChangeLinkBygcID(CHANGE_LINK_TYPE.OpenIDConnectDeviceID);
		}
	}

	void OnDontUsePrevDATA() {
		// Declining disconnects Game Center and broadcasts GAMECENTER_DISCONNECT; the stored GcID
		// is left unchanged.
		Plugins.GameCenter.Disconnect();

		CustomEvent e = new CustomEvent(PluginsGameCenter.GAMECENTER_DISCONNECT);		
		EventManager.Instance.dispatchEvent(e);
	}

	public void UnLinkDevice() {
		// The reply only reaches OnUnLinkDevice, which logs it; no local state changes.
		WWWUtil.instance.Get("unlinkdevice", gameObject, "OnUnLinkDevice");
	}

	void OnUnLinkDevice(string text) {
		UnLinkDeviceData data = new UnLinkDeviceData(new JSONObject(text));
		if (data.error == 0) {
			Debug.Log ("OnUnLinkDevice success = " + data.openid);
		} else {
			Debug.Log ("OnUnLinkDevice error = " + data.reason);
		}
	}
}

/// <summary>
/// Read-only view of the unlinkdevice reply; each property reads the JSON on every access, from
/// err, reason and detail.openid.
/// </summary>
public class UnLinkDeviceData : JSONData {
	public UnLinkDeviceData(JSONObject data) {
		jsonData = data;
	}

	public int error {
		get {
			return jsonData.GetInt("err");
		}
	}

	public string reason {
		get {
			return jsonData.GetString("reason");
		}
	}

	public string openid {
		get {
			return jsonData.GetJSONObject("detail").GetString("openid");
		}
	}
}

/// <summary>
/// Same view for the changelinkbygcid reply, plus detail.loaddata, which selects the branch in
/// OnChangeLinkBygcID.
/// </summary>
public class ChangelinkbygcidData : JSONData
{
	public ChangelinkbygcidData(JSONObject data)
	{
		jsonData = data;
	}

	public int error
	{
		get
		{
			return jsonData.GetInt("err");
		}
	}

	public string reason
	{
		get
		{
			return jsonData.GetString("reason");
		}
	}

	public string openid
	{
		get
		{
			return jsonData.GetJSONObject("detail").GetString("openid");
		}
	}

	public int loaddata
	{
		get
		{
			return jsonData.GetJSONObject("detail").GetInt("loaddata");
		}
	}
}
