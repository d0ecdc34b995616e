/*
 * While this component is enabled, the listed objects' colliders are off. Disabling it turns them
 * all back on, whatever their earlier state.
 */
using UnityEngine;

public class ToggleEnableCollider : MonoBehaviour
{
	public GameObject[] objectList;

	void OnEnable()
	{
		Collider col;
		foreach (GameObject obj in objectList)
		{
			col = obj.collider;
			if (null != col)
			{
				col.enabled = false;
			}
		}
	}
	
	void OnDisable()
	{
		Collider col;
		foreach (GameObject obj in objectList)
		{
			col = obj.collider;
			if (null != col)
			{
				col.enabled = true;
			}
		}
	}
}
