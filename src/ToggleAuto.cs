using UnityEngine;

/// <summary>
/// Sets up and toggles the battle auto-play button. Awake hides it in the tutorial and in boss
/// mode, and fades and disables it when neither the auto-play nor the auto-skill item is held.
/// Otherwise it turns auto-play on, and OnClick flips SharedData.autoPlay.
/// </summary>
public class ToggleAuto : MonoBehaviour {
	
	public GameObject enabledObj;
	public GameObject chatButton;

	public UISprite backSprite;
	public UISprite textSprite;

	float delay_;

	void Awake()
	{
		if (SharedData.IsTutorial())
		{
			HideAutoPlay();
			if (null != chatButton)
			{
				chatButton.gameObject.SetActive(false);
			}
		}
		else if (SharedData.GetGameMode() == GameMode.Boss)
		{
			HideAutoPlay();
		}
		else if (!SharedData.CheckItemInfo(ONESHOT_ITEM_TYPE.AUTOPLAY) &&
				 !SharedData.CheckItemInfo(ONESHOT_ITEM_TYPE.AUTOSKILL))
		{
			DisableAutoPlay();
		}
		else
		{
			SharedData.autoPlay = true;
		}

		// Checked separately, so the auto-skill sprite is set even when the button was hidden.
		if (SharedData.CheckItemInfo(ONESHOT_ITEM_TYPE.AUTOSKILL))
		{
			backSprite.spriteName = "btn_auto2_on";
		}

		enabledObj.SetActive(SharedData.autoPlay);
	}
	
	void HideAutoPlay()
	{
		SharedData.autoPlay = false;
		gameObject.SetActive(false);	
	}

	void DisableAutoPlay()
	{
		SharedData.autoPlay = false;
		collider.enabled = false;

		UILabel[] labels = GetComponentsInChildren<UILabel>();

		for (int i = 0; i < labels.Length; ++i)
		{
			Color c = labels[i].color;
			// Labels fade to 30% alpha to show the button is unavailable.
			c.a = 0.3f;
			labels[i].color = c;
		}
	}

	void Update()
	{
		if (delay_ > 0.0f)
		{
			delay_ -= Time.deltaTime;
		}
	}
	
	void OnClick()
	{
		// Clicks are ignored while time is paused.
		if (Time.timeScale <= 0.0f)
		{
			return;
		}
		
		if (delay_ <= 0.0f)
		{
			// Starts a 0.5-second cooldown that Update counts down, so fast repeated clicks toggle
			// only once.
			delay_ = 0.5f;

			SharedData.autoPlay = !SharedData.autoPlay;
			enabledObj.SetActive(SharedData.autoPlay);	

			if (true == SharedData.autoPlay)
			{
				LevelScoreData.instance.autoPlayUsed = true;
			}

			PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb("Battles/Auto Battle");
		}		
	}	
}
