/*
 * Checks shop purchases, and the character menus that charge or pay, against a scripted game
 * server. Shop builds the shop section with its slot prefab and reward popups, and Buy opens a tab
 * and confirms the first slot's purchase. Each test then compares the requests sent with the
 * player data after the reply. Player resets the host, writes the data tables and makes a new
 * player held in the static me, which the tests read after calling a builder. LevelUp builds a
 * party slot info panel and selects character 11 through the select event.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static TestHost;

public class ShopTests
{
	/// <summary>
	/// A bare success reply for requests whose content the tests do not inspect.
	/// </summary>
	const string Ok = "{\"err\":0}";
	static MyData me;

	[Fact]
	public void BuyingTheLifeExtensionSendsTabAndIdAndAppliesTheReply()
	{
		using (TestGameServer server = new TestGameServer())
		{
			ShopItemList shop = Shop("[{\"tab\":4,\"list\":[{\"id\":7,\"name\":\"Key+\",\"desc\":\"d\",\"icon\":\"i\",\"price\":10,\"pricetype\":3}]}]");
			// max_life starts at 5. After the reply sets it to 6, the slot shows 20, the cost
			// listed for count 7; count 6 costs 10.
			TestHost.WriteResource("text/data/TB_M_MAX_LIFE_PRICE.txt", "[{\"count\":6,\"cost\":10},{\"count\":7,\"cost\":20}]");
			TimerManager.instance.max_life = 5;
			server.Replies["getshopevent"] = Ok;
			server.Replies["buyitem"] = "{\"err\":0,\"coin\":900,\"cash\":40,\"life\":6,\"max_life\":6}";
			ShopItemSlot slot = Buy(shop, SHOP_TAB.KEY);
			Assert.True(TestHost.RunUntil(() => me.cash == 40));
			// getshopevent goes out before the purchase. buyitem carries the tab as category and
			// the item id as index.
			Assert.Equal(new[] { "getshopevent", "buyitem?category=4&index=7" }, server.Requests);
			Assert.Equal(new[] { 900, 6, 6 }, new[] { me.coin, me.life, TimerManager.instance.max_life });
			Assert.Equal("20", slot.priceLabel.text);
			Assert.Equal("Key+", RewardItemUI.instance.countLabel.text);
		}
	}

	[Fact]
	public void GachaReplyAddsTheCharactersAndRevealsThemOneByOne()
	{
		using (TestGameServer server = new TestGameServer())
		{
			ShopItemList shop = Shop("[{\"tab\":1,\"list\":[{\"id\":1,\"name\":\"Gacha\",\"desc\":\"d\",\"icon\":\"i\",\"price\":25,\"pricetype\":3}]}]");
			server.Replies["getshopevent"] = Ok;
			// The two gacha characters join after csn 10 to 12 and are revealed in reply order:
			// ctype 101 is c0, then 102 is c1.
			server.Replies["buyitem"] = "{\"err\":0,\"cash\":25,\"gacha_list\":[{\"ctype\":101,\"csn\":21},{\"ctype\":102,\"csn\":22}]}";
			Buy(shop, SHOP_TAB.GACHA);
			Assert.True(TestHost.RunUntil(() => me.cash == 25));
			Assert.Equal("buyitem?category=1&index=1", server.Requests.Last());
			Assert.Equal(new[] { 10, 11, 12, 21, 22 }, me.character_list.Select(c => c.csn));
			RewardCharacterUI reveal = RewardCharacterUI.instance;
			Assert.Equal("c0", reveal.gachaNameLabel.text);
			reveal.SendMessage("OnClose");
			Assert.Equal("c1", reveal.gachaNameLabel.text);
			reveal.SendMessage("OnClose");
			TestHost.Run(0.02f);
			// Unity's == null is true for a destroyed object, so after the second close the reveal
			// popup is gone.
			Assert.True(reveal == null);
		}
	}

	[Fact]
	public void LuckyBoxSendsItsRequestAndShowsItsFirstReward()
	{
		using (TestGameServer server = new TestGameServer())
		{
			ShopItemList shop = Shop("[{\"tab\":3,\"list\":[{\"id\":101,\"name\":\"Box\",\"desc\":\"d\",\"icon\":\"i\",\"price\":100,\"pricetype\":2}]}]");
			Localization.instance.ChangeText(Localization.instance.currentLanguage, "REWARD4 = {0} gems");
			// With luckybox true in the shop event reply, the purchase goes to buyluckybox instead
			// of buyitem.
			server.Replies["getshopevent"] = "{\"err\":0,\"luckybox\":true}";
			// The reward popup fills the REWARD4 text with add_cash 5, giving 5 gems.
			server.Replies["buyluckybox"] = "{\"err\":0,\"coin\":900,\"msg_type\":4,\"add_pnt\":0,\"add_cash\":5,\"add_life\":3}";
			Buy(shop, SHOP_TAB.COIN);
			Assert.True(TestHost.RunUntil(() => me.coin == 900));
			Assert.Equal(new[] { "getshopevent", "buyluckybox" }, server.Requests);
			Assert.Equal("5 gems", RewardItemUI.instance.countLabel.text);
		}
	}

	[Fact]
	public void StorePurchaseStartsBillingThenThePluginsUnpaidAnswerCancelsItWithoutCash()
	{
		using (TestGameServer server = new TestGameServer())
		{
			ShopItemList shop = Shop("[{\"tab\":5,\"list\":[{\"id\":1,\"name\":\"Gems\",\"desc\":\"d\",\"icon\":\"i\",\"price\":499,\"pricetype\":7,\"itemid\":\"gem_1\"}]}]");
			// As the start (LogoMain) does: the plugins and the object they answer to.
			PluginsCallback.instance.Install();
			server.Replies["getshopevent"] = Ok;
			server.Replies["billingstart"] = "{\"err\":0,\"tid\":\"T1\"}";
			server.Replies["billingcancel"] = Ok;
			Buy(shop, SHOP_TAB.CASH);
			// Waits for the third request and for the progress indicator to hide. The cancel
			// carries the player's sid S and the tid T1 from billingstart, and cash stays at 500.
			Assert.True(TestHost.RunUntil(() => server.Seen().Length == 3 && !ProgressUI.IsVisible()));
			Assert.Equal(new[] { "getshopevent", "billingstart?sid=S&itemid=gem_1&storetype=googleplay", "billingcancel?sid=S&tid=T1" }, server.Requests);
			Assert.Equal(500, me.cash);
		}
	}

	[Fact]
	public void GiftToAFriendOnlyClosesTheFriendList()
	{
		using (TestGameServer server = new TestGameServer())
		{
			ShopItemList shop = Shop("[]");
			// Only the friend list opens and closes; choosing a friend and confirming sends
			// nothing.
			shop.SendMessage("ShowGiftFriendList", new ShopItemData { name = "Gems" });
			Assert.True(shop.giftFriendListCamera.gameObject.activeSelf);
			shop.SendMessage("ClickGift", new UserData { userid = "u2", data = new FriendData { nickName = "Lee" } });
			PopupUI.instance.SendMessage("onPressOk");
			TestHost.Run(0.1f);
			Assert.False(shop.giftFriendListCamera.gameObject.activeSelf);
			Assert.Empty(server.Requests);
		}
	}

	[Fact]
	public void SellingACharacterSendsItsCsnAndAppliesCoinAndRemovals()
	{
		using (TestGameServer server = new TestGameServer())
		{
			Player();
			// Inventory item isn 7 is the weapon that the sell reply deletes through
			// del_weapon_isn.
			me.inventory_list.Add(new InventoryData { isn = 7, item_id = 1 });
			GameObject manage = new GameObject("Manage");
			ManageCharacterList list = TestHost.Manage(manage);
			TestHost.Run(0.02f);
			// Index 2 is csn 12.
			TestHost.ClickCharacter(me.character_list[2]);
			// coin 1300 is 1000 plus the grade 1 sell price of 300 from TB_M_CHAR_SELL_PRICE.
			server.Replies["sellcharacter"] = "{\"err\":0,\"coin\":1300,\"csn\":12,\"del_weapon_isn\":7}";
			manage.SendMessage("RunSell");
			// OK confirms the sale before the request goes out.
			PopupUI.instance.SendMessage("onPressOk");
			Assert.True(TestHost.RunUntil(() => me.coin == 1300));
			Assert.Equal(new[] { "sellcharacter?csn=12" }, server.Requests);
			Assert.Equal(new[] { 10, 11 }, me.character_list.Select(c => c.csn));
			Assert.Empty(me.inventory_list);
			// The sold character leaves the list, its weapon leaves the inventory and the manage
			// info view closes.
			Assert.False(list.infoCamera.gameObject.activeSelf);
		}
	}

	[Fact]
	public void RandomLevelUpSendsTheCsnAndShowsTheNewLevel()
	{
		using (TestGameServer server = new TestGameServer())
		{
			TagCharacterInfo info = LevelUp();
			// Character 11 goes to level 5 with 450 exp, and 10 cash are left. The panel's level
			// label then shows the new number.
			server.Replies["levelupgacha"] = "{\"err\":0,\"lv\":5,\"exp\":450,\"cash\":10}";
			info.SendMessage("ClickLevelUp");
			PopupUI.instance.SendMessage("onPressOk");
			Assert.True(TestHost.RunUntil(() => me.cash == 10));
			Assert.Equal(new[] { "levelupgacha?csn=11" }, server.Requests);
			Assert.Equal(new[] { 5, 450 }, new[] { me.character_list[1].level, me.character_list[1].exp });
			Assert.True(info.levelUpPanel.gameObject.activeSelf);
			Assert.Equal("PRIVETOR_COMMON_LEVEL5", info.levelLabel.text);
		}
	}

	[Fact]
	public void RandomLevelUpFromTheManageInfoPanelSendsTheCsnAndShowsTheNewLevelThere()
	{
		using (TestGameServer server = new TestGameServer())
		{
			Player();
			ManageCharacterList manage = TestHost.Manage(new GameObject("Manage"));
			TestHost.Run(0.02f);
			TestHost.ClickCharacter(me.character_list[1]);
			server.Replies["levelupgacha"] = "{\"err\":0,\"lv\":5,\"exp\":450,\"cash\":10}";
			// RunLevelUp on the manage section acts on the clicked character 11 and sends the same
			// request as the party panel.
			manage.SendMessage("RunLevelUp");
			PopupUI.instance.SendMessage("onPressOk");
			Assert.True(TestHost.RunUntil(() => me.cash == 10));
			Assert.Equal(new[] { "levelupgacha?csn=11" }, server.Requests);
			Assert.True(manage.levelUpPanel.gameObject.activeSelf);
			Assert.Equal("[EEAC4D]PRIVETOR_COMMON_LEVEL5 [A4DF09](PRIVETOR_COMMON_EXP_MAX 10)", manage.infoCamera.GetComponent<MyCharacterInfo>().uiLabelLevel.text);
		}
	}

	[Fact]
	public void RandomLevelUpRefusedForCashOffersTheCashShop()
	{
		using (TestGameServer server = new TestGameServer())
		{
			TagCharacterInfo info = LevelUp();
			// An err reply with not-enough-cash offers the cash shop and changes nothing: 11 stays
			// at level 2 and the level-up panel stays hidden.
			server.Replies["levelupgacha"] = "{\"err\":1,\"reason\":\"not-enough-cash\"}";
			info.SendMessage("ClickLevelUp");
			PopupUI.instance.SendMessage("onPressOk");
			Assert.True(TestHost.RunUntil(() => PopupUI.instance.msgLabel.text == "SHOP3"));
			Assert.Equal(2, me.character_list[1].level);
			Assert.False(info.levelUpPanel.gameObject.activeSelf);
		}
	}

	// The player (tutorials done, 1000 coins, 500 cash, characters 10-12 of grade 1, 10 in the party)
	// and the data tables they need.
	static void Player()
	{
		TestHost.Reset();
		TestHost.UiPrefabs();
		// Three characters, ids 101 to 103, named c0 to c2, all grade 1.
		TestHost.WriteResource("text/data/characterList.txt", "[" + string.Join(",", Enumerable.Range(0, 3).Select(i =>
			"{\"id\":" + (101 + i) + ",\"name\":\"c" + i + "\",\"prefab\":\"m\",\"grade\":1,\"maxgrade\":1}")) + "]");
		// Levels 1 to 9, each needing 100 exp more than the one before.
		TestHost.WriteResource("text/data/levelUpGoldList.txt", "[" + string.Join(",", Enumerable.Range(1, 9).Select(l => "{\"level\":" + l + ",\"maxExp\":" + l * 100 + "}")) + "]");
		TestHost.WriteResource("text/data/TB_M_CHAR_SELL_PRICE.txt", "[{\"grade\":1,\"price\":300}]");
		TestHost.Model();
		me = FriendManager.instance.myData = new MyData();
		me.sid = "S";
		me.coin = 1000;
		me.cash = 500;
		// -1 sets every bit of the tutorial mask.
		me.tutorial_step = -1;
		me.csn = 10;
		// Gives csn 10 + i, character 101 + i and level i + 1, so csn 11 is character 102 at level
		// 2.
		for (int i = 0; i < 3; i++)
			me.character_list.Add(new CharacterData { csn = 10 + i, character = 101 + i, level = i + 1 });
	}

	// The shop section as its scene holds it: the item list in a clipped panel, six tab boxes, the gift
	// friend list, the slot prefab; and the reward popups' prefabs. items is shopItemList.txt.
	static ShopItemList Shop(string items)
	{
		Player();
		TestHost.WriteResource("text/data/shopItemList.txt", items);
		// The icon name i in each test's item list loads this texture.
		EngineHost.RegisterResource("ui/shopItem/i", new Texture2D(2, 2));
		GameObject root = new GameObject("Shop");
		// Built inactive, so ShopItemList and the rest wake only after all their fields are set,
		// when the root is switched on at the end.
		root.SetActive(false);
		root.AddComponent<UIPanel>().clipRange = new Vector4(0f, 0f, 400f, 300f);
		root.AddComponent<UIDraggablePanel>();
		GameObject grid = TestHost.Child(root, "Grid");
		grid.AddComponent<UIGrid>().cellWidth = 100f;
		ShopItemList shop = grid.AddComponent<ShopItemList>();
		shop.checkBoxes = Enumerable.Range(0, 6).Select(i => Add<UICustomCheckbox>(root)).ToArray();
		shop.giftFriendListCamera = Add<UICamera>(root);
		shop.giftFriendListCamera.gameObject.SetActive(false);
		shop.uiSpriteLastItemDim = Add<UISprite>(root);
		shop.listEndObject = TestHost.Child(root, "End");
		shop.friendPointObject = TestHost.Child(root, "FriendPoint");
		shop.honorPointObject = TestHost.Child(root, "Honor");

		// ShopItemList clones this prefab for each item of the opened tab.
		GameObject item = shop.prefab = EngineHost.NewPrefab("test/shopSlot", "Slot");
		ShopItemSlot slot = item.AddComponent<ShopItemSlot>();
		slot.slotTypeObj = new[] { Add<UILabel>(item).gameObject, Add<UILabel>(item).gameObject };
		slot.descLabel = Add<UILabel>(item);
		slot.priceLabel = Add<UILabel>(item);
		slot.currencyLabel = Add<UILabel>(item);
		slot.discount = new GameObject[0];
		slot.priceTypeObjs = Enumerable.Range(0, 7).Select(i => TestHost.Child(item, "Price" + i)).ToArray();
		slot.iconTexture = Add<UITexture>(item);
		slot.giftSprite = Add<UISprite>(item);
		slot.bonusLabel = Add<UILabel>(TestHost.Child(item, "Bonus"));

		TestHost.RewardPopup();

		// The gacha reveal popup's prefab, with no gacha slots given.
		GameObject rc = EngineHost.NewPrefab("ui/RewardCharacterUI", "RewardCharacterUI");
		RewardCharacterUI chars = rc.AddComponent<RewardCharacterUI>();
		chars.rootCamera = Add<UICamera>(rc);
		chars.normalPanel = TestHost.Child(rc, "Normal");
		chars.gachaPanel = TestHost.Child(rc, "Gacha");
		chars.gachaNameObj = TestHost.Child(rc, "Name");
		chars.shareButtons = TestHost.Child(rc, "Share");
		chars.discountObj = TestHost.Child(rc, "Discount");
		chars.whitePanel = TestHost.Child(rc, "White");
		chars.characterBG = TestHost.Child(rc, "Bg");
		chars.nonCharacterBG = TestHost.Child(rc, "NonBg");
		chars.gachaCharacterView = TestHost.View(rc, 1);
		chars.gachaTitleLabel = Add<UILabel>(rc);
		chars.gachaNameLabel = Add<UILabel>(rc);
		chars.gachaDesc = Add<UILabel>(rc);
		chars.gachaGradeGauge = TestHost.Gauge(rc, 1);
		chars.okButton = Add<UIButton>(rc);
		chars.buyButton = Add<UIButton>(rc);
		chars.closeButton = Add<UIButton>(rc);
		chars.gachaSlots = new CharacterSlotBase[0];
		chars.priceInfo = Add<RewardPriceInfo>(rc);

		root.SetActive(true);
		// A frame lets the shop start before the test sends it messages.
		TestHost.Run(0.02f);
		return shop;
	}

	// Opens the tab, presses the buy button of its first slot and then OK on the confirmation.
	static ShopItemSlot Buy(ShopItemList shop, SHOP_TAB tab)
	{
		shop.SendMessage("ClickTab", tab);
		// The tab's slots appear over frames, so the run waits for the first one before buying.
		Assert.True(TestHost.RunUntil(() => shop.GetComponentInChildren<ShopItemSlot>() != null));
		ShopItemSlot slot = shop.GetComponentInChildren<ShopItemSlot>();
		slot.SendMessage("Buy");
		PopupUI.instance.SendMessage("onPressOk");
		return slot;
	}

	// The party slot info panel with its level-up popup, character 11 (level 2) selected.
	static TagCharacterInfo LevelUp()
	{
		Player();
		GameObject go = new GameObject("TagInfo");
		TagCharacterInfo info = go.AddComponent<TagCharacterInfo>();
		info.levelLabel = Add<UILabel>(go);
		info.nameLabel = Add<UILabel>(go);
		info.gradeLabel = Add<UILabel>(go);
		info.enchantLabel = Add<UILabel>(go);
		info.hpLabel = Add<UILabel>(go);
		info.atkLabel = Add<UILabel>(go);
		info.defLabel = Add<UILabel>(go);
		info.expGauge = Add<UISlider>(go);
		info.expLabel = Add<UILabel>(go);
		info.skillIcons = Add<MyCharacterSkillIcons>(go);
		info.infoSlot = TestHost.Child(go, "Slot");
		info.levelUpPanel = TestHost.LevelUpPanel(go);
		// A frame lets the panel start before the select event is sent.
		TestHost.Run(0.02f);
		// The select event carries the character in its data argument, which tells the panel which
		// character to show.
		CustomEventObj select = new CustomEventObj(CustomEventObj.UI_SELECT_CHARACTER_SLOT);
		select.arguments.Add("data", me.character_list[1]);
		SingletonMono<EventManager>.Instance.dispatchEvent(select);
		return info;
	}
}
