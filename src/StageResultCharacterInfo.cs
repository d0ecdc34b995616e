/*
 * Shows a reward tile with a description next to it. A character reward shows its attack type and
 * its stats at max level; an item reward shows the item description.
 */
using UnityEngine;

public class StageResultCharacterInfo : MonoBehaviour {
	
	//캐릭터 이름 / 속성 + 스탯 + 레벨 // 아이템 이름 / 속성
	public StageResultRewardItem rewardItem;
	public GameObject characterDesc;
	public UILabel atkTypeLabel;
	public UILabel atkLabel;
	public UILabel defLabel;
	public UILabel hpLabel;
	public GameObject itemDesc;
	
	void Awake()
	{
		characterDesc.SetActive(false);
		itemDesc.SetActive(false);
	}
	
	/// <summary>
	/// Activates this object, fills the tile, then the description.
	/// </summary>
	public void Show(StageResultRewardData data)
	{
		gameObject.SetActive(true);
		
		rewardItem.Init(data);
		UpdateDesc(data);
	}
	
	/// <summary>
	/// Moves only the world x before showing the reward, so that it lines up with the tile that
	/// called it.
	/// </summary>
	public void Show(StageResultRewardData data, float x)
	{
		Vector3 pos = this.transform.position;
		pos.x = x;
		this.transform.position = pos;
		
		Show(data);
	}
	
	public void Hide()
	{
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// A character id takes precedence over an item id. If both are 0, both description groups stay
	/// as they were.
	/// </summary>
	void UpdateDesc(StageResultRewardData data)
	{
		if(0 != data.character)
		{
			characterDesc.SetActive(true);
			itemDesc.SetActive(false);
			
			atkTypeLabel.text = Localization.Localize("ATKTYPE" + (int)CharacterDataManager.GetAttackType(data.character));
			// Stats are read at the character's maximum level as a player character.
			sStatusData status = CharacterDataManager.GetStatusData(-1, data.character, CharacterDataManager.GetMaxLevel(data.character), CharacterType.Player, false);
			atkLabel.text = status.atk.ToString();
			defLabel.text = status.def.ToString();
			hpLabel.text = status.hp.ToString();
		}
		else if(0 != data.item)
		{
			itemDesc.SetActive(true);
			characterDesc.SetActive(false);
			
			string desc = EquipDataManager.GetEquipData(data.item).desc;
			
			//" / " 문자열이 있을 경우 줄바꿈 해줌.
			itemDesc.GetComponentInChildren<UILabel>().text = desc.Replace(" / ", "\n");
		}
	}
}
