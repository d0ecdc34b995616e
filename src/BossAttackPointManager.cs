/*
 * Holds the boss's attack pointer objects, hides them on load and publishes itself through the
 * static Instance. Attack code uses it to test whether a target is within a pointer's radius or to
 * spawn a warning effect at a pointer.
 */
using UnityEngine;

public class BossAttackPointManager : MonoBehaviour 
{
	public GameObject[] _attackPointers = new GameObject[4];		// 공격 포인터 ( 에디터에서 설정 )
	public static BossAttackPointManager Instance;					// 인스턴스


	void Awake()
	{
		Instance = this;

		foreach( GameObject point in _attackPointers )
		{
			point.SetActive( false );
		}
	}

	void OnDestroy()
	{
		Instance = null;
	}

	// 반경으로 충돌처리
	public bool CheckRadius( GameObject attacker, GameObject target, int pointerIdx )
	{
		// pointerIdx must lie within _attackPointers; an index outside it throws instead of
		// returning false.
		BossAttackPointerTrigger point = _attackPointers[pointerIdx].GetComponent<BossAttackPointerTrigger>();
		if( point == null )
		{
			return false;
		}
		
		// 포인트 범위안에 있으면 명중 "true"
		if( point.IsInRadius( pointerIdx, target ) == true )
		{
			return true;
		}
		
		return false;
	}

	// 공격 지역 표시
	public void ShowWarningArea( int pointIdx, Object warningEffectPrefab )
	{
		Vector3 at_position = _attackPointers[pointIdx].transform.position;
		Quaternion at_rotation = _attackPointers[pointIdx].transform.rotation;
		Instantiate( warningEffectPrefab, at_position , at_rotation );
	}
}
