/*
 * A popup that is created on first use and lists shop items. Show activates it, refreshes the cash
 * label, turns off input on every other UI camera that has it on, and sends a server request. On
 * success, Load parses the item list from a bundled text file and builds one slot per item in the
 * grid. Hide turns back on only the cameras Show turned off. GetItemData separately scans the same
 * file's "detail" array for one item id.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class ShopPopupUI : MonoBehaviour {
	/// <summary>
	/// Cleared in OnDestroy so the getter searches again once the object is gone.
	/// </summary>
	private static ShopPopupUI instance_ = null;

	public GameObject prefab;
	
	public UILabel cashLabel;
	
	private List<ShopItemData> itemList_ = new List<ShopItemData>();
	
	/// <summary>
	/// Remembers which cameras this popup turned off, so EnableCollision(true) restores those and
	/// leaves alone cameras that were already off.
	/// </summary>
	private List<UICamera> cameraList_ = new List<UICamera>();
	
	private void Start() {
		// The event manager calls UpdateUI by name whenever UI_UPDATE fires.
		SingletonMono<EventManager>.Instance.addEventListener( CustomEventObj.UI_UPDATE, gameObject, "UpdateUI");
	}
	
	private void OnDestroy() {
		instance_ = null;
	}
	
	public static ShopPopupUI instance {
		get {
			// An existing scene object is used first; otherwise the prefab is loaded from the
			// bundle and instantiated. Either way the popup starts inactive until Show.
			if (null == instance_) {
				instance_ = FindObjectOfType(typeof(ShopPopupUI)) as ShopPopupUI;
				
				if (null == instance_) {
					GameObject prefab = AssetBundleLoader.Load("ui/ShopPopupUI.prefab", typeof(GameObject)) as GameObject;
					GameObject obj = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
	
					instance_ = obj.GetComponent<ShopPopupUI>();
				}
				instance_.gameObject.SetActive(false);
			}
			
			return instance_;
		}
	}
	
	public void Show() {
		gameObject.SetActive(true);
		UpdateUI();
		EnableCollision(false);
		
		string where = "getshopevent";
		// onSuccess ignores the response text. The reply only triggers loading of the local item
		// list.
		WWWUtil.instance.Get(where, gameObject, "onSuccess", "LoadTitle", true, true);
	}
	
	private void Hide() {
		EnableCollision(true);
		gameObject.SetActive(false);
	}
	
	private void UpdateUI() {
		MyData myData = FriendManager.instance.myData;
		
		// A negative cash value is shown as "-" instead of a number.
		if (myData.cash >= 0) {
			cashLabel.text = CommonUtil.GetNumFromLanguage(myData.cash);
		}
		else {
			cashLabel.text = "-";
		}
	}
	
	private void EnableCollision(bool enable) {
		// The popup's own camera is skipped below so it keeps receiving input while the others are
		// off.
		UICamera selfCamera = GetComponentInChildren<UICamera>();
		
		if (false == enable) {
			cameraList_.Clear();
			
			UICamera[] cameras = FindObjectsOfType(typeof(UICamera)) as UICamera[];
			
			foreach(UICamera camera in cameras) {
				if (camera == selfCamera) {
					continue;
				}
	
				if (camera.IsCollisionEnabled()) {
					camera.EnableCollision(false);
					cameraList_.Add(camera);
				}
			}
		}
		else {
			foreach(UICamera camera in cameraList_) {
				camera.EnableCollision(true);
			}
		}
	}
	
	private void onSuccess(string text) {
		Load();
	}
	
	private void Load() {
		// The list is cleared so that showing the popup again rebuilds it rather than appending
		// duplicates.
		itemList_.Clear();
		
		TextAsset textAsset = AssetBundleLoader.Load("text/data/shopItemList.txt", typeof(TextAsset)) as TextAsset;
		StringDictionary strDic = new StringDictionary("shopItemList.txt");
		
		JsonReader reader = new JsonReader(textAsset.text);
		
		while(reader.Read()) {
			// Only the section whose "tab" value is 5 is loaded. LoadTabData keeps reading from
			// the same reader, and the outer loop stops once it returns true.
			if ("PropertyName" == reader.Token.ToString()) {
				if (JsonUtil.IsPropertyName(reader, "tab") && 5 == JsonUtil.GetValueInt(reader)) {
					if (LoadTabData(reader, strDic)) break;
				}
			}
		}
		
		UIGrid grid = GetComponentInChildren<UIGrid>();
		grid.ClearImmediate();
		
		foreach(ShopItemData item in itemList_) {
			GameObject obj = Instantiate(prefab) as GameObject;
			// Each slot is put on layer 15 and reset to the grid's local origin and unit scale.
			// The grid's reposition then lays the slots out.
			CommonUtil.ChangeLayer(obj, 15);
			obj.transform.parent = grid.transform;
			obj.transform.localPosition = Vector3.zero; 
			obj.transform.localScale = Vector3.one;

			ShopItemSlot slot = obj.GetComponent<ShopItemSlot>();
			slot.SetData(item);
		}
		
		grid.repositionNow = true;
	}
	
	/// <summary>
	/// Accepts every price type, so the checks that call it never reject an entry.
	/// </summary>
	private static bool IsAblePriceType(ITEM_PRICE_TYPE priceType) {
		return true;
	}
	
	/// <summary>
	/// Reads item objects until the first ArrayEnd token. It returns false only when a price type
	/// is rejected, which IsAblePriceType never does.
	/// </summary>
	private bool LoadTabData(JsonReader reader, StringDictionary strDic) {
		ShopItemData data;
		
		// One ShopItemData (a struct, so each Add stores a copy) is filled across the objects;
		// fields missing from a later object keep the earlier object's values.
		data = new ShopItemData();
		
		SHOP_SLOT_TYPE slotType = SHOP_SLOT_TYPE.NONE;
		int characterId = 0;

		//read array
		while(reader.Read()) {
			if ("ObjectStart" == reader.Token.ToString()) {
				// Slot type and character id are reset for each object, unlike the fields of data,
				// which carry over.
				slotType = SHOP_SLOT_TYPE.NONE;
				characterId = 0;
			}
			else if ("ObjectEnd" == reader.Token.ToString()) {
				if (false == IsAblePriceType(data.priceType)) return false;
				
				// Every entry gets tab index 5 and a discounted price of zero, whatever the file
				// holds.
				data.tabIdx = 5;
				data.discounted_price = 0;
				data.slotType = slotType;
				data.characterId = characterId;
				
				itemList_.Add(data);
			}
			else if ("ArrayEnd" == reader.Token.ToString()) {
				break;
			}
			else if ("PropertyName" == reader.Token.ToString()) {
				if (JsonUtil.IsPropertyName(reader, "id")) {
					data.id = JsonUtil.GetValueInt(reader);
				}
				else if (JsonUtil.IsPropertyName(reader, "name")) {
					data.name = strDic.Get(JsonUtil.GetValue(reader));
				}
				else if (JsonUtil.IsPropertyName(reader, "desc")) {
					data.desc = strDic.Get(JsonUtil.GetValue(reader));
				}
				else if (JsonUtil.IsPropertyName(reader, "icon")) {
					data.icon = JsonUtil.GetValue(reader);
				}
				else if (JsonUtil.IsPropertyName(reader, "price")) {
					data.price = JsonUtil.GetValueInt(reader);
				}
				else if (JsonUtil.IsPropertyName(reader, "pricetype")) {
					data.priceType = (ITEM_PRICE_TYPE) JsonUtil.GetValueInt(reader);
				}
				else if (JsonUtil.IsPropertyName(reader, "itemid")) {
					// The store prefix is prepended, so an itemid of "gem1" is stored as "agem1".
					data.itemid = GetStorePrefix() + JsonUtil.GetValue(reader);
				}
				else if (JsonUtil.IsPropertyName(reader, "bonus_value")) {
					data.bonus_value = JsonUtil.GetValueInt(reader);
				}
				else if (JsonUtil.IsPropertyName(reader, "slot_type")) {
					slotType = (SHOP_SLOT_TYPE)JsonUtil.GetValueInt(reader);
				}
				else if (JsonUtil.IsPropertyName(reader, "character_id")) {
					characterId = JsonUtil.GetValueInt(reader);
				}
				
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// data is filled across the "detail" objects and returned at the first object end whose
	/// prefixed itemid equals itemId. Fields carry over between objects, so a field missing from
	/// the matching object keeps an earlier object's value. Returns false if nothing matches, and
	/// data then holds whatever was read last.
	/// </summary>
	public static bool GetItemData(string itemId, ref ShopItemData data) {
		TextAsset textAsset = AssetBundleLoader.Load("text/data/shopItemList.txt", typeof(TextAsset)) as TextAsset;
		StringDictionary strDic = new StringDictionary("shopItemList.txt");
		
		JsonReader reader = new JsonReader(textAsset.text);
		
		while(reader.Read()) {
			if (JsonUtil.IsPropertyToken(reader) && JsonUtil.IsPropertyName(reader, "detail")) {
				while (reader.Read()) {
					if (JsonUtil.IsArrayEndToken(reader)) break;
					else if (JsonUtil.IsObjectEndToken(reader)) {
						// itemId must already include the store prefix to match, for example
						// "agem1".
						if (data.itemid != itemId) continue;
						if (false == IsAblePriceType(data.priceType)) continue;
						return true;
					}
					else if (JsonUtil.IsPropertyToken(reader)) {
						if (JsonUtil.IsPropertyName(reader, "price")) {
							data.price = JsonUtil.GetValueInt(reader);
						}
						else if (JsonUtil.IsPropertyName(reader, "pricetype")) {
							data.priceType = (ITEM_PRICE_TYPE) JsonUtil.GetValueInt(reader);
						}
						else if (JsonUtil.IsPropertyName(reader, "itemid")) {
							data.itemid = GetStorePrefix() + JsonUtil.GetValue(reader);
						}
						else if (JsonUtil.IsPropertyName(reader, "name")) {
							data.name = strDic.Get(JsonUtil.GetValue(reader));
						}				    
				    }
			    }
		    }
	    }
	    return false;
    }
    
    public static string GetStorePrefix() {
		return "a";
    }
}
