/*
 * Shows a friend from an external friend list who can be invited. SetData shows only the invite
 * button, clears the previous picture and loads the new one by URL, keyed by openid. A send result
 * with status 0 triggers the invitekakao request. On success the slot updates missions and the
 * invite count, logs the invite, asks the parent to refresh its count display, shows a reward
 * popup and disables the button. On failure it shows a popup for the known codes and disables the
 * button.
 */
using UnityEngine;

public class KakaoFriendListSlot : MonoBehaviour
{
    public UITexture texture;
    public UILabel nameLabel;
    public UIButton inviteBtn;
    public UIButton visitBtn;
    public UIButton addBtn;

    private FriendData userData_ = null;

    void Start()
    {
    }

    FriendData data
    {
        get { return userData_; }
    }

    void SetUserData(FriendData data)
    {
        userData_ = data;
        inviteBtn.gameObject.SetActive(true);
        visitBtn.gameObject.SetActive(false);
        addBtn.gameObject.SetActive(false);
    }

    void SetData(FriendData data)
    {
        SetUserData(data);

        // Clearing first keeps the previous picture from staying visible while the new image
        // loads.
        texture.mainTexture = null;

        UpdateUI();
    }

    void UpdateUI()
    {
        nameLabel.text = CommonUtil.CompactNickname(data.nickName, 10);
        inviteBtn.isEnabled = true;

        SingletonMono<ImageCacheLoader>.Instance.LoadImage(data.pictureUrl, texture, data.openid);
    }

    void ClickInvite()
    {
        SendInvite();
    }
    void SendInvite()
    {
    }

    void onSendKakaoMessage(string result)
    {
        // Defaults to 0, so a null or empty result, or a result without "status", still counts as
        // success and sends the invite request.
        int resultNumber = 0;
        if (!string.IsNullOrEmpty(result))
        {
            LitJson.JsonReader json = new LitJson.JsonReader(result);

            while (json.Read())
            {
                if (JsonUtil.IsPropertyName(json, "status"))
                    resultNumber = JsonUtil.GetValueInt(json);
            }
        }

        if (resultNumber == 0) // 성공
        {
            string param = "invitekakao?fid=" + data.openid;
            WWWUtil.instance.Get(param, gameObject, "onSuccessInvite", "onFailInvite");
        }
    }

    private void onSuccessInvite(string text)
    {
        LitJson.JsonReader json = new LitJson.JsonReader(text);

        while (json.Read())
        {
            // Only property name tokens are checked, so values of other keys are passed over.
            if (JsonUtil.IsPropertyToken(json))
            {
                if (JsonUtil.IsPropertyName(json, "mission_list"))
                {
                    MissionManager.UpdateMissionList(json, true);
                }
                else if (JsonUtil.IsPropertyName(json, "invite_cnt"))
                {
                    FriendManager.instance.myData.invite_cnt = JsonUtil.GetValueInt(json);
                }
            }
        }

        NMLog.InviteFriend(data.openid);

        transform.parent.SendMessage("UpdateInviteCountUI", SendMessageOptions.DontRequireReceiver);
        ShowReward();
        inviteBtn.isEnabled = false;
    }

    private void onFailInvite(string error)
    {
        if ("daily-limit" == error)
        {
            PopupUI.instance.ShowOk(Localization.Localize("FRIEND40"), null);
        }
        else if ("monthly-limit-same-user" == error)
        {
            PopupUI.instance.ShowOk(Localization.Localize("FRIEND21"), null);
        }

        // The button is disabled after every failure, including error strings not listed above.
        inviteBtn.isEnabled = false;
    }

    void ShowReward()
    {
        string message = null;
        // Picks the popup text from the updated invite count. Counts of 10, 20, 30 and 40 use
        // their own keys, and any other count, such as 15, uses FRIEND34.
        switch (FriendManager.instance.myData.invite_cnt)
        {
            case 10:
                message = "FRIEND36";
                break;
            case 20:
                message = "FRIEND37";
                break;
            case 30:
                message = "FRIEND38";
                break;
            case 40:
                message = "FRIEND39";
                break;

            default:
                message = "FRIEND34";
                break;
        }

        if (message != null)
        {
            CommonUtil.UpdateNewIcon();
            PopupUI.instance.ShowOk(Localization.Localize(message), null);
        }
    }
}
