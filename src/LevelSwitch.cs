/*
 * Keeps a switch's trigger collider off until OpenSwitch, which enables it, plays the "open" clip
 * if there is one and starts the effect.
 */
using UnityEngine;

public class LevelSwitch : MonoBehaviour
{
	//========================================================
	// Provate variew

	private SphereCollider collider_;
	private Animation animation_;
	private CustomEffectComponent effect_;

	private void Awake()
	{
		collider_ = GetComponentInChildren<SphereCollider>();
		collider_.enabled = false;

		// Awake needs a SphereCollider and a CustomEffectComponent among the children, and lifts
		// the effect to 0.2 above its parent. The Animation may be missing.
		effect_ = GetComponentInChildren<CustomEffectComponent>();
		Vector3 localPos = effect_.transform.localPosition;
		localPos.y = 0.2f;
		effect_.transform.localPosition = localPos;

		animation_ = GetComponentInChildren<Animation>();
	}

	private void OpenSwitch()
	{
		collider_.enabled = true;
		
		if (animation_ != null && animation_["open"] != null)
		{
			animation_.Play("open");
		}
		
		effect_.Play();
	}
}
