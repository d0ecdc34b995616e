/*
 * Shows one owned character in a list: level, name, grade, attack type, a new-item marker, the
 * enchant level and a portrait. SetData stores the record and redraws it through UpdateUI. A click
 * broadcasts UI_CLICK_CHARACTER with that record through the EventManager.
 */
using UnityEngine;

public class CharacterListSlot : MonoBehaviour 
{
    public UIAtkTypeIcons uiAtkTypeIcons;
    public UIImageGauge uiGrade;
	public UILabel uiLabelEnhance;
    public UILabel uiLabelLevel;
    public UILabel uiLabelName;
    public UISprite uiSpriteNew;
    public GameObject selectedObj;
    public UITexture uiTexCharacter;

    private CharacterData mData;
    public CharacterData Data { get { return mData; } }
	
	public void SetData(CharacterData data)
	{
		mData = data;
		UpdateUI();
	}
	
	public void UpdateUI()
	{
		// Only the enchant lobby scene tracks selection, so the highlight mirrors whether the
		// source slot container already holds a character with this csn.
		if(LobbySceneBase.IsCurrentScene(LobbyScene.Enchant))
		{
			selectedObj.SetActive(EnchantMain.instance.sourceCharacterSlots.IsSelectSlot(mData));
		}
        CommonUtil.SetLevelText(uiLabelLevel, mData.character, mData.level);		
		
        uiLabelName.text = mData.name;
        uiGrade.SetCharacter(mData.character);
        uiAtkTypeIcons.attackType = mData.attackType;

		//NEW 표시
        uiSpriteNew.gameObject.SetActive(mData.isNew);
		
		//강화수치표시		
		if(mData.enchant_lv > 0) {
			uiLabelEnhance.text = Localization.Localize("PRIVETOR_COMMON_ENCHANT_LEVEL")+ mData.enchant_lv;
			uiLabelEnhance.transform.parent.gameObject.SetActive(true);
		}
       	else uiLabelEnhance.transform.parent.gameObject.SetActive(false);

		CommonUtil.SetCharacterTexture(uiTexCharacter, mData.character);

    }

    private void OnClick()
    {
		CustomEventObj customEvt = new CustomEventObj(CustomEventObj.UI_CLICK_CHARACTER);		
		customEvt.arguments.Add("data",mData);
		SingletonMono<EventManager>.Instance.dispatchEvent(customEvt);
    }

	public void OnSelect()
	{
		// Flips the highlight from its current on-screen state instead of recomputing it, so two
		// calls leave it as it was.
		selectedObj.SetActive(!selectedObj.activeInHierarchy);
	}
}
