using UnityEngine;
using System.Collections;

/// <summary>
/// Sits on a character's model and flies the projectiles of its projectile skills: the hit is sent
/// when the projectile reaches the target, where the hit prefab plays its impact.
/// </summary>
public class ProjectileManager : MonoBehaviour
{
	[System.Serializable]
	public class ProjectileData
	{
		public GameObject prefab;
		public GameObject hitPrefab;
		public float speed = 20f;
	}

	public void Shoot(HitData hitData, GameObject target)
	{
		StartCoroutine(Fly(hitData, target));
	}

	/// <summary>
	/// Follows the target as it moves. A target that is gone or hidden before arrival gets no hit,
	/// and a skill without projectile data hits at once.
	/// </summary>
	IEnumerator Fly(HitData hitData, GameObject target)
	{
		ProjectileData data = hitData.projData;
		Vector3 pos = transform.position;
		GameObject obj = (null != data && null != data.prefab) ? Instantiate(data.prefab, pos, transform.rotation) as GameObject : null;

		while (null != data && null != target && target.activeSelf && pos != target.transform.position)
		{
			pos = Vector3.MoveTowards(pos, target.transform.position, data.speed * Time.deltaTime);
			if (null != obj)
			{
				obj.transform.position = pos;
			}
			yield return null;
		}

		if (null != obj)
		{
			Destroy(obj);
		}

		if (null == target || !target.activeSelf)
		{
			yield break;
		}

		if (null != data && null != data.hitPrefab)
		{
			Spawner.Spawn(data.hitPrefab, pos, Quaternion.identity);
		}
		hitData.ai.SendHitMessage(hitData, target);
	}
}
