/*
 * Shows one PvP party member, found by slotIndex, and lets the player pick its strategy from a row
 * of checkboxes. The slot hides itself when that party position is empty.
 */
using UnityEngine;

public class PVPMyCharacterSlot : MonoBehaviour
{
	public UILabel nameLabel;
	public UILabel levelLabel;
	public UILabel enchantLabel;
	public UIImageGauge gradeGauge;
	public UISprite iconSprite;
	public UILabel descLabel;
	public UISprite arrowSprite;
	public UICustomCheckbox[] checkBoxes;
	public UILabel atkTypeLabel;
	CharacterData data_;
	public int slotIndex = 1;
	
	public void UpdateUI()
	{
		data_ = FriendManager.instance.GetMyCharacterDataBySlotIndex(slotIndex);
		if(data_ == null)
		{
			gameObject.SetActive(false);			
			return ;
		}
		
		gameObject.SetActive(true);
		
		nameLabel.text = data_.name;
		CommonUtil.SetLevelText(levelLabel, data_.character, data_.level);
		enchantLabel.text = Localization.Localize("PRIVETOR_COMMON_ENCHANT_LEVEL") + data_.enchant_lv;
		enchantLabel.transform.parent.gameObject.SetActive(data_.enchant_lv > 0);
		gradeGauge.SetCharacter(data_.character);
		iconSprite.spriteName = data_.character.ToString();
		atkTypeLabel.text = CommonUtil.GetAtkTypeText(data_.attackType);		
		// The checkbox index equals the numeric strategyType, so the array needs one box per
		// strategy value.
		checkBoxes[(int)data_.strategyType].isChecked = true;
	}
	
	/// <summary>
	/// Puts a color tag before the localized attack type name. A type outside the four cases gets
	/// no tag.
	/// </summary>
	string GetAtkTypeText(AttackType type)
	{
		string color = string.Empty;
		switch(type)
		{
		case AttackType.Attack:
			color = "[FA2F00]";
			break;
		case AttackType.Defense:
			color = "[329BFD]";
			break;
		case AttackType.Support:
			color = "[44900D]";
			break;
		case AttackType.Complex:
			color = "[8626B8]";
			break;
		}
	
		return color + Localization.Localize("ATKTYPE" + (int)type);
	}
	
	void OnActivate(bool isActivate)
	{
		// The first checked box i sets the text key "LOBBY" + (13 + i) and writes the strategy
		// back into the character data. It also moves the arrow to (i - 1) * 60: i = 0 gives -60
		// and i = 2 gives 60.
		for(int i = 0; i < checkBoxes.Length; ++i)
		{
			if(checkBoxes[i].isChecked == true)
			{
				descLabel.text = Localization.Localize("LOBBY" + (13 + i));

				if(data_ != null)
                {
					data_.strategyType = (StrategyType)i;
				}

				Vector3 localPos = arrowSprite.transform.localPosition;
				localPos.x = (i - 1) * 60;
				arrowSprite.transform.localPosition = localPos;
				break;
			}
		}
	}
}
