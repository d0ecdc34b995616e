using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestHost;

public class EnchantTests
{
	// csn: 10 in the party (grade 1), 11 the target (grade 2), 12 grade 1, 13 grade 3, 14-16 grade 2;
	// all at max level but 15, at max enchant: 11, 13, 14, 15.
	static CharacterData[] chars;
	static GameObject manage, enchant;

	[Fact]
	public void EvolveOffersLowerGradesSendsTheChoiceAndAppliesTheReply()
	{
		using (TestGameServer server = new TestGameServer())
		{
			Build();
			manage.SendMessage("RunEvolve");
			Assert.Equal(EnchantMain.ENCHANT_MODE.EVOLVE, EnchantMain.instance.mode);
			Assert.Same(chars[1], EnchantMain.instance.TargetCharacterData);
			Assert.Equal(LobbyScene.Enchant, LobbySceneBase.GetCurrentScene());
			Assert.Equal(new[] { 12, 14, 15, 16 }, Offered());

			server.Replies["evolve"] = "{\"err\":0,\"detail\":{\"csn\":11,\"m_csn\":[12],\"evolve_cnt\":1,\"character\":{\"csn\":11,\"ctype\":104,\"lv\":1,\"exp\":0,\"enchant_lv\":0,\"enchant_pnt\":0}}}";
			EnchantMain.instance.sourceCharacterSlots.AddCharacterSlot(chars[2]);
			enchant.SendMessage("SendEnchant");
			EnchantResultPanel panel = EnchantMain.instance.resultPanel;
			Assert.True(TestHost.RunUntil(() => panel.gameObject.activeSelf));
			Assert.Equal(new[] { "evolve?csn=11&m_csn=12" }, server.Requests);
			TestHost.Run(9f);
			Assert.True(panel.uiButtonConfirm.gameObject.activeSelf);
			Assert.Equal(new[] { 10, 11, 13, 14, 15, 16 }, FriendManager.instance.myData.character_list.Select(c => c.csn));
			Assert.Equal(new[] { 104, 1, 0 }, new[] { chars[1].character, chars[1].level, chars[1].enchant_lv });
		}
	}

	[Fact]
	public void MixOffersOnlyEqualGradesAtMaxLevelAndEnchant()
	{
		Build();
		UnlockManager.mob_grade_max = 6;
		manage.SendMessage("RunMix");
		Assert.Equal(EnchantMain.ENCHANT_MODE.MIX, EnchantMain.instance.mode);
		Assert.Equal(new[] { 14 }, Offered());
	}

	static int[] Offered()
	{
		TestHost.Run(0.04f);
		return enchant.GetComponentsInChildren<CharacterListSlot>().Select(s => s.Data.csn).OrderBy(c => c).ToArray();
	}

	// The lobby with its manage and enchant sections as their scenes hold them; the player is on the
	// manage section and has clicked the target.
	static void Build()
	{
		TestHost.Reset();
		TestHost.UiPrefabs();
		TestHost.WriteResource("text/data/characterList.txt", "[" + string.Join(",", new[] { 1, 2, 3, 3 }.Select((g, i) =>
			"{\"id\":" + (101 + i) + ",\"name\":\"c" + i + "\",\"prefab\":\"m\",\"grade\":" + g + ",\"maxgrade\":" + g + "}")) + "]");
		TestHost.WriteResource("text/data/levelUpGoldList.txt", "[" + string.Join(",", Enumerable.Range(1, 19).Select(l => "{\"level\":" + l + ",\"maxExp\":" + l * 100 + "}")) + "]");
		Model();

		MyData me = FriendManager.instance.myData = new MyData();
		me.csn = 10;
		chars = new[] { 101, 102, 101, 103, 102, 102, 102 }.Select((c, i) => new CharacterData { csn = 10 + i, character = c }).ToArray();
		foreach (CharacterData c in chars)
			c.level = c.csn == 15 ? 1 : CharacterDataManager.GetMaxLevel(c.character);
		foreach (int i in new[] { 1, 3, 4, 5 })
			chars[i].enchant_lv = 5;
		me.character_list.AddRange(chars);

		TestHost.Scenes(new Dictionary<string, Action<GameObject>> {
			{ "lobby_main", root => TestHost.LobbyMain(root) },
			{ "lobby_manage", root => manage = TestHost.Manage(root).gameObject },
			{ "lobby_enchant", Enchant } });
		TestHost.LoadLobby();
		TestHost.Open(LobbyScene.Manage);
		TestHost.ClickCharacter(chars[1]);
	}

	// lobby_enchant's root: the chosen material slot, the list of materials and the result panel.
	static void Enchant(GameObject root)
	{
		enchant = root;
		UIFont font = TestHost.Child(enchant, "Font").AddComponent<UIFont>();
		EnchantMain main = enchant.AddComponent<EnchantMain>();
		main.sourceCharacterSlots = Add<SourceCharacterSlotContainer>(enchant);
		SourceCharacterSlot slot = Add<SourceCharacterSlot>(main.sourceCharacterSlots.gameObject);
		slot.uiLabelEnhance = Add<UILabel>(slot.gameObject);
		slot.uiLabelLevel = Add<UILabel>(slot.gameObject);
		slot.uiLabelLevel.font = font;
		slot.uiGrade = Gauge(slot.gameObject, 1);
		slot.baseSlot = TestHost.Child(slot.gameObject, "Base");
		slot.uiSpriteEmpty = Add<UISprite>(slot.gameObject);
		slot.uiSpriteCharacter = Add<UISprite>(slot.gameObject);
		main.sourceCharacterSlots.sourceCharacterSlot = new[] { slot };

		GameObject listPanel = TestHost.Child(enchant, "List");
		listPanel.AddComponent<UIPanel>().clipRange = new Vector4(0f, 0f, 400f, 1000f);
		listPanel.AddComponent<UIDraggablePanel>();
		GameObject grid = TestHost.Child(listPanel, "Grid");
		UIGrid uiGrid = grid.AddComponent<UIGrid>();
		uiGrid.hideInactive = false;
		uiGrid.arrangement = UIGrid.Arrangement.Vertical;
		GameObject item = EngineHost.NewPrefab("test/slot", "Slot");
		CharacterListSlot cls = item.AddComponent<CharacterListSlot>();
		cls.uiAtkTypeIcons = Add<UIAtkTypeIcons>(item);
		cls.uiAtkTypeIcons.icons = new UISprite[0];
		cls.uiGrade = Gauge(item, 1);
		cls.uiLabelEnhance = Add<UILabel>(item);
		cls.uiLabelLevel = Add<UILabel>(item);
		cls.uiLabelLevel.font = font;
		cls.uiLabelName = Add<UILabel>(item);
		cls.uiSpriteNew = Add<UISprite>(item);
		cls.selectedObj = TestHost.Child(item, "Selected");
		cls.uiTexCharacter = Add<UITexture>(item);
		grid.AddComponent<EnchantCharacterList>().prefab = item;

		GameObject rp = TestHost.Child(enchant, "Result");
		rp.SetActive(false);
		EnchantResultPanel panel = main.resultPanel = rp.AddComponent<EnchantResultPanel>();
		panel.buildUpEndEvolve = Add<CustomEffectComponent>(rp);
		panel.buildUpEndEvolve.prefab = EngineHost.NewPrefab("test/fx", "Fx");
		panel.characterView = Add<LobbyCharacterView>(rp);
		panel.characterView.dataList = new[] { new CharacterViewData() };
		panel.characterView.mainCamera = Add<Camera>(rp);
		panel.whitePanel = Add<EnchantWihte>(rp);
		panel.whitePanel.gameObject.AddComponent<TweenAlpha>();
		panel.whitePanel.gameObject.SetActive(false);
		panel._reusltEffects = Add<EnchantResultEffects>(rp);
		panel._reusltEffects._resultEffects = new GameObject[0];
		panel._reusltEffects.camera = TestHost.Child(rp, "FxCamera");
		panel._enchantBG = TestHost.Child(rp, "Bg");
		panel.spriteBg = TestHost.Child(rp, "SpriteBg");
		panel.evolveEffectBg = TestHost.Child(rp, "EvolveBg");
		panel.evolveEffect = TestHost.Child(rp, "EvolveFx");
		panel.evolveInfo = TestHost.Child(rp, "EvolveInfo");
		panel.greateSuccess = TestHost.Child(rp, "Great");
		panel.uiSpriteTitle = Add<UISprite>(rp);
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
}
