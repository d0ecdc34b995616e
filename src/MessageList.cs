/*
 * Shows the player's inbox as two tabs, gifts and friendship points. OnEnable flags a fetch,
 * Update sends it on the next frame, and onSuccess parses the reply into MessageData objects held
 * in allDataList_. UpdateUI copies the current tab's subset into dataList_ and hands it to the
 * grid. Reads go through SendReadMessage, which holds isBlocked_ so only one read request is
 * pending. onSuccessRead applies the returned balances and rewards, drops the read serials through
 * RemoveMessage and releases the lock. Slots reach SendReadMessage and RemoveMessage by name
 * through the object registered in Awake.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using static Plugins;

public class MessageList : MonoBehaviour
{
	/// <summary>
	/// Registers this object as the lobby's messageMain, which slots use as the SendMessage target.
	/// Nothing is registered if the lobby instance is null.
	/// </summary>
	void Awake()
	{
		if(null != LobbySceneBase.instance)
			LobbySceneBase.instance.messageMain = this.gameObject;
	}
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	/// <summary>
	/// Every enable resets the state, so the list is fetched again on the next Update and any
	/// earlier read lock is released.
	/// </summary>
	void OnEnable()
	{
		isRequested_ = true;
		isDataReceived_ = false;
		isBlocked_ = false;
	}
	
	void OnDisable()
	{
	}
	
	/// <summary>
	/// True selects the gift tab and false the friendship-point tab. UpdateUI returns early until
	/// data has arrived; onSuccess then applies this choice.
	/// </summary>
	void OnActivate(bool bActive)
	{
		isGift_ = bActive;
		UpdateUI();
		
		if(isGift_)
			PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb("Inbox/Gift");
		else
			PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb("Inbox/Friendship point");
	}
	
	// Update is called once per frame
	void Update () 
	{
		// The request is deferred to Update and the flag is cleared after sending, so one enable
		// gives one fetch. onErrorRead sets the flag again on "no-messages".
		if(isRequested_)
		{
			SendGetMessageList();
			isRequested_ = false;
		}
	}
	
	/// <summary>
	/// Both lists are emptied and isDataReceived_ is cleared first, so UpdateUI cannot build a tab
	/// from the old data while the request is pending. The reply goes to onSuccess by method name
	/// on this object.
	/// </summary>
	void SendGetMessageList()
	{
		isDataReceived_ = false;
		dataList_.Clear();
		allDataList_.Clear();
		
		string url = "messages";
		WWWUtil.instance.Get(url, gameObject, "onSuccess");
	}
	
	/// <summary>
	/// Walks the token stream by hand. Each object start creates a new MessageData, each object end
	/// appends it, and unknown properties are skipped. "now" must come before "messages", or
	/// keep_dt timers are set up with now still 0.
	/// </summary>
	void onSuccess(string text)
	{
		isDataReceived_ = true;
		
		MessageData data = null;
		long now = 0L;
		JsonReader reader = new JsonReader(text);
		while(reader.Read())
		{		
			if(JsonUtil.IsPropertyName(reader, "now"))
			{
				now = JsonUtil.GetValueLong(reader);
			}	
			else if(JsonUtil.IsPropertyName(reader, "messages"))
			{
				while(reader.Read())
				{
					if(JsonUtil.IsArrayEndToken(reader))
						break;
					
					if(JsonUtil.IsObjectStartToken(reader))
					{
						data = new MessageData();	
					}
					else if(JsonUtil.IsObjectEndToken(reader))
					{
						allDataList_.Add(data);
					}
					else if(JsonUtil.IsPropertyToken(reader))
					{
						if(JsonUtil.IsPropertyName(reader, "send_openid"))
						{
							data.send_userid = JsonUtil.GetValue(reader);
						}
						else if(JsonUtil.IsPropertyName(reader, "msg_type"))
						{
							data.msg_type = JsonUtil.GetValueInt(reader);
						}
						else if(JsonUtil.IsPropertyName(reader, "sn"))
						{
							data.sn = JsonUtil.GetValueLong(reader);
						}
						else if(JsonUtil.IsPropertyName(reader, "qty"))
						{
							data.qty = JsonUtil.GetValueInt(reader);
						}
						else if(JsonUtil.IsPropertyName(reader, "send_nick"))
						{
							data.send_nick = JsonUtil.GetValue(reader);
						}						
						else if(JsonUtil.IsPropertyName(reader, "send_ctype"))
						{
							data.send_ctype = JsonUtil.GetValueInt(reader);
						}	
						else if(JsonUtil.IsPropertyName(reader, "send_type"))
						{
							data.send_type = JsonUtil.GetValueInt(reader);
						}
						else if(JsonUtil.IsPropertyName(reader, "msg_value"))
						{
							data.msg_value = JsonUtil.GetValueInt(reader);
						}						
						else if(JsonUtil.IsPropertyName(reader, "char_id"))
						{
							data.char_id = JsonUtil.GetValueInt(reader);
						}						
						else if(JsonUtil.IsPropertyName(reader, "keep_dt"))
						{
							// The message's keep_dt is passed along with the server's now, so the
							// timer is set up from both values.
							data.timer.Setup(now, JsonUtil.GetValueLong(reader));
						}						
					}
				}			
			}		
		}
				
		// The unread count covers both tabs because it is taken before any filtering.
		FriendManager.instance.SetUnreadMessage(allDataList_.Count);
		// Sorting here, before UpdateUI filters, gives both tabs the same order.
		allDataList_.Sort(SortFunc);
		UpdateUI();
		UpdateNewIcons();
	}
	
	/// <summary>
	/// newIcons[0] marks the gift tab and newIcons[1] the friendship-point tab. All icons are
	/// hidden first, then any message of a kind turns on its icon. Any non-empty list therefore
	/// needs at least two entries in the array.
	/// </summary>
	void UpdateNewIcons()
	{
		foreach(var obj in newIcons)
            obj.gameObject.SetActive(false);

		for(int i = 0; i < allDataList_.Count; ++i )
		{
			MessageData data = (MessageData)allDataList_[i];
			if(data.msg_type != (int)REWARD_TYPE.FRIENDPOINT)
				newIcons[0].gameObject.SetActive(true);
			else
				newIcons[1].gameObject.SetActive(true);
		}
	}
	
	void UpdateUI()
	{
		if(!isDataReceived_)
			return;
		
		dataList_.Clear();
		for(int i = 0; i < allDataList_.Count; ++i)
		{
			MessageData data = (MessageData)allDataList_[i];
			// Gift tab: keep every message whose type is not FRIENDPOINT. Friendship tab: keep
			// only FRIENDPOINT. Example: isGift_ true and a FRIENDPOINT message gives true ==
			// false, so the message is skipped.
			if(isGift_ == !((int)REWARD_TYPE.FRIENDPOINT == data.msg_type))
				dataList_.Add(data);
		}
		
		noneMsg.SetActive(dataList_.Count==0);
		
		grid.SetDataList(prefab, dataList_);	
		grid.repositionNow = true;
		
		// The scroll panel is returned to its start after every rebuild. A UIDraggablePanel is
		// expected among the grid's parents.
		UIDraggablePanel draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(grid.gameObject);
		draggablePanel.ResetPosition();
		
		UpdateButtonState();
		UpdateLabel();
	}

		
	void UpdateLabel()
	{
		if(isGift_)
			titleLabel.text = Localization.LocalizeStatic("LOBBYMAIN13");
		else
			titleLabel.text = Localization.LocalizeStatic("LOBBYMAIN14");
	}
	
	/// <summary>
	/// Enables receive-all only when at least one shown message, other than a guild reward, carries
	/// coin, cash, key or friendship points. A tab holding only character or equipment rewards
	/// leaves the button disabled.
	/// </summary>
	void UpdateButtonState()
	{
		bool enabled = false;

		REWARD_TYPE reward_type;
		foreach(MessageData data in dataList_)
		{
			if((int)SEND_TYPE.GUILD_REWARD == data.send_type)	// IAC-281
				continue;
			
			reward_type = (REWARD_TYPE)data.msg_type;
			if(	reward_type == REWARD_TYPE.COIN ||
				reward_type == REWARD_TYPE.CASH ||
				reward_type == REWARD_TYPE.KEY ||
				reward_type == REWARD_TYPE.FRIENDPOINT)
			{
				enabled = true;
				break;
			}
		}
		
		receiveButton.isEnabled = enabled;
	}
	
    /// <summary>
    /// Orders by descending timer.remainTime. Example: 300 against 60 returns -1, so the 300 entry
    /// sorts first. Ties return 0 and keep no guaranteed order.
    /// </summary>
    public static int SortFunc(object obj1, object obj2)
    {
        MessageData data1 = (MessageData)obj1;
        MessageData data2 = (MessageData)obj2;
		
		if(data1.timer.remainTime > data2.timer.remainTime)
			return -1;
		else if(data1.timer.remainTime < data2.timer.remainTime)
			return 1;
		
		return 0;
    }
	
	/// <summary>
	/// Called with a serial by onSuccessRead, and by slots whose countdown has expired. Only
	/// dataList_ is searched, so the message must be on the current tab. The break right after the
	/// removals ends the foreach before it touches the changed list.
	/// </summary>
	void RemoveMessage( long sn )
	{
		foreach( MessageData data in dataList_ )
		{
			if ( data.sn == sn )
			{
				grid.DeleteObject( data );	
				dataList_.Remove( data );			
				allDataList_.Remove( data );
				break;
			}
		}
		UpdateButtonState();
		// The unread count is recomputed from the remaining total across both tabs.
		FriendManager.instance.SetUnreadMessage(allDataList_.Count);
	}

	void SendReadAllMessages()
	{
		PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb("Inbox/Receive all");
		
		// At 1000 or more friendship points, a popup is shown when this tab holds a
		// friendship-point message. The request below is sent in either case.
		if(FriendManager.instance.myData.friendship >= 1000)	// IAC-3216
		{
			foreach(MessageData data in dataList_)
			{
				if( data.msg_type == (int)REWARD_TYPE.FRIENDPOINT )
				{
					PopupUI.instance.ShowOk(Localization.Localize("ERROR29"), null, "");
					break;
				}
			}
		}

		// Sends -1 on the gift tab and -2 on the friendship tab as the serial for the read-all
		// request.
		SendReadMessage( isGift_ ? -1 : -2 );
	}
		
	/// <summary>
	/// isBlocked_ allows one pending read. It is released by onSuccessRead, by onErrorRead, or by
	/// the local refusal below. reward_type_ keeps the type of the message being read, so
	/// onSuccessRead can choose which reward window to show.
	/// </summary>
	void SendReadMessage( long sn )
	{
		if(isBlocked_)
			return;
				
		isBlocked_ = true;
		reward_type_ = REWARD_TYPE.NONE;
		foreach(MessageData data in dataList_)
		{
			if(data.sn == sn)
			{
				reward_type_ = (REWARD_TYPE)data.msg_type;
				break;
			}	
		}
	
		// A single friendship-point message is refused locally once friendship is at 1000 or more.
		// The lock is dropped and no request is sent.
		if(reward_type_ == REWARD_TYPE.FRIENDPOINT && FriendManager.instance.myData.friendship >= 1000)	// IAC-3216
		{
			isBlocked_ = false;
			PopupUI.instance.ShowOk(Localization.Localize("ERROR29"), null, "");
		}
		else
		{
			string url = "readmessage?sn=" + sn;
			WWWUtil.instance.Get(url, gameObject, "onSuccessRead", "onErrorRead");
		}
	}
	
	/// <summary>
	/// Each balance is compared with the stored value before it is overwritten, so sounds and
	/// reports fire only on an increase. Example: stored coin 100 and reply 150 play the coin sound
	/// and report 50. now and lifecharge are gathered during the loop and used only after it, so
	/// their order in the reply does not matter.
	/// </summary>
	void onSuccessRead(string text)
	{
		long nowTime = 0L;
		long chargeTime = 0L;
		int removeCount = 0;
		
		JsonReader reader = new JsonReader(text);
		while(reader.Read())
		{
			if(JsonUtil.IsPropertyName(reader, "now"))
			{
				nowTime = JsonUtil.GetValueLong(reader);
			}
			else if(JsonUtil.IsPropertyName(reader, "coin"))
			{
				int coin = JsonUtil.GetValueInt(reader);
				if(coin > FriendManager.instance.myData.coin)
				{
					AudioManager.PlaySFX( "event_cash", 0.0f );
					GameCenter.ReportEvent( (int)PluginsGameCenter.eEventID.TotalNumberofAquired, coin - FriendManager.instance.myData.coin );
				}
				FriendManager.instance.myData.coin = coin;
			}
			else if(JsonUtil.IsPropertyName(reader, "cash"))
			{
				int cash = JsonUtil.GetValueInt(reader);
				if(cash > FriendManager.instance.myData.cash)
				{
					AudioManager.PlaySFX( "event_crystal", 0.0f );
				}
				FriendManager.instance.myData.cash = cash;
			}
			else if(JsonUtil.IsPropertyName(reader, "life"))
			{
				int life = JsonUtil.GetValueInt(reader);
				if(life > FriendManager.instance.myData.life)
				{
					AudioManager.PlaySFX( "event_key", 0.0f );
				}
				FriendManager.instance.myData.life = life;
			}
			else if(JsonUtil.IsPropertyName(reader, "lifecharge"))
			{
				chargeTime = JsonUtil.GetValueLong(reader);
			}		
			else if(JsonUtil.IsPropertyName(reader, "friendship_pnt"))
			{
				int friendship = JsonUtil.GetValueInt(reader);
				if(friendship > FriendManager.instance.myData.friendship)
				{
					AudioManager.PlaySFX( "Heart_rev", 0.0f );

					NMLog.GetFPoint(friendship - FriendManager.instance.myData.friendship);
				}
				FriendManager.instance.myData.friendship = friendship;
			}			
			else if(JsonUtil.IsPropertyName(reader, "read_sn_list"))
			{
				// Every token between the array brackets is a read serial. Each one is removed
				// from the lists and counted in removeCount.
				while(reader.Read())
				{
					if(JsonUtil.IsArrayEndToken(reader))
						break;
					
					if(!JsonUtil.IsArrayStartToken(reader))
					{
						long sn = JsonUtil.GetValueLong(reader);
						RemoveMessage(sn);
						++removeCount;
					}
				}
			}
			else if(JsonUtil.IsPropertyName(reader, "character"))
			{
				// The character's fields build up until its object ends. Then the character is
				// stored, marked new if flagged, and shown in a window chosen by reward_type_. A
				// null value ends the loop with nothing added.
				int character = 0;
				int csn = 0;
				bool new_char_hist = false;
				while(reader.Read())
				{
					if (JsonUtil.IsValueNull(reader))
						break;					
					else if(JsonUtil.IsObjectEndToken(reader))
					{
						var data = new CharacterData();
						
						data.csn = csn;
						data.character = character;
						FriendManager.instance.AddMyCharacter(data);

						if( new_char_hist )
							CharacterDataManager.SetHistoryNew( data.character, true );

						if (REWARD_TYPE.HALLOWEEN_GACHA == reward_type_)
						{
							RewardItemUI.ShowEquipmentCharacterGacha(1, REWARD_TYPE.CHARACTER, character, Localization.Localize("REWARDNAME" + (int)reward_type_));
						}
						else if (REWARD_TYPE.CHRISTMAS_GACHA == reward_type_)
						{
							RewardItemUI.ShowEquipmentCharacterGacha(1, REWARD_TYPE.CHARACTER, character, Localization.Localize("REWARDNAME" + (int)reward_type_));
						}
						else
						{
							// IAC-1450
							RewardCharacterUI.ShowGachaResult(new int[]{character}, false);
						}

						break;
					}
					else if(JsonUtil.IsPropertyToken(reader))
					{
						if(JsonUtil.IsPropertyName(reader, "ctype"))
						{
							character = JsonUtil.GetValueInt(reader);
						}
						else if(JsonUtil.IsPropertyName(reader, "csn"))
						{
							csn = JsonUtil.GetValueInt(reader);
						}
						else if(JsonUtil.IsPropertyName(reader, "new_char_hist"))
						{
							new_char_hist = JsonUtil.GetValueBoolean(reader);
						}
					}
				}
			}
			else if(JsonUtil.IsPropertyName(reader, "item"))
			{
				// isn becomes the inventory id and item_id the item type. They are added at object
				// end, with the reward window picked by reward_type_. A null value adds nothing.
				long item_id = 0;
				int itemtype = 0;
				while(reader.Read())
				{
					if (JsonUtil.IsValueNull(reader))
						break;					
					else if(JsonUtil.IsObjectEndToken(reader))
					{
						FriendManager.instance.AddInventory(item_id, itemtype);

						if (REWARD_TYPE.EQUIPMENT == reward_type_)
						{
							RewardItemUI.ShowEquipment(itemtype, Localization.Localize("REWARDNAME" + (int)reward_type_));
						}
						else if (REWARD_TYPE.HALLOWEEN_GACHA == reward_type_)
						{
							RewardItemUI.ShowEquipmentCharacterGacha(1, REWARD_TYPE.EQUIPMENT, itemtype, Localization.Localize("REWARDNAME" + (int)reward_type_));
						}
						else if (REWARD_TYPE.CHRISTMAS_GACHA == reward_type_)
						{
							RewardItemUI.ShowEquipmentCharacterGacha(1, REWARD_TYPE.EQUIPMENT, itemtype, Localization.Localize("REWARDNAME" + (int)reward_type_));
						}
						else
						{
							RewardItemUI.ShowEquipmentGacha(itemtype, Localization.Localize("REWARDNAME" + (int)reward_type_));
						}
						break;
					}
					else if(JsonUtil.IsPropertyToken(reader))
					{
						if(JsonUtil.IsPropertyName(reader, "isn"))
						{
							item_id = JsonUtil.GetValueLong(reader);
						}
						else if(JsonUtil.IsPropertyName(reader, "item_id"))
						{
							itemtype = JsonUtil.GetValueInt(reader);
						}
					}
				}				
			}
			else if(JsonUtil.IsPropertyName(reader, "max_today_pnt"))
			{
				// A value of 1 shows a notice popup; the rest of the reply is still applied.
				int maxToday = JsonUtil.GetValueInt(reader);
				if(maxToday == 1)
					PopupUI.instance.ShowOk(Localization.Localize("ERROR23"), null, "");
			}
			else if(JsonUtil.IsPropertyName(reader, "fortune_qty"))
			{
				FriendManager.instance.myData.fortune_qty = JsonUtil.GetValueInt(reader);
				AudioManager.PlaySFX( "event_lottery", 0.0f );
			}
			else if( JsonUtil.IsPropertyName(reader, "mission_list") )
			{
				MissionManager.UpdateMissionList(reader, true, true, false);
			}
			else if(JsonUtil.IsPropertyName(reader, "total_coin"))
			{
				GameCenter.ReportScore(PluginsGameCenter.eLeaderBoardID.CumulativeGold, JsonUtil.GetValueInt(reader));
			}		
		}
		
		UpdateNewIcons();
		UpdateButtonState();
		grid.repositionNow = true;
		
		// The scroll position is reset only when more than one message was removed, as after a
		// read-all. A single read keeps the current position.
		if(removeCount > 1) // IAC-533
		{
			UIDraggablePanel draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(grid.gameObject);
			draggablePanel.ResetPosition();	
		}
		
		// Absent fields leave both values at 0 when the life charge timer is set up.
		TimerManager.instance.SetupLifeChargeTimer(nowTime, chargeTime);
		
		// Broadcasts UI_UPDATE so other listeners can refresh after the balances change.
		SingletonMono<EventManager>.Instance.dispatchEvent(new CustomEventObj(CustomEventObj.UI_UPDATE));
		
		isBlocked_ = false;
		// RemoveMessage has already pruned dataList_, so the empty marker shows what is left on
		// this tab.
		noneMsg.SetActive(dataList_.Count==0);
	}
	
	/// <summary>
	/// Maps server error strings to responses. Slot-shortage errors offer a jump to the manage
	/// scene through onMoveToManage, and "no-messages" schedules a fresh fetch. Any other string
	/// shows a generic popup with its numeric code and calls LoadTitle on this object. Each path
	/// ends by releasing the read lock.
	/// </summary>
	void onErrorRead(string error)
	{
		if("not-enough-character-slot" == error)
		{
			RewardCharacterUI.Close();
			
			PopupUI.instance.ShowCharacterError(gameObject, "onMoveToManage");
		} 
		else if("not-enough-inventory-slot" == error)
		{
			// IAC-640
			EquipmentSell.instance.ShowShop(Localization.Localize("ERROR37"), gameObject, "onMoveToManage");
		}
		else if("max-today-pnt" == error)
		{
			PopupUI.instance.ShowOk(Localization.Localize("ERROR23"), null, "");
		}
		else if("already-max-life" == error)
		{
			PopupUI.instance.ShowOk(Localization.Localize("ERROR45"), null, "");
		}
		else if("punished-income" == error)
		{
			PopupUI.instance.ShowOk(FriendManager.instance.GetPunishText(Punish.ZeroProfit), null, "");
		}
		else if( "no-messages" == error )
		{
			isRequested_ = true;
		}
		else
		{
			PopupUI.instance.ShowOk(string.Format(Localization.Localize("ERROR4"), Error.StringToCode(error)), gameObject, "LoadTitle");
		}
		
		isBlocked_ = false;
	}
	
	void onMoveToManage()
	{
		LobbySceneBase.instance.SwitchScene(LobbyScene.Manage, false);
	}
	
    public GameObject	prefab;
	public UIButton		receiveButton;
	public UICustomGrid grid;	
	public UILabel		titleLabel;
	public UISprite[]	newIcons;
	public GameObject	noneMsg;
	
    /// <summary>
    /// allDataList_ holds every fetched message, sorted. dataList_ is the current tab's subset and
    /// holds the same objects, so removals must update both lists.
    /// </summary>
    private List<object> allDataList_	= new List<object>();		
    private List<object> dataList_		= new List<object>();	
	/// <summary>
	/// Set on enable and on "no-messages"; Update sends a fetch while it is true.
	/// </summary>
	private bool isRequested_			= false;
	/// <summary>
	/// False from request until reply; it makes UpdateUI a no-op while false.
	/// </summary>
	private bool isDataReceived_		= false;
	/// <summary>
	/// True while a read request is pending, so further reads are ignored.
	/// </summary>
	private bool isBlocked_				= false;
	private bool isGift_				= true;
	
	/// <summary>
	/// Type of the message last passed to SendReadMessage, or NONE when the serial matched nothing.
	/// </summary>
	private REWARD_TYPE reward_type_	= REWARD_TYPE.NONE;
}
