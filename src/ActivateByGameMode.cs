/*
 * Shows only the scene objects that belong to the current game mode, each time the component is
 * enabled. OnEnable first deactivates every listed object and then activates one array chosen from
 * SharedData's mode. Clearing first keeps objects from an earlier mode from staying visible. Stage
 * and Hell share one array.
 */
using UnityEngine;

public class ActivateByGameMode : MonoBehaviour
{
    public GameObject[] stageModeObject;
    public GameObject[] survivorModeObject;
    public GameObject[] pvpModeObject;
    public GameObject[] BossModeObject;
    public GameObject[] pvpNewbieModeObject;

    void OnEnable()
    {
        InactiveAll();

        // A mode with no case below leaves every listed object inactive.
        switch (SharedData.GetGameMode())
        {
            case GameMode.Stage:
            case GameMode.Hell:
                foreach (GameObject a in stageModeObject)
                    a.SetActive(true);
                break;
            case GameMode.Survivor:
                foreach (GameObject a in survivorModeObject)
                    a.SetActive(true);
                break;
            case GameMode.PvP:
                // When b_newbiePvp is set, the newbie PvP objects are shown in place of the
                // regular PvP ones.
                if (FriendManager.instance.b_newbiePvp == false)
                {
                    foreach (GameObject a in pvpModeObject)
                        a.SetActive(true);
                }
                else
                {
                    foreach (GameObject a in pvpNewbieModeObject)
                        a.SetActive(true);
                }
                break;
            case GameMode.Boss:
                foreach (GameObject a in BossModeObject)
                    a.SetActive(true);
                break;
        }
    }

    void InactiveAll()
    {
        foreach (GameObject a in stageModeObject)
            a.SetActive(false);

        foreach (GameObject a in survivorModeObject)
            a.SetActive(false);

        foreach (GameObject a in pvpModeObject)
            a.SetActive(false);

        foreach (GameObject a in pvpNewbieModeObject)
            a.SetActive(false);

        foreach (GameObject a in BossModeObject)
            a.SetActive(false);
    }
}
