/*
 * Runs the stage list for one theme at a time. On first entry it fetches clear times from the
 * server, stores them, reports cleared themes' totals to the leaderboard, then runs InitUI, which
 * picks the starting theme and shows any pending unlock, reward, notice or review popups. Theme
 * changes arrive as ClickTab, are held in newThemeIndex_, and are applied in the next Update. Each
 * grid item then gets SetTime and SetData through SendMessage, and the grid scrolls toward the
 * last played stage. Tutorial steps can press the first slot's enter button.
 */
using UnityEngine;

public class DungeonSlotList : MonoBehaviour {
	public GameObject prefabTheme;
	public GameObject prefab;
	public UICamera infoUI;
	public UIPanel panel;

	public GameObject unlockPanel;
	public ClearRewardPanel _clearRewardUI;

	public UIDungeonTab uiDungeonTab;

	private int updateCount_ = 0;
	/// <summary>
	/// Theme waiting to be applied in Update; 0 means none.
	/// </summary>
	private int newThemeIndex_ = 0;

	private void Start() {
		// The server is asked only when no clear times are cached; otherwise the UI builds at once
		// from SharedData.
		if (SharedData.stageClearTimeCount == 0) {
			string url = "getmydungeoncleartime";
			WWWUtil.instance.Get(url, gameObject, "onSuccess", "LoadTitle");
		} else {
			InitUI();
		}
	}

	void ClickTab(int themeIndex) {
		// Only the first request before Update is kept. ShowDungeonUnlockPannel sets the field
		// directly, so the ClickTab it triggers through SetThemeIndex cannot override the unlocked
		// theme.
		if (newThemeIndex_ == 0) {
			newThemeIndex_ = themeIndex;
		}
	}

	void onSuccess(string text) {
		int dungeonID = 0;
		int sec = 0;

		// Inside "records", dungeon_id and sec are collected per object and stored when the object
		// closes. A field missing from one record keeps the previous record's value. A null value
		// or the array end stops the scan.
		LitJson.JsonReader reader = new LitJson.JsonReader(text);

		while (reader.Read()) {
			if (JsonUtil.IsPropertyName(reader, "records") ) {
				while (reader.Read()) {
					if (JsonUtil.IsValueNull(reader))	break;
					if (JsonUtil.IsArrayEndToken(reader))	break;

					if (JsonUtil.IsObjectEndToken(reader)) {
						SharedData.SetStageClearTime(dungeonID, sec);
					} else if (JsonUtil.IsPropertyToken(reader)) {
						if (JsonUtil.IsPropertyName(reader, "dungeon_id")) {
							dungeonID = JsonUtil.GetValueInt(reader);
						} else if (JsonUtil.IsPropertyName(reader, "sec")) {
							sec = JsonUtil.GetValueInt(reader);
						}
					}
				}
			}
		}

		// Only fully cleared themes have their total time reported.
		for (int i = 1; i <= CommonUtil.NumOfTheme; i++) {
			if (CommonUtil.IsClearedTheme(i)) {
				Plugins.GameCenter.ReportScore(Plugins.GameCenter.GetDungeonLeaderBoardID(i), SharedData.GetThemeClearTime(i));
			}
		}
		
		InitUI();
	}

	void InitUI() {
		// SetThemeIndex takes a zero-based index, hence the -1; it echoes ClickTab back and sets
		// newThemeIndex_.
		uiDungeonTab.SetThemeIndex(GetLastPlayedThemeIndex() - 1);

		// The unlock banner takes precedence over the final-stage reward cash popup. Each pending
		// flag is reset after use, so a popup shows once.
		if ( SharedData.unlockedStageTheme != StageTheme.None && SharedData.unlockedStageTheme != StageTheme.Nature) {
			ShowDungeonUnlockPannel();
		}
		else if(SharedData.clearRewardNoticeType == ClearRewardNoticeType.Reward && CommonUtil.IsFinalTheme(SharedData.stageIndex))
		{
			RewardItemUI.ShowCash(DungeonMain.instance.GetThemeClearReward((int)CommonUtil.GetStageTheme(SharedData.stageIndex)),Localization.Localize("UNLOCK_THEME_REWARD"),gameObject, "OnCloseRewardPopup");
			SharedData.clearRewardNoticeType = ClearRewardNoticeType.None;
		}

		// The Notify case is checked separately and can show after either branch above.
		if (SharedData.clearRewardNoticeType == ClearRewardNoticeType.Notify) {
			_clearRewardUI.Show ();

			SharedData.clearRewardNoticeType = ClearRewardNoticeType.None;
		}


		// The stored flag makes the review popup appear once, then it is reset.
		if (PlayerPrefs.GetInt("Stage1_5_FirstClear", 0) == 1) {
			ReviewPopupUI.Show ();
			PlayerPrefs.SetInt("Stage1_5_FirstClear", 0);
		}

	}

    void OnCloseRewardPopup()
    {
        ReviewPopupUI.Show();
    }

	/// <summary>
	/// Runs only while the generic tutorial is unfinished: before the gacha step it starts tutorial
	/// step 200. Later, during the character, order or item steps, it presses enter on the first
	/// slot.
	/// </summary>
	void CheckTutorial() {
		if (FriendManager.instance.IsGenericTutorialCleared() == false) {
			if (FriendManager.instance.CheckTutorialCleared(TUTORIAL_STEP.GATCHA) == false) {
				TutorialUI.Show (200, gameObject);
			} else if (FriendManager.instance.CheckTutorialCleared(TUTORIAL_STEP.CHARACTER) == false ||
				FriendManager.instance.CheckTutorialCleared(TUTORIAL_STEP.CHARACTER_ORDER) == false ||
				FriendManager.instance.CheckTutorialCleared(TUTORIAL_STEP.ITEM) == false) {
				UIGrid grid = GetComponent<UIGrid>();

				GameObject selectedItem = grid.GetItem(0);
				selectedItem.SendMessage("ClickEnter", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	private void ShowDungeonUnlockPannel()
	{
		DungeonUnlockPanel unlockPannel = unlockPanel.GetComponent<DungeonUnlockPanel> ();
        unlockPannel._openedTheme = SharedData.unlockedStageTheme;
		unlockPanel.SetActive(true);

		// Theme enum values double as one-based theme indices here.
		newThemeIndex_ = (int)SharedData.unlockedStageTheme;
		uiDungeonTab.SetThemeIndex(newThemeIndex_ - 1);

		// Clearing the shared theme keeps the banner from reopening on the next InitUI.
		SharedData.unlockedStageTheme = StageTheme.None;
	}

	private void Update() {
		if (newThemeIndex_ > 0) {
			SelectTheme(newThemeIndex_);
			newThemeIndex_ = 0;
		}
	}

	private void UpdateList(int themeIndex) {
		UIGrid grid = GetComponent<UIGrid>();

		int columnCount = CommonUtil.GetNumOfStagePerTheme(themeIndex);

		for (int i = 0; i < grid.GetItemCount(); i++) {
			GameObject selectedItem = grid.GetItem(i);

			// Encodes theme, a fixed 100 and the one-based slot number, e.g. theme 2, item 0 gives
			// 20101.
			int stage = (themeIndex * 10000) + 100 + (i+1);

			selectedItem.SetActive(true);
			// SetTime is sent before SetData; SetData can deactivate the slot when the stage has
			// no monster list.
			selectedItem.SendMessage("SetTime", SharedData.GetStageClearTime(stage));
			selectedItem.SendMessage("SetData", stage);
		}

		// Runs after the list is filled, so the first grid item already holds its stage when the
		// tutorial presses it.
		CheckTutorial();
	}

	private void SelectTheme(int themeIndex) {
		UpdateList(themeIndex);
		UpdateDelta(themeIndex);
	}

	/// <summary>
	/// Scrolls to the top unless the shown theme is the last played one. In that case the position
	/// is (offset - 3) / (stages - 4), floored at 0: offset 7 of 10 stages gives 4/6 ≈ 0.67, and
	/// any offset up to 3 stays at the top.
	/// </summary>
	private void UpdateDelta(int themeIndex) {
		float relative = 0f;

		// Check if theme is stageTheme of last played stage
		if (GetLastPlayedThemeIndex() == themeIndex) {
			// Set delta to point lastplayed stageIndex on the scrollview
			int sOfft = GetLastPlayedStageOffset();

			int numOfStag = CommonUtil.GetNumOfStagePerTheme(themeIndex);

			if (numOfStag <= 4) {
				relative = 0;
			} else {
				relative = (float)(sOfft - 3) / (float)(numOfStag - 4);
			}
			
			if (relative < 0) {
				relative = 0;
			}
		}

		UIGrid grid = GetComponent<UIGrid>();
		grid.ScrollTo(relative);
	}

	/// <summary>
	/// Takes the last two digits of the stage index, at least 1.
	/// </summary>
	private int GetLastPlayedStageOffset() {
		int stage;

		if (SharedData.GetGameMode() == GameMode.Adventure || SharedData.GetGameMode() == GameMode.Hell)
		{
			stage = SharedData.stageIndex;
		}
		else 
		{
			stage = CommonUtil.GetNextStageIndex(FriendManager.instance.myData.stage);
		}

		int sOfft = (stage) % 100;
		return Mathf.Max(1, sOfft);
	}

	/// <summary>
	/// The theme is stage / 10000. In Adventure or Hell mode it uses the current stage, unless that
	/// is an event stage; otherwise, and for event stages, it uses the next stage after the highest
	/// cleared one.
	/// </summary>
	private int GetLastPlayedThemeIndex() {
		int stage;
		if (SharedData.GetGameMode() == GameMode.Adventure || SharedData.GetGameMode() == GameMode.Hell )
		{
			if( SharedData.IsEventStage() == false )	// EventStage 는 제외
			{
				stage = SharedData.stageIndex;
			} else {
				stage = CommonUtil.GetNextStageIndex(FriendManager.instance.myData.stage);
			}
		}
		else 
		{
			stage = CommonUtil.GetNextStageIndex(FriendManager.instance.myData.stage);
		}

		int tIndex = stage / 10000;

		// An index of 0, as when nothing is cleared yet, maps to theme 1.
		if (tIndex == 0) tIndex = 1;

		// theme index 6(hero)를 초기에 플레이하면 5(star) 선택
		if (UnlockManager.isOpenHell() == false && tIndex == 6) {
			tIndex = 5;
		}

		return tIndex;
	}

	private void ShowInfo() {
		infoUI.gameObject.SetActive(true);
	}

	void OnStepStart(TutorialData data) {
		Debug.Log ("DungeonSlotList OnStepStart : "+data.step);

		switch (data.step) {
			case 201: {
				// Step 201 re-enables tutorial input and presses enter on the first slot.
				TutorialUI.instance.EnableCollision(true);
				UIGrid grid = GetComponent<UIGrid>();

				GameObject selectedItem = grid.GetItem(0);
				selectedItem.SendMessage("ClickEnter", SendMessageOptions.DontRequireReceiver);
			}
				break;
		}
	}

	void OnStepEnd(TutorialData data) {
		switch (data.step) {
		}
	}

	private void LateUpdate() {
	}

	void onChanged() {
		updateCount_ = 2;
		panel.widgetsAreStatic = false;
	}
}
