/*
 * Tests lobby sections built by hand under the test host: party editing with its buffs, equipping
 * and selling, the collection book, the inbox, the mission list and the mission alarm. Start
 * resets the engine and writes the character list, and Me sets up the player. Lobby loads the
 * lobby with a section whose scene root a callback fills, then opens the section from the home
 * screen. Each test sets a server reply before the UI action that sends the request, then waits on
 * the player data the reply changes. Grid, Slot, Sprite and Texts build the shared pieces; Sprite
 * uses the static atlas that Start recreates.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestHost;

public class ManageTests
{
	/// <summary>
	/// Recreated by Start; Sprite passes it to every sprite made.
	/// </summary>
	static UIAtlas atlas;

	[Fact]
	public void DraggingACharacterOntoTheThirdSlotSendsTheNewPartyAndShowsItsBuffs()
	{
		using (TestGameServer server = Start())
		{
			// Buff 30 names characters 101 and 103 in its char field, which the second character's
			// arrival can bring into play.
			TestHost.WriteResource("text/data/partyBuffList.txt", "[{\"id\":3,\"name\":\"g\"},{\"id\":4,\"name\":\"g\"},{\"id\":13,\"name\":\"a\"},{\"id\":30,\"name\":\"c\",\"char\":\"101,103\"}]");
			// The party starts as csn 11 and 12, characters 101 and 102, with the third slot
			// empty.
			MyData me = Me(12);
			GameObject cam = new GameObject("Camera");
			// The camera tree is built inactive and only turned on once every field is set, so the
			// panels start fully wired.
			cam.SetActive(false);
			cam.AddComponent<Camera>();
			GameObject team = TestHost.Child(cam, "Team");
			MyTeamPanel panel = team.AddComponent<MyTeamPanel>();
			panel.characterSlots = Enumerable.Range(1, 3).Select(i =>
			{
				TagCharacterSlot s = Slot<TagCharacterSlot>(team);
				s.slotIndex = i;
				s.baseSlotObject = TestHost.Child(s.gameObject, "Base");
				s.emptySlotObject = TestHost.Child(s.gameObject, "Empty");
				s.dragDim = TestHost.Child(s.gameObject, "Dim");
				return s;
			}).ToArray();
			panel.selectButtons = Enumerable.Range(1, 3).Select(i =>
			{
				UIButton b = Add<UIButton>(team);
				TestHost.Child(b.gameObject, "Background");
				return b;
			}).ToArray();
			PartyEffectPanel effect = Add<PartyEffectPanel>(cam);
			effect.buff1Label1 = Add<UILabel>(Add<UISprite>(effect.gameObject).gameObject);
			effect.buff1Label2 = Add<UILabel>(effect.gameObject);
			effect.buff2Label1 = Add<UILabel>(Add<UISprite>(effect.gameObject).gameObject);
			effect.buff2Label2 = Add<UILabel>(effect.gameObject);
			effect.atkTypeIcons = Icons(effect.gameObject);
			effect.bgSprite = Add<UISprite>(effect.gameObject);
			PartyBuffList buffs = Add<PartyBuffList>(cam);
			buffs.gameObject.AddComponent<UICustomGrid>();
			buffs.prefab = EngineHost.NewPrefab("test/buff", "Buff");
			buffs.checkBox = Add<UICustomCheckbox>(cam);
			MyCharacterSlot listSlot = Slot<MyCharacterSlot>(cam);
			listSlot.isDragable = true;
			listSlot.newSprite = Add<UISprite>(listSlot.gameObject);
			listSlot.disabledObject = TestHost.Child(listSlot.gameObject, "Disabled");
			listSlot.dragDim = TestHost.Child(listSlot.gameObject, "Dim");
			listSlot.labelObject = Sprite(listSlot.gameObject).gameObject;
			listSlot.gameObject.AddComponent<UIDragPanelContents>();
			listSlot.gameObject.AddComponent<BoxCollider>();
			cam.SetActive(true);
			TestHost.Run(0.04f);
			listSlot.SetData(me.character_list[2]);
			UICustomGrid buffGrid = buffs.GetComponent<UICustomGrid>();
			// With 101 and 102 in the party the first buff reads PARTYBUFF3 and the buff list has
			// two rows.
			Assert.Equal("PARTYBUFF3", effect.buff1Label2.text);
			Assert.Equal(2, buffGrid.GetItemCount());

			server.Replies["selectchar"] = "{\"err\":0,\"csn\":11,\"slot2csn\":12,\"slot3csn\":13}";
			// Pressing the list slot starts a drag; after 0.6 seconds every select button is
			// showing as a drop target.
			listSlot.SendMessage("OnPress", true);
			TestHost.Run(0.6f);
			Assert.All(panel.selectButtons, b => Assert.True(b.gameObject.activeSelf));
			// Pointing the current touch at the third select button makes the release drop the
			// character there.
			UICamera.currentTouch = new UICamera.MouseOrTouch { current = panel.selectButtons[2].gameObject };
			listSlot.SendMessage("OnPress", false);
			Assert.True(TestHost.RunUntil(() => me.slot3csn == 13));
			// The request carries the whole party, with 13 in the third slot.
			Assert.Equal(new[] { "selectchar?csn=11&slot2csn=12&slot3csn=13" }, server.Requests);
			TestHost.Run(0.04f);
			// One more frame and the third party slot shows csn 13.
			Assert.Equal(13, panel.characterSlots[2].csn);
			Assert.Equal("PARTYBUFF4", effect.buff1Label2.text);
			// Adding 103 gives GRADE2_3 and ATK_2 as the party buffs, PARTYBUFF4 on the panel and
			// three buff rows.
			Assert.Equal(new[] { PARTY_BUFF.GRADE2_3, PARTY_BUFF.ATK_2 }, new[] { me.partyBuff1, me.partyBuff2 });
			Assert.Equal(3, buffGrid.GetItemCount());
		}
	}

	[Fact]
	public void EquippingAndSellingAnItemSendTheirRequestsAndUpdateTheInventory()
	{
		using (TestGameServer server = Start())
		{
			// The sword is a weapon (cate1 1) and the mail is cate1 2; prices and names feed the
			// list slots.
			TestHost.WriteResource("text/data/equipList.txt", "[{\"id\":501,\"grade\":3,\"cate1\":1,\"price\":90,\"name\":\"sword\",\"icon\":\"s\"},{\"id\":601,\"grade\":2,\"cate1\":2,\"price\":50,\"name\":\"mail\",\"icon\":\"m\"}]");
			MyData me = Me();
			me.coin = 1000;
			// Inventory serial 1001 holds item 501 and 1002 holds item 601.
			FriendManager.instance.AddInventory(1001, 501);
			FriendManager.instance.AddInventory(1002, 601);
			EquipmentList list = null;
			GameObject manage = Lobby(LobbyScene.Manage, section => list = Equipment(section));
			// The first character, csn 11, is selected before the equipment list opens.
			TestHost.ClickCharacter(me.character_list[0]);
			manage.SendMessage("RunEquip");
			TestHost.Run(0.04f);
			UICustomGrid grid = list.GetComponent<UICustomGrid>();
			// Both unequipped items are listed, sword first.
			Assert.Equal(new[] { "sword", "mail" }, new[] { 0, 1 }.Select(i => grid.GetItem(i).GetComponent<EquipmentListSlot>().nameLabel.text));

			server.Replies["equip"] = "{\"err\":0,\"weapon_isn\":1001,\"armor_isn\":0,\"necklace_isn\":0,\"ring_isn\":0}";
			grid.GetItem(0).SendMessage("ClickEquip");
			// The weapon serial comes from the reply; the item id 501 is then looked up from the
			// inventory.
			Assert.True(TestHost.RunUntil(() => me.character_list[0].weapon_isn == 1001));
			TestHost.Run(0.04f);
			Assert.Equal(501, me.character_list[0].weapon_item_id);
			Assert.Equal("ico_noitem", list.weaponSlot.uiSpriteBG.spriteName);
			// The equipped sword leaves the list, so the mail moves up to row 0 and one row
			// remains.
			Assert.Equal("mail", grid.GetItem(0).GetComponent<EquipmentListSlot>().nameLabel.text);
			Assert.Equal(1, grid.GetItemCount());

			server.Replies["sellitem"] = "{\"err\":0,\"coin\":1050,\"total_coin\":5050,\"sell_isn\":1002}";
			// Selling asks for confirmation; pressing OK on the popup sends the request.
			grid.GetItem(0).SendMessage("ClickSell");
			PopupUI.instance.SendMessage("onPressOk");
			Assert.True(TestHost.RunUntil(() => me.coin == 1050));
			Assert.Equal(new[] { "equip?csn=11&isn=1001", "sellitem?isn=1002" }, server.Requests);
			// Serial 1002 is removed on sale; the equipped 1001 stays in the inventory, and the
			// list is empty.
			Assert.Equal(new long[] { 1001 }, me.inventory_list.Select(i => i.isn));
			Assert.Equal(0, grid.GetItemCount());
		}
	}

	[Fact]
	public void CollectionBookShowsOpenedCharactersByThemeAndTheMaxLevelStatsOfOne()
	{
		using (Start())
		{
			// The first tab holds characters 101 to 103 and the second holds 1001.
			TestHost.WriteResource("text/data/HistoryList.txt", "[{\"tab\":0,\"detail\":[101,102,103]},{\"tab\":1,\"detail\":[1001]}]");
			Texts("LOBBY11 = {0}/{1}\nPRIVETOR_COMMON_LEVEL = Lv");
			// The tab table is static, so it is cleared to make the book read the file just
			// written.
			HistoryMain.historyTabDataDic = null;
			TestHost.Model();
			// 101 is opened at its maximum level, and 1001 is opened and marked new; 102 and 103
			// stay locked.
			CharacterDataManager.OpenHistory(101);
			CharacterDataManager.SetHistoryMaxLv(101);
			CharacterDataManager.OpenHistory(1001);
			CharacterDataManager.SetHistoryNew(1001, true);
			HistoryMain main = null;
			HistoryThemeTab[] tabs = null;
			Lobby(LobbyScene.History, section =>
			{
				main = section.AddComponent<HistoryMain>();
				main.characterInfo = TestHost.Child(section, "Info");
				main.characterInfo.SetActive(false);
				main.characterView = View(section, 1);
				main.skillIcons = Add<MyCharacterSkillIcons>(section);
				main.nameLabel = Add<UILabel>(section);
				main.levelLabel = Add<UILabel>(section);
				main.atkTypeLabel = Add<UILabel>(section);
				main.hpLabel = Add<UILabel>(section);
				main.atkLabel = Add<UILabel>(section);
				main.defLabel = Add<UILabel>(section);
				main.countLabel = Add<UILabel>(section);
				main.gradeGauge = Gauge(section);
				main.maxLevelSprite = Sprite(section);
				main.listPanel = Add<UIPanel>(section);
				main._historyList = main.listPanel.gameObject.AddComponent<HistoryList>();
				main._historyList.panel = main.listPanel;
				HistoryThemeSlot theme = Add<HistoryThemeSlot>(main.listPanel.gameObject);
				theme.themeLabel = Add<UILabel>(theme.gameObject);
				theme.themeIcon = Sprite(theme.gameObject);
				theme.prefab = EngineHost.NewPrefab("test/cell", "Cell");
				HistoryMonsterSlot cell = theme.prefab.AddComponent<HistoryMonsterSlot>();
				cell.iconSprite = Sprite(theme.prefab);
				cell.disabledSprite = Sprite(theme.prefab);
				cell.newSprite = Sprite(theme.prefab);
				cell.maxLvSprite = Sprite(theme.prefab);
				cell.gradeGauge = Gauge(theme.prefab);
				tabs = new[] { CharacterTheme.Crystal, CharacterTheme.Nature }.Select(t =>
				{
					HistoryThemeTab tab = Add<HistoryThemeTab>(section);
					tab.theme = t;
					tab.newSprite = Sprite(tab.gameObject);
					return tab;
				}).ToArray();
			});
			// Two characters opened out of the four in the book.
			Assert.Equal("2/4", main.countLabel.text);
			// Only the second tab carries the new mark, because 1001 is its only new character.
			Assert.Equal(new[] { false, true }, tabs.Select(t => t.newSprite.gameObject.activeSelf));
			Assert.Equal(new[] { "101:open,max", "102:locked", "103:locked" }, Cells(main));

			tabs[1].SendMessage("OnClick");
			// Switching tabs refills the list with the second theme's one character.
			Assert.Equal(new[] { "1001:open,new" }, Cells(main));
			main.GetComponentsInChildren<HistoryMonsterSlot>()[0].SendMessage("OnClick");
			Assert.True(main.characterInfo.activeSelf);
			// Clicking the cell opens the info panel with 1001's name and the level formed from
			// the Lv text.
			Assert.Equal(new[] { "c4", "Lv15" }, new[] { main.nameLabel.text, main.levelLabel.text });
			// Viewing the character clears the tab's new mark.
			Assert.False(tabs[1].newSprite.gameObject.activeSelf);
		}
	}

	[Fact]
	public void InboxListsTheGiftsAndReadingOneAppliesItsRewardAndRemovesIt()
	{
		using (TestGameServer server = Start())
		{
			// The doubled braces survive the first format, so type 5 becomes "Key x{0}" and then
			// "Key x2" with qty 2.
			Texts("MESSAGETYPE1 = {0} x{{0}}\nMESSAGE2 = Gold\nMESSAGE5 = Key");
			MyData me = Me();
			me.coin = 1000;
			// Three messages: 7 gives 300 gold, 8 comes from a player, and 9 gives two keys.
			server.Replies["messages"] = "{\"err\":0,\"now\":1000,\"messages\":[" +
				"{\"sn\":7,\"send_type\":1,\"msg_type\":2,\"qty\":300,\"keep_dt\":5000}," +
				"{\"sn\":8,\"send_type\":0,\"send_nick\":\"Lee\",\"msg_type\":6,\"qty\":10,\"keep_dt\":9000}," +
				"{\"sn\":9,\"send_type\":1,\"msg_type\":5,\"qty\":2,\"keep_dt\":9000}]}";
			MessageList list = null;
			Lobby(LobbyScene.Message, section =>
			{
				list = section.AddComponent<MessageList>();
				list.grid = Grid(section);
				list.receiveButton = Add<UIButton>(section);
				list.titleLabel = Add<UILabel>(section);
				list.newIcons = new[] { Sprite(section), Sprite(section) };
				list.noneMsg = TestHost.Child(section, "None");
				list.prefab = EngineHost.NewPrefab("test/message", "Message");
				MessageListSlot slot = list.prefab.AddComponent<MessageListSlot>();
				slot.descLabel = Add<UILabel>(list.prefab);
				slot.timeLabel = Add<UILabel>(list.prefab);
				slot.iconSprite = Sprite(list.prefab);
				slot.systemIconSprite = Sprite(list.prefab);
				slot.rewardSprite = Sprite(list.prefab);
			});
			Assert.True(TestHost.RunUntil(() => list.grid.GetItem(1) != null));
			// The grid lists message 9 before message 7; message 8 is not among the two rows.
			Assert.Equal(new[] { "Key x2", "Gold x300" }, new[] { 0, 1 }.Select(i => list.grid.GetItem(i).GetComponent<MessageListSlot>().descLabel.text));
			// All three messages count as unread.
			Assert.Equal(3, me.unread_msg);

			// The reply names 7 as read and sets coin, cash and life, with now and lifecharge for
			// the life timer.
			server.Replies["readmessage"] = "{\"err\":0,\"read_sn_list\":[7],\"coin\":1300,\"cash\":5,\"life\":4,\"now\":1010,\"lifecharge\":1300}";
			list.grid.GetItem(1).SendMessage("OnClickRead");
			Assert.True(TestHost.RunUntil(() => me.coin == 1300));
			Assert.Equal(new[] { "messages", "readmessage?sn=7" }, server.Requests);
			Assert.Equal(new[] { 5, 4 }, new[] { me.cash, me.life });
			// The read message leaves the grid and the unread count drops from 3 to 2.
			Assert.Equal(1, list.grid.GetItemCount());
			Assert.Equal(2, me.unread_msg);
		}
	}

	[Fact]
	public void MissionListShowsTheDailyMissionsAndClaimingOneAppliesItsReward()
	{
		using (TestGameServer server = Start())
		{
			Missions();
			Texts("MISSION6 = {0}/{1}\nREWARD2 = {0} gold");
			MyData me = Me();
			// Sets up the reward popup whose count label is checked after the claim.
			RewardPopup();
			// 101 is done but not claimed (3 reached), 102 is not done (4 of 10), and 201 is done
			// and claimed.
			server.Replies["getmissionlist"] = "{\"err\":0,\"missionlist\":[{\"mission_id\":101,\"accomplish_yn\":true,\"reward_yn\":false,\"acc_cnt\":3}," +
				"{\"mission_id\":102,\"accomplish_yn\":false,\"reward_yn\":false,\"acc_cnt\":4},{\"mission_id\":201,\"accomplish_yn\":true,\"reward_yn\":true}]}";
			MissionList list = null;
			Lobby(LobbyScene.Mission, section =>
			{
				list = section.AddComponent<MissionList>();
				list.uiSpriteGamecenterButtonBG = Sprite(section);
				list.uiSpriteGamecenterIcon = Sprite(section);
				list.grid = Grid(section);
				list.receiveButton = Add<UIButton>(section);
				list.titleLabel = Add<UILabel>(section);
				list.newIcons = new[] { Sprite(section), Sprite(section), Sprite(section) };
				list.checkBoxes = new[] { 0, 1, 2 }.Select(i =>
				{
					UICustomCheckbox box = Add<UICustomCheckbox>(section);
					// The second checkbox starts checked.
					box.startsChecked = i == 1;
					return box;
				}).ToArray();
				list.prefab = EngineHost.NewPrefab("test/mission", "Mission");
				MissionListSlot slot = list.prefab.AddComponent<MissionListSlot>();
				slot.titleLabel = Add<UILabel>(list.prefab);
				slot.descLabel = Add<UILabel>(list.prefab);
				slot.progressLabel = Add<UILabel>(list.prefab);
				slot.accomplishLabel = Add<UILabel>(list.prefab);
				slot.accomplishObject = TestHost.Child(list.prefab, "Accomplished");
				slot.rewardYObject = TestHost.Child(list.prefab, "Rewarded");
				slot.rewardCommon = TestHost.Child(list.prefab, "RewardCommon");
				slot.rewardBuyEvent = TestHost.Child(list.prefab, "RewardBuyEvent");
				slot.rewardObject = Enumerable.Range(0, 5).Select(i => Add<UILabel>(list.prefab).gameObject).ToArray();
				slot.rewardSprite = Sprite(list.prefab);
				slot.rewardCharacterSprite = Sprite(list.prefab);
				slot.iconSprite = Sprite(list.prefab);
			});
			Assert.True(TestHost.RunUntil(() => list.grid.GetItem(1) != null));
			// Mission 102's progress formats its count of 4 and the condition of 10 through
			// MISSION6; mission 101, already done, shows no progress text.
			Assert.Equal(new[] { "[FFA800]t1:", "[FFA800]t2:4/10" }, new[] { 0, 1 }.Select(i =>
			{
				MissionListSlot slot = list.grid.GetItem(i).GetComponent<MissionListSlot>();
				return slot.titleLabel.text + ":" + slot.progressLabel.text;
			}));
			// An unclaimed finished mission enables the receive button and the second tab's new
			// icon.
			Assert.True(list.receiveButton.isEnabled && list.newIcons[1].gameObject.activeSelf);

			server.Replies["getmissionreward"] = "{\"err\":0,\"coin\":1500,\"reward_list\":[{\"id\":101,\"msg_type\":2,\"qty\":500}]}";
			list.grid.GetItem(0).SendMessage("OnClick");
			Assert.True(TestHost.RunUntil(() => me.coin == 1500));
			Assert.Equal(new[] { "getmissionlist", "getmissionreward?id=101" }, server.Requests);
			// The claim sends 101's id, applies coin 1500 and marks the mission rewarded.
			Assert.True(MissionManager.GetMissionData(101).reward_yn);
			// The reward popup formats qty 500 through REWARD2.
			Assert.Equal("500 gold", RewardItemUI.instance.countLabel.text);
			// With nothing left to claim, the receive button and the new icon turn off.
			Assert.False(list.receiveButton.isEnabled || list.newIcons[1].gameObject.activeSelf);
		}
	}

	[Fact]
	public void AMissionAReplyCompletesShowsItsAlarmOnce()
	{
		using (Start())
		{
			Missions();
			GameObject banner = EngineHost.NewPrefab("ui/MissionAlarmUI", "MissionAlarmUI");
			MissionAlarmUI alarm = banner.AddComponent<MissionAlarmUI>();
			alarm.titleLabel = Add<UILabel>(banner);
			alarm.descLabel = Add<UILabel>(banner);
			alarm.tweener = banner.AddComponent<TweenAlpha>();
			// A friend list reply that carries a mission list marks 102 done, and that brings up
			// its alarm with title t2.
			FriendManager.instance.FriendList("{\"err\":0,\"friendlist\":[],\"mission_list\":[{\"mission_id\":102,\"accomplish_yn\":true,\"reward_yn\":false}]}");
			Assert.True(MissionAlarmUI.instance.gameObject.activeSelf);
			Assert.Equal("t2", MissionAlarmUI.instance.titleLabel.text);
			// Ending the tween closes the alarm, and a later CheckAlarm does not show the same
			// mission again.
			MissionAlarmUI.instance.SendMessage("OnEndTween");
			MissionManager.CheckAlarm();
			Assert.False(MissionAlarmUI.instance.gameObject.activeSelf);
		}
	}

	// Daily missions 101 (500 coins) and 102 (10 to reach), continuous 201.
	static void Missions()
	{
		TestHost.WriteResource("text/data/missionList.txt", "[{\"id\":101,\"title\":\"t1\",\"daily_type\":1,\"reward_type\":2,\"reward_qty\":500,\"cond1\":3}," +
			"{\"id\":102,\"title\":\"t2\",\"daily_type\":1,\"reward_type\":4,\"reward_qty\":5,\"cond1\":10},{\"id\":201,\"title\":\"t3\",\"daily_type\":2,\"reward_type\":2,\"reward_qty\":9}]");
		// Clears the mission state so the file just written is what the tests read.
		MissionManager.Reset();
	}

	static string[] Cells(HistoryMain main)
	{
		// Each cell becomes its sprite name, locked or open, plus ",max" and ",new" when those
		// markers show.
		return main.GetComponentsInChildren<HistoryMonsterSlot>().Select(c => c.iconSprite.spriteName + ":" +
			(c.disabledSprite.gameObject.activeSelf ? "locked" : "open") + (c.maxLvSprite.gameObject.activeSelf ? ",max" : "") + (c.newSprite.gameObject.activeSelf ? ",new" : "")).ToArray();
	}

	// A fresh engine with the UI prefabs, a sprite atlas, the game server and grade-2 characters:
	// attackers 101 and 102, defender 103 and 1001 of the second theme.
	static TestGameServer Start()
	{
		TestHost.Reset();
		TestHost.UiPrefabs();
		atlas = new GameObject("Atlas").AddComponent<UIAtlas>();
		// 1001 alone names a prefab, "m"; the others have only a grade and an attack type.
		TestHost.WriteResource("text/data/characterList.txt", "[{\"id\":101,\"name\":\"c1\",\"grade\":2,\"attacktype\":1},{\"id\":102,\"name\":\"c2\",\"grade\":2,\"attacktype\":1},{\"id\":103,\"name\":\"c3\",\"grade\":2,\"attacktype\":2},{\"id\":1001,\"name\":\"c4\",\"prefab\":\"m\",\"grade\":2}]");
		return new TestGameServer();
	}

	// The lobby loaded with the given section's scene, whose root build fills, and the section, hidden
	// until then, opened from its button on the home section.
	static GameObject Lobby(LobbyScene scene, System.Action<GameObject> build)
	{
		GameObject section = null;
		// Only the home section and the chosen section have builders; the callback keeps the
		// chosen root in section.
		TestHost.Scenes(new Dictionary<string, System.Action<GameObject>> {
			{ "lobby_main", root => TestHost.LobbyMain(root) },
			{ "lobby_" + scene.ToString().ToLower(), root => build(section = root) } });
		TestHost.LoadLobby();
		// The section stays hidden until it is opened from the home screen.
		Assert.False(section.activeSelf);
		TestHost.Open(scene);
		return section;
	}

	// The manage section's root with its equipment list, a weapon slot and the list's slot prefab.
	static EquipmentList Equipment(GameObject section)
	{
		ManageCharacterList mcl = TestHost.Manage(section);
		// The equipment list sits on a grid under the manage section's equip camera, which the
		// swap test turns off and on to reopen the list.
		EquipmentList list = Grid(mcl.equipCamera.gameObject).gameObject.AddComponent<EquipmentList>();
		list.characterList = mcl;
		list.nameLabel = Add<UILabel>(section);
		list.countLabel = Add<UILabel>(section);
		list.iconSprite = Sprite(section);
		list.weaponSlot = Add<EquipmentSlot>(section);
		list.weaponSlot.uiSpriteBG = Sprite(list.weaponSlot.gameObject);
		list.weaponSlot.iconTexture = Add<UITexture>(list.weaponSlot.gameObject);
		list.prefab = EngineHost.NewPrefab("test/equip", "Equip");
		EquipmentListSlot slot = list.prefab.AddComponent<EquipmentListSlot>();
		slot.iconTexture = Add<UITexture>(list.prefab);
		slot.gradeLabel = Add<UILabel>(list.prefab);
		slot.nameLabel = Add<UILabel>(list.prefab);
		slot.descLabel = Add<UILabel>(list.prefab);
		slot.equipButton = Add<UIButton>(list.prefab);
		slot.sellButton = Add<UIButton>(list.prefab);
		return list;
	}

	static UICustomGrid Grid(GameObject parent)
	{
		GameObject panel = TestHost.Child(parent, "Panel");
		// A 1000 by 1000 clip keeps every test row inside it, so the grid fills them all.
		panel.AddComponent<UIPanel>().clipRange = new Vector4(0f, 0f, 1000f, 1000f);
		panel.AddComponent<UIDraggablePanel>();
		UICustomGrid grid = TestHost.Child(panel, "Grid").AddComponent<UICustomGrid>();
		grid.arrangement = UIGrid.Arrangement.Vertical;
		return grid;
	}

	// The player, every tutorial done, owning 101-103 as csn 11-13, with 11 (and slot2) in the party.
	static MyData Me(int slot2 = 0)
	{
		MyData me = FriendManager.instance.myData = new MyData();
		// A tutorial step of -1 means every tutorial is done.
		me.tutorial_step = -1;
		me.character_list.AddRange(new[] { 101, 102, 103 }.Select((c, i) => new CharacterData { csn = 11 + i, character = c }));
		me.csn = 11;
		me.slot2csn = slot2;
		return me;
	}

	static T Slot<T>(GameObject parent) where T : CharacterSlotBase
	{
		// Fills the fields every character slot needs: name, texture, grade gauge and attack type
		// icons.
		T slot = Add<T>(parent);
		slot.nameLabel = Add<UILabel>(slot.gameObject);
		slot.texture = Add<UITexture>(slot.gameObject);
		slot.gradeGauge = Gauge(slot.gameObject);
		slot.atkTypeIcons = Icons(slot.gameObject);
		return slot;
	}

	static void Texts(string lines)
	{
		// Loads the given key = value lines as the texts and reloads them, so tests only define
		// the keys they read.
		Localization.instance.ChangeText("", lines);
		Localization.Reload();
	}

	static UISprite Sprite(GameObject parent)
	{
		return TestHost.Sprite(parent, atlas);
	}

	[Fact]
	public void ASwappedWeaponIsBackInTheEquipmentListWhenItOpensAgain()
	{
		using (TestGameServer server = Start())
		{
			// Both items are weapons, so equipping one replaces the other.
			TestHost.WriteResource("text/data/equipList.txt", "[{\"id\":501,\"grade\":3,\"cate1\":1,\"name\":\"sword\"},{\"id\":502,\"grade\":2,\"cate1\":1,\"name\":\"axe\"}]");
			// Character 11 starts with the sword, serial 1001, equipped; the axe, 1002, is in the
			// inventory.
			FriendManager.instance.Login("{\"tutorial_step\":-1,\"characters\":[{\"ctype\":101,\"csn\":11,\"weapon_isn\":1001}]," +
				"\"inventory\":[{\"isn\":1001,\"item_id\":501,\"equip_yn\":1},{\"isn\":1002,\"item_id\":502,\"equip_yn\":0}]}");
			EquipmentList list = null;
			GameObject manage = Lobby(LobbyScene.Manage, section => list = Equipment(section));
			TestHost.ClickCharacter(FriendManager.instance.myData.character_list[0]);
			manage.SendMessage("RunEquip");
			TestHost.Run(0.04f);
			UICustomGrid grid = list.GetComponent<UICustomGrid>();
			server.Replies["equip"] = "{\"err\":0,\"weapon_isn\":1002}";
			// Row 0 is the axe, since the worn sword is not listed; swapping asks for confirmation
			// before the request.
			grid.GetItem(0).SendMessage("ClickEquip");
			PopupUI.instance.SendMessage("onPressOk");
			Assert.True(TestHost.RunUntil(() => FriendManager.instance.myData.character_list[0].weapon_isn == 1002));
			// Turning the equip camera off and on reopens the list.
			list.characterList.equipCamera.gameObject.SetActive(false);
			list.characterList.equipCamera.gameObject.SetActive(true);
			TestHost.Run(0.04f);
			// The sword, no longer worn, is back in the list at row 0.
			Assert.Equal("sword", grid.GetItem(0).GetComponent<EquipmentListSlot>().nameLabel.text);
		}
	}
}
