/*
 * Fires a level regen event once, the first time the local player is inside this trigger. The
 * trigger ID is the number taken from the object's name.
 */
using UnityEngine;


public class RegenTrigger : MonoBehaviour
{
    bool isEnabled_ = true;

    void OnTriggerEnter(Collider other)
    {
        if (isEnabled_ && other.gameObject == LevelManager.instance.GetMyPlayer())
        {
            isEnabled_ = false;

            int triggerID = CommonUtil.GetNumberFromString(name);
            LevelRoundData.instance.RegenTrigger(triggerID);
        }
    }

    void OnTriggerStay(Collider other)
    {
        // Stay events let a player who is already inside fire the trigger.
        OnTriggerEnter(other);
    }
}
