/*
 * Extends the party panel for drag-and-drop team editing. Dragging a character shows select
 * buttons over the slots it may go to. Dropping it on one of three buttons sends the new slot
 * 1/2/3 lineup to the server. The reply updates myData and broadcasts UI_PARTY_CHANGED. csn_ holds
 * the dragged character from drag start to drop, and GetSlotIndex and IsUsingCharacter compare it
 * with the three slot fields. Until the character tutorials are cleared, tutorial steps 500 to 504
 * steer which buttons appear.
 */
using UnityEngine;
using LitJson;

public class MyTeamPanel : MyPartyPanel
{
	public UIButton[] selectButtons;
	int csn_;

	/// <summary>
	/// This replaces the base OnEnable, so slot 1 is not reselected on enable. Listeners are added
	/// on each enable and removed in OnDisable.
	/// </summary>
	protected override void OnEnable()
	{
		HideSelectButtons();
		
		EventManager.Instance.addEventListener(CustomEventObj.UI_SLOT_START_DRAG_CHARACTER, gameObject, "OnEventDragStartSelectCharacter");
		EventManager.Instance.addEventListener(CustomEventObj.UI_SLOT_STOP_DRAG_CHARACTER, gameObject, "OnEventDragStopSelectCharacter");
	}
	
	void OnDisable()
	{
		if(EventManager.IsCreated())
		{
			EventManager.Instance.removeEventListener(CustomEventObj.UI_SLOT_START_DRAG_CHARACTER, gameObject);
			EventManager.Instance.removeEventListener(CustomEventObj.UI_SLOT_STOP_DRAG_CHARACTER, gameObject);
		}
	}

	/// <summary>
	/// Clicking a filled slot broadcasts UI_CLICK_CHARACTER with its data and the current scene
	/// instead of moving the cursor. Empty slots are ignored, and isSelectable is not checked.
	/// </summary>
	public override void SelectCharacterSlot(int slotIndex)
	{
		if(characterSlots[slotIndex - 1].data == null)
			return;
	
		CustomEventObj evt = new CustomEventObj(CustomEventObj.UI_CLICK_CHARACTER);
		evt.arguments.Add("data", characterSlots[slotIndex - 1].data);
		evt.arguments.Add ("scene", LobbySceneBase.GetCurrentScene());
		EventManager.Instance.dispatchEvent(evt);
	}
	
	void HideSelectButtons()
	{
		for(int i = 0; i < selectButtons.Length; ++i)
		{
			selectButtons[i].gameObject.SetActive(false);
		}			
	}
	
	/// <summary>
	/// With both tutorials cleared, the usual button rules apply. At step 500 only the third button
	/// is left, and at step 502 only the first, overriding what ClickSelectCharacter set. In any
	/// other tutorial state nothing is shown.
	/// </summary>
	void OnEventDragStartSelectCharacter(CustomEventObj evt)
	{
		int csn = (int)evt.arguments["csn"];
		if(FriendManager.instance.CheckTutorialCleared(TUTORIAL_STEP.CHARACTER) == true &&
		   FriendManager.instance.CheckTutorialCleared(TUTORIAL_STEP.CHARACTER_ORDER) == true)
		{
			ClickSelectCharacter(csn);
		}
		else if(TutorialUI.instance.currentStep_ == 500)
		{
			TutorialUI.Show(501, LobbySceneBase.instance.manageMain);
			ClickSelectCharacter(csn);            
			selectButtons[0].gameObject.SetActive(false);
			selectButtons[1].gameObject.SetActive(false);
			selectButtons[2].gameObject.SetActive(true);
		}
		else if(TutorialUI.instance.currentStep_ == 502)
		{
			TutorialUI.Show(503, LobbySceneBase.instance.manageMain);
			ClickSelectCharacter(csn);
			selectButtons[0].gameObject.SetActive(true);
			selectButtons[1].gameObject.SetActive(false);
			selectButtons[2].gameObject.SetActive(false);
		}
	}

	void OnEventDragStopSelectCharacter(CustomEventObj evt)
	{
	
		GameObject go = (GameObject)evt.arguments["target"];
		// Buttons are hidden before any branch. A drop on button n sends the character to slot n.
		HideSelectButtons();
		if(go != null)
		{
			if(go == selectButtons[0].gameObject)
			{
				SendChangeCharacter(1);
			}
			else if(go == selectButtons[1].gameObject)
			{
				SendChangeCharacter(2);
			}
			else if(go == selectButtons[2].gameObject)
			{
				SendChangeCharacter(3);
			}
			else
			{
				// If the CHARACTER tutorial is not cleared, step 500 is shown and the drop is
				// still handled. If CHARACTER_ORDER is not cleared, step 502 is shown and nothing
				// else happens.
				if(FriendManager.instance.CheckTutorialCleared(TUTORIAL_STEP.CHARACTER) == false)
				{
					TutorialUI.Show(500, LobbySceneBase.instance.manageMain);
				}
				else if(FriendManager.instance.CheckTutorialCleared(TUTORIAL_STEP.CHARACTER_ORDER) == false)
				{
					TutorialUI.Show(502, LobbySceneBase.instance.manageMain);
					return ;
				}

				// A party member outside slot 1, dragged from a tag slot and dropped on anything
				// but a tag slot, is removed from the party. Slot 1 can never be emptied this way.
				if(IsUsingCharacter() && GetSlotIndex() != 1 && IsTagSlot(go) == false &&
				   evt.arguments["drag"] != null && evt.arguments["drag"] is TagCharacterSlot)
				{
					ClickUnselectCharacter(csn_);
				}
			}
		}
		else
		{
			if(FriendManager.instance.CheckTutorialCleared(TUTORIAL_STEP.CHARACTER) == false)
			{
				TutorialUI.Show(500, LobbySceneBase.instance.manageMain);
			}
			else if(FriendManager.instance.CheckTutorialCleared(TUTORIAL_STEP.CHARACTER_ORDER) == false)
			{
				TutorialUI.Show(502, LobbySceneBase.instance.manageMain);
				return ;
			}
			
			// Same removal rule when the drop has no target.
			if(IsUsingCharacter() && GetSlotIndex() != 1 && evt.arguments["drag"] != null && evt.arguments["drag"] is TagCharacterSlot)
			{
				ClickUnselectCharacter(csn_);
			}
		}
	}
	
	bool IsTagSlot(GameObject go)
	{
		// go must have a parent transform.
		return go.transform.parent.GetComponent<TagCharacterSlot>() != null;
	}

	void ClickSelectCharacter(int csn)
	{
		// Button i sits over characterSlots[i], so both arrays are indexed together.
		if(selectButtons.Length == 0)
			return;
	
		csn_ = csn;
		
		CharacterData data2 = FriendManager.instance.GetMyCharacterData(csn);
		bool same = IsSameCharacterExist(data2);
		
		for(int i = 0; i < selectButtons.Length; ++i)
		{
			// If the dragged character is not in the party but one of the same kind is, only that
			// slot's button is shown, so a drop replaces it and no kind appears twice.
			if(same == true)
			{
				selectButtons[i].gameObject.SetActive(characterSlots[i].data != null && characterSlots[i].data.character == data2.character);
			}
			else if(characterSlots[i].data == null)
			{
				// An empty slot is offered unless the dragged character is the slot 1 leader.
				selectButtons[i].gameObject.SetActive(GetSlotIndex() != 1);
			}
			else
			{
				// A filled slot is offered unless it already holds the dragged csn.
				selectButtons[i].gameObject.SetActive(characterSlots[i].data.csn != csn);
			}
			
		selectButtons[i].transform.FindChild("Background").SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
			
		}
	}
	
	/// <summary>
	/// Party members always get false, so swaps inside the party are never blocked. Otherwise the
	/// character kind is compared with each filled slot (csn &gt; 0).
	/// </summary>
	bool IsSameCharacterExist(CharacterData data)
	{
		if(IsUsingCharacter() == true)
			return false;
	
		if(FriendManager.instance.myData.csn > 0 && 
			data.character == FriendManager.instance.GetMyCharacterData(FriendManager.instance.myData.csn).character)
			return true;
		
		if(FriendManager.instance.myData.slot2csn > 0 && 
			data.character == FriendManager.instance.GetMyCharacterData(FriendManager.instance.myData.slot2csn).character)
			return true;
		
		if(FriendManager.instance.myData.slot3csn > 0 && 
			data.character == FriendManager.instance.GetMyCharacterData(FriendManager.instance.myData.slot3csn).character)
			return true;
	
		return false;
	}

	/// <summary>
	/// Sends the current three csns with the dragged one's slot set to 0. For example, slots 10,
	/// 20, 30 with 20 dragged give "selectchar?csn=10&amp;slot2csn=0&amp;slot3csn=30". Any failure
	/// goes to LoadTitle.
	/// </summary>
	void ClickUnselectCharacter(int csn)
	{
		csn_ = csn;
		int slotIndex = GetSlotIndex();
		string url = "selectchar?csn=";
		if(slotIndex == 1)
		{
			url += "0";
		}
		else
		{
			url += FriendManager.instance.myData.csn;
		}
		url += "&slot2csn=";
		if(slotIndex == 2)
		{
			url += "0";
		}
		else
		{
			url += FriendManager.instance.myData.slot2csn;
		}
		url += "&slot3csn=";
		if(slotIndex == 3)
		{
			url += "0";
		}
		else
		{
			url += FriendManager.instance.myData.slot3csn;
		}
		
		WWWUtil.instance.Get(url, gameObject, "onSuccessChangeCharacter", "LoadTitle", true, false);		
	}
	
	void ClickChangeCharacter1()
	{
		SendChangeCharacter(1);
	}
	
	void ClickChangeCharacter2()
	{
		SendChangeCharacter(2);
	}
	
	void ClickChangeCharacter3()
	{
		SendChangeCharacter(3);
	}
	
	/// <summary>
	/// The first match wins, and -1 means not in the party. An empty slot stores 0, so a csn_ of 0
	/// matches the first empty slot.
	/// </summary>
	int GetSlotIndex()
	{
		if(csn_ == FriendManager.instance.myData.csn)
		{
			return 1;
		}
		else if(csn_ == FriendManager.instance.myData.slot2csn)
		{
			return 2;
		}
		else if(csn_ == FriendManager.instance.myData.slot3csn)
		{
			return 3;
		}

		return -1;
	}
	
	bool IsUsingCharacter()
	{
		if(csn_ == FriendManager.instance.myData.csn || 
			csn_ == FriendManager.instance.myData.slot2csn ||
			csn_ == FriendManager.instance.myData.slot3csn)
		{
			return true;
		}
	
		return false;
	}
	
	void SendChangeCharacter(int targetSlot)
	{
		HideSelectButtons();
		
		// A party member swaps places: slots 10, 20, 30 with 30 dropped on slot 1 become 30, 20,
		// 10. A non-member overwrites the target slot, and the old occupant leaves the party.
		int[] csns = new int[] { FriendManager.instance.myData.csn, FriendManager.instance.myData.slot2csn, FriendManager.instance.myData.slot3csn };
		if(IsUsingCharacter() == true)
		{
			int slotIndex = GetSlotIndex();			
			CommonUtil.Swap(ref csns[slotIndex - 1], ref csns[targetSlot - 1]);
		}
		else
		{
			csns[targetSlot - 1] = csn_;
		}

		string url = "selectchar?csn=";

		url += csns[0];
		url += "&slot2csn=" + csns[1];
		url += "&slot3csn=" + csns[2];

        WWWUtil.instance.Get(url, gameObject, "onSuccessChangeCharacter", "LoadTitle", true, false);
	}

	void onSuccessChangeCharacter(string param)
	{
		AudioManager.PlaySFX("monster_change");		

		// Only the csn fields present in the reply are overwritten. UI_PARTY_CHANGED then
		// refreshes the listening party and buff panels.
		JsonReader reader = new JsonReader(param);
		while(reader.Read())
		{
			if (JsonUtil.IsPropertyName(reader, "csn"))
			{
				FriendManager.instance.myData.csn = JsonUtil.GetValueInt(reader);
			}
			else if (JsonUtil.IsPropertyName(reader, "slot2csn"))
			{
				FriendManager.instance.myData.slot2csn = JsonUtil.GetValueInt(reader);
			}
			else if (JsonUtil.IsPropertyName(reader, "slot3csn"))
			{
				FriendManager.instance.myData.slot3csn = JsonUtil.GetValueInt(reader);
			}
		}
		
		EventManager.Instance.dispatchEvent(new CustomEventObj(CustomEventObj.UI_PARTY_CHANGED));
		
		// The first successful change during the tutorial completes CHARACTER and shows step 502.
		// The next one completes CHARACTER_ORDER and shows step 504.
		if(FriendManager.instance.IsGenericTutorialCleared() == false)
		{
			if(FriendManager.instance.CheckTutorialCleared(TUTORIAL_STEP.CHARACTER) == false)
			{
				TutorialUI.Show(502, LobbySceneBase.instance.manageMain);
				FriendManager.instance.SendTutorialEnd(TUTORIAL_STEP.CHARACTER);
				NMLog.TutorialFlow(12);
			}
			else if(FriendManager.instance.CheckTutorialCleared(TUTORIAL_STEP.CHARACTER_ORDER) == false)
			{
				TutorialUI.Show(504, LobbySceneBase.instance.manageMain);
				FriendManager.instance.SendTutorialEnd(TUTORIAL_STEP.CHARACTER_ORDER);
			}
		}
	}
}
