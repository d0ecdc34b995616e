/*
 * Runs the level HUD as a static singleton. Awake hides or fills labels by game mode and lays out
 * buff icons. Other code then drives scores, timers, skill and tag buttons, boss bars, panels and
 * pause. Target and dust markers are instantiated on first use, reused, and destroyed in
 * OnDestroy. Fades run as coroutines on one overlay texture; a finished fade-out notifies
 * LevelManager.instance through SendMessage. OnLevelClear, OnDraw and OnGameOver write the outcome
 * into LevelScoreData.instance before showing the clear screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelUIManager : MonoBehaviour
{
	public static LevelUIManager instance;

	public GameObject hudMainCamera;

	public GameObject enemyTargetPrefab;
	public GameObject enemyTargetBottomPrefab;
	public GameObject moveTargetPrefab;
	public GameObject dustEffectPrefab;

	public UITexture fade;
	public UICamera levelClear;
	public UIPanel pausePanel;

	public GameObject skillButtonPivot;
	public GameObject tagButtonPivot;
	public GameObject buffIconPivot;

	public GameObject autoButton;
	public GameObject summonButton;
	public GameObject pauseButton;

	//****** LevelUI objects
	public UILabel scoreLabel;
	public UILabel stageLabel;
	public UILabel scoreStaticLabel;
	public UILabel coinLabel;
	public UILabel timerLabel;
	public UILabel cameraDescLabel;
	public UISprite themeSprite;
	//****** BOSS objects
	public BossHPBar		bossHPBar;
	public BossWeeklyTimeBar	bossWeeklyTimeBar;
	public UILabel bossBerserkerTimer;
	//****** SURVIVOR objects
	public SurvivalBossHPBar	survivalBossHPBar;
	//****** ROUND UI
	public LevelRoundUIPanel roundPanel;
	//****** START UI
	public LevelStartUIPanel startPanel;
	//****** POWER_UP UI
	public LevelPowerUpUIPanel powerUpPanel;
	
	public LevelChangeBossPhaseUIPanel changeBossPhasePanel;
	
	public UISprite warningSprite;

	private GameObject enemyTarget_;
	private GameObject enemyTargetBottom_;
	private GameObject moveTarget_;
	private GameObject dustEffect_;
	public List<GameObject> skillButtonList = new List<GameObject>();
	public List<ClickTag> tagButtonList = new List<ClickTag>();

	/// <summary>
	/// Update counts this down by the frame delta while it is positive, so it can end slightly
	/// below zero. Nothing in this class sets it.
	/// </summary>
	public float tagDelay_;
	/// <summary>
	/// -1 means nothing is pending. ShowWarning sets it to 1 or 0, and the next Update handles it
	/// once and resets it to -1.
	/// </summary>
	private int showWarning_ = -1;

	private void Awake()
	{
		instance = this;

		fade.gameObject.SetActive(false);
		if (null != pausePanel)
		{
			NGUITools.SetActive(pausePanel.gameObject, false);
		}

		if(null != bossBerserkerTimer)
		{
			NGUITools.SetActive(bossBerserkerTimer.transform.parent.gameObject, false);
		}

		// Labels are hidden through their parent objects so each whole group disappears. Tutorial
		// hides stage, score and coin. Normal and Hell hide the score and show the last two digits
		// of the stage index, e.g. 30205 shows "5". PvP leaves everything. Boss hides stage and
		// coin. Any other mode hides only the stage.
		if(SharedData.IsTutorial())
		{
			NGUITools.SetActive(stageLabel.transform.parent.gameObject, false);
			NGUITools.SetActive(scoreLabel.transform.parent.gameObject, false);
			NGUITools.SetActive(coinLabel.transform.parent.gameObject, false);
		}
		else if(SharedData.GetGameMode() == GameMode.Normal || SharedData.GetGameMode() == GameMode.Hell)
		{
			NGUITools.SetActive(scoreLabel.transform.parent.gameObject, false);
			stageLabel.text = ((SharedData.stageIndex % 100)).ToString();
			UpdateThemeSprite();
		}
		else if(SharedData.GetGameMode() == GameMode.PvP)
		{
		}
		else if(SharedData.GetGameMode() == GameMode.Boss)
		{
			NGUITools.SetActive(stageLabel.transform.parent.gameObject, false);
			NGUITools.SetActive(coinLabel.transform.parent.gameObject, false);
		}
		else
		{
			NGUITools.SetActive(stageLabel.transform.parent.gameObject, false);
		}
		
		AddBuffIcons();
	}

	private void Start()
	{
	}

	private void OnDestroy()
	{
		// These markers are created lazily, so any of them may still be null. instance is cleared
		// even if another object has taken over the singleton.
		if (null != enemyTarget_)
		{
			Destroy(enemyTarget_);
		}
		
		if (null != enemyTargetBottom_)
		{
			Destroy(enemyTargetBottom_);
		}
		
		if (null != moveTarget_)
		{
			Destroy(moveTarget_);
		}
		
		if (null != dustEffect_)
		{
			Destroy(dustEffect_);
		}

		instance = null;
	}

	private void Update()
	{
		if (tagDelay_ > 0f)
		{
			tagDelay_ -= Time.deltaTime;
		}
		
		if (showWarning_ != -1)
		{
			// A warning shown in Normal mode without autoplay keeps the tutorial description on
			// screen. Every other case, including a cleared warning, hides it.
			if (showWarning_ == 1 && SharedData.autoPlay == false && SharedData.GetGameMode() == GameMode.Normal)
			{
			}
			else
			{
				TutorialUI.HideDesc();
			}
			
			showWarning_ = -1;
		}
	}

	/// <summary>
	/// v is a boxed Vector3, or null to hide. The marker is created on the first call even when
	/// hiding. Unboxing throws if v holds any other type.
	/// </summary>
	public void SetMoveTarget(object v)
	{
		if (null == moveTargetPrefab)
		{
			return;
		}
		
		if (null == moveTarget_)
		{
			moveTarget_ = Instantiate(moveTargetPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		}
		
		if(v != null)
		{
			// The move marker and the enemy marker are mutually exclusive. Each method clears the
			// other only with null, which never calls back, so there is no recursion.
			SetMonsterTarget(null);
			moveTarget_.SetActive(true);
			moveTarget_.transform.position = (Vector3)v;
		}
		else
		{
			moveTarget_.SetActive(false);
		}
	}

	public void SetMonsterTarget(GameObject targetObject)
	{
		if (null == enemyTargetPrefab)
		{
			return;
		}
		
		if (null == enemyTarget_)
		{
			enemyTarget_ = Instantiate(enemyTargetPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		}

		if(null != targetObject)
		{
			SetMoveTarget(null);
			
			if (null != enemyTarget_)
			{
				enemyTarget_.SetActive(true);
				enemyTarget_.transform.parent = targetObject.transform;
				
				// The marker follows the target as its child. It sits at half the agent height but
				// never below 0.5, e.g. height 3 gives 1.5 and height 0.6 gives 0.5.
				float positionYOffset = 0.5f;
				
				NavMeshAgent agent = targetObject.GetComponent<NavMeshAgent>();
				if (null != agent)
				{
					positionYOffset = Mathf.Max(positionYOffset, agent.height * 0.5f);
				}
				
				enemyTarget_.transform.localPosition = new Vector3(0f, positionYOffset, 0f);
			}
		}
		else if (null != enemyTarget_)
		{
			enemyTarget_.SetActive(false);
		}
	}

	public void ShowDustEffect(Vector3 position)
	{
		// Created once with no parent, so the prefab's world position and rotation become its
		// local values. Turning the object off and back on makes enable-time components run again
		// at the new position, 0.5 higher than requested.
		if (null == dustEffect_)
		{
			dustEffect_ = Instantiate(dustEffectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			dustEffect_.transform.localPosition = dustEffectPrefab.transform.position;
			dustEffect_.transform.localRotation = dustEffectPrefab.transform.rotation;
		}
		
		//hack
		position.y += 0.5f;
		dustEffect_.transform.position = position;
		dustEffect_.SetActive(false);
		dustEffect_.SetActive(true);
	}
		

	/// <summary>
	/// Shows the overlay fully opaque at once without a coroutine. FadeIn then clears it from 1 to
	/// 0 over 0.5 s.
	/// </summary>
	public void FadeInNow()
	{
		fade.gameObject.SetActive(true);
		fade.alpha = 1f;
	}

	public void FadeIn()
	{
		StartCoroutine(FadeAlpha(1f, 0f, 0.5f));
	}

	public void FadeOut()
	{
		// An active overlay blocks a new fade-out. This covers a running fade-in, FadeInNow, and
		// an earlier fade-out that is still opaque.
		if (fade.gameObject.activeSelf == true)
		{
			return;
		}
		
		NGUITools.SetActive(levelClear.gameObject, false);
		fade.gameObject.SetActive(true);
		StartCoroutine(FadeAlpha(0f, 1f, 0.5f));
	}
	
	public bool IsFadeOutComplete()
	{
		return fade.gameObject.activeSelf && fade.alpha >= 1f;
	}
	
	/// <summary>
	/// Reports true whenever the overlay is active, including after a completed fade-out.
	/// </summary>
	public static bool IsFading()
	{
		if (instance == null)
		{
			return false;
		}
		
		return instance.fade.gameObject.activeSelf;
	}

	private IEnumerator FadeAlpha(float from, float to, float duration)
	{
		fade.gameObject.SetActive(true);
		
		// Uses scaled Time.time, so the fade does not progress while Time.timeScale is 0. Alpha is
		// linear, e.g. 0.25 s into a 0.5 s fade from 0 to 1 gives 0.5. The final assignment lands
		// exactly on the target.
		float startTime = Time.time;
		
		fade.alpha = from;
		
		while (Time.time - startTime < duration)
		{
			fade.alpha = Mathf.Lerp(from, to, (Time.time - startTime) / duration);
			yield return 0;
		}
		fade.alpha = to;

		// Only a fade ending at 0 hides the overlay, and only one ending at 1 notifies
		// LevelManager. Other targets leave the overlay visible with no callback.
		if (to <= 0f)
		{
			fade.gameObject.SetActive(false);
			OnFadeInComplete();
		}
		else if (to >= 1f)
		{
			LevelManager.instance.SendMessage("OnFadeOutComplete");
		}
	}

	private void OnFadeInComplete()
	{
	}

	private void OnLevelClear()
	{
		// Each outcome handler writes its result into LevelScoreData.instance before showing the
		// clear screen. None of them resets isDrawed.
		LevelScoreData.instance.isCleared = true;
		NGUITools.SetActiveSelf(levelClear.gameObject, true);
	}

	private void OnDraw()
	{
		LevelScoreData.instance.isCleared = false;
		LevelScoreData.instance.isDrawed = true;
		NGUITools.SetActiveSelf(levelClear.gameObject, true);
	}

	private void OnGameOver()
	{
		LevelScoreData.instance.isCleared = false;
		NGUITools.SetActiveSelf(levelClear.gameObject, true);
	}

	public void AddSkillButton(int skillIndex, Texture texture)
	{
		GameObject skillButton = null;
		// skillIndex is 1-based and must be at least 1. The lookup assumes buttons were added in
		// order 1, 2, 3, since new ones are appended at the list's end.
		if (skillIndex - 1 < skillButtonList.Count)
		{
			skillButton = skillButtonList[skillIndex - 1];
		}
		
		if (skillButton == null)
		{
			GameObject skillButtonPrefab = (AssetBundleLoader.Load("ui/SkillButton.prefab", typeof(GameObject))) as GameObject;
			skillButton = Instantiate(skillButtonPrefab) as GameObject;
			skillButton.transform.parent = skillButtonPivot.transform;
			// Buttons sit 190 units apart to the left, e.g. index 3 goes to x = -380.
			skillButton.transform.localPosition = new Vector3(-190f * (skillIndex - 1), 0f, 0f);
			skillButton.transform.localScale = Vector3.one;
			
			skillButtonList.Add(skillButton);
		}
		
		skillButton.SendMessage("ChangeSkillIcon", texture, SendMessageOptions.DontRequireReceiver);
		skillButton.SendMessage("SetSkillIndex", skillIndex, SendMessageOptions.DontRequireReceiver);
		
		// disable skill button for operation tutorial
		if (FriendManager.instance.IsTutorialPlaying(TUTORIAL_STEP.STAGE))
		{
			skillButton.SetActive(false);
		}
	}
	
	public void ClearSkillButton()
	{
		foreach (GameObject button in skillButtonList)
		{
			// Destroy takes effect later in the frame, but the list is emptied now, so
			// GetSkillCount returns 0 at once.
			Destroy(button);
		}
		
		skillButtonList.Clear();
	}

	public int GetSkillCount()
	{
		return skillButtonList.Count;
	}

	public void AddBuffIcons()
	{
		// A pending PvP retry item choice is moved into itemInfo once and then marked consumed
		// with -1.
		if (SharedData.pvpRetryItemInfo != -1)
		{
			SharedData.itemInfo = SharedData.pvpRetryItemInfo;
			SharedData.pvpRetryItemInfo = -1;
		}
		
		int randomItem = FriendManager.instance.myData.randomitemid;
		if (SharedData.GetGameMode() == GameMode.PvP)
		{
			randomItem = FriendManager.instance.myData.pvprandomitemid;
		}
		if (SharedData.GetGameMode() == GameMode.Boss)
		{
			randomItem = FriendManager.instance.myData.bossrandomitemid;
		}
		
		// Icons fill slots in order of appearance, so a missing buff leaves no gap. Random item
		// ids only add attack, defense and heal icons.
		int buffIndex = 0;
		if (SharedData.CheckItemInfo(ONESHOT_ITEM_TYPE.ATK_5) || randomItem == 2 || randomItem == 102)
		{
			AddBuffIcon(buffIndex++, "ico_buff1");
		}

		if (SharedData.CheckItemInfo(ONESHOT_ITEM_TYPE.DEF_5) || randomItem == 1 || randomItem == 101)
		{
			AddBuffIcon(buffIndex++, "ico_buff2");
		}

		if (SharedData.CheckItemInfo(ONESHOT_ITEM_TYPE.SUMMON))
		{
			AddBuffIcon(buffIndex++, "ico_buff3");
		}

		if (SharedData.CheckItemInfo(ONESHOT_ITEM_TYPE.HEAL_10) || randomItem == 3 || randomItem == 103)
		{
			AddBuffIcon(buffIndex++, "ico_buff4");
		}

		if(SharedData.exp_boosted && SharedData.GetGameMode() != GameMode.Survivor && SharedData.GetGameMode() != GameMode.Boss && SharedData.GetGameMode() != GameMode.PvP)
		{
			AddBuffIcon(buffIndex++, "ico_buff5_exp");
		}

		if(SharedData.CheckItemInfo(ONESHOT_ITEM_TYPE.AUTOPLAY))
		{
			AddBuffIcon(buffIndex++, "ico_buff6");
		}

		if(SharedData.CheckItemInfo(ONESHOT_ITEM_TYPE.AUTOSKILL))
		{
			AddBuffIcon(buffIndex++, "ico_buff7");
		}
	}

	private void AddBuffIcon(int index, string spriteName)
	{
		GameObject buffPrefab = (AssetBundleLoader.Load("ui/buffIcon.prefab", typeof(GameObject))) as GameObject;
		GameObject buffIcon = Instantiate(buffPrefab) as GameObject;
		buffIcon.transform.parent = buffIconPivot.transform;
		// Three icons per row, 80 units apart, e.g. index 4 lands at (80, -80).
		buffIcon.transform.localPosition = new Vector3((index % 3) * 80f, (index / 3) * -80f, 0f);
		buffIcon.transform.localScale = new Vector3(74f, 74f, 1f);
		
		UISprite sprite = buffIcon.GetComponent<UISprite>();
		sprite.spriteName = spriteName;
	}

	public void AddTagButton(int tagIndex, int characterId)
	{
		GameObject tagButtonPrefab = (AssetBundleLoader.Load("ui/TagButton.prefab", typeof(GameObject))) as GameObject;
		GameObject tagButton = Instantiate(tagButtonPrefab) as GameObject;
		ClickTag clickTag = tagButton.GetComponent<ClickTag>();
		tagButton.transform.parent = tagButtonPivot.transform;
		// Tag buttons stack downward 126 units apart. They are appended, so later calls that use
		// tagIndex as a list position expect buttons added as 0, 1, 2.
		tagButton.transform.localPosition = new Vector3(0f, -126f * tagIndex, 0f);
		tagButton.transform.localScale = Vector3.one;
		tagButtonList.Add(clickTag);
		
		clickTag.ChangeTagButton(characterId);
		clickTag.SetTagIndex(tagIndex);
	}

	public void ChangeTextureAndHeal(int tagIndex, int characterId, float hpRate)
	{
		tagButtonList[tagIndex].ChangeTagButton(characterId);
		tagButtonList[tagIndex].StartCool(hpRate);
	}

	public void UpdateTagHPbar(int tagIndex, float hpRate)
	{
		tagButtonList[tagIndex].SetHPRate(hpRate);
	}
	
	public void AddTagHPbar(int tagIndex, float addRate)
	{
		tagButtonList[tagIndex].AddHPRate(addRate);
	}

	private bool IsTagEnabled()
	{
		foreach (ClickTag tag in tagButtonList)
		{
			if (tag.IsEnabled())
			{
				return true;
			}
		}
		
		return false;
	}

	public void UpdateSkillCooltime(int skillIndex, float delta)
	{
		// Only the upper bound is checked, so skillIndex must still be at least 1.
		if (skillIndex - 1 >= skillButtonList.Count)
		{
			return;
		}
			
		skillButtonList[skillIndex - 1].SendMessage("UpdateSkillCooltime", delta, SendMessageOptions.DontRequireReceiver);
	}

	public void SetScore(int score)
	{
		// The score is shown only in Survivor and Boss modes. The static caption is placed 4 units
		// left of the printed score text, e.g. a label at x 200 that is 60 wide puts it at 136.
		if(SharedData.GetGameMode() != GameMode.Survivor && SharedData.GetGameMode() != GameMode.Boss)
			return;
		scoreLabel.text = CommonUtil.GetNumFromLanguage(score);
		Vector2 labelSize = CommonUtil.CalculatePrintedSize(scoreLabel);
		scoreStaticLabel.transform.localPosition = new Vector3(scoreLabel.transform.localPosition.x - labelSize.x - 4f, 0, 0);
	}

	public void SetCoin(int coin)
	{
		coinLabel.text = CommonUtil.GetNumFromLanguage(coin);
	}

	public void SetTimer(float timer)
	{
		// Negative times are clamped to 0:00. For example, 125.7 s gives 2 minutes and 5 seconds,
		// shown as "2:05".
		if (timer < 0f)
		{
			timer = 0f;
		}
		
		int min = Mathf.FloorToInt(timer / 60f);
		int sec = ((int)timer) % 60;
		timerLabel.text = min.ToString() + ":" + string.Format("{0:00}", sec);
	}

	public void SetCameraDesc(bool enabled)
	{
		if (cameraDescLabel == null)
		{
			return;
		}

		cameraDescLabel.gameObject.SetActive(enabled);
	}

	public void ShowBossHPBar(AI ai)
	{
		// Survivor mode has its own boss bar; every other mode uses bossHPBar.
		if(SharedData.GetGameMode() != GameMode.Survivor)
		{
			NGUITools.SetActive(bossHPBar.gameObject, true);
			bossHPBar.Link(ai);
		}
		else
		{
			NGUITools.SetActive(survivalBossHPBar.gameObject, true);
			survivalBossHPBar.Link(ai);
		}
	}

	public  void ShowBossWeeklyTimeBar()
	{
		if(SharedData.GetGameMode() == GameMode.Boss)
		{
			NGUITools.SetActive(bossWeeklyTimeBar.gameObject, true);
		}
	}

	public void ShowBossBerserkerTimer()
	{
		NGUITools.SetActive(bossBerserkerTimer.gameObject, true);
	}

	public void ShowRoundPanel(int round)
	{
		NGUITools.SetActive(roundPanel.gameObject, true);
		roundPanel.Show(round);
	}

	public void ShowStartPanel()
	{
		if(!SharedData.IsTutorial())
		{
			PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb("Battles/Start of Battle");
			NGUITools.SetActive(startPanel.gameObject, true);
			startPanel.Show();
		}
	}

	public void ShowPowerUpPanel()
	{
		NGUITools.SetActive(powerUpPanel.gameObject, true);
		powerUpPanel.Show();
	}
	
	public void ShowChangeBossPhase(string messageID)
	{
		NGUITools.SetActive(changeBossPhasePanel.gameObject, true);
		changeBossPhasePanel.Show(Localization.Localize(messageID));
	}

	public void ShowPVPRoundPanel()
	{
		NGUITools.SetActive(roundPanel.gameObject, true);
		roundPanel.Show();
	}

	public void PauseGame(bool pause)
	{
		// Once the game is over, pause and resume are ignored. A time scale of 0 also stops the
		// score timers and any running fade.
		if (LevelManager.instance.IsGameOver())
		{
			return;
		}
		
		if (pause)
		{
			Time.timeScale = 0f;
		}
		else
		{
			Time.timeScale = 1f;
		}
		
		NGUITools.SetActive(pausePanel.gameObject, pause);

		// The chat preview comes back only on resume, and never in PvP.
		ChatUI.ShowPreview(!pause && !(SharedData.GetGameMode() == GameMode.PvP));
	}

	public void SendSummonStart(float timer)
	{
		summonButton.SendMessage("SummonStart", timer, SendMessageOptions.DontRequireReceiver);
	}

	public void SendSummonEnd()
	{
		summonButton.SendMessage("SummonEnd", SendMessageOptions.DontRequireReceiver);
	}

	public void ShowWarning(bool isWarning)
	{
		foreach (ClickTag tag in tagButtonList)
		{
			if (isWarning == true)
			{
				AI ai = LevelManager.instance.GetDeckPlayerAI(tag.index);
				// The tag warning shows only while HP is above half. Integer math floors the
				// threshold, e.g. maxhp 101 gives 50, so hp 51 warns.
				if (ai.status.hp > (ai.status.maxhp * 5 / 10))
				{
					tag.ShowWarning(true);
				}
				else
				{
					tag.ShowWarning(false);
				}
			}
			else
			{
				tag.ShowWarning(false);
			}
		}
		
		warningSprite.gameObject.SetActive(isWarning);
		
		if (isWarning == true)
		{
			showWarning_ = 1;
		}
		else
		{
			showWarning_ = 0;
		}
	}
	
	private void OnApplicationPause(bool pause)
	{
		// Going to the background pauses the game unless a tutorial, PvP, a fade, an existing
		// pause or a progress screen is in the way. Returning to the foreground never resumes.
		if (SharedData.IsTutorial() || SharedData.GetGameMode() == GameMode.PvP)
		{
			return;
		}

		if (TutorialUI.IsPlaying() == true)
		{
			return;
		}
		if (IsFading() == true)
		{
			return;
		}
		
		if (Time.timeScale <= 0f)
		{
			return;
		}
		
		if (ProgressUI.IsVisible() == true)
		{
			return;
		}

		if (pause)
		{
			PauseGame(true);
		}
	}

	//Hack
	private void UpdateThemeSprite()
	{
		// Themes 1 to 6 get their own icon. Any other theme hides the whole stage label group.
		int theme = SharedData.stageIndex / 10000;
		
		switch( theme )
		{
		case 1: CommonUtil.SetSprite(themeSprite, "ico_nature", 1f); break;
		case 2: CommonUtil.SetSprite(themeSprite, "ico_swamp", 1f); break;
		case 3: CommonUtil.SetSprite(themeSprite, "ico_darkness", 1f); break;
		case 4: CommonUtil.SetSprite(themeSprite, "ico_flame", 1f); break;
		case 5: CommonUtil.SetSprite(themeSprite, "ico_star", 1f); break;
		case 6: CommonUtil.SetSprite(themeSprite, "ico_hero2", 1f); break;
		default: NGUITools.SetActive(stageLabel.transform.parent.gameObject, false); break;
		}
	}

	void SetBubblePosition(GameObject obj)
	{
		Vector3 pos = obj.transform.position;
		// Layer 10 is treated as the HUD camera's layer. The viewport point it returns runs from 0
		// to 1 across the screen.
		Camera hudCamera = NGUITools.FindCameraForLayer(10);
		pos = hudCamera.WorldToViewportPoint(pos);
		TooltipUI.SetBubblePosition(pos);
	}
	
	void MoveArrowToSummon()
	{
		Vector3 pos = summonButton.transform.position;
		Camera hudCamera = NGUITools.FindCameraForLayer(10);
		pos = hudCamera.WorldToViewportPoint(pos);
		TutorialUI.SetArrowPosition(pos);
	}
	
	void MoveArrowToAuto()
	{
		Vector3 pos = autoButton.transform.position;
		Camera hudCamera = NGUITools.FindCameraForLayer(10);
		pos = hudCamera.WorldToViewportPoint(pos);
		TutorialUI.SetArrowPosition(pos);
	}
	
	private void onAutoplayTutorialEnd()
	{
		// Presses the auto button by sending it the same OnClick message a tap would.
		autoButton.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}

	public void ShowBottomTarget(Vector3 pos)
	{
		if (null == enemyTargetBottom_)
		{
			enemyTargetBottom_ = Instantiate(enemyTargetBottomPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		}

		enemyTargetBottom_.SetActive(true);
		// The marker is drawn just above the ground at the given x and z. If the object overload
		// had parented it earlier, it stays parented and this sets its world position.
		enemyTargetBottom_.transform.position = new Vector3(pos.x, 0.05f, pos.z);
	}
	
	public void ShowBottomTarget(GameObject obj)
	{
		if (null == enemyTargetBottom_)
		{
			enemyTargetBottom_ = Instantiate(enemyTargetBottomPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		}
		
		enemyTargetBottom_.SetActive(true);
		// The marker follows obj as its child at obj's own origin.
		enemyTargetBottom_.transform.parent = obj.transform;
		enemyTargetBottom_.transform.localPosition = Vector3.zero;
	}

	public void HideBottomTarget()
	{
		if (null != enemyTargetBottom_)
		{
			enemyTargetBottom_.SetActive(false);
		}
	}

	public void ToggleHUD()
	{
		if (null != hudMainCamera)
		{
			// Flips the HUD camera object, so two calls restore the original state.
			hudMainCamera.SetActive(!hudMainCamera.activeSelf);
		}
	}

	public bool IsHUDEnabled()
	{
		if (null == hudMainCamera)
		{
			return false;
		}

		return hudMainCamera.activeSelf;
	}
}
