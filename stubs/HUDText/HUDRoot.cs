// Stand-in for NGUI's HUD Text add-on: HUDRoot, the object HUD texts are parented to.
using UnityEngine;

public class HUDRoot : MonoBehaviour
{
	static public GameObject go;

	void Awake()
	{
		go = gameObject;
	}
}
