/*
 * Runs the lobby start button: a click checks the current game mode's lives and crystals, sends a
 * start request to the server, and loads the play scene when the reply arrives. OnClick does the
 * per-mode life checks and may open a confirm popup whose OK button calls StartGame by name.
 * StartGame charges the crystal check when no life is left, and SendStartGame shows the progress
 * overlay and schedules StartGameRoutine one second later. StartGameRoutine builds the query and
 * picks success and fail handlers by mode, and those handlers copy the JSON reply into
 * FriendManager and SharedData. isPacketSent_ blocks further requests until a fail path clears it.
 */
using System.Text;
using UnityEngine;
using LitJson;

public class ClickStartGame : MonoBehaviour
{
    public UILabel label;
    public UISprite keySprite;

    /// <summary>
    /// Set when a request is built and cleared only by the fail handlers or the newbie-deck check,
    /// so clicks during the one-second delay or after a successful start send no second request.
    /// </summary>
    private bool isPacketSent_;
    private int eventStageRequireCash_;
    /// <summary>
    /// Cash captured just before the request. The success handlers log this value with
    /// NMLog.GameStart, although the reply has already replaced myData.cash.
    /// </summary>
    private int prevCash_;

    private void Start()
    {
        // Resets the stored PvP retry item to -1 each time this button starts. StartGameRoutine
        // sets it again from SharedData.itemInfo only when PvP is started from inside a game.
        SharedData.pvpRetryItemInfo = -1;
    }

    private void OnEnable()
    {
        // Both references must be assigned, or the label setup is skipped entirely.
        if (null == label || null == keySprite)
            return;

        // Main and Hell show the key sprite with the label shifted to -65.5 so both fit. Every
        // other mode centres the label and hides the sprite.
        if( SharedData.GetGameMode() == GameMode.Main || SharedData.GetGameMode() == GameMode.Hell )
        {
            label.text = Localization.Localize("READY1");
            CommonUtil.SetLocalPositionX(label.gameObject, -65.5f);
            keySprite.gameObject.SetActive(true);
        }
        else
        {
            label.text = Localization.Localize("READY2");
            CommonUtil.SetLocalPositionX(label.gameObject, 0);
            keySprite.gameObject.SetActive(false);
        }
    }

    private void OnClick()
    {
        // Event stages skip every life check here and go straight to StartGame, which still
        // applies that mode's crystal check.
        if( SharedData.IsEventStage() )
        {
            StartGame();
        }
        else if( SharedData.GetGameMode() == GameMode.Main || SharedData.GetGameMode() == GameMode.Hell )
        {
            // With zero life the OK/Cancel popup calls MoveToKeyShop on this object by name
            // instead of starting.
            if (0 == FriendManager.instance.myData.life)
                PopupUI.instance.ShowOkCancel(Localization.Localize("ERROR3"), gameObject, "MoveToKeyShop");
            else
                StartGame();
        }
        else if( SharedData.GetGameMode() == GameMode.Survivor )
        {
            // With no survivor life, OK in the popup still calls StartGame, which then requires
            // cash of at least survivorStartCrystal.
            if( 0 < FriendManager.instance.myData.survivor_life )
            {
                StartGame();
            }
            else
            {
                PopupUI.instance.ShowOkCancel(Localization.Localize("LOBBY4"), gameObject, "StartGame");
            }
        }
        else if( SharedData.GetGameMode() == GameMode.PvP )
        {
            // The normal and newbie PvP queues follow the same rules but read separate life
            // counters.
            if (FriendManager.instance.b_newbiePvp == false)
            {
                // Slots 2 and 3 must both hold a character (csn above zero) before either queue
                // can start. Slot 1 is not checked here.
                if (FriendManager.instance.myData.slot2csn <= 0 || FriendManager.instance.myData.slot3csn <= 0)
                {
                    PopupUI.instance.ShowOk(Localization.Localize("LOBBY20"));
                }
                else if (0 < FriendManager.instance.myData.pvp_life)
                {
                    StartGame();
                }
                else
                {
                    // Out of PvP life, confirming leads to StartGame, which compares cash against
                    // pvpStartCrystal.
                    PopupUI.instance.ShowOkCancel(Localization.Localize("LOBBY19"), gameObject, "StartGame");
                }
            }
            else
            {
                if (FriendManager.instance.myData.slot2csn <= 0 || FriendManager.instance.myData.slot3csn <= 0)
                {
                    PopupUI.instance.ShowOk(Localization.Localize("LOBBY20"));
                }
                else if (0 < FriendManager.instance.myData.newbiepvp_life)
                {
                    StartGame();
                }
                else
                {
                    PopupUI.instance.ShowOkCancel(Localization.Localize("LOBBY19"), gameObject, "StartGame");
                }
            }
        }            
        else if (SharedData.GetGameMode() == GameMode.Boss)
        {
			// Boss mode offers no paid start from this click: without boss life it only shows
			// ERROR33.
			if( 0 < FriendManager.instance.myData.boss_life )
			{
				StartGame();
			}
			else
			{
				PopupUI.instance.ShowOk(Localization.Localize("ERROR33"));
			}
        }
    }

    /// <summary>
    /// Event-stage cash gate. Cash below eventStageRequireCash_ opens a popup whose OK calls
    /// MoveToCashShop; otherwise the normal start path runs.
    /// </summary>
    private void CheckEventStageRequireCash()
    {
        if (FriendManager.instance.myData.cash < eventStageRequireCash_)
            PopupUI.instance.ShowOkCancel(Localization.Localize("SHOP3"), gameObject, "MoveToCashShop");
        else
            StartGame();
    }

    private void CheckInventoryCount()
    {
        StartGame();
    }

    /// <summary>
    /// Second gate after OnClick. In a mode with its own life counter, a start at zero life must be
    /// paid in crystals, so cash below that mode's start cost leads to the cash shop. For example,
    /// with survivor_life 0 and a cost of 10, cash 7 opens the shop while cash 10 sends the
    /// request. Main and Hell send the request without a cash check.
    /// </summary>
    private void StartGame()
    {
        if( SharedData.GetGameMode() == GameMode.Survivor )
        {
            if (FriendManager.instance.myData.survivor_life == 0 && FriendManager.instance.myData.cash < CommonData.survivorStartCrystal)
                PopupUI.instance.ShowOkCancel(Localization.Localize("SHOP3"), gameObject, "MoveToCashShop");
            else
                SendStartGame();
        }
        else if( SharedData.GetGameMode() == GameMode.Main )
        {
            SendStartGame();
        }
        else if (SharedData.GetGameMode() == GameMode.Hell)
        {
            SendStartGame();
        }
        else if ( SharedData.GetGameMode() == GameMode.PvP )
        {
            if (FriendManager.instance.b_newbiePvp == false)
            {
                // Normal PvP is checked against pvpStartCrystal and newbie PvP against
                // newbiepvpStartCrystal. Swapping either constant changes which cost gates which queue.
                if (FriendManager.instance.myData.pvp_life == 0 && FriendManager.instance.myData.cash < CommonData.pvpStartCrystal)
                    PopupUI.instance.ShowOkCancel(Localization.Localize("SHOP3"), gameObject, "MoveToCashShop");
                else
                    SendStartGame();
            }
            else
            {
                // Newbie PvP also needs ScanNewbieDeck to pass. On failure the PvP error popup
                // calls MoveToPvp.
                if (false == FriendManager.instance.ScanNewbieDeck())
                {
                    PopupUI.instance.ShowPvpError(null, "MoveToPvp");
                }
                else
                {
                    if (FriendManager.instance.myData.newbiepvp_life == 0 && FriendManager.instance.myData.cash < CommonData.newbiepvpStartCrystal)
                        PopupUI.instance.ShowOkCancel(Localization.Localize("SHOP3"), gameObject, "MoveToCashShop");
                    else
                        SendStartGame();
                }
            }
        }
        else if( SharedData.GetGameMode() == GameMode.Boss )
		{
			// Same zero-life crystal gate as the other modes, using bossStartCrystal.
			if( FriendManager.instance.myData.boss_life == 0 && FriendManager.instance.myData.cash < CommonData.bossStartCrystal )
				PopupUI.instance.ShowOkCancel(Localization.Localize("SHOP3"), gameObject, "MoveToCashShop");
			else
				SendStartGame();
		}
    }

    /// <summary>
    /// Does not send anything directly. It plays the start sound, shows the progress overlay and
    /// schedules StartGameRoutine by name one second later. Repeated calls each schedule a routine,
    /// and isPacketSent_ stops all but the first.
    /// </summary>
    private void SendStartGame()
    {
        prevCash_ = FriendManager.instance.myData.cash;

        AudioManager.PlaySFX("start");

        ProgressUI.instance.Show();

        Invoke("StartGameRoutine", 1f);
    }

    private void StartGameRoutine()
    {
        // A routine already sent or in flight makes later scheduled runs do nothing.
        if( isPacketSent_ )
            return;
    
        isPacketSent_ = true;

        StringBuilder builder = new StringBuilder(100);

        MyData myData = FriendManager.instance.myData;

        if( SharedData.GetGameMode() == GameMode.PvP )
        {
            if (FriendManager.instance.b_newbiePvp == false)
            {
                // Normal PvP sends the player's rating, for example "pvpstart?mypvpscore=1200".
                // Newbie PvP sends newbie_rating to pvpnewbiestart.
                builder.Append("pvpstart?").Append("mypvpscore=").Append(FriendManager.instance.myData.rating);
            }
            else
            {
                // The newbie deck is checked again at send time. On failure the flag is cleared
                // and the overlay hidden, so the button works again.
                if (FriendManager.instance.ScanNewbieDeck() == false)
                {
                    isPacketSent_ = false;
                    ProgressUI.instance.Hide();
                    PopupUI.instance.ShowPvpError(null, "MoveToPvp");
                    return;
                }

                builder.Append("pvpnewbiestart?").Append("mypvpscore=").Append(FriendManager.instance.myData.newbie_rating);
            }

            // Adds the strategy of each filled slot from 1 to 3 as its integer enum value, for
            // example "&strategy1=2&strategy3=0" when slot 2 is empty. Empty slots are left out.
            for( int j = 1; j <= 3; ++j )
            {
                CharacterData characterData =  FriendManager.instance.GetMyCharacterDataBySlotIndex(j);
                if( characterData != null )
                    builder.Append("&strategy").Append(j).Append("=").Append((int)characterData.strategyType);
            }

            // For a PvP start from inside a game, the PvP random item is cleared, a negative coin
            // value zeroes itemInfo, and the resulting item selection is kept in pvpRetryItemInfo.
            if (CommonUtil.IsInGame())
            {
                FriendManager.instance.myData.pvprandomitemid = 0;
                if (FriendManager.instance.myData.coin < 0) // retry to battle
                    SharedData.itemInfo = 0;
                
                SharedData.pvpRetryItemInfo = SharedData.itemInfo;
            }
        }
        else if (SharedData.GetGameMode() == GameMode.Boss)
        {
            // The boss request carries only the fixed parameter t=1 and no stage index.
            builder.Append("bossstart?t=1");
        }
        else
        {
            // All other modes send the stage index. Main and Hell also send a selected friend's
            // id, as in "startgame?stage=10203&fopenid=abc".
            builder.Append("startgame?stage=").Append(SharedData.stageIndex);
            if( SharedData.GetGameMode() == GameMode.Main || SharedData.GetGameMode() == GameMode.Hell )
            {
                if( false == string.IsNullOrEmpty(SharedData.friendUserId))
                    builder.Append("&fopenid=").Append(SharedData.friendUserId);
            }
        }


        // Item types 1 through 7 are checked in turn, and each selected one adds its own
        // parameter. Three selected items therefore give three repeated "&itemid=" pairs. Type 0
        // is never checked.
        for (int i =1;  i < 8;i ++)
        {
            if (SharedData.CheckItemInfo((ONESHOT_ITEM_TYPE)i))
            {
                builder.Append("&itemid=").Append(i);
            }
        }

		// Each mode keeps its own random item id. A value of 0 adds no parameter.
		int randomItemID = 0;
		if (SharedData.GetGameMode() == GameMode.PvP)
			randomItemID = myData.pvprandomitemid;
		else if (SharedData.GetGameMode() == GameMode.Boss)
			randomItemID = myData.bossrandomitemid;
		else
			randomItemID = myData.randomitemid;

        if( randomItemID != 0 )
        {
            builder.Append("&randomitemid=").Append(randomItemID);
        }
        // The handler names are looked up on this GameObject by string. Renaming onPVPSuccess,
        // onBossStartSuccess, onSuccess or the fail methods breaks the callbacks without a compile
        // error.
        if( SharedData.GetGameMode() == GameMode.PvP )
        {
            WWWUtil.instance.Get(builder.ToString(), gameObject, "onPVPSuccess", "onFail", true, false);
        }
        else if (SharedData.GetGameMode() == GameMode.Boss)
        {
			WWWUtil.instance.Get(builder.ToString(), gameObject, "onBossStartSuccess", "onBossStartFail", true, false);
        }
        else
        {
            WWWUtil.instance.Get(builder.ToString(), gameObject, "onSuccess", "onFail", true, false);
        }
    }

    /// <summary>
    /// Parses the stage and survivor start reply token by token and writes values straight into
    /// myData and SharedData. Time values are kept in locals and used after the loop, once all of
    /// them have been read.
    /// </summary>
    private void onSuccess(string result)
    {
        long life_charge_dt = 0;
        long pickup_reset_dt = 0;
        long survival_charge_dt = 0;
        long gachaRemainTime = 0;

        // Zeroed first, so a reply without initial_score or initial_coin does not carry over
        // values from an earlier game.
        SharedData.initial_score = 0;
        SharedData.initial_coin = 0;

        JsonReader reader = new JsonReader(result);
        while (reader.Read())
        {
            if (JsonUtil.IsPropertyName(reader, "gamekey"))
            {
                SharedData.gameKey = JsonUtil.GetValue(reader);
            }
            else if (JsonUtil.IsPropertyName(reader, "life"))
            {
                FriendManager.instance.myData.life = JsonUtil.GetValueInt(reader);
            }
            else if( JsonUtil.IsPropertyName(reader, "cash") )
            {
                FriendManager.instance.myData.cash = JsonUtil.GetValueInt(reader);
            }
            else if( JsonUtil.IsPropertyName(reader, "coin") )
            {
                FriendManager.instance.myData.coin = JsonUtil.GetValueInt(reader);
            }
            else if (JsonUtil.IsPropertyName(reader, "friendship_pnt"))
            {
                FriendManager.instance.myData.friendship = JsonUtil.GetValueInt(reader);
            }
            else if( JsonUtil.IsPropertyName(reader, "now") )
            {
                // "now" is the server time. It is the base for every timer set after the loop.
                gachaRemainTime = JsonUtil.GetValueLong(reader);
            }
            else if( JsonUtil.IsPropertyName(reader, "lifecharge") )
            {
                life_charge_dt = JsonUtil.GetValueLong(reader);
            }
            else if( JsonUtil.IsPropertyName(reader, "pickup_reset_dt") )
            {
                pickup_reset_dt = JsonUtil.GetValueLong(reader);
            }
            else if (JsonUtil.IsPropertyName(reader, "survival_life"))
            {
                FriendManager.instance.myData.survivor_life = JsonUtil.GetValueInt(reader);
            }
            else if (JsonUtil.IsPropertyName(reader, "survival_charge_dt"))
            {
                survival_charge_dt = JsonUtil.GetValueLong(reader);
            }
            else if (JsonUtil.IsPropertyName(reader, "event_coin"))
            {
                SharedData.event_coin = JsonUtil.GetValueInt(reader);
            }
            else if (JsonUtil.IsPropertyName(reader, "event_exp"))
            {
                SharedData.event_exp = JsonUtil.GetValueInt(reader);
            }
            else if (JsonUtil.IsPropertyName(reader, "mission_list"))
            {
                // The reader is passed on so the mission and stage parsers read the nested data
                // themselves. stage_data also receives the full reply text and the current stage
                // index.
                MissionManager.UpdateMissionList(reader, true);
            }
            else if (JsonUtil.IsPropertyName(reader, "stage_data"))
            {
                StageDataManager.UpdateStageData(SharedData.stageIndex.ToString(), reader, result);
            }
            else if (JsonUtil.IsPropertyName(reader, "initial_score"))
            {
                SharedData.initial_score = JsonUtil.GetValueInt(reader);
            }
            else if (JsonUtil.IsPropertyName(reader, "initial_coin"))
            {
                SharedData.initial_coin = JsonUtil.GetValueInt(reader);
            }
        }
        // Set after the loop because "now" may arrive after the charge times in the reply.
        TimerManager.instance.SetupLifeChargeTimer(gachaRemainTime,life_charge_dt); // life charge timer
        TimerManager.instance.SetupSurvivorChargeTimer(gachaRemainTime, survival_charge_dt); // survival charge timer

        if (!string.IsNullOrEmpty(SharedData.friendUserId))
        {
            // A friend id missing from the friend list falls back to RandomFriendData, so the
            // pickup timer is set on that object instead.
            UserData friendData = FriendManager.instance.FindUserData(SharedData.friendUserId);
            if (friendData == null)
                friendData = FriendManager.instance.RandomFriendData;
            friendData.pickup_timer.Setup(gachaRemainTime, pickup_reset_dt); // friend pickup timer.
        }
        // exp_boosted is the negation of CheckRemainTime on the booster data.
        SharedData.exp_boosted = !TimerManager.instance.expBoosterData.CheckRemainTime();
        // Only Main, Hell and Survivor are counted here. PvP is counted in onPVPSuccess, and Boss
        // starts are not counted.
        if( SharedData.GetGameMode() == GameMode.Main || SharedData.GetGameMode() == GameMode.Hell )
            FriendManager.instance.stagePlayCount++;
        else if( SharedData.GetGameMode() == GameMode.Survivor)
            FriendManager.instance.survivorPlayCount++;

        // The scene load is requested first. The bookkeeping below still runs in this same call.
        LoadingMain.LoadLevel("sceneBase");

        // Play event key count 감소.
        --FriendManager.instance.myData.event_play_cnt;

        // The first-stage tutorial is ended, marked as played and tracked, and tutorial step 14 is
        // logged.
        if( FriendManager.instance.IsTutorialPlaying(TUTORIAL_STEP.STAGE_1_1) )
        {
            FriendManager.instance.SendTutorialEnd(TUTORIAL_STEP.STAGE_1_1);
            FriendManager.instance.SetTutorialPlay(TUTORIAL_STEP.STAGE_1_1);
            Plugins.thirdparty.TrackNanigansEvent("user", "tutorial");
            NMLog.TutorialFlow(14);
		}

        NMLog.GameStart(prevCash_);
    }

    /// <summary>
    /// Parses the PvP start reply. The enemy character list is cleared first so match_data fills a
    /// fresh list. pvp_charge_dt and pvp_newbie_charge_dt write the same local, so the later key in
    /// the reply wins. That value then feeds the timer of whichever queue is active.
    /// </summary>
    private void onPVPSuccess(string result)
    {
        long gachaRemainTime = 0;
        long pvp_charge_dt = 0;

        FriendManager.instance.enemyData.character_list.Clear();

        JsonReader reader = new JsonReader(result);
        while (reader.Read())
        {
            if (JsonUtil.IsPropertyName(reader, "gamekey"))
            {
                SharedData.gameKey = JsonUtil.GetValue(reader);
            }
            else if (JsonUtil.IsPropertyName(reader, "cash"))
            {
                FriendManager.instance.myData.cash = JsonUtil.GetValueInt(reader);
            }
            else if (JsonUtil.IsPropertyName(reader, "coin"))
            {
                FriendManager.instance.myData.coin = JsonUtil.GetValueInt(reader);
            }
            else if (JsonUtil.IsPropertyName(reader, "pvp_life"))
            {
                FriendManager.instance.myData.pvp_life = JsonUtil.GetValueInt(reader);
            }
            else if (JsonUtil.IsPropertyName(reader, "pvp_newbie_life"))
            {
                FriendManager.instance.myData.newbiepvp_life = JsonUtil.GetValueInt(reader);
            }
            else if (JsonUtil.IsPropertyName(reader, "now"))
            {
                gachaRemainTime = JsonUtil.GetValueLong(reader);
            }
            else if (JsonUtil.IsPropertyName(reader, "pvp_charge_dt"))
            {
                pvp_charge_dt = JsonUtil.GetValueLong(reader);
            }
            else if (JsonUtil.IsPropertyName(reader, "pvp_newbie_charge_dt"))
            {
                pvp_charge_dt = JsonUtil.GetValueLong(reader);
            }
            else if (JsonUtil.IsPropertyName(reader, "mission_list"))
            {
                MissionManager.UpdateMissionList(reader, true);
            }
            else if (JsonUtil.IsPropertyName(reader, "match_data"))
            {
                FriendManager.instance.ParseEnemyData(reader);
            }
        }
        // b_newbiePvp selects both the timer and the play counter, so it must not change between
        // the request and the reply.
        if (FriendManager.instance.b_newbiePvp == false)
            TimerManager.instance.SetupPVPChargeTimer(gachaRemainTime, pvp_charge_dt);
        else
            TimerManager.instance.SetupNewbiePVPChargeTimer(gachaRemainTime, pvp_charge_dt);
        LoadingMain.LoadLevel("sceneBase_pvp");

        if (FriendManager.instance.b_newbiePvp == false)
            FriendManager.instance.pvpPlayCount++;
        else
            FriendManager.instance.newbiePvpPlayCount++;

        NMLog.GameStart(prevCash_);
    }

    /// <summary>
    /// Clears the send flag so the button can be used again, then maps each known error code to its
    /// popup. An unknown code shows ERROR4 with its numeric code, and OK then calls LoadTitle.
    /// </summary>
    private void onFail(string error)
    {
        isPacketSent_ = false;
        // A start refused for lack of life offers the key shop, the same as a zero-life click.
        if ("startgame-no-life" == error)
        {
            PopupUI.instance.ShowOkCancel(Localization.Localize("ERROR3"), gameObject, "MoveToKeyShop");
        }
        else if ("startgame-pickup-cooltime" == error)
        {
            PopupUI.instance.ShowOk(Localization.Localize("ERROR7"));
        }
        else if ("no-match-data" == error)
        {
            PopupUI.instance.ShowOk(Localization.Localize("ERROR21"));
        }
        else if ("too-many-game-start-request" == error)
        {
            PopupUI.instance.ShowOk(Localization.Localize("ERROR21"));
        }
        else if( "startgame-play-limit" == error )
        {
            PopupUI.instance.ShowOk(Localization.Localize("ERROR33"));
        }
        else if( "startgame-no-life" == error )
        {
            PopupUI.instance.ShowOkCancel(Localization.Localize("SHOP3"), gameObject, "MoveToCashShop");
        }
        else if (error == "punished-play")
        {
            ShowPunishedPlayPopup();
        }
        else 
        {
            PopupUI.instance.ShowOk(string.Format(Localization.Localize("ERROR4"), Error.StringToCode(error)), gameObject, "LoadTitle");
        }
    }

    /// <summary>
    /// Maps the current mode to a Punish kind and shows its text. Modes without a kind, Main and
    /// Hell among them, fall back to the generic ERROR4 popup that returns to the title.
    /// </summary>
    private void ShowPunishedPlayPopup()
    {
        Punish punish = Punish.None;

        GameMode gameMode = SharedData.GetGameMode();
        switch (gameMode)
        {
            case GameMode.Survivor:
                punish = Punish.SurvivalPlay;
                break;

            case GameMode.PvP:
                // The punishment kind depends on the active PvP queue.
                if (FriendManager.instance.b_newbiePvp)
                    punish = Punish.PVPNewbiePlay;
                else
                    punish = Punish.PVPPlay;
                break;

            case GameMode.Boss:
                punish = Punish.BossPlay;
                break;

            default:
                PopupUI.instance.ShowOk(string.Format(Localization.Localize("ERROR4"), Error.StringToCode("punished-play")), gameObject, "LoadTitle");
                return;
        }


        PopupUI.instance.ShowOk(FriendManager.instance.GetPunishText(punish));
    }

    /// <summary>
    /// Boss start reply. It stores the game key, coin, missions, boss life and boss id. The server
    /// time is skipped, and no charge timer is set.
    /// </summary>
    private void onBossStartSuccess(string result)
    {
        JsonReader reader = new JsonReader(result);
        while (reader.Read())
        {
            if (JsonUtil.IsPropertyName(reader, "gamekey"))
            {
                SharedData.gameKey = JsonUtil.GetValue(reader);
            }
            else if (JsonUtil.IsPropertyName(reader, "now"))
            {
                continue; // server time
            }
            else if (JsonUtil.IsPropertyName(reader, "coin"))
            {
                FriendManager.instance.myData.coin = JsonUtil.GetValueInt(reader);
            }
            else if (JsonUtil.IsPropertyName(reader, "mission_list"))
            {
                MissionManager.UpdateMissionList(reader, true);
            }
            else if (JsonUtil.IsPropertyName(reader, "boss_life"))
            {
				FriendManager.instance.myData.boss_life = JsonUtil.GetValueInt(reader);
            }
            else if (JsonUtil.IsPropertyName(reader, "boss_id"))
            {
                FriendManager.instance.myData.boss_id = JsonUtil.GetValueInt(reader);
            }
        }

		LoadingMain.LoadLevel("sceneBase");

		NMLog.GameStart(prevCash_);
    }

    /// <summary>
    /// Clears the send flag. The play-limit, missing-item and not-enough-money codes all show
    /// ERROR33, and an unfound match shows ERROR21. Any other code goes to ERROR4 and then
    /// LoadTitle.
    /// </summary>
    private void onBossStartFail(string error)
    {
        isPacketSent_ = false;
        if (error == "startgame-play-limit")
        {
            PopupUI.instance.ShowOk(Localization.Localize("ERROR33"));
        }
        else if (error == "startgame-no-exist-item")
        {
            PopupUI.instance.ShowOk(Localization.Localize("ERROR33"));
        }
        else if (error == "startgame-not-enough-money")
        {
            PopupUI.instance.ShowOk(Localization.Localize("ERROR33"));
        }
        else if (error == "no-match-data")
        {
            PopupUI.instance.ShowOk(Localization.Localize("ERROR21"));
        }
        else if (error == "punished-play")
        {
            ShowPunishedPlayPopup();
        }
        else
        {
            PopupUI.instance.ShowOk(string.Format(Localization.Localize("ERROR4"), Error.StringToCode(error)), gameObject, "LoadTitle");
        }
    }

    /// <summary>
    /// Applies the coin value from a one-shot tutorial reply and raises UI_UPDATE for each coin
    /// property. It then starts through SendStartGame, so the one-second delay and the duplicate
    /// guard still apply.
    /// </summary>
    private void onSuccessOneShotTutorial(string text)
    {
        
        JsonReader reader = new JsonReader(text);
        while (reader.Read())
        {
            if (JsonUtil.IsPropertyName(reader, "coin"))
            {
              FriendManager.instance.myData.coin = JsonUtil.GetValueInt(reader);
                SingletonMono<EventManager>.Instance.dispatchEvent(new CustomEventObj(CustomEventObj.UI_UPDATE));
            }
        }
        SendStartGame();
    }
}
