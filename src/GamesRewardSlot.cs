/*
 * Fills one reward row from a GamesRewardData. SetData stores the data, and UpdateUI builds the
 * rank heading and description from localization keys formed from the game mode and category. Up
 * to two SlotItem children draw the rewards and return their text for the description label. The
 * labels and background sprites are then moved and resized into one of several layouts, chosen by
 * mode and category.
 */
using UnityEngine;


public class GamesRewardSlot : MonoBehaviour 
{
	public    UILabel   rankLabel;			// ランク
	public    UILabel rankDescLabel;	// 説明
	public    UILabel rewardDescLabel;
		
	public    UISprite      rankBgSprite;	// 上の背景
	public    UISprite	rewardBgSprite;	// 下の背景
	
	
	public SlotItem[] slotItem;
	
	// data------
	private GamesRewardData data_;
	//---------------------------------
	
	private void SetData( GamesRewardData Data )
	{
		data_ = Data;
		UpdateUI();
	}
	
	private void UpdateUI()
	{
		// Non-guild modes format the mode's localized template with desc. Guild battle uses a
		// category-keyed string, except for category 2, which leaves rankDescLabel alone because
		// that layout hides it below.
		if( data_.mode != GAME_MODE.GUILDBATTLE )
			rankDescLabel.text    = string.Format(Localization.Localize("GAMEMODE0_"+(int)data_.mode), data_.desc);
		else
		{
			if( data_.category != 2 )
				rankDescLabel.text    = Localization.Localize("GAMEMODE0_6_"+ data_.category );
		}
		
		rankLabel.text        = data_.desc;
		
		string Word0 = string.Empty;
		string Word1 = string.Empty;
		string result = string.Empty;
		
		// Only indices 0 and 1 are handled. With one reward, the second slot is hidden and the
		// background is scaled to 66. With two, both texts are joined through the GAMESREWARD2
		// template and the background widens to 127. An empty type array leaves result empty, and
		// qty must be at least as long as type.
		for( int i = 0 ; i < data_.type.Length ; i++ )
		{
			if( i == 0 )
			{
				slotItem[1].gameObject.SetActive(false);
				
				result = Word0 =  slotItem[0].SetData( (REWARD_TYPE)data_.type[0], data_.qty[0] );
				
				float Width = 66;
				
				CommonUtil.SetLocalScaleX(rewardBgSprite.gameObject, Width );	
			}
			if( i == 1 )
			{
				slotItem[1].gameObject.SetActive(true);
				Word1 = slotItem[1].SetData( (REWARD_TYPE)data_.type[1], data_.qty[1] );
				
				result = string.Format( Localization.Localize( "GAMESREWARD2" ),Word0,Word1);
				float Width = 127;
				CommonUtil.SetLocalScaleX(rewardBgSprite.gameObject, Width );	
			}
		}
		rewardDescLabel.text = result;
		
		// There are three layouts: non-guild category 0 (with a wide-text variant for the two
		// valentine modes), category 2 of any mode, and everything else.
		if( data_.mode != GAME_MODE.GUILDBATTLE && data_.category == 0 )
		{
			if(data_.mode == GAME_MODE.VALENTINE_SEND || data_.mode == GAME_MODE.VALENTINE_RCV)
			{
				rankBgSprite.gameObject.SetActive(false);
				rewardDescLabel.lineWidth = 500;
				rewardDescLabel.gameObject.transform.localPosition = new Vector3(24, -44, -5);
				// In the valentine layout the labels swap roles: rewardDescLabel shows desc and
				// rankDescLabel shows the reward text plus the GAMESREWARD1 suffix.
				rewardDescLabel.text = data_.desc;

				rankDescLabel.lineWidth = 500;
				rankDescLabel.gameObject.transform.localPosition = new Vector3(20, -88, -5);
				rankDescLabel.text = result + Localization.Localize("GAMESREWARD1");

				rankLabel.gameObject.SetActive(false);
			}
			else
			{
				CommonUtil.SetLocalScaleX(rankBgSprite.gameObject, 320 );
				rewardDescLabel.gameObject.transform.localPosition = new Vector3( 360,-64,-5 );
	
				rankLabel.lineWidth = 300;
				CommonUtil.SetLocalScale(rankLabel.gameObject, 34,34);
				CommonUtil.SetLocalPositionX(rankLabel.gameObject, 160 );
				rankDescLabel.gameObject.SetActive(false);
			}
		}
		else if( data_.category == 2 )
		{
			CommonUtil.SetLocalScaleX(rankBgSprite.gameObject, 320 );
			rewardDescLabel.gameObject.transform.localPosition = new Vector3( 360,-64,-5 );
			
			rankLabel.lineWidth = 300;
			CommonUtil.SetLocalScale(rankLabel.gameObject, 34,34);
			CommonUtil.SetLocalPositionX(rankLabel.gameObject, 160 );
			rankDescLabel.gameObject.SetActive(false);
			// Category 2 shows the extra text instead of reward items, so every slot is hidden,
			// including one activated in the loop above.
			rewardDescLabel.text = data_.extra;
			foreach( SlotItem item in slotItem )
				item.gameObject.SetActive(false);
		}
		else
		{
			CommonUtil.SetLocalPositionY(rewardDescLabel.gameObject, -64);
			rankDescLabel.gameObject.SetActive(false);
		}
	}
}
