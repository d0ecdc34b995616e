/*
 * Keeps a row of character slots in step with party events and with selection. Selecting a slot
 * moves the cursor and broadcasts UI_SELECT_CHARACTER_SLOT with the slot number and that slot's
 * data. Slot numbers start at 1; the array starts at 0.
 */
using UnityEngine;

public class MyPartyPanel : MonoBehaviour
{
	public TagCharacterSlot[] characterSlots;
	/// <summary>
	/// Unity calls OnEnable before Start on first activation. This flag holds off selection until
	/// Start has registered the listeners; every later enable reselects slot 1.
	/// </summary>
	bool isStarted_ = false;
	public bool isSelectable = true;

	void Awake()
	{
	}
	
	// Use this for initialization
	void Start()
	{
		EventManager.Instance.addEventListener(CustomEventObj.UI_RANDOM_LEVELUP, gameObject, "UpdateCharacterSlots");
		EventManager.Instance.addEventListener(CustomEventObj.UI_PARTY_CHANGED, gameObject, "UpdateUI");
		
		isStarted_ = true;
		
		SelectCharacterSlot(1);
	}
	
	protected virtual void OnEnable()
	{
		if(isStarted_)
			SelectCharacterSlot(1);
	}
	
	void setCursor(int slotIndex)
	{
		for(int i = 0; i < characterSlots.Length; ++i)
		{
			// Only the slot at slotIndex - 1 gets Select(true); every other slot gets false.
			characterSlots[i].SendMessage("Select", i == slotIndex - 1);
		}
	}

	public virtual void SelectCharacterSlot(int slotIndex)
	{
		if(isSelectable == false)
			return;
		
		setCursor(slotIndex);
		
		CustomEventObj evt = new CustomEventObj(CustomEventObj.UI_SELECT_CHARACTER_SLOT);
		evt.arguments.Add("slotIndex", slotIndex);
		// slotIndex must be from 1 to characterSlots.Length, or this indexing throws.
		evt.arguments.Add("data", characterSlots[slotIndex - 1].data);
		EventManager.Instance.dispatchEvent(evt);
	}
	
	public void UnselectCharacterSlot()
	{
		for(int i = 0; i < characterSlots.Length; ++i)
		{
			characterSlots[i].Select(false);
		}
	}
	
	/// <summary>
	/// Returns the slotIndex field of the first selected slot, or 0 when none is selected.
	/// </summary>
	public int GetSelectedSlotIndex()
	{
		foreach(TagCharacterSlot slot in characterSlots)
		{
			if(slot.IsSelected() == true)
				return slot.slotIndex;
		}
		return 0;
	}
	
	public void UpdateUI()
    {
		UpdateCharacterSlots();
	}
	
	void UpdateCharacterSlots()
	{
		foreach(TagCharacterSlot slot in characterSlots)
		{
			slot.SendMessage("UpdateUI");
		}
	}
}
