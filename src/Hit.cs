/*
 * Handles a character being hit. On entry it stops navigation, picks an animation, and adds a
 * knockback impulse directed away from the hitter. Each frame it slides the agent by the decaying
 * impulse and leaves for the targeted state once the reaction ends. A normal hit ends when its
 * animation and crowd-control buffs are over; a ForcedWeak hit plays no animation and ends when
 * the push has faded.
 */
using UnityEngine;

public class Hit : State
{
	private Vector3 _impact = new Vector3();

	void OnEnable()
	{
		_navAgent.updatePosition = true;
		_ai.StopNavMeshAgent();
		
		// ForcedWeak hits keep the current animation and only push the character.
		if(_ai._hitData.hitType != HitType.ForcedWeak )
		{
			_aniCtrl.Stop();

			if( _ai._buffManager.IsExist(BuffType.Stun)
                || _ai._buffManager.IsExist(BuffType.Snare)
                || _ai._buffManager.IsExist(BuffType.Web)
                || _ai._buffManager.IsExist(BuffType.Holic))
			{
				string animationName;
				if (_aniCtrl.IsExist("wait"))
					animationName = "wait";
				else
					animationName = "idle";
				
				_aniCtrl.Play(animationName, false);
			}
			else if( _aniCtrl.IsExist("hit") )
				_aniCtrl.Play("hit", false);
			else
				_aniCtrl.Play("hit01", false);//통통튄다.
		}
		AddImpact( _ai._hitData.force );
	}

	void Update()
	{
		if( UnityEngine.Mathf.Abs(_impact.magnitude) > 0.2f )
		{
			// Moves through the agent so the push stays on the navmesh, and only while the impulse
			// is above 0.2.
			_navAgent.Move( _impact * Time.deltaTime );
		}

		// The impulse decays each frame; at 50 fps the factor is 0.1, so about 90% remains per
		// frame.
		_impact = Vector3.Lerp (_impact , Vector3.zero, 5 * Time.deltaTime);
		if( ( _ai._hitData.hitType != HitType.ForcedWeak && !IsHitPlaying() ) ||
			( _ai._hitData.hitType == HitType.ForcedWeak && _impact.magnitude <= 0.2f ) )
		{
			_ai.GotoTargetedState(null);//null이면 그냥 Idle로 간다.
		}
	}

	private void AddImpact( float force )
	{
		if (null == _ai._hitterObject)
			return;
		
        var rootPos = GetPosition();
        var hitterRootPos = _ai._hitterObject.transform.position;
        
		Vector3 direction =  rootPos - hitterRootPos;
		// Heavier characters are pushed less: force 10 and mass 2 give an initial speed of 5 units
		// per second away from the hitter.
		_impact += direction.normalized * force / _ai.data.mass;
		_aniCtrl.SendEffectSignal("dust");
	}

	public bool IsHitPlaying()
	{
		// Any of these control buffs keeps the hit state active whatever animation is playing,
		// including Freeze, which OnEnable does not check.
		if(_ai._buffManager.IsExist(BuffType.Stun) || _ai._buffManager.IsExist(BuffType.Snare) || _ai._buffManager.IsExist(BuffType.Freeze) || _ai._buffManager.IsExist(BuffType.Web) || _ai._buffManager.IsExist(BuffType.Holic))
			return true;
		
        if (_aniCtrl.IsExist("hit"))
            return _aniCtrl.IsPlaying("hit");
        else
            return _aniCtrl.IsPlaying("hit01");
    }
}
