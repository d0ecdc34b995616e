/*
 * Shows one reward by activating itself, setting the icon for the reward type and writing a
 * localized count text.
 */
using UnityEngine;

public class PVPRewardItemSlot : MonoBehaviour
{
    public UISprite iconSprite;
    public UILabel textLabel;
 
    void Start()
    {
    }

    public void SetData( REWARD_TYPE rewardType, int count )
    {
        gameObject.SetActive( true );

        string spriteName = CommonUtil.GetRewardSpriteName( rewardType );
        CommonUtil.SetSprite( iconSprite, spriteName );

        // The key is REWARD plus the numeric enum value, so value 3 reads REWARD3, with count as
        // format argument 0.
        textLabel.text = string.Format(Localization.Localize("REWARD" + (int)rewardType), count);
    }
}
