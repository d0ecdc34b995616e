/*
 * Drives a horizontally scrolling shop list: each tab's items are read from a bundled JSON text
 * asset, merged with server bonus, discount and event data, and laid out as prefab slots in a
 * grid. The first tab click downloads the server data once into `bonusTable_` and `eventTable_`,
 * and then every tab opens locally from those tables. `OpenTab` fills `itemList_` through
 * `LoadTabData`, then builds slots and places the end-of-list marker, which `FixedUpdate` uses to
 * toggle the last-item dim. Gift, billing, first-buy and tutorial callbacks arrive by name through
 * event and message callbacks and share the selected tab, gift target and grid.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopItemList : MonoBehaviour {

	/// <summary>
	/// Server-side values for one shop item, keyed in `bonusTable_` by category * 10000 + goods
	/// index. A price or bonus left at 0 means the server sent none for it.
	/// </summary>
	public class ShopItemBonusData {
		public int price;
		public int bonus_value;
        public int bonus_coin;
	}

	public GameObject backButton;
	public GameObject prefab;
	public GameObject friendPointObject;
	public GameObject honorPointObject;
	public UICustomCheckbox[] checkBoxes;
	public UICamera giftFriendListCamera;
	public UISprite uiSpriteLastItemDim;
    public GameObject listEndObject;
	
	/// <summary>
	/// 1-based index of the open tab, or -1 when no tab is open yet. `OnBuyKey` resets it to -1 so
	/// the same tab can be reopened.
	/// </summary>
	private int tabIdx_ = -1;
	private List<ShopItemData> itemList_ = new List<ShopItemData>();
	/// <summary>
	/// Null until the first server reply arrives, so it also marks whether that download has
	/// happened. `GetBonusData` requires it to be non-null.
	/// </summary>
	private Dictionary<int, ShopItemBonusData> bonusTable_;				// index: category(4)+number(5)
	/// <summary>
	/// Only the presence of a key matters, in `EnableEventItem`. The stored goods index value is
	/// not read here.
	/// </summary>
	private Dictionary<int, int> eventTable_;							// index: category(4)+number(5)

	private ShopItemData giftData_;
	private string		 giftUserId_;
    /// <summary>
    /// Stays false until the server reply sends `luckybox` as true, so the LuckBox item is hidden
    /// until then.
    /// </summary>
    private bool         showLuckbox_;

    private UIPanel      mUIPanel;
    private UIGrid       mUIGrid;

	void Awake() {
		// The listeners are registered by method name, so `OpenShop` and `OnBuyKey` must keep
		// these exact names.
		SingletonMono<EventManager>.Instance.addEventListener(CustomEventObj.UI_OPEN_SHOP, this.gameObject, "OpenShop");        
		SingletonMono<EventManager>.Instance.addEventListener(CustomEventObj.UI_SHOP_BUY_KEY, this.gameObject, "OnBuyKey");
	}

	void Start() {
		// disable story present
		if (false == FriendManager.instance.myData.enabled_gift_cash) {
			checkBoxes[1].gameObject.SetActive(false);
			for (int i = 2; i < checkBoxes.Length; ++i) {
				// Shifts each remaining tab one slot left to close the gap, so checkbox 2 moves to
				// x=123 and checkbox 3 to x=246.
				CommonUtil.SetLocalPositionX(checkBoxes[i].gameObject, 123 * (i - 1));
			}
		}

		// hide boss tab if necessary
		if (UnlockManager.isOpenBoss() == false) {
			checkBoxes[5].gameObject.SetActive(false);
			// Checkbox 4 takes the x position of the hidden checkbox 5 so that no gap is left.
			// This reads index 5, so `checkBoxes` needs at least six entries.
			CommonUtil.SetLocalPositionX(checkBoxes[4].gameObject, checkBoxes[5].transform.localPosition.x);
		}

        mUIPanel = NGUITools.FindInParents<UIPanel>(gameObject);
        mUIGrid = GetComponent<UIGrid>();
	}

    /// <summary>
    /// Runs every physics step, so the dim sprite follows list changes without any explicit call
    /// from `OpenTab`.
    /// </summary>
    void FixedUpdate()
    {
        // update last item shader
        float width = itemList_.Count * mUIGrid.cellWidth;
        if (listEndObject.activeInHierarchy)
        {
            // The visible end marker adds one and a half cells. With 5 items, cellWidth 100 and
            // the marker active, width = 500 + 150 = 650.
            width += mUIGrid.cellWidth + mUIGrid.cellWidth / 2;
        }
        // With clipRange.x 0 and z 480, the 650-wide content overflows, so the dim over the last
        // visible item is shown.
        float clipWidth = mUIPanel.clipRange.x + mUIPanel.clipRange.z;
        if (clipWidth < width)
        {
            uiSpriteLastItemDim.gameObject.SetActive(true);
        }
        else
        {
            uiSpriteLastItemDim.gameObject.SetActive(false);
        }
    }

	void OpenShop(CustomEventObj evt) {
		// The event parameter is a 1-based tab number, so tab 1 maps to `checkBoxes[0]`.
		int tabIdx = (int)evt.arguments["param"];
		this.checkBoxes[tabIdx-1].isChecked = true;
	}

	void ClickTab(SHOP_TAB shopTab) {
		int tabIdx = (int)shopTab;
		// Clicking the already open tab does nothing. This also stops a second download while the
		// first is still pending.
		if (this.tabIdx_ == tabIdx) {
			return;
		}
		this.tabIdx_ = tabIdx;

		// download bonus table
		if (null == this.bonusTable_) {
				// The server data is fetched only once per component lifetime. Its reply handler
				// `onSuccess` opens whichever tab `tabIdx_` holds by then.
				string path = "getshopevent";
				// connection
				WWWUtil.instance.Get(path, this.gameObject, "onSuccess", "LoadTitle", true, true);
		} else {
			OpenTab(tabIdx_);
		}
	}

	void onSuccess(string text) {
        // Each reply rebuilds the bonus table from scratch. `goods_index` and `category` are not
        // reset per object, so an object missing either field reuses the previous object's value.
        bonusTable_ = new Dictionary<int, ShopItemBonusData>();
		int goods_index = 0;
		int category = 0;
        int price = -1;
        int bonus_value = -1;

        Debug.Log(text);

		LitJson.JsonReader reader = new LitJson.JsonReader(text);
            while (reader.Read()) {
                // The bonus and discount lists share one parser and merge into the same entry per
                // item, so an item can get a price from one list and a bonus from the other.
                if (JsonUtil.IsPropertyName(reader, "bonus_list") || JsonUtil.IsPropertyName(reader, "discount_list")) {
                    while (reader.Read()) {
                        if (JsonUtil.IsArrayEndToken(reader)) {
                            break;
                        }
						
                        if (JsonUtil.IsObjectStartToken(reader)) {
                            // -1 marks "not sent". Fields absent from this object keep whatever
                            // value the entry already holds.
                            price = -1;
                            bonus_value = -1;
                        }
                        else if (JsonUtil.IsObjectEndToken(reader)) {
							ShopItemBonusData data = GetBonusData(goods_index, category, true);
                            if (price != -1) {
                                data.price = price;
                            }
                            if (bonus_value != -1) {
                                data.bonus_value = bonus_value;
                            }
                        }
                        else if (JsonUtil.IsPropertyToken(reader)) {
                            if (JsonUtil.IsPropertyName(reader, "goods_index")) {
                                goods_index = JsonUtil.GetValueInt(reader);
                            }
                            else if (JsonUtil.IsPropertyName(reader, "category")) {
                                category = JsonUtil.GetValueInt(reader);
                            }
                            else if (JsonUtil.IsPropertyName(reader, "price")) {
                                price = JsonUtil.GetValueInt(reader);
                            }
                            else if (JsonUtil.IsPropertyName(reader, "bonus_value")) {
                                bonus_value = JsonUtil.GetValueInt(reader);
                            }
                        }
                    }
				} else if (JsonUtil.IsPropertyName(reader, "buy_event_list")) {
					// Skips over this array's tokens until its end, without storing anything.
					while (reader.Read()) {
						if (JsonUtil.IsArrayEndToken(reader)) {
							break;
						}
					}
				} else if (JsonUtil.IsPropertyName(reader, "first_buy_event")) {
					FriendManager.instance.myData.isFirstBuy = JsonUtil.GetValueBoolean(reader);
					// The first-buy popup appears only once the reward tutorial step is cleared.
					if (FriendManager.instance.myData.isFirstBuy && FriendManager.instance.CheckTutorialCleared(TUTORIAL_STEP.TUTORIAL_REWARD)) {
						ShowFirstBuy();
					}
                } else if (JsonUtil.IsPropertyName(reader, "luckybox")) {
                    showLuckbox_ = JsonUtil.GetValueBoolean(reader);
                } else if (JsonUtil.IsPropertyName(reader, "gacha_bonus_list")) {
					// This parser writes only `bonus_coin`, so it adds to entries created by the
					// bonus and discount lists without replacing their price or bonus.
					while (reader.Read()) {
						if (JsonUtil.IsArrayEndToken(reader)) {
							break;
						}
						
						if (JsonUtil.IsObjectStartToken(reader)) {
							bonus_value = -1;
						}
						else if (JsonUtil.IsObjectEndToken(reader)) {
							ShopItemBonusData data = GetBonusData(goods_index, category, true);
							if (bonus_value != -1) {
								data.bonus_coin = bonus_value;
							}
						}
						else if (JsonUtil.IsPropertyToken(reader)) {
							if (JsonUtil.IsPropertyName(reader, "goods_index")) {
								goods_index = JsonUtil.GetValueInt(reader);
							}
							else if (JsonUtil.IsPropertyName(reader, "category")) {
								category = JsonUtil.GetValueInt(reader);
							}
							else if (JsonUtil.IsPropertyName(reader, "bonus_coin")) {
								// `bonus_coin` is read into the shared `bonus_value` temporary and
								// then copied to `data.bonus_coin` when the object ends.
								bonus_value = JsonUtil.GetValueInt(reader);
							}
						}
					}
                } else if (JsonUtil.IsPropertyName(reader, "shop_event_list")) {
                    if (eventTable_ == null) {
                        eventTable_ = new Dictionary<int, int>();
                    } else {
                        eventTable_.Clear();
                    }
                    int index;
                    while (reader.Read()) {
                        if (JsonUtil.IsArrayEndToken(reader)) {
                            break;
                        }

                        if (JsonUtil.IsObjectStartToken(reader)) {
                            bonus_value = -1;
                        }
                        else if (JsonUtil.IsObjectEndToken(reader)) {
                            // For example, category 4 and goods 7 give key 40007.
                            // `EnableEventItem` builds the same key from tab index and item id, so
                            // a category here means a tab number.
                            index = category * 10000 + goods_index;
                            if (!eventTable_.ContainsKey(index))
                            {
                                eventTable_.Add(index, goods_index);
                            }
                            else
                            {
                                eventTable_[index] = goods_index;
                            }
                        }
                        else if (JsonUtil.IsPropertyToken(reader)) {
                            if (JsonUtil.IsPropertyName(reader, "goods_index")) {
                                goods_index = JsonUtil.GetValueInt(reader);
                            }
                            else if (JsonUtil.IsPropertyName(reader, "category")) {
                                category = JsonUtil.GetValueInt(reader);
                            }
                        }
                    }
                }
			}

		// The tab opens only after the whole reply is parsed, because `LoadTabData` needs both
		// finished tables.
		OpenTab(tabIdx_);

		CheckTutorial();
	}

	/// <summary>
	/// Looks up the combined key, for example category 2 and goods 15 give 20015. Keys stay
	/// distinct only while goods_index is below 10000. With `createIfEmpty` false, a missing key
	/// returns null.
	/// </summary>
	ShopItemBonusData GetBonusData(int goods_index, int category, bool createIfEmpty) {
		int index = category * 10000 + goods_index; // index: category(4)+number(5)
		if (bonusTable_.ContainsKey(index) == true) {
			return bonusTable_[index];
		} 

		if (createIfEmpty == true) {
			ShopItemBonusData data = new ShopItemBonusData();
			bonusTable_.Add(index, data);
			return data;
		}

		return null;
	}

	void OpenTab(int tabIdx) {
        // The marker starts hidden and is shown again below only when the content is wider than
        // the clip area.
        listEndObject.SetActive(false);
        for (int i = 0; i < checkBoxes.Length; ++i) {
			// Tabs are 1-based, so opening tab 3 checks only `checkBoxes[2]`.
			checkBoxes[i].isChecked = (i + 1 == tabIdx);
		}

		this.itemList_.Clear();
        TextAsset textAsset = AssetBundleLoader.Load("text/data/shopItemList.txt", typeof(TextAsset)) as TextAsset;
		StringDictionary strDic = new StringDictionary("shopItemList.txt");
		LitJson.JsonReader reader = new LitJson.JsonReader(textAsset.text);
		while (reader.Read()) {
			if (reader.Token == LitJson.JsonToken.PropertyName && JsonUtil.IsPropertyName(reader, "tab")) {
				// Scans `tab` properties until the one matching `tabIdx`. `LoadTabData` returns
				// false when it stops at an appstore-priced item, and scanning then carries on
				// from that point.
				if (tabIdx == JsonUtil.GetValueInt(reader)) {
					if (true == LoadTabData(reader, strDic)) {
						break;
					}
				}
			}
		}

		UIGrid grid = this.GetComponent<UIGrid>();
		// Existing slots are removed before new ones are built, so switching tabs never leaves
		// stale slots behind.
		grid.ClearImmediate();
		for (int i = 0; i < itemList_.Count; ++i) {
			GameObject item = GameObject.Instantiate(prefab) as GameObject;
			item.transform.parent = this.transform;

			ShopItemSlot slot = item.GetComponent<ShopItemSlot>();

			Vector3 pos = Vector3.zero;
			// Lays out slots left to right one cell apart. `repositionNow` below lets the grid
			// finalise the positions.
			pos.x = grid.cellWidth * i;
			item.transform.localPosition = pos;
			item.transform.localScale = Vector3.one;
			
			slot.SetData(this.itemList_[i]);

            if (tabIdx == 4)
            {
                // The price of item 7 on tab 4 is not fixed. It is looked up per next max-life
                // level from a separate table.
                if (itemList_[i].id == 7)
                {
                    TextAsset textAsset2 = AssetBundleLoader.Load("text/data/TB_M_MAX_LIFE_PRICE.txt", typeof(TextAsset)) as TextAsset;
                    if (textAsset2 != null)
                    {
                        Dictionary<int, int> priceByLife = new Dictionary<int, int>();
                        int price = 0;
                        int life = 0;
                        reader = new LitJson.JsonReader(textAsset2.text);
                        while (reader.Read())
                        {
                            if (JsonUtil.IsObjectEndToken(reader))
                            {
                                // Each object end stores the most recent count and cost. A
                                // repeated count makes `Dictionary.Add` throw.
                                priceByLife.Add(life, price);
                            }
                            if (reader.Token == LitJson.JsonToken.PropertyName)
                            {
                                if (JsonUtil.IsPropertyName(reader, "count"))
                                {
                                    life = JsonUtil.GetValueInt(reader);
                                }
                                if (JsonUtil.IsPropertyName(reader, "cost"))
                                {
                                    price = JsonUtil.GetValueInt(reader);
                                }
                            }
                        }
                        // With max_life 5 this reads the cost for count 6. A missing count means
                        // no further upgrade exists, so that slot is destroyed.
                        int nextMaxLife = TimerManager.instance.max_life + 1;
                        if (priceByLife.ContainsKey(nextMaxLife))
                        {
                            slot.priceLabel.text = priceByLife[nextMaxLife].ToString();
                        }
                        else
                        {
                            NGUITools.Destroy(item);
                            continue;
                        }
                    }
                }
            }
        }
		grid.repositionNow = true;
        UIDraggablePanel draggablePanle = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
        // Resets the scroll position so a new tab always starts at its first item.
        draggablePanle.ResetPosition();

		this.friendPointObject.SetActive(tabIdx != 6);
		// Tab 6 shows the honor-point balance in place of the friend-point balance.
		this.honorPointObject.SetActive(tabIdx == 6);

        // set last item position
        float width = itemList_.Count * mUIGrid.cellWidth;
        // Here only clipRange.z is compared, while `FixedUpdate` compares against x + z. The
        // marker sits right after the last cell, for example at x = 500 for 5 cells of 100.
        if (mUIPanel.clipRange.z < width)
        {
            listEndObject.SetActive(true);
            Vector3 pos = listEndObject.transform.localPosition;
            pos.x = width;
            listEndObject.transform.localPosition = pos;
        }
        else
        {
            Vector3 pos = listEndObject.transform.localPosition;
            pos.x = 0;
            listEndObject.transform.localPosition = pos;
        }

        // Only opening tab 5 is logged.
        if (tabIdx == 5) {
            NMLog.ShopView();
        }
	}

	/// <summary>
	/// Reads item objects until the end of the tab's array and returns true. It returns false at
	/// the first appstore-priced item. One `itemData` is filled throughout, and only slot type,
	/// character id, hidden and event flags reset per object, so other absent fields keep the
	/// previous item's values.
	/// </summary>
	bool LoadTabData(LitJson.JsonReader reader, StringDictionary strDic) {
		ShopItemData itemData = new ShopItemData();
		SHOP_SLOT_TYPE slotType = SHOP_SLOT_TYPE.NONE;
		int characterId = 0;
		bool hidden = false;
		bool appstoreItem = false;
		
		while (reader.Read()) {
			if (reader.Token == LitJson.JsonToken.ObjectStart) {
				slotType = SHOP_SLOT_TYPE.NONE;
				characterId = 0;
				hidden = false;
				itemData.eventItem = false;
			}
			else if (reader.Token == LitJson.JsonToken.ObjectEnd) {
				if (itemData.priceType == ITEM_PRICE_TYPE.APPSTORE) {
					// Ends this tab's item list at the first appstore-priced item, because the
					// caller then resumes its search.
					return false;
				}
				if (hidden == true) continue;

				// Filters are applied in order: hidden items, character cards under the WHITE_WALL
				// lobby, LuckBox unless the server enabled it, then event items with no server
				// entry.
				if (FriendManager.instance.lobbyBg == LobbyBg.WHITE_WALL && slotType == SHOP_SLOT_TYPE.CHAR_CARD) continue; // if WHITE WALL can't equip CHAR_CARD

				if (itemData.id == ShopItemId.LuckBox && showLuckbox_ == false) continue;

				// `tabIdx` must be set before `EnableEventItem`, which builds its key from it.
				itemData.tabIdx = this.tabIdx_;
				if (!EnableEventItem(itemData)) continue; // event item

				// set bonus value
				ShopItemBonusData bonus = GetBonusData(itemData.id, itemData.tabIdx, false);
				// Reset first so an item with no server entry shows no discount left over from the
				// previous item.
				itemData.discounted_price = 0;
				if (null != bonus) {
                    itemData.bonus_value = bonus.bonus_value;
					itemData.discounted_price = bonus.price;
					itemData.bonus_coin = bonus.bonus_coin;
				}

				// push back
				itemData.slotType = slotType;
				itemData.characterId = characterId;
				this.itemList_.Add(itemData);
			}   // object end
			else if (reader.Token == LitJson.JsonToken.ArrayEnd) {
				break;
			}
			else if (reader.Token == LitJson.JsonToken.PropertyName) {
				if (JsonUtil.IsPropertyName(reader, "id")) {
					itemData.id = JsonUtil.GetValueInt(reader);
				}
				else if (JsonUtil.IsPropertyName(reader, "name")) {
					itemData.name = strDic.Get(JsonUtil.GetValue(reader));
				}
				else if (JsonUtil.IsPropertyName(reader, "desc")) {
					// The localised description is a format string, and `{0}` receives the maximum
					// mob grade.
					itemData.desc = string.Format(strDic.Get(JsonUtil.GetValue(reader)), UnlockManager.getMobGradeMax());
				}
				else if (JsonUtil.IsPropertyName(reader, "icon")) {
					itemData.icon = JsonUtil.GetValue(reader);
				}
				else if (JsonUtil.IsPropertyName(reader, "price")) {
					itemData.price = JsonUtil.GetValueInt(reader);
				}
				else if (JsonUtil.IsPropertyName(reader, "pricetype")) {
					itemData.priceType = (ITEM_PRICE_TYPE)JsonUtil.GetValueInt(reader);
				}
				else if (JsonUtil.IsPropertyName(reader, "itemid")) {
					itemData.itemid = JsonUtil.GetValue(reader);
				}
                else if (JsonUtil.IsPropertyName(reader, "bonus_value"))
                {
                    itemData.bonus_value = JsonUtil.GetValueInt(reader);
                }
				else if (JsonUtil.IsPropertyName(reader, "slot_type")) {
					slotType = (SHOP_SLOT_TYPE)JsonUtil.GetValueInt(reader);
				}
				else if (JsonUtil.IsPropertyName(reader, "character_id")) {
					characterId = JsonUtil.GetValueInt(reader);
				}
				else if (JsonUtil.IsPropertyName(reader, "hidden")) {
					hidden = JsonUtil.GetValueBoolean(reader);
				}
                else if (JsonUtil.IsPropertyName(reader, "event"))
                {
                    itemData.eventItem = JsonUtil.GetValueBoolean(reader);
                }
			}
		}

		return true;
	}

	void ShowGiftFriendList(ShopItemData data) {
		// Remembers the item being gifted so `ClickGift` can name it in its confirmation.
		this.giftData_ = data;
		this.giftFriendListCamera.gameObject.SetActive(true);
	}

	void ClickGift(UserData userData) {
		giftUserId_ = userData.userid;
		// Confirming the popup calls `SendGift` by name.
		PopupUI.instance.ShowOkCancel(string.Format(Localization.Localize("SHOP11"), userData.data.nickName, giftData_.name), gameObject, "SendGift");
	}

	void SendGift() {
		this.giftFriendListCamera.gameObject.SetActive(false);
	}

	void onSuccessBillingStart(string text) {
		string tid = string.Empty;
		bool block_message = false;
		
		LitJson.JsonReader reader = new LitJson.JsonReader(text);
		while (reader.Read()) {
			if (JsonUtil.IsPropertyToken(reader)) {
				if (JsonUtil.IsPropertyName(reader, "tid")) { 			
					tid = JsonUtil.GetValue(reader);
				}
				else if (JsonUtil.IsPropertyName(reader, "block-message?")) { 			
					block_message = JsonUtil.GetValueBoolean(reader);
				}
			}
		}

		// Stores the server's message-block flag on the gift recipient, if that user is known
		// locally.
		UserData userData = FriendManager.instance.FindUserData(this.giftUserId_);
		if (userData != null) {
			userData.message_blocked = block_message;
		}

		ProgressUI.instance.Show();
	}

	/// <summary>
	/// Searches the `detail` array for an item by `itemid`, copying fields into `data` as it reads
	/// them. It returns true at the first matching object that is not appstore-priced, and false
	/// otherwise. Fields absent from an object keep earlier objects' values.
	/// </summary>
	public static bool GetItemData(string itemId, ref ShopItemData data) {
        TextAsset textAsset = AssetBundleLoader.Load("text/data/shopItemList.txt", typeof(TextAsset)) as TextAsset;
		StringDictionary strDic = new StringDictionary("shopItemList.txt");
		LitJson.JsonReader reader = new LitJson.JsonReader(textAsset.text);
		while (reader.Read()) {
			if (reader.Token == LitJson.JsonToken.PropertyName && JsonUtil.IsPropertyName(reader, "detail")) {
				while (reader.Read()) {
					if (JsonUtil.IsArrayEndToken(reader)) {
						break;
					}
					if (JsonUtil.IsObjectEndToken(reader)) {
						if (data.itemid != itemId) continue;

						if (data.priceType == ITEM_PRICE_TYPE.APPSTORE) continue;

						return true;
					}

					if (JsonUtil.IsPropertyToken(reader)) {
						if (JsonUtil.IsPropertyName(reader, "price")) {
							data.price = JsonUtil.GetValueInt(reader);
						}
						else if (JsonUtil.IsPropertyName(reader, "pricetype")) {
							data.priceType = (ITEM_PRICE_TYPE)JsonUtil.GetValueInt(reader);
						}
						else if (JsonUtil.IsPropertyName(reader, "itemid")) {
							data.itemid = JsonUtil.GetValue(reader);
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

	void ShowFirstBuy() {
		LobbyMain.instance.shopBuyEvent.ShowFirstBuy();
	}

	void OnBuyKey() {
		this.tabIdx_ = -1;
		// Forces tab 4 to reload even if it is already open, because resetting `tabIdx_` to -1
		// defeats `ClickTab`'s same-tab check.
		ClickTab((SHOP_TAB)4);
	}

	void onTutorialGachaResult(string text) {
		LitJson.JsonReader reader = new LitJson.JsonReader(text);
			CharacterData newCharacter = new CharacterData();
			while (reader.Read()) {
				// Reads the character fields that follow until an array end, then adds the new
				// character and shows it as a gacha result before the next tutorial step starts.
				if (JsonUtil.IsPropertyName(reader, "character")) {
					while (reader.Read()) {
						if (JsonUtil.IsArrayEndToken(reader)) {
							break;
						}
						
						if (JsonUtil.IsPropertyName(reader, "lv")) {
							newCharacter.level = JsonUtil.GetValueInt(reader);
						}
						else if (JsonUtil.IsPropertyName(reader, "exp")) {
							newCharacter.exp = JsonUtil.GetValueInt(reader);
						}
						else if (JsonUtil.IsPropertyName(reader, "enchant_pnt")) {
							newCharacter.enchant_pnt = JsonUtil.GetValueInt(reader);
						}		
						else if (JsonUtil.IsPropertyName(reader, "ctype")) {
							newCharacter.character = JsonUtil.GetValueInt(reader);
						}	
						else if (JsonUtil.IsPropertyName(reader, "csn")) {
							newCharacter.csn = JsonUtil.GetValueInt(reader);
						}	
						else if (JsonUtil.IsPropertyName(reader, "enchant_lv")) {
							newCharacter.enchant_lv = JsonUtil.GetValueInt(reader);
						}	
					}
				}
			}

            FriendManager.instance.AddMyCharacter(newCharacter);

            RewardCharacterUI.ShowGachaResult(new int[]{ newCharacter.character }, false);

			TutorialUI.Show(2805, this.gameObject);
	}

	void OnStepStart(TutorialData data) {
		Debug.Log("ShopItemList OnStepStart : " + data.step);
		switch (data.step) {
		case 401:
			TutorialUI.OnDim(true);

			// highlight first item
			Vector3 from = this.mUIGrid.GetItem(0).transform.FindChild("Default").FindChild("BgSprite").position;
			TutorialUI.OnCutout0(true, new Vector3(240, 340, 0), from, "Black_16by16");

			break;
		case 402:
			TutorialUI.instance.EnableCollision(true);

			// click gatcha
			this.mUIGrid.GetItem(0).SendMessage("BuyGacha", SendMessageOptions.DontRequireReceiver);
			break;
		case 403:
			TutorialUI.OnDim(true);

			TutorialUI.instance.arrow.transform.position = this.backButton.transform.position;
			Vector3 buttonPos = TutorialUI.instance.arrow.transform.localPosition;
			// Pulls the arrow 2 units toward the camera in local z so it draws in front of the
			// back button.
			buttonPos.z -= 2;
			TutorialUI.instance.arrow.transform.localPosition = buttonPos;

			TutorialUI.OnCutout0(true, new Vector3(44, 50, 0), this.backButton.transform.position, "ico_back");
			break;
		}
	}
	
	void OnStepEnd(TutorialData data) {
		Debug.Log("ShopItemList OnStepEnd : " + data.step);
		switch (data.step) {
		case 403:
			// Finishing step 403 leaves the shop for the previous scene.
			LobbySceneBase.instance.SwitchToPrevScene();
			break;
		}
	}

	void CheckTutorial() {
		// Starts tutorial 400 only when the generic tutorial is unfinished, the shop scene is
		// current and the gacha step is not cleared. It runs after the tab is built, so steps 401
		// and 402 find a first item.
		if (FriendManager.instance.IsGenericTutorialCleared() == false && LobbySceneBase.IsCurrentScene(LobbyScene.Shop) &&
		    FriendManager.instance.CheckTutorialCleared(TUTORIAL_STEP.GATCHA) == false) {
			TutorialUI.Show(400, this.gameObject);
		}
	}

    bool EnableEventItem(ShopItemData itemData)
    {
        if (itemData.eventItem)
        {
            // Event items stay hidden until server event data exists, and non-event items always
            // pass.
            if (eventTable_ == null)
            {
                return false;
            }
            int index = itemData.tabIdx * 10000 + itemData.id;
            if (eventTable_.ContainsKey(index))
            {
                return true;
            }
            return false;
        }
        // not event item
        return true;
    }
}
