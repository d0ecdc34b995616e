/*
 * Drives the ready screen before a stage: it shows coins, cash and the current stage, and runs the
 * tutorial steps that point at its buttons and slots. Enabling sets a flag, so the next Update
 * refreshes the UI once and then starts the first tutorial step not yet cleared. UI_UPDATE events
 * also call UpdateUI directly. OnStepStart and OnStepEnd react to a step's TutorialData by
 * highlighting controls, switching scenes or moving on to later steps.
 */
using UnityEngine;

public class ReadyMain : MonoBehaviour 
{
	public UILabel coinLabel;
	public UILabel cashLabel;
	public Transform shopButton;
	public GameObject oneShotItemRoot;
	public MyPartyPanel partyPanel;
	public GameObject startButton;
	public GameObject eventStartButton;

	public GameObject currentStage;
	public UISprite areaSprite;
	public UILabel stageLabel;

	public MyItemPanel myItemPanel;
	public FriendList friendList;
	public Transform myTeamButton;

	public UISprite uiSpriteKey;

	/// <summary>
	/// Set on each enable and cleared by Update, so the refresh and the tutorial check happen once
	/// per activation, one frame later.
	/// </summary>
	private bool update_ = false;

	void Awake()
	{
		// Skipped when no lobby instance exists.
		if (null != LobbySceneBase.instance) 
		{
			LobbySceneBase.instance.readyMain = gameObject;
		}
	}

	void Start()
	{
        SingletonMono<EventManager>.Instance.addEventListener(CustomEventObj.UI_UPDATE, gameObject, "UpdateUI");
	}

	void Update()
	{
		if(true == update_)
		{
			UpdateUI();
			update_ = false;

			ReadyTutorialCheck();
		}
	}

	void ReadyTutorialCheck()
	{
        if (SharedData.stageIndex < 0)
        {
            return;
        }

        // Steps are checked in the order GATCHA, CHARACTER, ITEM, STAGE_1_1, and only the first
        // one not cleared acts. For ITEM the screen switches to the Manage scene instead of
        // showing a step.
        if(!FriendManager.instance.CheckTutorialCleared(TUTORIAL_STEP.GATCHA))
        {            
            TutorialUI.Show(300, this.gameObject);
        }
        else if (!FriendManager.instance.CheckTutorialCleared(TUTORIAL_STEP.CHARACTER))
        {
            TutorialUI.Show(305, this.gameObject);
        }
        else if(!FriendManager.instance.CheckTutorialCleared(TUTORIAL_STEP.ITEM))
        {
            LobbySceneBase.instance.SwitchScene(LobbyScene.Manage, false);
        }
        else if (!FriendManager.instance.CheckTutorialCleared(TUTORIAL_STEP.STAGE_1_1))
        {
            // STAGE_1_1 is marked as being played before step 308 is shown.
            FriendManager.instance.SetTutorialPlay(TUTORIAL_STEP.STAGE_1_1);
            TutorialUI.Show(308, this.gameObject);
            return;
        }
    }

	void OnEnable()
	{
		update_ = true;		
	}

	void OnDisable()
	{
		// Clears any selected party slot when the screen is hidden.
		partyPanel.UnselectCharacterSlot();
	}

	void OnBack()
	{
		oneShotItemRoot.BroadcastMessage("OnBack");
	}

	private void UpdateUI()
	{
		MyData myData = FriendManager.instance.myData;
        
		// A negative cash value shows "-" instead of a number.
		if (0 <= myData.cash)
		{
			cashLabel.text = CommonUtil.GetNumFromLanguage(myData.cash);
		}
		else
		{
			cashLabel.text = "-";
		}

        // Before STAGE_1_1 is cleared, the plain coin count is shown. After that, while the
        // tutorial is on step 317, the one-shot item price is added to the coins shown.
        if (!FriendManager.instance.CheckTutorialCleared(TUTORIAL_STEP.STAGE_1_1))
        {
            coinLabel.text = CommonUtil.GetNumFromLanguage(myData.coin);
        }
        else
        {
            if (TutorialUI.instance.currentStep_ == 317)
            {
                coinLabel.text = CommonUtil.GetNumFromLanguage(myData.coin + SharedData.GetOneshotItemPrice());
            }
            else
            {
                coinLabel.text = CommonUtil.GetNumFromLanguage(myData.coin);
            }
        }

		CurrentStageUI();
	}

	/// <summary>
	/// The three listed event stage indices map to localized titles. Any other index gives an empty
	/// title.
	/// </summary>
	private string GetEventStageTitle(int stageIndex)
	{
		string eventTitle = string.Empty;
		switch(stageIndex)
		{
		case 90103:
			eventTitle = Localization.LocalizeStatic("CHRISTMASEVENT1");
			break;
		case 90104:
			eventTitle = Localization.LocalizeStatic("CHRISTMASEVENT2");
			break;
		case 90105:
			eventTitle = Localization.LocalizeStatic("CHRISTMASEVENT3");
			break;
		}

		return eventTitle;
	}

	private void CurrentStageUI()
	{
        // Normal-mode stages that are not event stages and every Hell-mode stage take this branch.
        // Since Hell always matches here, the next branch only catches event stages in Normal
        // mode. Any other mode hides the stage display.
        if ((SharedData.IsEventStage() == false && SharedData.GetGameMode() == GameMode.Normal) || SharedData.GetGameMode() == GameMode.Hell)
        {
			currentStage.SetActive(true);

			// The stage index holds chapter and level: 20305 gives chapter 20305 / 10000 = 2 and
			// level 20305 % 100 = 5.
			int stage = SharedData.stageIndex;
			int chapter = stage / 10000;
			int level = stage % 100;
			string spriteName = string.Empty;
			// Chapters 1 to 6 each pick an area icon. Any other chapter leaves the name empty
			// before SetSprite.
			switch(chapter)
			{
			case 1:
				spriteName = "ico_nature";
				break;
			case 2:
				spriteName = "ico_swamp";
				break;
			case 3:
				spriteName = "ico_darkness";
				break;
			case 4:
				spriteName = "ico_flame";
				break;
			case 5:
				spriteName = "ico_star";
				break;
            case 6:
                spriteName = "ico_hero2";
                break;
            default:
				break;
			}

			CommonUtil.SetSprite(areaSprite, spriteName, 1.0f);

			if(chapter == 6)
            {
                uiSpriteKey.spriteName = "key_2";
            }
            else
            {
                uiSpriteKey.spriteName = "7";
            }

			startButton.SetActive(true);
			eventStartButton.SetActive(false);

			// For example, the CHAPTER2 text is followed by the level 5.
			stageLabel.text = string.Format("{0} {1}", Localization.Localize("CHAPTER" + chapter), level);

            // The label moves left by a third of its printed width, and the icon goes 50 units
            // left of the label. With a 240-wide label, the label sits at x = -80 and the icon at
            // -130.
            CommonUtil.SetLocalPositionX(stageLabel.gameObject, -(CommonUtil.CalculatePrintedSize(stageLabel).x / 3f));
            CommonUtil.SetLocalPositionX(areaSprite.gameObject, stageLabel.transform.localPosition.x - 50f);
		}
        else if((SharedData.IsEventStage() == true && SharedData.GetGameMode() == GameMode.Normal) || SharedData.GetGameMode() == GameMode.Hell)
		{
			currentStage.SetActive(true);

			int stage = SharedData.stageIndex;
			string spriteName = "ico_balloons";
			
			CommonUtil.SetSprite(areaSprite, spriteName, 1.0f);
			
			startButton.SetActive(false);
			eventStartButton.SetActive(true);

			// The event start button replaces the normal one, and the title is empty for indices
			// not listed in GetEventStageTitle.
			stageLabel.text = GetEventStageTitle(stage);
			
			CommonUtil.SetLocalPositionX(stageLabel.gameObject, -(CommonUtil.CalculatePrintedSize(stageLabel).x / 3f));
			CommonUtil.SetLocalPositionX(areaSprite.gameObject, stageLabel.transform.localPosition.x - 50f);
		}
		else
		{
			currentStage.SetActive(false);
		}
	}

    #region Tutorial

    /// <summary>
    /// Runs one second after STAGE_1_1_1_1 starts. It moves to STAGE_1_1_1_2 only if the tutorial
    /// is still on that step.
    /// </summary>
    private void DelayTutorialStep()
    {
        if (TutorialUI.instance.currentStep_ == (int)TUTORIAL_STEP.STAGE_1_1_1_1)
        {
            TutorialUI.Show((int)TUTORIAL_STEP.STAGE_1_1_1_2, this.gameObject);
            return;
        }
    }

    private void OnStepStart(TutorialData data)
    {
        Debug.Log("ReadyMain OnStepStart : " + data.step);

        // Each highlight case dims the screen and cuts out a hole of the given size around the
        // control the step points at. The other cases perform the step's action directly.
        switch ((TUTORIAL_STEP)data.step)
        {
            // Ready 메인
            case TUTORIAL_STEP.STAGE_1_1_1_1:
                TutorialUI.OnDim(true, true);
                // The cutout sits on the third party slot, moved 0.04 world units left.
                Vector3 tutorial2 = partyPanel.characterSlots[2].transform.position;
                tutorial2.x -= 0.04f;  // 오른쪽 슬롯 땡기기.
                TutorialUI.OnCutout0(true, new Vector3(133.0f, 133.0f, 0), tutorial2, "Black_16by16");
                Invoke("DelayTutorialStep", 1f);
                break;

            // 상점으로 이동
            case TUTORIAL_STEP.GATCHA:
                TutorialUI.OnDim(true, false);
                TutorialUI.OnCutout0(true, new Vector3(77.0f, 77.0f, 0f), shopButton.position, "main_btn_Store2");
                break;

            // 상점으로 씬 전환
            case TUTORIAL_STEP.GIN_GO:
                // Opens the shop on the GACHA tab, in the same way OpenShopTab.MoveToShop does for
                // its tab.
                LobbySceneBase.instance.SwitchScene(LobbyScene.Shop, false);
                CustomEventObj evtOpenShop = new CustomEventObj(CustomEventObj.UI_OPEN_SHOP);
                evtOpenShop.arguments.Add("param", SHOP_TAB.GACHA);
                SingletonMono<EventManager>.Instance.dispatchEvent(evtOpenShop);
                break;

            // My 팀 확인
            case TUTORIAL_STEP.MYPARTY:
                TutorialUI.OnDim(true, false);
                TutorialUI.OnCutout0(true, new Vector3(120, 30, 0), myTeamButton.position, "Black_16by16");
                break;
                 
            case TUTORIAL_STEP.STAGE_1_1_1_9_1   :
                TutorialUI.OnDim(true, false);
                // Points at the Sprite child of the friend grid's item at index 1.
                TutorialUI.OnCutout0(true, new Vector3(80.0f, 80.0f, 0.0f), friendList.GetComponent<UICustomGrid>().GetItem(1).transform.FindChild("Sprite").position, "Black_16by16");
                break;

            case TUTORIAL_STEP.ITEM:
                TutorialUI.OnDim(true, false);
                TutorialUI.OnCutout0(true, new Vector3(80.0f, 123.0f, 0.0f), myItemPanel.checkBoxes[1].transform.position, "Black_16by16");
                break;

            case TUTORIAL_STEP.STAGE_1_1_1_8_1:
                TutorialUI.OnDim(true, false);
                // The arrow is placed on the start button, then its local z is reduced by 2.
                TutorialUI.instance.arrow.transform.position = startButton.transform.FindChild("Button").position;
                Vector3 n = TutorialUI.instance.arrow.transform.localPosition;
                n.z -= 2;
                TutorialUI.instance.arrow.transform.localPosition = n;
                TutorialUI.OnCutout0(true, new Vector3(220.0f, 72.0f, 0.0f), startButton.transform.FindChild("Button").position, "Black_16by16");
                break;

            case TUTORIAL_STEP.STAGE_1_1_1_11:
                // Starts the game through the start button's SendStartGame handler, and tolerates
                // a missing receiver.
                startButton.transform.FindChild("Button").SendMessage("SendStartGame", SendMessageOptions.DontRequireReceiver);
                break;

        }
    }

    private void OnStepEnd(TutorialData data)
    {
        Debug.Log("ReadyMain OnStepEnd : " + data.step);

        switch ((TUTORIAL_STEP)data.step)
        {
            case TUTORIAL_STEP.MYPARTY:
                LobbySceneBase.instance.SwitchScene(LobbyScene.Manage, false);
                break;
            // 루피안 선택
            case TUTORIAL_STEP.STAGE_1_1_1_9_1:
                UICustomGrid tutorial = friendList.GetComponent<UICustomGrid>();
                // Clicks the friend item the step highlighted, then continues with 9_2 when the
                // player has at least 400 coins and with 9_3 otherwise. For example, 350 coins
                // leads to 9_3.
                tutorial.GetItem(1).SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                if (FriendManager.instance.myData.coin >= 400)
                {
                    TutorialUI.Show((int)TUTORIAL_STEP.STAGE_1_1_1_9_2, gameObject);
                }
                else
                {
                    TutorialUI.Show((int)TUTORIAL_STEP.STAGE_1_1_1_9_3, gameObject);
                }                
                break;

            case TUTORIAL_STEP.ITEM:
                // Only the checkbox at index 1 is set to start checked, marked checked and sent
                // OnClick and Set(true). Every other checkbox gets startsChecked false.
                for (int i = 0; i < myItemPanel.checkBoxes.Length; ++i)
                {
                    if (i == 1)
                    {
                        myItemPanel.checkBoxes[i].startsChecked = true;
                        myItemPanel.checkBoxes[i].isChecked = true;
                        myItemPanel.checkBoxes[i].SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                        myItemPanel.checkBoxes[i].SendMessage("Set", true, SendMessageOptions.DontRequireReceiver);
                    }
                    else
                    {
                        myItemPanel.checkBoxes[i].startsChecked = false;
                    }
                }
                break;
        }
    }

    void SelectOneshotItem()
    {
        // Checks the first checkbox named Checkbox1 under the one-shot item root and leaves the
        // rest untouched.
        var checkBoxes = oneShotItemRoot.GetComponentsInChildren<UICustomCheckbox>();
        foreach (var check in checkBoxes)
        {
            if (check.name == "Checkbox1")
            {
                check.isChecked = true;
                break;
            }
            
        }


    }

    bool CheckPlayTutorialDungeon()
    {
        bool isPeglanPoket = false;
        // 현재 펠빠리 포켓 가지고 있는지만 확인
        if (FriendManager.instance.GetTutorialRewardCharacter(1) != null)
        {
            isPeglanPoket = true;
        }


        return isPeglanPoket;
    }
    #endregion
}
