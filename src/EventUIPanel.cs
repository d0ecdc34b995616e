/*
 * Hides every object in halloweenObject once, when Start runs.
 */
using UnityEngine;

public class EventUIPanel : MonoBehaviour
{
    public GameObject[] halloweenObject;

    void Start()
    {
        foreach (GameObject a in halloweenObject)
            a.SetActive(false);
    }   	
}
