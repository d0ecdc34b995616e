/*
 * Runs one tag slot: character texture, HP bar, cooldown mask and warning. A click tags that slot
 * in when control is on, the mask is clear and the shared tag delay has passed. StartCool starts a
 * cooltime-second cooldown. Update shrinks the mask, while HealRoutine raises the HP bar once per
 * second and then clears the level's tag cooldown flag. Warnings asked for during a cooldown are
 * held in warning_ until it ends.
 */
using NMSGSV;
using UnityEngine;
using System.Collections;

public class ClickTag : MonoBehaviour {

	public UITexture btnTexture;
	public UISlider	HPBar;
	public UISlider cooltimeMask;
	public GameObject warningObject;
	public UISprite healSprite;

	public int index = 0;

	bool warning_;

	private float cooltime
	{
		get { return cooltime_.Get(); }
		set { cooltime_.Set(value); }
	}
	/// <summary>
	/// cooltime starts at 30 seconds, and nothing in this class changes it.
	/// </summary>
	private CSecureVar<float> cooltime_ = new CSecureVar<float>(30);

	private float remainTime
	{
		get { return remainTime_.Get(); }
		set { remainTime_.Set(value); }
	}
	private CSecureVar<float> remainTime_ = new CSecureVar<float>(0.0f);

	void Start()
	{
		cooltimeMask.sliderValue = 0;
		warningObject.SetActive(false);
		healSprite.gameObject.SetActive(false);
	}


	void Update()
	{
		if(remainTime <= 0)
			return;

		remainTime -= Time.deltaTime;
		// The mask shows the fraction left: 12 of 30 seconds gives 0.4.
		cooltimeMask.sliderValue = remainTime / cooltime;

		// The warning is held back during the cooldown and shown here once it ends.
		if(remainTime <= 0)
		{
			warningObject.SetActive(warning_);
		}
	}


	void OnClick()
	{
		if(!LevelManager.instance.isControlEnabled())
			return;
		
		if(cooltimeMask.sliderValue > 0)
			return;

		// tagDelay_ is shared through LevelUIManager, so a tag from any slot blocks every other
		// slot for the 0.2 seconds set below.
		if(LevelUIManager.instance.tagDelay_ > 0)
			return;
		
		LevelManager.instance.TagPlayer(index);

		LevelUIManager.instance.tagDelay_ = 0.2f;
	}


	public void ChangeTagButton(int characterId)
	{
		CommonUtil.SetCharacterTexture(btnTexture, characterId);
		ShowWarning(false);
		healSprite.gameObject.SetActive(false);
	}


	public void StartCool(float hpRate)
	{
		cooltimeMask.sliderValue = 1;
		remainTime = cooltime;
		this.HPBar.sliderValue = hpRate;
		LevelManager.instance.SetTagCooltime(index, true);
		
		StartCoroutine("HealRoutine");
	}
	
	/// <summary>
	/// Runs for cooltime seconds in 1-second ticks, alongside Update's countdown. Each tick adds
	/// _addHP percent of a full bar, so the base rate gives +0.01 per tick, or +0.30 over 30 ticks.
	/// </summary>
	IEnumerator HealRoutine()
	{
		if(this.HPBar.sliderValue < 1)
		{
			healSprite.gameObject.SetActive(true);
		}

		float _cooltime = cooltime;
		float _interval = 1f;
		float _addHP = 1f;
		// Item bonuses add to the per-tick percent. HEAL_10 plus randomitemid 103 gives 1.25,
		// which is +0.0125 per tick.
		if(SharedData.CheckItemInfo(ONESHOT_ITEM_TYPE.HEAL_10)){ _addHP += 0.10f; }

		if(FriendManager.instance.myData.randomitemid == 3){ _addHP += 0.1f; }
		else if(FriendManager.instance.myData.randomitemid == 103){ _addHP += 0.15f; }

		float _remainTime = 0;

		// Ticks continue after the bar is full; only the heal sprite is hidden then. The level's
		// cooldown flag is kept until the full time has passed.
		while(_remainTime < _cooltime)
		{
			yield return new WaitForSeconds(_interval);

			_remainTime += _interval;
			
			if(this.HPBar.sliderValue >= 1f)
			{
				healSprite.gameObject.SetActive(false);
			}
			else
			{
				this.HPBar.sliderValue += _addHP/100f;
			}
		}

		// The level is told that this slot's cooldown is over only after every tick has run.
		healSprite.gameObject.SetActive(false);
		LevelManager.instance.SetTagCooltime(index, false);
	}

	public void SetHPRate(float hprate)
	{
		this.HPBar.sliderValue = hprate;
	}

	public void AddHPRate(float addrate)
	{
		this.HPBar.sliderValue += addrate;
	}
	
	public void SetTagIndex(int tagIndex)
	{
		index = tagIndex;
	}
	
	/// <summary>
	/// Disabling fills the mask and stops Update, so clicks are refused and any countdown freezes.
	/// </summary>
	public void Enable(bool enable)
	{
		if(enable)
			cooltimeMask.sliderValue = 0;
		else
			cooltimeMask.sliderValue = 1;

		this.enabled = enable;
	}

	/// <summary>
	/// True only while the mask is empty, that is, not cooling down and not disabled.
	/// </summary>
	public bool IsEnabled()
	{
		return cooltimeMask.sliderValue <= 0;
	}
	

	/// <summary>
	/// The flag is always stored. It is shown now only outside a cooldown; otherwise Update applies
	/// it when the cooldown ends.
	/// </summary>
	public void ShowWarning(bool show)
	{
		warning_ = show;
		
		if(remainTime <= 0)
		{
			warningObject.SetActive(show);
		}
	}
}
