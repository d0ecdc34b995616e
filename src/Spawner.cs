using UnityEngine;

/// <summary>
/// Creates effect and gimmick objects from their prefabs. Nothing hands them back, so each spawn is
/// a new instance that its user destroys.
/// </summary>
public static class Spawner
{
	public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		return Object.Instantiate(prefab, position, rotation) as GameObject;
	}
}
