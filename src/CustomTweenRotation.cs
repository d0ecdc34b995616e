/*
 * Tweens an object's local rotation by linearly interpolating Euler angles between `from` and `to`
 * each update and rebuilding the quaternion from the result; Begin reads the current rotation as
 * the start.
 */
using UnityEngine;

/// <summary>
/// Tween the object's rotation.
/// </summary>

public class CustomTweenRotation : UITweener
{
		Transform mTrans;

		public Vector3 from;
		public Vector3 to;
		
	/// <summary>
	/// Looks up the transform on first use and reuses it afterwards.
	/// </summary>
	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

		public Quaternion rotation { get { return cachedTransform.localRotation; } set { cachedTransform.localRotation = value; } }

	/// <summary>
	/// Tween the value.
	/// </summary>

	protected override void OnUpdate (float factor, bool isFinished)
	{
		// Angles are lerped component by component, so with from.y = 350 and to.y = 10 the object
		// sweeps back through 340 degrees rather than 20.
		Vector3 euler = Vector3.Lerp(from, to, factor);				
		cachedTransform.localRotation = Quaternion.Euler(euler);
	}

	/// <summary>
	/// Start the tweening operation.
	/// </summary>

	static public CustomTweenRotation Begin (GameObject go, float duration, Quaternion rot)
	{
		CustomTweenRotation comp = UITweener.Begin<CustomTweenRotation>(go, duration);
		// eulerAngles yields values in 0..360, which sets the range the lerp above works in.
		comp.from = comp.rotation.eulerAngles;
		comp.to = rot.eulerAngles;

		// A zero or negative duration jumps straight to the end pose and disables the tween, so no
		// frames animate.
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
