/*
 * A popup that claims the tutorial reward. Show opens it through the shared instance, and
 * OnTutorialReward asks FriendManager to end the TUTORIAL_REWARD step. The success reply updates
 * coin, life and cash, then the popup refreshes the UI and closes.
 */
using UnityEngine;
using LitJson;

public class TutorialRewardPopupUI : AbstractPopupUI<TutorialRewardPopupUI>
{
	public static void Show()
	{
		instance.OnShow( null, string.Empty );
        AudioManager.PlaySFX("item_lottery");
	}

    void OnTutorialReward()
    {
        FriendManager.instance.SendTutorialEnd( TUTORIAL_STEP.TUTORIAL_REWARD, gameObject, "OnTutorialRewardSuccess" );
    }

    void OnTutorialRewardSuccess(string text)
    {
        JsonReader reader = new JsonReader(text);
        while (reader.Read())
        {
            if (JsonUtil.IsPropertyName(reader, "coin"))
                FriendManager.instance.myData.coin = JsonUtil.GetValueInt( reader );
            else if (JsonUtil.IsPropertyName(reader, "life"))
                FriendManager.instance.myData.life = JsonUtil.GetValueInt( reader );
            else if (JsonUtil.IsPropertyName(reader, "cash"))
                FriendManager.instance.myData.cash = JsonUtil.GetValueInt( reader );
        }

        // Dispatched after the values are stored, so listeners see the new totals. The popup
        // closes itself only on this success path.
        SingletonMono<EventManager>.Instance.dispatchEvent(new CustomEventObj(CustomEventObj.UI_UPDATE));

        OnClose();
    }
}
