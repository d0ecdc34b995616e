/*
 * Shows one equipment slot. SetItem loads the item's icon, or a placeholder for the slot type when
 * the slot is empty. SetSetAbil records set info, which OnClick uses in a tooltip showing grade,
 * name and description, plus the set bonus for set items, colored by whether the set is complete.
 */
using UnityEngine;

public class EquipmentSlot : MonoBehaviour {
	public enum EQUIP_ITEM_TYPE {
		Weapon 	= 1,
		Armor	= 2,
		Neck	= 3,
		Ring	= 4,
	}
	
	public EQUIP_ITEM_TYPE equipType;
	public UISprite uiSpriteBG;
	public UITexture iconTexture;
	public TextAnchor alignment = TextAnchor.UpperRight;
	
	// 현재 슬롯에 담겨있는 아이템 id
	private int item_id_;

	// 세트 체크
	private int  set_id_;
	private bool isSet_;
	
	public void SetItem( int item_id ) {
		item_id_ = item_id;
		
		// 장착된 상태일때
		if( item_id > 0 ) {
			iconTexture.mainTexture = AssetBundleLoader.Load(EquipDataManager.GetEquipData( item_id ).iconpath, typeof(Texture)) as Texture;
			iconTexture.alpha = 1.0f;
			
			uiSpriteBG.spriteName = "ico_noitem";
		}
		else {
			iconTexture.mainTexture = null;
			iconTexture.alpha = 0.0f;
			
			// The enum value picks the placeholder sprite; e.g. Armor gives "ico_noitem02".
			uiSpriteBG.spriteName = "ico_noitem0" + ((int)equipType).ToString();
		}
	}
	
	public void SetSetAbil( int set_id, bool isSet ) {
		set_id_ = set_id;
		isSet_ = isSet;
	}

	void OnClick() {

		if( item_id_ > 0 ) {

			Debug.Log( "[Item Click] id:" + item_id_ + " set_id_: " + set_id_ + " isSet:" + isSet_ );
			EquipData data = EquipDataManager.GetEquipData(item_id_);

			string text = data.desc;
			string sett_color = "[8F897E]";

			// A nonzero set id adds the set bonus lines; the second color tag is used only when
			// isSet is true.
			if( set_id_ != 0 ) {
				SetAbilData setdata = EquipDataManager.GetSetData(set_id_);	
				if( isSet_ == true )
					sett_color = "[C9FF10]";

				TooltipUI.Show( 
					"[FEEC5A]★" + data.grade + "[-] " + data.name , 
					text, 
					sett_color + Localization.Localize("SETABIL") + "[-]",
					sett_color + setdata.desc + "[-]",
					transform.position.x, transform.position.y, 53.0f, alignment, 0.0f, 200.0f);
			}
			else {
				TooltipUI.Show( 
					"[FEEC5A]★" + data.grade + "[-] " + data.name , 
					text, transform.position.x, transform.position.y, 53.0f, alignment, 0.0f, 100.0f);
			}

			AudioManager.PlaySFX("click_01", 0f);
		}
	}
}
