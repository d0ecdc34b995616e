/*
 * Refreshes every PvP character slot once, on the first Update after Start or after each enable.
 */
using UnityEngine;

public class PVPMyPartyPanel : MonoBehaviour
{
	public PVPMyCharacterSlot[] myCharacterSlots;
	bool update_ = false;

	void OnEnable()
	{
		update_ = true;
	}

	void Start()
	{
		update_ = true;
	}
	
	void Update()
	{
		if(update_)
		{
			UpdateUI();
			update_ = false;
		}
	}
	
	void UpdateUI()
	{
		for(int i = 0; i < myCharacterSlots.Length; ++i)
		{
			myCharacterSlots[i].UpdateUI();
		}
	}
}
