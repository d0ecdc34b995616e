/*
 * Runs the team management screen for one selected character. A UI_CLICK_CHARACTER event stores
 * the character in data_ and opens the info camera. The Run* handlers then check its level,
 * enchant level, grade and party use. They either show a localized error popup or hand the
 * character to EnchantMain and switch to the enchant screen. Level-up and sell first ask in an
 * OK/Cancel popup that calls back by method name. On success, a sale applies the returned coin
 * total, removes the character and its listed items, and dispatches update and sold events.
 */
using UnityEngine;
using LitJson;

public class ManageCharacterList : MonoBehaviour
{
	public UICamera equipCamera;
	public UICamera infoCamera;
	public MyCharacterLevelUpPanel levelUpPanel;
	
	public UICustomCheckbox[] sortCheckBoxes;

	/// <summary>
	/// Set only by ClickCharacter. csn and every Run* handler read it, so they need a character to
	/// have been clicked first.
	/// </summary>
	private CharacterData data_;
	/// <summary>
	/// One-shot flag, raised on each enable and consumed on the next Update.
	/// </summary>
	private bool update_;

	public int csn
	{
		get
		{
			return data_.csn;
		}
	}
	
	private void Awake()
	{
		if (null != LobbySceneBase.instance)
		{
			// Registers this screen's root with the lobby, so SwitchScene can show and hide it.
			LobbySceneBase.instance.manageMain = gameObject;
		}
	}

	/// <summary>
	/// Sent by an equip (EquipmentListSlot), or by EquipmentList.EquipFirst when the tutorial finds
	/// no item to equip: during the item tutorial, shows its next step and ends it.
	/// </summary>
	private void TutorialEquipSuccess()
	{
		if (!FriendManager.instance.IsGenericTutorialCleared() && !FriendManager.instance.CheckTutorialCleared(TUTORIAL_STEP.ITEM))
		{
			TutorialUI.Show(509, gameObject);
			FriendManager.instance.SendTutorialEnd(TUTORIAL_STEP.ITEM);
			NMLog.TutorialFlow(NMLog.TUTORIAL_FLOW.ITEM_MANAGE);
		}
	}

	private void Start()
	{
		// Both listeners call their methods by name on this object.
		SingletonMono<EventManager>.Instance.addEventListener(CustomEventObj.UI_CLICK_CHARACTER, gameObject, "ClickCharacter");
		SingletonMono<EventManager>.Instance.addEventListener(CustomEventObj.UI_PARTY_CHANGED, gameObject, "CloseCharacterInfo");
	}

	private void OnEnable()
	{
		// The check-box reset waits for Update, so it runs on the first frame after each enable.
		update_ = true;
	}

	private void Update()
	{
		if(update_)
		{
			update_ = false;
			for(int i = 0; i < sortCheckBoxes.Length; i++)
			{
				sortCheckBoxes[i].isChecked = true;
			}
		}
	}
	
	/// <summary>
	/// Receiver for the OnBack message the lobby sends when this screen is left by going back.
	/// </summary>
	private void OnBack()
	{
	}

	private void ClickCharacter(CustomEventObj evt)
	{
		// The event's "data" argument must be a CharacterData, or the cast throws.
		data_ = (CharacterData)evt.arguments["data"];
		RunCharacterInfo();
	}

	private void CloseCharacterInfo()
	{
		infoCamera.gameObject.SetActive(false);
	}

	private void RunCharacterInfo()
	{
		infoCamera.gameObject.SetActive(true);
		MyCharacterInfo info = infoCamera.GetComponentInChildren<MyCharacterInfo>();
		info.data = data_;
	}

	private void RunEnchant()
	{
		PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb("MyTeam/Upgrade");
		// A character already at the normal enchant cap is refused with the LOBBY5 message.
		if(data_.enchant_lv >= CharacterDataManager.MAX_ENCHANT_LEVEL)
		{
			PopupUI.instance.ShowOk(Localization.Localize("LOBBY5"));
			return;
		}
		
		EnchantMain.instance.mode = EnchantMain.ENCHANT_MODE.ENCHANT;
		EnchantMain.instance.TargetCharacterData = data_;
		LobbySceneBase.instance.SwitchScene(LobbyScene.Enchant);
	}
	
	private void RunEvolve()
	{
		PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb("MyTeam/Evolve");
		NMLog.ViewEvolve(data_);
		
		EnchantMain.instance.mode = EnchantMain.ENCHANT_MODE.EVOLVE;
		EnchantMain.instance.TargetCharacterData = data_;
		LobbySceneBase.instance.SwitchScene(LobbyScene.Enchant);
	}

	private void RunUltimateEnchant()
	{
		if(data_.enchant_lv >= CharacterDataManager.MAX_ULTIMATE_ENCHANT_LEVEL)
		{
			PopupUI.instance.ShowOk(Localization.Localize("LOBBY39"));
			return;
		}
		else if(data_.level < CharacterDataManager.GetMaxLevel(data_.character) || data_.enchant_lv < CharacterDataManager.MAX_ENCHANT_LEVEL)
		{
			PopupUI.instance.ShowOk( string.Format(Localization.Localize("ERROR31"), CharacterDataManager.GetMaxLevel(data_.character), CharacterDataManager.MAX_ENCHANT_LEVEL) );
			return;
		}
		
		CloseCharacterInfo();
		
		EnchantMain.instance.mode = EnchantMain.ENCHANT_MODE.ULTIMATE_ENCHANT;
		EnchantMain.instance.TargetCharacterData = data_;
		LobbySceneBase.instance.SwitchScene(LobbyScene.Enchant);
	}
	
	private void RunMix()
	{
		// 0 means the character can be mixed. Any other value is also the number in the error key;
		// for example 9 becomes "ERROR9", filled with the max level.
		int state = IsMixableCharacter();
		if(state == 0)
		{
			CloseCharacterInfo();
			
			EnchantMain.instance.mode = EnchantMain.ENCHANT_MODE.MIX;
			EnchantMain.instance.TargetCharacterData = data_;
			LobbySceneBase.instance.SwitchScene(LobbyScene.Enchant);
		}
		else 
		{
			string msg = Localization.Localize("ERROR" + state);
			if(state == 9)
			{
				msg = string.Format(msg, CharacterDataManager.GetMaxLevel(data_.character));
			}
			else if(state == 10)
			{
				msg = string.Format(msg, CharacterDataManager.MAX_ENCHANT_LEVEL);
			}
			PopupUI.instance.ShowOk(msg);
		}
	}
	
	private void RunEquip()
	{
		PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb("MyTeam/Gears");
		equipCamera.gameObject.SetActive(true);
	}
	
	private void RunLevelUp()
	{
		if(data_.level >= CharacterDataManager.GetMaxLevel(data_.character))
		{
			PopupUI.instance.ShowOk(Localization.Localize("ERROR12"));
			return;
		}
		
		// The confirm text shows the cash cost for the current level. OK calls SendRandomLevelUp.
		PopupUI.instance.ShowOkCancel( string.Format(Localization.Localize("LOBBY7"), CommonData.GetRandomLevelUpCash(data_.level) ), gameObject, "SendRandomLevelUp");
	}

	/// <summary>
	/// The team screen's random level-up (TagCharacterInfo) for the character shown; a level-up
	/// redraws the info panel with the new level.
	/// </summary>
	private void SendRandomLevelUp()
	{
		TagCharacterInfo.RequestRandomLevelUp(data_, gameObject);
	}

	private void onSuccessLevelUp(string text)
	{
		levelUpPanel.Show(data_, text);
		// Asks the open info panel to redraw after the level-up.
		infoCamera.GetComponentInChildren<MyCharacterInfo>().SendMessage("UpdateUI");
	}

	private void onFailLevelUp(string error)
	{
		TagCharacterInfo.ShowLevelUpError(error, gameObject);
	}

	private void RunSell()
	{
		PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb("MyTeam/Sell");
		// A character in any of the three party slots cannot be sold.
		if(IsUsingCharacter())
		{
			PopupUI.instance.ShowOk(Localization.Localize("ERROR17"));
			return;
		}

		PopupUI.instance.ShowOkCancel( string.Format(Localization.Localize("LOBBY10"), data_.name, data_.price), gameObject, "SendSellCharacter");
	}

	private bool IsUsingCharacter()
	{
		return (data_.csn == FriendManager.instance.myData.csn || data_.csn ==  FriendManager.instance.myData.slot2csn || data_.csn ==  FriendManager.instance.myData.slot3csn);
	}
	
	/// <summary>
	/// Checks run in a fixed order, and the first failure decides the code: grade cap 11, in party
	/// 8, below max level 9, below enchant cap 10.
	/// </summary>
	private int IsMixableCharacter()
	{
		if(data_.grade >= UnlockManager.getMobGradeMax())
		{
			return 11;
		}
		
		if(IsUsingCharacter())
		{
			return 8;
		}
		
		if(data_.level < CharacterDataManager.GetMaxLevel(data_.character))
		{
			return 9;
		}
		
		if(data_.enchant_lv < CharacterDataManager.MAX_ENCHANT_LEVEL)
		{
			return 10;
		}
		
		return 0;
	}

	private void SendSellCharacter()
	{
		infoCamera.gameObject.SetActive(false);

		// The server call names onSuccessSell as the success handler and LoadTitle as the failure
		// handler.
		string send = "sellcharacter?csn=" + data_.csn;
		WWWUtil.instance.Get(send, gameObject, "onSuccessSell", "LoadTitle", true, false);
	}

	private void onSuccessSell(string text)
	{
		int sell_price = 0;
		int grade = 1;
		int csn = 0;
		JsonReader reader = new JsonReader(text);
		while(reader.Read())
		{
			if(JsonUtil.IsPropertyName(reader, "coin") )
			{
				int total = JsonUtil.GetValueInt(reader);
				// The sale price is worked out from the coin total. Example: 1000 held and a
				// returned total of 1500 give a price of 500. The stored coin is read before it is
				// overwritten.
				sell_price = total - FriendManager.instance.myData.coin;
				FriendManager.instance.myData.coin = total;
			}
			else if(JsonUtil.IsPropertyName(reader, "csn"))
			{
				csn = JsonUtil.GetValueInt(reader);
				// The grade is read before the character is removed. If the response has no "csn",
				// the logged values stay at csn 0 and grade 1.
				grade = FriendManager.instance.GetMyCharacterData(csn).grade;
				FriendManager.instance.RemoveMyCharacter(csn);
			}
			else if(JsonUtil.IsPropertyName(reader, "del_weapon_isn"))
			{
				// Equipment deleted along with the character is removed from the inventory.
				FriendManager.instance.RemoveInventory( JsonUtil.GetValueLong(reader) );
			}
			else if(JsonUtil.IsPropertyName(reader, "del_armor_isn"))
			{
				FriendManager.instance.RemoveInventory( JsonUtil.GetValueLong(reader) );
			}
			else if(JsonUtil.IsPropertyName(reader, "del_necklace_isn"))
			{
				FriendManager.instance.RemoveInventory( JsonUtil.GetValueLong(reader) );
			}
			else if(JsonUtil.IsPropertyName(reader, "del_ring_isn"))
			{
				FriendManager.instance.RemoveInventory( JsonUtil.GetValueLong(reader) );
			}

			//게임센터 골드 리더보드
			else if(JsonUtil.IsPropertyName(reader, "total_coin"))
			{
				Plugins.GameCenter.ReportScore(PluginsGameCenter.eLeaderBoardID.CumulativeGold, JsonUtil.GetValueInt(reader));
			}
		}
		
		// Both events are dispatched only after the whole response has been applied.
		SingletonMono<EventManager>.Instance.dispatchEvent(new CustomEventObj(CustomEventObj.UI_UPDATE));

		CustomEventObj evt = new CustomEventObj(CustomEventObj.UI_SELL_CHARACTER);
		evt.arguments.Add("csn", csn);
		SingletonMono<EventManager>.Instance.dispatchEvent(evt);

		AudioManager.PlaySFX("sale");

		NMLog.SellChar(csn, grade, sell_price);
	}
}
