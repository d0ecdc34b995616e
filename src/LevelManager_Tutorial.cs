// levelmanager for tutorial game

using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Runs a scripted tutorial level. OnStepStart records each step from TutorialData and sets input
/// locks, time scale, collision and arrows for it. UpdateTutorial then polls every frame and moves
/// to the next step once its condition holds. OnStepEnd performs the action the player was prompted
/// for.
/// </summary>
public class LevelManager_Tutorial : LevelManager
{
	/// <summary>
	/// Current step number. OnStepStart sets it, and UpdateTutorial and OnLoadLevelComplete
	/// increment it. It is compared against STEP values and also against raw numbers such as 11,
	/// 13, 18, 25 and 26.
	/// </summary>
	private int tutorialStep_;
	/// <summary>
	/// Target chosen by FindClosestTarget. KillMonster and several step checks read it later, so
	/// whichever target was picked last is the one acted on.
	/// </summary>
	private AI targetAI_;
	/// <summary>
	/// Filled only through AddEnemyPvPAI.
	/// </summary>
	private List<AI> enemyAIList = new List<AI>();
	/// <summary>
	/// Closest living monster picked by SetNextMonsterTarget. It is cleared while the player's own
	/// target is alive.
	/// </summary>
	private AI nextTargetAI_;
	/// <summary>
	/// Set on each level load after the first. UpdateTutorial consumes it so the later step
	/// branches are skipped for one frame.
	/// </summary>
	private bool isLevelStarted_;
	private bool isHPwarning_;
	/// <summary>
	/// Latches once the step 26 target is seen dead. After that, step 26 keeps retargeting the
	/// closest monster every frame.
	/// </summary>
	private bool isBossDead_;


	/// <summary>
	/// Values are tutorial step numbers. Steps that are not listed fall through to
	/// TutorialActionStart, or are matched by number inside UpdateTutorial.
	/// </summary>
	private enum STEP
	{
		OPEN = 1,
		FIRST_ATTACK_MOVE = 6,
		SHORT_ATTACK = 7,
		SUCCESS_1 = 9,
		LEVEL_UP = 12,
		GUIDE_MOVE_2 = 14,
		MIDDLE_BOSS = 15,
		SKILL_OPEN = 16,

		BOSS_PVP_READY = 19,
		BOSS_PVP_1 = 20,
		BOSS_PVP_TAG = 21,
		BOSS_PVP_2 = 23,
		FRIEND_TAG_READY =24,
		FRIEND_TAG = 25,
		SUCCESS_2 = 26,
		REWARD = 28,
	}


// Mono Func

	protected override void Start()
	{
		base.Start();

		// The summon button stays hidden until OpenFriend shows it during the FRIEND_TAG step.
		LevelUIManager.instance.summonButton.SetActive(false);
		LevelUIManager.instance.autoButton.SetActive(false);
		LevelUIManager.instance.pauseButton.SetActive(false);

		FriendManager.instance.SetTutorialPlay(TUTORIAL_STEP.STAGE);

		NMLog.TutorialFlow(1);
	}

	void OnDestroy()
	{
		NMLog.TutorialFlow(9);
	}

	/// <summary>
	/// Called from Update on every frame without a fade, before the updateEnabled_ check, so it
	/// keeps polling after the round logic stops. A branch that advances the step increments
	/// tutorialStep_, shows that step and returns.
	/// </summary>
	void UpdateTutorial()
	{
		// Step 0 is the value before any step has been recorded. This branch shows step 1, hides
		// the first skill button and sets 16, a value no branch here matches, so it runs once.
		if (tutorialStep_ == 0)
		{
			EnableTagButtons(false);
			TutorialUI.Show(1, gameObject);
			LevelUIManager.instance.skillButtonList[0].SetActive(false);
			tutorialStep_ = 16;
		}
		else if (tutorialStep_ == (int)STEP.FIRST_ATTACK_MOVE)
		{
			// first attack check
			if (GetMyPlayer().transform.localPosition.x > 2f)
			{
				// Once the player passes x 2, they cannot go past x 7. Step 7 is shown when the
				// closest target is within 3 units.
				LimitPosition(GetMyPlayer(), 7f);
				GameObject monster = GetMyPlayerAI().FindClosestTarget();
				targetAI_ = monster.GetComponentInChildren<AI>();
				float dist = Vector3.Distance(GetMyPlayer().transform.position, targetAI_.transform.position);
				if (dist <= 3f)
				{
					TutorialUI.Show((int)STEP.SHORT_ATTACK, gameObject);
				}
			}
		}
		else if (isLevelStarted_)
		{
			// Consumes the level-start flag, so no step check runs on the first frame after a
			// load.
			isLevelStarted_ = false;
		}
		// end tutorial step 11
		else if (tutorialStep_ == 11)
		{
			// Step 11 waits for the player's level to exceed 1. Until then the player is held at x
			// -5 or lower, so a player at x -3 is moved back to -5.
			if (GetMyPlayerAI().status.level > 1)
			{
				tutorialStep_++;
				TutorialUI.Show(tutorialStep_, gameObject);
				return;
			}
			else
			{
				LimitPosition(GetMyPlayer(), -5f);
			}
		}
		else if (tutorialStep_ == 13)
		{
			// Step 13 advances to 14 once the tracked target has bossType 1. Until then it
			// re-picks the closest target each frame and holds the player at x -5 or lower while
			// that target is not the boss.
			if (targetAI_ != null && targetAI_.data.bossType == 1)
			{
				if (targetAI_.data.bossType == 1)
				{
					tutorialStep_++;
					TutorialUI.Show(tutorialStep_, gameObject);
					return;
				}
				else
				{
					LimitPosition(GetMyPlayer(), -5f);
				}
			}
			else
			{
				GameObject monster = GetMyPlayerAI().FindClosestTarget();
				targetAI_ = monster.GetComponentInChildren<AI>();
				if (targetAI_ != null && targetAI_.data.bossType != 1)
				{
					LimitPosition(GetMyPlayer(), -5f);
				}
			}
		}
		else if (tutorialStep_ == (int)STEP.GUIDE_MOVE_2)
		{
			// After the player crosses x 0, both the player and the closest monster are held at x
			// 2 or lower, which forces them together. Within 3 units, step 15 is shown.
			if (GetMyPlayer().transform.localPosition.x > 0f)
			{
				LimitPosition(GetMyPlayer(), 2f);
				GameObject monster = GetMyPlayerAI().FindClosestTarget();
				LimitPosition(monster, 2f); 
				targetAI_ = monster.GetComponentInChildren<AI>();
				float dist = Vector3.Distance(GetMyPlayer().transform.position, targetAI_.transform.position);
				if (dist <= 3f)
				{
					TutorialUI.Show(15, gameObject);
				}
			}
		}
		else if (tutorialStep_ == 18)
		{
			// While the target lives, the player and the closest monster are held at x 3 or lower.
			// After the target dies, the step advances to 19 once the player walks past x 4.
			if (targetAI_.IsDead())
			{
				if (GetMyPlayer().transform.localPosition.x > 4f)
				{
					tutorialStep_++;
					TutorialUI.Show(tutorialStep_, gameObject);
					return;
				}
			}
			else
			{
				LimitPosition(GetMyPlayer(), 3f);
				LimitPosition(GetMyPlayerAI().FindClosestTarget(), 3f);
			}
		}
		else if (tutorialStep_ == (int)STEP.BOSS_PVP_1)
		{
			// Step 20 advances to BOSS_PVP_TAG, and step 23 advances to FRIEND_TAG_READY, when
			// IsHPWarning returns true for their respective arguments.
			if (GetMyPlayerAI().IsHPWarning(5))
			{
				tutorialStep_++;
				TutorialUI.Show(tutorialStep_, gameObject);
				return;
			}
		}
		else if (tutorialStep_ == (int)STEP.BOSS_PVP_2)
		{
			if (GetMyPlayerAI().IsHPWarning(7))
			{
				tutorialStep_++;
				TutorialUI.Show(tutorialStep_, gameObject);
				return;
			}
		}
		else if (tutorialStep_ == 26)
		{

			// Only the first frame that sees the target dead sets the latch. Every other frame
			// retargets the closest monster and sends SetTarget to the player's states.
			if (targetAI_ != null && targetAI_.IsDead() &&  !isBossDead_)
			{
				isBossDead_ = true;
			}
			else
			{
				GameObject monster = GetMyPlayerAI().FindClosestTarget();
				if(monster != null)
				{
					targetAI_ = monster.GetComponentInChildren<AI>();
					SendMessageToState("SetTarget", monster);
				}
			}

			// During step 26 the summon's hp is raised back to 100 every frame, so 40 becomes 100.
			AI summon = GetSummonAI();
			if (summon != null)
			{
				if (summon.status.hp < 100)
					summon.status.hp = 100;
			}
		}
		else if (tutorialStep_ == 25)
		{
			// During step 25 a bossType 2 target cannot drop below half its maxhp. With the 800
			// set at BOSS_PVP_READY, that floor is 400.
			if (targetAI_ != null && targetAI_.data.bossType == 2 &&  targetAI_.status.hp < targetAI_.status.maxhp / 2)
			{
				targetAI_.status.hp = targetAI_.status.maxhp / 2;
			}
		}

		
	}

	/// <summary>
	/// Clamps only the upper bound of local x and leaves y and z alone. A null object is ignored.
	/// With a limit of 7, x 9 becomes 7 and x 5 is unchanged.
	/// </summary>
	void LimitPosition(GameObject obj, float x)
	{
		if (null == obj)
			return;
		if (obj.transform.localPosition.x > x)
		{
			Vector3 pos = obj.transform.localPosition;
			pos.x = x;
			obj.transform.localPosition = pos;
		}
	}
	protected override void Update()
	{
		// Everything is skipped during a fade, including the tutorial polling.
		if (LevelUIManager.IsFading())
			return;

		// default tutorial flow
		UpdateTutorial();

		// after tutorial flow
		if (updateEnabled_ == false)
			return;

		// Refreshed each frame because SetNextMonsterTarget iterates this list.
		_monsterAIList = LevelRoundData.instance.GetMobAIList();
		if (LevelRoundData.instance.IsAllKeyMonsterDead() && LevelRoundData.instance.IsMobRegenEnded())
		{
			// Cleared so that round completion is handled once. On a non-final level the door
			// opens, and at step 8 the SUCCESS_1 step is shown. On the final level the game ends
			// and tutorial collision is re-enabled.
			updateEnabled_ = false;
			if (!IsFinalLevel())
			{
				StartCoroutine("OpenDoor");
				if (tutorialStep_ == 8)
				{
					TutorialUI.Show(9, gameObject);
				}
			}
			else
			{
				isGameOver_ = true;
				LevelUIManager.instance.SendMessage("OnLevelClear");

				TutorialUI.instance.EnableCollision(true);
			}
		}
	}

	public override bool IsUpdateEnabled()
	{
		return updateEnabled_;
	}

	protected override void OnLoadLevelComplete()
	{
		base.OnLoadLevelComplete();

		// From the second load onward, each load advances the step by one, skips one polling frame
		// and hides the first skill button again.
		if (tutorialStep_ > 1)
		{
			isLevelStarted_ = true;
			tutorialStep_++;
			LevelUIManager.instance.skillButtonList[0].SetActive(false);
		}
	}

	public override void NextLevel()
	{
		base.NextLevel();
		NMLog.TutorialFlow(4);
	}


// Tutorial Order Actions

	void TutorialActionStart(TutorialData data)
	{
		// Reached from OnStepStart for steps without their own case. It prepares the prompt for
		// the action type: free move unlocks input, and the move and attack types lock input and
		// mark data.target. SKILL clicks the first skill button and shows the next step 0.5 s
		// later. The tag types point the arrow at a button, and FRIEND_TAG also freezes time.
		LevelUIManager.instance.HideBottomTarget();
		Debug.Log("TutorialActionStart data.action = " + data.action);
		switch (data.action)
		{
			case TUTORIAL_TYPE.FREE_MOVE:
				LockUserInput(false);
				TutorialUI.instance.EnableCollision(true);
				break;
			case TUTORIAL_TYPE.MOVE:
			case TUTORIAL_TYPE.MOVE_DRAG:
			case TUTORIAL_TYPE.ATTACK:
			case TUTORIAL_TYPE.ATTACK_BOX:
				LockUserInput(true);
				LevelUIManager.instance.ShowBottomTarget(data.target);
				break;
			case TUTORIAL_TYPE.SKILL:
				NMLog.TutorialFlow(6);
				LevelUIManager.instance.skillButtonList[0].SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				StartCoroutine("WaitRoutineDelay", 0.5f);
				break;
			case TUTORIAL_TYPE.TAG:
				LockUserInput(true);
				EnableTagButtons(true);
				MoveArrowToTag();
				break;
			case TUTORIAL_TYPE.FRIEND_TAG:
				PauseGame(true);
				LockUserInput(true);
				EnableTagButtons(true);
				MoveArrowToSummon();
				break;
		}
	}

	void TutorialActionEnd(TutorialData data)
	{
		Debug.Log("TutorialActionEnd data.action = " + data.action);
		// Steps with no action only log.
		if (TUTORIAL_TYPE.NONE == data.action)
			return;

		LevelUIManager.instance.HideBottomTarget();

		switch (data.action)
		{
			case TUTORIAL_TYPE.MOVE:
				NMLog.TutorialFlow(2);
				LockUserInput(true);
				MoveMyPlayer(data.target);
				StartCoroutine("WaitRoutineDelay", 0.85f);
				break;
			case TUTORIAL_TYPE.MOVE_DRAG:
				LockUserInput(true);
				// The player is moved 5 units right of the marked target.
				data.target.x += 5f;
				MoveMyPlayer(data.target);
				StartCoroutine("WaitRoutine", data.next);
				break;
			case TUTORIAL_TYPE.ATTACK:
				NMLog.TutorialFlow(3);
				LockUserInput(true);
				LevelUIManager.instance.HideBottomTarget();
				AttackMonster();
				TutorialUI.InputLock();

				// Step 7 kills at 0.9 s and shows the next step at 0.8 s, while other attacks use
				// 2 s and 1.8 s. In both cases the next step appears just before the forced kill.
				if (7f == data.step)
				{
					StartCoroutine("KillMonster", 0.9f);
					StartCoroutine("WaitRoutineDelay", 0.8f);
				}
				else
				{
					StartCoroutine("KillMonster", 2f);
					StartCoroutine("WaitRoutineDelay", 1.8f);
				}
				break;
			case TUTORIAL_TYPE.ATTACK_BOX:
				LockUserInput(true);
				AttackMonster();
				// The kill delay matches WaitRoutine's fixed 1.1 s before data.next is shown.
				StartCoroutine("KillMonster", 1.1f);
				StartCoroutine("WaitRoutine", data.next);
				break;
			case TUTORIAL_TYPE.SKILL:
				LockUserInput(true);
				GetMyPlayerAI().UseSkill(1);
				// WaitForSeconds uses scaled time, so the coroutine would never finish if the time
				// scale were left at 0.
				Time.timeScale = 1f;
				StartCoroutine("WaitRoutine", data.next);
				TutorialUI.InputLock();
				break;
			case TUTORIAL_TYPE.TAG:
			case TUTORIAL_TYPE.FRIEND_TAG:
				NMLog.TutorialFlow(7);
				LockUserInput(true);
				TagPlayer(0);
				PauseGame(false);
				StartCoroutine("WaitRoutine", data.next);
				AttackMonster();
				EnableTagButtons(false);
				break;
		}
	}

	void TutorialActionUpdate()
	{
		LevelUIManager.instance.HideBottomTarget();
	}


	/// <summary>
	/// Spawns an effect beside the skill button. After 0.5 s of scaled time it shows the button and
	/// points the arrow at it.
	/// </summary>
	IEnumerator OpenSkill(TutorialData data)
	{
		// effect
		GameObject effect = Instantiate(Resources.Load("tutorial/tutorial_skill_ui_start", typeof(GameObject))) as GameObject;
		effect.transform.parent = LevelUIManager.instance.skillButtonList[0].transform.parent;
		effect.transform.localPosition = Vector3.zero;
		effect.transform.localScale = new Vector3(120f, 120f, 1f);

		yield return new WaitForSeconds(0.5f);
		LevelUIManager.instance.skillButtonList[0].SetActive(true);
		TutorialUI.instance.arrow.gameObject.SetActive(true);
		MoveArrowToSkill();
	}

	/// <summary>
	/// Reveals the summon button with an effect, locks input, then points the arrow and freezes
	/// time. The freeze comes last so that the two scaled waits can complete. Time stays frozen
	/// until a tag action calls PauseGame(false).
	/// </summary>
	IEnumerator OpenFriend(TutorialData data)
	{
		// effect
		GameObject effect = Instantiate(Resources.Load("tutorial/tutorial_ch_ui_start", typeof(GameObject))) as GameObject;
		effect.transform.parent = LevelUIManager.instance.summonButton.transform.parent;
		effect.transform.localPosition = new Vector3(-104,353,1);
		effect.transform.localScale = new Vector3(110f, 110f, 1f);

		yield return new WaitForSeconds(0.25f);
		LevelUIManager.instance.summonButton.SetActive(true);

		LockUserInput(true);

		yield return new WaitForSeconds(0.4f);

		TutorialUI.instance.arrow.gameObject.SetActive(true);
		MoveArrowToSummon();

		PauseGame(true);
	}

	public override AI[] GetEnemyAIList()
	{
		// Returns a new array on each call.
		return enemyAIList.ToArray();
	}
	
	public override void AddEnemyPvPAI(AI _ai)
	{
		enemyAIList.Add(_ai);
	}

	/// <summary>
	/// Started at SUCCESS_2. It summons the party and then targets the closest monster 0.2 s later.
	/// </summary>
	IEnumerator OnSummonParty()
	{
		NMLog.TutorialFlow(8);
		LevelManager.instance.SummonParty();
		yield return new WaitForSeconds(0.2f);
		AttackMonster();
	}

	void OnStepStart(TutorialData data)
	{
		tutorialStep_ = data.step;
		Debug.Log("LevelManager Tuto OnStepStart = " + tutorialStep_);
		switch ((STEP)data.step) 
		{
			case STEP.GUIDE_MOVE_2:
				LockUserInput(false);
				TutorialUI.instance.EnableCollision(true);
				TutorialUI.instance.guideArrow.SetActive(true);
				break;
			case STEP.SHORT_ATTACK:
				LockUserInput(true);
				TutorialUI.instance.EnableCollision(true);
				TutorialUI.instance.guideArrow.SetActive(false);
				
				GameObject enemy= GetMyPlayerAI().FindClosestTarget();
				// Converts the enemy's world position to viewport coordinates for the arrow.
				Vector3 pos = Camera.main.WorldToViewportPoint(enemy.transform.position);
				TutorialUI.instance.arrow.gameObject.SetActive(true);
				TutorialUI.SetArrowPosition(pos);
				break;

			case STEP.LEVEL_UP:
				LockUserInput(true);
				TutorialUI.instance.EnableCollision(false);

				break;

			case STEP.BOSS_PVP_2:
				LockUserInput(false);
				TutorialUI.instance.EnableCollision(true);
				LevelUIManager.instance.skillButtonList[0].SetActive(true);
				break;
			case STEP.SKILL_OPEN:
				StartCoroutine("OpenSkill", data);
				break;

			case STEP.FIRST_ATTACK_MOVE:
				PauseGame(false);
				LockUserInput(false);
				TutorialUI.instance.EnableCollision(true);
				TutorialUI.instance.guideArrow.SetActive(true);
				break;

			case STEP.OPEN:
			case STEP.SUCCESS_1:
			case STEP.MIDDLE_BOSS:
				LockUserInput(true);
				TutorialUI.instance.guideArrow.SetActive(false);
				break;

			// Only the first bossType 2 monster found gets 800 max hp and full health. Time is
			// then frozen.
			case STEP.BOSS_PVP_READY:
				foreach (AI ai in GetMonsterAIList())
				{
					if (ai.data.bossType == 2)
					{
						ai.status.maxhp = 800;
						ai.status.hp = ai.status.maxhp;
						break;
					}
				}
				PauseGame(true);
				LockUserInput(true);
				break;

			case STEP.BOSS_PVP_TAG:
			case STEP.FRIEND_TAG_READY:
				PauseGame(true);
				LockUserInput(true);
				LevelUIManager.instance.skillButtonList[0].SetActive(true);
				break;

			case STEP.FRIEND_TAG:
				StartCoroutine("OpenFriend", data);
				break;
			case STEP.SUCCESS_2:
				PauseGame(false);
				LockUserInput(true);
				TutorialUI.instance.EnableCollision(false);
				StartCoroutine("OnSummonParty");
				break;
			case STEP.REWARD:
				LockUserInput(false);
				TutorialUI.instance.EnableCollision(true);
				break;
			default:
				TutorialActionStart(data);
				break;
		}		
	}

	/// <summary>
	/// The ready and success steps unfreeze time and return control to the player. The FRIEND_TAG
	/// end locks input. Other steps perform their action in TutorialActionEnd.
	/// </summary>
	void OnStepEnd(TutorialData data)
	{
		Debug.Log("LevelManager Tuto OnStepEnd = " + data.step);
		switch (data.step)
		{
			case (int)STEP.FRIEND_TAG:
				TutorialUI.instance.EnableCollision(false);
				LockUserInput(true);
				break;
			case (int)STEP.FRIEND_TAG_READY:
			case (int)STEP.SUCCESS_1:
			case (int)STEP.BOSS_PVP_READY:
				PauseGame(false);
				TutorialUI.instance.EnableCollision(true);
				LockUserInput(false);
				break;
			default:
				TutorialActionEnd(data);
				break;
		}
	}

	/// <summary>
	/// While the player's target is alive, it hides the marker and clears the next target.
	/// Otherwise it keeps a living next target or picks a new one, then shows the arrow over it, or
	/// hides the tutorial UI when there is none.
	/// </summary>
	void UpdateNextTarget()
	{
		AI currTargetAI = null;
		if (null != GetMyPlayerAI()._targetObject)
		{
			currTargetAI = GetMyPlayerAI()._targetObject.GetComponentInChildren<AI>();
		}

		if (null != currTargetAI && currTargetAI.IsDead() == false)
		{ 
			LevelUIManager.instance.HideBottomTarget(); 
			nextTargetAI_ = null;
		}
		else
		{
			if (null == nextTargetAI_ || nextTargetAI_.IsDead())
			{
				SetNextMonsterTarget();
			}
		}

		if (null != nextTargetAI_ && nextTargetAI_.IsDead() == false)
		{
			TutorialUI.ShowArrow(nextTargetAI_.GetPosition());
		}
		else
		{
			TutorialUI.Hide();
		}
	}



	void SendMessageToState(string msg, object value = null)
	{
		// Passing true includes inactive FreeMove components. A bool argument is boxed, so false
		// is still sent as a value.
		FreeMove[] states = GetMyPlayerAI().GetComponentsInChildren<FreeMove>(true);
		foreach (FreeMove state in states)
		{
			if (value != null)
			{
				state.SendMessage(msg, value);
			}
			else
			{
				state.SendMessage(msg);
			}
		}
	}

	void LockUserInput(bool bLock)
	{
		SendMessageToState("LockUserInput", bLock);
	}

	void MoveArrowToSkill()
	{
		Vector3 pos = LevelUIManager.instance.skillButtonList[0].transform.position;
		// Uses the NGUI camera for layer 10 to turn the button's world position into viewport
		// coordinates for the arrow.
		Camera cam = NGUITools.FindCameraForLayer(10);
		pos = cam.WorldToViewportPoint(pos);
		TutorialUI.SetArrowPosition(pos);
	}

	void MoveArrowToSummon()
	{
		Vector3 pos = LevelUIManager.instance.summonButton.transform.position;
		Camera cam = NGUITools.FindCameraForLayer(10);
		pos = cam.WorldToViewportPoint(pos);
		TutorialUI.SetArrowPosition(pos);
	}

	void MoveArrowToTag()
	{
		TutorialUI.instance.arrow.gameObject.SetActive(true);
		Vector3 pos = LevelUIManager.instance.tagButtonList[0].transform.position;
		Camera cam = NGUITools.FindCameraForLayer(10);
		pos = cam.WorldToViewportPoint(pos);
		TutorialUI.SetArrowPosition(pos);
	}

	void EnableSkillButtons(bool bEnable)
	{
		foreach (GameObject button in LevelUIManager.instance.skillButtonList)
		{
			button.SendMessage("Enable", bEnable);
		}
	}

	void EnableTagButtons(bool bEnable)
	{
		foreach (ClickTag button in LevelUIManager.instance.tagButtonList)
		{
			button.Enable(bEnable);
		}
	}

	void MoveMyPlayer(Vector3 target)
	{
		SendMessageToState("Move", target);
	}

	void AttackMonster()
	{
		GameObject monster = GetMyPlayerAI().FindClosestTarget();
		targetAI_ = monster.GetComponentInChildren<AI>();
		SendMessageToState("SetTarget", monster);
	}

	void AutoPlayAttack()
	{
		GameObject monster = GetMyPlayerAI().FindClosestTargetForAutoPlay(5f, true);
		targetAI_ = monster.GetComponentInChildren<AI>();
		SendMessageToState("SetTarget", monster);
	}

	void SetFirstAttack()
	{
		targetAI_.data.firstAttack = true;
	}

	IEnumerator WaitRoutine(int step)
	{
		yield return new WaitForSeconds(1.1f);
		TutorialUI.Show(step);
	}

	IEnumerator WaitRoutineDelay(float delay)
	{
		yield return new WaitForSeconds(delay);
		// Reads tutorialStep_ after the delay, so a step change during the wait shifts which step
		// is shown.
		TutorialUI.Show(tutorialStep_ + 1);
	}

	/// <summary>
	/// Kills whatever targetAI_ is once the delay ends, so retargeting during the wait changes the
	/// victim. A null or already-dead target is left alone.
	/// </summary>
	IEnumerator KillMonster(float delay)
	{
		yield return new WaitForSeconds(delay);
		if (null == targetAI_)
		{
			Debug.Log("KillMonster_NULL");
			yield break;
		}

		if (targetAI_.IsDead()) yield break;
		targetAI_.GotoDie(false);
	}

	void SetNextMonsterTarget()
	{
		nextTargetAI_ = null;
		float closestDist = Mathf.Infinity;
		foreach (AI ai in _monsterAIList)
		{
			if (ai.IsDead()) continue;
			// Squared distances order candidates the same way as true distances, so 3 and 4 become
			// 9 and 16 and the first candidate is kept. If every monster is dead, the result is
			// null and the marker is hidden.
			float dist = (GetMyPlayerAI().GetPosition() - ai.GetPosition()).sqrMagnitude;
			if (dist < closestDist)
			{
				closestDist = dist;
				nextTargetAI_ = ai;
			}
		}

		if (null != nextTargetAI_)
		{
			LevelUIManager.instance.ShowBottomTarget(nextTargetAI_.GetRootGameObject());
		}
		else
		{
			LevelUIManager.instance.HideBottomTarget();
		}
	}

	void PauseGame(bool pause)
	{
		if (pause)
		{
			// At time scale 0, every WaitForSeconds coroutine here stalls until the game is
			// unpaused.
			Time.timeScale = 0f;
		}
		else
		{
			Time.timeScale = 1f;
		}
	}
}
