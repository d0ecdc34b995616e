/*
 * A chase-and-attack state for a mob. It walks or dashes toward its target, uses the chosen skill
 * once in range, and then rolls the next skill from per-skill percentages. On entry it caches the
 * skill rates and the agent's base acceleration, fires the mob's trigger group if it has one, and
 * shows the boss HP bar.
 */
using UnityEngine;

public class ChaseAttack : State 
{
	private int[]	skillUseRate_;

	private int	nextSkill_ = 0;
	
	private float accel;
	
	void OnEnable()
	{
		_aniCtrl.Play("wait", false);
		skillUseRate_ = _ai.data.skillUseRate;
		// The original acceleration is cached so the per-frame power-up scaling starts from it
		// each time and does not compound.
		accel = _navAgent.acceleration;

		if (_ai.data.trigMaster != -1)
		{
			LevelRoundData.instance.RegenTrigger(_ai.data.trigMaster);
		}

		// 보스, 중보스의 경우 보스 체력바 보이도록 처리
		if (_ai.data.bossType > 1 && !_ai.data.hideHP)
		{
			LevelUIManager.instance.ShowBossHPBar(_ai);
		}
	}

	void OnDisable()
	{
	}
	
	void Update() 
	{
		if (_ai.IsMovable() == false) return;

		if (null == _ai._targetObject )
		{
			_ai.GotoIdleState();
		}
		else if (!_ai._skillManager.IsUsingSkill())
		{
			// Silence forces the basic skill at index 0.
			if(_ai._buffManager.IsExist(BuffType.Silence)== true) nextSkill_ = 0;
			if( _ai.CheckTargetDistance(_ai._skillManager.GetSkillRange( nextSkill_ )) )
			{
				_ai.StopNavMeshAgent();

				_ai.UseSkill(nextSkill_);

				nextSkill_ = 0;
				// Index i reads skillUseRate_[i - 1], and the bound i <= Length keeps that in
				// range. The first skill that passes its roll wins, so earlier skills take
				// precedence; if none passes, index 0 is used.
				for( int i=1 ; i < _ai._skillManager.skillList.Length &&  i <= skillUseRate_.Length ; i++ )
				{
					if( _ai._skillManager.IsActiveSkill(i) && _ai._skillManager.IsUseable(i) )
					{
						int rate = skillUseRate_[i - 1];
						// Random.Range(1, 101) returns 1 to 100, so a rate of 30 passes on 30 of
						// the 100 values, a 30% chance.
						if( 0 < rate && UnityEngine.Random.Range(1,101) <= rate )
						{
							nextSkill_ = i;
							break;
						}
					}
				}
			}
			else if(_ai.IsHitState() == false)
			{
				if( !_aniCtrl.IsPlaying("walk") )
					_aniCtrl.Play("walk", false);

				// With dashSpeed 4, addSpeed 1 and move_speed 1.2, the agent speed is 6.
				_navAgent.speed = (_ai.data.dashSpeed + _ai.data.addSpeed) * _ai.status.move_speed;
				_navAgent.acceleration = accel * (1+LevelManager.instance.GetPowerUpRate());

				if( null != _navAgent && _navAgent.enabled )
					_navAgent.SetDestination(_ai._targetObject.transform.position);
			}
		}
	}
}
