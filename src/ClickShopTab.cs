/*
 * When activated, sends ClickTab with this component's shop tab to the event listener, and
 * tolerates a listener with no ClickTab receiver.
 */
using UnityEngine;

public class ClickShopTab : MonoBehaviour
{
	public GameObject	eventListener;

    public SHOP_TAB shopTab = SHOP_TAB.GACHA;


	#region MECANIM 계산

    private void OnActivate(bool isActive)
    {
        if (isActive)
        {
            eventListener.SendMessage("ClickTab", shopTab, SendMessageOptions.DontRequireReceiver);
        }
    }
	#endregion
}
