/*
 * Fills one reward tier row from the tier data at rewardStep. It sets the localized friend count
 * text, the reward type icon and a count sprite, and shows the received marker once the given
 * count reaches the tier threshold. If no tier data exists, the row is left unchanged.
 */
using UnityEngine;

public class FriendRewardDesc : MonoBehaviour
{
    public int rewardStep;
    public UILabel descLabel;
    public UISprite rewardTypeSprite;
    public UISprite rewardCountSprite;

    public GameObject rewardedObject;

    void UpdateUI(int rewardFriendCount)
    {
        FriendRewardData friendRewardData = FriendManager.instance.GetFriendRewardDataByIndex(rewardStep);
        if (friendRewardData == null) return;
        descLabel.text = string.Format(Localization.Localize("FRIEND45"), friendRewardData.friendCount);

        CommonUtil.SetSprite(rewardTypeSprite, CommonUtil.GetRewardSpriteName((REWARD_TYPE)friendRewardData.rewardType, 0));

        switch ((REWARD_TYPE)friendRewardData.rewardType)
        {
            case REWARD_TYPE.COIN:
            case REWARD_TYPE.CASH:
            case REWARD_TYPE.KEY:
                // The sprite name is a localized prefix followed by the amount, so an amount of 50
                // gives the prefix plus "50".
                CommonUtil.SetSprite(rewardCountSprite, Localization.LocalizeStatic("KB_COMMON114") + friendRewardData.rewardCount.ToString());
                break;

            default:
                CommonUtil.SetSprite(rewardCountSprite, "rewardX_" + (int)friendRewardData.rewardType);
                break;
        }

        // With a threshold of 10, a count of 10 shows the marker and a count of 9 hides it.
        rewardedObject.SetActive(rewardFriendCount >= friendRewardData.friendCount);
    }
}
