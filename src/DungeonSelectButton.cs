/*
 * Drives one stage slot in the dungeon list. The list sends SetTime and SetData with an encoded
 * stage index. SetData works out whether the stage is cleared, is the next to play, or is locked,
 * then fills the label, theme icon and monster icons. The click handlers store the index in
 * SharedData before switching scene or asking the parent to show info, so the next screen reads
 * the right stage.
 */
using UnityEngine;
using System.Collections.Generic;

public class DungeonSelectButton : MonoBehaviour {
	public UISprite themeSprite;
	public UILabel indexLabel;
	public UILabel timeLabel;
	public UIAtlas iconsAtlas;
	public UIButton rankButton;
	public UIButton enterButton;
	public GameObject lockObject;
	public UISprite newSprite;
	public UISprite[] iconSprites;

	private int stageIndex_ = 0;

	private void Start() {
	}

	/// <summary>
	/// The index must be in SharedData before the parent's ShowInfo runs, because the info panel
	/// reads it from there.
	/// </summary>
	void ClickRank() {
		SharedData.stageIndex = stageIndex_;
		transform.parent.SendMessage("ShowInfo");
	}

	void ClickEnter() {
		SharedData.stageIndex = stageIndex_;

		LobbySceneBase.instance.SwitchScene(LobbyScene.Ready);
		PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb("Adventure/Choosing Level");
	}

	private void SetData(int stageIndex) {
		stageIndex_ = stageIndex;

		// The "new" badge appears only on the single stage that IsOpened picks out as the next one
		// to play.
		newSprite.gameObject.SetActive(IsOpened());
		// A slot is locked when it is neither cleared nor the next stage; both buttons follow the
		// lock state.
		lockObject.SetActive(!IsOpened() && !IsCleared());
		rankButton.isEnabled = !lockObject.activeSelf;
		enterButton.isEnabled = !lockObject.activeSelf;

		UpdateUI();
	}

	private void SetTime(int sec) {
		// Zero, negative and 99999 all count as "no record" and show "-".
		if (sec > 0 && sec != 99999) {
			timeLabel.text = TimerManager.GetTimeString(sec);
		} else {
			timeLabel.text = "-";
		}
	}

	private void UpdateUI() {
		// Chapter is the ten-thousands part and course the last two digits: 30105 gives chapter 3,
		// course 5 and the label "3-5".
		int currentChapter = stageIndex_ / 10000;
		int currentCourse = stageIndex_ % 100;

		CommonUtil.SetSprite(themeSprite, GetThemeSpriteName(currentChapter));
		indexLabel.text = currentChapter + "-" + currentCourse;

		LoadMonsterList();
	}

	private void LoadMonsterList() {
		List<int> iconList = StageDataManager.GetStageMobList (stageIndex_);
		// LobbyUI 에서는 보여줄 몬스터리스트가 없음
		if (null == iconList || 0 == iconList.Count) {
			gameObject.SetActive (false);
			return;
		}

		int count = 0;

		for (int i = 0; i < iconList.Count; i++) {
			string spriteName = iconList[i].ToString();
			// Ids with no sprite in the atlas are skipped without using up a slot, so the shown
			// icons stay packed from index 0.
			if (null == iconSprites[count].atlas.GetSprite(spriteName))
				continue;

			iconSprites [count].spriteName = spriteName;
			iconSprites [count++].gameObject.SetActive (true);
		}

		// Slots beyond the matched icons are hidden so icons from an earlier stage do not stay
		// visible.
		for (int i = count; i < iconSprites.Length; i++) {
			iconSprites[i].gameObject.SetActive(false);
		}
	}

	private string GetThemeName(int themeIndex) {
		return Localization.Localize("CHAPTER" + themeIndex);
	}

	/// <summary>
	/// Any chapter outside 1..6 falls back to the nature icon.
	/// </summary>
	private string GetThemeSpriteName(int themeIndex) {
		switch (themeIndex) {
			case 1:
				return "ico_nature 1";
			case 2:
				return "ico_swamp 1";
			case 3:
				return "ico_ darkness";
			case 4:
				return "ico_flame 1";
			case 5:
				return "ico_star 1";
			case 6:
				return "ico_hero";
			default:
				return "ico_nature 1";
		}
	}

	/// <summary>
	/// myData.stage holds the highest cleared stage index, so every index at or below it counts as
	/// cleared.
	/// </summary>
	private bool IsCleared() {
		int stageClear = FriendManager.instance.myData.stage;
		return stageIndex_ <= stageClear;
	}

	private bool IsOpened() {
		// Cleared stages are never "opened", so the badge and the lock never apply to them.
		if (IsCleared()) return false;

		// Hero-theme stages stay closed while hell is locked, even when they would be next.
		if (UnlockManager.isOpenHell() == false && CommonUtil.GetStageTheme(stageIndex_) == StageTheme.Hero) {
			return false;
		}

		int stageClear = FriendManager.instance.myData.stage;
		return stageIndex_ == CommonUtil.GetNextStageIndex(stageClear);
	}

	/// <summary>
	/// Chapters outside 1..5 get black.
	/// </summary>
	private Color GetLabelOutlineColor(int currentChapter) {
		switch (currentChapter) {
			case 1:
				return new Color(0.38f, 0.5f, 0.047f, 1.0f);
			case 2:
				return new Color(0.024f, 0.38f, 0.69f, 1.0f);
			case 3:
				return new Color(0.16f, 0.039f, 0.247f, 1.0f);
			case 4:
				return new Color(0.67f, 0.098f, 0f, 1.0f);
			case 5:
				return new Color(0.82f, 0.49f, 0f, 1.0f);
			default:
				return Color.black;
		}
	}

	void OnClick() {
		// Lock icon clicked
		if (lockObject.activeSelf == true) {
			Vector3 pos = transform.localPosition;
			pos.x += 300;
			pos = transform.parent.TransformPoint(pos);

			// Check if theme 6
			// If theme 6 locked, show specific message
			if (CommonUtil.GetStageTheme(stageIndex_) == StageTheme.Hero && UnlockManager.isOpenHell() == false) {
				TooltipUI.Show(Localization.Localize("KB_LOBBY1"), string.Empty, pos.x, pos.y, 0f);
			} else {
				TooltipUI.Show(Localization.Localize("LOBBY32"), string.Empty, pos.x, pos.y, 0f);
			}
		}
	}
}
