using UnityEngine;

/// <summary>
/// Added by EffectTest to the animated model of the effect viewer, so the clips' animation events
/// find a receiver there; the code calls none of its members.
/// </summary>
public class AnimationEventListener : MonoBehaviour
{
}
