/*
 * Keeps the summon point objects and exposes them through the static instance.
 * GetRecallPointObject returns null for a missing array or for an index outside 0 to Length - 1,
 * and logs the out-of-range case.
 */
using UnityEngine;

// 소환 포인터 인덱스로 소환할 위치를 돌려줌
public class BossRecallPointerManager : MonoBehaviour 
{
	public static BossRecallPointerManager instance;	// 인스턴스

	public GameObject[] recallPointers;			// 소환 포인터 ( 에디터에 설정 )

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		instance = null;
	}

	public GameObject GetRecallPointObject( int pointIdx )
	{
		if( recallPointers == null )
		{
			return null;
		}

		if( pointIdx < 0 || recallPointers.Length <= pointIdx )
		{
			Debug.LogWarning( ">>>>> Invalidate point index. :" + pointIdx.ToString() );
			return null;
		}

		return recallPointers[pointIdx];
	}
}
