/*
 * Slides a menu in and out with a position tween. Each toggle flips the arrow sprite, shows or
 * hides a background button, and hides the chat preview while the menu is open. A 0.1 s lock
 * ignores clicks that come too quickly.
 */
using UnityEngine;

public class UISlideMenu : MonoBehaviour 
{
	public TweenPosition menuListTweenPosition;
	public UISprite uiSpriteBG;
	public UISprite uiSpriteArrow;
	public bool isOpen = false;
	public GameObject backGroundBtn = null;
	
	private bool isStarted_ = false;
	private bool locked_ = false;

    private void Start()
    {
	    Vector3 from = menuListTweenPosition.from;
	    // Starts the menu two screen widths to the left, fully off screen.
	    from.x = -Screen.width * 2.0f;
	    menuListTweenPosition.from = from;
	    menuListTweenPosition.transform.localPosition = from;
	    isStarted_ = true;
    }

	private void OnEnable()
	{
		// Before Start has run, the tween is not set up, so the first enable is skipped.
		if (!isStarted_)
		{
			return;
		}
		Unlock();
		ChatUI.ShowPreview(!isOpen);
	}
	
	private void OnClickSlide()
	{
		if (locked_)
		{
			return;
		}
		
		isOpen = !isOpen;
	    menuListTweenPosition.Play(isOpen);
		backGroundBtn.SetActive(isOpen);
		// Flips the arrow horizontally by the sign of its x scale.
		uiSpriteArrow.transform.localScale = new Vector3((!isOpen)?50.0f:-50.0f,88.0f,1);
		ChatUI.ShowPreview(!isOpen);
		// Unlocked after 0.1 s. OnEnable also unlocks, so a disable during that time does not
		// leave the menu locked.
		locked_ = true;
		Invoke("Unlock", .1f);
	}
	
	private void Unlock()
	{
		locked_ = false;
	}

	/// <summary>
	/// Closes an open, unlocked menu and returns true so the back key is consumed. Otherwise it
	/// returns false.
	/// </summary>
	public bool ProcessBackKey()
	{
		if(!locked_ && isOpen)
		{
			OnClickSlide();
			return true;
		}

		return false;
	}
}
