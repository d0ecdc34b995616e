/*
 * Switches a material slot between a filled and an empty look: with no data_ only the empty object
 * shows, otherwise the base object shows along with whatever the base slot's UpdateUI draws.
 */
using UnityEngine;
public class EnchantSourceSlot : CharacterSlotBase
{
	public GameObject baseSlotObject;
	public GameObject emptySlotObject;
	public GameObject selectSlotObject;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	void OnEnable ()
	{
	}
	
	protected override void UpdateUI()
	{
		if (data_ == null)
		{
			baseSlotObject.SetActive (false);
			emptySlotObject.SetActive (true);
		}
		else
		{
			baseSlotObject.SetActive (true);
			emptySlotObject.SetActive (false);
			base.UpdateUI();
		}
	}
}
