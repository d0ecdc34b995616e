/*
 * Handles the pause panel buttons, chosen by btnIndex: resume, replay, exit and sound settings.
 * Replay and exit first ask for confirmation, and the popup calls ClickReplay or ClickExit by
 * name. Both end the battle log and set lobbyEnterBehavior. Story and Hell modes then report a
 * failed game through SendGameOver, whose success handler applies the returned player data before
 * moving on. Every route continues through SendFriendList and ends in onSuccessFriendList, which
 * calls LevelManager.ExitGame.
 */
using NMSGSV;
using UnityEngine;
using LitJson;

public class ClickPausePanelButton : MonoBehaviour {

	public int btnIndex = 0;

	void Awake()
	{
	}



	/// <summary>
	/// The back key resumes the game, but not while the config UI is showing, so that key press is
	/// left to the config UI.
	/// </summary>
	void Update()
	{
		if(!ConfigUI.IsVisible() && CommonUtil.IsBackKeyPressed(gameObject))
		{
			LevelUIManager.instance.PauseGame(false);
		}
	}

	void OnClick()
	{
		switch(btnIndex)
		{
			case 1://resume
			LevelUIManager.instance.PauseGame(false);
			break;
			
			case 2://replay
			// Story and Hell get prompt GAME1 and other modes get GAME2. Only the text differs;
			// the callback name is the same.
			if((SharedData.GetGameMode() == GameMode.Story) ||
			   (SharedData.GetGameMode() == GameMode.Hell))
			{
				PopupUI.instance.ShowOkCancel(Localization.Localize("GAME1"), gameObject, "ClickReplay");
			}
			else
			{
				PopupUI.instance.ShowOkCancel(Localization.Localize("GAME2"), gameObject, "ClickReplay");
			}
			break;
			
			case 3://exit
			if((SharedData.GetGameMode() == GameMode.Story) ||
			   (SharedData.GetGameMode() == GameMode.Hell))
			{
				PopupUI.instance.ShowOkCancel(Localization.Localize("GAME1"), gameObject, "ClickExit");
			}
			else
			{
				PopupUI.instance.ShowOkCancel(Localization.Localize("GAME2"), gameObject, "ClickExit");
			}
			break;
			
			case 4://sound
			ConfigUI.instance.Show();
			break;
		}
	}
	
	/// <summary>
	/// Replay sets lobbyEnterBehavior to None. Story and Hell post the failed result first, while
	/// other modes go straight to the friend list and exit.
	/// </summary>
	void ClickReplay()
	{
		BattleLogManager.StageEnd();

		SharedData.lobbyEnterBehavior = LobbyEnterBehavior.None;
		
		if((SharedData.GetGameMode() == GameMode.Story) ||
		   (SharedData.GetGameMode() == GameMode.Hell))
		{
			SendGameOver();
		}
		else
		{
			SendFriendList();
		}
	}
	
	/// <summary>
	/// Story and Hell go to the Dungeon entry, except during the STAGE_1_1 tutorial, where they use
	/// None. Survivor, Boss and PvP each set their own entry. A mode outside these five sets
	/// nothing and sends no request.
	/// </summary>
	void ClickExit()
	{
		BattleLogManager.StageEnd();

		if((SharedData.GetGameMode() == GameMode.Story) ||
		   (SharedData.GetGameMode() == GameMode.Hell))
		{
			if(FriendManager.instance.IsTutorialPlaying(TUTORIAL_STEP.STAGE_1_1))
			{
				SharedData.lobbyEnterBehavior = LobbyEnterBehavior.None;
			}
			else
			{
				SharedData.lobbyEnterBehavior = LobbyEnterBehavior.Dungeon;
			}

			SendGameOver();
		}
		else if(SharedData.GetGameMode() == GameMode.Survivor)
		{
			SharedData.lobbyEnterBehavior = LobbyEnterBehavior.Survivor;
			SendFriendList();
		}
		else if(SharedData.GetGameMode() == GameMode.Boss)
		{
			SharedData.lobbyEnterBehavior = LobbyEnterBehavior.Boss;
			SendFriendList();
		}
		else if(SharedData.GetGameMode() == GameMode.PvP)
		{
			SharedData.lobbyEnterBehavior = LobbyEnterBehavior.PvP;
			SendFriendList();
		}
	}

	/// <summary>
	/// Only the Story and Hell branches above call this method. It marks the level as not cleared
	/// before the request is built.
	/// </summary>
	void SendGameOver()
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder(100);

		LevelScoreData.instance.isCleared = false;

		// For gamekey 42, 3 chests, 5 tags and no autoplay, the query so far reads
		// gameoverfailed?gamekey=42&chestopencnt=3&tagcnt=5&autoplay=0.
		sb.Append("gameoverfailed?gamekey=").Append(SharedData.gameKey);
		sb.Append("&chestopencnt=").Append(LevelScoreData.instance.chestOpenCount);
		sb.Append("&tagcnt=").Append(LevelScoreData.instance.tagCount);
		sb.Append("&autoplay=").Append(LevelScoreData.instance.autoPlayUsed ? "1" : "0");
		if((SharedData.GetGameMode() == GameMode.Story) ||
		   (SharedData.GetGameMode() == GameMode.Hell))
		{
			if(FriendManager.instance.lobbyBg == LobbyBg.Christmas)
			{
				sb.Append("&snowman=").Append(LevelScoreData.instance.eventMobKillCount);
				sb.Append("&mas=").Append(LevelScoreData.instance.eventMobKillCount2);
			}
		}
		// The battle log string goes last, after any Christmas counters, as the value of p.
		sb.Append("&p=");
		sb.Append(BattleLogManager.LogString());
		
		WWWUtil.instance.Get(sb.ToString(), gameObject, "onSuccessGameover", "LoadTitle", true, false);
	}
	
	
	/// <summary>
	/// Streams the response token by token and matches each property name. life, coin and
	/// unread_msg_cnt are written straight into myData. now and lifecharge are held until the loop
	/// ends, so they can arrive in any order. The nested loops below consume their own tokens
	/// before the outer loop continues.
	/// </summary>
	void onSuccessGameover(string text)
	{
		long now = 0;
		long lifecharge = 0;
		int itm = 0;
		int addcoin = 0;
		
		CharacterData characterData = null;
		
		JsonReader reader = new JsonReader(text);
		
		while(reader.Read())
		{
			if(JsonUtil.IsPropertyName(reader, "life"))
			{
				FriendManager.instance.myData.life = JsonUtil.GetValueInt(reader);
			}
			else if(JsonUtil.IsPropertyName(reader, "coin"))
			{
				FriendManager.instance.myData.coin = JsonUtil.GetValueInt(reader);
			}
			else if (JsonUtil.IsPropertyName(reader, "addcoin"))
			{
				// addcoin is also kept for the NMLog.GameEnd call after parsing.
				addcoin = JsonUtil.GetValueInt(reader);
				Plugins.GameCenter.ReportEvent(1, addcoin);
			}
			else if(JsonUtil.IsPropertyName(reader, "now"))
			{
				now = JsonUtil.GetValueLong(reader);
			}
			else if(JsonUtil.IsPropertyName(reader, "lifecharge"))
			{
				lifecharge = JsonUtil.GetValueLong(reader);
			}
			else if(JsonUtil.IsPropertyName(reader, "unread_msg_cnt"))
			{
				FriendManager.instance.myData.unread_msg = JsonUtil.GetValueInt(reader);
			}
			else if(JsonUtil.IsPropertyName(reader, "updatecharacter"))
			{
				// csn_ and exp_ carry over between objects. An object that lacks a key reuses the
				// previous object's value.
				int csn_ = 0;
				int exp_ = 0;
				
				while(reader.Read())
				{
					if("ArrayEnd" == reader.Token.ToString())
					{
						break;
					}
					
					// Each closing brace commits one csn/exp pair, and ArrayEnd stops the loop.
					if("ObjectEnd" == reader.Token.ToString())
					{
						FriendManager.instance.SetCharacterExp(csn_, exp_);
					}
					else if("PropertyName" == reader.Token.ToString())
					{
						if(JsonUtil.IsPropertyName(reader, "csn"))
						{
							csn_ = JsonUtil.GetValueInt(reader);
						}
						else if(JsonUtil.IsPropertyName(reader, "exp"))
						{
							exp_ = JsonUtil.GetValueInt(reader);
						}
					}
				}
			}
			else if(JsonUtil.IsPropertyName(reader, "addcharacter"))
			{
				// Only one object is read: the first ObjectEnd adds the character and breaks. A
				// null value ends the loop without adding anything.
				bool newFlag = false;
				
				while(reader.Read())
				{
					// LitJson's null token prints as "Null", so it is lowercased before the
					// comparison.
					if("null" == reader.Token.ToString().ToLower())
					{
						break;
					}
					
					if("ObjectStart" == reader.Token.ToString())
					{
						characterData = new CharacterData();
					}
					else if("ObjectEnd" == reader.Token.ToString())
					{
						//새로얻은 케릭터 캐릭터 도깨비감에 표시 
						if (newFlag)
						{
							CharacterDataManager.SetHistoryNew(characterData.character, true);
						}
						FriendManager.instance.AddMyCharacter(characterData);
						
						break;
					}
					else if("PropertyName" == reader.Token.ToString())
					{
						if(JsonUtil.IsPropertyName(reader, "csn"))
						{
							characterData.csn = JsonUtil.GetValueInt(reader);
						}
						else if(JsonUtil.IsPropertyName(reader, "ctype"))
						{
							characterData.character = JsonUtil.GetValueInt(reader);
						}
						else if(JsonUtil.IsPropertyName(reader, "exp"))
						{
							characterData.exp = JsonUtil.GetValueInt(reader);
						}
						else if(JsonUtil.IsPropertyName(reader, "new_char_hist"))
						{
							newFlag = JsonUtil.GetValueBoolean(reader);
						}
					}
				}
			}
			else if(JsonUtil.IsPropertyName(reader, "item"))
			{
				// Like addcharacter, this reads one object or stops at null. itm is declared
				// outside the parse loop.
				long isn = 0;
				
				while(reader.Read())
				{
					if("null" == reader.Token.ToString().ToLower())
					{
						break;
					}
					
					if("ObjectEnd" == reader.Token.ToString())
					{
						FriendManager.instance.AddInventory(isn, itm);
						break;
					}
					else if("PropertyName" == reader.Token.ToString())
					{
						if(JsonUtil.IsPropertyName(reader, "isn"))
						{
							isn = JsonUtil.GetValueLong(reader);
						}
						else if(JsonUtil.IsPropertyName(reader, "item_id"))
						{
							itm = JsonUtil.GetValueInt(reader);
						}
					}
				}
			}
			else if(JsonUtil.IsPropertyName(reader, "mission_list"))
			{
				// The mission and max-level managers read the rest of their values from the same
				// reader.
				MissionManager.UpdateMissionList(reader, true, true, false);
			}
			else if(JsonUtil.IsPropertyName(reader, "maxlv_list"))
			{
				CharacterDataManager.UpdateMaxLvList(reader);
			}
		}
		
		// Runs after the whole response, when both values are known. It is followed by the friend
		// list step that leads to exit.
		TimerManager.instance.SetupLifeChargeTimer(now, lifecharge);
		SendFriendList();
		NMLog.GameEnd(addcoin, 1, 0, 0);
	}
	
	
	/// <summary>
	/// Shows the progress UI. When CheckFriendListUpdate returns true, no request is sent and the
	/// handler runs at once with an empty string.
	/// </summary>
	void SendFriendList()
	{
		ProgressUI.instance.Show();
		
		if (!SharedData.CheckFriendListUpdate())
		{
			FriendManager.instance.SendUpdateFriendList(gameObject, "onSuccessFriendList", false);
		}
		else
		{
			onSuccessFriendList(string.Empty);
		}
	}

	void onLocalUserComplete(string result)
	{
	}

	/// <summary>
	/// These error and completion handlers send the friend list update with the third argument
	/// true, and each ends in onSuccessFriendList.
	/// </summary>
	void onLocalUserError(string result)
	{
		FriendManager.instance.SendUpdateFriendList(gameObject, "onSuccessFriendList", true);
	}

	void onFriendsComplete(string result)
	{
		FriendManager.instance.SendUpdateFriendList(gameObject, "onSuccessFriendList", true);
	}

	void onFriendsError(string result)
	{
		FriendManager.instance.SendUpdateFriendList(gameObject, "onSuccessFriendList", true);
	}


	/// <summary>
	/// This is the last step for both replay and exit: the friend list text is handed on, then the
	/// level exits.
	/// </summary>
	void onSuccessFriendList(string text)
	{
		FriendManager.instance.FriendList(text);
		
		LevelManager.instance.ExitGame();
	}
}
