/*
 * Plays a full-screen alpha fade on a child TweenAlpha, then optionally hides itself and notifies
 * a receiver through SendMessage. Show stores the options, resets the tween and points its finish
 * callback at OnFinished on this object. Calling Show again before the fade ends replaces the
 * stored receiver and method name.
 */
using UnityEngine;

public class EnchantWihte : MonoBehaviour {

	GameObject _eventReceiver;
	string _callWhenFinished;
	bool _isHideWhenFinished;
	
	public void Show(float duration, bool isFadeIn, GameObject eventReceiver = null, string callWhenFinished = "",  bool isHideWhenFinished = true)
	{
		_eventReceiver = eventReceiver;
		_callWhenFinished = callWhenFinished;
		_isHideWhenFinished = isHideWhenFinished;
		
		gameObject.SetActive(true);
		
		TweenAlpha tweenAlpha = gameObject.GetComponentInChildren<TweenAlpha>();
		tweenAlpha.Reset();
		
		if (isFadeIn)
		{
			tweenAlpha.from = 0;
			tweenAlpha.to = 1;
		}
		else
		{
			tweenAlpha.from = 1;
			tweenAlpha.to = 0;
		}
		tweenAlpha.duration = duration;
		tweenAlpha.eventReceiver = gameObject;
		tweenAlpha.callWhenFinished = "OnFinished";
		tweenAlpha.enabled = true;
	}
	
	void OnFinished(object obj)
	{
		if (_isHideWhenFinished)
			Hide();
		
		// The default callWhenFinished is empty, so a receiver passed to Show needs a method name
		// to go with it.
		if (_eventReceiver != null)
			_eventReceiver.SendMessage(_callWhenFinished);
		
	}
	
	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
