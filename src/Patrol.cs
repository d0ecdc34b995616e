using UnityEngine;

/// <summary>
/// A monster's idle state, the class its AIData.idleScript names. It walks its patrol positions in
/// turn: those LevelData holds for a monster placed in the level, otherwise the regen points its
/// spawn entry listed (patrolPoints, the first being where it spawned). A monster with firstAttack
/// goes for the closest enemy within its sight (0 means any distance).
/// </summary>
public class Patrol : State
{
	private Transform[] points_;
	private int next_;

	void OnEnable()
	{
		_ai.StopNavMeshAgent();
		_aniCtrl.Play("wait", false);

		points_ = LevelData.GetPatrolData(_ai.GetRootGameObject());
		if (null == points_ && null != _ai.data.patrolPoints)
		{
			points_ = new Transform[_ai.data.patrolPoints.Length];
			for (int i = 0; i < points_.Length; i++)
			{
				points_[i] = LevelRoundData.instance.GetRegenPoint(_ai.data.patrolPoints[i]).transform;
			}
		}
		next_ = 0;
	}

	void Update()
	{
		if (LevelManager.instance.isControlEnabled() == false) return;
		if (_ai.IsMovable() == false) return;

		if (_ai.data.firstAttack)
		{
			GameObject target = _ai.FindClosestTarget(_ai.data.sight);
			if (null != target)
			{
				_ai.GotoTargetedState(target);
				return;
			}
		}

		// A single position is where the monster stands.
		if (null == points_ || points_.Length < 2 || null == _navAgent || !_navAgent.enabled)
			return;

		Vector3 diff = points_[next_].position - GetPosition();
		diff.y = 0f;
		if (diff.sqrMagnitude < 0.25f)
		{
			next_ = (next_ + 1) % points_.Length;
			return;
		}

		if (!_aniCtrl.IsPlaying("walk"))
			_aniCtrl.Play("walk", false);
		_navAgent.speed = _ai.data.walkSpeed * _ai.status.move_speed;
		_navAgent.SetDestination(points_[next_].position);
	}
}
