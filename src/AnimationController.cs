using UnityEngine;

/// <summary>
/// Sits on a character's model: plays its named clips through the legacy Animation component and
/// hands effect signals on to the model's EffectController.
/// </summary>
public class AnimationController : MonoBehaviour
{
	private Animation animation_;
	private EffectController effect_;

	void Awake()
	{
		animation_ = GetComponentInChildren<Animation>();
		effect_ = GetComponentInChildren<EffectController>();
	}

	public bool IsExist(string aniName)
	{
		return null != animation_ && null != animation_[aniName];
	}

	public bool IsPlaying(string aniName)
	{
		return IsExist(aniName) && animation_.IsPlaying(aniName);
	}

	/// <summary>
	/// A clip the model lacks is skipped. Playing a clip that is already playing does not restart
	/// it, so callers Stop first when they need that.
	/// </summary>
	public void Play(string aniName, bool crossFade)
	{
		if (!IsExist(aniName))
		{
			return;
		}

		if (crossFade)
		{
			animation_.CrossFade(aniName);
		}
		else
		{
			animation_.Play(aniName);
		}
	}

	/// <summary>
	/// Plays the clip as a loop, whatever wrap mode the clip was set up with.
	/// </summary>
	public void PlayWithCheckLoop(string aniName, bool crossFade)
	{
		if (IsExist(aniName))
		{
			animation_[aniName].wrapMode = WrapMode.Loop;
		}
		Play(aniName, crossFade);
	}

	public void Stop()
	{
		if (null != animation_)
		{
			animation_.Stop();
		}
	}

	public void SendEffectSignal(string signal)
	{
		if (null != effect_)
		{
			effect_.OnSignal(signal, true);
		}
	}

	public void SendEffectStopSignal(string signal)
	{
		if (null != effect_)
		{
			effect_.OnSignal(signal, false);
		}
	}

	public void StopAllEffects()
	{
		if (null != effect_)
		{
			effect_.StopAllEffects();
		}
	}
}
