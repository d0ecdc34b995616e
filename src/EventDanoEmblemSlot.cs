/*
 * Displays one reward tier against the player's current emblem count and forwards reward clicks
 * upward with the tier id. SetData stores the tier and the count, then redraws.
 */
using UnityEngine;

public class EventDanoEmblemSlot : MonoBehaviour
{
    public UISprite rewardCharacterSprite;
    public UISprite rewardTypeSprite;
    public UILabel rewardLabel;
    public UILabel requireLabel;
    public UILabel emblemCountLabel;
    public UIButton getRewardButton;
    public UITexture emblemTexture;

    private EventDanoData data_;
    private int currentEmblem_;

    public void SetData(EventDanoData data, int currentEmblem)
    {
        data_ = data;
        currentEmblem_ = currentEmblem;

        UpdateUI();
    }

    private void UpdateUI()
    {
        requireLabel.text = string.Format(Localization.Localize("DANOEVENT1"), data_.require);
        emblemCountLabel.text = CommonUtil.GetNumFromLanguage(currentEmblem_);
        emblemTexture.mainTexture = EquipDataManager.GetEquipData(EquipDataManager.GetEventDanoEquipId(data_.id)).iconTexture;

        // The claim button is active only once the count reaches the requirement: 10 emblems
        // against a requirement of 10 enables it, and 9 does not.
        getRewardButton.isEnabled = currentEmblem_ >= data_.require;

        switch (data_.reward_type)
        {
            case REWARD_TYPE.COIN:
            case REWARD_TYPE.CASH:
            case REWARD_TYPE.KEY:
                rewardCharacterSprite.gameObject.SetActive(false);
                rewardTypeSprite.gameObject.SetActive(true);
                CommonUtil.SetRewardSprite(rewardTypeSprite, data_.reward_type, 0, 1f);
                rewardLabel.text = CommonUtil.GetNumFromLanguage(data_.reward_value);
                break;
            case REWARD_TYPE.CHARACTER:
                rewardCharacterSprite.gameObject.SetActive(true);
                rewardTypeSprite.gameObject.SetActive(false);
                // For character rewards, reward_value is the character id; it names the sprite and
                // supplies the "grade★name" label.
                rewardCharacterSprite.spriteName = data_.reward_value.ToString();
                rewardLabel.text = string.Format("{0}★{1}", CharacterDataManager.GetCharacterGrade(data_.reward_value), CharacterDataManager.GetCharacterName(data_.reward_value));
                break;
            // Other reward types show the type sprite with a localized name built from the enum's
            // numeric value instead of an amount.
            default:
                rewardCharacterSprite.gameObject.SetActive(false);
                rewardTypeSprite.gameObject.SetActive(true);
                CommonUtil.SetRewardSprite(rewardTypeSprite, data_.reward_type, 0, 1f);
                rewardLabel.text = Localization.Localize("REWARDNAME" + (int)data_.reward_type);
                break;
        }
    }

    void OnClickReward()
    {
        // Sent from the parent, so the message reaches the parent and its ancestors but not this
        // slot's own OnClickReward.
        transform.parent.SendMessageUpwards("OnClickReward", data_.id);
    }
}
