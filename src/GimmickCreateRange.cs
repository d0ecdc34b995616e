using UnityEngine;

/// <summary>
/// A struct: GimmickManager sets the fields of its never-constructed field in Awake.
/// </summary>
[System.Serializable]
public struct GimmickCreateRange
{
	public float minX;
	public float maxX;
	public float minZ;
	public float maxZ;
}
