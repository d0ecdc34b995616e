using UnityEngine;
using System.Collections;

// 보스 캐릭터 프랍 ( 트리거 보스 캐릭터의 방향, 캐릭터 위치로 강제로 이동 시킴 )
public class BossAttackPropSingle : BossAttackProp
{
	public enum PropType { Normal = 0, Fall, Wide, Warning }
	
	public PropType _propType = PropType.Normal;		// 프랍 타입( 타입에 따라 프랍이 등장 )
	public float _activeTime = 0f;						// 프랍이 자동으로 등장하는 시간
	public GameObject _attackObj;						// 공격을 할 오브젝트 프랍 ( 실제로 위치 변경용 )
	public GameObject _warningEffect;					// 위험지역 이펙트
	public GameObject _fallingEndEffect;				// 떨어짐 종료 이펙트
	public AudioSource _audioSource;					// 오디오 소스
	public float _attackRadius = 0f;					// 공격 반경 ( 에디터에 설정 )
	
	private bool _showGizmo = false;
	private bool _doUpdate = false;

	void Awake()
	{
		// 실제 항목 오브젝트는 감춤
		if( _attackObj != null )
		{
			_attackObj.SetActive( false );
		}

		// 연출용 떨어짐 오브젝트는 감춤
		if( _fallingEndEffect != null )
		{
			_fallingEndEffect.SetActive( false );
		}

		// 연출용 경고 이펙트는 보여줌
		if( _warningEffect != null )
		{
			_warningEffect.SetActive( true );
		}
	}
	
	/// <summary>
	/// Each type activates after _activeTime seconds; a Fall prop then drops from the Update loop.
	/// </summary>
	IEnumerator Start () 
	{
		yield return new WaitForSeconds( _activeTime );
		ActiveProp();
	}

	void Update()
	{
		if( _doUpdate == false )
		{
			return;
		}

		switch( _propType )
		{
		// 낙하 등장
		case PropType.Fall:
			UpdatePosition();
			break;
		}
	}

	// 위치 변경
	private void UpdatePosition()
	{
		Vector3 pos = _attackObj.transform.position;
		// The fall ends when the attack object's world y reaches 0 or below.
		if( pos.y <= 0 )
		{
			// 떨어짐 종료
			OnFinishFallingProp();
		}
		else
		{
			// Drops 0.25 units per frame at 60 fps, i.e. 15 units per second, so the 10-unit lift
			// takes about 0.67 s.
			pos.y -= 0.25f * Time.deltaTime * 60f;
			_attackObj.transform.position = pos;
			_attackObj.transform.rotation = Quaternion.LookRotation( new Vector3( 0, 0.2f, 0 ) );
		}
	}

	// 프랍 오브젝트 활성화
	private void ActiveProp()
	{
		switch( _propType )
		{
		// 보통
		case PropType.Normal:
			ActiveNormalProp();
			break;
			
		// 낙하 등장
		case PropType.Fall:
			ActiveFallingProp();
			break;
			
		// 굉폭 등장
		case PropType.Wide:
			ActiveWideProp();
			break;
			
		// 지역 경고
		case PropType.Warning:
			ActiveWarningProp();
			break;
		};
	}

	// 보통 프랍 활성화
	private void ActiveNormalProp()
	{
		// 보여줌
		_attackObj.SetActive( true );

		// 재생
		AudioManager.PlaySFX( _audioSource );

		// 경고 이펙트는 감춤
		if( _warningEffect != null )
		{
			_warningEffect.SetActive( false );
			NgObject.RemoveAllChildObject( _warningEffect, true );
		}

		// 타겟이 존재하는 겨우 반경안의 타겟인가 설정에 따라 명중 처리
		if( _target != null )
		{
			CheckHitRadius();
		}

		// 일정 시간 후 삭제
		StartCoroutine( DestroyProp( 3f ) );
	}

	// 낙하 등장 프랍 활성화
	private void ActiveFallingProp()
	{
		// 보여줌
		_attackObj.SetActive( true );

		// 재생
		AudioManager.PlaySFX( _audioSource );

		// 움직일 y값
		Vector3 pos = _attackObj.transform.position;
		// The prop is raised 10 units so that it falls back down to ground level.
		pos.y += 10f;
		_attackObj.transform.position = pos;

		_doUpdate = true;
	}

	// 굉폭 프랍 활성화
	private void ActiveWideProp()
	{
		// 보여줌
		_attackObj.SetActive( true );

		// 재생
		AudioManager.PlaySFX( _audioSource );

		// 일정 시간 후 삭제
		StartCoroutine( DestroyProp( 3f ) );
	}

	// 주의 프랍 활성화
	private void ActiveWarningProp()
	{
		// 보여줌
		_warningEffect.SetActive( true );

		// 일정 시간 후 삭제
		StartCoroutine( DestroyProp( 3f ) );
	}

	// 떨어짐 종료
	private void OnFinishFallingProp()
	{
		_doUpdate = false;

		// 타겟이 존재하는 겨우 반경안의 타겟인가 설정에 따라 명중 처리
		if( _target != null )
		{
			CheckHitRadius();
		}

		// 감춤
		_attackObj.SetActive( false );
		// Fall props need both _warningEffect and _fallingEndEffect assigned, or these calls
		// throw.
		_warningEffect.SetActive( false );
		
		// 종료 이펙트 보여줌
		_fallingEndEffect.SetActive( true );

		// 일정 시간 후 삭제
		StartCoroutine( DestroyProp( 2f ) );
	}

	// 삭제
	IEnumerator DestroyProp( float delayTime )
	{
		if( delayTime > 0f )
		{
			yield return new WaitForSeconds( delayTime );
		}

		Destroy( this.gameObject );
	}

	// 타겟이 반경안에 있나 체크
	private void CheckHitRadius()
	{
		NavMeshAgent _agent = _target.GetComponentInChildren<NavMeshAgent>();
		if( _agent == null )
		{
			return;
		}

		// 거리로 체크
		float distance = Vector3.Distance( _target.transform.position, this.transform.position );
		// Measured from this prop's root, not from the falling _attackObj.
		if( distance < ( _attackRadius + _agent.radius ) )
		{
			if( _onHitCallback != null )
			{
				_onHitCallback( _ownerAniName, _target );
			}
		}
	}
}
