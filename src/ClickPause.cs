/*
 * Deactivated in tutorials. A click pauses unless the UI is fading or time scale is already zero.
 */
using UnityEngine;

public class ClickPause : MonoBehaviour {
	
	void Start()
	{
		if(SharedData.IsTutorial())
		{
			this.gameObject.SetActive(false);
		}
	}
	
	void OnClick()
	{
		if(LevelUIManager.IsFading())
			return;

		if (Time.timeScale <= 0)
			return;
		
		LevelUIManager.instance.PauseGame(true);
	}
}
