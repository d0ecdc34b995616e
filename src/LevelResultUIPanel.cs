/*
 * Runs the end-of-battle result screen. When started it stops battle music, logging and HUD input,
 * waits two seconds, then either plays the stage tutorial's reward flow or reports the game to the
 * server. The server's JSON reply goes to a routine for the mode (stage, survivor or boss) that
 * updates the player's shared data and opens the matching result panel, sometimes behind a
 * punishment alert. Button handlers choose how the lobby is entered, and ExitGame refreshes the
 * friend list (and, in survivor mode, event rewards) before fading out. isPacketSent_ keeps the
 * report from being sent twice, and prevStage_ lets Replay and Next tell whether the stage
 * advanced.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using static Plugins;

public class LevelResultUIPanel : MonoBehaviour
{
    public UILabel bestScoreLabel;
	public UILabel roundLabel;
	public UILabel scoreLabel;
    public UILabel playCountLabel;
    public UILabel coinLabel;
    public UISprite coinSprite;
	public UISprite bestTexture;
	public UIPanel panelObject;
    public UIPanel stageClearPanel;
    public StageResultRewardMain stageRewardPanel;
	public BossLevelResultPanel bossResultPanel;
    public PunishedAlarmLabel punishedAlaram;
    public UICamera _HUDCamera;
    public StageResult clearedResult;
    public StageResult failedResult;

    /// <summary>
    /// Player's saved stage as it was just before UnlockNextStage ran; it stays 0 until a cleared
    /// stage result is processed.
    /// </summary>
    private int prevStage_ = 0;

    /// <summary>
    /// Set by the first SendGameOver call so the game result is reported at most once.
    /// </summary>
    private bool isPacketSent_ = false;

	/// <summary>
	/// Hides the result screen and each sub-panel so that nothing shows until the routines below
	/// turn them on.
	/// </summary>
	void Awake()
	{
		gameObject.SetActive(false);
        stageClearPanel.gameObject.SetActive(false);
		panelObject.gameObject.SetActive(false);
		bestTexture.gameObject.SetActive(false);
		stageClearPanel.gameObject.SetActive(false);
        stageRewardPanel.gameObject.SetActive(false);
		bossResultPanel.gameObject.SetActive(false);
	}

	/// <summary>
	/// Runs once the object is activated: closes the battle log, stops score tracking, hides
	/// tutorial and chat UI, and turns off HUD camera collisions before the wait routine starts.
	/// </summary>
	void Start()
	{
		BattleLogManager.StageEnd();

        LevelScoreData.instance.enabled = false;
		TutorialUI.HideDesc();
        ChatUI.ShowList(false);
        ChatUI.ShowPreview(false);

		_HUDCamera.EnableCollision(false);
		            
        StartCoroutine("WaitRoutine");        
	}

    private System.Collections.IEnumerator WaitRoutine()
    {
        VibrationManager.Vibrate();
        AudioManager.StopBGM();
        // WaitForSeconds uses scaled time, so this pause runs at whatever speed the battle left;
        // timeScale is reset to 1 only afterwards, so the later 4.5 second waits run at normal
        // speed.
        yield return new WaitForSeconds(2f);
        Time.timeScale = 1.0f;

        // The stage tutorial sends no report: it shows the clear banner, waits for its 4.5 second
        // animation, then fills the reward panel with tutorial data.
        if (FriendManager.instance.IsTutorialPlaying(TUTORIAL_STEP.STAGE))
        {    		
            ShowClearPanel(stageClearPanel);
            yield return new WaitForSeconds(4.5f);

            AudioManager.PlaySFX("reward", 0f);
            stageRewardPanel.TutorialSetData();
        }
        else
        {
            SendGameOver();
        }
    }

    /// <summary>
    /// Builds a GET request path whose endpoint depends on mode and outcome and then appends query
    /// parameters; the reply comes back through the OnSuccess or OnFail message on this object.
    /// </summary>
    void SendGameOver()
    {
        if (isPacketSent_ == true)
        {
            return;
        }

        isPacketSent_ = true;

        // Example: a cleared normal stage with game key 7, 2 chests opened, 3 tags and no
        // auto-play builds gameover?gamekey=7&chestopencnt=2&tagcnt=3&autoplay=0, followed by &p=
        // and the battle log.
        StringBuilder jsonString = new StringBuilder(100);

        // Boss mode is tested first, so a boss game uses the boss endpoint whether or not it was
        // cleared.
        if (SharedData.GetGameMode() == GameMode.Boss)
        {
            jsonString.Append("bossend?");
        }
        else if (LevelScoreData.instance.isCleared)
        {
            jsonString.Append("gameover?");     
        }
        else
        {
            jsonString.Append("gameoverfailed?");
        }

        jsonString.Append("gamekey=").Append(SharedData.gameKey);
        jsonString.Append("&chestopencnt=").Append(LevelScoreData.instance.chestOpenCount);
        jsonString.Append("&tagcnt=").Append(LevelScoreData.instance.tagCount);

        // Only normal and hell modes report auto-play use and, when the lobby is in its Christmas
        // look, the two event kill counts; survivor mode adds round data and boss mode adds
        // nothing more.
        if (SharedData.GetGameMode() == GameMode.Normal || SharedData.GetGameMode() == GameMode.Hell)
        {
            Debug.Log("[EXP] " + SharedData.stageExp);
            jsonString.Append("&autoplay=").Append(((LevelScoreData.instance.autoPlayUsed) ? "1" : "0"));

            if (FriendManager.instance.lobbyBg == LobbyBg.Christmas)
            {
                jsonString.Append("&snowman=").Append(LevelScoreData.instance.eventMobKillCount);
                jsonString.Append("&mas=").Append(LevelScoreData.instance.eventMobKillCount2);
            }
        }
        else if (SharedData.GetGameMode() == GameMode.Survivor)
        {
            jsonString.Append("&round=").Append(LevelRoundData.instance.GetCurrentRound());         
            jsonString.Append("&firstboxround=").Append(LevelScoreData.instance.firstboxround);
            jsonString.Append("&firsttaground=").Append(LevelScoreData.instance.firsttaground);        
        }
		else if(SharedData.GetGameMode() == GameMode.Boss)
		{

		}

        BattleLogManager.Status();
        		
        jsonString.Append("&p=");
        jsonString.Append(BattleLogManager.LogString());

        WWWUtil.instance.Get(jsonString.ToString(), gameObject, "OnSuccess", "OnFail", true, false);
    }

	/// <summary>
	/// Leaves an analytics breadcrumb, then passes the raw reply to the result coroutine, which
	/// waits for the banner before it parses anything.
	/// </summary>
	void OnSuccess(string text)
	{
        PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb("Battles/Collect Rewards");

        StartCoroutine("Gameover_Routine", text);
    }

    System.Collections.IEnumerator Gameover_Routine(string text)
    {
        // The clear or fail banner plays for 4.5 seconds before any result data is applied or
        // shown.
        ShowClearPanel(stageClearPanel);
        yield return new WaitForSeconds(4.5f);

        // Only survivor and boss results play the reward sound here; every other mode goes to
        // SetStageResult.
        if (SharedData.GetGameMode() == GameMode.Survivor)        
		{
            AudioManager.PlaySFX("reward", 0f);
            SetSurvivorResult(text);
        }
		else if(SharedData.GetGameMode() == GameMode.Boss)
		{
			AudioManager.PlaySFX("reward", 0f);
			SetBossResult(text);
		}
		else
        { 			
            SetStageResult(text);
        }
	}

	/// <summary>
	/// A cheat-detected error leaves the battle with no message; any other error shows a localized
	/// popup with the mapped error code, and pressing OK sends the LoadTitle message to this
	/// object.
	/// </summary>
	void OnFail(string error)
	{
		if (error == "gameover-cheat-detected")
		{
			ExitGame();
		}
		else
		{
			PopupUI.instance.ShowOk(string.Format(Localization.Localize("ERROR4"), Error.StringToCode(error)),
				gameObject, "LoadTitle");
		}
	}

    /// <summary>
    /// Also called by name from the punishment alert, where the reward list is left null; a failed
    /// stage always shows the failed panel with no rewards.
    /// </summary>
    public void ShowStageResultPanel(List<StageResultRewardData> receiveList = null)
    {
        if (LevelScoreData.instance.isCleared)
        {
            clearedResult.Show(receiveList);
        }
        else
        {
            failedResult.Show(null);
        }
    }

	void SetStageResult(string text)
	{
        // Save Prev Exp before CharacterSN Update
        clearedResult.SavePrevExp();
        failedResult.SavePrevExp();

		// The reader walks every token, including those inside nested values, and acts whenever a
		// property name matches one of the names below; now and lifecharge stay 0 if the reply has
		// no such fields.
		long now = 0;
		long lifeCharge = 0;
        int coinModify = 0;

		MyData myData = FriendManager.instance.myData;

		JsonReader reader = new JsonReader(text);
		while (reader.Read())
		{
			if (JsonUtil.IsPropertyName(reader, "life"))
			{
				myData.life = JsonUtil.GetValueInt(reader);
			}
			else if (JsonUtil.IsPropertyName(reader, "coin"))
			{
				myData.coin = JsonUtil.GetValueInt(reader);
			}
			else if (JsonUtil.IsPropertyName(reader, "addcoin"))
			{
                // addcoin is the coin gained this game: it is stored for display, sent to Game
                // Center, and also passed to the end-of-game log below.
                coinModify = JsonUtil.GetValueInt(reader);
                LevelScoreData.instance.coin = coinModify;
                GameCenter.ReportEvent((int)PluginsGameCenter.eEventID.TotalNumberofAquired, coinModify);
			}
			else if (JsonUtil.IsPropertyName(reader, "now"))
			{
				now = JsonUtil.GetValueLong(reader);
			}
			else if (JsonUtil.IsPropertyName(reader, "lifecharge"))
			{
				lifeCharge = JsonUtil.GetValueLong(reader);
			}
            else if (JsonUtil.IsPropertyName(reader, "unread_msg_cnt"))
            {
                myData.unread_msg = JsonUtil.GetValueInt(reader);
            }
            else if (JsonUtil.IsPropertyName(reader, "updatecharacter"))
            {
                // Reads an array of objects holding csn and exp: each ObjectEnd writes the last
                // csn and exp read, and ArrayEnd stops the loop, so [{"csn":5,"exp":120}] sets
                // character 5's exp to 120.
                int csn = 0;
				int ch_exp = 0;

                while (reader.Read())
                {
                    if (reader.Token == JsonToken.ArrayEnd)
                    {
                        break;
                    }

                    if (reader.Token == JsonToken.ObjectEnd)
                    {
                        int prevCharacterExp = FriendManager.instance.GetCharacterExp(csn);
                        FriendManager.instance.SetCharacterExp(csn, ch_exp);
                    }
                    else if ( reader.Token == JsonToken.PropertyName)
                    {
        					if (JsonUtil.IsPropertyName(reader, "csn"))
        					{
                            csn = JsonUtil.GetValueInt(reader);
        					}
        					else if (JsonUtil.IsPropertyName(reader, "exp"))
        					{
                            ch_exp = JsonUtil.GetValueInt(reader);
        					}                        
                    }
                }
			}
			else if (JsonUtil.IsPropertyName(reader, "mission_list"))
			{                
                MissionManager.UpdateMissionList(reader, true, true, false);
			}
            else if (JsonUtil.IsPropertyName(reader, "mission_list2"))
            {
                MissionManager.UpdateMissionList(reader, true, false, true);
            }
			else if (JsonUtil.IsPropertyName(reader, "dropitemlist"))
			{
                // The drop item list is not used here; its tokens are read up to the array end so
                // that its inner fields are not matched as top-level properties.
                while (reader.Read())
                {
                    if (JsonUtil.IsArrayEndToken(reader))
                    {
                        break;
                    }
                }
			}
            else if (JsonUtil.IsPropertyName(reader, "maxlv_list"))
            {
                CharacterDataManager.UpdateMaxLvList(reader);
            }
            else if (JsonUtil.IsPropertyName(reader, "hunt_pnt"))
            {
                int updateScore = JsonUtil.GetValueInt(reader);                		
                myData.hunt_score = updateScore;
            }
			else if (JsonUtil.IsPropertyName(reader, "cleartime"))
			{
				LevelScoreData.instance.elapsedTime = JsonUtil.GetValueInt(reader);
			}
            else if (JsonUtil.IsPropertyName(reader, "vip_coin"))
            {
                LevelScoreData.instance.vipBonusCoin = JsonUtil.GetValueInt(reader);                                
            }  
            else if (JsonUtil.IsPropertyName(reader, "play_cn"))
            {                                
                GameCenter.ReportScore(PluginsGameCenter.eLeaderBoardID.TotalNumberofDungeonPlay, JsonUtil.GetValueInt(reader));                
            }    
		}


		// The life timer is set up only after the whole reply is read, because now and lifecharge
		// may come in any order.
		TimerManager.instance.SetupLifeChargeTimer(now, lifeCharge);

        // A cleared stage shows rewards parsed from the same reply, or the punishment alert, which
        // later calls ShowStageResultPanel with no rewards; in both cases the next stage is
        // unlocked.
        if (LevelScoreData.instance.isCleared)
        {
            if (FriendManager.instance.CheckPunished(Punish.ZeroProfit) == false)
            {
                stageRewardPanel.SetRewardData(text);
            }
            else
            {
                punishedAlaram.Show(this.gameObject, "ShowStageResultPanel");
            }

            UnlockNextStage();
		}
        else
        {
            if (FriendManager.instance.CheckPunished(Punish.ZeroProfit) == false)
            {
                ShowStageResultPanel();
            }
            else
            {
                punishedAlaram.Show(this.gameObject, "ShowStageResultPanel");
            }
		}

        // The lobby opens on the dungeon view unless a button handler changes this before
        // ExitGame.
        SharedData.lobbyEnterBehavior = LobbyEnterBehavior.Dungeon;
        NMLog.GameEnd(coinModify, 1, 0, 0);
    }

    /// <summary>
    /// Saves the old stage in prevStage_, then raises the saved stage to the one just played only
    /// if it is higher and not an event stage: with saved stage 5, playing 6 moves it to 6, while
    /// replaying 4 leaves it at 5.
    /// </summary>
    private void UnlockNextStage()
    {
        prevStage_ = FriendManager.instance.myData.stage;

        if (SharedData.stageIndex > FriendManager.instance.myData.stage
        && SharedData.IsEventStage() == false)
        {            
            if ( FriendManager.instance.myData.stage == 10104 )
            {
                PlayerPrefs.SetInt("Stage1_5_FirstClear", 1);                
            }

            FriendManager.instance.myData.stage = SharedData.stageIndex;

            // The theme checks read only the played stage index, so they give the same answer
            // before or after the saved stage changes.
            if (CheckOpenNewTheme())
            {
                SharedData.unlockedStageTheme = CommonUtil.GetNextStageTheme(SharedData.stageIndex);
            }
            if (CheckLastDungeion())
            {
                SharedData.clearRewardNoticeType = ClearRewardNoticeType.Reward;
            }

            if (FriendManager.instance.myData.stage == 10110)
            {
                FriendManager.instance.SetTutorialPlay(TUTORIAL_STEP.PVP_INFO);
            }
        }
        // Clear time is recorded for the played stage even when nothing was unlocked.
        LevelScoreData.instance.UpdateStageClearTime(SharedData.stageIndex);
    }

    /// <summary>
    /// True when the played stage is the last one in its theme, its theme is not the final theme,
    /// and the next theme is neither None nor Nature.
    /// </summary>
    private bool CheckOpenNewTheme()
    {
        if (SharedData.stageIndex > 10000 &&
            CommonUtil.IsFinalStageInTheme(SharedData.stageIndex, CommonUtil.GetStageTheme(SharedData.stageIndex)) &&
            CommonUtil.IsFinalTheme(SharedData.stageIndex) == false)
        {
            return CommonUtil.GetNextStageTheme(SharedData.stageIndex) != StageTheme.None && CommonUtil.GetNextStageTheme(SharedData.stageIndex) != StageTheme.Nature;
        }
        return false;
    }

    /// <summary>
    /// True only for the last stage of the final theme, which marks the clear-reward notice for the
    /// lobby.
    /// </summary>
    private bool CheckLastDungeion()
    {
        if (CommonUtil.IsFinalStageInTheme(SharedData.stageIndex, CommonUtil.GetStageTheme(SharedData.stageIndex)) &&
            CommonUtil.IsFinalTheme(SharedData.stageIndex))
        {
            return true;
        }
        return false;
    }

    private bool CheckClearReward()
    {
        return false;
    }

    void ShowSurvivalResultPanel()
    {
        panelObject.gameObject.SetActive(true);
    }

	/// <summary>
	/// Opens the survivor panel, or the alert that opens it later, before parsing; the labels are
	/// then filled in the same call.
	/// </summary>
	void SetSurvivorResult( string text )
	{		
        if (FriendManager.instance.CheckPunished(Punish.ZeroProfit) == false)
        {
            ShowSurvivalResultPanel();
        }
        else
        {
            punishedAlaram.Show(this.gameObject, "ShowSurvivalResultPanel");
        }
		
		JsonReader reader = new JsonReader(text);
        
        MyData myData = FriendManager.instance.myData;
        bool isNewRecord = false;	
        int score = 0;
        int coinModify = 0;
        int playCount = 0;
        while (reader.Read())
        {   
			if (JsonUtil.IsPropertyName(reader, "scoreboard"))
			{
				// Scoreboard tokens are skipped to the array end so that its entries, which could
				// hold fields such as points, are not read as top-level fields.
				while (reader.Read())
				{
					if (reader.Token == JsonToken.ArrayEnd)
					{
						break;
					}
				}
			}
			else if (JsonUtil.IsPropertyName(reader, "weekly-record-broken?"))
			{
				isNewRecord = JsonUtil.GetValueBoolean(reader);
			}
			else if (JsonUtil.IsPropertyName(reader, "points"))
			{
				score = JsonUtil.GetValueInt(reader);
			}
            else if (JsonUtil.IsPropertyName(reader, "coin"))
            {
                myData.coin = JsonUtil.GetValueInt(reader);
            }
            else if (JsonUtil.IsPropertyName(reader, "addcoin"))
            {
                coinModify = JsonUtil.GetValueInt(reader);   
                GameCenter.ReportEvent((int)PluginsGameCenter.eEventID.TotalNumberofAquired, coinModify);     
            }
			else if (JsonUtil.IsPropertyName(reader, "play_cnt"))
			{
                playCount = JsonUtil.GetValueInt(reader);
			}            
            else if (JsonUtil.IsPropertyName(reader, "unread_msg_cnt"))
            {
                myData.unread_msg = JsonUtil.GetValueInt(reader);
            }
			else if (JsonUtil.IsPropertyName(reader, "mission_list"))
			{
                MissionManager.UpdateMissionList(reader, true, true, false);
            }
            else if (JsonUtil.IsPropertyName(reader, "survival_score"))
            {
                myData.survival_score = JsonUtil.GetValueInt(reader);
            }
        }

        // A broken weekly record replaces the stored survivor best with this game's points,
        // overriding any survival_score read from the reply.
        if (isNewRecord)
        {
            AudioManager.PlaySFX( "record_best", 2.5f);
            bestTexture.gameObject.SetActive(true);
            myData.survival_score = score;
        }

        bestScoreLabel.text = CommonUtil.GetNumFromLanguage(myData.survival_score);
        roundLabel.text = LevelRoundData.instance.GetCurrentRound().ToString();
        scoreLabel.text = CommonUtil.GetNumFromLanguage(score);
        playCountLabel.text = playCount.ToString();
        coinLabel.text = CommonUtil.GetNumFromLanguage(coinModify);

        // Places the coin icon 40 units left of where the printed label text ends: a label at x
        // 300 whose text is 80 wide puts the icon at 180.
        Vector2 vecCoinLabel = CommonUtil.CalculatePrintedSize(coinLabel);
        Vector3 pos = coinSprite.transform.localPosition;
        pos.x = coinLabel.transform.localPosition.x - vecCoinLabel.x - 40;
        coinSprite.transform.localPosition = pos;

        SharedData.lobbyEnterBehavior = LobbyEnterBehavior.Survivor;        
        NMLog.GameEnd(coinModify, 1, 0, 0);
    }

    void ShowBossResultPanel()
    {
        bossResultPanel.gameObject.SetActive( true );
    }

	/// <summary>
	/// Opens the boss panel or the alert first, then fills in the labels from this game's points,
	/// total points and play count.
	/// </summary>
	void SetBossResult( string text )
	{
        if (FriendManager.instance.CheckPunished(Punish.ZeroProfit) == false)
        {
            ShowBossResultPanel();
        }
        else
        {
            punishedAlaram.Show(this.gameObject, "ShowBossResultPanel");
        }

		JsonReader reader = new JsonReader( text );

		int playCount = 0;
		int totalPoint = 0;
		int updateCount = 0;
		float playTime = 0;

		while (reader.Read())
		{
			// The value of now is not read here, so the next Read simply passes over it.
			if (JsonUtil.IsPropertyName(reader, "now"))
			{
			}
            else if (JsonUtil.IsPropertyName(reader, "unread_msg_cnt"))
            {
                FriendManager.instance.myData.unread_msg = JsonUtil.GetValueInt(reader);
            }
			else if (JsonUtil.IsPropertyName(reader, "play_cnt"))
			{
				playCount = JsonUtil.GetValueInt(reader);                
			}
			else if (JsonUtil.IsPropertyName(reader, "total_points"))
			{
				totalPoint = JsonUtil.GetValueInt(reader);
			}
			else if (JsonUtil.IsPropertyName(reader, "points"))
			{
				updateCount = JsonUtil.GetValueInt(reader);
			}
		}

		// The cast requires the current level manager to be the boss one; 125.7 seconds of play
		// shows as 02:05.
		playTime = ((LevelManager_Boss)LevelManager.instance).ElapsedPlayTime;
		int minute = (int)(playTime/60);
		int second = (int)(playTime%60);

		bossResultPanel._gamePoint.text = CommonUtil.GetNumFromLanguage( updateCount );
		bossResultPanel._playTime.text = string.Format("{0:00}:{1:00}", minute, second);
        bossResultPanel._totalPlayCount.text = CommonUtil.GetNumFromLanguage( playCount );
		bossResultPanel._totalPoint.text = CommonUtil.GetNumFromLanguage( totalPoint );

        FriendManager.instance.myData.boss_score = totalPoint;

        NMLog.GameEnd(0, 1, 0, 0);
	}

	/// <summary>
	/// If this game unlocked a new stage and opened a new theme, the lobby opens the dungeon view;
	/// otherwise it replays the stage.
	/// </summary>
	void ClickReplay()
	{
        if (prevStage_ != FriendManager.instance.myData.stage)
        {
            if (CheckClearReward() 
                || CheckOpenNewTheme()
                )
            {
                SharedData.lobbyEnterBehavior = LobbyEnterBehavior.Dungeon;
            }
            else
            {
                SharedData.lobbyEnterBehavior = LobbyEnterBehavior.Dungeon_Replay;
            }
        }
        else
        {
            SharedData.lobbyEnterBehavior = LobbyEnterBehavior.Dungeon_Replay;
        }

        ExitGame();
    }

    /// <summary>
    /// A cleared game goes to the next stage unless it just unlocked the last stage of a theme, in
    /// which case the dungeon view opens; a failed game goes to the previous stage.
    /// </summary>
    void ClickNext()
    {
        if (LevelScoreData.instance.isCleared)
        {
            int stage = SharedData.stageIndex;

            if (prevStage_ != FriendManager.instance.myData.stage 
                && CommonUtil.IsFinalStageInTheme(stage, CommonUtil.GetStageTheme(stage)))
            {
                SharedData.lobbyEnterBehavior = LobbyEnterBehavior.Dungeon;                
            }
            else if (prevStage_ != FriendManager.instance.myData.stage 
                && CheckClearReward())
            {
                SharedData.lobbyEnterBehavior = LobbyEnterBehavior.Dungeon;
            }
            else
            {
                SharedData.lobbyEnterBehavior = LobbyEnterBehavior.Dungeon_Next;
            }
        }
        else
        {
            SharedData.lobbyEnterBehavior = LobbyEnterBehavior.Dungeon_Prev;
        }

        ExitGame();
    }

	void ClickManage()
	{
		SharedData.lobbyEnterBehavior = LobbyEnterBehavior.Manage;

		ExitGame();
	}
    void ClickShop()
    {
        ExitGame();
    }

	void ExitGame()
	{
        // During these tutorials the behaviour is reset to None and the friend list is requested,
        // and the checks below are skipped.
        if (FriendManager.instance.IsTutorialPlaying(TUTORIAL_STEP.PVP_INFO)
            || FriendManager.instance.IsTutorialPlaying(TUTORIAL_STEP.STAGE_1_1))
        {
            MoveToLobby();
            return;
        }

		// The stage tutorial loads the title scene directly and skips the friend-list refresh.
		if (FriendManager.instance.IsTutorialPlaying(TUTORIAL_STEP.STAGE))
		{
            LevelLoaderUtil.LoadLevel("title");
		}
		else if( SharedData.GetGameMode() == GameMode.Boss )
		{
			MoveToBoss();
		}
		else
        {
            LocalUser();
        }
    }

    void MoveToSurvivor()
    {
        SharedData.lobbyEnterBehavior = LobbyEnterBehavior.Survivor;

        LocalUser();
    }
	void MoveToBoss()
	{
		SharedData.lobbyEnterBehavior = LobbyEnterBehavior.Boss;
		
		LocalUser();
	}
	
    void MoveToReview()
    {
        SharedData.lobbyEnterBehavior = LobbyEnterBehavior.Survivor;

        LocalUser();
    }

    void MoveToLobby()
    {
        SharedData.lobbyEnterBehavior = LobbyEnterBehavior.None;
        LocalUser();
    }

	/// <summary>
	/// Shows the progress UI, then requests the friend list unless SharedData says it is current;
	/// in that case onSuccessFriendList runs at once with empty text.
	/// </summary>
	void LocalUser()
	{
        ProgressUI.instance.Show();

        if (!SharedData.CheckFriendListUpdate ())
        {
            FriendManager.instance.SendUpdateFriendList(this.gameObject, "onSuccessFriendList", false);
        }
        else
        {
            onSuccessFriendList(string.Empty);
        }
    }

    void onLocalUserComplete(string result)
    {
    }

    void onLocalUserError(string result)
    {
        FriendManager.instance.SendUpdateFriendList(this.gameObject, "onSuccessFriendList", true);
    }

    void onFriendsComplete(string result)
    {
        FriendManager.instance.SendUpdateFriendList(this.gameObject, "onSuccessFriendList", true);
    }

    void onFriendsError(string result)
    {
        FriendManager.instance.SendUpdateFriendList(this.gameObject, "onSuccessFriendList", true);
    }

    /// <summary>
    /// Survivor mode also fetches event rewards before fading out, and a failed fetch sends
    /// LoadTitle; other modes hide this panel and fade out right away.
    /// </summary>
    void onSuccessFriendList(string text)
    {
        FriendManager.instance.FriendList(text);

        if (SharedData.GetGameMode() == GameMode.Survivor)
        {
            string url = "geteventreward";
            WWWUtil.instance.Get(url, gameObject, "onSuccessEventReward", "LoadTitle", true, true);
        }
        else
        {
            this.gameObject.SetActive(false);
            LevelUIManager.instance.FadeOut();        
        }
    }

    void onSuccessEventReward(string text)
    {
        FriendManager.instance.UpdateEventRewardList(text);
        this.gameObject.SetActive(false);
        LevelUIManager.instance.FadeOut();
    }

    /// <summary>
    /// Activates stageClearPanel, picks the banner sprite for the mode and outcome, then flies in
    /// the tweens found under panel; both callers pass stageClearPanel.
    /// </summary>
    void ShowClearPanel(UIPanel panel)
    {        
        stageClearPanel.gameObject.SetActive(true);

        if (LevelScoreData.instance.isCleared)
        {
            AudioManager.PlaySFX("stage clear", 0f);
        }
        else
        {
            // On failure the custom effect found among the children has auto-play turned off, and
            // the failure sound plays instead of the clear sound.
            CustomEffectComponent effect = GetComponentInChildren<CustomEffectComponent>();
            effect.autoPlay = false;
            AudioManager.PlaySFX("Stage_BGM_Failed", 0f);
        }

        // Inactive sprites are included; only the first sprite whose name contains game_clear is
        // changed and resized to its pixel size.
        UISprite[] panelLabelUISprite = stageClearPanel.GetComponentsInChildren<UISprite>(true);
        foreach (UISprite item in panelLabelUISprite)
        {            
            if ( item.name.Contains( "game_clear" ) )
            {
                if (SharedData.GetGameMode() == GameMode.Normal || SharedData.GetGameMode() == GameMode.Hell)
                {
                    if (LevelScoreData.instance.isCleared)
                    {                        
                        item.spriteName = "tit_end_1";
                    }
                    else
                    {                        
                        item.spriteName = "tit_end_3";
                    }
                }
                else if (SharedData.GetGameMode() == GameMode.PvP)
                {   
                    // In PvP a win shows one banner, a non-negative level result or a draw shows a
                    // second, and any other result shows a third.
                    if (LevelScoreData.instance.isCleared)
                    {
                        item.spriteName = "tit_end_4";
                    }
                    else if (LevelManager.instance.GetResult() >=0 || LevelScoreData.instance.isDrawed)
                    {
                        item.spriteName = "tit_end_6";
                    }
                    else
                    {
                        item.spriteName = "tit_end_5";
                    }
                }
                else if (SharedData.GetGameMode() == GameMode.Boss)
                {
                    item.spriteName = "tit_end_9";
                }
                else
                {                    
                    item.spriteName = "tit_end_2";
                }

                item.MakePixelPerfect();
                break;
            }
        }

		// Unlike the other panels, the endpoints here go two screen widths out (a width of 1280
		// gives -2560 or 2560), and tweens on inactive children are included.
		TweenPosition[] tweenPositions = panel.GetComponentsInChildren<TweenPosition>(true);

		foreach (TweenPosition pos in tweenPositions)
		{
			if (pos.from.x < 0f)
			{
				pos.from.x = -ConfigUI.GetScreenWidth()*2;
			}
			else
			{
				pos.from.x = ConfigUI.GetScreenWidth()*2;
			}
			if (pos.to.x < 0f)
			{
				pos.to.x = -ConfigUI.GetScreenWidth()*2;
			}
			else
			{
				pos.to.x = ConfigUI.GetScreenWidth()*2;
			}
			pos.Reset();
			pos.Play(true);
		}
	}
}
