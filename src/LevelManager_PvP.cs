/*
 * Runs a timed PvP match between the player's AI list and an enemy AI list. Loading finds or
 * creates the target-switch camera and aims it at the first own AI. ShowPvPInfo then waits 6.5
 * seconds before enabling Update and control. Each Update counts the 300-second timer down, ends
 * the match on three deaths on either side or on timeout, and moves the camera off a dead AI.
 * Deaths arrive through AddEnemyDeadCount and AddPvPDeadCount, and their difference decides the
 * result.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NMSGSV;

public class LevelManager_PvP : LevelManager {

	private AI cameraAI = null;
	private List<AI> myAIList = new List<AI>();
	private List<AI> enemyAIList = new List<AI>();

	private CSecureVar<int> enemyDeadCount_ = new CSecureVar<int>(0);
	private CSecureVar<int> pvpDeadCount_ = new CSecureVar<int>(0);
	private CSecureVar<float> endTimer_ = new CSecureVar<float>(300);

	public LevelManager_PvP () {}

	int enemyDeadCount {
		get { return enemyDeadCount_.Get(); }
		set { enemyDeadCount_.Set(value); }
	}

	int pvpDeadCount {
		get { return pvpDeadCount_.Get(); }
		set { pvpDeadCount_.Set(value); }
	}

	float endTimer {
		get { return endTimer_.Get(); }
		set { endTimer_.Set(value); }
	}

	protected override void Update () {
		// Stays idle until ShowPvPInfo sets updateEnabled_ after the intro panel.
		if (!updateEnabled_ == true) return;

		if (LevelUIManager.IsFading()) return;

		if (!isGameOver_) endTimer -= Time.deltaTime;

		LevelUIManager.instance.SetTimer (endTimer);
		// The camera hint is hidden once two of the 300 seconds have run.
		if (endTimer < 298) {
			LevelUIManager.instance.SetCameraDesc(false);
		}

		if ((pvpDeadCount >= 3) || (enemyDeadCount >= 3) || (endTimer <= 0)) {
			// Once the match is over, later frames return here, so the result message is sent only
			// once.
			if (isGameOver_) return;
			isGameOver_ = true;
			// A timeout is always a draw. Otherwise GetResult decides: 3 enemy deaths and 1 own
			// death give 2, which sends OnLevelClear, while a negative value sends OnGameOver.
			if ((endTimer <= 0) || (GetResult () == 0))
				LevelUIManager.instance.SendMessage("OnDraw");
			else if (GetResult () < 0)
				LevelUIManager.instance.SendMessage("OnGameOver");
			else
				LevelUIManager.instance.SendMessage("OnLevelClear");
			controlEnabled_ = false;
			return;
		}

		if (cameraAI != null && cameraAI.IsDead ()) {
			TargetSwitchCamera camera = GetTargetSwitchCamera ();
			if (null == camera) return;
			if (camera.switchObject == null) return;
			// Every living ally becomes the camera target in turn, so the last living one in list
			// order is kept.
			foreach (AI ai in myAIList) {
				if (ai.IsDead ()) continue;
				cameraAI = ai;
				if (camera.targetObject != null) {
					camera.SwitchTarget (ai.GetRootGameObject ());
				}
			}
		}
	}

	TargetSwitchCamera GetTargetSwitchCamera ()
	{
		// Reuses a camera already in the scene; otherwise the CameraZoom prefab is loaded,
		// instantiated and shifted by the start point.
		TargetSwitchCamera camera = FindObjectOfType (typeof(TargetSwitchCamera)) as TargetSwitchCamera;
		if (null == camera)
		{
			GameObject targetSwitchCameraResource = AssetBundleLoader.Load ("etc/CameraZoom.prefab", typeof(GameObject)) as GameObject;
			GameObject targetSwitchCamera = Object.Instantiate(targetSwitchCameraResource) as GameObject;
			targetSwitchCamera.transform.position += GetStartPointPosition();
			camera = targetSwitchCamera.GetComponent<TargetSwitchCamera>();
		}
		return camera;
	}

	protected override void OnLoadLevelStart ()
	{
		GetTargetSwitchCamera ();
	}

	protected override void OnLoadLevelComplete ()
	{
		TargetSwitchCamera camera = GetTargetSwitchCamera ();
		if (null == camera) return;
		// At least one AI must be added through AddMyPvPAI before this runs, since the list
		// indexer throws on an empty list.
		cameraAI = GetPvPAI (0);
		camera.InitTarget (cameraAI.GetRootGameObject ());
		DisableLights ();

		AttachAudioListener (true);
		
		PlayBGM ();
		LevelUIManager.instance.FadeIn ();
		StartCoroutine("ShowPvPInfo");
		LoadingMain.OnLoadLevelComplete ();
	}

	IEnumerator ShowPvPInfo()
	{
		// Missing names and picture links fall back to empty strings.
		string profile = string.Empty;
		if (!string.IsNullOrEmpty(FriendManager.instance.myData.data.pictureUrl))
		{
			profile = FriendManager.instance.myData.data.pictureUrl;
		}

		string nick = string.Empty;
		if (FriendManager.instance.myData.nick != null)
		{
			nick = FriendManager.instance.myData.nick;
		}

		string enemyProfile = string.Empty;
		if (FriendManager.instance.enemyData.profile_image_url != null)
		{
			enemyProfile = FriendManager.instance.enemyData.profile_image_url;
		}

		string enemyNick = string.Empty;
		if (FriendManager.instance.enemyData.nick != null)
		{
			enemyNick = FriendManager.instance.enemyData.nick;
		}


		yield return new WaitForSeconds(0.5f);
		
		LevelUIManager.instance.ShowPVPRoundPanel();
		yield return new WaitForSeconds(6f);
		
		updateEnabled_ = true;
		controlEnabled_ = true;
		
		AI ai1_ = GetPvPAI(0);
		AI ai2_ = GetPvPAI(1);
		AI ai3_ = GetPvPAI(2);
		
		AI enemyAi1_ = GetEnemyAI(0);
		AI enemyAi2_ = GetEnemyAI(1);
		AI enemyAi3_ = GetEnemyAI(2);
	}
	
	public override void SetCameraAI (AI _ai) {
		cameraAI = _ai;
		TargetSwitchCamera camera = GetTargetSwitchCamera ();
		if (null == camera) return;
		if (_ai == null)
		{
			camera.ResetTarget ();
		}
		else 
		{
			camera.SwitchTarget (_ai.GetRootGameObject ());
		}
	}
	
	public override AI[] GetPvPAIList () {
		return myAIList.ToArray();
	}
	
	public override AI[] GetEnemyAIList () {
		return enemyAIList.ToArray();
	}

	public override AI GetPvPAI (int index) {
		return myAIList[index];
	}
	
	public override AI GetEnemyAI (int index) {
		return enemyAIList[index];
	}
	
	public override void AddMyPvPAI (AI _ai) {
		myAIList.Add (_ai);
	}
	
	public override void AddEnemyPvPAI (AI _ai) {
		enemyAIList.Add (_ai);
	}
	
	public override void AddEnemyDeadCount () {
		enemyDeadCount ++;
	}
	
	public override void AddPvPDeadCount () {
		pvpDeadCount ++;
	}
	
	/// <summary>
	/// Positive means the enemy lost more units, zero means both lost the same, and negative means
	/// the player lost more.
	/// </summary>
	public override int GetResult () {
		return enemyDeadCount - pvpDeadCount;
	}

	public override bool IsUpdateEnabled () { return updateEnabled_; }
}
