/*
 * Drives the main lobby screen: it shows the player's currency, friendship points, three slotted
 * characters and profile image, and unlocks or locks lobby buttons based on tutorial progress and
 * stage. On the first Update after load it reads SharedData.lobbyEnterBehavior once to jump
 * straight into a dungeon, game-mode, shop or user-info flow by pushing scenes onto
 * LobbySceneBase's stack, then resets the behavior to None. Coming from the title screen it runs a
 * chain of server requests (punish notice, mission list, event reward, character history) where
 * each success callback starts the next and the last one shows the attendance popup. It also
 * receives tutorial step start and end messages to place highlight bubbles, cutouts and arrows
 * over its buttons, and handles friendship reward pickup, shop event and PvP opponent lookup
 * callbacks passed to WWWUtil by method name.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Success and failure handlers are passed to WWWUtil, SendMessage and TutorialUI as method-name
/// strings, so renaming any private handler here silently breaks those callbacks.
/// </summary>
public class LobbyMain : MonoBehaviour
{
    /// <summary>
    /// Static handle for other lobby code; set in Awake and cleared in OnDestroy, so it is null
    /// whenever no lobby object exists.
    /// </summary>
    public static LobbyMain instance;

    public UILabel cashLabel;
    public UILabel coinLabel;
    public UILabel friendPointLabel;

    public GameObject friendShipRewardPanel;
    public UILabel friendShipRewardLabel;

    public LobbyCharacterView characterView;
    public UILabel[] nameLabel;
    public UIImageGauge[] gradeGauges;
    public GameObject expBoost;

    public UITexture profileTexture;
    public UILabel nickLabel;
    public UISlideMenu slideMenu;

    public GameObject friendButton;
    public GameObject historyButton;
    public GameObject manageButton;
    public GameObject missionButton;
    public GameObject shopButton;
    public GameObject stageButton;
    public GameObject gameModeButton;
    public GameObject slideMenuButton;

    public ShopBuyEvent shopBuyEvent;

    public GameObject eventButton;

    public GameObject bgEffect;

    public EventPopupButton _eventPopupButton;

    public GameObject punishAlarmButton;

    /// <summary>
    /// Once true, Update skips the one-time lobby entry block; onSuccessFriendList clears it so the
    /// entry logic runs again on the next frame.
    /// </summary>
    bool update_;
    /// <summary>
    /// Requests one extra UpdateUI call on the next Update; set from OnEnable.
    /// </summary>
    bool updateUI_;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }

    void Start()
    {
        // UI_UPDATE events call UpdateUI by name on this object, which is how
        // onPickupFriendshippnt refreshes the labels after changing the friendship total.
        SingletonMono<EventManager>.Instance.addEventListener(CustomEventObj.UI_UPDATE, gameObject, "UpdateUI");

        LoadingMain.OnLoadLevelComplete();
        TimeoutObject.Install();

        ChatUI.Install();

        Plugins.common.ShowActivityIndicator(false);
        // The event popup button is shown only when FriendManager returns a non-null popup array;
        // an empty array still counts as present.
        EventPopupData[] eventPopupData = FriendManager.instance.GetEventPopupData();
        if (eventPopupData != null)
        {
            _eventPopupButton.gameObject.SetActive(true);
        }
        else
        {
            _eventPopupButton.gameObject.SetActive(false);
        }
        // Unloads assets left over from the previous scene, then forces a generation-0 collection
        // and waits for finalizers so the lobby starts with that memory released.
        Resources.UnloadUnusedAssets();
        System.GC.Collect(0, GCCollectionMode.Forced);
        System.GC.WaitForPendingFinalizers();
    }

    void Update()
    {
        // The boost marker is shown while CheckRemainTime reports false and hidden while it
        // reports true; this is re-evaluated every frame.
        if (!TimerManager.instance.expBoosterData.CheckRemainTime())
        {
            expBoost.gameObject.SetActive(true);
        }
        else
        {
            expBoost.gameObject.SetActive(false);
        }

        if (updateUI_)
        {
            UpdateUI();
            updateUI_ = false;
        }

        // Everything below runs only on the first Update after update_ was cleared, not every
        // frame.
        if (update_)
        {
            return;
        }

        update_ = true;

        nickLabel.text = FriendManager.instance.myData.nick;

        // Each case picks where the lobby goes on arrival; scenes pushed before SwitchScene form
        // the back-navigation path, so pushing Main then Dungeon before Ready means backing out of
        // Ready goes to Dungeon, then Main.
        switch (SharedData.lobbyEnterBehavior)
        {
            case LobbyEnterBehavior.None:
                break;
            case LobbyEnterBehavior.Dungeon:
                // Event stages do not open the dungeon scene and stay on the lobby.
                if(!SharedData.IsEventStage()){
                    LobbySceneBase.instance.SwitchScene(LobbyScene.Dungeon, false);
                }
                break;
            case LobbyEnterBehavior.Survivor:
                SetGameModeScene(GAME_MODE.SURVIVOR);
                break;
			case LobbyEnterBehavior.PvP:
				// The newbie flag decides which PvP mode is opened; the same choice is made again
				// in onSearchUserSuccess and onSearchUserFail.
				if (!FriendManager.instance.b_newbiePvp)
				{
					SetGameModeScene(GAME_MODE.PVP);
				}
				else
				{
					SetGameModeScene(GAME_MODE.PVPNEWBIE);
				}
				break;
            case LobbyEnterBehavior.Dungeon_Prev:
                // Restores the item selection from the last run, but clears it to 0 when the coin
                // balance is negative so no items are preselected.
                SharedData.itemInfo = SharedData.prevItemInfo;
                if (FriendManager.instance.myData.coin < 0)
                {
                    SharedData.itemInfo = 0;
                }
                // Moves to the previous stage relative to the current index; Dungeon_Next below
                // does the same with the next stage.
                SharedData.stageIndex = CommonUtil.GetPrevStageIndex(SharedData.stageIndex);
                LobbySceneBase.instance.PushToSceneStack(LobbyScene.Main);
                LobbySceneBase.instance.PushToSceneStack(LobbyScene.Dungeon);
                LobbySceneBase.instance.SwitchScene(LobbyScene.Ready, true);
                break;
            case LobbyEnterBehavior.Dungeon_Next:
                SharedData.itemInfo = SharedData.prevItemInfo;
                if (FriendManager.instance.myData.coin < 0)
                {
                    SharedData.itemInfo = 0;
                }
                SharedData.stageIndex = CommonUtil.GetNextStageIndex(SharedData.stageIndex);
                LobbySceneBase.instance.PushToSceneStack(LobbyScene.Main);
                LobbySceneBase.instance.PushToSceneStack(LobbyScene.Dungeon);
                LobbySceneBase.instance.SwitchScene(LobbyScene.Ready, true);
                break;
            case LobbyEnterBehavior.Dungeon_Replay:
                SharedData.itemInfo = SharedData.prevItemInfo;
                if (FriendManager.instance.myData.coin < 0)
                {
                    SharedData.itemInfo = 0;
                }
                LobbySceneBase.instance.PushToSceneStack(LobbyScene.Main);
                // Event stages skip the Dungeon entry, so backing out of Ready returns directly to
                // Main.
                if (!SharedData.IsEventStage())
                {
                    LobbySceneBase.instance.PushToSceneStack(LobbyScene.Dungeon);
                }
                LobbySceneBase.instance.SwitchScene(LobbyScene.Ready, true);
                break;
            case LobbyEnterBehavior.Survivor_Replay:
                SharedData.itemInfo = SharedData.prevItemInfo;
                if (FriendManager.instance.myData.coin < 0)
                {
                    SharedData.itemInfo = 0;
                }
                SetGameModeScene(GAME_MODE.SURVIVOR);
                LobbySceneBase.instance.SwitchScene(LobbyScene.Ready, true);
                break;
            case LobbyEnterBehavior.Manage:
                LobbySceneBase.instance.PushToSceneStack(LobbyScene.Main);
                if (!SharedData.IsEventStage())
                {
                    LobbySceneBase.instance.PushToSceneStack(LobbyScene.Dungeon);
                }
                LobbySceneBase.instance.PushToSceneStack(LobbyScene.Ready);
                LobbySceneBase.instance.SwitchScene(LobbyScene.Manage, true);
                break;
            case LobbyEnterBehavior.Shop:
                LobbySceneBase.instance.PushToSceneStack(LobbyScene.Main);
                if (!SharedData.IsEventStage())
                {
                    LobbySceneBase.instance.PushToSceneStack(LobbyScene.Dungeon);
                }
                LobbySceneBase.instance.PushToSceneStack(LobbyScene.Ready);
                // After switching to the shop, the UI_OPEN_SHOP event with SHOP_TAB.GACHA under
                // "param" selects the tab; it is dispatched after SwitchScene.
                LobbySceneBase.instance.SwitchScene(LobbyScene.Shop, true);
                {
                    CustomEventObj ev = new CustomEventObj(CustomEventObj.UI_OPEN_SHOP);
                    ev.arguments.Add("param", SHOP_TAB.GACHA);
                    SingletonMono<EventManager>.Instance.dispatchEvent(ev);
                }
                break;
            case LobbyEnterBehavior.Boss:
                SetGameModeScene(GAME_MODE.BOSS);
                break;
            case LobbyEnterBehavior.UserInfo:
                // Starts the opponent lookup request; the scene change happens later in
                // onSearchUserSuccess or onSearchUserFail.
                SearchUser();
                break;
        }

        // On a return from a game the attendance or tutorial popup is shown here; on entry from
        // the title it is shown instead at the end of the request chain in onSuccessGetHistory.
        if (!SharedData.isEnteredFromTitle)
        {
            if(AttendancePopupByTutorial() == false){
                AttendancePopupUI.instance.Show(2);
            }
        }

        #region TUTORIAL_INIT
        // Only a plain lobby entry starts server requests: a tutorial player loads character
        // history directly, while a first entry from the title runs the full chain starting at
        // CheckPunishNotice.
        if (SharedData.lobbyEnterBehavior == LobbyEnterBehavior.None)
        {
            if (SharedData.IsTutorial())
            {
                SendGetHistory();
            }
            else
            {
                if (SharedData.isEnteredFromTitle)
                {
                    // Cleared before the chain starts so a later re-run of this block does not
                    // repeat it.
                    SharedData.isEnteredFromTitle = false;
                    CheckPunishNotice();
                    NMLog.LoginFlow(3);
                }
            }
        }
        else if (SharedData.lobbyEnterBehavior == LobbyEnterBehavior.Dungeon)
        {
        }
        #endregion TUTORIAL_INIT

        // Reset so that a re-run of the entry block after update_ is cleared does not repeat the
        // same navigation.
        SharedData.lobbyEnterBehavior = LobbyEnterBehavior.None;

    }

    /// <summary>
    /// When a punish notice exists, the popup is given SendGetMissionList as its close callback, so
    /// the request chain continues only after the player dismisses it.
    /// </summary>
    void CheckPunishNotice()
    {
        if (FriendManager.instance.HasPunishNotice())
        {
            LobbyNoticePopupUI.Show(Localization.Localize("LOBBY_CN5"), FriendManager.instance.GetPunishNotice(), gameObject, "SendGetMissionList");
        }
        else
        {
            SendGetMissionList();
        }
    }

    void SendGetMissionList()
    {
        string url = "getmissionlist";
        // "LoadTitle" is passed as the failure handler name for this request and the other chain
        // requests below.
        WWWUtil.instance.Get(url, gameObject, "onSuccess", "LoadTitle", true, true);
    }

    /// <summary>
    /// Success handler for getmissionlist; stores the missions and requests the event reward list
    /// next.
    /// </summary>
    void onSuccess(string text)
    {
        MissionManager.ReceiveMissionList(text);
        SendGetEventReward();
    }

    void SendGetEventReward()
    {
        string url = "geteventreward";
        WWWUtil.instance.Get(url, gameObject, "onSuccessEventReward", "LoadTitle", true, true);
    }

    /// <summary>
    /// Stores the event rewards and then requests the character history, the last request in the
    /// chain.
    /// </summary>
    void onSuccessEventReward(string text)
    {
        FriendManager.instance.UpdateEventRewardList(text);

        SendGetHistory();
    }

    /// <summary>
    /// Returns true when a tutorial-related popup takes the place of the normal attendance popup;
    /// callers show their own attendance popup only on false. While the generic tutorial is not
    /// cleared it returns true even if none of the inner steps matches and nothing is shown.
    /// </summary>
    bool AttendancePopupByTutorial() {

        // Steps are checked in order and only the first uncleared one picks the popup id, so
        // GATCHA wins over CHARACTER or ITEM, which win over STAGE_1_1.
        if (FriendManager.instance.IsGenericTutorialCleared() == false)
        {
            if (FriendManager.instance.CheckTutorialCleared(TUTORIAL_STEP.GATCHA) == false)
            {
                AttendancePopupUI.instance.Show(100);
            }
            else if (FriendManager.instance.CheckTutorialCleared(TUTORIAL_STEP.CHARACTER) == false
                    || FriendManager.instance.CheckTutorialCleared(TUTORIAL_STEP.ITEM) == false)
            {
                AttendancePopupUI.instance.Show(4);
            }
            else if (FriendManager.instance.CheckTutorialCleared(TUTORIAL_STEP.STAGE_1_1) == false)
            {
                AttendancePopupUI.instance.Show(5);
            }
            else if (FriendManager.instance.CheckTutorialCleared(TUTORIAL_STEP.TUTORIAL_REWARD) == false)
            {
                // Marks STAGE_1_1 cleared before showing the reward popup, since this branch is
                // reached only once STAGE_1_1 already passed the check above.
                FriendManager.instance.SetTutorialCleared(TUTORIAL_STEP.STAGE_1_1);
                AttendancePopupUI.instance.Show(6);
            }

            return true;
        }

        if (FriendManager.instance.IsTutorialPlaying(TUTORIAL_STEP.PVP_INFO))
        {

            AttendancePopupUI.instance.Show(3);

            return true;
        }
        else
        {
            // A player who has not cleared the PvP info tutorial gets popup 3 only once their
            // stage value is at least 10110; below that the normal attendance popup is used.
            if (FriendManager.instance.CheckTutorialCleared(TUTORIAL_STEP.PVP_INFO) == false)
            {
                if (FriendManager.instance.myData.stage >= 10110)
                {
                    AttendancePopupUI.instance.Show(3);
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Starts ReleaseLock by name, so StopCoroutine("ReleaseLock") on this component can stop it.
    /// </summary>
    public void StartReleaseLock()
    {
        StartCoroutine("ReleaseLock");
    }

    /// <summary>
    /// Plays the game-mode unlock animation: tutorial input is disabled, the open effect appears
    /// after 0.5 s, the lock sprite fades to alpha 0 and scales over 0.3 s after another 0.4 s, and
    /// the PVP_INFO tutorial step is shown after a final 0.5 s, about 1.4 s in total.
    /// </summary>
    IEnumerator ReleaseLock()
    {
        TutorialUI.instance.EnableCollision(false);
        yield return new WaitForSeconds(0.5f);

        // Both children must exist under exactly these names; a missing child gives a null
        // Transform and the next line throws.
        Transform lockImg = gameModeButton.transform.FindChild("Sprite (lock)");
        Transform openEffect = gameModeButton.transform.FindChild("tutorial_battle_ui_open");
        openEffect.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.4f);
        TweenAlpha.Begin(lockImg.gameObject, 0.3f, 0f);
        TweenScale.Begin(lockImg.gameObject, 0.3f, new Vector3(456f, 236f, 1f));
        yield return new WaitForSeconds(0.5f);

        TutorialUI.Show((int)STEP.PVP_INFO, gameObject);

        yield return 0;
    }

    /// <summary>
    /// Simulates a tap on the stage button by sending it OnClick; nothing happens if no component
    /// handles it.
    /// </summary>
    public void SendStageButton()
    {
        stageButton.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Shows the friendship reward panel once per received batch and otherwise moves straight on to
    /// the shop event request.
    /// </summary>
    public void ShowRewardPanel()
    {
        int recvCnt = FriendManager.instance.myData.friendship_recv_cnt;

        if (recvCnt > 0)
        {
            // The counter is zeroed before the panel opens, so calling this again shows nothing
            // and goes to the shop event instead.
            FriendManager.instance.myData.friendship_recv_cnt = 0;

            friendShipRewardPanel.SetActive(true);
            // The label gets the count and ten times the count; for example 3 received gives 3 and
            // 30.
            friendShipRewardLabel.text = string.Format(Localization.Localize("LOBBY18"), recvCnt, recvCnt*10);
        }
        else
        {
            SendGetShopEvent();
        }
    }

    /// <summary>
    /// Sets the entry behavior to UserInfo without changing scenes; the lookup runs when the entry
    /// block in Update runs again after onSuccessFriendList clears update_.
    /// </summary>
    void ClickVisit()
    {
		FriendManager.instance.pvpPlayCount++;
        SharedData.lobbyEnterBehavior = LobbyEnterBehavior.UserInfo;
        ProgressUI.instance.Show();
		Debug.Log("PVP USERINFO:" + FriendManager.instance.enemyData.nick);
    }

    /// <summary>
    /// Hides the panel before the request; the empty failure handler name means no failure callback
    /// is given.
    /// </summary>
    void ClickPickupFriendshippnt()
    {
        friendShipRewardPanel.SetActive(false);

        string url = "getpickupfriendshippnt";
        WWWUtil.instance.Get(url, gameObject, "onPickupFriendshippnt", string.Empty, true, true);
    }

    void onPickupFriendshippnt(string text)
    {
        // Scans the whole response for friendship_pnt and takes each value it finds as the new
        // total.
        JsonReader reader = new JsonReader(text);
        while (reader.Read())
        {

            if (JsonUtil.IsPropertyName(reader, "friendship_pnt"))
            {
                int pnt = JsonUtil.GetValueInt(reader);

                // Sound and log happen only when the total went up; for example 40 stored and 70
                // received logs 30. An equal or lower value is still stored without them.
                if (pnt > FriendManager.instance.myData.friendship)
                {
                    AudioManager.PlaySFX("Heart_rev", 0f);
                    NMLog.GetPickupFPoint(pnt - FriendManager.instance.myData.friendship);
                }

                FriendManager.instance.myData.friendship = pnt;
            }

        }

        // Triggers the UpdateUI listener registered in Start so the friendship label shows the new
        // total.
        SingletonMono<EventManager>.Instance.dispatchEvent(new CustomEventObj(CustomEventObj.UI_UPDATE));

        SendGetShopEvent();
    }

    void SendGetShopEvent()
    {
        string url = "getshopevent";
        WWWUtil.instance.Get(url, gameObject, "onSuccessGetShopEvent", "LoadTitle", true, true);
    }

    /// <summary>
    /// Passes the raw response to the shop event display, then asks the purchase plugin for
    /// remaining transactions.
    /// </summary>
    void onSuccessGetShopEvent(string text)
    {
		shopBuyEvent.Show(text);
		Plugins.FenretosIAP.GetRemainTransactions();
    }

    void SendGetHistory()
    {
        string url = "getcharacterhistory";
        WWWUtil.instance.Get(url, gameObject, "onSuccessGetHistory", "LoadTitle", true, true);
    }

    /// <summary>
    /// Walks the char_list array: each property sets ctype or the max-level flag, and each object
    /// end opens that character's history and, if flagged, marks it at max level. The array end
    /// token stops the inner loop.
    /// </summary>
    void onSuccessGetHistory(string text)
    {
        int ctype = 0;
        bool isMaxLevel = false;
        JsonReader reader = new JsonReader(text);
        while (reader.Read())
        {
            if (JsonUtil.IsPropertyName(reader, "char_list"))
            {
                while(reader.Read())
                {
                    if(JsonUtil.IsArrayEndToken(reader))
                        break;

                    if (JsonUtil.IsObjectEndToken(reader))
                    {
                        CharacterDataManager.OpenHistory(ctype);
                        if (isMaxLevel)
                        {
                            CharacterDataManager.SetHistoryMaxLv(ctype);
                        }
                    }
                    else if (JsonUtil.IsPropertyToken(reader))
                    {
                        if (JsonUtil.IsPropertyName(reader, "ctype"))
                        {
                            ctype = JsonUtil.GetValueInt(reader);
                        }
                        else if (JsonUtil.IsPropertyName(reader, "max_lv_yn"))
                        {
                            isMaxLevel = JsonUtil.GetValueBoolean(reader);
                        }
                    }
                }
            }
        }

        // Reports the opened character count to the Game Center leaderboard after all entries are
        // applied.
        Plugins.GameCenter.ReportScore(PluginsGameCenter.eLeaderBoardID.TotalMonsterCollected, CharacterDataManager.GetOpenedCharacterCount());

        // Final step of the title-entry request chain; shows the tutorial popup if one applies,
        // otherwise attendance popup 1.
        if(AttendancePopupByTutorial() == false){
            AttendancePopupUI.instance.Show(1);
        }
    }

    /// <summary>
    /// Refreshes immediately and also sets updateUI_, so the next Update refreshes once more.
    /// </summary>
    void OnEnable()
    {
        updateUI_ = true;
        UpdateUI();
    }

    void OnDisable()
    {

    }

    void UpdateUI()
    {
        MyData myData = FriendManager.instance.myData;
        // A negative cash value is shown as "-" instead of a number.
        if (myData.cash >= 0)
        {
            cashLabel.text = CommonUtil.GetNumFromLanguage(myData.cash);
        }
        else
        {
            cashLabel.text = "-";
        }
        coinLabel.text = CommonUtil.GetNumFromLanguage(myData.coin);

        // Shows the friendship total against a fixed 1000.
        friendPointLabel.text = myData.friendship + "/1000";

        // Slots are numbered 1 to 3 on the FriendManager and characterView side, while nameLabel
        // and gradeGauges are indexed 0 to 2, so both arrays need at least three entries.
        for (int i = 0; i < 3; ++i)
        {
            CharacterData data = FriendManager.instance.GetMyCharacterDataBySlotIndex(i + 1);
            if (data != null)
            {
                characterView.LoadCharacter(i+1, data.character, false);
                // The bracketed hex codes are NGUI inline colors: the level part uses the first
                // color and the name switches to white.
                nameLabel[i].text = "[EEAC4D]"+Localization.Localize("PRIVETOR_COMMON_LEVEL")+data.level
                                                                        +" [FFFFFF]"+ CharacterDataManager.GetCharacterName(data.character);
                gradeGauges[i].SetCharacter(data.character);
            }
            else
            {
                // An empty slot loads character 0 and clears the name label and grade gauge.
                characterView.LoadCharacter(i+1, 0, false);
                nameLabel[i].text = string.Empty;
                gradeGauges[i].SetCount(0);
            }
        }

        SingletonMono<ImageCacheLoader>.Instance.LoadImage(FriendManager.instance.myData.data.pictureUrl, profileTexture, myData.userid, FriendManager.instance.GetMyCharacter(), null, string.Empty);

        UpdateButtons();

		// The event button appears only with the Christmas lobby background and after the tutorial
		// reward step is cleared.
		if (FriendManager.instance.lobbyBg == LobbyBg.Christmas
        && FriendManager.instance.CheckTutorialCleared(TUTORIAL_STEP.TUTORIAL_REWARD))
		{
			eventButton.SetActive (true);
		}
		else
		{
			eventButton.SetActive (false);
		}
    }

    /// <summary>
    /// Local tutorial step id, cast to TUTORIAL_STEP where OnStepStart and OnStepEnd compare it
    /// with data.step, and cast to int for TutorialUI.Show.
    /// </summary>
    enum STEP
    {
        PVP_INFO                        = 800
    }

    /// <summary>
    /// Until the PvP info tutorial is cleared the game-mode button is disabled and shows its lock
    /// sprite. After it is cleared, the lock is hidden only when the stage value is at least 10110,
    /// and the button's enabled state is not changed here.
    /// </summary>
    void UpdateButtons()
    {
        if (FriendManager.instance.CheckTutorialCleared(TUTORIAL_STEP.PVP_INFO) == false)
        {
            UIButton btn = gameModeButton.GetComponent<UIButton>();
            if (null != btn)
            {
                btn.isEnabled = false;
            }

            Transform qmark = gameModeButton.transform.FindChild("Sprite (lock)");
            if (null != qmark)
            {
                qmark.gameObject.SetActive(true);
            }
        }
        else if (FriendManager.instance.CheckTutorialCleared(TUTORIAL_STEP.PVP_INFO) == true)
        {
            if (FriendManager.instance.myData.stage >= 10110)
            {
                Transform qmark = gameModeButton.transform.FindChild("Sprite (lock)");
                qmark.gameObject.SetActive(false);

            }
        }

        // The punish alarm button is visible only while the ZeroProfit punishment applies.
        punishAlarmButton.SetActive(FriendManager.instance.CheckPunished(Punish.ZeroProfit));
    }

    /// <summary>
    /// Offsets the button's local position by -100 x and +60 y in its parent's space, then converts
    /// to world space for the tooltip.
    /// </summary>
    void ShowLockGameModeTooltip()
    {
        Vector3 pos = gameModeButton.transform.localPosition;
        pos.x -= 100;
        pos.y += 60;
        pos = gameModeButton.transform.parent.TransformPoint(pos);

        TooltipUI.Show(Localization.Localize("LOBBY_CN2"), string.Empty, pos.x, pos.y, 0, TextAnchor.UpperCenter, 0, 0);
    }

    /// <summary>
    /// Raises the object's world position by 0.12, then converts it to viewport coordinates (0 to
    /// 1) using the camera that renders layer 10, which is what TooltipUI expects.
    /// </summary>
    void SetBubblePosition(GameObject obj)
    {
        Vector3 pos = obj.transform.position;
        pos.y += 0.12f;

        Camera cam = NGUITools.FindCameraForLayer(10);
        pos = cam.WorldToViewportPoint(pos);
        TooltipUI.SetBubblePosition(pos);
    }

    /// <summary>
    /// Same conversion for a world position given directly, without the vertical offset.
    /// </summary>
    void SetBubblePosition(Vector3 pos)
    {
        Vector3 p = pos;

        Camera cam = NGUITools.FindCameraForLayer(10);
        p = cam.WorldToViewportPoint(p);
        TooltipUI.SetBubblePosition(p);
    }

    /// <summary>
    /// Waits 0.5 s, for example while the slide menu opens, before showing the given tutorial step
    /// with no target object.
    /// </summary>
    IEnumerator WaitRoutineDelay(int step)
    {
        yield return new WaitForSeconds(0.5f);
        TutorialUI.Show(step, null);
    }

    /// <summary>
    /// Called by name for each tutorial step start; each case places the bubble, dim, arrow or
    /// cutout over the lobby control that step points at.
    /// </summary>
    void OnStepStart(TutorialData data)
    {
        Debug.Log("LobbyMain TutorialOnStepStart : " + data.step);
        switch ((TUTORIAL_STEP)data.step)
        {
            case TUTORIAL_STEP.CHARACTER:
                break;
            case TUTORIAL_STEP.STAGE:
                SetBubblePosition(this.stageButton);
                break;
            case TUTORIAL_STEP.GAMEMODE:
                SetBubblePosition(this.gameModeButton);
                break;
            case TUTORIAL_STEP.SHOP:
                SetBubblePosition(this.shopButton);
                break;
            case TUTORIAL_STEP.MANAGE:
                SetBubblePosition(this.manageButton);
                break;
            case TUTORIAL_STEP.SLIDEMENU0:
                TutorialUI.OnDim(true);
                TutorialUI.instance.arrow.transform.position = this.slideMenu.transform.FindChild("Button_Slide").transform.position;
                TutorialUI.OnCutout0(true, new Vector3(42, 80, 0), this.slideMenu.transform.FindChild("Button_Slide").transform.position, "main_btn");
                break;
            case TUTORIAL_STEP.SLIDEMENU1:
                // Opens the slide menu, then shows SLIDEMENU2 after WaitRoutineDelay's delay;
                // INODIO1 below does the same with INODIO2.
                this.slideMenuButton.SendMessage("OnClickSlide", SendMessageOptions.DontRequireReceiver);
                StartCoroutine("WaitRoutineDelay", TUTORIAL_STEP.SLIDEMENU2);
                break;
            case TUTORIAL_STEP.SLIDEMENU2:
                // Fixed world position for the bubble, since it points into the opened slide menu
                // rather than at a field of this class.
                SetBubblePosition(new Vector3(0.0f, -0.6f, 0.0f));
                break;
            case TUTORIAL_STEP.INODIO0:
                TutorialUI.OnDim(true);
                TutorialUI.instance.arrow.transform.position = this.slideMenu.transform.FindChild("Button_Slide").transform.position;
                TutorialUI.OnCutout0(true, new Vector3(42, 80, 0), this.slideMenu.transform.FindChild("Button_Slide").transform.position, "main_btn");
                break;
            case TUTORIAL_STEP.INODIO1:
                this.slideMenuButton.SendMessage("OnClickSlide", SendMessageOptions.DontRequireReceiver);
                StartCoroutine("WaitRoutineDelay", TUTORIAL_STEP.INODIO2);
                break;
            case TUTORIAL_STEP.INODIO3:
                TutorialUI.OnDim(true);
                TutorialUI.instance.arrow.transform.position = this.stageButton.transform.position;
                // After placing the arrow on the stage button in world space, its local z is
                // lowered by 2.
                Vector3 pos = TutorialUI.instance.arrow.transform.localPosition;
                pos.z -= 2f;
                TutorialUI.instance.arrow.gameObject.transform.localPosition = pos;
                TutorialUI.OnCutout0(true, new Vector3(170f, 52, 0), this.stageButton.transform.position, "Black_16by16");
                break;
            case (TUTORIAL_STEP)STEP.PVP_INFO:
                // Delays the highlight by 0.4 s through Invoke; OnTutorialPvpInfoStep does the
                // work.
                Invoke("OnTutorialPvpInfoStep", 0.4f);
                break;
            case TUTORIAL_STEP.TUTORIAL_REWARD:
                // Re-enables tutorial input, which ReleaseLock turned off, before showing the
                // reward popup.
                TutorialUI.instance.EnableCollision(true);
                TutorialRewardPopupUI.Show();
                break;
        }
    }

    /// <summary>
    /// Dims the screen, places the arrow on the game-mode button with local z lowered by 2, makes
    /// it visible and cuts out a 171 by 55 area around the button.
    /// </summary>
    void OnTutorialPvpInfoStep()
    {
        TutorialUI.OnDim(true);
        TutorialUI.instance.arrow.transform.position = this.gameModeButton.transform.position;
        Vector3 pos = TutorialUI.instance.arrow.transform.localPosition;
        pos.z -= 2f;
        TutorialUI.instance.arrow.transform.localPosition = pos;
        TutorialUI.instance.arrow.gameObject.SetActive(true);
        TutorialUI.OnCutout0(true, new Vector3(171, 55, 1), this.gameModeButton.transform.position, "Black_16by16");
    }

    /// <summary>
    /// Called by name when a tutorial step ends; only INODIO3 and PVP_INFO act here.
    /// </summary>
    void OnStepEnd(TutorialData data)
    {
        Debug.Log("LobbyMain TutorialOnStepEnd : " + data.step);
        switch ((TUTORIAL_STEP)data.step)
        {
            case TUTORIAL_STEP.INODIO3:
                // Ending INODIO3 opens the stage screen as if the button were tapped.
                this.stageButton.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                break;
            case (TUTORIAL_STEP)STEP.PVP_INFO:
                // Unlocks the game-mode button at once, then reports the step finished to the
                // server; the scene changes only in the TutorialEndPVPInfo callback.
                UIButton btn = gameModeButton.GetComponent<UIButton>();
                if (null != btn)
                {
                    btn.isEnabled = true;
                }

                Transform qmark = gameModeButton.transform.FindChild("Sprite (lock)");
                if (null != qmark)
                {
                    qmark.gameObject.SetActive(false);
                }

                FriendManager.instance.SendTutorialEnd(TUTORIAL_STEP.PVP_INFO, gameObject, "TutorialEndPVPInfo");
                break;
        }
    }

    void TutorialEndPVPInfo()
    {
        LobbySceneBase.instance.SwitchScene(LobbyScene.GameMode, false);
    }

    void onTutorialEnchantSkipped()
    {
        LobbySceneBase.instance.SwitchScene(LobbyScene.Dungeon, false);
    }

    void ClickCoupon()
    {
    }

    void ClickEventStage()
    {
        // Fixed event stage index; the Ready scene opens for it directly.
        SharedData.stageIndex = 90102;
        LobbySceneBase.instance.SwitchScene(LobbyScene.Ready, false);
    }

	public void SearchUser()
	{
		// Looks up the current PvP opponent by its openid as a query parameter; the result goes to
		// onSearchUserSuccess or onSearchUserFail.
		string url = "searchuser?fopenid=" + FriendManager.instance.enemyData.openid;
		Debug.Log("PVP USERINFO:" + FriendManager.instance.enemyData.nick);
		WWWUtil.instance.Get(url, gameObject, "onSearchUserSuccess", "onSearchUserFail", true, true);
	}

	/// <summary>
	/// Pushes Main and GameMode so backing out of the Games scene passes through them, switches to
	/// Games, then dispatches UI_GAME_MODE with the mode under "param".
	/// </summary>
	void SetGameModeScene(GAME_MODE mode)
	{
		LobbySceneBase.instance.PushToSceneStack(LobbyScene.Main);
		LobbySceneBase.instance.PushToSceneStack(LobbyScene.GameMode);
		LobbySceneBase.instance.SwitchScene(LobbyScene.Games, true);
		{
			CustomEventObj ev = new CustomEventObj(CustomEventObj.UI_GAME_MODE);
			ev.arguments.Add("param", mode);
			SingletonMono<EventManager>.Instance.dispatchEvent(ev);
		}
	}

	/// <summary>
	/// Reads the opponent fields from the response; each field keeps the default empty string or 0
	/// when absent.
	/// </summary>
	void onSearchUserSuccess(string text)
	{
		string kkId = string.Empty;
		string nick = string.Empty;
		int ctype = 0;
		string openId = string.Empty;

		JsonReader reader = new JsonReader(text);

		while (reader.Read())
		{
			if (JsonUtil.IsPropertyName(reader, "kk_id"))
			{

				kkId = JsonUtil.GetValue(reader);

			}
			if (JsonUtil.IsPropertyName(reader, "openid"))
			{
				
				openId = JsonUtil.GetValue(reader);
				
			}
			else if (JsonUtil.IsPropertyName(reader, "nick"))
			{
				
				nick = JsonUtil.GetValue(reader);
				
			}
			else if (JsonUtil.IsPropertyName(reader, "ctype"))
			{
				
				ctype = JsonUtil.GetValueInt(reader);
				
			}
		}

		// 예전에 만났던 friend
		UserData findResult = FriendManager.instance.FindUserData(openId);
		// A user not found in FriendManager gets a new UserData built from the response fields,
		// used only for this view.
		if(findResult == null)
		{
			findResult = new UserData();
			findResult.data = new FriendData();
			findResult.data.openid = kkId;
			findResult.nick = nick;
			findResult.userid = openId;
			findResult.character = ctype;
		}

		// The game-mode scenes are stacked first, so leaving the UserInfo scene goes back into the
		// PvP flow.
		if (!FriendManager.instance.b_newbiePvp)
		{
			SetGameModeScene(GAME_MODE.PVP);
		}
		else
		{
			SetGameModeScene(GAME_MODE.PVPNEWBIE);
		}

		UserInfoMain.instance.userData = findResult;
		LobbySceneBase.instance.SwitchScene(LobbyScene.UserInfo, false);
	}

	/// <summary>
	/// On a failed lookup the player lands in the PvP mode screen and sees an error popup.
	/// </summary>
	void onSearchUserFail()
	{
		if (!FriendManager.instance.b_newbiePvp)
		{
			SetGameModeScene(GAME_MODE.PVP);
		}
		else
		{
			SetGameModeScene(GAME_MODE.PVPNEWBIE);
		}
		PopupUI.instance.ShowOk(Localization.Localize("ERROR39"),null, string.Empty);
	}

	void onLocalUserError(string result)
	{
        // Both handlers refresh the friend list the same way, with onSuccessFriendList as the
        // callback.
        FriendManager.instance.SendUpdateFriendList(gameObject, "onSuccessFriendList", true);
	}

	void onFriendsComplete(string result)
	{
        FriendManager.instance.SendUpdateFriendList(gameObject, "onSuccessFriendList", true);
    }

    /// <summary>
    /// Stores the friend list, hides the progress indicator and clears update_, so the next Update
    /// runs the entry block again with any newly set lobbyEnterBehavior.
    /// </summary>
    void onSuccessFriendList(string text)
    {
        FriendManager.instance.FriendList(text);

        ProgressUI.instance.Hide();
        update_ = false;
    }

    void ClickNextDayReward()
    {
        NextdayRewardPopupUI.Show();
    }

    void ClickPunishAlarm()
    {
        string str = Localization.instance.Get("PUNISH1");
        // The localized PUNISH1 text is a format string filled with the remaining ZeroProfit
        // punishment time.
        LobbyNoticePopupUI.Show(Localization.Localize("LOBBY_CN5"), string.Format(str, FriendManager.instance.GetPunishRemainTimeString(Punish.ZeroProfit)), null, string.Empty);
    }

#region NEWYEAR_EVENT
    void ClickFortune()
    {
        NewyearEventPopupUI.Show();
    }
#endregion

#region DANO_EVENT
    void ClickDano()
    {
        EventDanoPopupUI.Show();
    }
#endregion

    /// <summary>
    /// Returns true when the back key was handled: it closes the friendship reward panel if open,
    /// otherwise the slide menu decides.
    /// </summary>
    public bool ProcessBackKey()
    {
        if (friendShipRewardPanel.activeSelf == true)
        {
            friendShipRewardPanel.SetActive(false);
            return true;
        }

        return slideMenu.ProcessBackKey();
    }

    void OnClickProfile()
    {
        LobbySceneBase.instance.SwitchScene(LobbyScene.Setting, false);

        PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb("Settings");

        // After switching to the settings scene, tab 2 is requested on settingMain by SendMessage;
        // nothing happens if no component handles it.
        LobbySceneBase.instance.settingMain.SendMessage("SetStartTab", 2, SendMessageOptions.DontRequireReceiver);
    }

    void OnClickEvent()
    {

    }
}
