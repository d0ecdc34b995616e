/*
 * Sets an icon and count label for a reward type and quantity, and returns a localized sentence
 * describing the reward, which GamesRewardSlot puts in its description label. Named types are
 * checked first, then two numeric ranges whose digits choose the icon family and tier.
 */
using UnityEngine;
public class SlotItem : MonoBehaviour
{
	public    UISprite      rewardItemSprite;		// 中央の画像
	public    UILabel       rewardLabel;			// 中央の文字
	
	public string SetData( REWARD_TYPE  rewardType ,int  count )
	{
		string     spriteName = string.Empty;
		string     txt = string.Empty;
		// Label text is set only for cash, honor and the numeric ranges, and for cash and the
		// ranges only when count exceeds 1. Every other case clears the label.
		string  result = string.Empty;
		
		if ( rewardType == REWARD_TYPE.CHARACTER || 
			 rewardType == REWARD_TYPE.PONG_GACHA) 
		{
		    result = string.Format( Localization.Localize( "GAMESREWARD0" ),Localization.Localize( "REWARDNAME"+(int)rewardType ), count );
			spriteName = "ico_send_ch1";
			
		}
		else if( rewardType == REWARD_TYPE.EQUIPMENT )
		{
			result = string.Format( Localization.Localize( "GAMESREWARD0" ), Localization.Localize( "REWARDNAME"+(int)rewardType) , count );
			spriteName = "ico_send_equ1";
			
		}
		else if( rewardType == REWARD_TYPE.CASH )
		{
		    // The message key is built from the type's numeric value, so each of these types needs
		    // its own MESSAGE entry.
		    result  = string.Format( Localization.Localize( "MESSAGE"+(int)rewardType ),count );
			
			if( 1 < count )
			{
				spriteName = "ico_send_Crystal2";
				txt = Localization.LocalizeStatic( "KB_COMMON114" )+count;
			}
			else
				spriteName = "ico_send_Crystal";
			
		}
		else if( rewardType == REWARD_TYPE.COIN )
		{
			result = string.Format( Localization.Localize( "MESSAGE"+(int)rewardType ),count );
			spriteName = "ico_send_gold";
			
		}
		else if( rewardType == REWARD_TYPE.KEY )
		{
			spriteName = "ico_send_key";
			result = string.Format( Localization.Localize( "MESSAGE"+(int)rewardType ),count );
		}
		else if( rewardType == REWARD_TYPE.FRIENDPOINT )
		{
			spriteName = "ico_heart";
			result = string.Format( Localization.Localize( "MESSAGE"+(int)rewardType ),count );
		}
		else if( rewardType == REWARD_TYPE.HONOR )
		{
			result = string.Format( Localization.Localize( "MESSAGE"+(int)rewardType ),count );
			spriteName = "icon_honor";
			txt = Localization.LocalizeStatic( "KB_COMMON114" )+count;
		}
		else if( (int)rewardType >= 101 && (int)rewardType <= 604 )
		{
		    result = string.Format( Localization.Localize( "GAMESREWARD0" ),Localization.Localize( "REWARDNAME"+(int)rewardType ), count );
			
			if( (int)rewardType%10 == 1 )
				spriteName = "ico_send_ch";
			else if( (int)rewardType%10 == 3 )
				spriteName = "ico_send_equ";
			else if( (int)rewardType%10 == 4 )
				spriteName = "ico_send_equ_set";
			
			spriteName +=( int )rewardType/100;
			
			if( 1 < count )
			{
				txt = Localization.LocalizeStatic( "KB_COMMON114" )+count;
				// The colour is set only here and in the branch below and is not reset for other
				// types, so a reused SlotItem keeps it.
				rewardLabel.color = new Color( 254/255.0f, 237/255.0f, 208/255.0f);
			}
			
		}
		else if( (int)rewardType >= 10000 )
		{
			result = string.Format( Localization.Localize( "GAMESREWARD0" ),Localization.Localize( "REWARDNAME"+(int)rewardType ), count );
			
			if( (int)rewardType%10 == 1 )
			{
				if( (int)rewardType%100 == 11 )
					spriteName = "ico_send_egg";
				else
					spriteName = "ico_send_ch"+((int)rewardType/1000%10);
			}
			else
				spriteName = "ico_send_equ"+((int)rewardType/1000%10);
				
			if( 1 < count )
			{
				txt = Localization.LocalizeStatic( "KB_COMMON114" )+count;
				rewardLabel.color = new Color( 254/255.0f, 237/255.0f, 208/255.0f);
			}
		}
		
		// A type matching no branch leaves the text and sprite name empty and returns an empty
		// string.
		rewardLabel.text = txt;
		CommonUtil.SetSprite( rewardItemSprite,spriteName,1.0f );
		
		return result;
	}
}
