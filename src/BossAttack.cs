/*
 * A boss attack state that, on every frame with no skill running, asks the boss for a skill name
 * and uses the first skill whose animation name matches.
 */
using UnityEngine;

public class BossAttack : State 
{
	private AI_Boss _bossAI;

	void OnEnable()
	{
		_bossAI = _ai as AI_Boss;
	}

	void Update()
	{
		// When level updates stop, the boss returns to idle and this state turns itself off.
		if (LevelManager.instance.IsUpdateEnabled() == false)
		{
			_bossAI.GotoIdleState();
			this.enabled = false;
			return;
		}

		if (_bossAI._skillManager.IsUsingSkill())
			return;

		// 스킬을 결정해서 사용
		var skillName = _bossAI.SelectSkill();
		// Nothing is used if no skill's aniName equals the chosen name.
		for (int i = 0; i < _bossAI._skillManager.skillList.Length; i++)
		{
			if (_bossAI._skillManager.skillList[i].aniName == skillName)
			{
				_bossAI.UseSkill(i);
				break;
			}
		}
	}
}
