/*
 * Fills one ranking row from a UserRankData: the rank or grade text, styling for the player's own
 * row or a friend ribbon, the nickname, the score and the avatar. UpdateUI runs when SetData is
 * called, and on the first OnVisible(true). ClickVisit opens the user info scene for the row's
 * user and builds a minimal UserData when FriendManager has none.
 */
using UnityEngine;

public class SurvivorRankSlot : MonoBehaviour
{
    public UISprite bgSprite;
    public UILabel rankLabel;
    public UILabel rankStaticLabel;       
    public UISprite friendSprite;
    public UILabel nameLabel;
    public UILabel scoreLabel;
    public UITexture iconTexture;

    private UserRankData data_;
    private bool isInit_ = false;

    private void SetData(UserRankData rankData)
    {
        data_ = rankData;
        UpdateUI();
    }

    private void UpdateUI()
    {   
        // A zero score always shows "-", even when a rank or grade name is present.
        if (data_.score == 0)
        {
            // ver 4.5.7 점수가 없으면 무조건 '-'로 처리
            rankLabel.gameObject.SetActive(true);
            rankStaticLabel.gameObject.SetActive(false);
            rankLabel.text = "-";
        }
        else if (!string.IsNullOrEmpty(data_.rank_grade_name))
        {
            // A grade name replaces the numeric rank entirely.
            rankLabel.gameObject.SetActive(false);

            rankStaticLabel.gameObject.SetActive(true);
            rankStaticLabel.text = data_.rank_grade_name;
        }
        else
        {
            rankLabel.gameObject.SetActive(true);
            rankStaticLabel.gameObject.SetActive(true);
            rankLabel.text = CommonUtil.GetNumFromLanguage(data_.rank);
            rankStaticLabel.text = Localization.LocalizeStatic("GAMES38");
            // The number is placed 130 units past the printed width of the static label. For
            // example, a label 60 wide puts the rank at x = 190.
            CommonUtil.SetLocalPositionX(rankLabel.gameObject, CommonUtil.CalculatePrintedSize(rankStaticLabel.text, rankStaticLabel).x + 130f);
        }

        
        // The player's own row gets its own background and no ribbon, so the friend checks below
        // are skipped.
        if (FriendManager.instance.IsMyUserId(data_.userid)) 
        {
            bgSprite.spriteName = "backpage_01";
            friendSprite.gameObject.SetActive(false);
        }
        else
        {
            bgSprite.spriteName = "bg_3";
            friendSprite.gameObject.SetActive(true);

            // The Facebook check runs first, so a user who is both kinds of friend gets the
            // Facebook ribbon. A user who is neither gets no ribbon.
            if (IsFBFriend())
            {
                CommonUtil.SetSprite(friendSprite, "fb_ribbon", 1f);
            }
            else if (IsGameFriend())
            {
                CommonUtil.SetSprite(friendSprite, "my_ribbon", 1f);
            }
            else
            {
                friendSprite.gameObject.SetActive(false);
            }
        }

        // nickname
        nameLabel.text = data_.rankSlotNick;

        //score label
        scoreLabel.text = CommonUtil.GetNumFromLanguage(data_.score);

        //icon image
        iconTexture.gameObject.SetActive(false);
        // The icon was just hidden, and a blocked user never gets a load call, so that row keeps
        // no avatar.
        if (!data_.block_info)
        {            
            SingletonMono<ImageCacheLoader>.Instance.LoadImage(data_.img_url, iconTexture, data_.userid, data_.character);
        }
    }

    private void OnVisible(bool visible)
    {
        // Only the first visible event refreshes the row; later visibility changes do nothing.
        if (visible == true && false == isInit_)
        {
            UpdateUI();
            isInit_ = true;
        }
    }

    private void ClickVisit()
    {
        UserData data = FriendManager.instance.FindUserData(data_.userid);

        // With no cached friend entry, a bare UserData carrying only the nick, the id and an empty
        // FriendData is passed on, so the info scene still has a user.
        if (data == null)
        {
            data = new UserData();
            data.nick = data_.nick;
            data.userid = data_.userid;
            data.data = new FriendData();
        }


        // This must be assigned before the scene switch so that UserInfo can read it.
        UserInfoMain.instance.userData = data;

        // 기존 Popup을 통한 유저 정보 보여주기 로직에서 유저의 정보 보여줄 때 UserInfo씬으로 전환하도록 변경
        LobbySceneBase.instance.SwitchScene(LobbyScene.UserInfo);
    }

    private bool IsFBFriend()
    {
        UserData data = FriendManager.instance.FindUserData(data_.userid);

        if(data != null)
        {
            if(data.isRealFriend == true)
            {
                return true;
            }
        }
        return false;
    }

    private bool IsGameFriend()
    {
        UserData data = FriendManager.instance.FindUserData(data_.userid);

        if(data != null)
        {
            if(data.buddystate == FRIEND_STATE.ISFRIEND)
            {
                return true;
            }
        }
        return false;
    }
}
