/*
 * Drives one character's in-battle HUD entry: level text, strategy icon, enchant level, portrait,
 * grade, HP and skill cooldowns. PvP mode shows the grade, icon, enchant and skill widgets and
 * shows HP as a percentage. Other modes hide those widgets and show HP as current over max.
 */
using UnityEngine;

public class PlayerImage : MonoBehaviour {

	//  표시할 위젯 정의
	public UILabel hpLabel;
	public UISlider hpSlider;
	
	public UITexture playerImage;
	
	//  캐릭터 레벨 텍스트.
	public UILabel playerLevel;
	
	//강화레벨 텍스트
	public UILabel enchantLabel;
	
	public PVPSkillIcons skillIcons;
	
	public UIImageGauge grade;
	
	public UISprite icon;
	
	//  내부 처리용 변수들
	int characterId_, level_;
	
	/// <summary>
	/// The label is rebuilt only when the id or level changes. Both cached values start at 0, so a
	/// first call of (0, 0) leaves the label unchanged.
	/// </summary>
	public void SetLevel(int characterId, int level)
	{
		if(characterId_ != characterId || level_ != level)
		{
			CommonUtil.SetLevelText(playerLevel, characterId, level);
			characterId_ = characterId;
			level_ = level;	
		}
		
		
	}
	
	/// <summary>
	/// Any other strategy value leaves the current sprite as it is.
	/// </summary>
	public void SetStrategy(StrategyType strategyType)
	{
		if(strategyType == StrategyType.Attack)
		{
			icon.spriteName = "ico_attack";
		}
		else if(strategyType == StrategyType.Defense)
		{
			icon.spriteName = "ico_defense";
		}
		else if(strategyType == StrategyType.Support)
		{
			icon.spriteName = "ico_support";
		}
	}
	
	/// <summary>
	/// A level of 0 hides the label's parent, though the text is still set. Level 3 shows the
	/// localized prefix followed by "3".
	/// </summary>
	public void SetEnchantLevel(int enchant_lv)
	{
		enchantLabel.transform.parent.gameObject.SetActive(enchant_lv > 0);
		enchantLabel.text = Localization.Localize("PRIVETOR_COMMON_ENCHANT_LEVEL") + enchant_lv;
	}
	
	/// <summary>
	/// Skill icons are set only in PvP. Each optional widget is checked for null before it is
	/// toggled.
	/// </summary>
	public void SetPlayerImage(int characterId)
	{
		CommonUtil.SetCharacterTexture(playerImage, characterId);
		
		if(SharedData.GetGameMode() == GameMode.PvP)
		{
			skillIcons.setPlayerSkill(characterId);
			if(icon != null) icon.gameObject.SetActive(true);
			if(enchantLabel != null) enchantLabel.gameObject.SetActive(true);
			if(grade != null) 
			{ 
				grade.gameObject.SetActive(true); 
				grade.SetCharacter(characterId);
			}
		}
		else
		{
			if(icon != null) icon.gameObject.SetActive(false);
			if(grade != null) 
			{
				grade.gameObject.SetActive(false);
			}
			if(enchantLabel != null) enchantLabel.gameObject.SetActive(false);
		}
	}
	
	//  캐릭터의 HP 에 갱신이 필요한 경우 갱신
	public void UpdateHP(int hp, int maxhp)
	{
		// Example: 30 of 120 HP shows "25%". At 0% the portrait is tinted dark grey.
		if(SharedData.GetGameMode() == GameMode.PvP)
		{
			float p = Mathf.Round((float)hp/(float)maxhp*100.0f);
			hpLabel.text = p.ToString()+"%";
			if(p <= 0)
			{
				playerImage.color = new Color(0.3f, 0.3f, 0.3f, 1.0f);
			}
		}
		else
		{
			hpLabel.text = hp + "/" + maxhp;
		}
		
		// One slider step per hit point, so the bar moves in whole HP units.
		hpSlider.numberOfSteps = maxhp;
		hpSlider.sliderValue = ((float)hp)/((float)maxhp);
	}
	
	//  캐릭터의 스킬 쿨타임에 갱신이 필요한 경우 갱신
	public void UpdateSkillCooltime(int skillindex, float delta)
	{
		skillIcons.UpdateCooltime(skillindex, delta);
	}
}
