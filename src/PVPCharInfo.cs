/*
 * Fills a PvP character card with the character's texture and with an icon and a localized
 * description for its strategy type.
 */
using UnityEngine;

public class PVPCharInfo : MonoBehaviour {
    public UITexture    profile;
    public UISprite     icon;
    public UILabel      strategyDesc;

    public void SetCharacterInfo(int characterId, StrategyType strategyType)
    {
        CommonUtil.SetCharacterTexture(profile, characterId);

        // Each strategy sets a matching sprite and localization key. Any other value leaves the
        // icon and description as they were.
        switch (strategyType)
        {
            case StrategyType.Attack:
                icon.spriteName = "ico_attack";
                strategyDesc.text = Localization.Localize("LOBBY13");
                break;
            case StrategyType.Defense:
                icon.spriteName = "ico_defense";
                strategyDesc.text = Localization.Localize("LOBBY14");
                break;
            case StrategyType.Support:
                icon.spriteName = "ico_support";
                strategyDesc.text = Localization.Localize("LOBBY15");
                break;
        }
    }
}
