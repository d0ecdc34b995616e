/*
 * A click uses the player's heal only when time is running and the slider is empty. Success
 * refills the slider, which Update drains from 1 to 0 over 45 seconds.
 */
using UnityEngine;

public class ClickHeal : MonoBehaviour {

	UISlider slider_;

	void Awake()
	{
		slider_ = GetComponentInChildren<UISlider>();
	}

	void OnClick()
	{
		if(Time.timeScale <= 0)
			return;

		if(slider_.sliderValue > 0)
			return;

		AI ai = LevelManager.instance.GetMyPlayerAI();

		if(ai._skillManager.UseHeal())
		{
			slider_.sliderValue = 1;
		}
	}


	void Update()
	{
		if(slider_.sliderValue <= 0) return;
		slider_.sliderValue -= Time.deltaTime / 45f;
	}
}
