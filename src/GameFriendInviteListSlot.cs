/*
 * Shows a game user who may be added as a friend. SetData prefers the FriendManager record of that
 * user, so later changes land on the shared copy. ClickAdd opens a confirmation popup that calls
 * SendAdd by name, and SendAdd issues the addfriend request. The success handler reads the reply
 * to update friend state, level and missions, adds the user to FriendManager when missing, and
 * asks the parent to remove this row. Known failure codes each show their own popup.
 */
using UnityEngine;

public class GameFriendInviteListSlot : MonoBehaviour
{
    public UISprite iconSprite;
    public UILabel nameLabel;
    public UIButton visitBtn;
    public UIButton addBtn;

    private UserData data_ = null;

    void Start()
    {
    }

    void SetData(UserData data)
    {
        // Looked up by userid. The passed object is used only when FriendManager has no record of
        // that user.
        data_ = FriendManager.instance.FindUserData(data.userid);
        if (data_ == null)
        {
            data_ = data;
        }
        UpdateUI();
    }

    void UpdateUI()
    {
        nameLabel.text = CommonUtil.CompactNickname(data_.nick, 6);
        iconSprite.spriteName = data_.character.ToString();

        // Hides the add button for existing friends and for the player's own entry.
        addBtn.gameObject.SetActive(!data_.isFriend && !FriendManager.instance.IsMyUserId(data_.userid));
    }

    void ClickAdd()
    {
        PopupUI.instance.ShowOkCancel(string.Format(Localization.Localize("FRIEND1"), data_.nick), gameObject, "SendAdd");
    }

    void ClickVisit()
    {
        UserInfoMain.instance.userData = data_;
        LobbySceneBase.instance.SwitchScene(LobbyScene.UserInfo);
    }

    void SendAdd()
    {
        string param = "addfriend?fopenid=" + data_.userid;

        WWWUtil.instance.Get(param, gameObject, "onSuccessAdd", "onFailAdd");
    }

    private void onSuccessAdd(string text)
    {
        LitJson.JsonReader json = new LitJson.JsonReader(text);

        // Keys are matched as they arrive, in any order, and unknown keys are skipped.
        while (json.Read())
        {
            if (JsonUtil.IsPropertyName(json, "ret"))
            {
                int ret = JsonUtil.GetValueInt(json);
                // Any ret other than SUCCESS is treated as a pending request, so the state becomes
                // REQUEST instead of ISFRIEND.
                if (RET_ADD_FRIEND.SUCCESS == (RET_ADD_FRIEND)ret)
                {
                    PopupUI.instance.ShowOk(string.Format(Localization.Localize("FRIEND9"), data_.nick), null);
                    data_.buddystate = FRIEND_STATE.ISFRIEND;
                    data_.isNew = true;

                    NMLog.AddFriend(data_.userid, data_.nick);
                }
                else
                {
                    PopupUI.instance.ShowOk(string.Format(Localization.Localize("FRIEND10"), data_.nick), null);
                    data_.buddystate = FRIEND_STATE.REQUEST;

                    NMLog.RequestFriend(data_.userid, data_.nick);
                }
            }
            else if (JsonUtil.IsPropertyName(json, "exp"))
            {
                data_.level = CharacterDataManager.GetLevel(JsonUtil.GetValueInt(json), data_.character);
            }
            else if (JsonUtil.IsPropertyName(json, "mission_list"))
            {
                MissionManager.UpdateMissionList(json, true);
            }
        }

        // Adds the user only when FriendManager lacks them, which avoids a duplicate. This runs
        // even when the reply had no ret key.
        if (FriendManager.instance.FindUserData(data_.userid) == null)
        {
            FriendManager.instance.AddFriend(data_);
        }

        // The parent receives the user data to remove this row. If no parent component handles
        // DeleteObject, the row stays.
        base.transform.parent.SendMessage("DeleteObject", data_, SendMessageOptions.DontRequireReceiver);
    }

    private void onFailAdd(string error)
    {
        // An error string not listed below shows no popup.
        if ("already-friend" == error)
        {
            PopupUI.instance.ShowOk(string.Format(Localization.Localize("FRIEND2"), data_.nick), null);
        }
        else if ("already-request" == error)
        {
            PopupUI.instance.ShowOk(string.Format(Localization.Localize("FRIEND3"), data_.nick), null);
        }
        else if ("max-request" == error)
        {
            PopupUI.instance.ShowOk(Localization.Localize("FRIEND4"), null);
        }
        else if ("max-friend" == error)
        {
            PopupUI.instance.ShowOk(Localization.Localize("FRIEND8"), null);
        }
        else if ("friend-cannot-recv" == error)
        {
            PopupUI.instance.ShowOk(string.Format(Localization.Localize("FRIEND5"), data_.nick), null);
        }
        else if ("cooltime" == error)
        {
            PopupUI.instance.ShowOk(Localization.Localize("FRIEND6"), null);
        }
    }
}
