/*
 * Sets up a boss character's states and appearance, then picks its skills by phase and weighted
 * chance. InitStates builds the idle, targeted, hit and die states from whichever scripts are
 * non-empty, initialises them, applies scale, texture and link data, and enters idle. SelectSkill
 * picks the latest phase whose time threshold has passed on the boss level manager's clock. It
 * takes that phase's current attack pattern, draws one skill name by weight, and moves the phase
 * on to its next pattern. UseSkill then runs a skill by index and gets a target first if there is
 * none.
 */
using UnityEngine;

/// <summary>
/// 보스몬스터는 사용 가능한 스킬을 랜덤하게 사용하도록 처리
/// </summary>
[System.Serializable]
public class BossUseSkillRate
{
	public string skillName;
	/// <summary>
	/// Relative weight: a skill's chance is its rate divided by the sum of all rates in the same
	/// pattern, so rates of 0 are never picked.
	/// </summary>
	public int rate;
}

[System.Serializable]
public class BossSkillPattern
{
	public BossUseSkillRate[] useSkillRates;
}

[System.Serializable]
public class BossPhase
{
	/// <summary>
	/// Phases must be listed in ascending timeCondition order, because SelectCurrentBossPhase stops
	/// scanning at the first phase whose time has not yet been reached.
	/// </summary>
	public float timeCondition;
    public string phaseMessageID;
	public BossSkillPattern[] attackPatterns;
	/// <summary>
	/// Round-robin cursor into attackPatterns, kept per phase and advanced by SelectSkill on every
	/// call that reaches a pattern.
	/// </summary>
	[HideInInspector]
	public int currentPatternIdx;
}

public class AI_Boss : AI 
{
	public BossPhase[] _bossAttackPhases;

	protected override void InitStates()
    {
		if( data.idleScript.Length > 0 )
        {
			idleState = CreateState("Idle", data.idleScript);
		}
        if (data.targetedScript.Length > 0)
        {
			targetedState = CreateState("Targeted", data.targetedScript);
		}
        if (data.hitScript.Length > 0)
        {
			hitState = CreateState("Hit", data.hitScript);
		}
        if (data.dieScript.Length > 0)
        {
			dieState = CreateState("Die", data.dieScript);
		}

		if (null != idleState){ idleState.Init();}
		if (null != targetedState){ targetedState.Init();}
		if (null != hitState) {hitState.Init();}
		if (null != dieState) {dieState.Init();}

		// NavMeshAgent and CharacterController sizes scale with the transform, so dividing by
		// scale keeps their world size: scale 2 with radius 0.5 gives 0.25 locally and 0.5 in the
		// world.
		if( 1f != data.scale )
        {
			this.GetRootGameObject().transform.localScale = new Vector3(data.scale, data.scale, data.scale);
			_navAgent.radius /= data.scale;
			CharacterController characterController = this.GetRootGameObject().GetComponent<CharacterController>();
			characterController.radius /= data.scale;
			characterController.height /= data.scale;
			characterController.center = new Vector3(0f, characterController.center.y/data.scale, 0f);
		}

		if( null != data.texture )
        {
			SkinnedMeshRenderer[] skinRenderers = this.GetRootGameObject().GetComponentsInChildren<SkinnedMeshRenderer>();
			foreach (SkinnedMeshRenderer skinRenderer in skinRenderers)
            {
				skinRenderer.material.mainTexture = data.texture;
			}
		}

		if (!IsPlayer())
        {
			var linkObjects = LevelData.GetLinkData(GetRootGameObject());
			if (linkObjects != null)
				this.linkedObjects = linkObjects;
		}
		
		GotoIdleState();
	}

	/// <summary>
	/// Refuses when dead, immobile, the skill is unusable, or the same index is already running, so
	/// repeated calls cannot restart a skill in progress.
	/// </summary>
	public override bool UseSkill(int skillIndex)
	{
		if (IsDead()) return false;
		if (!IsMovable()) return false;
        if (!_skillManager.IsUseable(skillIndex)) return false;

        if (_skillManager.GetUsingSkillIndex() == skillIndex)
			return false;

		// Picks the closest target and shows it in the UI before casting, so a skill started with
		// no target still has one to act on.
		if( null == _targetObject )
		{
			_targetObject = FindClosestTarget(0f);
			LevelUIManager.instance.SetMonsterTarget(_targetObject);
		}
		_skillManager.UseSkill(skillIndex, false);
		
		return true;
	}

	public string SelectSkill()
	{
		BossPhase bossPhase = SelectCurrentBossPhase();

		if (bossPhase == null)
			return null;

		if (bossPhase.attackPatterns == null || bossPhase.attackPatterns.Length == 0)
			return null;

		var attackPattern = bossPhase.attackPatterns[bossPhase.currentPatternIdx];

		int totalRate = 0;
		foreach (var skillRate in attackPattern.useSkillRates)
			totalRate += skillRate.rate;

		string skillName = null;
		// Rates 50, 30, 20 give total 100 and randRate in 0..99; a roll of 65 passes 50 and stops
		// at 80, picking the second skill. If the total is 0 the roll is 0, nothing passes, and
		// null is returned.
		int randRate = UnityEngine.Random.Range(0, totalRate);
		int accumulateRate = 0;
		foreach (var skillRate in attackPattern.useSkillRates)
		{
			accumulateRate += skillRate.rate;
			if (randRate < accumulateRate)
			{
				skillName = skillRate.skillName;
				break;
			}
		}

		// Advances even when no skill was chosen, so with two patterns the calls alternate 0, 1,
		// 0, 1.
		bossPhase.currentPatternIdx = (bossPhase.currentPatternIdx + 1) % bossPhase.attackPatterns.Length;
		return skillName;
	}

	private BossPhase SelectCurrentBossPhase()
	{
		LevelManager_Boss levelMgr = LevelManager.instance as LevelManager_Boss;
		BossPhase selectedBossPhase = null;
		// Keeps overwriting with each reached phase, so the result is the last phase reached, or
		// null if the first threshold is not yet met.
		for (int i = 0; i < _bossAttackPhases.Length; ++i)
		{
			if (_bossAttackPhases[i].timeCondition <= levelMgr.ElapsedPlayTime)
				selectedBossPhase = _bossAttackPhases[i];
			else
				break;
		}

		return selectedBossPhase;
	}

}
