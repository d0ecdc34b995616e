/*
 * Shows the two party buffs worked out from the three slot characters and stores them in
 * myData.partyBuff1 and partyBuff2. Start writes both buffs at once, so they are set before any
 * display refresh. UpdateUI works them out again and draws them; it runs on UI_PARTY_CHANGED, or
 * on the next Update after each enable.
 */
using UnityEngine;

public class PartyEffectPanel : MonoBehaviour
{
	public UILabel buff1Label1;
	public UILabel buff1Label2;
	public UILabel buff2Label1;
	public UILabel buff2Label2;
	public UIAtkTypeIcons atkTypeIcons;
	public UISprite bgSprite;
	bool update_ = false;
	
	void Start()
	{
		EventManager.Instance.addEventListener(CustomEventObj.UI_PARTY_CHANGED, gameObject, "UpdateUI");
		
		CharacterData slot1Data = FriendManager.instance.GetMyCharacterDataBySlotIndex(1);
		CharacterData slot2Data = FriendManager.instance.GetMyCharacterDataBySlotIndex(2);
		CharacterData slot3Data = FriendManager.instance.GetMyCharacterDataBySlotIndex(3);
		
		int value1;
		int value2;
		FriendManager.instance.myData.partyBuff1 = CommonUtil.CheckPartyBuff1(slot1Data, slot2Data, slot3Data, out value1, out value2);
		
		AttackType type;
		// value2 is reused for the second buff's output; Start throws both values away.
		FriendManager.instance.myData.partyBuff2 = CommonUtil.CheckPartyBuff2(slot1Data, slot2Data, slot3Data, out type, out value2);
	}
	
	void OnEnable()
	{
		update_ = true;
	}

	void Update()
	{
		if(update_)
		{
			UpdateUI();
			update_ = false;
		}
	}
	
	void UpdateUI()
	{
		CharacterData slot1Data = FriendManager.instance.GetMyCharacterDataBySlotIndex(1);
		CharacterData slot2Data = FriendManager.instance.GetMyCharacterDataBySlotIndex(2);
		CharacterData slot3Data = FriendManager.instance.GetMyCharacterDataBySlotIndex(3);
		
		int value1;
		int value2;
		PARTY_BUFF type1 = CommonUtil.CheckPartyBuff1(slot1Data, slot2Data, slot3Data, out value1, out value2);
		
		if(type1 == PARTY_BUFF.NONE)
		{
			buff1Label1.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			buff1Label1.transform.parent.gameObject.SetActive(true);
			
			// The first buff's text takes both values returned by CheckPartyBuff1.
			buff1Label1.text = string.Format(Localization.Localize("PARTYBUFF_DESC1"), value1, value2);
			buff1Label2.text = Localization.Localize("PARTYBUFF" + (int)type1);
		}
		
		FriendManager.instance.myData.partyBuff1 = type1;
		
		AttackType type;	
		PARTY_BUFF type2 = CommonUtil.CheckPartyBuff2(slot1Data, slot2Data, slot3Data, out type, out value2);

		if(type2 == PARTY_BUFF.NONE)
		{
			buff2Label1.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			buff2Label1.transform.parent.gameObject.SetActive(true);
			// The second buff's text names the attack type it applies to, and the icon row is set
			// to that type.
			buff2Label1.text = string.Format(Localization.Localize("PARTYBUFF_DESC2"), Localization.Localize("ATKTYPE" + (int)type), value2);
			buff2Label2.text = Localization.Localize("PARTYBUFF" + (int)type2);
			atkTypeIcons.attackType = type;			
		}

		FriendManager.instance.myData.partyBuff2 = type2;

		
		// The background is hidden only when both buffs are NONE.
		bgSprite.gameObject.SetActive(!(type1 == PARTY_BUFF.NONE && PARTY_BUFF.NONE == type2));
	}
}
