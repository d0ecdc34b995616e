/*
 * Draws one inbox row. Assigning data stores the MessageData and rebuilds the row: reward and
 * sender icons, a description built by two formatting passes, and a countdown coroutine. A click
 * or an expired countdown sends the message's serial to LobbySceneBase.instance.messageMain
 * through SendMessage. On MessageList that reaches SendReadMessage or RemoveMessage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MessageListSlot : MonoBehaviour 
{	
	public MessageData data
	{
		get
		{
			return data_;
		}
		
		set
		{
			SetData(value);
		}
	}
	
	/// <summary>
	/// Every assignment redraws the whole row, including restarting the countdown.
	/// </summary>
	void SetData(MessageData data)
	{
		data_ = data;
		UpdateUI();
	}
	
	void UpdateUI()
	{			
		UpdateStatusUI();
		UpdateSendUI();
				
		// The localized template is picked by send_type. The switch fills in names or reward text,
		// and its result is used again as a format string with qty as argument 0.
		string msgText = Localization.Localize("MESSAGETYPE" + data.send_type);
		
		switch(data.send_type)
		{
		case (int)SEND_TYPE.SYSTEM:
			if(data.msg_type == (int)REWARD_TYPE.CHRISTMAS_GACHA)
			{
				rewardSprite.gameObject.SetActive(true);
				msgText = string.Format(msgText, Localization.Localize("MESSAGE" + data.msg_type));
				iconSprite.gameObject.SetActive(false);				
				CommonUtil.SetSprite(rewardSprite, "message_christmasbox");	
			}
			else if(data.msg_type == (int)REWARD_TYPE.CHARACTER)
			{
				msgText = string.Format(msgText, CharacterDataManager.GetCharacterName(data.msg_value));
				iconSprite.gameObject.SetActive(true);
				iconSprite.spriteName = data.msg_value.ToString();	
				CommonUtil.SetSprite(rewardSprite, "ico_send_ch");					
			}
			else
			{
				msgText = string.Format(msgText, Localization.Localize("MESSAGE" + data.msg_type));
				iconSprite.gameObject.SetActive(false);
				CommonUtil.SetSprite(rewardSprite, CommonUtil.GetRewardSpriteName((REWARD_TYPE)data.msg_type, data_.msg_value));
			}
			break;
		case (int)SEND_TYPE.FRIEND:
			// Braces in the nickname are doubled so that the second string.Format pass treats them
			// as literal text.
			msgText = string.Format(msgText, GetName().Replace("{", "{{").Replace("}", "}}"), Localization.Localize("MESSAGE" + data.msg_type));	
			iconSprite.gameObject.SetActive(true);
			iconSprite.spriteName = data.send_ctype.ToString();
			break;
		case (int)SEND_TYPE.BIRTHDAY:
			msgText = string.Format(msgText, CharacterDataManager.GetCharacterName(data.char_id));
			iconSprite.gameObject.SetActive(false);
			break;
		case (int)SEND_TYPE.GACHA_HIT:
			iconSprite.gameObject.SetActive(false);
			break;
		case (int)SEND_TYPE.LUCKYBOX:
		case (int)SEND_TYPE.ATTENDANCE_REWARD: // IAC-667 IAC-1432
		case (int)SEND_TYPE.CONSECUTIVE_REWARD: // opennet 2938
			if(data.msg_type == (int)REWARD_TYPE.CHARACTER)
			{
				msgText = string.Format(msgText, CharacterDataManager.GetCharacterName(data.msg_value));
				iconSprite.gameObject.SetActive(true);
				iconSprite.spriteName = data.msg_value.ToString();
			}	
			else if(data.msg_type == (int)REWARD_TYPE.EQUIPMENT)
			{
				msgText = string.Format(msgText, EquipDataManager.GetEquipName(data.msg_value));
				iconSprite.gameObject.SetActive(false);
			}
			else
			{
				msgText = string.Format(msgText, Localization.Localize("MESSAGE" + data.msg_type));
				iconSprite.gameObject.SetActive(false);
			}
			CommonUtil.SetSprite(rewardSprite, CommonUtil.GetRewardSpriteName((REWARD_TYPE)data.msg_type, data_.msg_value));
			break;
		case (int)SEND_TYPE.FRIENDSHIP_LUCKYBOX: // IAC-1370
			if(data.msg_type == (int)REWARD_TYPE.CHARACTER)
			{
				msgText = string.Format(msgText, CharacterDataManager.GetCharacterName(data.msg_value));
			}
			else if(data.msg_type == (int)REWARD_TYPE.EQUIPMENT)
			{
				msgText = string.Format(msgText, EquipDataManager.GetEquipName(data.msg_value));
			}
			else
			{
				msgText = string.Format(msgText, Localization.Localize("MESSAGE" + data.msg_type));
			}
			iconSprite.gameObject.SetActive(false);
			// This branch gives SetSprite a type-only sprite name plus msg_value as a separate
			// argument, unlike most other branches, which pass msg_value into the name lookup.
			CommonUtil.SetSprite(rewardSprite, CommonUtil.GetRewardSpriteName((REWARD_TYPE)data.msg_type, 0), data_.msg_value);
			break;
		case (int)SEND_TYPE.FRIENDSHIP_POINT_GIFT:
			iconSprite.gameObject.SetActive(false);
			if(data.msg_type == (int)REWARD_TYPE.CHARACTER)
			{
				msgText = string.Format(msgText, CharacterDataManager.GetCharacterName(data.msg_value));
				CommonUtil.SetSprite(rewardSprite, CommonUtil.GetRewardSpriteName((REWARD_TYPE)data.msg_type, 0), data_.msg_value);
			}
			else if(data.msg_type == (int)REWARD_TYPE.EQUIPMENT)
			{
				msgText = string.Format(msgText, EquipDataManager.GetEquipName(data.msg_value));
			}
			else
			{
				msgText = string.Format(msgText, Localization.Localize("MESSAGE" + data.msg_type));
			}
			break;
		default :
			if(data.msg_type == (int)REWARD_TYPE.CHARACTER)
			{
				msgText = string.Format(msgText, CharacterDataManager.GetCharacterName(data.msg_value));
				iconSprite.gameObject.SetActive(true);
				iconSprite.spriteName = data.msg_value.ToString();	
				CommonUtil.SetSprite(rewardSprite, "ico_send_ch");					
			}
			else
			{
				msgText = string.Format(msgText, Localization.Localize("MESSAGE" + data.msg_type));
				iconSprite.gameObject.SetActive(false);
			}
			break;
		}
		
		descLabel.text = string.Format(msgText, data.qty);
		timeLabel.text = Localization.Localize("LOBBY47");
		
		// Stopping by name before starting keeps a reassigned slot from running two countdowns.
		StopCoroutine("UpdateTime");
		StartCoroutine("UpdateTime");
	}
	
	/// <summary>
	/// Unknown senders and anyone who is not a real friend show send_nick. Real friends show their
	/// own nickname compacted with 7, followed by send_nick in parentheses.
	/// </summary>
	string GetName()
	{
		UserData userData = FriendManager.instance.FindUserData(data.send_userid);
		if(null == userData || !userData.isRealFriend)
			return data.send_nick;
		
		return CommonUtil.CompactNickname(userData.data.nickName, 7) + " (" + data.send_nick + ")";
	}
	
	/// <summary>
	/// A row with more than 604800 seconds (seven days) remaining keeps the static label and runs
	/// no countdown. Otherwise, once a second, the real time elapsed since timer.timeStamp is
	/// subtracted from remainTime. Example: remainTime 90 and elapsed 30 show 60 seconds. When the
	/// time runs out, OnTimeOut removes the row.
	/// </summary>
	IEnumerator UpdateTime()
	{
		if(data.timer.remainTime > 604800f)	// IAC-535
			yield break;
		
		while(true)
		{		
			float elapsedTime = Time.realtimeSinceStartup - data.timer.timeStamp;
			if(elapsedTime >= data.timer.remainTime)
			{
				OnTimeOut();
				yield break;
			}
			
			timeLabel.text = Localization.Localize("LOBBY46") + TimerManager.GetShortKoreanTimeString((int)(data.timer.remainTime - elapsedTime));
			yield return new WaitForSeconds(1f);
		}
	}
	
	/// <summary>
	/// Admin gifts get a box icon; other rows get a sprite from the reward type and value.
	/// UpdateUI's switch may later set rewardSprite again.
	/// </summary>
	void UpdateStatusUI()
	{
	    var iconType = "";
        if (data_.send_type == (int)SEND_TYPE.ADMIN_GIFT)
        {
		    iconType = "ico_send_box";
        }
        else
        {
            iconType = CommonUtil.GetRewardSpriteName((REWARD_TYPE)data_.msg_type, data_.msg_value);
        }
		CommonUtil.SetSprite(rewardSprite, iconType);
	}
	
	/// <summary>
	/// The sender icon defaults to "ico_mss" and is replaced for three send types.
	/// </summary>
	void UpdateSendUI()
	{
		string iconType = "ico_mss";
		switch(data.send_type)
		{
		case (int)SEND_TYPE.MAX_DAMAGE:
			iconType = "ico_mss_luckybox";
			break;
		case (int)SEND_TYPE.FRIENDSHIP_POINT_GIFT: // IAC-1370
			iconType = "message_luckybag";
			break;
		case (int)SEND_TYPE.DANO_MISSION: // IAC-2358
			iconType = "dano_missionicon";
			break;
		}
	
		CommonUtil.SetSprite(systemIconSprite, iconType);
	}
		
	void OnClickRead()
	{
		SendRead();
	}

	void SendRead()
	{
		// DontRequireReceiver makes the call a silent no-op if messageMain has no such method.
		LobbySceneBase.instance.messageMain.SendMessage( "SendReadMessage", data.sn, SendMessageOptions.DontRequireReceiver);
	}	
	
	void OnTimeOut()
	{
		LobbySceneBase.instance.messageMain.SendMessage( "RemoveMessage", data.sn, SendMessageOptions.DontRequireReceiver);
	}
	
	public UILabel	descLabel;
	public UILabel	timeLabel;
	public UISprite	iconSprite;
	public UISprite systemIconSprite;
	public UISprite rewardSprite;
	
	private MessageData data_;
}
