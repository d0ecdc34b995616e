/*
 * Drives a lobby panel that shows the player's cash, coins, and survival, PVP and boss scores with
 * server ranks, and gates entry to the PVP and boss modes. Each time the object is enabled, the
 * next Update calls onServerInfo. That refreshes the unlock flags, redraws with current data, then
 * requests "getranksummary"; onSuccess stores the ranks, copies scores into the shared MyData
 * once, and redraws again. UpdateUI also runs on the UI_UPDATE event and calls SetBoss first,
 * because the boss flags it sets are read right after. The click handlers switch the lobby to the
 * games scene and dispatch a UI_GAME_MODE event carrying the chosen mode.
 */
using UnityEngine;
using LitJson;

public class GameModeMain : MonoBehaviour {	
	public UILabel coinLabel;
	public UILabel cashLabel;
	public UILabel survivorScoreLabel;
	public UILabel survivorRankLabel;

	public UILabel pvpScoreLabel;
	public UILabel pvpRankLabel;

	public UILabel bossScoreLabel;
	public UILabel bossRankLabel;
	public BossIMG bossImg;
	public GameObject pvpLock;
	public GameObject bossLock;

	public GameObject pvpDisabled;
	public bool pvpOpened = false;
	public GameObject bossDisabled;
	/// <summary>
	/// Set only by SetBoss: true when the player's boss id is non-zero, and left unchanged while
	/// bossUnlocked is false.
	/// </summary>
	public bool bossOpen = false;
	public GameObject bossMode;
	public bool bossUnlocked = false;

	public UILabel pvpTitleLabel;
	public UISprite pvpBG;

	/// <summary>
	/// Set in OnEnable and cleared by Update after one refresh, so server info is requested once
	/// per enable.
	/// </summary>
	bool update_;
	/// <summary>
	/// Rank and user-count pairs from the rank summary; a zero in either means there is no rank to
	/// show.
	/// </summary>
	int pvp_rank;
	int pvp_user_cnt;
	int pvp_newbie_rank;
	int pvp_newbie_user_cnt;
	int survival_rank;
	int survival_user_cnt;
	int boss_rank;
	int boss_user_cnt;

	UICustomCheckbox newbieCheckBox_;
	UICustomCheckbox normalCheckBox_;

	/// <summary>
	/// Registers this panel's GameObject with the lobby scene when one exists.
	/// </summary>
	void Awake()
    {
        if (null != LobbySceneBase.instance)
        {
            LobbySceneBase.instance.gameModeMain = gameObject;
        }
    }
	
	void Start ()
    {
		// UpdateUI is named by string here, so this listener depends on that method name.
		SingletonMono<EventManager>.Instance.addEventListener(CustomEventObj.UI_UPDATE, this.gameObject, "UpdateUI");
		bossMode.SetActive(UnlockManager.isOpenBoss());
	}

	void onServerInfo(string text)
	{
		// Redraws with the fresh flags and the ranks already held before the request, so the panel
		// is filled while the summary loads.
		pvpOpened = UnlockManager.isOpenPVP();
		bossUnlocked = UnlockManager.isOpenBoss();
		UpdateUI();

		string query = "getranksummary";
		WWWUtil.instance.CachedGet(query, gameObject, "onSuccess", "LoadTitle", 900f);
	}
	void onSuccess(string text)
	{
        // Walks the JSON token stream and matches property names; unknown properties are skipped,
        // and a field missing from the response keeps its earlier value.
        JsonReader reader = new JsonReader (text);
        while (reader.Read()) {
            if(JsonUtil.IsPropertyName(reader, "pvp_rank"))
            {
				pvp_rank = JsonUtil.GetValueInt(reader);
            }
            else if(JsonUtil.IsPropertyName(reader, "survival_rank"))
            {
				survival_rank = JsonUtil.GetValueInt(reader);
            }
            else if(JsonUtil.IsPropertyName(reader, "survival_user_cnt"))
            {
				survival_user_cnt = JsonUtil.GetValueInt(reader);
            }
            else if(JsonUtil.IsPropertyName(reader, "pvp_user_cnt"))
            {
				pvp_user_cnt = JsonUtil.GetValueInt(reader);
            }
            else if (JsonUtil.IsPropertyName(reader, "pvp_rating"))
            {
				// Scores and ratings are copied into MyData only while isRankDataUpdated is false;
				// the flag is set after the first parse, so later responses update ranks and
				// counts but not these values.
				if (SharedData.isRankDataUpdated == false)
				FriendManager.instance.myData.rating = JsonUtil.GetValueInt(reader);
            }
            else if (JsonUtil.IsPropertyName(reader, "survival_score"))
            {
				if (SharedData.isRankDataUpdated == false)
				FriendManager.instance.myData.survival_score = JsonUtil.GetValueInt(reader);
            }
            else if(JsonUtil.IsPropertyName(reader, "boss_rank"))
            {
				boss_rank = JsonUtil.GetValueInt(reader);
            }
            else if(JsonUtil.IsPropertyName(reader, "boss_user_cnt"))
            {
				boss_user_cnt = JsonUtil.GetValueInt(reader);
            }
            else if(JsonUtil.IsPropertyName(reader, "boss_score"))
            {
				if (SharedData.isRankDataUpdated == false)
				FriendManager.instance.myData.boss_score = JsonUtil.GetValueInt(reader);
            }
            else if(JsonUtil.IsPropertyName(reader, "pvp_newbie_user_cnt"))
            {
				pvp_newbie_user_cnt = JsonUtil.GetValueInt(reader);
            }
            else if(JsonUtil.IsPropertyName(reader, "pvp_newbie_rating"))
            {
				if (SharedData.isRankDataUpdated == false)
				FriendManager.instance.myData.newbie_rating = JsonUtil.GetValueInt(reader);
            }
			else if(JsonUtil.IsPropertyName(reader, "pvp_newbie_rank"))
			{
				pvp_newbie_rank = JsonUtil.GetValueInt(reader);
			}
        }
		SharedData.isRankDataUpdated = true;
		UpdateUI();
	}
	

	void UpdatePVPScoreUI()
	{
		// b_newbiePvp picks which rating, rank and user-count pair the PVP labels show.
		if (false == FriendManager.instance.b_newbiePvp)
		{
			pvpScoreLabel.text = CommonUtil.GetNumFromLanguage(FriendManager.instance.myData.rating);
			// With no rank or no users, the LOBBY21 format is filled with the KB_GAMEMODE1 text
			// instead of a number, which also keeps the percentage from dividing by zero.
			if (pvp_rank == 0 || pvp_user_cnt == 0)
			{
				pvpRankLabel.text = string.Format(Localization.Localize("LOBBY21"), Localization.Localize("KB_GAMEMODE1"));
			}
			else
			{
				// The percentage is rank over user count: rank 25 of 1000 gives 25 * 100 / 1000 =
				// 2.5, formatted with one decimal and appended as " (2.5%)".
				pvpRankLabel.text = string.Format(Localization.Localize("LOBBY21"), CommonUtil.GetNumFromLanguage(pvp_rank)) + " (" +  string.Format("{0:#0.0}", pvp_rank * 100f / pvp_user_cnt) + "%)";
			}
		}
		else
		{
			pvpScoreLabel.text = CommonUtil.GetNumFromLanguage(FriendManager.instance.myData.newbie_rating);
			if (pvp_newbie_rank == 0 || pvp_newbie_user_cnt == 0)
			{
				pvpRankLabel.text = string.Format(Localization.Localize("LOBBY21"), Localization.Localize("KB_GAMEMODE1"));
			}
			else
			{
				pvpRankLabel.text = string.Format(Localization.Localize("LOBBY21"), CommonUtil.GetNumFromLanguage(pvp_newbie_rank)) + "(" +  string.Format("{0:#0.0}", pvp_newbie_rank * 100f / pvp_newbie_user_cnt) + "%)";
			}
		}
	}
	void OnEnable()
	{
		// Marks a refresh for the next Update, so data reloads on every re-enable.
		update_ = true;
	}
	void OnDisable()
	{

	}
	
	void OnBack()
	{
		
	}

	void Update()
	{
		if (update_)
		{
			onServerInfo("");
			// Resets the selected game mode to survivor whenever the panel is shown.
			GamesMain.mode = GAME_MODE.SURVIVOR;
			update_ = false;
		}
	}


	void UpdateUI()
	{
		// SetBoss must run before the next two lines because it sets bossOpen and may toggle
		// bossDisabled itself.
		SetBoss();
		pvpDisabled.SetActive(!pvpOpened);
		// The boss card is greyed out unless the boss is both unlocked and present.
		bossDisabled.SetActive(!bossUnlocked || !bossOpen);
		if (pvpOpened)
		{
			// The PVP lock overlay stays until theme 2 is cleared; while PVP is not opened the
			// lock is left as it was.
			pvpLock.SetActive(!CommonUtil.checkClearedTheme(2));
		}
		MyData myData = FriendManager.instance.myData;

		//Cash
		if (myData.cash >= 0)
		{
			cashLabel.text = CommonUtil.GetNumFromLanguage(myData.cash);
		}
		else
		{
			// Negative cash is shown as "-" instead of a number.
			cashLabel.text = "-";
		}
		
		//Coin
		coinLabel.text = CommonUtil.GetNumFromLanguage(myData.coin);
		
		//survivorScore
		survivorScoreLabel.text = CommonUtil.GetNumFromLanguage(myData.survival_score);
		//survivorRank
		if (survival_rank == 0 || survival_user_cnt == 0)
		{
			survivorRankLabel.text = string.Format(Localization.Localize("LOBBY21"), Localization.Localize("KB_GAMEMODE1"));
		}
		else
		{
			survivorRankLabel.text = string.Format(Localization.Localize("LOBBY21"), CommonUtil.GetNumFromLanguage(survival_rank)) + " (" +  string.Format("{0:#0.0}", survival_rank * 100f / survival_user_cnt) + "%)";
		}
		
		bossScoreLabel.text = CommonUtil.GetNumFromLanguage(myData.boss_score);
		if (boss_rank == 0 || boss_user_cnt == 0)
		{
			bossRankLabel.text = string.Format(Localization.Localize("LOBBY21"), Localization.Localize("KB_GAMEMODE1"));
		}
		else
		{
			bossRankLabel.text = string.Format(Localization.Localize("LOBBY21"), CommonUtil.GetNumFromLanguage(boss_rank)) + " (" +  string.Format("{0:#0.0}", boss_rank * 100f / boss_user_cnt) + "%)";
		}
		
		UpdatePVPScoreUI();
	}
	void SetBoss()
	{
		// Returns before touching anything while the boss mode is locked.
		if(!bossUnlocked)
		{
			return;
		}
		// A boss id of 0 means no boss is assigned; otherwise the id is cast to BOSS_ID for the
		// image.
		if(FriendManager.instance.myData.boss_id == 0)
		{
			bossOpen = false;
			bossImg.gameObject.SetActive(false);
		}
		else
		{
			bossOpen = true;
			bossImg.gameObject.SetActive(true);
			bossImg.noInfoSetBoss((BOSS_ID)FriendManager.instance.myData.boss_id);
		}
		
		bossDisabled.SetActive(!bossOpen);
		if (bossOpen)
		{
			// The boss lock overlay stays until theme 5 is cleared.
			bossLock.SetActive(!CommonUtil.checkClearedTheme(5));
		}
	}
	void ClickPVP()
	{
		if (pvpOpened)
		{
			// With PVP opened but theme 2 not cleared the click does nothing, matching the lock
			// overlay; with PVP not opened a popup is shown instead.
			if (!CommonUtil.checkClearedTheme(2))
			{
				return;
			}
			// The null check covers only the scene switch; the mode event is dispatched either
			// way.
			if (null != LobbySceneBase.instance)
            LobbySceneBase.instance.SwitchScene(LobbyScene.Games, false);
            CustomEventObj eventObj = new CustomEventObj(CustomEventObj.UI_GAME_MODE);
            eventObj.arguments.Add("param", GAME_MODE.PVP);
            SingletonMono<EventManager>.Instance.dispatchEvent(eventObj);
		}
		else
		{
			PopupUI.instance.ShowOk(Localization.Localize("LOBBY41"), null, string.Empty);
		}
	}

	void ClickSurvivor()
	{
		if (null != LobbySceneBase.instance)
        LobbySceneBase.instance.SwitchScene(LobbyScene.Games, false);
        CustomEventObj eventObj = new CustomEventObj(CustomEventObj.UI_GAME_MODE);
        eventObj.arguments.Add("param", GAME_MODE.SURVIVOR);
        SingletonMono<EventManager>.Instance.dispatchEvent(eventObj);
	}
	
	void ClickBoss()
	{
		if(bossUnlocked)
		{
			// Same gating as ClickPVP, using theme 5 and the LOBBY38 popup.
			if (!CommonUtil.checkClearedTheme(5))
			{
				return;
			}
			if (null != LobbySceneBase.instance)
            LobbySceneBase.instance.SwitchScene(LobbyScene.Games, false);
            CustomEventObj eventObj = new CustomEventObj(CustomEventObj.UI_GAME_MODE);
            eventObj.arguments.Add("param", GAME_MODE.BOSS);
            SingletonMono<EventManager>.Instance.dispatchEvent(eventObj);
		}
		else
		{
			PopupUI.instance.ShowOk(Localization.Localize("LOBBY38"), null, string.Empty);
		}
	}
}
