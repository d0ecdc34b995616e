/*
 * Runs the stage-play flow end to end against a TestGameServer fake and the TestHost/EngineHost
 * scene harness: tutorial choice, the story stage list, random helpers, boost items, start, pause
 * and exit, game-over reports, auto-play battles and a boss cast. Every test calls Begin first,
 * which resets the harness and shared game state and returns the player's MyData, then builds only
 * what it needs with Lobby, Battle, LevelUi or ResultPanel. Scenes are built on demand by the
 * delegates in scenes and by EngineHost.SceneBuilder, and each scene request is appended to asked
 * so load order can be asserted. The static fields are reassigned per test; xUnit runs one class's
 * tests one at a time, which this shared state depends on.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static TestHost;

public class StagePlayTests
{
	/// <summary>
	/// Scene names in the order they were requested, from TestHost.Scenes in Begin; tests compare
	/// it with sequences such as loading then sceneBase.
	/// </summary>
	static List<string> asked;
	/// <summary>
	/// Scene name to builder, which is handed the scene's root object; Begin seeds it with loading
	/// only, and Lobby adds the lobby sections and a minimal sceneBase.
	/// </summary>
	static Dictionary<string, System.Action<GameObject>> scenes;
	/// <summary>
	/// The helper list built by the lobby_ready builder, so it stays unset until that scene has
	/// loaded.
	/// </summary>
	static FriendList friends;
	/// <summary>
	/// The ClickStartGame object in the ready scene, set by the same builder.
	/// </summary>
	static GameObject start;
	/// <summary>
	/// Set when the lobby's sceneBase builder runs, so a non-null value tells a test that the
	/// battle scene has loaded.
	/// </summary>
	static ClickSummon summon;
	/// <summary>
	/// The result panel that Battle's scene builder captures when it builds sceneBase.
	/// </summary>
	static LevelResultUIPanel result;

	/// <summary>
	/// Rows are (cleared, connected, tutorial): the tutorial level manager is expected only when
	/// the stage tutorial is still open and the session is connected; in every other row the
	/// player's own party stays.
	/// </summary>
	[Theory]
	[InlineData(false, true, true)]
	[InlineData(true, true, false)]
	[InlineData(false, false, false)]
	public void FirstPlayOnAConnectedSessionGetsTheStageTutorialWithItsFixedParty(bool cleared, bool connected, bool tutorial)
	{
		// Stage 0 gets an empty level file from Begin, so nothing else is loaded.
		MyData me = Begin(0);
		// Storing TUTORIAL_STEP.STAGE marks the stage tutorial as done; 0 leaves it to be played.
		me.tutorial_step = cleared ? (long)TUTORIAL_STEP.STAGE : 0L;
		SharedData.isConnected = connected;

		// Adding LevelBase is what leaves a LevelManager on the object, and
		// GetComponent<LevelManager> also returns the LevelManager_Tutorial subtype, so the next
		// line can tell which one was chosen.
		LevelManager manager = new GameObject("LevelBase").AddComponent<LevelBase>().GetComponent<LevelManager>();
		Assert.Equal(tutorial, manager is LevelManager_Tutorial);
		// With the tutorial the party becomes csn 2 with 1 in the first slot; without it myCsn
		// keeps the 10 that Begin set and the first slot reads 0.
		Assert.Equal(tutorial ? new[] { 2, 1 } : new[] { 10, 0 }, new[] { SharedData.myCsn, SharedData.slot[0].Get() });
		// The null-conditional keeps the expected value null when no random friend was set.
		Assert.Equal(tutorial ? "Monster" : null, FriendManager.instance.RandomFriendData?.nick);
	}

	[Fact]
	public void StoryStageListShowsTheFetchedClearTimesAndLocksStagesNotReached()
	{
		using (TestGameServer server = new TestGameServer())
		{
			// Stage -1 has no real level; what the list shows comes from me.stage 10101 set by
			// Begin and from the fetched times.
			Begin(-1);
			// One record: stage 10101 cleared in 65 seconds, which the first button shows as 01:05
			// (1 minute, 5 seconds).
			server.Replies["getmydungeoncleartime"] = "{\"err\":0,\"records\":[{\"dungeon_id\":10101,\"sec\":65}]}";
			// Gives stages 10101 to 10103 the single mob 5; the private cache is emptied next so
			// the lists come from this file rather than from entries kept by an earlier test.
			TestHost.WriteResource("text/data/mobList.txt", "[" + string.Join(",", Enumerable.Range(10101, 3).Select(s => "{\"stageIndex\":" + s + ",\"mobList\":[5]}")) + "]");
			((IDictionary<int, List<int>>)typeof(StageDataManager).GetField("stageMobList_", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
			// The atlas holds a sprite named 5, so the mob icon has a sprite to show.
			UIAtlas atlas = new GameObject("Atlas").AddComponent<UIAtlas>();
			atlas.spriteList.Add(new UIAtlas.Sprite { name = "5" });

			GameObject list = new GameObject("Dungeon");
			// Kept inactive while components and children are wired, so their startup code runs
			// only after every reference is in place, once the list is activated below.
			list.SetActive(false);
			list.AddComponent<UIGrid>().inactiveInvisible = false;
			DungeonSlotList slots = list.AddComponent<DungeonSlotList>();
			GameObject tabGo = new GameObject("Tab");
			// The tab sends its events to the list object that carries DungeonSlotList.
			UIDungeonTab tab = slots.uiDungeonTab = tabGo.AddComponent<UIDungeonTab>();
			tab.eventListener = list;
			tab.currentAreaInfo = tabGo;
			tab.uiButtonPrevArea = Add<UIButton>(tabGo);
			tab.uiButtonNextArea = Add<UIButton>(tabGo);
			tab.uiLabelCurrentArea = Add<UILabel>(tabGo);
			tab.uiLabelCurrentArea.font = Add<UIFont>(tabGo);
			tab.uiSpriteCurrentAreaIcon = Sprite(tabGo, atlas);
			tab.uiSpriteNextAreaIcon = Sprite(tabGo, atlas);
			tab.uiSpritePrevAreaIcon = Sprite(tabGo, atlas);
			// Three buttons, for stages 1-1 to 1-3.
			DungeonSelectButton[] buttons = new DungeonSelectButton[3];
			for (int i = 0; i < 3; i++)
			{
				DungeonSelectButton b = buttons[i] = TestHost.Child(list, "Stage" + i).AddComponent<DungeonSelectButton>();
				b.themeSprite = Sprite(b.gameObject, atlas);
				b.indexLabel = Add<UILabel>(b.gameObject);
				b.timeLabel = Add<UILabel>(b.gameObject);
				b.rankButton = Add<UIButton>(b.gameObject);
				b.enterButton = Add<UIButton>(b.gameObject);
				b.lockObject = TestHost.Child(b.gameObject, "Lock");
				b.newSprite = Add<UISprite>(b.gameObject);
				b.iconSprites = new[] { Sprite(b.gameObject, atlas), Sprite(b.gameObject, atlas) };
			}
			list.SetActive(true);

			// Advances frames until the third button is labelled 1-3, the last label filled, or
			// returns false if that never happens.
			Assert.True(TestHost.RunUntil(() => buttons[2].indexLabel.text == "1-3"));
			// Exactly one request: the clear times are fetched once.
			Assert.Equal(new[] { "getmydungeoncleartime" }, server.Requests);
			// Stages without a record show a dash.
			Assert.Equal(new[] { "01:05", "-", "-" }, buttons.Select(b => b.timeLabel.text));
			// Only the stage after the last cleared one (10102) is marked new.
			Assert.Equal(new[] { false, true, false }, buttons.Select(b => b.newSprite.gameObject.activeSelf));
			// Stage 10103 is beyond the next stage, so it is locked and its enter button disabled.
			Assert.Equal(new[] { false, false, true }, buttons.Select(b => b.lockObject.activeSelf));
			Assert.Equal(new[] { true, true, false }, buttons.Select(b => b.enterButton.isEnabled));
			// The one-mob list fills the first icon with sprite 5 and hides the second.
			Assert.Equal("5", buttons[0].iconSprites[0].spriteName);
			Assert.False(buttons[0].iconSprites[1].gameObject.activeSelf);
		}
	}

	[Fact]
	public void RandomHelperFromTheServerJoinsTheStageAndIsForgottenWhenItEnds()
	{
		using (TestGameServer server = new TestGameServer())
		{
			// Stage 10102 is the next stage after 10101, the one Begin marks cleared.
			Begin(10102);
			// One random helper, u9 named Kim, whose ctype 101 becomes the summon icon's sprite
			// name.
			server.Replies["randomfriendlist"] = "{\"err\":0,\"list\":[{\"openid\":\"u9\",\"nick\":\"Kim\",\"ctype\":101,\"lv\":12}]}";
			// pickup_reset_dt 1600 against now 1000 leaves 600 seconds on the helper's pickup
			// timer.
			server.Replies["startgame"] = "{\"err\":0,\"gamekey\":\"K1\",\"life\":4,\"now\":1000,\"lifecharge\":1300,\"pickup_reset_dt\":1600}";
			// Answers the failed-run report sent when the player exits the battle.
			server.Replies["gameoverfailed"] = "{\"err\":0,\"life\":4}";
			Lobby();
			LobbySceneBase.instance.SwitchScene(LobbyScene.Ready); // a stage's Enter on the dungeon section
			// A few frames let the ready scene build, which sets friends and start.
			TestHost.Run(0.04f);
			// SendMessage calls the named method on every component of the object, here the
			// random-helper button handler.
			friends.SendMessage("OnClickRandomFriend");
			// The request is asynchronous, so the test waits until the helper's id is stored.
			Assert.True(TestHost.RunUntil(() => SharedData.friendUserId != null));
			Assert.Equal(new[] { "u9", "Kim" }, new[] { SharedData.friendUserId, friends.nameLabel.text });
			Assert.True(friends.arrowSprite.gameObject.activeSelf);

			// Starting the stage loads the battle scene, whose summon button takes the helper's
			// ctype as its icon.
			start.SendMessage("OnClick");
			Assert.True(TestHost.RunUntil(() => summon != null && summon.iconSprite.spriteName == "101"));
			// The helper's openid rides on the start request as fopenid.
			Assert.Equal(new[] { "randomfriendlist", "startgame?stage=10102&fopenid=u9" }, server.Requests);
			// 1600 - 1000 = 600, from the startgame reply.
			Assert.Equal(600f, FriendManager.instance.RandomFriendData.pickup_timer.remainTime);
			// btnIndex 3 makes this pause-panel button the exit, as in the pause test below.
			GameObject exit = TestHost.Child(LevelUi().pausePanel.gameObject, "Exit");
			exit.AddComponent<ClickPausePanelButton>().btnIndex = 3;
			// The game is paused first, as it is when the panel is used; the exit then asks for
			// confirmation, answered with onPressOk.
			LevelUIManager.instance.PauseGame(true);
			exit.SendMessage("OnClick");
			PopupUI.instance.SendMessage("onPressOk");
			// Leaving the battle returns to the dungeon section, not the ready one.
			Assert.True(TestHost.RunUntil(() => LobbySceneBase.IsCurrentScene(LobbyScene.Dungeon)));
			Assert.Equal(new[] { true, false }, new[] { LobbySceneBase.instance.dungeonMain.activeSelf, LobbySceneBase.instance.readyMain.activeSelf });
			// Entering the ready section again must show no helper and start without one.
			LobbySceneBase.instance.SwitchScene(LobbyScene.Ready);
			TestHost.Run(0.04f);
			Assert.Null(SharedData.friendUserId);
			Assert.False(friends.arrowSprite.gameObject.activeSelf);
			start.SendMessage("OnClick");
			// Four requests: helper list, first start, failed-run report, second start.
			Assert.True(TestHost.RunUntil(() => server.Requests.Count == 4));
			Assert.Equal("startgame?stage=10102", server.Requests[3]);
		}
	}

	[Fact]
	public void BoostItemsAreChosenOnlyWhenTheCoinsCoverThemAndARandomItemIsBought()
	{
		using (TestGameServer server = new TestGameServer())
		{
			MyData me = Begin(10102);
			// 1000 coins before the random item is bought.
			me.coin = 1000;
			// The server sets the coins to 300 and hands out item 3.
			server.Replies["getrandomitem"] = "{\"err\":0,\"coin\":300,\"item_id\":3}";
			GameObject root = new GameObject("Items");
			// Inactive while the panel is wired, as with the stage list.
			root.SetActive(false);
			MyItemPanel items = root.AddComponent<MyItemPanel>();
			items.itemDesc = Add<OneShotItemDesc>(root);
			items.itemDesc.descLabel = Add<UILabel>(root);
			items.itemDesc.upperSprite = Add<UISprite>(root);
			items.itemDesc.lowerSprite = Add<UISprite>(root);
			items.randomItemTexture = Add<UITexture>(root);
			items.randomItemPriceLabel = Add<UILabel>(root);
			items.randomItemCheck = TestHost.Child(root, "Check");
			items.randomItemEmpty = Add<UISprite>(root);
			GameObject row = TestHost.Child(root, "Row");
			OneShotItemSlot[] slots = new OneShotItemSlot[7];
			// Seven slots, item types 1 to 7, each with its texture registered at
			// ui/oneshotitem/item_1 to item_7.
			for (int i = 0; i < 7; i++)
			{
				GameObject go = TestHost.Child(row, "Item" + (i + 1));
				go.AddComponent<UICustomCheckbox>().startsChecked = false;
				slots[i] = go.AddComponent<OneShotItemSlot>();
				slots[i].itemType = (ONESHOT_ITEM_TYPE)(i + 1);
				slots[i].priceLabel = Add<UILabel>(go);
				Add<UITexture>(go);
				EngineHost.RegisterResource("ui/oneshotitem/item_" + (i + 1), new Texture2D(64, 64));
			}
			// The checkboxes are kept in slot order.
			items.checkBoxes = slots.Select(s => s.GetComponent<UICustomCheckbox>()).ToArray();
			root.SetActive(true);
			TestHost.Run(0.04f);

			// Buying asks for confirmation first, answered with onPressOk.
			root.SendMessage("BuyRandomItem");
			PopupUI.instance.SendMessage("onPressOk");
			Assert.True(TestHost.RunUntil(() => me.randomitemid == 3));
			// The query carries the sid S set by Begin.
			Assert.Equal(new[] { "getrandomitem?sid=S&pvp=0&boss=0" }, server.Requests);
			// The coin count is replaced by the server's 300, not decreased locally.
			Assert.Equal(300, me.coin);
			Assert.True(items.randomItemCheck.activeSelf);

			// With 300 coins, the first item at 200 is chosen, while the seventh at 500 is refused
			// with the SHOP1 popup; the asserts show DEF_5 set and AUTOSKILL not.
			slots[0].SendMessage("OnClick");
			slots[6].SendMessage("OnClick");
			Assert.Equal("SHOP1", PopupUI.instance.msgLabel.text);
			Assert.Equal(new[] { "200", "500" }, new[] { slots[0], slots[6] }.Select(s => s.priceLabel.text));
			Assert.True(SharedData.CheckItemInfo(ONESHOT_ITEM_TYPE.DEF_5));
			Assert.False(SharedData.CheckItemInfo(ONESHOT_ITEM_TYPE.AUTOSKILL));
			// The price read back for the choices equals CommonData.oneshotItemCoin.
			Assert.Equal(CommonData.oneshotItemCoin, SharedData.GetOneshotItemPrice());
		}
	}

	[Fact]
	public void StartSendsTheChoicesAppliesTheReplyAndLoadsTheBattleBehindTheLoadingScreen()
	{
		using (TestGameServer server = new TestGameServer())
		{
			MyData me = Begin(10102);
			// The reply sets life 4, cash 9 and coin 700, which the asserts read back.
			server.Replies["startgame"] = "{\"err\":0,\"gamekey\":\"K1\",\"life\":4,\"cash\":9,\"coin\":700,\"now\":1000,\"lifecharge\":1300,\"pickup_reset_dt\":1600}";
			// ATK_5 and AUTOPLAY are sent as itemid=2 and itemid=6, followed by randomitemid=3.
			SharedData.SetItemInfo(ONESHOT_ITEM_TYPE.ATK_5, true);
			SharedData.SetItemInfo(ONESHOT_ITEM_TYPE.AUTOPLAY, true);
			me.randomitemid = 3;

			new GameObject("StartButton").AddComponent<ClickStartGame>().SendMessage("OnClick");
			// Waits until the loading scene and sceneBase have both been requested.
			Assert.True(TestHost.RunUntil(() => asked.Count == 2));
			Assert.Equal(new[] { "startgame?stage=10102&itemid=2&itemid=6&randomitemid=3" }, server.Requests);
			Assert.Equal(new[] { "loading", "sceneBase" }, asked);
			Assert.Equal("K1", SharedData.gameKey);
			// The start also raises stagePlayCount from 0 to 1.
			Assert.Equal(new[] { 4, 9, 1 }, new[] { me.life, me.cash, FriendManager.instance.stagePlayCount });
			// 700 - 200 - 100 = 400.
			Assert.Equal(700 - 200 - 100, me.coin); // read net of the chosen items' prices
		}
	}

	[Fact]
	public void StoryStartWithNoLifeOffersTheKeyShopAndSendsNothing()
	{
		using (TestGameServer server = new TestGameServer())
		{
			// With no life left, the start is stopped before any request.
			Begin(10102).life = 0;
			new GameObject("StartButton").AddComponent<ClickStartGame>().SendMessage("OnClick");
			// 1.5 seconds gives a request time to appear if one were sent.
			TestHost.Run(1.5f);
			Assert.Empty(server.Requests);
			// ERROR3 is the popup that offers the key shop.
			Assert.Equal("ERROR3", PopupUI.instance.msgLabel.text);
		}
	}

	[Fact]
	public void CheatDetectedAtGameOverLeavesTheBattleWithoutAnErrorPopup()
	{
		using (TestGameServer server = new TestGameServer())
		{
			Begin(10102);
			// An error reply whose reason marks the run as cheating.
			server.Replies["gameoverfailed"] = "{\"err\":1,\"reason\":\"gameover-cheat-detected\"}";
			LevelUIManager ui = LevelUi();
			// Activating the result panel is what sends the failed-run report.
			LevelResultUIPanel panel = ResultPanel();
			panel.gameObject.SetActive(true);

			// The battle fades out instead of showing the error.
			Assert.True(TestHost.RunUntil(() => LevelUIManager.IsFading()));
			// Exactly one report, carrying the K1 game key from Begin.
			Assert.StartsWith("gameoverfailed?gamekey=K1&", Assert.Single(server.Requests));
			Assert.False(panel.gameObject.activeSelf);
			// The popup's camera stays off, so no error popup shows.
			Assert.False(PopupUI.instance.rootCamera.gameObject.activeSelf);
			Assert.False(ui.levelClear.gameObject.activeSelf);
		}
	}

	[Fact]
	public void PauseResumesOrExitsReportingTheFailedRunAndReturnsToTheDungeonLobby()
	{
		using (TestGameServer server = new TestGameServer())
		{
			MyData me = Begin(10102);
			server.Replies["gameoverfailed"] = "{\"err\":0,\"life\":4,\"coin\":900,\"now\":1000,\"lifecharge\":1300}";
			LevelUIManager ui = LevelUi();
			GameObject resume = TestHost.Child(ui.pausePanel.gameObject, "Resume"), exit = TestHost.Child(ui.pausePanel.gameObject, "Exit");
			// btnIndex 1 is resume and 3 is exit.
			resume.AddComponent<ClickPausePanelButton>().btnIndex = 1;
			exit.AddComponent<ClickPausePanelButton>().btnIndex = 3;
			// Pausing stops game time by setting timeScale to 0.
			ui.PauseGame(true);
			Assert.Equal(0f, Time.timeScale);

			// Resume sets timeScale back to 1 and hides the panel.
			resume.SendMessage("OnClick");
			Assert.Equal(1f, Time.timeScale);
			Assert.False(ui.pausePanel.gameObject.activeSelf);

			ui.PauseGame(true);
			// Exit asks for confirmation, answered with onPressOk.
			exit.SendMessage("OnClick");
			PopupUI.instance.SendMessage("onPressOk");
			Assert.True(TestHost.RunUntil(() => asked.Count == 2));
			// The report carries zero chest opens, tags and auto-play, then the battle log in p.
			Assert.StartsWith("gameoverfailed?gamekey=K1&chestopencnt=0&tagcnt=0&autoplay=0&p=", Assert.Single(server.Requests));
			Assert.Equal(new[] { "loading", "lobby_main" }, asked);
			// The lobby is told to open on the dungeon section.
			Assert.Equal(LobbyEnterBehavior.Dungeon, SharedData.lobbyEnterBehavior);
			// Life and coins are taken from the reply: 4 and 900.
			Assert.Equal(new[] { 4, 900 }, new[] { me.life, me.coin });
		}
	}

	[Fact]
	public void StoryStageOnAutoPlayFightsThroughBothMapsAndReportsTheClearWithTheBattleLog()
	{
		using (TestGameServer server = new TestGameServer())
		{
			MyData me = Begin(10102);
			// Game key K2 marks the report that follows as this run's.
			server.Replies["startgame"] = "{\"err\":0,\"gamekey\":\"K2\",\"life\":4,\"coin\":700,\"now\":1000,\"lifecharge\":1300}";
			// The reply raises coin to 900, adds 120, sets csn 10's exp to 80 and drops a 50-coin
			// reward.
			server.Replies["gameover"] = "{\"err\":0,\"detail\":{\"life\":4,\"coin\":900,\"addcoin\":120,\"now\":1000,\"lifecharge\":1300,\"updatecharacter\":[{\"csn\":10,\"exp\":80}],\"dropitemlist\":[{\"type\":2,\"coin\":50}]}}";
			SharedData.SetItemInfo(ONESHOT_ITEM_TYPE.AUTOPLAY, true);
			// Builds the data, prefabs and scene builders the battle needs.
			Battle();
			// One key monster 501 at point 1-2 that attacks first and sees 8 units; it is placed
			// twice on the first map and once on the second, so there are three kills.
			string mob = "{\"mob\":\"501\",\"point\":\"1-2\",\"keymob\":true,\"firstattack\":true,\"sight\":8}";
			// nature_1 ends at door 2 and nature_2 starts at door 1, matching the doors Map
			// builds.
			TestHost.WriteResource("text/level/10102.txt", "[{\"level\":\"nature_1\",\"endpoint\":2,\"detail\":[{\"round\":[{\"mobs\":[" + mob + "," + mob +
				"]}]}]},{\"level\":\"nature_2\",\"startpoint\":1,\"detail\":[{\"round\":[{\"mobs\":[" + mob + "]}]}]}]");
			// The slime prefab uses the mob AI with patrolling.
			TestHost.UnitPrefabs("slime", "_MobAI", "Patrol");

			new GameObject("StartButton").AddComponent<ClickStartGame>().SendMessage("OnClick");
			// The monsters go for the hero as he comes within their sight, before he strikes.
			Assert.True(TestHost.RunUntil(() => System.Array.Exists(LevelManager.instance?.GetMonsterAIList() ?? new AI[0], m => m.IsTargetedState() && m.status.hp == m.status.maxhp)), TestHost.Log.ToString());
			// Auto-play fights on until the level records the clear.
			Assert.True(TestHost.RunUntil(() => LevelScoreData.instance.isCleared), TestHost.Log.ToString());
			// Both maps load after sceneBase, in order.
			Assert.Equal(new[] { "loading", "sceneBase", "nature_1", "nature_2" }, asked);
			AI hero = LevelManager.instance.GetMyPlayerAI();
			// The hero was hurt, since the monsters struck first, but survived.
			Assert.InRange(hero.status.hp, 1, hero.status.maxhp - 1);
			Assert.Equal(3, BattleLogManager.LogString2().Split("|K1F5,").Length - 1); // the three kills of monster 501

			// The clear screen shows the result, which reports the run and applies its reward.
			result.gameObject.SetActive(true);
			// Activating the result sends the report and, once it is applied, shows the reward
			// panel.
			Assert.True(TestHost.RunUntil(() => result.stageRewardPanel.gameObject.activeSelf), TestHost.Log.ToString());
			// Only the auto-play item (6) was chosen; the report's p is the battle log encoded
			// with CryptUtil.XOREncode.
			Assert.Equal(new[] { "startgame?stage=10102&itemid=6", "gameover?gamekey=K2&chestopencnt=0&tagcnt=0&autoplay=0&p=" + CryptUtil.XOREncode(BattleLogManager.LogString2()) }, server.Requests);
			Assert.Matches(@"^S10102,.*\|E[0-9.]+\|T0,", BattleLogManager.LogString2()); // started, then ended after the kills
			// 900 - 100 = 800; the stage advances from 10101 to 10102 and the round's coin is the
			// 120 added.
			Assert.Equal(new[] { 4, 900 - 100, 80, 10102, 120 }, new[] { me.life, me.coin, me.character_list[0].exp, me.stage, LevelScoreData.instance.coin }); // coin read net of the auto-play item
			Assert.Equal(LobbyEnterBehavior.Dungeon, SharedData.lobbyEnterBehavior);
			Assert.DoesNotContain("[Exception]", TestHost.Log.ToString());

			// The dice has no ending clip for one reward: a tap on it still brings the result with the reward.
			TestHost.Run(1.1f);
			// The run above outlasts the dice's 1-second start clip, the only clip ResultPanel
			// gives it, before the tap.
			result.stageRewardPanel.SendMessage("ClickDice");
			Assert.True(TestHost.RunUntil(() => result.clearedResult.gameObject.activeSelf), TestHost.Log.ToString());
			// The 50 comes from the reply's dropped coin reward.
			Assert.Equal("50", result.clearedResult.rewardItems[0].rewardItem.coinLabel.text);
			Assert.DoesNotContain("[Exception]", TestHost.Log.ToString());
		}
	}

	[Fact]
	public void FinalMapClearedAsTheGamePausesComesOnceItResumes()
	{
		using (TestGameServer server = new TestGameServer())
		{
			Begin(10102);
			server.Replies["startgame"] = "{\"err\":0,\"gamekey\":\"K2\",\"life\":4,\"coin\":700,\"now\":1000,\"lifecharge\":1300}";
			SharedData.SetItemInfo(ONESHOT_ITEM_TYPE.AUTOPLAY, true);
			Battle();
			// A single map with one key monster, so its fall ends the level.
			TestHost.WriteResource("text/level/10102.txt", "[{\"level\":\"nature_1\",\"detail\":[{\"round\":[{\"mobs\":[{\"mob\":\"501\",\"point\":\"1-2\",\"keymob\":true,\"firstattack\":true,\"sight\":8}]}]}]}]");
			TestHost.UnitPrefabs("slime", "_MobAI", "Patrol");

			new GameObject("StartButton").AddComponent<ClickStartGame>().SendMessage("OnClick");
			// The pause comes on the frame the key monster falls, before the level has seen it.
			Assert.True(TestHost.RunUntil(() => LevelManager.instance?.GetMonsterAIList()?.Length > 0 && LevelManager.instance.GetMonsterAIList()[0].IsDead()), TestHost.Log.ToString());
			// Paused on the frame the monster falls, so the level's own check has not run.
			LevelUIManager.instance.PauseGame(true);
			TestHost.Run(0.1f);
			// A tenth of a second paused records no clear.
			Assert.False(LevelScoreData.instance.isCleared);
			// Resuming lets the level see the fallen key monster and record the clear.
			LevelUIManager.instance.PauseGame(false);
			Assert.True(TestHost.RunUntil(() => LevelScoreData.instance.isCleared), TestHost.Log.ToString());
		}
	}

	[Fact]
	public void BossRunCastsThePhasesSkillButOnlyItsClipsEventsStrike()
	{
		using (TestGameServer server = new TestGameServer())
		{
			MyData me = Begin(70101);
			// The boss run starts with 5 boss lives; the reply sets 4.
			me.boss_life = 5;
			server.Replies["bossstart"] = "{\"err\":0,\"gamekey\":\"K3\",\"boss_life\":4,\"boss_id\":8002}";
			Battle();
			TestHost.WriteResource("text/level/70101.txt", "[{\"level\":\"boss_1\",\"detail\":[{\"round\":[{\"mobs\":[{\"mob\":\"701\",\"point\":\"1-1\",\"boss\":1}]}]}]}]");
			// The boss: one phase casting skill02, a summon that its attack manager makes on the clip's events.
			AI_Boss prefab = (AI_Boss)TestHost.UnitPrefabs("boss", "_MobAI", "BossAttack", typeof(AI_Boss));
			// One phase with one pattern whose only skill is skill02 at rate 1, so skill02 is
			// always picked.
			prefab._bossAttackPhases = new[] { new BossPhase { attackPatterns = new[] { new BossSkillPattern { useSkillRates = new[] { new BossUseSkillRate { skillName = "skill02", rate = 1 } } } } } };
			// The boss prefab as it was registered, edited before the stage spawns it.
			GameObject boss = (GameObject)Resources.Load("ai/boss");
			boss.AddComponent<CharacterController>();
			SkillManager skills = boss.GetComponentInChildren<SkillManager>();
			// The first skill is kept and skill02 added at index 1, with a 10-second cool time and
			// range 20.
			skills.skillList = new[] { skills.skillList[0], new SkillData { aniName = "skill02", coolTime = 10f, range = 20f } };
			// A 0.3-second clip with no events, so the cast ends without a strike.
			skills.GetComponent<Animation>().AddClip(new AnimationClip { length = 0.3f }, "skill02");
			// The attack manager maps skill02 to a Recall attack, which acts only on the clip's
			// events.
			TestHost.Child(boss, "Attack").AddComponent<BossAttackManager>()._attackData = new[] { new BossAttackData { aniName = "skill02", attackType = BossAttackType.Recall } };

			new GameObject("StartButton").AddComponent<ClickStartGame>().SendMessage("OnClick");
			Assert.True(TestHost.RunUntil(() => LevelManager.instance?.GetMonsterAIList()?.Length > 0), TestHost.Log.ToString());
			SkillManager cast = LevelManager.instance.GetMonsterAIList()[0].GetRootGameObject().GetComponentInChildren<SkillManager>();
			// Index 1 is skill02, the boss's cast.
			Assert.True(TestHost.RunUntil(() => cast.GetUsingSkillIndex() == 1), TestHost.Log.ToString());
			TestHost.Run(1f); // the cast is over, and no clip event fired
			AI hero = LevelManager.instance.GetMyPlayerAI();
			// Full hp shows that the cast itself dealt no damage.
			Assert.Equal(hero.status.maxhp, hero.status.hp);
			Assert.DoesNotContain("[Exception]", TestHost.Log.ToString());
		}
	}

	// A battle's data rows (the hero 101, the slime 501 and the boss 701, all at level 1), the hero's prefabs
	// with his one active skill, which has a button on the HUD, the battle's other prefabs, and its scenes
	// built as they are asked for: sceneBase (keeping its result screen) and the maps.
	static void Battle()
	{
		// The hero (101) has attack type 1; the slime (501) and the boss (701) have type 2; all
		// are grade 1.
		TestHost.WriteResource("text/data/characterList.txt", "[{\"id\":101,\"prefab\":\"hero\",\"grade\":1,\"attacktype\":1},{\"id\":501,\"prefab\":\"slime\",\"grade\":1,\"attacktype\":2},{\"id\":701,\"prefab\":\"boss\",\"grade\":1,\"attacktype\":2}]");
		// Grade 1 level 1 stats for both tables; the rows name no character.
		TestHost.WriteResource("text/data/statusAttack.txt", "[{\"grade\":1,\"detail\":[{\"level\":1,\"atk\":100,\"def\":10,\"hp\":1000}]}]");
		TestHost.WriteResource("text/data/statusDefense.txt", "[{\"grade\":1,\"detail\":[{\"level\":1,\"atk\":20,\"hp\":300}]}]");
		TestHost.WriteResource("text/data/levelUpGoldList.txt", "[{\"level\":1,\"maxExp\":100,\"giveExp\":10}]");
		TestHost.UnitPrefabs("hero", "_AI", "FreeMove");
		SkillManager skills = ((GameObject)Resources.Load("ai/hero")).GetComponentInChildren<SkillManager>();
		// Keeps the first skill and adds skill01, cool time 5, whose icon is named hero_on; its
		// hero_off icon is registered next.
		skills.skillList = new[] { skills.skillList[0], new SkillData { aniName = "skill01", coolTime = 5f, skillIcon = new Texture2D(2, 2) { name = "hero_on" } } };
		EngineHost.RegisterResource("ui/skillIcons/hero_off", new Texture2D(2, 2));
		// The built button is activated and registered as ui/SkillButton, so the HUD can load it.
		GameObject button = TestHost.Build<ClickSkill>("SkillButton", null).gameObject;
		button.SetActive(true);
		EngineHost.RegisterResource("ui/SkillButton", button);
		EngineHost.NewPrefab("ai/common_passive", "Passive").AddComponent<CommonPassive>();
		TestHost.Child(EngineHost.NewPrefab("ui/TextPivot", "TextPivot"), "Text").AddComponent<DamageText>();
		EngineHost.NewPrefab("ui/buffIcon", "Icon").AddComponent<UISprite>();
		// The camera prefab gets main and sub children.
		PlayerTargetCamera camera = EngineHost.NewPrefab("etc/CameraZoom", "Camera").AddComponent<PlayerTargetCamera>();
		camera._mainCamera = TestHost.Child(camera.gameObject, "Main");
		camera._subCamera = TestHost.Child(camera.gameObject, "Sub");
		UIAtlas atlas = new GameObject("Atlas").AddComponent<UIAtlas>();
		// Keeps the earlier builder and chains it: names it declines go to sceneBase or Map;
		// sceneBase stores the result panel, and since both return true, every other name is built
		// as a map.
		System.Func<string, bool> loading = EngineHost.SceneBuilder;
		EngineHost.SceneBuilder = name => loading(name) || (name == "sceneBase" ? (result = SceneBase(atlas)) != null : Map(name));
	}

	// sceneBase: the level base with its loader, the HUD (level UI, boss bars, portrait, auto-play button) and the
	// result screen, which hides itself until the clear shows it.
	static LevelResultUIPanel SceneBase(UIAtlas atlas)
	{
		// The level base with its loader, from which the level starts in the battle scene.
		GameObject level = new GameObject("LevelBase");
		level.AddComponent<LevelBase>();
		level.AddComponent<LevelLoader>();
		// The HUD, built with the shared atlas, gets its start panel, boss bars, portrait and
		// auto-play toggle.
		LevelUIManager ui = TestHost.Build<LevelUIManager>("HUD", atlas);
		ui.startPanel = TestHost.Build<LevelStartUIPanel>("Start", atlas, ui.gameObject);
		ui.bossWeeklyTimeBar = TestHost.Build<BossWeeklyTimeBar>("Weekly", atlas, ui.gameObject);
		ui.bossHPBar = TestHost.Build<BossHPBar>("BossHP", atlas, ui.gameObject);
		ui.gameObject.AddComponent<HUDManager>().player = TestHost.Build<PlayerImage>("Player", atlas, ui.gameObject);
		TestHost.Build<ToggleAuto>("Auto", atlas, ui.gameObject);
		// Activated only after every part is attached.
		ui.gameObject.SetActive(true);
		// A fresh result panel each time sceneBase is built.
		return ResultPanel();
	}

	// A level scene: its start (StartPoint, or door 1 on the second map), monster regen points 1 and 2,
	// and on the first map door 2 with its trigger, opened when the map is cleared.
	static bool Map(string name)
	{
		// Only nature_1 gets the exit door.
		bool first = name == "nature_1";
		// nature_2 starts at Door1, every other map at StartPoint.
		new GameObject(name == "nature_2" ? "Door1" : "StartPoint");
		for (int i = 1; i <= 2; i++)
		{
			GameObject point = new GameObject("Respawn" + i);
			point.tag = "Respawn";
			// Respawn1 stands at (0, 0, 6) and Respawn2 at (3, 0, 6): 3 × 1 - 3 = 0 and 3 × 2 - 3
			// = 3.
			point.transform.position = new Vector3(3f * i - 3f, 0f, 6f);
		}
		if (first)
		{
			// The door stands at z 12, past both respawn points.
			GameObject door = new GameObject("Door2");
			door.AddComponent<LevelDoor>();
			GameObject trigger = TestHost.Child(door, "Trigger");
			// A trigger collider, which LevelDoorTrigger uses to detect the hero.
			trigger.AddComponent<BoxCollider>().isTrigger = true;
			trigger.AddComponent<LevelDoorTrigger>();
			TestHost.Child(door, "Effect").AddComponent<CustomEffectComponent>().prefab = EngineHost.NewPrefab("test/Glow", "Glow");
			TestHost.Child(door, "Obstacle").AddComponent<NavMeshObstacle>();
			door.transform.position = new Vector3(0f, 0f, 12f);
		}
		// Always true, so the scene builder treats every map name as handled.
		return true;
	}

	// A signed-in player past every tutorial, with one character (csn 10) and stage 1-1 cleared, on the
	// given stage; scene loads are recorded, and the loading scene is built as its LoadingMain needs.
	static MyData Begin(int stage)
	{
		// Clears the harness and registers the UI prefabs every test needs.
		TestHost.Reset();
		TestHost.UiPrefabs();
		// An empty level file for the stage, which battle tests overwrite after this call.
		TestHost.WriteResource("text/level/" + stage + ".txt", "[]");
		SharedData.Reset();
		BattleLogManager.LogClear();
		// The current stage, also sent as stage in startgame.
		SharedData.stageIndex = stage;
		SharedData.isConnected = true;
		// The game key K1 that the game-over reports carry.
		SharedData.gameKey = "K1";
		FriendManager fm = FriendManager.instance;
		// No tutorial and no helper left from an earlier test.
		fm.SetTutorialPlay(TUTORIAL_STEP.NONE);
		fm.RandomFriendList = null;
		fm.RandomFriendData = null;
		MyData me = fm.myData;
		me.tutorial_step = -1L;
		// The sid S appears in the random-item query.
		me.sid = "S";
		// Stage 10101 is the last one cleared, so 10102 is next.
		me.stage = 10101;
		me.life = 5;
		me.csn = 10;
		// The single character, csn 10, is hero 101 with 5 exp.
		me.character_list.Add(new CharacterData { csn = 10, character = 101, exp = 5 });
		// Scene builders are reset per test, with only the loading scene.
		scenes = new Dictionary<string, System.Action<GameObject>> { { "loading", TestHost.Loading } };
		asked = TestHost.Scenes(scenes);
		return me;
	}

	// The lobby loaded with its dungeon and ready sections (the ready one with the helper list and the start
	// button), and the battle scene with the helper's summon button (its level and HUD are made as it runs).
	static void Lobby()
	{
		// Lobby prefabs and the character model.
		TestHost.LobbyPrefabs();
		TestHost.Model();
		// Replaces the character rows with one lobby row for 101.
		TestHost.WriteResource("text/data/characterList.txt", "[{\"id\":101,\"name\":\"c\",\"prefab\":\"m\",\"grade\":1}]");
		TestHost.WriteResource("text/data/levelUpGoldList.txt", "[{\"level\":1,\"maxExp\":100}]");
		EngineHost.NewPrefab("ui/TutorialUI", "TutorialUI").AddComponent<TutorialUI>();
		GameObject slot = EngineHost.NewPrefab("test/FriendSlot", "FriendSlot");
		EngineHost.NewPrefab("ui/RandomFriendListSlot", "RandomFriendListSlot");
		EngineHost.NewPrefab("ui/AddFriendListSlot", "AddFriendListSlot");
		// The main lobby scene opens on the home section.
		scenes["lobby_main"] = root => TestHost.Home(TestHost.LobbyMain(root));
		// The dungeon section needs only its coin and cash labels.
		scenes["lobby_dungeon"] = root =>
		{
			DungeonMain dungeon = root.AddComponent<DungeonMain>();
			dungeon.coinLabel = Add<UILabel>(root);
			dungeon.cashLabel = Add<UILabel>(root);
		};
		// The ready section: stage display, party, helper list and start button.
		scenes["lobby_ready"] = root =>
		{
			ReadyMain ready = root.AddComponent<ReadyMain>();
			ready.coinLabel = Add<UILabel>(root);
			ready.cashLabel = Add<UILabel>(root);
			ready.currentStage = TestHost.Child(root, "Stage");
			ready.areaSprite = Sprite(root, Add<UIAtlas>(root));
			ready.stageLabel = Add<UILabel>(root);
			ready.stageLabel.font = Add<UIFont>(root);
			ready.uiSpriteKey = Add<UISprite>(root);
			ready.eventStartButton = TestHost.Child(root, "EventStart");
			ready.startButton = TestHost.Child(root, "Start");
			start = TestHost.Child(ready.startButton, "Button");
			start.AddComponent<ClickStartGame>();
			ready.partyPanel = Add<MyPartyPanel>(root);
			// An empty, unselectable party, so no character slots are built.
			ready.partyPanel.characterSlots = new TagCharacterSlot[0];
			ready.partyPanel.isSelectable = false;
			// The helper list sits on a grid under its own UIPanel.
			GameObject grid = TestHost.Child(Add<UIPanel>(root).gameObject, "Grid");
			grid.AddComponent<UICustomGrid>();
			friends = ready.friendList = grid.AddComponent<FriendList>();
			friends.prefab = slot;
			friends.nameLabel = Add<UILabel>(root);
			friends.arrowSprite = Add<UISprite>(root);
		};
		// The battle scene as the lobby sees it: only the helper's summon button.
		scenes["sceneBase"] = root =>
		{
			summon = root.AddComponent<ClickSummon>();
			summon.enabledObject = TestHost.Child(root, "Enabled");
			summon.disabledObject = TestHost.Child(root, "Disabled");
			summon.iconSprite = Add<UISprite>(root);
			Add<UILabel>(root);
			Add<UITexture>(root);
		};
		// Loads the lobby through the scene builders above.
		TestHost.LoadLobby();
	}

	// The battle scene's level with the player's unit (csn 10), both held inactive (their Start loads and
	// spawns), the HUD parts that pausing, fading and the result use, and the round's score data.
	static LevelUIManager LevelUi()
	{
		// Created and not kept; the tests read the round's data through LevelScoreData.instance.
		new LevelScoreData();
		LevelManager level = new GameObject("Level").AddComponent<LevelManager>();
		level.gameObject.SetActive(false);
		GameObject player = new GameObject("Player");
		player.tag = "Player";
		player.SetActive(false);
		AI ai = Add<AI>(player);
		ai.csn = 10;
		// Links the status to its AI before the level is given the player.
		ai.status.setAI(ai);
		level.SetMyPlayerAI(ai);
		GameObject go = new GameObject("HUD");
		// The HUD stays inactive until its fields are set, then is activated.
		go.SetActive(false);
		LevelUIManager ui = go.AddComponent<LevelUIManager>();
		ui.fade = Add<UITexture>(go);
		ui.levelClear = Add<UICamera>(go);
		ui.pausePanel = Add<UIPanel>(go);
		ui.stageLabel = Add<UILabel>(TestHost.Child(go, "Stage"));
		ui.scoreLabel = Add<UILabel>(TestHost.Child(go, "Score"));
		ui.coinLabel = Add<UILabel>(TestHost.Child(go, "Coin"));
		// The theme sprite gets its own atlas.
		ui.themeSprite = Sprite(go, new GameObject("Atlas").AddComponent<UIAtlas>());
		go.SetActive(true);
		return ui;
	}

	// The result panel as the level-clear screen holds it, loaded (it hides itself on Awake) until the
	// screen shows it.
	static LevelResultUIPanel ResultPanel()
	{
		GameObject go = new GameObject("Result");
		// Inactive while wiring, so the panel's Awake finds every part.
		go.SetActive(false);
		LevelResultUIPanel panel = go.AddComponent<LevelResultUIPanel>();
		panel.stageClearPanel = Add<UIPanel>(go);
		panel.panelObject = Add<UIPanel>(go);
		panel.bestTexture = Add<UISprite>(go);
		panel.bossResultPanel = Add<BossLevelResultPanel>(go);
		panel._HUDCamera = Add<UICamera>(go);
		// The cleared result with two character slots and one reward entry.
		StageResult cleared = panel.clearedResult = TestHost.Build<StageResult>("Cleared", null, go);
		cleared.characterSlots = new[] { TestHost.Build<StageResultCharacterSlot>("Slot1", null, cleared.gameObject), TestHost.Build<StageResultCharacterSlot>("Slot2", null, cleared.gameObject) };
		StageResultCharacterInfo shown = TestHost.Build<StageResultCharacterInfo>("Reward", null, cleared.gameObject);
		// The reward entry's item shows the dropped coins.
		shown.rewardItem = TestHost.Build<StageResultRewardItem>("Item", null, shown.gameObject);
		cleared.rewardItems = new[] { shown };
		panel.failedResult = Add<StageResult>(go);
		// Both results hidden, so only the clear's flow can show one.
		panel.clearedResult.gameObject.SetActive(false);
		panel.failedResult.gameObject.SetActive(false);
		StageResultRewardMain reward = panel.stageRewardPanel = Add<StageResultRewardMain>(go);
		// The reward panel hands the result back to its panel.
		reward.resultPanel = panel;
		reward.errorLabel = Add<UILabel>(reward.gameObject);
		reward.diceCamera = Add<Camera>(reward.gameObject);
		reward.dice = TestHost.Child(reward.gameObject, "Dice");
		// The dice's only clip is start, 1 second long.
		reward.dice.AddComponent<Animation>().AddClip(new AnimationClip { length = 1f }, "start");
		TestHost.Child(reward.dice, "Bone001");
		reward.diceEffect = TestHost.Child(reward.gameObject, "DiceEffect");
		// Registered as test/RewardItem so the reward panel can load it.
		reward.simpleRewardItem = TestHost.Build<StageResultRewardItem>("RewardItem", null).gameObject;
		reward.simpleRewardItem.SetActive(true);
		EngineHost.RegisterResource("test/RewardItem", reward.simpleRewardItem);
		reward.uiSpriteTitle = Add<UISprite>(reward.gameObject);
		go.SetActive(true);
		return panel;
	}
}
