using UnityEngine;

/// <summary>
/// The level's animation signal object; the level loader clears the reference when it destroys the
/// level's objects.
/// </summary>
public class AnimationSignalUtil : MonoBehaviour
{
	public static AnimationSignalUtil instance;
}
