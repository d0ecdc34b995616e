/*
 * One row of the inventory grid: it shows an item and sends equip and sell requests to the server
 * for it. SetData keeps the item and finds the EquipmentList above it, and that list supplies the
 * character csn and the set-item camera. On a successful reply the local inventory and coins are
 * updated from the JSON. A UI_EQUIP event then carries this item so the list removes its row.
 * Outside the Manage scene the row is laid out for selling only.
 */
using UnityEngine;
using LitJson;

public class EquipmentListSlot : MonoBehaviour
{
    public UITexture iconTexture;
    public UILabel gradeLabel;
    public UILabel nameLabel;
    public UILabel descLabel;
    public UIButton equipButton;
    public UIButton sellButton;
    public UIButton setButton;

    private InventoryData data_;
    /// <summary>
    /// Found once by SetData and kept; csn and ClickSet both read through it.
    /// </summary>
    private EquipmentList parentList_; 

    private void UpdateUI()
    {
    	iconTexture.mainTexture = AssetBundleLoader.Load(data_.data.iconpath, typeof(Texture)) as Texture;
        gradeLabel.text = Localization.LocalizeStatic("KB_COMMON114") + data_.data.grade;
        nameLabel.text = data_.data.name;
        descLabel.text = data_.data.desc;

        // Outside Manage the name label moves to 30 units past the printed width of the grade
        // text, and the sell button goes to a fixed spot.
        if (LobbySceneBase.GetCurrentScene() != LobbyScene.Manage) {
            Vector2 sizeVector = CommonUtil.CalculatePrintedSize(gradeLabel);
            Vector3 localPosition = gradeLabel.transform.localPosition;
            
            localPosition.x += sizeVector.x + 30.0f;
            nameLabel.transform.localPosition = localPosition;
            
            sellButton.gameObject.transform.localPosition = new Vector3 (778, -56, 0);
            
            equipButton.gameObject.SetActive(false);
            
            if(setButton != null)
                setButton.gameObject.SetActive(false);
        }
        
        // The set button is shown only for items that have setData.
        if (data_.setData == null && setButton != null) {
            if (setButton != null) {
                setButton.gameObject.SetActive(false);
            }
        }

    }

    private void SetData(InventoryData data)
    {
        data_ = data;

        Transform t = this.transform.parent;
        // Starts at the parent, not this object, and climbs until an EquipmentList is found or the
        // root is reached. Once found, later SetData calls skip the search.
        while (parentList_ == null) {
            parentList_ = t.GetComponent<EquipmentList>();
            if (t.parent == null) 
                break;
            t = t.parent;
        }
        
        UpdateUI();
    }

    private void ClickEquip()
    {
        // The csn comes from the parent list's characterList, so SetData must have found the list
        // first.
        CharacterData myCharacterData = FriendManager.instance.GetMyCharacterData(csn);
        if (myCharacterData == null)
            return;

        // An isn of 0 means that slot is empty, so a confirm popup appears only when equipping
        // would replace an item already worn in that slot; OK then calls SendEquip.
        if(
            (data_.data.isWeapon && myCharacterData.weapon_isn != 0) || 
            (data_.data.isArmor && myCharacterData.armor_isn != 0) || 
            (data_.data.isNecklace && myCharacterData.necklace_isn != 0) ||
            (data_.data.isRing && myCharacterData.ring_isn != 0)
        ) {
            PopupUI.instance.ShowOkCancel(string.Format(Localization.Localize("LOBBY9"), data_.data.name), 
                gameObject, "SendEquip", string.Empty);
        } else {
            SendEquip();
        }
    }

    private void ClickSell()
    {
        PopupUI.instance.ShowOkCancel(string.Format(Localization.Localize("LOBBY10"), data_.data.name, data_.data.price), 
            gameObject, "SendSell", string.Empty);
    }

    private void ClickSet()
    {
        UICamera c = parentList_.setItemCamera;

        parentList_.setItemId = data_.item_id;

        if (null != c)
        {
            c.gameObject.SetActive(true);
        }
    }
    
    private void SendEquip()
    {
        string req = "equip?csn=" + csn;
        req += "&isn=" + data_.isn;

        // The reply is routed by method name to onSuccessEquip.
        WWWUtil.instance.Get(req, gameObject, "onSuccessEquip", "LoadTitle", true, true);
    }

    private void SendSell()
    {
        string req = "sellitem?isn=" + data_.isn;

        WWWUtil.instance.Get(req, gameObject, "onSuccessSell", "LoadTitle", true, true);
    }

    private void onSuccessEquip(string text)
    {
        // Slots missing from the reply stay 0 and are passed to EquipInventory as 0.
        long myWeaponISN = 0;
        long myArmorISN = 0;
        long myNecklaceISN = 0;
        long myRingISN = 0;

        // Reads the reply token by token and reacts to each property name it meets, whatever the
        // nesting.
        JsonReader reader = new JsonReader(text);
        while (reader.Read())
        {
            if (JsonUtil.IsPropertyName(reader, "del_isn"))
            {
                FriendManager.instance.RemoveInventory(JsonUtil.GetValueLong(reader));
            }
            else if (JsonUtil.IsPropertyName(reader, "weapon_isn"))
            {
                myWeaponISN = JsonUtil.GetValueLong(reader);
            }
            else if (JsonUtil.IsPropertyName(reader, "armor_isn"))
            {
                myArmorISN = JsonUtil.GetValueLong(reader);
            }
            else if (JsonUtil.IsPropertyName(reader, "necklace_isn"))
            {
                myNecklaceISN = JsonUtil.GetValueLong(reader);
            }
            else if (JsonUtil.IsPropertyName(reader, "ring_isn"))
            {
                myRingISN = JsonUtil.GetValueLong(reader);
            }
            else if (JsonUtil.IsPropertyName(reader, "mission_list"))
            {
                MissionManager.UpdateMissionList(reader);
            }
            else if (JsonUtil.IsPropertyName(reader, "total_coin"))
            {
                Plugins.GameCenter.ReportScore(PluginsGameCenter.eLeaderBoardID.CumulativeGold, JsonUtil.GetValueInt(reader));
            }
        }

        // The four isns are applied only after the whole reply has been read, so their order in
        // the JSON does not matter.
        FriendManager.instance.EquipInventory(csn, myWeaponISN, myArmorISN, myNecklaceISN, myRingISN);

        // EquipmentList catches this and removes this item from its grid and refreshes its header.
        CustomEventObj equipEvt = new CustomEventObj(CustomEventObj.UI_EQUIP);
        equipEvt.arguments.Add("objectToDelete", gameObject);
        equipEvt.arguments.Add("dataToDelete", data_);
        SingletonMono<EventManager>.Instance.dispatchEvent(equipEvt);
        
        AudioManager.PlaySFX("item_install");
        NMLog.EquipItem(csn, myWeaponISN, myArmorISN, myNecklaceISN, myRingISN);

        // Equipping is one tutorial step, so every successful equip reports it.
        LobbySceneBase.instance.manageMain.SendMessage("TutorialEquipSuccess");
    }

    private void onSuccessSell(string text)
    {
        int sellCoin = 0;
        JsonReader reader = new JsonReader(text);

        while (reader.Read())
        {
            if (JsonUtil.IsPropertyName(reader, "sell_isn"))
            {
                FriendManager.instance.RemoveInventory(JsonUtil.GetValueLong(reader));
            }
            else if (JsonUtil.IsPropertyName(reader, "coin"))
            {
                int coin = JsonUtil.GetValueInt(reader);
                // The gain is found before the stored coin is overwritten: with 1000 stored and
                // "coin": 1250 in the reply, sellCoin is 250. If the reply has no coin, sellCoin
                // stays 0.
                sellCoin = coin - FriendManager.instance.myData.coin;
                FriendManager.instance.myData.coin = coin;
            }
        }

        NMLog.SellItem(sellCoin, data_.isn, data_.item_id);

        CustomEventObj equipEvt = new CustomEventObj(CustomEventObj.UI_EQUIP);
        equipEvt.arguments.Add("objectToDelete", gameObject);
        equipEvt.arguments.Add("dataToDelete", data_);
        SingletonMono<EventManager>.Instance.dispatchEvent(equipEvt);

        // UI_UPDATE lets other views redraw the new coin total.
        CustomEventObj goldEvt = new CustomEventObj(CustomEventObj.UI_UPDATE);
        SingletonMono<EventManager>.Instance.dispatchEvent(goldEvt);

        CustomEventObj weaponEvt = new CustomEventObj(CustomEventObj.UI_EQUIP);
        SingletonMono<EventManager>.Instance.dispatchEvent(weaponEvt);

        AudioManager.PlaySFX("sale");
    }

    /// <summary>
    /// Character being equipped, taken from the list this row belongs to.
    /// </summary>
    private int csn {
        get { return parentList_.characterList.csn; }
    }
}
