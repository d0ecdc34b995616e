/*
 * Shows a popup for one fixed character, the next-day login reward, and claims that reward from
 * the server. OnShow fills the title, name, grade gauge and character view, and enables the reward
 * button from the player's login-reward flag. The button's request leads to onSuccessReward, which
 * clears the local reward flags, refreshes the lobby and opens a shared OK popup whose press sends
 * OnClose back to this object.
 */
using UnityEngine;

public class NextdayRewardPopupUI : AbstractPopupUI<NextdayRewardPopupUI>
{
	public LobbyCharacterView characterView;

	public UIImageGauge gradeGauge;

	public UILabel nameLabel;

	public UILabel titleLabel;

	public UIButton rewardButton;

	public UIButton closeButton;

	private void OnClickReward()
	{
		string command = "getloginreward";
		// The success handler is passed by name as a string, so it must keep matching
		// onSuccessReward exactly.
		WWWUtil.instance.Get(command, base.gameObject, "onSuccessReward", "LoadTitle", true, true);
	}

	private void onSuccessReward(string text)
	{
		// Both flags are cleared locally without reading the response text, so the reward button
		// stays disabled if this popup is shown again.
		FriendManager.instance.myData.available_login_reward = false;
		FriendManager.instance.myData.available_nextday_login_reward = false;
		SingletonMono<EventManager>.Instance.dispatchEvent(new CustomEventObj(CustomEventObj.UI_UPDATE));
		CommonUtil.UpdateNewIcon();
		AudioManager.PlaySFX("item_lottery", 0f);
		// The shared popup sends OnClose to this GameObject when OK is pressed, so this popup
		// closes only after the player acknowledges the reward.
		PopupUI.instance.ShowOk(Localization.instance.Get("REWARDDESC10"), base.gameObject, "OnClose");
	}

	public static void Show()
	{
		instance.OnShow();
	}

	private void OnShow()
	{
		base.OnShow(null, string.Empty);
		int characterId = CharacterId.NextdayLoginReward;
		int characterGrade = CharacterDataManager.GetCharacterGrade(characterId);
		titleLabel.text = string.Format(Localization.instance.Get("LOBBY_CN3"), characterGrade, CharacterDataManager.GetCharacterName(characterId));
		characterView.LoadCharacter(1, characterId, true);
		nameLabel.text = CharacterDataManager.GetCharacterName(characterId);
		gradeGauge.SetCharacter(characterId);
		// Driven by the general login-reward flag, the same flag that onSuccessReward clears.
		rewardButton.isEnabled = FriendManager.instance.myData.available_login_reward;
	}

	protected override void OnClose()
	{
		characterView.LoadCharacter(1, 0, true);
		base.OnClose();
	}
}
