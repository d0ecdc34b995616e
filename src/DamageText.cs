using UnityEngine;

/// <summary>
/// Simple script that has its own damage text.
/// </summary>

public class DamageText : MonoBehaviour
{
	HUDText mText;

	public HUDText hudText { get { return mText; } }

	/// <summary>
	/// Create the damage text.
	/// </summary>
	
	public void Init (GameObject prefab)
	{
		// Without a HUD root there is nowhere to parent the text, so this component removes itself
		// and mText stays null.
		if (HUDRoot.go == null) { Object.Destroy(this); return; }

		GameObject go = NGUITools.AddChild(HUDRoot.go, prefab);
		mText = go.GetComponentInChildren<HUDText>();
		go.AddComponent<UIFollowTarget>().target = transform;
	}

	void OnDestroy ()
	{
		if (null != mText)
			Destroy(mText.gameObject);
	}
}
