/*
 * Builds a health bar from a prefab under the HUD root, makes it follow this object's transform,
 * and exposes its slider; an optional pulsing warning sprite is switched on and off by
 * ShowWarning.
 */
using UnityEngine;

/// <summary>
/// Simple script that has its own healthbar.
/// </summary>

public class HPBar : MonoBehaviour
{
	UISlider mSlider;
	UISprite mWarning;

	public UISlider uiSlider { get { return mSlider; } }

	/// <summary>
	/// Create the HP bar.
	/// </summary>
	
	public HPBar Init (GameObject prefab)
	{
		// With no HUD root the component removes itself and returns null, so callers must check
		// the result before using it.
		if (HUDRoot.go == null) { Object.Destroy(this); return null; }
		
		GameObject go = NGUITools.AddChild(HUDRoot.go, prefab);
		mSlider = go.GetComponentInChildren<UISlider>();
		TweenAlpha ta = go.GetComponentInChildren<TweenAlpha>();
		if (null != ta) {
			mWarning = ta.GetComponent<UISprite>();
		}
		go.AddComponent<UIFollowTarget>().target = transform;
		ShowWarning(false);
		return this;
	}
	
	void OnDestroy ()
	{
		if (null != mSlider)
			Destroy(mSlider.gameObject);
		if (null != mWarning)
			Destroy(mWarning.gameObject);
	}

	public void ShowWarning(bool show)
	{
		if (null != mWarning) {
			TweenAlpha ta = mWarning.GetComponent<TweenAlpha>();
			ta.enabled = show;
			mWarning.alpha = (show) ? (1f) : (0f);
		}
	}
}
