/*
 * Turns off input collision on the assigned UI camera while this object is enabled, and restores
 * it when disabled. The two extra methods let tween callbacks trigger the same switches.
 */
using UnityEngine;

public class ToggleLayerCollision : MonoBehaviour {
	public UICamera layerCamera;

	void OnEnable() {
		if( null != layerCamera ) {
			layerCamera.EnableCollision( false );
		}
	}

	void OnDisable() {
		if( null != layerCamera ) {
			layerCamera.EnableCollision( true );
		}
	}

	void EnableLayerCollision() {
		// for UITweener callback
		OnEnable();
	}

	void DisableLayerCollision() {
		// for UITweener callback
		OnDisable();
	}
}
