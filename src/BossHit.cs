/*
 * Hits on a boss cause no reaction: the state turns itself off at once and goes back to targeting
 * the current target.
 */
using UnityEngine;

public class BossHit : State
{
	void OnEnable()
	{
        this.enabled = false;
        _ai.GotoTargetedState(_ai._targetObject);
	}
}
