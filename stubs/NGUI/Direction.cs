// Stand-in for NGUI 2: AnimationOrTween.Direction, the way an animation or tween plays.
namespace AnimationOrTween
{
	public enum Direction
	{
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}
}
