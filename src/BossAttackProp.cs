/*
 * Base for spawned attack props, carrying the animation name, target and hit callback as
 * write-only properties for subclasses to read.
 */
using UnityEngine;

public class BossAttackProp : MonoBehaviour
{
	protected string _ownerAniName = null;
	protected GameObject _target = null;
	protected CallbackOnHitByProp _onHitCallback = null;

	public string OwnerAnimationName { set { _ownerAniName = value; } }
	public GameObject Target { set { _target = value; } }
	public CallbackOnHitByProp OnHitCallback { set { _onHitCallback = value; } }
}
