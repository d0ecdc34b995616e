/*
 * Fills one reward row from a reward type and value. Depending on the type, it shows either a
 * character sprite, an equipment texture or a generic reward sprite, together with a localized
 * description.
 */
using UnityEngine;
using System.Collections.Generic;

public class RewardItemSlot : MonoBehaviour
{
    public UISprite rewardTypeSprite = null;
    public UISprite characterSprite = null;
    public UITexture equipTexture = null;
    public UILabel descLabel = null;

    /// <summary>
    /// Exactly one of the three visuals is active. Characters and equipment use their own, and
    /// every other type uses rewardTypeSprite.
    /// </summary>
    public void SetData(KeyValuePair<REWARD_TYPE, int> pair) {
        REWARD_TYPE rewardType = pair.Key;
        rewardTypeSprite.gameObject.SetActive(rewardType != REWARD_TYPE.CHARACTER && rewardType != REWARD_TYPE.EQUIPMENT);
        characterSprite.gameObject.SetActive(rewardType == REWARD_TYPE.CHARACTER);
        equipTexture.gameObject.SetActive(rewardType == REWARD_TYPE.EQUIPMENT);
        switch(pair.Key) {
            case REWARD_TYPE.CHARACTER: {
                    int character = pair.Value;
                    characterSprite.spriteName = character.ToString();
                    // The localized format for each type is keyed as "REWARD" followed by the
                    // numeric type value. Here it receives the grade and name.
                    descLabel.text = string.Format(Localization.Localize("REWARD" + (int)rewardType), CharacterDataManager.GetCharacterGrade(character), CharacterDataManager.GetCharacterName(character));
                }
                break;

            case REWARD_TYPE.EQUIPMENT: {
					EquipData data = EquipDataManager.GetEquipData(pair.Value);
					equipTexture.mainTexture = data.iconTexture;
					descLabel.text = string.Format(Localization.Localize("REWARD" + (int)rewardType), data.grade, data.name);
				}
				break;

            default:
                rewardTypeSprite.spriteName = CommonUtil.GetRewardSpriteName(rewardType);
                // Generic rewards format only the amount.
                descLabel.text = string.Format(Localization.Localize("REWARD" + (int)rewardType), pair.Value);
                break;
        }

        // Coin rewards also report the amount to Game Center as an acquisition event.
        if( pair.Key == REWARD_TYPE.COIN )
            Plugins.GameCenter.ReportEvent((int)PluginsGameCenter.eEventID.TotalNumberofAquired, pair.Value);
    }
}
