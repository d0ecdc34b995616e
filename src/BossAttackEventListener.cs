/*
 * Routes animation events from a boss's clips: warning areas go to the BossAttackPointManager
 * singleton, attacks and prop attacks go to a BossAttackManager found at Start, and camera shakes
 * go to PlayerTargetCamera.
 */
using UnityEngine;

public class BossAttackEventListener : MonoBehaviour
{
    public enum EventType
    {
        ShowWarningArea = 0,
        ActiveBossAttackPoint = 1,
    }

    private BossAttackManager _bossAtkManager;

    void Start()
    {
        // Searches from the parent, so a BossAttackManager on a sibling object is found too.
        _bossAtkManager = transform.parent.gameObject.GetComponentInChildren<BossAttackManager>();
    }

    void ShowWarningArea(AnimationEvent evt)
    {
        BossAttackPointManager.Instance.ShowWarningArea(evt.intParameter, evt.objectReferenceParameter);
    }

    void ActiveBossAttackPoint(AnimationEvent evt)
    {
		_bossAtkManager.AttackProcess(evt);
    }

	void AttackWithProp(AnimationEvent evt)
	{
        string atkType;
        // A non-empty string parameter wins; otherwise the animation state's name is used, and if
        // there is no state the empty or null string is passed on.
        if(!string.IsNullOrEmpty(evt.stringParameter) || evt.animationState == null)
        {
            atkType = evt.stringParameter;
        }
        else
        {
            atkType = evt.animationState.name;
        }

        UnityEngine.Object propPrefab =  evt.objectReferenceParameter;

        // Events without a prefab reference are ignored.
        if (propPrefab != null)
        {
			_bossAtkManager.PropAttackProcess(atkType, propPrefab);
		}
	}

    void ShakeCamera(AnimationEvent evt)
    {
        if ( PlayerTargetCamera.instance == null) return;
            
        PlayerTargetCamera.instance.ShakeCamera();
    }
}
