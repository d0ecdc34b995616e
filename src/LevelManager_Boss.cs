/*
 * Runs the boss level on top of LevelManager. Each Update refreshes the monster list and adds
 * frame time to the play-time counter while mob regen has ended and control is on. It then either
 * ends the level when the player dies or starts the next regen once every monster is dead. On the
 * final round, a two-second coroutine ends the level and closes scoring.
 */
using UnityEngine;
using System.Collections;
using NMSGSV;

public class LevelManager_Boss : LevelManager {

	private CSecureVar<float> _elpasedPlayTime = new CSecureVar<float>(0);

	private bool _allMonsterDeadRoutineStarted = false;

	public LevelManager_Boss () {}

	public float ElapsedPlayTime { get { return _elpasedPlayTime.Get(); } }

	protected override void Start () {
		base.Start();
		LevelUIManager.instance.ShowBossBerserkerTimer();
		LevelUIManager.instance.ShowBossWeeklyTimeBar();
	}
	
	protected override void Update () {
		if (updateEnabled_ == false) return;
		if (LevelUIManager.IsFading()) return;
		
		_monsterAIList = LevelRoundData.instance.GetMobAIList();
		
		if (LevelRoundData.instance.IsMobRegenEnded() && isControlEnabled()) {
			UpdatePlayTime ();
		}
		
		if (this.GetMyPlayerAI().IsDead()) {
			updateEnabled_ = false;
			isGameOver_ = true;
			LevelUIManager.instance.SendMessage("OnLevelClear");
		}
		else if (IsAllMonsterDead() && LevelRoundData.instance.IsMobRegenEnded()) {
			if (LevelRoundData.instance.IsFinalRound() == false) {
				LevelRoundData.instance.StartMobRegen();
				GimmickManager.instance.DestroyAllGimmick();
			}
			else if (_allMonsterDeadRoutineStarted == false) {
				// The flag keeps later frames from starting the coroutine again while its
				// two-second wait runs.
				_allMonsterDeadRoutineStarted = true;
				StartCoroutine("AllMonsterDeadRoutine");
			}
		}
	}

	private void UpdatePlayTime () {
		_elpasedPlayTime.Set(_elpasedPlayTime.Get() + Time.deltaTime);
	}

	private IEnumerator AllMonsterDeadRoutine () {
		yield return new WaitForSeconds(2);
		updateEnabled_ = false;
		isGameOver_ = true;
		LevelUIManager.instance.SendMessage("OnLevelClear");
		GimmickManager.instance.DestroyAllGimmick();
		LevelScoreData.instance.OnEndRound ();
	}
	
	public override bool IsUpdateEnabled () { return updateEnabled_; }

	public override void AddScore (AI ai, int score) {
		if (ai.IsBoss() && SharedData.GetGameMode () == GameMode.Boss) {
			// Boss score is a tenth of the given score, so 125 becomes 12.5 before rounding.
			LevelScoreData.instance.AddBaseScore(CommonUtil.RoundToInt (((float)score) / 10));
		}
	}
}
