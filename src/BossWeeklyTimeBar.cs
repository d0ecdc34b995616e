/*
 * Each frame, fills the slider with the weekly rank timer's remaining seconds as a fraction of
 * seven days.
 */
using UnityEngine;

public class BossWeeklyTimeBar : MonoBehaviour {

	public UISlider _slider;

	void Awake()
	{
		NGUITools.SetActive(gameObject, false);
	}


	void Update()
	{
		int remainTime = TimerManager.instance.UpdateWeeklyRankTimer(); //7 days

		// 최대 값  604800 이 7일
		_slider.sliderValue = (float)remainTime / 604800.0f;
	}
}
