/*
 * Shows the description of the selected one-shot item and places one of two pointer sprites. The
 * upper sprite moves to the x of the chosen regular slot. The lower sprite is used for the random
 * item or for no item.
 */
using UnityEngine;

public class OneShotItemDesc : MonoBehaviour
{
	public UILabel descLabel;
	public UISprite upperSprite;
	public UISprite lowerSprite;

	void Awake()
	{
		
	}

	public void SelectItem(ONESHOT_ITEM_TYPE itemType, bool isRandomItem, float x = 0f)
	{
		if(itemType == ONESHOT_ITEM_TYPE.NONE)
		{
			descLabel.text = Localization.Localize("ITEMDESC0");
			upperSprite.gameObject.SetActive(false);
			lowerSprite.gameObject.SetActive(true);
		}
		else
		{
			// The text key is built from the enum value: value 2 gives "ITEMDESC2", and in PvP
			// "PVPITEMDESC2".
			string desc = Localization.Localize("ITEMDESC" + (int)itemType);
			
			if (SharedData.GetGameMode() == GameMode.PvP)
			{
				desc = Localization.Localize("PVPITEMDESC" + (int)itemType);
			}
			
			descLabel.text = desc;

			if(isRandomItem == false)
			{
				upperSprite.gameObject.SetActive(true);				
				Vector3 localPos = upperSprite.transform.localPosition;
				localPos.x = x;
				upperSprite.transform.localPosition = localPos;
				lowerSprite.gameObject.SetActive(false);
			}
			else
			{
				upperSprite.gameObject.SetActive(false);				
				lowerSprite.gameObject.SetActive(true);
			}
		}
	}

}
