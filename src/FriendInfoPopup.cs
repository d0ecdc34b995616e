/*
 * Looks up another user by open id, shows their character and a message in a popup, and offers
 * jumping to their user-info scene or sending a friend request. SearchUser stores the ids and
 * queries the server; onSuccess builds or reuses a UserData, shares it with UserInfoMain and calls
 * Show. While shown, EnableCollision turns off input on the other UICameras and remembers them so
 * Hide restores exactly those. AddFriend asks for confirmation, whose OK calls SendAdd, and the
 * add response or error code picks the message shown.
 */
using System.Collections.Generic;
using UnityEngine;


public class FriendInfoPopup : MonoBehaviour
{
	private static FriendInfoPopup instance_;
	/// <summary>
	/// Lazy singleton: finds an existing popup in the scene or instantiates it from the asset
	/// bundle, and starts it hidden by deactivating its camera object.
	/// </summary>
	public static FriendInfoPopup instance
	{
		get
		{
			if (null == instance_)
			{
				instance_ = FindObjectOfType(typeof(FriendInfoPopup)) as FriendInfoPopup;

				if (null == instance_)
				{
					GameObject obj = AssetBundleLoader.Load("ui/FriendInfoPopup.prefab", typeof(GameObject)) as GameObject;
					GameObject newObj = Instantiate(obj, Vector3.zero, Quaternion.identity) as GameObject;
					instance_ = newObj.GetComponent<FriendInfoPopup>();
				}

				instance_.rootCamera.gameObject.SetActive(false);
			}
			return instance_;
		}
	}

	public UICamera rootCamera;
	public UILabel msgLabel;

	string id_;
	string openid_;
	UserData data_ = null;

	List<UICamera> cameraList_ = new List<UICamera>();

	void OnDestroy()
	{
		// Clears the static reference so the next access of instance finds or creates a fresh
		// popup.
		instance_ = null;
	}

	public void SearchUser(string id, string openid)
	{
		id_ = id;
		openid_ = openid;

		string strURL = "searchuser?fopenid=" + openid;
		// Only a success handler is named for this request.
		WWWUtil.instance.Get(strURL, gameObject, "onSuccess", string.Empty, true, true);
    }

	void onSuccess(string text)
	{
		string kkID = string.Empty;
		string nick = string.Empty;
		int character = 0;
		string famiID = string.Empty;


		LitJson.JsonReader reader = new LitJson.JsonReader(text);
		while (reader.Read())
		{
			// kk_id is tested with its own if, outside the else-if chain below, so the same token
			// is still checked against the other names.
			if (JsonUtil.IsPropertyName(reader, "kk_id"))
			{
				kkID = JsonUtil.GetValue(reader);

			}

            if (JsonUtil.IsPropertyName(reader, "openid"))
			{
				famiID = JsonUtil.GetValue(reader);
			}
			else
			if (JsonUtil.IsPropertyName(reader, "nick"))
			{
				nick = JsonUtil.GetValue(reader);
			}
            else
            if (JsonUtil.IsPropertyName(reader, "ctype"))
            {
                character = JsonUtil.GetValueInt(reader);
            }

        }

        // Note the field mapping: the response's openid becomes userid and kk_id becomes
        // data.openid. An existing entry found by that id is reused as is, so the parsed nick and
        // character only fill a new record.
        UserData newUD = FriendManager.instance.FindUserData(famiID);
		if ( newUD == null )
		{
            newUD                   = new UserData();
            newUD.data				= new FriendData();
			newUD.data.openid		= kkID;
			newUD.nick				= nick;
			newUD.userid			= famiID;
			newUD.character           = character;
        }

		// The same object goes to UserInfoMain, which SwitchScene later shows or refreshes.
		data_ = UserInfoMain.instance.userData = newUD;

		Show();
	}

	void Show()
	{
		// The guard keeps Show from disabling collision twice; a second pass would find the other
		// cameras already off and replace the saved list with an empty one.
		if ( rootCamera.gameObject.activeSelf )
			return;

		EnableCollision(false);

		rootCamera.gameObject.SetActive(true);

		CharacterSlotBase cs = gameObject.GetComponentInChildren<CharacterSlotBase>();
		CharacterData cd = new CharacterData();
		cd.character = UserInfoMain.instance.userData.character;
		cs.SetData(cd);

		// id_ is the id passed to SearchUser, not a value from the response.
		msgLabel.text = string.Format(Localization.Localize("CHAT10"), id_);
	}

	void Hide()
	{
		if ( !rootCamera.gameObject.activeSelf )
			return;

		EnableCollision(true);

        rootCamera.gameObject.SetActive(false);
	}

	void SwitchScene()
	{
        ChatUI.ShowList(false);

		if ( !LobbySceneBase.IsCurrentScene(LobbyScene.UserInfo) )
		{
			LobbySceneBase.instance.SwitchScene(LobbyScene.UserInfo);
		}
		else
		{
			UserInfoMain.instance.Refresh();
		}

		Hide();
	}

	void AddFriend()
	{
		// OK on the confirmation calls SendAdd; the popup hides at once while data_ stays set for
		// the response handlers.
		PopupUI.instance.ShowOkCancel(string.Format(Localization.Localize("FRIEND1"), data_.nick), gameObject, "SendAdd", string.Empty);
		Hide();
	}

	void SendAdd()
	{
		// Uses the open id saved by SearchUser.
		string strURL = "addfriend?fopenid=" + openid_;
		WWWUtil.instance.Get(strURL, gameObject, "onSuccessAdd", "onFailAdd", true, true);
	}

	void onSuccessAdd(string text)
	{
		LitJson.JsonReader reader = new LitJson.JsonReader(text);
		while (reader.Read())
		{
			if (JsonUtil.IsPropertyName(reader, "ret"))
			{
				// ret 0 means the user became a friend at once; any other value is treated as a
				// pending request.
				if (JsonUtil.GetValueInt(reader) == 0)
				{
					PopupUI.instance.ShowOk(string.Format(Localization.Localize("FRIEND9"), data_.nick), null, string.Empty);
					data_.buddystate = FRIEND_STATE.ISFRIEND;
					data_.isNew = true;
					NMLog.AddFriend(data_.userid, data_.nick);
				}
				else
				{
					PopupUI.instance.ShowOk(string.Format(Localization.Localize("FRIEND10"), data_.nick), null, string.Empty);
					data_.buddystate = FRIEND_STATE.REQUEST;
					NMLog.RequestFriend(data_.userid, data_.nick);
				}
			}
			else
			if (JsonUtil.IsPropertyName(reader, "exp"))
			{
				// Level is derived from the returned experience together with the user's character
				// type.
				data_.level = CharacterDataManager.GetLevel(JsonUtil.GetValueInt(reader), data_.character);
			}
			else
			if (JsonUtil.IsPropertyName(reader, "mission_list"))
			{
				MissionManager.UpdateMissionList(reader, true, true, false);
			}
		}

		// The user is added to the friend manager only if not already known by userid, whichever
		// ret value came back.
		if (FriendManager.instance.FindUserData(data_.userid) == null)
		{
			FriendManager.instance.AddFriend(data_);
		}
	}

	void onFailAdd(string error)
	{
		// Error strings that match none of these cases show no message.
		if ("already-friend" == error)
		{
			PopupUI.instance.ShowOk(string.Format(Localization.Localize("FRIEND2"), data_.nick), null, string.Empty);
		}
		else if ("already-request" == error)
		{
			PopupUI.instance.ShowOk(string.Format(Localization.Localize("FRIEND3"), data_.nick), null, string.Empty);
		}
		else if ("max-request" == error)
		{
			PopupUI.instance.ShowOk(Localization.Localize("FRIEND4"), null, string.Empty);
		}
		else if ("max-friend" == error)
		{
			PopupUI.instance.ShowOk(Localization.Localize("FRIEND8"), null, string.Empty);
		}
		else if ("friend-cannot-recv" == error)
		{
			PopupUI.instance.ShowOk(string.Format(Localization.Localize("FRIEND5"), data_.nick), null, string.Empty);
		}
		else if ("cooltime" == error)
		{
			PopupUI.instance.ShowOk(Localization.Localize("FRIEND6"), null, string.Empty);
		}
	}

	void EnableCollision(bool enable)
	{
		// Only cameras that had collision on are collected, so enabling later restores exactly
		// those and leaves cameras that were already off untouched.
		if ( !enable )
		{
			cameraList_.Clear();
			UICamera[] cameraList = FindObjectsOfType(typeof(UICamera)) as UICamera[];
			foreach ( UICamera camera in cameraList )
			{
				if ( camera == rootCamera )
					continue;

				if ( camera.IsCollisionEnabled() )
				{
					camera.EnableCollision(false);
					cameraList_.Add(camera);
				}
			}
		}
		else
		{
			foreach ( UICamera camera in cameraList_ )
			{
				camera.EnableCollision(true);
			}
		}
	}
}
