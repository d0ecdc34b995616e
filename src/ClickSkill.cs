/*
 * Runs one skill button. A click uses skill skillIndex_ on the player's object. The other methods
 * swap icons, set the index and show the cooldown as a slider plus whole seconds left.
 */
using UnityEngine;

public class ClickSkill : MonoBehaviour {
	
	public UITexture onTexture;
	public UITexture offTexture;

	public UISlider slider;
	public UILabel label;

	int skillIndex_;
	
	
	void Awake()
	{
	}

	
	void OnClick()
	{
		if(!LevelManager.instance.isControlEnabled())
			return;
		
		if(Time.timeScale <= 0)
			return;
		
		// A visible slider means the skill is still cooling down, so the click is ignored.
		if(slider.gameObject.activeSelf)
			return;

		PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb( "Battles/Special Move" );
		
		AI ai = LevelManager.instance.GetMyPlayerAI();
		ai.UseSkill(skillIndex_);
	}
	
	
	void ChangeSkillIcon(Texture texture)
	{
		if(null != texture)
		{
			onTexture.mainTexture = texture;
			onTexture.transform.localScale = new Vector3(texture.width, texture.height, 1);
			
			// The off icon path comes from the on texture's name with each "on" replaced: icon_on
			// loads ui/skillIcons/icon_off.png.
			Texture off = AssetBundleLoader.Load("ui/skillIcons/" + texture.name.Replace("on", "off") + ".png", typeof(Texture)) as Texture;
			
			offTexture.mainTexture = off;
			
			offTexture.transform.localScale = new Vector3(off.width, off.height, 1);
		}


		// A new icon starts ready, with no cooldown overlay or text.
		slider.sliderValue = 0;
		label.text = string.Empty;
		slider.gameObject.SetActive(false);
	}
	
	
	void SetSkillIndex(int skillIndex)
	{
		skillIndex_ = skillIndex;
	}
	
	/// <summary>
	/// delta is the fraction of cooldown left. The slider shows while it is positive, and the on
	/// texture shows only at zero or below.
	/// </summary>
	void UpdateSkillCooltime(float delta)
	{
		slider.sliderValue = delta;
		slider.gameObject.SetActive( delta > 0 );
		onTexture.gameObject.SetActive( delta <= 0 );

		AI ai = LevelManager.instance.GetMyPlayerAI();
		float totalskillCoolTime = ai._skillManager.skillList[skillIndex_].coolTime;

		if(delta > 0)
		{
			// The remaining time is rounded up: a 20-second cooltime at delta 0.33 gives 6.6,
			// which shows as "7".
			label.text = Mathf.CeilToInt(totalskillCoolTime*delta).ToString();
		}
		else
		{
			label.text = string.Empty;
		}
	}
	
	/// <summary>
	/// Enable(false) shows a full cooldown and disables the component. Enable(true) shows it ready.
	/// </summary>
	void Enable(bool enable)
	{
		if(enable)
			UpdateSkillCooltime(0);
		else
			UpdateSkillCooltime(1);
		
		this.enabled = enable;
	}
}
