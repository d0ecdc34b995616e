/*
 * Shows the reward friend count and passes the previous reward count by name to every reward
 * description row.
 */
using UnityEngine;


public class FriendInvitePanel : MonoBehaviour
{
    public UILabel inviteCountLabel;
    public UILabel inviteStaticLabel;

    public FriendRewardDesc[] rewardObjects;

    void Start()
    {
        UpdateUI();
    }

    void UpdateUI()
    {
        inviteCountLabel.text = FriendManager.instance.rewardFriendCount.ToString();
        // Moves the static label left by the printed width of the count, so it keeps clear of
        // longer numbers.
        CommonUtil.SetLocalPositionX(inviteStaticLabel.gameObject, inviteStaticLabel.transform.localPosition.x - inviteCountLabel.printSize.x);

        foreach (FriendRewardDesc desc in rewardObjects)
        {
            desc.SendMessage("UpdateUI", FriendManager.instance.prev_reward_cnt);
        }
    }

    void SendInvite()
    {
    }
}
