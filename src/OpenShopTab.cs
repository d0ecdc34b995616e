/*
 * Opens the shop on a chosen tab, either on click or on activation, as eventMethodName selects.
 * MoveToShop switches the lobby to the shop scene when a lobby exists, then dispatches
 * UI_OPEN_SHOP carrying the tab.
 */
using UnityEngine;

public class OpenShopTab : MonoBehaviour
{
    public SHOP_TAB shopTab = SHOP_TAB.GACHA;
	public string eventMethodName = "OnClick";

    #region MECANIM 계산

    private void OnActivate(bool isActive)
    {
        if (isActive)
		{
			if (eventMethodName == "OnActivate")
			{
				MoveToShop();
			}
        }
	}
	
	private void OnClick()
	{
		// An empty method name counts as OnClick.
		if (eventMethodName.Length == 0 || eventMethodName == "OnClick")
		{
			MoveToShop();
		}
	}
	
	private void MoveToShop()
	{
		if(null != LobbySceneBase.instance)
        {
            LobbySceneBase.instance.SwitchScene(LobbyScene.Shop, false);
        }
		
        CustomEventObj evt = new CustomEventObj(CustomEventObj.UI_OPEN_SHOP);
        evt.arguments.Add("param", shopTab);
        SingletonMono<EventManager>.Instance.dispatchEvent(evt);
		
	}
    #endregion
}
