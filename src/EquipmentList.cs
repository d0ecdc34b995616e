/*
 * Lists the player's unequipped inventory items in a grid and shows how many there are against the
 * equipment cap. In the Manage lobby scene it also shows the character chosen in characterList and
 * fills its weapon, armor and, once accessories are unlocked, necklace and ring slots. Enabling
 * the object only sets a flag, and the next Update rebuilds the header and the list once. A
 * UI_EQUIP event, sent by the slots after equipping or selling, deletes the item it carries from
 * the grid and refreshes the header without rebuilding the grid.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

public class EquipmentList : MonoBehaviour
{
    public Transform closeButton;
    public GameObject prefab;

    public ManageCharacterList characterList;
    public UISprite iconSprite;
    public UILabel nameLabel;
    public UILabel countLabel;
    public EquipmentSlot weaponSlot;
    public EquipmentSlot armorSlot;
    public EquipmentSlot necklaceSlot;
    public EquipmentSlot ringSlot;
    public UICamera setItemCamera;

    /// <summary>
    /// Item id picked through a slot's set button, held here for whatever setItemCamera shows.
    /// </summary>
    private int setItemId_;
    public int setItemId {
        get { return setItemId_; }
        set { setItemId_ = value; }
    }
    
    /// <summary>
    /// Lobby scene captured in Start; it decides whether the character and equipment slots are
    /// filled.
    /// </summary>
    private LobbyScene lobbyScene_;

    private bool update_;
    private UICustomGrid grid_;

    private void Awake()
    {
        grid_ = GetComponent<UICustomGrid>();
    }

    private void Start()
    {
        // Registered by name, so the UI_EQUIP handler is the UpdateEquipment overload that takes
        // the event object.
        SingletonMono<EventManager>.Instance.addEventListener(CustomEventObj.UI_EQUIP, gameObject, "UpdateEquipment");
        lobbyScene_ = LobbySceneBase.GetCurrentScene();
        
        // Without unlocked accessories the necklace and ring slots are hidden and the weapon and
        // armor slots take their places.
        if (!UnlockManager.isOpenAccessory()) {
            HideAccessorySlot();
        }
    }
    
    private void OnEnable()
    {
        update_ = true;
    }

    private void Update()
    {
        // The back key closes the view by deactivating the nearest UICamera up the parent chain.
        if (CommonUtil.IsBackKeyPressed(gameObject))
            NGUITools.FindInParents<UICamera>(gameObject).gameObject.SetActive(false);

        // The rebuild waits for Update after OnEnable, so it runs once per enable.
        if (update_)
        {
            UpdateUI();
            UpdateList();
            update_ = false;
        }
    }

    private void OnDisable()
    {
        // The grid is emptied on disable, and the next enable fills it again from the inventory.
        grid_.Clear();
    }

    private void UpdateUI()
    {
        if(LobbyScene.Manage != lobbyScene_){
            UpdateCount();
        }else{
            // The character shown is the one whose csn is selected in characterList.
            CharacterData charactorData = FriendManager.instance.GetMyCharacterData(characterList.csn);
            nameLabel.text = charactorData.name;
            iconSprite.spriteName = charactorData.character.ToString();
            iconSprite.gameObject.SetActive(true);
            UpdateEquipment(charactorData);
        }
    }


    private void UpdateEquipment(CharacterData data)
    {
        UpdateCount();
        // Outside Manage only the count changes; the equipment slots stay as they are.
        if(LobbyScene.Manage != lobbyScene_)
        {
            return;
        }
        CommonUtil.SetEquipmentSlot(weaponSlot, armorSlot, data.weapon_item_id, data.armor_item_id);
        if (UnlockManager.isOpenAccessory()) {
            CommonUtil.SetEquipmentSlot(necklaceSlot, ringSlot, data.necklace_item_id, data.ring_item_id);
        }
    }

    private void UpdateCount()
    {
        int unequipCount = 0;
        // Counts every inventory entry not equipped on a character, the same filter UpdateList
        // uses.
        foreach (InventoryData data in FriendManager.instance.myData.inventory_list)
        {
            if (!data.equipped)
                ++unequipCount;
        }

        countLabel.text = string.Format(Localization.Localize("LOBBY26"), unequipCount, CommonUtil.MaxEquipmentCount);
    }

    private void UpdateList()
    {
        List<object> dataList = new List<object>();

        // Equipped items are left out, so the grid and the count match.
        foreach (InventoryData data in FriendManager.instance.myData.inventory_list)
        {
            if (!data.equipped)
                dataList.Add(data);
        }
        dataList.Sort(SortFunc);

        grid_.SetDataList(prefab, dataList);
        grid_.repositionNow = true;

        UIDraggablePanel draggable = NGUITools.FindInParents<UIDraggablePanel>(gameObject);

		// Scrolls the draggable panel back to its start after the grid is replaced.
		draggable.ResetPosition();
    }

    private void UpdateEquipment(CustomEventObj evt)
    {
        // The slot sends itself as dataToDelete, so only that grid entry is removed and the rest
        // keep their positions.
        object dataToDelete = evt.arguments["dataToDelete"];

        grid_.DeleteObject(dataToDelete);

        UpdateUI();
    }
	
	private void EquipFirst()
	{
		// When the grid has no items the tutorial step is reported as done; otherwise the first
		// item is told to send its equip request.
		GameObject gameObject = grid_.GetItem(0);
		if(null == gameObject){
			LobbySceneBase.instance.manageMain.SendMessage("TutorialEquipSuccess");
			return;
		}
		else{
			gameObject.SendMessage("SendEquip");
		}
	}

    /// <summary>
    /// Orders by cate1 ascending, then grade descending, then cate2 ascending. For example (cate1
    /// 1, grade 3) comes before (cate1 1, grade 2), and both come before (cate1 2, grade 5).
    /// </summary>
    public static int SortFunc(object o1, object o2)
    {
        InventoryData data1 = o1 as InventoryData;
        InventoryData data2 = o2 as InventoryData;

        if (data1.data.cate1 < data2.data.cate1)
            return -1;
        else if (data1.data.cate1 > data2.data.cate1)
            return 1;

        if (data1.data.grade > data2.data.grade)
            return -1;
        else if (data1.data.grade < data2.data.grade)
            return 1;

        if (data1.data.cate2 < data2.data.cate2)
            return -1;
        else if (data1.data.cate2 > data2.data.cate2)
            return 1;

        return 0;
    }

    private void HideAccessorySlot()
    {
        // Nothing moves unless all four slots are assigned.
        if (
            null == weaponSlot ||
            null == armorSlot ||
            null == necklaceSlot ||
            null == ringSlot
            ) {
            return;
        }

        // Weapon and armor take the x positions of necklace and ring before those two are hidden.
        CommonUtil.SetLocalPositionX(weaponSlot.gameObject, necklaceSlot.transform.localPosition.x);
        CommonUtil.SetLocalPositionX(armorSlot.gameObject, ringSlot.transform.localPosition.x);

        necklaceSlot.gameObject.SetActive(false);
        ringSlot.gameObject.SetActive(false);
    }
}
