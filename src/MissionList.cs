/*
 * Drives the lobby's mission tab. Each time the object is enabled, it fetches the mission list
 * from the server on the next frame, hands the reply to MissionManager and fills a grid with the
 * missions of the tab whose checkbox is checked, sorted for claiming. Rewards are claimed either
 * for one mission, when a slot sends SendGetReward to this object, or for the whole tab at once.
 * The reward reply updates the player's currencies, marks missions claimed and shows a reward
 * popup. Server handlers are named by string, and isDataReceived_ keeps the UI from drawing before
 * the first reply.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class MissionList : MonoBehaviour 
{
	/// <summary>
	/// Values match the checkbox indices returned by GetSelectedMissionType and the cases used for
	/// breadcrumbs and titles.
	/// </summary>
	enum eMissionType
	{
		Event = 0,
		Daily = 1,
		Continuous = 2,
	}
	
	public UISprite			uiSpriteGamecenterButtonBG;
	public UISprite			uiSpriteGamecenterIcon;
	
	public GameObject questsButton;

	public GameObject		prefab;
	public UIButton			receiveButton;
	public UILabel			titleLabel;
	public UICustomCheckbox[]	checkBoxes;
	public UISprite[]		newIcons;
	public UICustomGrid		grid;

	/// <summary>
	/// Set on enable and consumed by Update, so each enable sends exactly one list request.
	/// </summary>
	private bool			isRequested_					= false;
	/// <summary>
	/// Cleared when a request goes out and set when the reply arrives; UpdateUI and OnActivate do
	/// nothing while it is false.
	/// </summary>
	private bool 			isDataReceived_					= false;

	void Awake()
	{
		if(null != LobbySceneBase.instance)
		{
			// Slots find this object through missionMain when they send their SendGetReward
			// message.
			LobbySceneBase.instance.missionMain = gameObject;
		}

		uiSpriteGamecenterIcon.spriteName		= "ico_google";
		uiSpriteGamecenterButtonBG.spriteName	= "btn_3";
	}

	// Use this for initialization
	void Start () 
	{
	
	}

	void OnEnable()
	{
		isRequested_ = true;
	}
	
	void OnDisable()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
		// Sending from Update rather than OnEnable defers the request to the first frame after
		// enabling.
		if(isRequested_ == true)
		{
			SendGetMissionList();
			isRequested_ = false;
		}
	}


	void SendGetMissionList()
	{
		isDataReceived_ = false;
		
		string url = "getmissionlist";
		
		// Handlers are passed by method name, so onSuccess must keep this exact name; LoadTitle is
		// passed as the failure handler.
		WWWUtil.instance.Get(url , gameObject, "onSuccess", "LoadTitle");
	}
	
	void onSuccess(string text)
	{
		isDataReceived_ = true;

		// The manager must hold the new list before UpdateUI reads it back.
		MissionManager.ReceiveMissionList( text );
		UpdateUI();
	}

	void OnActivate(bool isActive)
	{
		// Only activation refreshes; a call with false is ignored.
		if( isActive == false )
		{
			return;
		}

		if( isDataReceived_ == false )
		{
			return;
		}

		UpdateUI();

		string breadcrumb = "Mission/";
		// If no checkbox is checked the index is 4, which matches no case and leaves the
		// breadcrumb as just the prefix.
		switch (GetSelectedMissionType())
		{
		case 1: breadcrumb += "Daily"; break;
		case 2: breadcrumb += "Continuous"; break;
		case 0: breadcrumb += "Event"; break;
		}

		PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb(breadcrumb);
	}

	/// <summary>
	/// Returns the index of the first checked checkbox, so checkbox order must follow eMissionType;
	/// with none checked it returns 4.
	/// </summary>
	int GetSelectedMissionType()
	{
		for( int i = 0; i < checkBoxes.Length; i++ )
		{
			if (checkBoxes [i].isChecked)
			{
				return i;
			}
		}

		return 4;
	}

	void UpdateUI()
	{
		if( isDataReceived_ == false )
		{
			return;
		}

		// Clearing first keeps slots from a previously selected tab from lingering.
		grid.ClearImmediate ();

		MissionData[] items = MissionManager.GetMissionDataList(GetSelectedMissionType());

		// Sorts the manager's array in place, then wraps each mission as object because the grid
		// takes a List<object> together with the slot prefab.
		System.Array.Sort (items, SortFunc );
		List<object> objectList = new List<object>();
		foreach( MissionData mission in items )
		{
			objectList.Add(mission);
		}

		grid.SetDataList(prefab, objectList);
		grid.repositionNow = true;

		UIDraggablePanel	dragPanel = NGUITools.FindInParents<UIDraggablePanel>(grid.gameObject);
		// Resets the scroll position for the new content; this needs a UIDraggablePanel among the
		// grid's parents.
		dragPanel.ResetPosition();

		UpdateNewIcons();
		UpdateLabel();
	}

	void UpdateLabel()
	{
		int selectedType = GetSelectedMissionType();

		switch( selectedType )
		{
		case 1:
			titleLabel.text = Localization.LocalizeStatic("LOBBYMAIN7");
			break;
		case 2:
			titleLabel.text = Localization.LocalizeStatic("LOBBYMAIN9");
			break;
		case 0:
			titleLabel.text = Localization.LocalizeStatic("LOBBYMAIN11");
			break;
		}
	}

	void UpdateNewIcons()
	{
		int selectedType = GetSelectedMissionType();

		// Icon i stands for mission type i; the receive button follows only the selected tab's
		// icon, so it is enabled exactly when IsRewardExist is true for that tab.
		for(int i = 0; i < newIcons.Length; i++ )
		{
			if( newIcons[i] == null )
				continue;

			newIcons[i].gameObject.SetActive( MissionManager.IsRewardExist(i) );
			if( selectedType == i )
			{
				receiveButton.isEnabled = newIcons[i].gameObject.activeSelf;
			}
		}
	}
	
	/// <summary>
	/// Example: a is accomplished and unclaimed with id 9, b is unaccomplished with id 2; neither
	/// is claimed, so the accomplish branch returns -1 and a comes first despite its larger id. Ids
	/// decide only between missions with equal flags.
	/// </summary>
	public static int SortFunc( MissionData a, MissionData b )
	{
		//정렬 순서 : 수령 가능(달성O 수령X) -> 수령 불가(달성X) -> 수령 완료 (달성O 수령O)
		if ( a.reward_yn == false && b.reward_yn == true )
		{
			//a -> b
			return -1;
		}
		else if ( a.reward_yn == true && b.reward_yn == false )
		{
			return 1;
		}
		else if ( a.accomplish_yn == true && b.accomplish_yn == false )
		{
			//a -> b
			return -1;
		}
		else if ( a.accomplish_yn == false && b.accomplish_yn == true )
		{
			return 1;
		}

        //check by Id
        if( a.id < b.id) return -1;
        if( a.id > b.id ) return 1;

		return 0;
	}

	void SendGetAllRewards()
	{
		PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb("Mission/Receive all rewards");

		SendGetAllRewardWithHandler("onSuccessReward");
	}

	void SendGetAllRewardWithHandler(string handlerFunc, string failHandlerFunc = "onFailReward")
	{
		// Builds one id parameter for each accomplished, unclaimed mission of the selected tab,
		// e.g. ids 3 and 7 give getmissionreward?id=3&id=7; with no such mission the query stays
		// empty.
		string url = "getmissionreward?";
		string id = string.Empty;

		MissionData[] items = MissionManager.GetMissionDataList(GetSelectedMissionType());
		foreach( MissionData data in items )
		{
			if( data.accomplish_yn && data.reward_yn == false )
			{
				// The separator goes only between entries, never before the first.
				if (id.Length != 0) id += "&";
				id += "id=" + data.id;
			}
		}

		WWWUtil.instance.Get(url + id, gameObject, handlerFunc, failHandlerFunc);
	}

	void onFailReward(string error)
	{
		// This error string gets the punishment popup with no callback; any other error shows its
		// code through ERROR4 and passes LoadTitle as the popup's callback.
		if( error == "punished-income" )
		{
			PopupUI.instance.ShowOk(FriendManager.instance.GetPunishText(Punish.ZeroProfit), null, string.Empty);
		}
		else
		{
			PopupUI.instance.ShowOk( string.Format(Localization.Localize("ERROR4"), Error.StringToCode(error)), gameObject, "LoadTitle");
		}
	}

	void SendGetReward(int mission_id)
	{
		// Claims a single mission; slots send this message with their own id.
		string url = "getmissionreward?id=" + mission_id;
		WWWUtil.instance.Get(url, gameObject, "onSuccessReward", "onFailReward");
	}

	void onSuccessReward(string text)
	{
		// Merged totals per reward type, appended after the individual character and equipment
		// entries.
		Dictionary<REWARD_TYPE, int>		rewardList = new Dictionary<REWARD_TYPE, int>();
		List<KeyValuePair<REWARD_TYPE, int>> rewardItemList = new List<KeyValuePair<REWARD_TYPE, int>>();

		// type, amount and etcid carry over between entries of reward_list, so each entry is
		// recorded with the latest values read, including any left from an earlier entry.
		REWARD_TYPE			type = REWARD_TYPE.NONE;
		int 				amount	= 0;
		int 				etcid	= 0;

		MissionData mission = null;

		JsonReader reader = new JsonReader(text);
		while( reader.Read() )
		{
			if(JsonUtil.IsPropertyName(reader, "coin") )
			{
				// Currency fields overwrite the player's stored totals with the server's values
				// rather than adding to them.
				FriendManager.instance.myData.coin = JsonUtil.GetValueInt(reader);

			}
			else if (JsonUtil.IsPropertyName(reader, "cash"))
			{
				FriendManager.instance.myData.cash = JsonUtil.GetValueInt(reader);

			}
			else if(JsonUtil.IsPropertyName(reader, "fortune_qty"))
			{
				FriendManager.instance.myData.fortune_qty = JsonUtil.GetValueInt(reader);

			}
			else if (JsonUtil.IsPropertyName(reader, "reward_list"))
			{
				while( reader.Read() )
				{
					// The inner loop reads reward_list until its array closes; each object end
					// records one reward.
					if (JsonUtil.IsArrayEndToken (reader)) break;
					
					if (JsonUtil.IsObjectEndToken (reader)) 
					{
						// Example: two COIN entries of 100 and 50 become one COIN entry of 150,
						// while two EQUIPMENT entries stay separate and a CHARACTER entry is
						// listed by char_id instead of qty.
						switch( type )
						{
						case REWARD_TYPE.CHARACTER:
							rewardItemList.Add (new KeyValuePair<REWARD_TYPE, int> (type, etcid));
							break;
						case REWARD_TYPE.EQUIPMENT:
							rewardItemList.Add (new KeyValuePair<REWARD_TYPE, int> (type, amount));
							break;
						default:
							//컬렉션에 있을때는 전부 etc타입으로 합쳐준다.
							if (rewardList.ContainsKey(type))
							{
								rewardList[type] += amount;
							}
							else
							{
								rewardList.Add(type, amount);
							}
							break;
						}

						if( mission != null )
						{
							NMLog.MissionReward( mission.id, type, amount );
						}
					}
					
					else if (JsonUtil.IsPropertyToken (reader)) 
					{
						if (JsonUtil.IsPropertyName (reader, "id")) 
						{
							// The mission id marks that mission claimed locally and is kept for
							// the log call at the object's end.
							mission = MissionManager.GetMissionData(JsonUtil.GetValueInt (reader));
							if( mission != null )
							{
								mission.reward_yn = true;
							}
						}
						else if (JsonUtil.IsPropertyName (reader, "msg_type"))
						{
							type = (REWARD_TYPE) JsonUtil.GetValueInt (reader);
						}
						else if (JsonUtil.IsPropertyName (reader, "qty")) 
						{
							amount = JsonUtil.GetValueInt (reader);
						}
						else if (JsonUtil.IsPropertyName (reader, "char_id")) 
						{
							etcid = JsonUtil.GetValueInt (reader);
						}
					}
				}
			}
		}

		// Merged totals are appended after the item entries, so they come last in the popup list.
		foreach(KeyValuePair<REWARD_TYPE, int>	etcReward in rewardList)
		{
			rewardItemList.Add (etcReward);

			//아이템 타입 최대치 체크해서 new마크 보여줌.
			CommonUtil.UpdateNewIconByReward(etcReward.Key);
		}

		//이벤트 처리, 메인화면에 데이터 보냄.
		BroadcastMessage("UpdateStatusUI", SendMessageOptions.DontRequireReceiver);
		
		// The broadcast above reaches components on this object and its children by method name,
		// including any slot's private UpdateStatusUI, which re-reads the reward_yn just set; this
		// event tells other listeners to refresh.
		SingletonMono<EventManager>.Instance.dispatchEvent (new CustomEventObj (CustomEventObj.UI_UPDATE));

		RewardItemUI.ShowList ( Localization.Localize("MISSION7"), Localization.Localize("MISSION8"), rewardItemList.ToArray() );

		// Only the new icons and the receive button are refreshed here; the grid is not rebuilt or
		// re-sorted.
		UpdateNewIcons();
		AudioManager.PlaySFX("mission_reward");
	}

	void onSuccessTutorialReward(string text)
	{
		// Runs the normal reward handling first, then continues the tutorial.
		onSuccessReward(text);

		onTutorialAfterReward();
	}

	void onTutorialFailReward(string error)
	{
		// On the punishment error the tutorial continues after the popup; other errors go through
		// onFailReward, and the tutorial is not resumed here.
		if( error == "punished-income" )
		{
			PopupUI.instance.ShowOk(FriendManager.instance.GetPunishText(Punish.ZeroProfit), gameObject, "onTutorialAfterReward");
		}
		else
		{
			onFailReward( error );
		}
	}


	void onTutorialAfterReward()
	{
		TutorialUI.Show( 2704, gameObject);
	}

	void onTutorialSuccessMission()
	{
		// Claims every accomplished, unclaimed mission of the selected tab with tutorial handlers.
		SendGetAllRewardWithHandler("onSuccessTutorialReward", "onTutorialFailReward");
	}


	void OnClickGameCenter()
	{
		Debug.Log("OnClickGameCenter");

		// Only Android and iPhone builds react; other platforms just log.
		if (Application.platform == RuntimePlatform.Android) {
			if (Plugins.GameCenter.IsAuthenticated ()) {
				Plugins.GameCenter.ShowAchievement ();
			} else {
				Plugins.GameCenter.Connect ();
			}
		} 
		else if (Application.platform == RuntimePlatform.IPhonePlayer) 
		{
			if (Plugins.GameCenter.IsAuthenticated ()) {
				Plugins.GameCenter.ShowAchievement ();
			} else {
				Application.OpenURL ("gamecenter:");
				Plugins.GameCenter.Connect ();
			}
		}
	}
	
	void OnClickQuests()
	{
		// Unlike OnClickGameCenter, this has no platform check.
		if (Plugins.GameCenter.IsAuthenticated ()) {
			Plugins.GameCenter.ShowQuest ();
		} else {
			Plugins.GameCenter.Connect ();
		}
	}



}
