using UnityEngine;
using System.Collections;

// 랜덤으로 원하는 위치에 오는 프랍을 생성
public class BossAttackPropRandom : BossAttackProp
{
	public Object[] _propPrefab;		// 프랍 오브젝트 리스트 ( 에디터에 설정 )
	public float _radius = 0f;			// 반경 ( 에디터에 설정 )

	/// <summary>
	/// Each prefab lands at a random point within _radius of the target, or of this object when
	/// there is no target.
	/// </summary>
	void Start()
	{
		foreach( Object _prop in _propPrefab )
		{
			// 프랍 생성
			Vector3 center_pos = _target != null ? _target.transform.position : this.transform.position;
			Vector3 to_pos = RandomPositonBy( center_pos, _radius );

			// 이동할 위치를 nv 위로 보정하여 준다.
			NavMeshHit hit;
			// The point snaps to the nearest Default navmesh spot within _radius; if none is
			// found, the raw point is used.
			if( NavMesh.SamplePosition( to_pos, out hit, _radius, 1 << NavMesh.GetNavMeshLayerFromName( "Default" ) ) )
			{
				to_pos = hit.position;
			}

			GameObject _propObj = Instantiate( _prop, to_pos, Quaternion.identity ) as GameObject;
			BossAttackPropSingle _singleProp = _propObj.GetComponent<BossAttackPropSingle>();
			if( _singleProp != null )
			{
				_singleProp.OwnerAnimationName = _ownerAniName;
				_singleProp.Target = _target;
				_singleProp.OnHitCallback = _onHitCallback;
			}
			else
			{
				Debug.LogWarning( ">>>>> BossAttackPropRandom : Not exist component BossAttackPropSingle" );
			}
		}

		// 0.5초 후 삭제
		StartCoroutine( DestroyBySelf() );
	}

	// 중심 좌표에서 반경 안의 랜덤 위치
	private Vector3 RandomPositonBy( Vector3 centerPos, float radius )
	{
		Vector2 vpos = Random.insideUnitCircle;
		Vector3 pos = new Vector3( vpos.x, 0 , vpos.y );
		// insideUnitCircle maps to the XZ plane, so the y of the center is kept.
		return centerPos + (pos * radius);
	}

	IEnumerator DestroyBySelf()
	{
		yield return new WaitForSeconds( 0.5f );
		Destroy( this.gameObject );
	}
}
