/*
 * Shows one user row in the friend search results and lets the player visit that user or send a
 * friend add. SetData stores the user and redraws. OnVisible redraws only a row not yet drawn.
 * ClickAdd confirms through a popup, which calls SendAdd. The server's answer comes back to
 * onSuccessAdd or onFailAdd, which update the stored user, the add button and the popups.
 */
using UnityEngine;
using LitJson;

public class SearchFriendListSlot : MonoBehaviour {

	public UISprite sprite;
	public UILabel  nameLabel;
	public UIButton visitBtn;
	public UIButton addBtn;

	UserData userData_;

	/// <summary>
	/// Set once the row's text and sprite are drawn. Only SetData clears it.
	/// </summary>
	bool isInit_;

	void Start()
	{
	}


	/// <summary>
	/// Stores the user without clearing isInit_, so a row already drawn keeps its old text and
	/// button.
	/// </summary>
	void SetUserData(UserData data)
	{
		userData_ = data;
	}


	void SetData(UserData data)
	{
		userData_ = data;
		isInit_ = false;
		UpdateUI();
	}


	/// <summary>
	/// Drawing is skipped for rows already drawn, so visibility changes do not rebuild text.
	/// </summary>
	void OnVisible(bool bVisible)
	{
		if(bVisible)
			UpdateUI();
	}


	void UpdateUI()
	{
		if(!isInit_)
		{
			string nick = userData_.nick;

			if(userData_.isRealFriend)
			{
				// For a real friend, the platform nickname is compacted to 7 and added in brackets
				// after the game nick.
				nick += " (" + CommonUtil.CompactNickname(userData_.data.nickName, 7) + ")";
			}

			nameLabel.text = nick;
			// The sprite is named by the character id number, for example 12 becomes "12".
			sprite.spriteName = userData_.character.ToString();
			UpdateButtonState();
			isInit_ = true;
		}
	}


	/// <summary>
	/// The add button is hidden for the player's own id and for users who are already friends or
	/// already requested.
	/// </summary>
	void UpdateButtonState()
	{
		if(FriendManager.instance.IsMyUserId(userData_.userid))
		{
			addBtn.gameObject.SetActive(false);
		}
		else
		{
			addBtn.gameObject.SetActive(userData_.buddystate != FRIEND_STATE.ISFRIEND && userData_.buddystate != FRIEND_STATE.REQUEST);
		}
	}


	void ClickAdd()
	{
		PopupUI.instance.ShowOkCancel(string.Format(Localization.Localize("FRIEND1"), userData_.nick), gameObject, "SendAdd");
	}


	void ClickVisit()
	{
		UserInfoMain.instance.userData = userData_;
		LobbySceneBase.instance.SwitchScene(LobbyScene.UserInfo, false);
	}


	void SendAdd()
	{
		// The user's id is sent as fopenid. Success goes to onSuccessAdd and an error goes to
		// onFailAdd.
		string url = "addfriend?fopenid=" + userData_.userid;
		WWWUtil.instance.Get(url, gameObject, "onSuccessAdd", "onFailAdd", true, true);
	}

	void onSuccessAdd(string text)
	{
		JsonReader reader = new JsonReader(text);

		while(reader.Read())
		{
			if(JsonUtil.IsPropertyName(reader, "ret"))
			{
				// ret 0 means the users became friends at once. Any other value means a request is
				// now pending.
				if(JsonUtil.GetValueInt(reader) == 0)
				{//added
					PopupUI.instance.ShowOk(string.Format(Localization.Localize("FRIEND9"), userData_.nick));
					userData_.buddystate = FRIEND_STATE.ISFRIEND;
					userData_.isNew = true;
					NMLog.AddFriend(userData_.userid, userData_.nick);
				}
				else
				{//request
					PopupUI.instance.ShowOk(string.Format(Localization.Localize("FRIEND10"), userData_.nick));
					userData_.buddystate = FRIEND_STATE.REQUEST;
					NMLog.RequestFriend(userData_.userid, userData_.nick);
				}
			}
			else if(JsonUtil.IsPropertyName(reader, "exp"))
			{
				// The returned exp is turned into a level for the user's character.
				userData_.level = CharacterDataManager.GetLevel(JsonUtil.GetValueInt(reader), userData_.character);
			}
			else if(JsonUtil.IsPropertyName(reader, "mission_list"))
			{
				MissionManager.UpdateMissionList(reader, true, true, false);
			}
		}

		// The button state is refreshed after parsing, so the new buddystate hides the add button.
		UpdateButtonState();

		// The user is added to the friend data only if not already present. This happens for a
		// pending request too.
		if(FriendManager.instance.FindUserData(userData_.userid) == null)
		{
			FriendManager.instance.AddFriend(userData_);
		}
	}

	/// <summary>
	/// Each known error code shows its own popup. Codes not listed here show nothing.
	/// </summary>
	void onFailAdd(string error)
	{
		if("already-friend" == error)
		{
			PopupUI.instance.ShowOk(string.Format(Localization.Localize("FRIEND2"), userData_.nick));
		}
		else if("already-request" == error)
		{
			PopupUI.instance.ShowOk(string.Format(Localization.Localize("FRIEND3"), userData_.nick));
		}
		else if("max-request" == error)
		{
			PopupUI.instance.ShowOk(Localization.Localize("FRIEND4"));
		}
		else if("max-friend" == error)
		{
			PopupUI.instance.ShowOk(Localization.Localize("FRIEND8"));
		}
		else if("friend-cannot-recv" == error)
		{
			PopupUI.instance.ShowOk(string.Format(Localization.Localize("FRIEND5"), userData_.nick));
		}
		else if("cooltime" == error)
		{
			PopupUI.instance.ShowOk(Localization.Localize("FRIEND6"));
		}
	}
}
