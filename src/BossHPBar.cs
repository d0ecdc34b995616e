/*
 * Shows a linked AI object's hit points as "hp/maxhp" text and as a slider fraction, and the bar
 * starts hidden. Link fills both at once. Update redraws only when hp changes. Once IsDead is
 * true, or no object is linked, the bar is deactivated two seconds later, and hide_ stops that
 * delay from being started more than once.
 */
using UnityEngine;
using System.Collections;

public class BossHPBar : MonoBehaviour {

	public UILabel _label;
	public UISlider _slider;

	AI linkedAI_;
	int prevHP_;

	bool hide_;


	void Awake()
	{
		NGUITools.SetActive(gameObject, false);
	}


	void Update()
	{
		if(null == linkedAI_)
		{
			Hide();
			return;
		}

		if(prevHP_ != linkedAI_.status.hp)
		{
			// The cast avoids integer division: hp 250 of maxhp 1000 gives 0.25 rather than 0.
			float hpRate = (float)linkedAI_.status.hp / linkedAI_.status.maxhp;

			_label.text = linkedAI_.status.hp + "/" + linkedAI_.status.maxhp;
			_slider.sliderValue = hpRate;

			prevHP_ = linkedAI_.status.hp;
		}

		if(linkedAI_.IsDead())
		{
			Hide();
		}
	}


	public void Link(AI ai)
	{
		hide_ = false;
		linkedAI_ = ai;
		prevHP_ = ai.status.hp;
		_label.text = linkedAI_.status.hp + "/" + linkedAI_.status.maxhp;
		_slider.sliderValue = (float)linkedAI_.status.hp / linkedAI_.status.maxhp;
	}


	void Hide()
	{
		// A coroutine cannot be started on an inactive object, so an already hidden bar returns
		// here.
		if(!gameObject.activeSelf)
			return;

		if(hide_)
			return;

		hide_ = true;
		StartCoroutine("HideRoutine");
	}


	IEnumerator HideRoutine()
	{
		yield return new WaitForSeconds(2);

		NGUITools.SetActive(gameObject, false);
	}

}
