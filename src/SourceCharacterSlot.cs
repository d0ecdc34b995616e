using UnityEngine;

/// <summary>
/// One source slot of the enchant screen, showing a character's level, enchant badge, sprite and
/// grade, or an empty marker when it holds nothing. A click on a filled slot broadcasts
/// UI_CLICK_CHARACTER with the character, the scene and the slot itself.
/// </summary>
public class SourceCharacterSlot : MonoBehaviour
{
    public UILabel uiLabelEnhance;
    public UILabel uiLabelLevel;
    public UIImageGauge uiGrade;    
    public GameObject baseSlot;
    public UISprite uiSpriteEmpty;
    public UISprite uiSpriteCharacter;

    private CharacterData mData;
    public CharacterData Data { 
		get{ return mData; } 
		// Assigning here does not redraw; use SetData to update the display.
		set{ mData = value; } 
	}

	private void Awake()
	{
		// A new slot has no data yet, so it starts in the empty state.
		UpdateUI();
	}

    public void SetData(CharacterData data)
    {
        mData = data;
        UpdateUI();

		// Null data only toggles to the empty marker; the level, badge and sprite keep their old
		// values but stay hidden under baseSlot.
		if(mData != null)
		{
        	CommonUtil.SetLevelText(uiLabelLevel, mData.character, mData.level);
			
			//강화수치표시
			if(mData.enchant_lv > 0) 
			{
				uiLabelEnhance.text = Localization.Localize("PRIVETOR_COMMON_ENCHANT_LEVEL")+ mData.enchant_lv;
				uiLabelEnhance.transform.parent.gameObject.SetActive(true);
			}
        	else uiLabelEnhance.transform.parent.gameObject.SetActive(false);
			
            // The sprite name is the character id as text.
            uiSpriteCharacter.spriteName = mData.character.ToString();
            uiGrade.SetCharacter(mData.character);
		}
    }
    
    private void UpdateUI()
    {
        if (mData == null)
        {
            baseSlot.SetActive(false);
            uiSpriteEmpty.gameObject.SetActive(true);
        }
        else
        {
            baseSlot.SetActive(true);
            uiSpriteEmpty.gameObject.SetActive(false);
        }
    }
    
    private void OnClick()
    {
        // Clicks on an empty slot are ignored.
        if (mData == null)
            return;
			
		
		CustomEventObj customEvt = new CustomEventObj(CustomEventObj.UI_CLICK_CHARACTER);		
		customEvt.arguments.Add("data",mData);
        customEvt.arguments.Add("scene", LobbySceneBase.GetCurrentScene());
        customEvt.arguments.Add("sender", this);
    	SingletonMono<EventManager>.Instance.dispatchEvent(customEvt);
    }

}
