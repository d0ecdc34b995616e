/*
 * A click deactivates the camera that renders this object's layer, if one is found.
 */
using UnityEngine;

public class ClickClose : MonoBehaviour {

	void OnClick()
	{
		UnityEngine.Camera cam = NGUITools.FindCameraForLayer(gameObject.layer);

		if(null != cam)
		{
			NGUITools.SetActive(cam.gameObject, false);
		}
	}
}
