/*
 * Tracks the price and point preview of an enhance before it is sent. SetData binds the target,
 * resets the price to 0 and sets the bar to the target's current points. When returning from the
 * Shop or History scene, it re-adds the materials still held in EnchantMain's source slots. Adding
 * or removing a material moves the price and the bar by table amounts keyed by grade, and the
 * button stays enabled only while the price is positive.
 */
using UnityEngine;

public class EnhanceInfo : MonoBehaviour
{
	public GameObject nextInfoContainer;
	public GameObject enhanceSliderContainer;
	public UILabel		uiLabelEnhancePrice;
	public UIButton		uiButtonEnhance;
	public EnhancePointProgress			enhancePointProgress;
	public TargetCharacterSlot			targetSlot;
	
	int				mEnhancePrice;
	int[]			mTargetPointTable;
	CharacterData	mData;
	
	public void SetData(CharacterData data)
	{
		if (data == null)
			return;
		
		mData = data;
		
		enhancePointProgress.SetData( data );
		
		targetSlot.SetData(data.character, data.name);
		
		mEnhancePrice = 0;
		uiLabelEnhancePrice.text = "0";
		uiButtonEnhance.isEnabled = false;
		
		if( LobbySceneBase.IsPrevScene( LobbyScene.Shop ) || LobbySceneBase.IsPrevScene( LobbyScene.History ) )
		{
			for (int i = 0; i < EnchantMain.instance.sourceCharacterSlots.sourceCharacterSlot.Length; i++)
				if (EnchantMain.instance.sourceCharacterSlots.sourceCharacterSlot[i].Data != null)
					AddEnhanceSourceData(EnchantMain.instance.sourceCharacterSlots.sourceCharacterSlot[i].Data);
		}
	}
	
	public void AddEnhanceSourceData(CharacterData sourceData)
	{
		// Requires SetData first, because mData's grade selects the price row; the table is
		// indexed by target grade, then by material grade.
		mEnhancePrice += CharacterDataManager.instance.EnhanceDatas.enhancePriceDic[mData.grade][sourceData.grade];
		enhancePointProgress.AddPoint( CharacterDataManager.instance.EnhanceDatas.enhanceExpArr[sourceData.grade] );
		UpdateEnhanceButton();
	}
	
	public void RemoveEnhanceSourceData(CharacterData sourceData)
	{
		mEnhancePrice -= CharacterDataManager.instance.EnhanceDatas.enhancePriceDic[mData.grade][sourceData.grade];
		
		enhancePointProgress.RemovePoint( CharacterDataManager.instance.EnhanceDatas.enhanceExpArr[sourceData.grade] );
		UpdateEnhanceButton();
	}
	
	void UpdateEnhanceButton()
	{
		uiButtonEnhance.isEnabled = mEnhancePrice > 0 ? true : false;
		
		// During the enchant tutorial the label reads 0, while the button still follows the real
		// price.
		if (FriendManager.instance.IsTutorialPlaying(TUTORIAL_STEP.ENCHANT))
			uiLabelEnhancePrice.text = "0";
		else
			uiLabelEnhancePrice.text = CommonUtil.GetNumFromLanguage(mEnhancePrice);
	}

	public int EnhancePrice { get { return mEnhancePrice; } }
}
