using UnityEngine;
using LitJson;

/// <summary>
/// Popup for a character's random level-up: applies the reply's level, exp and cash and shows the
/// level before and after.
/// </summary>
public class MyCharacterLevelUpPanel : MonoBehaviour
{
	public UILabel prevLevelLabel;
	public UILabel nextLevelLabel;

	public void Show(CharacterData data, string text)
	{
		gameObject.SetActive(true);
		CommonUtil.SetLevelText(prevLevelLabel, data.character, data.level);

		JsonReader reader = new JsonReader(text);
		while (reader.Read())
		{
			if (JsonUtil.IsPropertyName(reader, "lv"))
				data.level = JsonUtil.GetValueInt(reader);
			else if (JsonUtil.IsPropertyName(reader, "exp"))
				data.exp = JsonUtil.GetValueInt(reader);
			else if (JsonUtil.IsPropertyName(reader, "cash"))
				FriendManager.instance.myData.cash = JsonUtil.GetValueInt(reader);
		}

		CommonUtil.SetLevelText(nextLevelLabel, data.character, data.level);
		SingletonMono<EventManager>.Instance.dispatchEvent(new CustomEventObj(CustomEventObj.UI_UPDATE));
	}
}
