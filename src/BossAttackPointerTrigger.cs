/*
 * Decides a hit by distance: the target counts as inside when it is closer than this pointer's
 * radius plus its NavMeshAgent radius, and without an agent it never does.
 */
using UnityEngine;

public class BossAttackPointerTrigger : MonoBehaviour 
{
	public float _radius = 0f;		// 충돌 반경 ( 에디터에 설정 )

	// 범위안에 있는지 체크
	public bool IsInRadius( int idx, GameObject target )
	{
		NavMeshAgent _agent = target.GetComponentInChildren<NavMeshAgent>();
		if( _agent == null )
		{
			return false;
		}

		// 거리로 체크
		float distance = Vector3.Distance( this.transform.position, target.transform.position );
		if( distance < ( _radius + _agent.radius ) )
		{
			return true;
		}
		return false;
	}
}
