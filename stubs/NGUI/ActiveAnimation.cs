// Stand-in for NGUI 2: ActiveAnimation, playing an object's default animation forward or in reverse.
using UnityEngine;
using AnimationOrTween;

public class ActiveAnimation : MonoBehaviour
{
	Direction mLastDirection = Direction.Toggle;

	static public ActiveAnimation Play(Animation anim, Direction playDirection)
	{
		if (!NGUITools.GetActive(anim.gameObject)) return null;
		ActiveAnimation aa = anim.GetComponent<ActiveAnimation>();
		if (aa == null) aa = anim.gameObject.AddComponent<ActiveAnimation>();
		if (playDirection == Direction.Toggle)
		{
			playDirection = (aa.mLastDirection != Direction.Forward) ? Direction.Forward : Direction.Reverse;
		}
		aa.mLastDirection = playDirection;
		anim.Play();
		// Only the default clip's state gets its speed and time here, while NGUI's ActiveAnimation
		// sets every AnimationState the Animation holds.
		AnimationState state = (anim.clip != null) ? anim[anim.clip.name] : null;
		if (state != null)
		{
			state.speed = Mathf.Abs(state.speed) * (int)playDirection;
			if (playDirection == Direction.Reverse && state.time == 0f) state.time = state.length;
			else if (playDirection == Direction.Forward && state.time == state.length) state.time = 0f;
		}
		return aa;
	}
}
