/*
 * Controls the player's character from taps or clicks, following monsters or moving to ground
 * points, with auto-travel when the level requests it. Each frame it checks control and movement
 * permission. It then either auto-moves, or raycasts the press to pick a monster target or a
 * navmesh destination. With no new input it walks to the destination or chases the target, using
 * the queued skill in range and otherwise dashing or walking. The agent's updatePosition and
 * updateRotation are turned off whenever the character should stand still and on whenever it
 * moves, so the agent does not drift the transform.
 */
using UnityEngine;

public class FreeMove : State
{
	private float _targetLockTimer; // 타겟팅 잠금
	private int _nextSkill;

	private bool _inputLocked; //입력 잠금
	private bool _tutorialLocked; //튜토리얼 문구 잠금

	void OnEnable()
	{
		// Starts with the agent not moving the transform, so entering the state leaves the
		// character where it stands.
		_navAgent.updatePosition = false;
		_navAgent.updateRotation = false;
		SetIdleAnimation();

		_targetLockTimer = 0;
		// -1 means no skill is queued; chasing a target treats it as skill 0.
		_nextSkill = -1;

		_inputLocked = false;
		_tutorialLocked = false;
	}

	private bool IsMovable()
	{
		if (LevelManager.instance.isControlEnabled() == false) return false;
		if (_ai._skillManager.IsMovable()==false) return false;

		return true;
	}

	void Update()
	{
		if (LevelManager.instance.isControlEnabled() == false)
		{
			SetIdleAnimation();
			return;
		}

		if (Time.timeScale <= 0) return;

		if (_targetLockTimer > 0)
			_targetLockTimer -= Time.deltaTime;

		if (_ai.IsMovable() == false) return;

		if (_ai.isGotoNextAutoPoint() == true)
		{
			MoveToNextPoint();
			return;
		}

		bool controlByTap = false;
		bool downInput = Input.GetMouseButtonDown(0);
		bool pressedInput = Input.GetMouseButton(0);
		if (SharedData.GetGameMode() == GameMode.PvP){
			// PvP ignores all pointer input, so only the automatic logic below runs.
			downInput = pressedInput = false;
		}

		// A press that started on the HUD keeps input locked until the button is released, so
		// dragging off a GUI element does not move the character.
		if (_inputLocked && !pressedInput)
		{
			_inputLocked = false;
		}

		// After tapping a monster, the 0.5 s lock stops a held press from re-raycasting at once
		// and replacing the target.
		if (_tutorialLocked == false && 
			_targetLockTimer <= 0 && !_inputLocked && pressedInput && IsMovable())
		{
			if (downInput && HUDManager.instance.IsOnGUI())
			{
				_inputLocked = true;
				return;
			}

			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;

			// 몬스터를 제일 먼저 찾아서 선택. 레이어는 Configuration에서 설정
			if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("Monster")))
			{
				_navAgent.updatePosition = true;
				_navAgent.updateRotation = true;
				_navAgent.speed = _ai.data.walkSpeed * _ai.status.move_speed;
				
				GameObject go = hit.collider.gameObject;
				// Only live objects tagged Monster are targeted; otherwise the tap falls through
				// to ground movement.
				if (go.CompareTag("Monster") == true && !go.GetComponentInChildren<AI>().IsDead())
				{
					controlByTap = true;
					SetTarget(go);
					return;
				}
			}
			// Under autoPlay, a tap that misses a monster does not move the character.
			if(SharedData.autoPlay == false)
			{
				controlByTap = true;
				SetDestination();
			}
		}

		// Skills in progress and taps handled this frame both skip the automatic step.
		if (!_ai._skillManager.IsUsingSkill() && !controlByTap)
		{
			if (null == _ai._targetObject)
			{
				if (IsReachedToDestination())
				{
					_ai.StopNavMeshAgent();
					_navAgent.updatePosition = false;
					_navAgent.updateRotation = false;
					SetIdleAnimation();

					LevelUIManager.instance.SetMoveTarget(null);
					LevelUIManager.instance.SetMonsterTarget(null);
				}
				else
				{
					// Issues the stored destination again if the agent lost its path, so movement
					// picks up after interruptions.
					if (!_navAgent.hasPath && _navAgent.enabled)
					{
						_navAgent.SetDestination(_navAgent.destination);
					}
					_navAgent.updatePosition = true;
					_navAgent.updateRotation = true;
				}
			}
			else
			{
				if (_nextSkill == -1)
				{
					_nextSkill = 0;
				}
				
				// The skill is used only inside its range; beyond that, dashRange decides between
				// dashing and walking toward the target.
				if (CheckTargetDistance(_ai._skillManager.GetSkillRange(_nextSkill)))
				{
					_navAgent.updatePosition = false;
					_navAgent.updateRotation = false;
					_ai.StopNavMeshAgent();
					_ai.UseSkill(_nextSkill);
					_nextSkill = -1;
				}
				else if (CheckTargetDistance(_ai.data.dashRange))
				{
					_aniCtrl.Play("dash", false);
					_navAgent.updatePosition = true;
					_navAgent.updateRotation = true;
					_navAgent.speed = _ai.data.dashSpeed * _ai.status.move_speed;
					_navAgent.SetDestination(_ai._targetObject.transform.position);
				}
				else
				{
					_aniCtrl.Play("walk", false);
					_navAgent.updatePosition = true;
					_navAgent.updateRotation = true;
					_navAgent.speed = _ai.data.walkSpeed * _ai.status.move_speed;
					_navAgent.SetDestination(_ai._targetObject.transform.position);
				}
			}
		}
	}

	private bool IsReachedToDestination()
	{
		return ((_navAgent.pathPending == false) &&
			(_navAgent.pathStatus == NavMeshPathStatus.PathComplete) &&
			(_navAgent.remainingDistance <= 0.1f));
	}

	private bool CheckTargetDistance(float fDistance)
	{
		// Compares squared lengths to avoid a square root: a range of 3 passes when the squared
		// distance is 9 or less.
		return (_ai.GetRootGameObject().transform.position - _ai._targetObject.transform.position).sqrMagnitude <= fDistance * fDistance;
	}

	private void SetIdleAnimation()
	{
		string animationName;
		if (_aniCtrl.IsExist("wait"))
			animationName = "wait";
		else
			animationName = "idle";

		if (!_aniCtrl.IsPlaying(animationName))
			_aniCtrl.PlayWithCheckLoop(animationName, false);
	}

	void OnUseSkill( int skillIndex )
	{
		_nextSkill = skillIndex;
	}

	void SetDestination()
	{
		Ray ray = Camera.main.ScreenPointToRay( Input.mousePosition );
		RaycastHit hit;
		// The hit point is snapped to navmesh within 1 unit using area mask 1; if no navmesh point
		// is found, the tap is ignored.
		if( Physics.Raycast (ray, out hit, Mathf.Infinity, 512) )
		{
			NavMeshHit navMeshHit;
			if (!NavMesh.SamplePosition(hit.point, out navMeshHit, 1.0f, 1))
				return;

			Move(navMeshHit.position);
		}
	}
	
	void Move(Vector3 destination)
	{
		_aniCtrl.Play("walk", false);
		
		_navAgent.updatePosition = true;
		_navAgent.updateRotation = true;
		_navAgent.speed = _ai.data.walkSpeed * _ai.status.move_speed;
		
		// Moving to a point drops the current target and queued skill, so the chase branch does
		// not pull the character back.
		_ai._targetObject = null;
		_nextSkill = -1;
		
		_navAgent.SetDestination(destination);
		_navAgent.Resume();
		LevelUIManager.instance.SetMoveTarget(_navAgent.destination);
		// Party members receive the same destination by message.
		_ai.SendMessageToParty("SetDestination", destination);
		
		LevelUIManager.instance.SetMonsterTarget(null);
	}
	
	void SetTarget(GameObject target)
	{
		_ai._targetObject = target;
		// Targeting queues the basic skill and starts the re-target lock.
		_targetLockTimer = 0.5f;
		_nextSkill = 0;
		_ai.SendMessageToParty("SetTargetObject", target);
		
		LevelUIManager.instance.SetMoveTarget(null);
		LevelUIManager.instance.SetMonsterTarget(target);
	}

	/// <summary>
	/// While locked, tap input is ignored, and locking also clears the target and stops and clears
	/// the agent's path.
	/// </summary>
	void LockUserInput(bool bLock){
		_tutorialLocked = bLock;
		if (bLock){
			_ai._targetObject = null;
			_navAgent.Stop(true);
			_navAgent.ResetPath();
			_ai.StopNavMeshAgent();
		}

	}
	void MoveToNextPoint()
	{
		if (_ai._skillManager.IsUsingSkill())
			return;

		// With every monster dead it heads to the level end point; otherwise it walks to the
		// closest target, without selecting it as a target.
		if (LevelRoundData.instance.IsAllMonsterDead())
		{
			_navAgent.updatePosition = true;
			_navAgent.updateRotation = true;
			_navAgent.speed = _ai.data.walkSpeed * _ai.status.move_speed;

			_ai._targetObject = null;
			_nextSkill = -1;

			GameObject nextPoint = LevelManager.instance.GetEndPoint(false);

			if( null == nextPoint)
			{
				SetIdleAnimation();
				// Waits idle when there is no end point; Update calls this again every frame while
				// auto-travel is requested.
				return;
			}

			_navAgent.SetDestination(LevelManager.instance.GetEndPoint(false).transform.position);
			_navAgent.Resume();

			LevelUIManager.instance.SetMoveTarget(_navAgent.destination);
			_aniCtrl.Play("walk", false);
			_ai.SendMessageToParty("SetDestination", LevelManager.instance.GetEndPoint(false).transform.position);
			
			LevelUIManager.instance.SetMonsterTarget(null);
		}
		else
		{
			_navAgent.updatePosition = true;
			_navAgent.updateRotation = true;
			_navAgent.speed = _ai.data.walkSpeed * _ai.status.move_speed;

			_ai._targetObject = null;
			_nextSkill = -1;

			GameObject nextTarget = _ai.FindClosestTargetForAutoPlay(0f, false);

			if( null == nextTarget)
			{
				SetIdleAnimation();
				return;
			}

			if( null != _navAgent && _navAgent.enabled)
			{
				_navAgent.SetDestination(nextTarget.transform.position);
				_navAgent.Resume();
			}
			

			LevelUIManager.instance.SetMoveTarget(_navAgent.destination);
			_aniCtrl.Play("walk", false);
			_ai.SendMessageToParty("SetDestination", nextTarget.transform.position);
			
			LevelUIManager.instance.SetMonsterTarget(null);
		}
	}

}
