/*
 * Zooms the player camera in when activated and out when deactivated, ignoring the toggle while
 * paused or with no camera.
 */
using UnityEngine;

public class ToggleZoom : MonoBehaviour {

	void OnActivate(bool bActivate)
	{
		if (Time.timeScale <= 0.0f)
		{
			return;
		}
		
		if (null == PlayerTargetCamera.instance)
		{
			return;
		}
		
		if (bActivate)
		{			
			PlayerTargetCamera.instance.ZoomIn();			
		}
		else
		{
			PlayerTargetCamera.instance.ZoomOut();			
		}
	}
}
