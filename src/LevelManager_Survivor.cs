/*
 * Runs survival rounds. Each Update refreshes the monster list, and once a round's regen has ended
 * it counts a power-up timer that, past 55 seconds, flashes monsters and shows a panel. Clearing a
 * non-final round starts the next regen and scores it. Clearing the final round waits four seconds
 * and reports the battle log to the server, and the reply either ends the game or moves to the
 * next theme. Player death ends the level at once.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class LevelManager_Survivor : LevelManager {

	public LevelManager_Survivor () {}

	bool bWaitNextRound = false;
	float powerUpTimer = 0;
	bool isPowerUp = false;
	bool initialFlag = false;

	protected override void Update () {
		if (updateEnabled_ == false) return;
		
		if (LevelUIManager.IsFading()) return;
		
		_monsterAIList = LevelRoundData.instance.GetMobAIList();
		
		//파워업 몬스터
		if (LevelRoundData.instance.IsMobRegenEnded()) {
			if(GetPowerUpRate() > 0){
				foreach (AI ai in _monsterAIList)
				{
					// The value flips every 0.2 seconds: at 56.1 seconds it is 280, which is even,
					// so red is 0.5; at 56.3 seconds it is 281, so red is 1.
					int animSpeedRate = Mathf.FloorToInt(powerUpTimer/(0.2f));
					SkinnedMeshRenderer[] monsterMat = ai.GetRootGameObject().GetComponentsInChildren<SkinnedMeshRenderer>();
					foreach (SkinnedMeshRenderer mat in monsterMat)
					{
						if (mat != null)
						{
							mat.material.color = new Color((animSpeedRate % 2 == 0) ? 0.5f : 1f, 0.5f, 0.5f, 1);
						}
					}
				}

				if(!isPowerUp){
					LevelUIManager.instance.ShowPowerUpPanel();
					isPowerUp = true;
				}
			}
			
			powerUpTimer += Time.deltaTime;
		}
		
		
		if (this.GetMyPlayerAI().IsDead()) {
			updateEnabled_ = false;
			isGameOver_ = true;
			LevelUIManager.instance.SendMessage("OnLevelClear");
			if(FriendManager.instance.CheckPunished(Punish.ZeroProfit) == false){
				LevelScoreData.instance.OnEndRound ();
			}
		}
		else if (IsAllMonsterDead() && LevelRoundData.instance.IsMobRegenEnded() && !bWaitNextRound) {
			bool bUsedSkipItem = false;
			if (LevelRoundData.instance.IsFinalRound() == false) {
				isPowerUp = false;
				powerUpTimer = 0;
				if (LevelRoundData.instance.IsFirstRound () && SharedData.CheckItemInfo(ONESHOT_ITEM_TYPE.SKIP)) {
					bUsedSkipItem = true;
					LevelRoundData.instance.SkipRound (5);
					if(FriendManager.instance.CheckPunished(Punish.ZeroProfit) == false){
						LevelScoreData.instance.AddBonusScore (SharedData.initial_score);
						LevelScoreData.instance.AddCoin (SharedData.initial_coin);
					}
				}
				LevelRoundData.instance.StartMobRegen();
				GimmickManager.instance.DestroyAllGimmick();

				// The first pass only sets initialFlag without calling OnEndRound. Later clears
				// end the round unless the skip item was used or the ZeroProfit punishment is
				// active.
				if (initialFlag) {
					if(!bUsedSkipItem && FriendManager.instance.CheckPunished(Punish.ZeroProfit) == false){
						LevelScoreData.instance.OnEndRound ();
					}
				}
				else initialFlag = true;
			}
			else {
				// Stops this branch from scheduling the routine again during the four-second wait.
				bWaitNextRound = true;
				Invoke ("AllMonsterDeadRoutine", 4);
			}
		}
	}

	void AllMonsterDeadRoutine () {
		bWaitNextRound = false;
		updateEnabled_ = false;
		initialFlag = false;
		GimmickManager.instance.DestroyAllGimmick();

		BattleLogManager.Status ();

		string url = "survivallevelend?p=" + BattleLogManager.LogString();
		WWWUtil.instance.Get(url, gameObject, "onSuvivorLevelEnd", "LoadTitle", true, false);

		BattleLogManager.LogClear ();
	}

	void onSuvivorLevelEnd (string text)
	{
		string nextAreaName = null;
		JsonReader reader = new JsonReader (text);
		while (reader.Read()) {
			if (JsonUtil.IsPropertyToken (reader)) {
				if(JsonUtil.IsPropertyName (reader, "stage_data"))
				{
					StageDataManager.UpdateStageData(SharedData.stageIndex.ToString(), reader, text);
				}
				else if (JsonUtil.IsPropertyName (reader, "stage_name"))
				{
					nextAreaName = JsonUtil.GetValue (reader);
				}
			}
		}

		// A missing or empty stage_name ends the game; any name moves to the next theme.
		if (string.IsNullOrEmpty(nextAreaName))
		{
			isGameOver_ = true;
			LevelUIManager.instance.SendMessage("OnLevelClear");
		}
		else
		{
			LevelRoundData.instance.NextTheme ();
		}
	}
	
	public override bool IsUpdateEnabled () { return updateEnabled_; }
	
	public override void HumanBomb () {
		GetMyPlayerAI()._aniCtrl.SendEffectSignal("humanBomb_txt");
		// Stopping first restarts the ten one-second explosions rather than running two sequences
		// at once.
		StopCoroutine("HumanBombCoroutine");
		StartCoroutine("HumanBombCoroutine");
	}
	
	IEnumerator HumanBombCoroutine () {
		int i = 0;
		while (i < 10) {
			GetMyPlayerAI().ExplodeHumanBomb();
			yield return new WaitForSeconds(1f);
			i++;
		}
	}

	public override float GetPowerUpRate ()
	{
		// Zero until 55 seconds, then one hundredth per second beyond that, so 75 seconds gives
		// 0.2.
		if (powerUpTimer - 55 < 0) {
			return 0;
		} else {
			return (powerUpTimer - 55) / 100;
		}
	}
}
