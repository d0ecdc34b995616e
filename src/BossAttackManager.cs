/*
 * Turns the boss's animation events into attacks. An animation event calls AttackProcess, which
 * finds the _attackData entry whose aniName matches the playing state. It then dispatches on that
 * entry's attack type to a range check, a repeating ground check, a spawned prop, a mob summon or
 * a wide hit. Each path that damages the player ends in SendHitMessage, which builds HitData from
 * the SkillManager's data for the same animation name and hands it to the boss AI. Start must run
 * before events arrive, because it finds the AI and the skill manager under the parent object.
 */
using UnityEngine;
using System.Collections;

public class BossAttackManager : MonoBehaviour 
{
	public BossAttackData[] _attackData;						// 공격 데이터 ( 에디터에서 설정 )
	public float _berserkerAttackSpeed = 1.5f;
	public string _berserkerStartAnimationName = string.Empty;	// 광폭화 시작을 알릴 애니매이션

	private GameObject _bossObj = null;						// 보스 오브젝트
	private AI _bossAI = null;								// 보스 AI
	private SkillManager _bossSkillMgr = null;				// 보스 스킬 매니저
	/// <summary>
	/// Set once the power-up rate turns positive, so the attack speed multiplier is applied a
	/// single time.
	/// </summary>
	private bool _isBerserkered = false;
	private bool _updatedCharacterCtrl = false;				// 컨트롤러 업데이트에 실행 여부
	/// <summary>
	/// Shared by NormalAttackProcess and GroundAttack, so one hit in a frame blocks any further hit
	/// from either method in that same frame.
	/// </summary>
	private int _prevAttackFrameCount = 0;					// 이전 공격 프레임 카운트


	void Start () 
	{
		// The boss is this object's parent, and the AI and skill manager are searched below it
		// rather than on this object.
		_bossObj = this.transform.parent.gameObject;
		_bossAI = _bossObj.GetComponentInChildren<AI>();
		_bossSkillMgr = _bossObj.GetComponentInChildren<SkillManager>();
	}

	
	void Update () 
	{
		if( _updatedCharacterCtrl == false )
		{
			CharacterController ctrl = this.transform.parent.GetComponentInChildren<CharacterController>();
			ctrl.center = new Vector3( ctrl.center.x, ctrl.center.y, ctrl.center.z );
			_updatedCharacterCtrl = true;
		}

		// Multiplies once: with atk_speed 1.0 and _berserkerAttackSpeed 1.5 the speed becomes 1.5
		// and stays there, since the flag stops it from compounding every frame.
		if( _isBerserkered == false && LevelManager.instance != null && LevelManager.instance.GetPowerUpRate() > 0f )
		{
			_bossAI.status.atk_speed *= _berserkerAttackSpeed;
			_isBerserkered = true;
		}
	}

	// 에니매이션 이름으로 보스 공격 데이터를 가져온다.
	private BossAttackData GetBossAttackData( string aniName )
	{
		// Returns the first entry whose aniName matches, so later duplicates are never seen here;
		// no match gives null.
		foreach( BossAttackData _data in _attackData )
		{
			if( aniName == _data.aniName )
			{
				return _data;
			}
		}
		return null;
	}

	// 공격 처리
	public void AttackProcess( AnimationEvent evt ) 
	{
		// 에니매이션 설정 데이터 검색
		string _aniName = evt.animationState.name;
		// The event's int parameter selects the attack pointer, and its object parameter carries
		// the prefab for prop and wide attacks.
		int attackPointIdx = evt.intParameter;
		Object objectReference = evt.objectReferenceParameter;

		// Events that arrive before Start has found the AI and skill manager are ignored.
		if( _bossSkillMgr == null || _bossAI == null )
		{
			return;
		}

		BossAttackData bossAttackData = GetBossAttackData( _aniName );
		if( bossAttackData == null )
		{
			return;
		}

		if( bossAttackData.attackType == BossAttackType.Normal )
		{
			NormalAttackProcess( _aniName, attackPointIdx );
		}
		else if( bossAttackData.attackType == BossAttackType.Ground )
		{
			// Ground hits repeat over time, so they run as a coroutine on this component; an
			// attack type not listed here does nothing.
			StartCoroutine( GroundAttackProcess( _aniName, attackPointIdx ) );
		}
		else if( bossAttackData.attackType == BossAttackType.Object )
		{
			PropAttackProcess( _aniName, objectReference );
		}
		else if( bossAttackData.attackType == BossAttackType.Recall )
		{
			RecallMobProcess( _aniName );
		}
		else if( bossAttackData.attackType == BossAttackType.Wide )
		{
			WideAttackProcess( _aniName, objectReference );
		}
	}

	// 기본 공격 처리
	protected void NormalAttackProcess( string aniName, int attackPointIdx )
	{
		SkillData _skillData = _bossSkillMgr.GetSkillData( aniName );
		if( _skillData == null )
		{
			return;
		}

		// 셀프버프 처리
		CheckBuffToSelf( _skillData );		

		// The self buff is applied above, before the range check, so the boss gains it even when
		// the player is missed.
		GameObject _myPlayerObj = LevelManager.instance.GetMyPlayer();
		bool isHit = BossAttackPointManager.Instance.CheckRadius( this.transform.parent.gameObject, _myPlayerObj, attackPointIdx );
		if( isHit == false )
		{
			return;
		}

		// 같은 프레임에 두번 보내지지 않도록
		if( Time.frameCount == _prevAttackFrameCount )
		{
			return;
		}

		SendHitMessage(aniName, _myPlayerObj);
		
		_prevAttackFrameCount = Time.frameCount;
	}

	// 지면 공격 처리
	protected IEnumerator GroundAttackProcess( string aniName, int attackPointIdx )
	{
		SkillData _skillData = _bossSkillMgr.GetSkillData( aniName );
		if( _skillData == null )
		{
			yield break;
		}

		for( int i=0; i<_skillData.maxHitCount; ++i )
		{
			GroundAttack( aniName, attackPointIdx );

			// hitInterval is in milliseconds, so 500 gives a 0.5 second wait. The wait also
			// follows the last hit, and a maxHitCount of 0 sends no hit.
			float interval = _skillData.hitInterval/1000f;
			yield return new WaitForSeconds( interval );
		}
	}

	// 오브젝트를 이용한 공격 처리
	public void PropAttackProcess( string aniName, Object propPrefab )
	{
		GameObject _myPlayerObj = LevelManager.instance.GetMyPlayer();
		
		// 프랍 오브젝트 생성
		GameObject _attackObj = Instantiate( propPrefab, _myPlayerObj.transform.position, Quaternion.identity ) as GameObject;

		// The prop is created at the player's position, and its hit callback leads back to
		// OnAttackedByProp, which sends the hit for this animation name.
		BossAttackProp _propObj = _attackObj.GetComponent<BossAttackProp>();
		_propObj.OwnerAnimationName = aniName;
		_propObj.Target = _myPlayerObj;
		_propObj.OnHitCallback = new CallbackOnHitByProp( OnAttackedByProp );
	}

	// Mob 소환 처리
	protected void RecallMobProcess( string aniName )
	{
		// 보스 소환 몹 데이터 가져옴
		foreach( BossAttackData bossAttackData in _attackData )
		{
			// Unlike GetBossAttackData, every entry with this animation name is processed, so
			// duplicate entries each summon their mobs.
			if( bossAttackData.aniName != aniName )
			{
				continue;
			}

			// 보스 소환 몹 처리
			foreach( RecallData recallData in bossAttackData.recallData )
			{	
				GameObject _point_obj = BossRecallPointerManager.instance.GetRecallPointObject( recallData.recallPointIdx );
				if( _point_obj == null )
				{
					Debug.LogWarning( ">>>>> Not exist recall point. : " + recallData.recallPointIdx );
					continue;
				}
				
				// 몹 생성
				GameObject _mob_obj = LevelLoader.instance.CreateMob( recallData.characterIdx, recallData.characterLevel, _point_obj );
				AI _mob_ai = _mob_obj.GetComponentInChildren<AI>();
				
				if( _mob_ai != null )
				{
					// nevMeshAgent 붙이기
					if( _mob_ai.IsStatic() == false )
					{
						LevelLoader.AttachNavMeshAgent( _mob_obj );
					}

					_mob_ai._targetObject = LevelManager.instance.GetMyPlayer();
					_mob_ai.data.level = recallData.characterLevel;
				}
				else
				{
					// A mob without an AI stays created but gets no target, stat boost or round
					// registration.
					continue;
				}
				
				// 몬스터 강화
				_mob_ai.status.atk += (int)(_mob_ai.status.atk * recallData.multifliedStatus.attack);
				_mob_ai.status.def += (int)(_mob_ai.status.def * recallData.multifliedStatus.defence);
				_mob_ai.status.maxhp += (int)(_mob_ai.status.maxhp * recallData.multifliedStatus.HP);
				// hp is refilled to the boosted maxhp so the mob starts at full health.
				_mob_ai.status.hp = _mob_ai.status.maxhp;
								
				// 레벨 라운드 데이터에 몹 추가
				LevelRoundData.instance.AddMob( _mob_ai );
			}
		}
	}

	// 광분 공격 처리
	protected void WideAttackProcess( string aniName, Object prefab )
	{
		if( prefab != null )
		{
			// Placed at the boss's position and rotation; a null prefab only skips the effect.
			Instantiate( prefab, _bossObj.transform.position, _bossObj.transform.rotation );
		}

		// The player is hit with no range check.
		SendHitMessage(aniName, LevelManager.instance.GetMyPlayer());
	}

	// 공격 포인터 반경에 있으면 성공
	private void GroundAttack( string aniName, int attackPointIdx )
	{
		GameObject _myPlayerObj = LevelManager.instance.GetMyPlayer();
		bool isHit = BossAttackPointManager.Instance.CheckRadius( this.transform.parent.gameObject, _myPlayerObj, attackPointIdx );
		if( isHit == false )
		{
			return;
		}

		// 같은 프레임에 두번 보내지지 않도록
		if( Time.frameCount == _prevAttackFrameCount )
		{
			return;
		}

		SendHitMessage(aniName, _myPlayerObj);		
		_prevAttackFrameCount = Time.frameCount;
	}

	// 오브젝트에 의한 공격 콜백
	protected void OnAttackedByProp( string aniName, GameObject target )
	{
		SkillData _skillData = _bossSkillMgr.GetSkillData( aniName );
		if( _skillData == null )
		{
			return;
		}

		SendHitMessage(aniName, target);
	}
	
	// 타겟에게 명중 메세지를 보냄
	private void SendHitMessage(string aniName, GameObject target )
	{
		SkillData _skillData = _bossSkillMgr.GetSkillData( aniName );
		if( _skillData == null )
		{
			return;
		}
		
		HitData _hitData = _skillData.normalHit;
		_hitData.isCritical = false;
		_hitData.damageMul = _skillData.damageMul;
		_hitData.multiTargetType = _skillData.multiTargetType;
		_hitData.skillIndex = 0;
		_hitData.multiTargetRange = _skillData.multiTargetRange;
		_hitData.projectile = _skillData.projectile;
		// Giving the hit its own BuffData objects keeps whatever the receiver does to them away
		// from the buffs stored in the skill data.
		_hitData.buffData = new BuffData( _skillData.buffData );	// 복제하여 사용
		_hitData.buffData2 = new BuffData( _skillData.buffData2 );	// 복제하여 사용
		_hitData.hitSound = AudioClipCache.GetAudioClip( _skillData.hitSoundName );
		_hitData.hitInterval = _skillData.hitInterval;
		_hitData.ai = _bossAI;

		// Projectile skills send nothing from here; only non-projectile hits reach the AI through
		// this method.
		if( _hitData.projectile == false )
		{
			// 피격 메세지 보냄
			_bossAI.SendHitMessage( _hitData, target );
		}
	}

	/// <summary>
	/// Adds each of the skill's two buffs to the boss's own buff manager, but only when
	/// BuffManager.IsSelf accepts that buff's type.
	/// </summary>
	private void CheckBuffToSelf( SkillData skillData )
	{
		HitData _hitData = new HitData();
		_hitData.ai = _bossAI;
		_hitData.buffData = new BuffData(skillData.buffData);	// 복제하여 사용
		_hitData.buffData2 = new BuffData(skillData.buffData2);	// 복제하여 사용

		if( BuffManager.IsSelf( skillData.buffData.type ) == true )
		{
			_bossAI._buffManager.AddBuff( _hitData.buffData, _hitData, false );
		}

		if( BuffManager.IsSelf( skillData.buffData2.type ) == true )
		{
			_bossAI._buffManager.AddBuff( _hitData.buffData2, _hitData, false );
		}
	}
}
