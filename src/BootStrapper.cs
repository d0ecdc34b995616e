/*
 * Loads the sceneBase scene additively on Awake whenever LevelManager.instance is still null.
 */
using UnityEngine;

public class BootStrapper : MonoBehaviour {

    // Use this for initialization
    void Awake () {
	    if (null == LevelManager.instance){
            Application.LoadLevelAdditive("sceneBase");
        }
	}
}
