/*
 * Renders one mission row of the grid: assigning data stores the mission and redraws the whole row
 * from it. The row shows the title, description, icon and completion label, a status part driven
 * by accomplish_yn and reward_yn, and either the common reward view or the buy-accumulate event
 * view. Clicking an accomplished, unclaimed row asks the mission list object, found through
 * LobbySceneBase.instance.missionMain, to claim it.
 */
using UnityEngine;

public class MissionListSlot : MonoBehaviour 
{
	public UILabel titleLabel;
	public UILabel descLabel;
	public UILabel progressLabel;
	public UILabel accomplishLabel;
	public GameObject accomplishObject;
	public GameObject rewardYObject;

	/// <summary>
	/// Indexed by the reward kind chosen in UpdateRewardUI; the index reaches 4, so at least five
	/// entries are needed, and only the chosen one is shown.
	/// </summary>
	public GameObject[] rewardObject;

	public UISprite rewardSprite;
	public UISprite rewardCharacterSprite;
	public UISprite	iconSprite;

	public GameObject rewardCommon;
	public GameObject rewardBuyEvent;

	public UISprite eventGoldSprite;
	public UISprite eventCharSprite;
	public UILabel eventProgressLabel;
	public UILabel eventGoldAmountLabel;

	private MissionData data_;

	public MissionData data 
	{
		get
		{
			return data_;
		}
		set
		{
			// Setting data always redraws, even when the same mission is assigned again.
			SetData(value);
		}
	}

	private void SetData(MissionData data)
	{
		data_ = data;
		UpdateUI();
	}

	private void UpdateUI()
	{
		UpdateStatusUI();

		// The title and the completion text get the color prefix from GetTextColor; the
		// description does not.
		titleLabel.text = WrapText(data_.title);
		descLabel.text = data_.desc;
		// With no icon_sprite the icon keeps whatever sprite it had.
		if( string.IsNullOrEmpty(data_.icon_sprite) == false)
		{
			CommonUtil.SetSprite(iconSprite, data_.icon_sprite );
		}


		if( data_.accomplish_yn )
		{
			accomplishLabel.text = WrapText(Localization.Localize("MISSION5"));
		}
		else
		{
			accomplishLabel.text = string.Empty;
		}
		
		// Event missions hide the common reward view instead of drawing a reward type.
		if (!data.is_buy_accumulate_event)
		{
			rewardCommon.SetActive(true);
			rewardBuyEvent.SetActive(false);
			UpdateRewardUI();
		}
		else
		{
			UpdateBuyAccumulateEventUI();
		}
	}

	private void UpdateStatusUI()
	{
		// accomplishObject appears only for accomplished, unclaimed missions, and rewardYObject
		// only for claimed ones.
		accomplishObject.SetActive(!data_.reward_yn && data_.accomplish_yn);
		rewardYObject.SetActive(data_.reward_yn);

		if( data_.accomplish_yn == false && data_.reward_yn == false )
		{
			// cond2 is the target when nonzero, otherwise cond1; e.g. acc_cnt 3, cond1 10 and
			// cond2 0 format MISSION6 with 3 and 10.
			int cond = data_.cond2;
			if( cond == 0 )
				cond = data_.cond1;
			
			progressLabel.text = string.Format(Localization.Localize("MISSION6"), data_.acc_cnt, cond );
		}
		else
		{
			progressLabel.text = string.Empty;
		}
	}

	private void UpdateRewardUI()
	{
		int index = 0;
		float scale = 1;
		string description = null;
		// Default sprite for the reward type; the CHARACTER case replaces it with the character id
		// taken from reward_qty.
		string spriteName = CommonUtil.GetRewardSpriteName((REWARD_TYPE)data_.reward_type);

		UISprite sprite = rewardSprite;
		bool isRewardCharacter = false;
		
		// Each case picks the rewardObject index, a sprite scale and the label text; KEY shares
		// index 1 with CASH.
		switch ((REWARD_TYPE) data_.reward_type)
		{
			case REWARD_TYPE.CHARACTER:
				index = 4;
				spriteName = data_.reward_qty.ToString();
				description = string.Format(Localization.Localize("LOBBY_CN7"), CharacterDataManager.GetCharacterGrade(data_.reward_qty), CharacterDataManager.GetCharacterName(data_.reward_qty));
				isRewardCharacter = true;
				break;
			case REWARD_TYPE.COIN:
				index = 0;
				description = CommonUtil.GetNumFromLanguage(data_.reward_qty);
				break;
				
			case REWARD_TYPE.CASH:
				index = 1;
				description = CommonUtil.GetNumFromLanguage(data_.reward_qty);
				break;

			case REWARD_TYPE.KEY:
				index = 1;
				description = CommonUtil.GetNumFromLanguage(data_.reward_qty);
				break;

			case REWARD_TYPE.CHARACTER_GACHA1:
			case REWARD_TYPE.CHARACTER_GACHA2:
			case REWARD_TYPE.CHARACTER_GACHA3:
			case REWARD_TYPE.CHARACTER_GACHA4:
			case REWARD_TYPE.CHARACTER_GACHA5:
			case REWARD_TYPE.CHARACTER_GACHA6:
			case REWARD_TYPE.CHARACTER_GACHA24:
			case REWARD_TYPE.CHARACTER_GACHA26:
			case REWARD_TYPE.CHARACTER_GACHA36:
			case REWARD_TYPE.CHARACTER_GACHA12:
			case REWARD_TYPE.CHARACTER_GACHA13:
			case REWARD_TYPE.CHARACTER_GACHA14:
			case REWARD_TYPE.CHARACTER_GACHA25:
				index = 2;
				scale = 0.65f;
				description = Localization.Localize("MISSIONREWARDNAME" + data_.reward_type);
				break;
			
			case REWARD_TYPE.EQUIPMENT_GACHA1:
			case REWARD_TYPE.EQUIPMENT_GACHA2:
			case REWARD_TYPE.EQUIPMENT_GACHA3:
			case REWARD_TYPE.EQUIPMENT_GACHA4:
			case REWARD_TYPE.EQUIPMENT_GACHA5:
			case REWARD_TYPE.EQUIPMENT_GACHA6:
			case REWARD_TYPE.EQUIPMENT_GACHA24:
			case REWARD_TYPE.EQUIPMENT_GACHA26:
			case REWARD_TYPE.EQUIPMENT_GACHA36:
				index = 3;
				scale = 0.65f;
				description = Localization.Localize("MISSIONREWARDNAME" + data_.reward_type);//이미지 대신
				break;
				
			case REWARD_TYPE.PONG_GACHA:
			case REWARD_TYPE.PONG_CHARACTER:
				index = 2;
				scale = 0.7f;
				description = Localization.Localize("REWARDNAME" + data_.reward_type);
				break;
				
			case REWARD_TYPE.HALLOWEEN_GACHA:
				index = 2;
				scale = 0.7f;
				description = Localization.Localize("REWARDNAME" + data_.reward_type);
				break;
			
			case REWARD_TYPE.HALLOWEEN_CHARACTER:
				index = 4;
				description = Localization.Localize("REWARDNAME" + data_.reward_type);
				isRewardCharacter = true;
				break;
			
			case REWARD_TYPE.FORTUNE_EVENT:
				index = 2;
				scale = 0.65f;
				description = string.Format (Localization.Localize("MESSAGE" + data.reward_type), data_.reward_qty);
				break;

			case REWARD_TYPE.CHRISTMAS_GACHA:
				index = 2;
				scale = 0.2f;
				description = Localization.Localize("REWARDNAME" + data_.reward_type);
				break;
				
			case REWARD_TYPE.CHRISTMAS_CHARACTER:
				index = 4;
				isRewardCharacter = true;
				description = Localization.Localize("REWARDNAME" + data_.reward_type);
				break;
			default:
				// Unknown reward types return before any visibility change, so the row keeps its
				// previous reward view.
				return;
		}
			
		for(int i = 0; i < rewardObject.Length; i++ )
		{
			rewardObject[i].SetActive( (i == index) );
		}
		
		UILabel label = rewardObject[index].GetComponentInChildren<UILabel>();
		// The label inside the chosen reward object is optional.
		if( null != label ) 
		{
			label.text = description;
		}
		
		if( isRewardCharacter == true )
		{
			// Character rewards use their own sprite at scale 0.35, overriding any scale set in
			// the switch.
			scale = 0.35f;
			rewardSprite.gameObject.SetActive(false);
			rewardCharacterSprite.gameObject.SetActive(true);
			sprite = rewardCharacterSprite;
		}
		else
		{
			rewardSprite.gameObject.SetActive(true);
			rewardCharacterSprite.gameObject.SetActive(false);
		}
		
		CommonUtil.SetSprite(sprite, spriteName, scale );
	}

	private void UpdateBuyAccumulateEventUI()
	{
		rewardCommon.SetActive(false);
		rewardBuyEvent.SetActive(true);

		// Until claimed, progress shows the player's total_save_amount against cond1; once claimed
		// it shows cond1 over cond1. E.g. cond1 5000 and a total of 1200 give 1200/5000 in
		// localized number form.
		int progressAmount = data.cond1;
		if (data.reward_yn == false)
		{
			progressAmount = FriendManager.instance.myData.total_save_amount;
		}

		eventProgressLabel.text = CommonUtil.GetNumFromLanguage(progressAmount) + "/" + CommonUtil.GetNumFromLanguage(data.cond1);

		// A reward_type_2 of zero hides the second reward; otherwise its amount comes from
		// reward_qty_2.
		if (data.reward_type_2 == 0)
		{
			eventGoldAmountLabel.gameObject.SetActive(false);
			eventGoldSprite.gameObject.SetActive(false);
		}
		else
		{
			eventGoldAmountLabel.gameObject.SetActive(true);
			eventGoldSprite.gameObject.SetActive(true);
			eventGoldAmountLabel.text = CommonUtil.GetNumFromLanguage(data.reward_qty_2);
		}

		// The event character sprite is named by reward_qty.
		eventCharSprite.spriteName = data.reward_qty.ToString();
	}

	private string WrapText(string text)
	{
		return GetTextColor() + text;
	}

	private string GetTextColor()
	{
		if( string.IsNullOrEmpty(data_.text_color) == false )
		{
			return data_.text_color;
		}
		
		// Default color prefix when the mission has no text_color.
		return "[FFA800]";
	}

	void OnClick()
	{
		// Only accomplished, unclaimed missions send the claim; the message goes to the list
		// object by name and is ignored if nothing receives it.
		if( data.accomplish_yn && data.reward_yn == false )
		{
			LobbySceneBase.instance.missionMain.SendMessage("SendGetReward", data.id, SendMessageOptions.DontRequireReceiver);
		}
	}
}
