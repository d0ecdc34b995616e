/*
 * Drives one shop entry. SetData stores a ShopItemData, and UpdateUI lays out the slot variant,
 * price, discount, bonus and icon from it. A purchase starts in Buy, which checks the cached
 * balance and opens a confirmation popup that is given this GameObject and the name of BuyGacha,
 * BuyLuckbox or BuyItem as its callback. Those methods send a server request whose reply comes
 * back by method name to the onSuccess or onFail handlers. The handlers parse the JSON reply,
 * write balances and new characters or items into FriendManager and TimerManager, show a reward
 * popup and dispatch UI_UPDATE. Items with a store itemid go through billingstart and the IAP
 * plugin instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class ShopItemSlot : MonoBehaviour
{
    public UISprite uiSpriteButtonBg;
    public UILabel nameLabel;
    public UILabel descLabel;
    public UILabel priceLabel;
    public UILabel currencyLabel;
    public GameObject[] discount;
    public GameObject[] priceTypeObjs;
    public UITexture iconTexture;
    public UISprite giftSprite;

    public UILabel bonusLabel;

    public GameObject[] slotTypeObj;
    public UISprite disableSprite;

    /// <summary>
    /// A gacha result holding exactly this many characters is shown with RepeatGachaResultUI
    /// instead of the single-result popup.
    /// </summary>
    static int REPEAT_GACHA_COUNT = 11;

    /// <summary>
    /// Set only by SetData, and every other method reads it, so SetData must run before UpdateUI or
    /// any purchase handler.
    /// </summary>
    private ShopItemData data_;
    public void SetData(ShopItemData itemData)
    {
        data_ = itemData;

        UpdateUI();
    }

    void UpdateUI()
    {
        // Exactly one variant object stays active: the one whose index equals the slot type's enum
        // value.
        for (int i = 0; i < slotTypeObj.Length; i++)
        {
            if (i == (int)data_.slotType)
            {
                slotTypeObj[i].SetActive(true);
            }
            else
            {
                slotTypeObj[i].SetActive(false);
            }
        }

        // nameLabel is replaced with the first UILabel under the active variant, so each variant
        // supplies its own name label.
        nameLabel = slotTypeObj[(int)data_.slotType].GetComponentInChildren<UILabel>();
        nameLabel.text = data_.name;
        descLabel.text = data_.desc;

        giftSprite.gameObject.SetActive(data_.isGift);

        if (data_.priceType == ITEM_PRICE_TYPE.FREE)
        {
            // Free items show a localized label centred at x = 0 instead of a number.
            priceLabel.text = Localization.instance.Get("SHOP_CN1");
            priceLabel.pivot = UIWidget.Pivot.Center;
            CommonUtil.SetLocalPositionX(priceLabel.gameObject, 0);
        }
        else if (data_.priceType == ITEM_PRICE_TYPE.APPSTORE || data_.priceType == ITEM_PRICE_TYPE.GOOGLEPLAY)
        {
            // Store prices come from the IAP plugin's product details, which carry the localized
            // price string and currency.
            IAPSkuDetails details = Plugins.FenretosIAP.GetProductDetails(data_.itemid);
            if (details != null)
            {
                priceLabel.text = details.price;
                currencyLabel.text = details.localcurrency;
            }
            else
            {
                // Without product details the stored price is divided by 100 and shown with two
                // decimals, e.g. 499 becomes "4.99"; currencyLabel keeps its previous text.
                priceLabel.text = string.Format("{0,0:f2}", (data_.price * 0.01f));
            }
        }
        else
        {
            // Other price types show the plain amount formatted by CommonUtil.GetNumFromLanguage.
            priceLabel.text = CommonUtil.GetNumFromLanguage(data_.price);
        }

        if (data_.discounted_price > 0)
        {
            // The discount objects are addressed by index 1 and 2 below, so the array needs at
            // least three entries whenever a discount is set.
            for (int i = 0; i < discount.Length; i++)
            {
                discount[i].SetActive(true);
            }
            UILabel label = discount[1].GetComponentInChildren<UILabel>();


            // The second discount object's label shows the discounted price, while priceLabel
            // keeps the regular price.
            label.text = CommonUtil.GetNumFromLanguage(data_.discounted_price);

            Vector2 size = CommonUtil.CalculatePrintedSize(priceLabel);

            UISprite uiSprite = discount[2].GetComponentInChildren<UISprite>();
            // The third object's sprite is scaled in x to the printed width of the price text plus
            // 10, e.g. a 54-unit-wide price gives an x scale of 64.
            CommonUtil.SetLocalScaleX(uiSprite.gameObject, (size.x + 10f));
        }
        else
        {
            // Without a discount the price label moves to y = -2 and every discount object is
            // hidden.
            CommonUtil.SetLocalPositionY(priceLabel.gameObject, -2);

            for (int i = 0; i < discount.Length; i++)
            {
                discount[i].SetActive(false);
            }
        }

        if (data_.bonus_value > 0)
        {
            string label;
            if (IsExpBoost() == false)
            {
                // The format key is built from the tab, e.g. tabIdx 2 gives "SHOP15", and
                // bonus_value fills its first placeholder.
                label = string.Format(Localization.Localize("SHOP" + (13 + data_.tabIdx)), data_.bonus_value);
            }
            else
            {
                // On the experience-boost tab the bonus value is passed through
                // TimerManager.GetVeryShortKoreanTimeString and shown as a time string instead of
                // a number.
                label = string.Format(Localization.Localize("SHOP" + (13 + data_.tabIdx)), TimerManager.GetVeryShortKoreanTimeString(data_.bonus_value));
            }

            bonusLabel.text = label;

            // The label's parent is toggled, so the whole bonus badge is hidden when bonus_value
            // is zero or negative.
            bonusLabel.cachedTransform.parent.gameObject.SetActive(true);
        }
        else
        {
            bonusLabel.cachedTransform.parent.gameObject.SetActive(false);
        }

        for (int i = 0; i < priceTypeObjs.Length; ++i)
        {
            priceTypeObjs[i].SetActive(false);
        }
        // priceTypeObjs is indexed by the price type's enum value minus one, so enum value 1
        // selects element 0; only that element stays visible.
        priceTypeObjs[(int)data_.priceType - 1].SetActive(true);

        // The icon and its separate alpha texture are loaded from ui/shopItem/ by icon name, e.g.
        // icon "x" loads x.png and x_alpha.png.
        Texture tex = AssetBundleLoader.Load("ui/shopItem/" + data_.icon + ".png", typeof(Texture)) as Texture;
        iconTexture.mainTexture = tex;
        iconTexture.alphaTexture = (AssetBundleLoader.Load("ui/shopItem/" + data_.icon + "_alpha.png", typeof(Texture)) as Texture);
        if (tex != null)
        {
            // The widget is scaled to the texture's pixel size, e.g. 128×96 gives localScale (128,
            // 96, 1); a missing texture leaves the scale unchanged.
            iconTexture.transform.localScale = new Vector3(tex.width, tex.height, 1);
        }
    }

    void Buy()
    {
        // Gift items branch to ClickGift. Other items are checked against the balance first, and a
        // failing check goes straight to ShowErrorPopup with no confirmation popup.
        PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb("Store/ClickBuy");

        if (data_.isGift == false)
        {
            if (CheckPrice() == true)
            {
                // Character gacha, the lucky box, items with characterId 0 and character items
                // each get their own confirmation. Each one names a method on this GameObject to
                // run when confirmed.
                if (IsCharacterGacha() == true)
                {
                    PopupUI.instance.ShowOkCancel(string.Format(Localization.Localize("SHOP7"), data_.name), gameObject, "BuyGacha");
                }
                else if(data_.characterId == 0)
                {
                    if (data_.id == ShopItemId.LuckBox)
                    {
                        PopupUI.instance.ShowOkCancel(string.Format(Localization.Localize("SHOP7"), data_.name), gameObject, "BuyLuckbox");
                    }
                    else
                    {
                        // Free items use a different confirmation text but still end in BuyItem.
                        if (data_.priceType == ITEM_PRICE_TYPE.FREE)
                        {
                            PopupUI.instance.ShowOkCancel(string.Format(Localization.Localize("SHOP_CN2"), data_.name), gameObject, "BuyItem");
                        }
                        else
                        {
                            PopupUI.instance.ShowOkCancel(string.Format(Localization.Localize("SHOP7"), data_.name), gameObject, "BuyItem");
                        }
                    }
                }
                else
                {
                    // Items tied to a character open CharacterBuyPopupUI for that character, which
                    // also routes confirmation to BuyItem.
                    CharacterBuyPopupUI.instance.Show(data_.characterId, Localization.Localize("SHOP22"), gameObject, "BuyItem");
                }
            }
            else
            {
                ShowErrorPopup();
            }
        }
        else
        {
            ClickGift();
        }
    }

    void ClickGift()
    {
        if (CheckPrice() == true)
        {
            // The parent receives ShowGiftFriendList with this item's data, and the gift flow
            // continues there.
            transform.parent.SendMessage("ShowGiftFriendList", data_);
        }
        else
        {
            ShowErrorPopup();
        }
    }

    void BuyGacha()
    {
        // Repeats the balance check made in Buy. On failure it also closes RewardCharacterUI
        // before showing the shortage popup.
        if (CheckPrice() == true)
        {
            BuyItem();
        }
        else
        {
            RewardCharacterUI.Close();
            ShowErrorPopup();
        }
    }

    void BuyItem()
    {
        // An empty itemid means the game server settles the purchase in in-game currency; a
        // non-empty itemid goes through store billing.
        if(string.IsNullOrEmpty(data_.itemid))
        {
            PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb("Store/BuyStart");
            if (IsHonor() == true)
            {
                // Honor-tab items are exchanged via exchangehonorpnt with the player's sid and the
                // item id as goods_index. Replies go to onSuccessChangeHonor and
                // onFailChangeHonor.
                string url = "exchangehonorpnt?sid=" + FriendManager.instance.myData.sid;
                url += "&goods_index=" + data_.id;

                WWWUtil.instance.Get(url, gameObject, "onSuccessChangeHonor", "onFailChangeHonor", true, false);
            }
            else
            {
                // Other items call buyitem with the tab as category and the item id as index, e.g.
                // tab 3, id 5 gives "buyitem?category=3&index=5".
                string url = "buyitem?category=" + data_.tabIdx;
                url += "&index=" + data_.id;

                WWWUtil.instance.Get(url, gameObject, "onSuccess", "onFail", true, false);
            }
        }
        else
        {
            PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb("Store/BillingStart");

            // Billing is started on the server with the sid, the store item id and the store type
            // reported by the IAP plugin; onSuccessBillingStart then opens the store purchase.
            string str = "billingstart?sid=";
            str += FriendManager.instance.myData.sid;
            str += "&itemid=" + data_.itemid;
            str += "&storetype=" + Plugins.FenretosIAP.GetStoreType();

            WWWUtil.instance.Get(str, gameObject, "onSuccessBillingStart", "onFailBillingStart", true, true);
        }
    }

    void BuyLuckbox()
    {
        // The lucky box request carries no parameters; the reply is handled by onSuccessLuckbox or
        // onFailLuckbox.
        string url = "buyluckybox";

        WWWUtil.instance.Get(url, gameObject, "onSuccessLuckbox", "onFailLuckbox", true, false);
    }

    /// <summary>
    /// Returns whether the player can afford the item using locally cached balances. The server's
    /// verdict still arrives separately in the onFail handlers.
    /// </summary>
    bool CheckPrice()
    {
        // Before the generic tutorial is cleared, balances are ignored, and the result is true
        // only while the gacha tutorial step is still open.
        if (FriendManager.instance.IsGenericTutorialCleared() == false)
        {
            return (FriendManager.instance.CheckTutorialCleared(TUTORIAL_STEP.GATCHA) == false);
        }

        // A nonzero discounted_price replaces the regular price, e.g. price 300 with
        // discounted_price 250 compares 250 against the balance.
        int price = data_.discounted_price;
        if(price == 0)
        {
            price = data_.price;
        }

        if(data_.priceType == ITEM_PRICE_TYPE.COIN)
        {
            return (price <= FriendManager.instance.myData.coin);
        }
        else if(data_.priceType == ITEM_PRICE_TYPE.CASH)
        {
            // Cash also passes when the cached cash is negative, the same state ShopMain shows as
            // "-".
            return (price <= FriendManager.instance.myData.cash || FriendManager.instance.myData.cash < 0);
        }
        else if(data_.priceType == ITEM_PRICE_TYPE.FRIENDPOINT)
        {
            return (price <= FriendManager.instance.myData.friendship);
        }
        else if (data_.priceType == ITEM_PRICE_TYPE.HONOR)
        {
            return (price <= FriendManager.instance.myData.honor);
        }

        // Free items, store-billed items and any other price type always pass.
        return true;
    }

    private void onSuccessLuckbox(string param)
    {
        JsonReader reader = new JsonReader(param);

        // Reward slots in order: add_pnt, add_cash, add_life, add_coin.
        int[] rewards = new int[4];
        REWARD_TYPE type = REWARD_TYPE.NONE;

        while (reader.Read())
        {
            if (reader.Token == JsonToken.PropertyName)
            {
                if (JsonUtil.IsPropertyName(reader, "coin") == true)
                {
                    // The reply's coin value overwrites the cached coin balance rather than adding
                    // to it.
                    FriendManager.instance.myData.coin = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "msg_type") == true)
                {
                    type = (REWARD_TYPE)JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "add_pnt") == true)
                {
                    rewards[0] = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "add_cash") == true)
                {
                    rewards[1] = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "add_life") == true)
                {
                    rewards[2] = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "add_coin") == true)
                {
                    rewards[3] = JsonUtil.GetValueInt(reader);
                }
            }
        }

        int value = 0;
        // Only the first nonzero reward in slot order is shown, e.g. add_cash 50 and add_coin 100
        // give 50; if all are zero the value is 0.
        for (int i = 0; i < rewards.Length; ++i)
        {
            if (rewards[i] != 0)
            {
                value = rewards[i];
                break;
            }
        }

        // msg_type, cast to REWARD_TYPE, decides which reward kind the popup shows.
        RewardItemUI.ShowItemId(type, value, Localization.Localize("REWARDNAME10_1"));

        EventManager.Instance.dispatchEvent(new CustomEventObj(CustomEventObj.UI_UPDATE));
    }

    private void onSuccess(string param)
    {
        // Captured before parsing, because the max_life key below overwrites
        // TimerManager.instance.max_life and the check near the end needs the old value.
        float prevMaxLife = TimerManager.instance.max_life;

        PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb("Store/BuySucceed");

        List<int> char_list = new List<int>();
        List<int> char_csn_list = new List<int>();
        List<int> item_list = new List<int>();
        List<long> item_isn_list = new List<long>();

        long now = 0;
        long next_life_decrement_time = 0;
        long booster_end_time = 0;

        bool is_reset_life = false;

        // The reader visits every token, so keys are matched at any nesting depth unless a helper
        // such as ParseGachaList has already consumed them.
        JsonReader reader = new JsonReader(param);
        while (reader.Read())
        {
            if (reader.Token == JsonToken.PropertyName)
            {
                if (JsonUtil.IsPropertyName(reader, "gacha_list") == true)
                {
                    ParseGachaList(reader, char_list, char_csn_list, item_list, item_isn_list);
                }
                else if (JsonUtil.IsPropertyName(reader, "exp_booster_end_dt") == true)
                {
                    booster_end_time = JsonUtil.GetValueLong(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "coin") == true)
                {
                    FriendManager.instance.myData.coin = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "cash") == true)
                {
                    FriendManager.instance.myData.cash = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "life") == true)
                {
                    FriendManager.instance.myData.life = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "max_life") == true)
                {
                    TimerManager.instance.max_life = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "friendship_pnt") == true)
                {
                    FriendManager.instance.myData.friendship = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "now") == true)
                {
                    now = JsonUtil.GetValueLong(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "charge_dt") == true)
                {
                    // charge_dt marks that the life timer must be rebuilt. The rebuild waits until
                    // after the loop so it can use now whatever the key order.
                    is_reset_life = true;
                    next_life_decrement_time = JsonUtil.GetValueLong(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "mission_list") == true)
                {
                    MissionManager.UpdateMissionList(reader, true, true);
                }
                else if (JsonUtil.IsPropertyName(reader, "total_coin") == true)
                {
                    // total_coin is reported straight to the cumulative gold leaderboard.
                    Plugins.GameCenter.ReportScore(PluginsGameCenter.eLeaderBoardID.CumulativeGold, JsonUtil.GetValueInt(reader));
                }
            }
        }

        if (is_reset_life == true)
        {
            TimerManager.instance.SetupLifeChargeTimer(now, next_life_decrement_time);
        }

        if (booster_end_time > 0)
        {
            // A positive booster end time starts the experience booster relative to the server's
            // now, and the purchase is logged with the item id and price.
            TimerManager.instance.expBoosterData.Setup(now, booster_end_time);

            NMLog.BuyBooster(data_.id, data_.price);
        }

        if (char_list.Count != 0)
        {
            // Character-card slots show the bought card, and exactly REPEAT_GACHA_COUNT characters
            // show the repeat result. Other results show the gacha result, whose second argument
            // is false only for friend-point purchases.
            if (data_.slotType == SHOP_SLOT_TYPE.CHAR_CARD)
            {
                RewardCharacterUI.ShowCharacterBuy(char_list.ToArray(), data_.name, data_.desc);
            }
            else if (char_list.Count == REPEAT_GACHA_COUNT)
            {
                RepeatGachaResultUI.Show(char_list.ToArray());
            }
            else
            {
                if (data_.priceType == ITEM_PRICE_TYPE.FRIENDPOINT)
                {
                    RewardCharacterUI.ShowGachaResult(char_list.ToArray(), false);
                }
                else
                {
                    RewardCharacterUI.ShowGachaResult(char_list.ToArray(), true);
                }
            }

            // Only the first character's csn and type are logged.
            NMLog.BuyChar(char_csn_list[0], char_list[0], data_.price, data_.priceType);
        }
        else if (item_list.Count != 0)
        {
            // Item results are shown as equipment, and only the first item is logged.
            RewardItemUI.ShowEquipment(item_list.ToArray(), data_.name);

            NMLog.BuyItem(item_isn_list[0], item_list[0], data_.price, data_.priceType);
        }
        else
        {
            // Purchases that return no character or item use the generic bought popup with this
            // slot's icon; tabs 3 and 4 also log the coin or life purchase.
            RewardItemUI.Show(Localization.Localize("SHOP8"), iconTexture.mainTexture, iconTexture.alphaTexture, data_.name);
            AudioManager.PlaySFX("item_buy", 0f);

            if (data_.tabIdx == 3)  // 골드
            {
                NMLog.BuyCoin(data_.id, data_.price);
            }
            else if (data_.tabIdx == 4) // 생명
            {
                NMLog.BuyLife(data_.id, data_.price, data_.priceType);
            }
        }

        EventManager.Instance.dispatchEvent(new CustomEventObj(CustomEventObj.UI_UPDATE));

        // Runs after parsing so the shown extend price uses the new max_life.
        UpdateExtendKeyPrice();

        // UI_SHOP_BUY_KEY fires only for a tab-4 purchase that raised max_life from exactly 11 to
        // 12.
        if (data_.tabIdx == 4 && prevMaxLife == 11f && TimerManager.instance.max_life == 12)
        {
            EventManager.Instance.dispatchEvent(new CustomEventObj(CustomEventObj.UI_SHOP_BUY_KEY));
        }

        // The first successful purchase while the gacha tutorial step is open reports that step as
        // finished.
        if (FriendManager.instance.CheckTutorialCleared(TUTORIAL_STEP.GATCHA) == false)
        {
            FriendManager.instance.SendTutorialEnd(TUTORIAL_STEP.GATCHA, null, null);
            
            NMLog.TutorialFlow(11); // gacha
        }
    }

    void UpdateExtendKeyPrice()
    {
        // Applies only to tab 4 item 7. It loads TB_M_MAX_LIFE_PRICE.txt, builds a count-to-cost
        // map and shows the cost for max_life + 1, e.g. max_life 12 shows the cost stored for
        // count 13. If the file or that entry is missing, the label keeps its text.
        if (data_.tabIdx == 4 && data_.id == 7)
        {
            TextAsset asset = AssetBundleLoader.Load("text/data/TB_M_MAX_LIFE_PRICE.txt", typeof(TextAsset)) as TextAsset;

            if (asset != null)
            {
                Dictionary<int, int> prices = new Dictionary<int, int>();
                int price = 0;
                int count = 0;

                JsonReader reader = new JsonReader(asset.text);
                while (reader.Read())
                {
                    // Each object end stores the last count and cost read. Count values must be
                    // unique, because Dictionary.Add throws on a repeated key.
                    if (JsonUtil.IsObjectEndToken(reader) == true)
                    {
                        prices.Add(count, price);
                    }
                    if (reader.Token == JsonToken.PropertyName)
                    {
                        if (JsonUtil.IsPropertyName(reader, "count") == true)
                        {
                            count = JsonUtil.GetValueInt(reader);
                        }

                        if (JsonUtil.IsPropertyName(reader, "cost") == true)
                        {
                            price = JsonUtil.GetValueInt(reader);
                        }
                    }
                }

                int maxLife = TimerManager.instance.max_life + 1;
                if (prices.ContainsKey(maxLife) == true)
                {
                    priceLabel.text = prices[maxLife].ToString();
                }
            }
        }
    }

    void onSuccessBillingStart(string text)
    {
        PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb("Store/BillingSucceed");

        string tid = string.Empty;
        string strMac = string.Empty;
        int amount = 0;

        // Reads tid from the server's billing reply; after a progress indicator is shown, tid and
        // this item's data start the store purchase through the IAP plugin.
        JsonReader reader = new JsonReader(text);
        while (reader.Read())
        {
            if (JsonUtil.IsPropertyToken(reader) == true)
            {
                if (JsonUtil.IsPropertyName(reader, "tid") == true)
                {
                    tid = JsonUtil.GetValue(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "strMac") == true)
                {
                    strMac = JsonUtil.GetValue(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "amount") == true)
                {
                    amount = JsonUtil.GetValueInt(reader);
                }
            }
        }

        ProgressUI.instance.Show();

        PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb("Store/BillingPurchaseStart");

        Plugins.FenretosIAP.Purchase(tid, data_);
    }

    void onFailBillingStart(string error)
    {
        PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb("Store/BillingFailed");

        // Any billing-start error shows the same single OK popup.
        PopupUI.instance.ShowOk(Localization.Localize("ERROR21"), null, string.Empty);
    }

    /// <summary>
    /// Reads the gacha_list array. An entry holding a nested character or item object is read by
    /// AddCharacter or AddItem, appended, and ends this method at once. Flat entries build a
    /// level-1 character from ctype and csn at each object end, and isNew, ctype and csn keep their
    /// values from earlier entries.
    /// </summary>
    void ParseGachaList(JsonReader reader, List<int> character_list, List<int> character_csn_list, List<int> item_list, List<long> item_isn_list)
    {
        bool isNew = false;
        int grade = 0;

        int char_id = 0;
        int char_csn = 0;

        int item_id = 0;

        while (reader.Read())
        {
            if (JsonUtil.IsArrayEndToken(reader) == true) // 어레이 탈출.
            {
                break;
            }
            else if (JsonUtil.IsPropertyToken(reader) == true)
            {
                if (JsonUtil.IsPropertyName(reader, "character") == true)
                {
                    AddCharacter(reader, out char_id, out char_csn);

                    character_list.Add(char_id);
                    character_csn_list.Add(char_csn);
                    break;
                }
                else if (JsonUtil.IsPropertyName(reader, "item") == true)
                {
                    long item_isn;
                    AddItem(reader, out item_id, out item_isn);

                    item_list.Add(item_id);
                    item_isn_list.Add(item_isn);
                    break;
                }
                else if (JsonUtil.IsPropertyName(reader, "new") == true)
                {
                    isNew = JsonUtil.GetValueBoolean(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "grade") == true)
                {
                    grade = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "ctype") == true)
                {
                    char_id = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "csn") == true)
                {
                    char_csn = JsonUtil.GetValueInt(reader);
                }
            }
            else if (JsonUtil.IsObjectEndToken(reader) == true)
            {
                // Each closed flat entry adds a level-1 character to FriendManager and to both
                // lists, and a true "new" flag marks it in the character history.
                CharacterData data = new CharacterData();
                data.level = 1;
                data.character = char_id;
                data.csn = char_csn;

                if (isNew == true)
                {
                    CharacterDataManager.SetHistoryNew(data.character, true);
                }

                FriendManager.instance.AddMyCharacter(data);

                character_list.Add(data.character);
                character_csn_list.Add(data.csn);
            }
        }
    }

    /// <summary>
    /// Reads one character object up to its end, adds it to FriendManager at level 1 and returns
    /// its ctype and csn; new_char_hist marks it new in the history.
    /// </summary>
    void AddCharacter(JsonReader reader, out int character, out int csn)
    {
        CharacterData data = new CharacterData();
        data.level = 1;

        bool isNew = false;
        while (reader.Read())
        {
            // character	{csn:{ctype}}	캐릭터별 비밀카드 정보
            //   csn - 카드번호
            //   ctype - new character type
            if (reader.Token == JsonToken.ObjectEnd)
            {
                if (isNew == true)
                {
                    CharacterDataManager.SetHistoryNew(data.character, true);
                }

                FriendManager.instance.AddMyCharacter(data);

                break;
            }
            else if (reader.Token == JsonToken.PropertyName)
            {
                if (JsonUtil.IsPropertyName(reader, "csn") == true)
                {
                    data.csn = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "ctype") == true)
                {
                    data.character = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "new_char_hist") == true)
                {
                    isNew = JsonUtil.GetValueBoolean(reader);
                }
            }
        }

        character = data.character;
        csn = data.csn;
    }

    /// <summary>
    /// Reads one item object up to its end and adds it to the inventory by isn and item_id. Both
    /// start at 0, so a missing key yields 0.
    /// </summary>
    void AddItem(JsonReader reader, out int item_id, out long isn)
    {
        item_id = 0;
        isn = 0;

        while (reader.Read())
        {
            if (reader.Token == JsonToken.ObjectEnd)
            {
                // The inventory entry is added only once the object closes, after both keys may
                // have been read.
                FriendManager.instance.AddInventory(isn, item_id);

                break;
            }
            else if (reader.Token == JsonToken.PropertyName)
            {
                if (JsonUtil.IsPropertyName(reader, "isn") == true)
                {
                    isn = JsonUtil.GetValueLong(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "item_id") == true)
                {
                    item_id = JsonUtil.GetValueInt(reader);
                }
            }
        }
    }

    void onFail(string error)
    {
        PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb("Store/BuyFailed");

        // Closes RewardCharacterUI before any error popup appears.
        RewardCharacterUI.Close();

        // Shortage codes reuse the local shortage popup, and slot shortages open popups pointing
        // to MoveToManage. Unknown codes show ERROR4 with the code from Error.StringToCode and
        // name LoadTitle as the callback.
        switch (error)
        {
            case "not-enough-coin":
                ShowErrorPopup();
                break;

            case "not-enough-cash":
                ShowErrorPopup();
                break;

            case "not-enough-friendship-pnt":
                ShowErrorPopup();
                break;

            case "not-enough-character-slot":
                PopupUI.instance.ShowCharacterError(null, "MoveToManage");
                break;

            case "not-enough-inventory-slot":
                EquipmentSell.instance.ShowShop(Localization.Localize("ERROR37"), null, "MoveToManage");
                break;

            case "buy-limit":
                PopupUI.instance.ShowOk(Localization.Localize("ERROR36"), null, string.Empty);
                break;
            case "already-max-life":
                PopupUI.instance.ShowOk(Localization.Localize("ERROR45"), null, string.Empty);
                break;
            default:
                PopupUI.instance.ShowOk(string.Format(Localization.Localize("ERROR4"), Error.StringToCode(error)), gameObject, "LoadTitle");
                break;
        }
    }

    void onFailLuckbox(string error)
    {
        // Only buy-limit has its own message; every other code takes the generic ERROR4 path.
        switch (error)
        {
            case "buy-limit":
                PopupUI.instance.ShowOk(Localization.Localize("ERROR38"), null, string.Empty);
                break;
            default:
                PopupUI.instance.ShowOk(string.Format(Localization.Localize("ERROR4"), Error.StringToCode(error)), gameObject, "LoadTitle");
                break;
        }
    }

    /// <param name="text">
    /// { "msg_type" : 1, "honor_pnt" : 40 }
    /// { "result" : "success", "msg" : { "msg_type" : 1, "honor_pnt": 40 } }
    /// </param>
    void onSuccessChangeHonor(string text)
    {
        PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb("Store/BuySucceed");

        // Because every token is visited, both the flat and the msg-wrapped reply shapes are
        // matched.
        JsonReader reader = new JsonReader(text);

        while (reader.Read())
        {
            // Comparing the token's enum name with "PropertyName" has the same effect as comparing
            // reader.Token with JsonToken.PropertyName.
            if (Enum.GetName(typeof(JsonToken), reader.Token) == "PropertyName")
            {
                if (JsonUtil.IsPropertyName(reader, "msg_type") == true)
                {
                    int type = JsonUtil.GetValueInt(reader);
                    // The reward popup appears when msg_type is seen and uses this slot's icon and
                    // name.
                    RewardItemUI.Show(Localization.Localize("SHOP8"), iconTexture.mainTexture, iconTexture.alphaTexture, data_.name);
                    AudioManager.PlaySFX("item_buy", 0f);
                }
                else if (JsonUtil.IsPropertyName(reader, "honor_pnt") == true)
                {
                    // honor_pnt overwrites the cached honor balance rather than adding to it.
                    FriendManager.instance.myData.honor = JsonUtil.GetValueInt(reader);
                }
            }
        }

        EventManager.Instance.dispatchEvent(new CustomEventObj(CustomEventObj.UI_UPDATE));
    }

    void onFailChangeHonor(string error)
    {
        PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb("Store/BuyFailed");

        switch(error)
        {
            case "not-enough-honor-pnt":
                PopupUI.instance.ShowOk(Localization.Localize("ERROR34"), null, string.Empty);
                break;

            default:
                PopupUI.instance.ShowOk(string.Format(Localization.Localize("ERROR4"), Error.StringToCode(error)), gameObject, "LoadTitle");
                break;
        }
    }

    /// <summary>
    /// 돈이 모자랄 때 보이는 팝업!
    /// </summary>
    void ShowErrorPopup()
    {
        // Coin and cash shortages offer a move to the matching shop, and friend-point and honor
        // shortages only inform. Other price types show nothing.
        if (data_.priceType == ITEM_PRICE_TYPE.COIN)
        {
            PopupUI.instance.ShowOkCancel(Localization.Localize("SHOP1"), gameObject, "MoveToCoinShop");
        }
        else if (data_.priceType == ITEM_PRICE_TYPE.CASH)
        {
            PopupUI.instance.ShowOkCancel(Localization.Localize("SHOP3"), gameObject, "MoveToCashShop");
        }
        else if (data_.priceType == ITEM_PRICE_TYPE.FRIENDPOINT)
        {
            PopupUI.instance.ShowOk(Localization.Localize("SHOP4"), null, string.Empty);
        }
        else if (data_.priceType == ITEM_PRICE_TYPE.HONOR)
        {
            PopupUI.instance.ShowOk(Localization.Localize("SHOP34"), null, string.Empty);
        }
    }

    bool IsCharacterGacha()
    {
        // Tab 1 items with id 2 or below get the gacha confirmation routed to BuyGacha.
        if (data_.tabIdx == 1 && data_.id <= 2)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    bool IsHonor()
    {
        // Tab 6 items are bought through the honor exchange request in BuyItem.
        if (data_.tabIdx == 6)
        {
            return true;
        }

        return false;
    }

    bool IsKey()
    {
        if (data_.tabIdx == 4)
        {
            return true;
        }

        return false;
    }

    bool IsExpBoost()
    {
        // Tab 2 bonuses are formatted as a time in UpdateUI.
        if (data_.tabIdx == 2)
        {
            return true;
        }

        return false;
    }
}
