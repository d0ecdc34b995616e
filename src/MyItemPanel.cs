/*
 * Runs the item panel: it lays out the one-shot item checkboxes for the current game mode, shows
 * the random item owned in that mode, and buys a new random item from the server. The player data
 * keeps one random item id per mode (default, PvP and boss). Reading, requesting and storing all
 * pick the field with the same mode test. A purchase goes BuyRandomItem, then a confirm popup,
 * then SendBuyRandomItem, then onSuccessBuyRandomItem or onFailBuyRandomItem. The popup and
 * request callbacks are named as strings and sent back to this GameObject.
 */
using UnityEngine;
using LitJson;

public class MyItemPanel : MonoBehaviour
{
	public OneShotItemDesc itemDesc;
	public UITexture randomItemTexture;
	public UILabel randomItemPriceLabel;
	public GameObject randomItemCheck;
	public UISprite randomItemEmpty;
	public UICustomCheckbox[] checkBoxes;

	/// <summary>
	/// The price label is filled once here and is not refreshed when the panel is re-enabled.
	/// </summary>
	void Start()
	{
		randomItemPriceLabel.text = CommonData.randomItemCoin.ToString();
	}
	
	/// <summary>
	/// Each time the panel is shown, the description goes back to the no-item text, the random item
	/// slot is redrawn without being selected, and the checkbox row is laid out again for the mode.
	/// </summary>
	void OnEnable()
	{
		itemDesc.SelectItem(ONESHOT_ITEM_TYPE.NONE, false);
		UpdateRandomItem(false);
		UpdateOneshotItems();
	}

    /// <summary>
    /// Boxes 0 and 1 are always shown and 2 and 3 always hidden. Box 4 shows only in Survivor, box
    /// 5 in Survivor, Normal or Hell, and box 6 in Normal or Hell. The array needs at least seven
    /// entries.
    /// </summary>
    private void UpdateOneshotItems()
    {
        checkBoxes[0].gameObject.SetActive(true);
        checkBoxes[1].gameObject.SetActive(true);
        checkBoxes[2].gameObject.SetActive(false);
        checkBoxes[3].gameObject.SetActive(false);
        checkBoxes[4].gameObject.SetActive(SharedData.GetGameMode() == GameMode.Survivor);
        if (SharedData.GetGameMode() == GameMode.Survivor)
        {
            checkBoxes[5].gameObject.SetActive(true);
            checkBoxes[6].gameObject.SetActive(false);
        }
        else
        {
            checkBoxes[5].gameObject.SetActive(SharedData.GetGameMode() == GameMode.Normal||SharedData.GetGameMode()==GameMode.Hell);
            checkBoxes[6].gameObject.SetActive(SharedData.GetGameMode() == GameMode.Normal||SharedData.GetGameMode()==GameMode.Hell);
        }
        // Every box, hidden or not, is placed at the running x, and x moves 168 only past a
        // visible box. In Survivor, boxes 0, 1, 4 and 5 land at -252, -84, 84 and 252, and each
        // hidden box shares the next free position.
        float x = -252f;
        for(int i=0;i<checkBoxes.Length;++i)
        {
            CommonUtil.SetLocalPositionX(checkBoxes[i].gameObject, x);
            if (checkBoxes[i].gameObject.activeSelf)
            {
                x += 168;
            }
        }
    }

	/// <summary>
	/// The item's x position is passed on so the description pointer sits above the chosen slot.
	/// </summary>
	void onSelectItem(OneShotItemSlot itemSlot)
	{
		itemDesc.SelectItem(itemSlot.itemType, false, itemSlot.transform.localPosition.x);
	}

    /// <summary>
    /// Modes other than PvP and Boss read the default field. An id of 0 means nothing is owned, and
    /// the description is left as it is. The id is cast straight to ONESHOT_ITEM_TYPE.
    /// </summary>
    void onSelectRandomItem()
    {
        int itemId = FriendManager.instance.myData.randomitemid;
        if (SharedData.GetGameMode() == GameMode.PvP)
        {
            itemId = FriendManager.instance.myData.pvprandomitemid;
        }
        if (SharedData.GetGameMode() == GameMode.Boss)
        {
            itemId = FriendManager.instance.myData.bossrandomitemid;
        }
        if (itemId != 0)
        {
            itemDesc.SelectItem((ONESHOT_ITEM_TYPE)itemId, true);
        }
    }
	
	void BuyRandomItem()
	{
		// This coin check is only made on the client. The server can still answer not-enough-coin,
		// which onFailBuyRandomItem handles.
		if(FriendManager.instance.myData.coin < CommonData.randomItemCoin)
		{
			// 코인이 부족합니다! 충전하기
			PopupUI.instance.ShowOkCancel(Localization.Localize("SHOP1"), gameObject, "MoveToCoinShop", string.Empty);
		}
		else
		{
			// 랜덤 아이템을 구매하시겠습니까?
			PopupUI.instance.ShowOkCancel(Localization.Localize("SHOP2"), gameObject, "SendBuyRandomItem", string.Empty);
		}
	}

	void SendBuyRandomItem()
	{
		string url = "getrandomitem?sid=";
		url += FriendManager.instance.myData.sid;
		// PvP and Boss send only their own flag. Every other mode sends both flags as 0.
		if (SharedData.GetGameMode() == GameMode.PvP)
		{
			url += "&pvp=1";
		}
        else if (SharedData.GetGameMode() == GameMode.Boss)
        {
            url += "&boss=1";
        } 
		else
		{			
			url += "&pvp=0";
            url += "&boss=0";
		}
		WWWUtil.instance.Get(url, gameObject, "onSuccessBuyRandomItem", "onFailBuyRandomItem", true, true);
	}


	void onSuccessBuyRandomItem(string param)
	{
		// The reply is read token by token. item_id goes into the current mode's field and coin
		// replaces the balance. A key missing from the reply leaves its value unchanged.
		JsonReader reader = new JsonReader(param);
		while(reader.Read())
		{
			if(JsonUtil.IsPropertyName(reader, "item_id"))
			{
				if (SharedData.GetGameMode() == GameMode.PvP)
				{
                    FriendManager.instance.myData.pvprandomitemid = JsonUtil.GetValueInt(reader);
                }
                else if (SharedData.GetGameMode() == GameMode.Boss)
                {
                    FriendManager.instance.myData.bossrandomitemid = JsonUtil.GetValueInt(reader);
                } 
				else
				{
					FriendManager.instance.myData.randomitemid = JsonUtil.GetValueInt(reader);
				}
			}
			else if(JsonUtil.IsPropertyName(reader, "coin"))
			{
				FriendManager.instance.myData.coin = JsonUtil.GetValueInt(reader);
			}
		}
		
		// The random item is redrawn with selection on, then UI_UPDATE is broadcast so coin
		// displays refresh.
		UpdateRandomItem(true);
		
        EventManager.Instance.dispatchEvent(new CustomEventObj(CustomEventObj.UI_UPDATE));
		AudioManager.PlaySFX("item_buy");		
	}
	
	void onFailBuyRandomItem(string error)
	{
		// Only the exact error string not-enough-coin offers the coin shop. Any other error shows
		// its code, and OK goes to LoadTitle.
		if("not-enough-coin" == error)
		{
			// 코인이 부족합니다! 충전하기
			PopupUI.instance.ShowOkCancel(Localization.Localize("SHOP1"), gameObject, "MoveToCoinShop", string.Empty);	
		}
		else
		{
			// 오류가 발생했습니다
			PopupUI.instance.ShowOk(string.Format(Localization.Localize("ERROR4"), Error.StringToCode(error)), gameObject, "LoadTitle");
		}
	}

	private void UpdateRandomItem(bool bSelect)
	{
		//구매 후 현재 적용된 디폴트 램덤 아이템 페이지를 선택 함
        int itemId = FriendManager.instance.myData.randomitemid;
        if (SharedData.GetGameMode() == GameMode.PvP)
        {
            itemId = FriendManager.instance.myData.pvprandomitemid;
        }
        if (SharedData.GetGameMode() == GameMode.Boss)
        {
            itemId = FriendManager.instance.myData.bossrandomitemid;
        }

		//구매 전
		if(itemId == 0)
		{
			randomItemTexture.mainTexture = null;
			randomItemTexture.alpha = 0f;
			randomItemCheck.SetActive(false);
			randomItemEmpty.gameObject.SetActive(true);
			return;
		}

		// For example, id 3 loads "ui/oneshotItem/item_3.png".
		string path = "ui/oneshotItem/item_" + itemId + ".png";
		Texture tex = AssetBundleLoader.Load(path, typeof(Texture)) as Texture;
		CommonUtil.SetTexture(randomItemTexture, tex);
		randomItemTexture.alpha = 1f;
		randomItemEmpty.gameObject.SetActive(false);
		randomItemCheck.SetActive(true);
		
		//구매 후 선택 표시 등을 바뀌는걸 허용할지 설정
		if (bSelect)
            onSelectRandomItem();
	}
}
