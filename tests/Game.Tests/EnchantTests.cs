/*
 * Drives the lobby's enchant section through its enhance, evolve and mix modes against a scripted
 * game server. Each test checks which characters are offered as materials, which are chosen, what
 * the request carries and what the reply changes. Build resets the host, writes the character,
 * enhance and level tables, makes a seven-character player and builds the lobby scenes, leaving
 * the player on the manage section with a target clicked. Each test then starts a mode by sending
 * a message to that section. The static fields are filled by Build and its scene builders and read
 * by the helpers, so every test calls Build before any helper. Tap, Chosen and Offered all work on
 * the list that Slots finds under the enchant root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestHost;

public class EnchantTests
{
	// csn: 10 in the party (grade 1), 11 grade 2, 12 grade 1, 13 grade 3, 14-16 grade 2; all at max level
	// but 15, at max enchant: 11, 13, 14, 15.
	static CharacterData[] chars;
	/// <summary>
	/// Roots captured by the scene builders. manage receives RunEnchant, RunEvolve, RunMix and
	/// RunSell-style messages. enchant is the lobby_enchant root that receives SendEnchant and
	/// holds the material list.
	/// </summary>
	static GameObject manage, enchant;
	/// <summary>
	/// The shop section's back button; the coin test clicks it to return to the enchant scene.
	/// </summary>
	static ClickToSwitchScene shopBack;

	[Fact]
	public void EnhanceWithTwoTappedMaterialsSendsThemAndAppliesTheReply()
	{
		using (TestGameServer server = new TestGameServer())
		{
			// Target chars[6] is csn 16, character 102, which the table names c1 and grades 2. Not
			// offered: the party member 10, the target itself and 13, the one grade 3 character.
			Build(6);
			manage.SendMessage("RunEnchant");
			Assert.Equal(new[] { 11, 12, 14, 15 }, Offered());
			EnhanceInfo info = EnchantMain.instance.enhanceInfo;
			Assert.Equal("c1", info.targetSlot.uiLabelName.text);
			// With no material chosen, the enhance button stays disabled.
			Assert.False(info.uiButtonEnhance.isEnabled);

			Tap(12);
			Tap(14);
			// Only two material slots exist, so this third tap, on 15, is not taken.
			Tap(15);
			Assert.Equal(new[] { 12, 14 }, Chosen());
			// Clicking the second material slot, which holds 14, frees it, and the next tap fills
			// that slot with 15.
			EnchantMain.instance.sourceCharacterSlots.sourceCharacterSlot[1].SendMessage("OnClick");
			Tap(15);
			Assert.Equal(new[] { 12, 15 }, Chosen());
			Assert.Equal(new[] { 12, 15 }, Slots().Where(c => c.selectedObj.activeSelf).Select(c => c.Data.csn));
			// The price adds the enhance table's price entry for each material's grade: 12 is
			// grade 1 at 100 and 15 is grade 2 at 200, giving 300.
			Assert.Equal("300", info.uiLabelEnhancePrice.text);
			Assert.True(info.uiButtonEnhance.isEnabled);

			// The scripted reply leaves 700 coins (1000 less 300), names the consumed materials,
			// and gives the target's new enchant level and points.
			server.Replies["enchant"] = "{\"err\":0,\"detail\":{\"csn\":16,\"m_csn\":[12,15],\"coin\":700,\"enhance_cnt\":1,\"character\":{\"csn\":16,\"enchant_lv\":1,\"enchant_pnt\":120}}}";
			enchant.SendMessage("SendEnchant");
			// The coin change shows the reply was applied. The request carries the target csn,
			// then the materials separated by commas.
			Assert.True(TestHost.RunUntil(() => FriendManager.instance.myData.coin == 700));
			Assert.Equal(new[] { "enchant?csn=16&m_csn=12,15" }, server.Requests);
			// Nine seconds let the result panel's effects play out until the confirm button shows.
			TestHost.Run(9f);
			Assert.True(EnchantMain.instance.resultPanel.uiButtonConfirm.gameObject.activeSelf);
			Assert.Equal(new[] { 1, 120 }, new[] { chars[6].enchant_lv, chars[6].enchant_pnt });
			// The consumed 12 and 15 leave the list, so 11 and 14 remain.
			Assert.Equal(new[] { 11, 14 }, Offered());
		}
	}

	[Fact]
	public void EnhanceShortOfCoinOffersTheCoinShopAndTheChosenSlotsAreThereOnComingBack()
	{
		using (TestGameServer server = new TestGameServer())
		{
			// 250 coins is less than the 300 that materials 12 and 15 cost.
			Build(6, 250);
			manage.SendMessage("RunEnchant");
			// A short run lets the material list be built before the taps.
			TestHost.Run(0.04f);
			Tap(12);
			Tap(15);
			// When coin is short, no request goes out and no progress indicator shows; the popup
			// offers the coin shop instead.
			enchant.SendMessage("SendEnchant");
			Assert.Equal("SHOP1", PopupUI.instance.msgLabel.text);
			Assert.False(ProgressUI.IsVisible());
			PopupUI.instance.SendMessage("onPressOk");
			TestHost.Run(1f);
			Assert.Equal(LobbyScene.Shop, LobbySceneBase.GetCurrentScene());

			// Coming back from the shop must keep both chosen materials, their selection marks and
			// the price. The server must have seen no request at all.
			shopBack.SendMessage("OnClick");
			TestHost.Run(0.04f);
			Assert.Equal(LobbyScene.Enchant, LobbySceneBase.GetCurrentScene());
			Assert.Equal(new[] { 12, 15 }, Chosen());
			Assert.Equal(new[] { 12, 15 }, Slots().Where(c => c.selectedObj.activeSelf).Select(c => c.Data.csn));
			Assert.Equal("300", EnchantMain.instance.enhanceInfo.uiLabelEnhancePrice.text);
			Assert.Empty(server.Seen());
		}
	}

	[Fact]
	public void EvolveOffersLowerGradesSendsTheChoiceAndAppliesTheReply()
	{
		using (TestGameServer server = new TestGameServer())
		{
			// Target chars[1] is csn 11, grade 2, at max enchant. 10 (in the party) and 13 (grade
			// 3) are not offered.
			Build(1);
			manage.SendMessage("RunEvolve");
			Assert.Equal(EnchantMain.ENCHANT_MODE.EVOLVE, EnchantMain.instance.mode);
			Assert.Same(chars[1], EnchantMain.instance.TargetCharacterData);
			Assert.Equal(LobbyScene.Enchant, LobbySceneBase.GetCurrentScene());
			Assert.Equal(new[] { 12, 14, 15, 16 }, Offered());

			// The reply turns 11 into character 104 at level 1 with no enchant, and names 12 and
			// 16 as consumed.
			server.Replies["evolve"] = "{\"err\":0,\"detail\":{\"csn\":11,\"m_csn\":[12,16],\"evolve_cnt\":1,\"character\":{\"csn\":11,\"ctype\":104,\"lv\":1,\"exp\":0,\"enchant_lv\":0,\"enchant_pnt\":0}}}";
			Tap(12);
			// evolve_cost is 2 in the enhance table, so one chosen material reads 1/2. Sending
			// with it is refused, with no request and no progress indicator.
			TestHost.Run(1f);
			Assert.Equal("1/2", EnchantMain.instance.evolveInfo.uiLabelCostCnt.text);
			enchant.SendMessage("SendEnchant");
			Assert.False(ProgressUI.IsVisible());
			// The second material completes the cost, so this send goes out.
			Tap(16);
			enchant.SendMessage("SendEnchant");
			EnchantResultPanel panel = EnchantMain.instance.resultPanel;
			Assert.True(TestHost.RunUntil(() => panel.gameObject.activeSelf));
			Assert.Equal(new[] { "evolve?csn=11&m_csn=12,16" }, server.Requests);
			TestHost.Run(9f);
			Assert.True(panel.uiButtonConfirm.gameObject.activeSelf);
			// 12 and 16 are gone from the player's list after the reply.
			Assert.Equal(new[] { 10, 11, 13, 14, 15 }, FriendManager.instance.myData.character_list.Select(c => c.csn));
			Assert.Equal(new[] { 104, 1, 0 }, new[] { chars[1].character, chars[1].level, chars[1].enchant_lv });
		}
	}

	[Fact]
	public void MixOffersOnlyEqualGradesAtMaxLevelAndEnchant()
	{
		// No game server is opened; only the list built for the mix mode is checked.
		Build(1);
		UnlockManager.mob_grade_max = 6;
		manage.SendMessage("RunMix");
		Assert.Equal(EnchantMain.ENCHANT_MODE.MIX, EnchantMain.instance.mode);
		// Besides target 11, the other grade 2 characters fall out as follows: 15 is below max
		// level and 16 has no enchant. 12 is grade 1 and 13 is grade 3, so only 14 is offered.
		Assert.Equal(new[] { 14 }, Offered());
	}

	// The materials' slots in the list, and a tap on one of them.
	static CharacterListSlot[] Slots()
	{
		// Searches the whole enchant scene, so any CharacterListSlot under it counts as a listed
		// material.
		return enchant.GetComponentsInChildren<CharacterListSlot>();
	}

	static void Tap(int csn)
	{
		// Taps the first slot with that csn. First throws when the csn is not listed, which fails
		// the test.
		Slots().First(c => c.Data.csn == csn).SendMessage("OnClick");
	}

	static int[] Chosen()
	{
		// Order follows the source slots, as the enhance test's swap of 14 for 15 in the second
		// slot shows.
		return EnchantMain.instance.sourceCharacterSlots.SourceCharacterDataList.Select(c => c.csn).ToArray();
	}

	static int[] Offered()
	{
		// A few frames run first, so a list rebuilt by the last action is in place. The result is
		// sorted, so the list's own order is not checked.
		TestHost.Run(0.04f);
		return Slots().Select(s => s.Data.csn).OrderBy(c => c).ToArray();
	}

	// The lobby with its manage and enchant sections as their scenes hold them, and enhance and evolve
	// costs by grade (2 grades to evolve, 100 points an enchant level, 100 coins a grade of material),
	// and the shop section with its back button; the player, with that many coins, is on the manage
	// section, opened from My Team, and has clicked the target.
	static void Build(int target, int coin = 1000)
	{
		// Starts from a reset host, so nothing from an earlier test's scenes or player remains.
		TestHost.Reset();
		TestHost.UiPrefabs();
		// Character ids 101 to 104 are named c0 to c3, with grades 1, 2, 3 and 3. Each one's max
		// grade equals its grade.
		TestHost.WriteResource("text/data/characterList.txt", "[" + string.Join(",", new[] { 1, 2, 3, 3 }.Select((g, i) =>
			"{\"id\":" + (101 + i) + ",\"name\":\"c" + i + "\",\"prefab\":\"m\",\"grade\":" + g + ",\"maxgrade\":" + g + "}")) + "]");
		// The three enhance rows differ only in exp, which is 10 times the grade.
		TestHost.WriteResource("text/data/enhanceList.txt", "[" + string.Join(",", new[] { 1, 2, 3 }.Select(g =>
			"{\"grade\":" + g + ",\"exp\":" + 10 * g + ",\"evolve_cost\":2,\"point\":[100,100,100,100,100],\"price\":[0,100,200,300]}")) + "]");
		// Levels 1 to 19, each needing 100 exp more than the one before.
		TestHost.WriteResource("text/data/levelUpGoldList.txt", "[" + string.Join(",", Enumerable.Range(1, 19).Select(l => "{\"level\":" + l + ",\"maxExp\":" + l * 100 + "}")) + "]");
		Model();

		MyData me = FriendManager.instance.myData = new MyData();
		// csn 10 is the party character, which no mode offers as a material.
		me.csn = 10;
		me.coin = coin;
		chars = new[] { 101, 102, 101, 103, 102, 102, 102 }.Select((c, i) => new CharacterData { csn = 10 + i, character = c }).ToArray();
		foreach (CharacterData c in chars)
			c.level = c.csn == 15 ? 1 : CharacterDataManager.GetMaxLevel(c.character);
		// Indices 1, 3, 4 and 5 are csn 11, 13, 14 and 15.
		foreach (int i in new[] { 1, 3, 4, 5 })
			chars[i].enchant_lv = 5;
		me.character_list.AddRange(chars);

		// Each scene name maps to the builder run on that scene's root; three of them also set the
		// static fields the helpers read.
		TestHost.Scenes(new Dictionary<string, Action<GameObject>> {
			{ "lobby_main", root => TestHost.LobbyMain(root) },
			{ "lobby_manage", root => manage = TestHost.Manage(root).gameObject },
			{ "lobby_shop", root => shopBack = Add<ClickToSwitchScene>(TestHost.Build<ShopMain>("Shop", null, root).gameObject) },
			{ "lobby_enchant", Enchant } });
		// Loading the lobby and opening Manage runs these builders, and clicking the target
		// selects it on the manage section.
		TestHost.LoadLobby();
		TestHost.Open(LobbyScene.Manage);
		TestHost.ClickCharacter(chars[target]);
	}

	// lobby_enchant's root: the chosen material slot, the list of materials and the result panel.
	static void Enchant(GameObject root)
	{
		// Kept for SendEnchant and for Slots.
		enchant = root;
		UIFont font = TestHost.Child(enchant, "Font").AddComponent<UIFont>();
		EnchantMain main = enchant.AddComponent<EnchantMain>();
		main.sourceCharacterSlots = Add<SourceCharacterSlotContainer>(enchant);
		// Exactly two source slots, which caps the chosen materials at two.
		main.sourceCharacterSlots.sourceCharacterSlot = new[] { 0, 1 }.Select(i =>
		{
			SourceCharacterSlot slot = Add<SourceCharacterSlot>(main.sourceCharacterSlots.gameObject);
			slot.uiLabelEnhance = Add<UILabel>(Add<UISprite>(slot.gameObject).gameObject);
			slot.uiLabelLevel = Add<UILabel>(slot.gameObject);
			slot.uiLabelLevel.font = font;
			slot.uiGrade = Gauge(slot.gameObject, 1);
			slot.baseSlot = TestHost.Child(slot.gameObject, "Base");
			slot.uiSpriteEmpty = Add<UISprite>(slot.gameObject);
			slot.uiSpriteCharacter = Add<UISprite>(slot.gameObject);
			return slot;
		}).ToArray();
		EnhanceInfo enhance = main.enhanceInfo = Add<EnhanceInfo>(enchant);
		enhance.uiLabelEnhancePrice = Add<UILabel>(enhance.gameObject);
		enhance.uiButtonEnhance = Add<UIButton>(enhance.gameObject);
		enhance.enhancePointProgress = Progress(enhance.gameObject);
		enhance.targetSlot = Target(enhance.gameObject);
		EvolveInfo evolve = main.evolveInfo = Add<EvolveInfo>(enchant);
		evolve.uiSliderCost = Add<UISlider>(evolve.gameObject);
		evolve.uiLabelCostCnt = Add<UILabel>(evolve.gameObject);
		evolve.uiLabelEvolveDesc = Add<UILabel>(evolve.gameObject);
		evolve.evolveDesc = TestHost.Child(evolve.gameObject, "Desc");
		evolve.uiButtonEvolve = Add<UIButton>(evolve.gameObject);
		evolve.targetSlotPrev = Target(evolve.gameObject);
		evolve.targetSlotNext = Target(evolve.gameObject);
		evolve.clickCharacterInfo = TestHost.Child(evolve.gameObject, "Click");
		evolve.evolveCharacterInfo = TestHost.Child(evolve.gameObject, "Evolve");

		// The material list is a clipped, draggable panel. Its grid stacks slots vertically and
		// also places inactive ones. EnchantCharacterList clones the Slot prefab for each offered
		// character.
		GameObject listPanel = TestHost.Child(enchant, "List");
		listPanel.AddComponent<UIPanel>().clipRange = new Vector4(0f, 0f, 400f, 1000f);
		listPanel.AddComponent<UIDraggablePanel>();
		GameObject grid = TestHost.Child(listPanel, "Grid");
		UIGrid uiGrid = grid.AddComponent<UIGrid>();
		uiGrid.hideInactive = false;
		uiGrid.arrangement = UIGrid.Arrangement.Vertical;
		GameObject item = EngineHost.NewPrefab("test/slot", "Slot");
		CharacterListSlot cls = item.AddComponent<CharacterListSlot>();
		cls.uiAtkTypeIcons = Icons(item);
		cls.uiGrade = Gauge(item, 1);
		cls.uiLabelEnhance = Add<UILabel>(Add<UISprite>(item).gameObject);
		cls.uiLabelLevel = Add<UILabel>(item);
		cls.uiLabelLevel.font = font;
		cls.uiLabelName = Add<UILabel>(item);
		cls.uiSpriteNew = Add<UISprite>(item);
		cls.selectedObj = TestHost.Child(item, "Selected");
		cls.uiTexCharacter = Add<UITexture>(item);
		grid.AddComponent<EnchantCharacterList>().prefab = item;

		// The result panel starts inactive; the evolve test waits for it to turn active after the
		// reply.
		GameObject rp = TestHost.Child(enchant, "Result");
		rp.SetActive(false);
		EnchantResultPanel panel = main.resultPanel = rp.AddComponent<EnchantResultPanel>();
		panel.buildUpEndEvolve = Add<CustomEffectComponent>(rp);
		panel.buildUpEndEnhance = Add<CustomEffectComponent>(rp);
		// Both finish effects share one prefab.
		panel.buildUpEndEvolve.prefab = panel.buildUpEndEnhance.prefab = EngineHost.NewPrefab("test/fx", "Fx");
		panel.enhancePointProgress = Progress(rp);
		panel.enhanceEffectBg = TestHost.Child(rp, "EnhanceBg");
		panel.enhanceEffect = TestHost.Child(rp, "EnhanceFx");
		panel.greateEnhanceEffect = TestHost.Child(rp, "GreatFx");
		panel.enhanseInfo = TestHost.Child(rp, "EnhanceInfo");
		panel.uiLabelName = Add<UILabel>(rp);
		panel.uiLabelLevel = Add<UILabel>(rp);
		panel.characterView = View(rp, 1);
		panel.characterView.mainCamera = Add<Camera>(rp);
		panel.whitePanel = Add<EnchantWihte>(rp);
		panel.whitePanel.gameObject.AddComponent<TweenAlpha>();
		panel.whitePanel.gameObject.SetActive(false);
		panel._reusltEffects = Add<EnchantResultEffects>(rp);
		// No result effects are given, only their camera object.
		panel._reusltEffects._resultEffects = new GameObject[0];
		panel._reusltEffects.camera = TestHost.Child(rp, "FxCamera");
		panel._enchantBG = TestHost.Child(rp, "Bg");
		panel.spriteBg = TestHost.Child(rp, "SpriteBg");
		panel.evolveEffectBg = TestHost.Child(rp, "EvolveBg");
		panel.evolveEffect = TestHost.Child(rp, "EvolveFx");
		panel.evolveInfo = TestHost.Child(rp, "EvolveInfo");
		panel.greateSuccess = TestHost.Child(rp, "Great");
		panel.uiSpriteTitle = Sprite(rp, Add<UIAtlas>(rp));
		panel.uiButtonConfirm = Add<UIButton>(rp);
		panel.uiImageGuageStarGrade = Gauge(rp, 3);
		panel.uiLableEvolveType = Add<UILabel>(rp);
		panel.uiLableEvolveHP = Add<UILabel>(rp);
		panel.uiLabelEvolvePower = Add<UILabel>(rp);
		panel.uiLableEvolveDefence = Add<UILabel>(rp);
		panel.uiLableEvolveLevel = Add<UILabel>(rp);
		panel.uiLableEvolveName = Add<UILabel>(rp);
		panel.skillIcons = Add<MyCharacterSkillIcons>(rp);
	}

	// An enhance point bar with its five rank icons and stat labels.
	static EnhancePointProgress Progress(GameObject parent)
	{
		EnhancePointProgress bar = Add<EnhancePointProgress>(parent);
		GameObject go = bar.gameObject;
		// Five rank icons, each with its alpha and scale tweens, sprite and label.
		bar.enhanceRankIconArr = Enumerable.Range(0, 5).Select(i =>
		{
			EnhanceRankIcon icon = Add<EnhanceRankIcon>(go);
			icon.tweenApha = Add<TweenAlpha>(icon.gameObject);
			icon.tweenScale = Add<TweenScale>(icon.gameObject);
			icon.uiSprtieRank = Add<UISprite>(icon.gameObject);
			icon.uiLabelRank = Add<UILabel>(icon.gameObject);
			return icon;
		}).ToArray();
		bar.uiSliderProgress = Add<UISlider>(go);
		// Seven labels, handed out in order: hp, hp up, defence, defence up, power, power up and
		// the enhance percent.
		UILabel[] labels = Enumerable.Range(0, 7).Select(i => Add<UILabel>(go)).ToArray();
		bar.uiLabelHpValue = labels[0];
		bar.uiLabelUHpUpValue = labels[1];
		bar.uiLabelDefenceValue = labels[2];
		bar.uiLabelDefenceUpValue = labels[3];
		bar.uiLabelPowerValue = labels[4];
		bar.uiLabelPowerUpValue = labels[5];
		bar.uiLabelEnhancePercent = labels[6];
		bar.nextLevelInfoContainer = TestHost.Child(go, "Next");
		return bar;
	}

	static TargetCharacterSlot Target(GameObject parent)
	{
		// The enhance test reads this slot's name label to see the target's name.
		TargetCharacterSlot slot = Add<TargetCharacterSlot>(parent);
		slot.uiLabelName = Add<UILabel>(slot.gameObject);
		slot.uiGrade = Gauge(slot.gameObject, 1);
		slot.uiTextureCharacter = Add<UITexture>(slot.gameObject);
		return slot;
	}
}
