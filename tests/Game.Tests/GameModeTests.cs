/*
 * Drives the game-mode code against a TestGameServer, which records each request path with its
 * query and answers with the canned JSON a test puts in Replies. The static server, scenes and
 * atlas fields are shared by the helpers: Begin resets the engine and shared data, sets the stage
 * index, and replaces the atlas and the scene recorder. Ready and Click fire the lobby start
 * button, Level builds a HUD and a mode's level manager, Result builds a result screen, and Games
 * builds the mode hub and games screen. Each test then advances engine time with TestHost.Run or
 * RunUntil and asserts on requests, labels and player data.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameModeTests
{
	/// <summary>
	/// The current test's fake game server; helpers and tests fill its Replies before the request
	/// is sent.
	/// </summary>
	static TestGameServer server;
	/// <summary>
	/// Names of the scenes the code asked to load, as recorded by TestHost.Scenes; Begin replaces
	/// the list in each test.
	/// </summary>
	static List<string> scenes;
	/// <summary>
	/// The atlas that Build and TestHost.Sprite use; a sprite name must be added to it before a
	/// sprite can be expected to show that name.
	/// </summary>
	static UIAtlas atlas;

	[Fact]
	public void SurvivalStartSendsStageOneAppliesTheReplyAndLoadsSceneBase()
	{
		using (server = new TestGameServer())
		{
			// Stage 1 with a successful startgame reply; the reply's survival_life 2 and cash 7
			// are expected to overwrite the local values.
			Ready(1, "startgame", "{\"err\":0,\"gamekey\":\"k1\",\"survival_life\":2,\"cash\":7}");
			// The local life of 3 is expected to end up as the reply's 2, and survivorPlayCount is
			// expected to count this start as 1.
			FriendManager.instance.myData.survivor_life = 3;
			Click();
			Assert.True(TestHost.RunUntil(() => scenes.Contains("sceneBase")));
			Assert.Equal(new[] { "startgame?stage=1" }, server.Requests);
			Assert.Equal(new object[] { "k1", 2, 7, 1 }, new object[] { SharedData.gameKey, FriendManager.instance.myData.survivor_life, FriendManager.instance.myData.cash, FriendManager.instance.survivorPlayCount });
		}
	}

	[Fact]
	public void SurvivalStartRefusedForNoLifeOffersTheKeyShopAndForPunishmentShowsIt()
	{
		using (server = new TestGameServer())
		{
			// A refusal for lack of life: the popup is expected to show ERROR3 with a cancel
			// button, which is the key-shop offer.
			Ready(1, "startgame", "{\"err\":1,\"reason\":\"startgame-no-life\"}");
			FriendManager.instance.myData.survivor_life = 1;
			Click();
			Assert.True(TestHost.RunUntil(() => PopupUI.instance.rootCamera.gameObject.activeSelf));
			Assert.Equal("ERROR3", PopupUI.instance.msgLabel.text);
			Assert.True(PopupUI.instance.cancelButton.activeSelf);

			PopupUI.instance.Hide();
			// The same button with a punishment reason is expected to show PUNISH1; both refusals
			// reach the server, two requests in all, and the loading scene is never asked for.
			server.Replies["startgame"] = "{\"err\":1,\"reason\":\"punished-play\"}";
			Click();
			Assert.True(TestHost.RunUntil(() => PopupUI.instance.rootCamera.gameObject.activeSelf));
			Assert.Equal("PUNISH1", PopupUI.instance.msgLabel.text);
			Assert.Equal(2, server.Requests.Count);
			Assert.DoesNotContain("loading", scenes);
		}
	}

	[Fact]
	public void BossStartSendsBossStartAndKeepsTheBossOfTheReply()
	{
		using (server = new TestGameServer())
		{
			// The reply's coin 50, boss_life 4 and boss_id 8002 are expected to replace the
			// player's boss life of 5 and fill the boss fields.
			Ready(70101, "bossstart", "{\"err\":0,\"gamekey\":\"k2\",\"coin\":50,\"boss_life\":4,\"boss_id\":8002}");
			FriendManager.instance.myData.boss_life = 5;
			Click();
			Assert.True(TestHost.RunUntil(() => scenes.Contains("sceneBase")));
			Assert.Equal(new[] { "bossstart?t=1" }, server.Requests);
			Assert.Equal(new object[] { "k2", 50, 4, 8002 }, new object[] { SharedData.gameKey, FriendManager.instance.myData.coin, FriendManager.instance.myData.boss_life, FriendManager.instance.myData.boss_id });
		}
	}

	[Fact]
	public void PvPStartSendsScoreAndStrategiesReadsTheEnemyAndLoadsThePvPScene()
	{
		using (server = new TestGameServer())
		{
			Ready(101, "pvpstart", "{\"err\":0,\"gamekey\":\"k3\",\"pvp_life\":4,\"match_data\":{\"openid\":\"e1\",\"nick\":\"Kim\"," +
				"\"char1\":{\"ctype\":101,\"lv\":5,\"enchant\":2,\"strategy\":1},\"char2\":{\"ctype\":102,\"lv\":6,\"strategy\":2}}}");
			MyData me = FriendManager.instance.myData;
			me.pvp_life = 5;
			me.rating = 1200;
			me.csn = 1; me.slot2csn = 2; me.slot3csn = 3;
			// Slots 1 to 3 hold characters with csn 1 to 3 whose strategies are Attack, Support
			// and Defense in that order. The request is expected to carry them as strategy1=0,
			// strategy2=2 and strategy3=1, with rating 1200 sent as mypvpscore.
			me.character_list.AddRange(new[] { StrategyType.Attack, StrategyType.Support, StrategyType.Defense }.Select((s, i) => new CharacterData { csn = i + 1, character = 101, strategyType = s }));
			Click();
			Assert.True(TestHost.RunUntil(() => scenes.Contains("sceneBase_pvp")));
			Assert.Equal(new[] { "pvpstart?mypvpscore=1200&strategy1=0&strategy2=2&strategy3=1" }, server.Requests);
			EnemyData enemy = FriendManager.instance.enemyData;
			Assert.Equal(new object[] { "k3", 4, "e1", "Kim" }, new object[] { SharedData.gameKey, me.pvp_life, enemy.openid, enemy.nick });
			// The enemy's char1 strategy 1 is expected to read as Defense and char2's 2 as
			// Support, numbered csn 1 and 2 by slot. char2 has no enchant field and is expected to
			// get 0.
			Assert.Equal(new[] { "1:101:2:Defense", "2:102:0:Support" }, enemy.character_list.Select(c => c.csn + ":" + c.character + ":" + c.enchant_lv + ":" + c.strategyType));
		}
	}

	[Fact]
	public void PvPStartWithoutLifeSendsToTheCashShopWhenCashIsShortOfThePvPCostNotTheNewbieCost()
	{
		// CommonData holds these costs statically, so they are saved here and written back in the
		// finally block; otherwise later tests would see the costs of 10 and 1.
		int pvpCost = CommonData.pvpStartCrystal, newbieCost = CommonData.newbiepvpStartCrystal;
		using (server = new TestGameServer())
			try
			{
				Ready(101, "pvpstart", "{\"err\":0}");
				// PvP costs 10 and newbie PvP costs 1. With no life and cash 5, the cash is short
				// of 10 but not of 1, so the shop is expected because the PvP cost is used.
				CommonData.ParseData(new LitJson.JsonReader("[{\"pvpStartCrystal\":10,\"newbiepvpStartCrystal\":1}]")); // the server file's common_data
				MyData me = FriendManager.instance.myData;
				me.pvp_life = 0;
				me.cash = 5;
				me.slot2csn = 2; me.slot3csn = 3;
				Click();
				// The first popup asks about paying; its OK is expected to lead to SHOP3 without
				// any request reaching the server.
				Assert.Equal("LOBBY19", PopupUI.instance.msgLabel.text);
				PopupUI.instance.SendMessage("onPressOk");
				TestHost.Run(0.2f);
				Assert.True(PopupUI.instance.rootCamera.gameObject.activeSelf);
				Assert.Equal("SHOP3", PopupUI.instance.msgLabel.text);
				Assert.Empty(server.Seen());
			}
			finally
			{
				CommonData.ParseData(new LitJson.JsonReader("[{\"pvpStartCrystal\":" + pvpCost + ",\"newbiepvpStartCrystal\":" + newbieCost + "}]"));
			}
	}

	[Fact]
	public void SurvivalLastRoundEndAsksForTheNextAreaAndWithoutOneTheRunIsReportedAndScored()
	{
		using (server = new TestGameServer())
		{
			Level<SurvivorLevel>(1);
			LevelResultUIPanel result = Result<LevelResultUIPanel>();
			// The level file holds one area, so the empty round ends it. An empty stage_name in
			// the survivallevelend reply means no next area, and the run goes on to gameover.
			server.Replies["survivallevelend"] = "{\"err\":0,\"stage_name\":\"\"}";
			// points 3200 and coin 900 are the values the player keeps; addcoin 40 and play_cnt 6
			// are only shown.
			server.Replies["gameover"] = "{\"err\":0,\"scoreboard\":[{\"points\":1}],\"points\":3200,\"coin\":900,\"addcoin\":40,\"play_cnt\":6,\"survival_score\":2500,\"weekly-record-broken?\":true}";
			Assert.True(TestHost.RunUntil(() => LevelScoreData.instance.isCleared), TestHost.Log.ToString());
			// Only survivallevelend is sent before the clear; gameover waits until the result
			// screen is shown.
			Assert.StartsWith("survivallevelend?p=", Assert.Single(server.Requests));
			Assert.True(LevelUIManager.instance.levelClear.gameObject.activeSelf);

			// Showing the result screen is what sends gameover.
			result.gameObject.SetActive(true);
			Assert.True(TestHost.RunUntil(() => result.panelObject.gameObject.activeSelf), TestHost.Log.ToString());
			// gamekey K comes from Level, and round=1 is the one round played.
			Assert.StartsWith("gameover?gamekey=K&chestopencnt=0&tagcnt=0&round=1&firstboxround=0&firsttaground=0&p=", server.Requests[1]);
			// 3200 is expected as "3,200" for both score and best score, and the coin label shows
			// addcoin 40 rather than coin 900.
			Assert.Equal(new[] { "3,200", "3,200", "1", "6", "40" }, new[] { result.scoreLabel, result.bestScoreLabel, result.roundLabel, result.playCountLabel, result.coinLabel }.Select(l => l.text));
			// survival_score is expected to take the reply's points, 3200, and not its
			// survival_score field, 2500.
			Assert.Equal(new[] { 3200, 900 }, new[] { FriendManager.instance.myData.survival_score, FriendManager.instance.myData.coin });
			Assert.Equal(LobbyEnterBehavior.Survivor, SharedData.lobbyEnterBehavior);
		}
	}

	[Fact]
	public void BossLevelClearsTwoSecondsAfterTheLastRoundAndBossEndShowsPointsAndTheTimePlayedUnderControl()
	{
		using (server = new TestGameServer())
		{
			BossLevel level = Level<BossLevel>(70101);
			LevelResultUIPanel result = Result<LevelResultUIPanel>();
			server.Replies["bossend"] = "{\"err\":0,\"now\":1,\"play_cnt\":3,\"total_points\":12000,\"points\":4000}";
			// One second passes before control is enabled, and the level then runs 0.9 s more. At
			// 1.9 s it is still not cleared, but it clears soon after, once two seconds have
			// passed since the last (empty) round.
			TestHost.Run(1f);
			level.SetControlEnabled(true);
			TestHost.Run(0.9f);
			Assert.False(LevelScoreData.instance.isCleared);
			Assert.True(TestHost.RunUntil(() => LevelScoreData.instance.isCleared));

			result.gameObject.SetActive(true);
			Assert.True(TestHost.RunUntil(() => result.bossResultPanel.gameObject.activeSelf), TestHost.Log.ToString());
			Assert.StartsWith("bossend?gamekey=K&chestopencnt=0&tagcnt=0&p=", Assert.Single(server.Requests));
			BossLevelResultPanel boss = result.bossResultPanel;
			// Control ran from about 1 s until the clear at about 2 s, so about one second under
			// control is expected as "00:01". total_points 12000 is shown as "12,000" and stored
			// as boss_score.
			Assert.Equal(new[] { "4,000", "12,000", "3", "00:01" }, new[] { boss._gamePoint, boss._totalPoint, boss._totalPlayCount, boss._playTime }.Select(l => l.text));
			Assert.Equal(12000, FriendManager.instance.myData.boss_score);
			TestHost.Run(2f);
			Assert.Equal("2,000", LevelUIManager.instance.scoreLabel.text); // the final round's bonus, once
		}
	}

	[Fact]
	public void BossHitsScoreATenthOfTheDamageAndOtherHitsNothing()
	{
		BossLevel level = Level<BossLevel>(70101);
		AI boss = Unit("Monster", 1), mob = Unit("Monster", 0);
		// A hit on the boss for 125 is worth a tenth, 12.5, which is expected to show as "13"; the
		// 500 on a non-boss monster (bossType 0) adds nothing.
		level.AddScore(boss, 125);
		level.AddScore(mob, 500);
		Assert.Equal("13", LevelUIManager.instance.scoreLabel.text);
	}

	[Fact]
	public void PvPMatchRunsOnItsFiveMinuteClockUntilOneSideHasThreeKnockOuts()
	{
		PvPLevel level = Level<PvPLevel>(101);
		// One own knock-out and two enemy knock-outs, with no side at three, so the match goes on.
		level.AddPvPDeadCount();
		level.AddEnemyDeadCount();
		level.AddEnemyDeadCount();
		TestHost.Run(0.5f);
		Assert.False(LevelUIManager.instance.levelClear.gameObject.activeSelf);
		// The clock starts at five minutes, so after 0.5 s it is expected to read "4:59".
		Assert.Equal("4:59", LevelUIManager.instance.timerLabel.text);
		// The third enemy knock-out ends the match within 0.1 s.
		level.AddEnemyDeadCount();
		TestHost.Run(0.1f);
		Assert.True(LevelUIManager.instance.levelClear.gameObject.activeSelf);
		Assert.True(LevelScoreData.instance.isCleared);

		// Fighters still engaged after the end can knock out more; the result stays as sent.
		for (int i = 0; i < 3; i++)
			level.AddPvPDeadCount();
		// Three more own knock-outs after the end are expected to leave the cleared result alone.
		TestHost.Run(0.1f);
		Assert.True(LevelScoreData.instance.isCleared);
	}

	[Fact]
	public void PvPEndSendsTheLogAndShowsTheNewRating()
	{
		using (server = new TestGameServer())
		{
			PvPLevel level = Level<PvPLevel>(101);
			for (int i = 0; i < 3; i++)
				level.AddEnemyDeadCount(); // the win
			TestHost.Run(0.1f);
			LevelResultUIPanel_pvp result = Result<LevelResultUIPanel_pvp>();
			// The win title sprite must exist in the atlas before the panel can be expected to set
			// it.
			atlas.spriteList.Add(new UIAtlas.Sprite { name = "tit_win_l" });
			server.Replies["pvpend"] = "{\"err\":0,\"prev_rating\":1200,\"add_rating\":25,\"curr_rating\":1225,\"win\":1,\"win_streak\":3}";
			result.gameObject.SetActive(true);
			Assert.True(TestHost.RunUntil(() => result.pvpResultPanel.gameObject.activeSelf), TestHost.Log.ToString());
			Assert.StartsWith("pvpend?gamekey=K&p=", Assert.Single(server.Requests));
			// The reply's ratings are shown with thousands separators, and win_streak 3 is shown
			// in winSteakLabel.
			Assert.Equal(new[] { "1,200", "25", "1,225", "3" }, new[] { result.prevRatingLabel, result.addRatingLabel, result.currRatingLabel, result.winSteakLabel }.Select(l => l.text));
			Assert.Equal(1225, FriendManager.instance.myData.rating);
			Assert.Equal("tit_win_l", result.pvpFinishTextSprite[0].spriteName);
		}
	}

	[Fact]
	public void ModeHubShowsTheRankSummaryFetchedOnceIn15MinutesAndLaterKeepsTheLocalScores()
	{
		using (server = new TestGameServer())
		{
			// Stage 0: the hub is opened outside any mode.
			Begin(0);
			server.Replies["getranksummary"] = "{\"err\":0,\"survival_rank\":25,\"survival_user_cnt\":200,\"survival_score\":5000,\"pvp_rating\":1300,\"boss_score\":700}";
			GameModeMain hub = Build<GameModeMain>("GameMode");
			hub.gameObject.SetActive(true);
			Assert.True(TestHost.RunUntil(() => hub.survivorScoreLabel.text == "5,000"), TestHost.Log.ToString());
			// Rank 25 of 200 users is 25 / 200 = 12.5%. The PvP rank label shows its text with no
			// percentage, since the reply has no PvP rank.
			Assert.Equal(new[] { "LOBBY21 (12.5%)", "1,300", "LOBBY21", "700" }, new[] { hub.survivorRankLabel, hub.pvpScoreLabel, hub.pvpRankLabel, hub.bossScoreLabel }.Select(l => l.text));

			// A local score change made while the summary is cached is expected to show on
			// reopening with no second getranksummary.
			FriendManager.instance.myData.survival_score = 6200;
			hub.gameObject.SetActive(false);
			hub.gameObject.SetActive(true);
			TestHost.Run(0.1f);
			Assert.Equal(new[] { "getranksummary" }, server.Requests);
			Assert.Equal("6,200", hub.survivorScoreLabel.text);

			// Boss mode opened by the login, but the player has no boss yet: the boss button stays covered.
			FriendManager.instance.Login("{\"open_boss\":1}");
			hub.bossImg = new GameObject("Boss").AddComponent<BossIMG>();
			hub.gameObject.SetActive(false);
			hub.gameObject.SetActive(true);
			TestHost.Run(0.1f);
			Assert.True(hub.bossDisabled.activeSelf);
		}
	}

	[Fact]
	public void SurvivalChosenOnTheHubShowsMyRankAndTheRankListCachedForTheMode()
	{
		using (server = new TestGameServer())
		{
			GamesMain games = Games();
			// Choosing survival sends the summary, the player's rank and page 1 of the rank list;
			// the list's two entries fill two rows.
			Assert.True(TestHost.RunUntil(() => games.rankList.GetComponent<UICustomGrid>().GetItemCount() == 2), TestHost.Log.ToString());
			Assert.Equal(new[] { "getranksummary", "getsurvivalrank", "getsurvivalranklist?page=1" }, server.Requests);
			// Begin set stage 0; the survival click is expected to set stageIndex to 1.
			Assert.Equal(1, SharedData.stageIndex);
			SurvivorLabel labels = games.modeData[0].GetComponentInChildren<SurvivorLabel>();
			// Rank 25 of 200 gives 12.5%. Life is 2 of max 5. The charge timer set up with 1000
			// and 1600 leaves 1600 − 1000 = 600 s, shown as "10:00".
			Assert.Equal(new[] { "25", "LOBBY36 (12.5%)", "5,000", "7", "2/5", "10:00" }, new[] { labels.rankLabel, labels.rankStaticLabel, labels.scoreLabel, labels.playCountLabel, labels.lifeLabel, labels.chargeLifeLabel }.Select(l => l.text));
			Assert.True(games.rewardButton.gameObject.activeSelf);

			games.gameObject.SetActive(false);
			games.gameObject.SetActive(true);
			TestHost.Run(0.1f);
			// Reopening within the cache time is expected to send nothing, leaving three requests.
			Assert.Equal(3, server.Requests.Count);
			Assert.True(games.rewardButton.gameObject.activeSelf);

			// Once both caches have run out, the hub and the games screen ask again in one frame; each gets its own reply.
			server.Replies["getranksummary"] = "{\"err\":0,\"survival_rank\":25,\"survival_user_cnt\":200}";
			GameModeMain hub = (GameModeMain)Object.FindObjectOfType(typeof(GameModeMain));
			hub.gameObject.SetActive(false);
			games.gameObject.SetActive(false);
			// 901 seconds is just past the 15-minute (900 s) cache.
			TestHost.Run(901f, 1f);
			hub.gameObject.SetActive(true);
			games.gameObject.SetActive(true);
			// Both screens ask in the same frame, and each one's labels or list must fill from its
			// own reply.
			Assert.True(TestHost.RunUntil(() => hub.survivorRankLabel.text == "LOBBY21 (12.5%)" && games.rankList.GetComponent<UICustomGrid>().GetItemCount() == 2), TestHost.Log.ToString());
		}
	}

	[Fact]
	public void SeasonRewardIsClaimedAppliedAndShownWithLastSeasonsRank()
	{
		using (server = new TestGameServer())
		{
			GamesMain games = Games();
			// The reward reply sets coin 1500 and cash 20 outright; rewards1 and rewards2 hold one
			// entry each.
			server.Replies["getsurvivalreward"] = "{\"err\":0,\"coin\":1500,\"cash\":20,\"rewards1\":[{\"add_coin\":500}],\"rewards2\":[{\"ticket_type\":4,\"count\":2}]}";
			Assert.True(TestHost.RunUntil(() => games.rewardButton.gameObject.activeSelf), TestHost.Log.ToString());
			games.SendMessage("ClickReward");
			PVPRewardResultPanel panel = games.rewardResultPanel;
			Assert.True(TestHost.RunUntil(() => panel.gameObject.activeSelf), TestHost.Log.ToString());
			Assert.Equal("getsurvivalreward", server.Requests.Last());
			// Last season's rank 3 of 40 users is 3 / 40 = 7.5%, and prev_play_cnt 9 is shown; the
			// title is mode 0's text.
			Assert.Equal(new[] { "GAMEMODE0", "7.5%", "9" }, new[] { panel.titleLabel, panel.rankLabel, panel.playCountLabel }.Select(l => l.text));
			// The two reward entries are expected to light the first and third of the four slots.
			Assert.Equal(new[] { true, false, true, false }, panel.itemSlots.Select(slot => slot.gameObject.activeSelf));
			Assert.Equal(new[] { 1500, 20 }, new[] { FriendManager.instance.myData.coin, FriendManager.instance.myData.cash });
			// After claiming, the reward button is expected to hide.
			Assert.False(games.rewardButton.gameObject.activeSelf);
		}
	}

	[Fact]
	public void RewardListShowsTheRankRewardsOfTheChosenMode()
	{
		using (server = new TestGameServer())
		{
			GamesMain games = Games();
			// Four reward rows are written, but the chosen survival mode is expected to list only
			// two of them.
			TestHost.WriteResource("text/data/gamesReward.txt", "[" + string.Join(",", new[] { 100001, 100002, 100020, 200001 }.Select(id =>
				"{\"id\":" + id + ",\"description\":\"d\",\"item_type\":\"2\",\"qty\":\"100\"}")) + "]");
			games.SendMessage("ShowRewardList");
			Assert.True(games.rewardList.activeSelf);
			Assert.Equal(2, games.rewardList.GetComponent<UICustomGrid>().GetItemCount());
		}
	}

	// The mode hub and the games screen as lobby_gamemode and lobby_games hold them (the survival
	// panel, the rank list, the season reward list and result), the survival button clicked.
	static GamesMain Games()
	{
		Begin(0);
		MyData me = FriendManager.instance.myData;
		me.survivor_life = 2;
		me.max_survivor_life = 5;
		// Life charge timer values whose difference, 600 s, appears as "10:00" in the survival
		// labels.
		TimerManager.instance.SetupSurvivorChargeTimer(1000, 1600);
		// An empty summary: the survival labels are filled from getsurvivalrank.
		server.Replies["getranksummary"] = "{\"err\":0}";
		server.Replies["getsurvivalrank"] = "{\"err\":0,\"myrank\":{\"rank\":25,\"score\":5000,\"play_cnt\":7,\"user_cnt\":200,\"prev_rank\":3,\"prev_user_cnt\":40,\"prev_play_cnt\":9,\"reward_rank_yn\":false}}";
		server.Replies["getsurvivalranklist"] = "{\"err\":0,\"ranklist\":[{\"rank\":1,\"nick\":\"Kim\",\"score\":9000,\"openid\":\"u1\"},{\"rank\":25,\"nick\":\"Me\",\"score\":5000,\"openid\":\"me\"}]}";
		GameModeMain hub = Build<GameModeMain>("GameMode");
		GamesMain games = Build<GamesMain>("Games");
		games.gameObject.AddComponent<UIPanel>();
		// One mode panel, index 0, is the survival one whose SurvivorLabel the tests read.
		games.modeData = new[] { TestHost.Child(games.gameObject, "Survival") };
		games.titleSprite = new[] { TestHost.Child(games.gameObject, "Title") };
		Build<SurvivorLabel>("Labels", games.modeData[0]);
		games.totalRankCheckbox = TestHost.Child(games.gameObject, "Total").AddComponent<UICustomCheckbox>();
		games.rankList.AddComponent<UICustomGrid>();
		SurvivorRankList list = games.rankList.AddComponent<SurvivorRankList>();
		list.prefab = EngineHost.NewPrefab("test/RankSlot", "RankSlot");
		list.main = games.gameObject;
		PVPRewardResultPanel result = games.rewardResultPanel = Build<PVPRewardResultPanel>("Result", games.gameObject);
		// Four reward slots, matching the four activity flags asserted in the season reward test.
		result.itemSlots = Enumerable.Range(0, 4).Select(i => Build<PVPRewardItemSlot>("Slot", result.gameObject)).ToArray();
		result.gameObject.SetActive(false);
		GamesReward rewards = Build<GamesReward>("Rewards", games.gameObject);
		rewards.gameObject.AddComponent<UICustomGrid>();
		// Three tabs on the reward list.
		rewards.checkBox = Enumerable.Range(0, 3).Select(i => TestHost.Child(rewards.gameObject, "Tab").AddComponent<UICustomCheckbox>()).ToArray();
		games.rewardList = rewards.gameObject;
		games.rewardList.SetActive(false);
		hub.gameObject.SetActive(true);
		games.gameObject.SetActive(true);
		// The survival click is what sends the rank requests and sets the stage index.
		hub.SendMessage("ClickSurvivor");
		return games;
	}

	// The battle scene's HUD and the mode's level manager with one area of one empty round, the
	// player's character alive; the level scene itself is not loaded (the managers' Start is left out).
	class SurvivorLevel : LevelManager_Survivor { protected override void Start() { } }
	/// <summary>
	/// The same empty Start, so the boss level runs only from what Level sets up.
	/// </summary>
	class BossLevel : LevelManager_Boss { protected override void Start() { } }
	class PvPLevel : LevelManager_PvP { protected override void Start() { } }

	static T Level<T>(int stage) where T : LevelManager
	{
		Begin(stage);
		// The tests expect this key as gamekey=K in the end requests.
		SharedData.gameKey = "K";
		// One area (one "detail" entry) whose round list is empty, so the level ends as soon as it
		// updates.
		TestHost.WriteResource("text/level/" + stage + ".txt", "[{\"level\":\"L\",\"detail\":[{\"round\":[]}]}]");
		new LevelScoreData();
		LevelUIManager hud = Build<LevelUIManager>("HUD");
		hud.levelClear.gameObject.SetActive(false);
		hud.gameObject.SetActive(true);
		T level = new GameObject("Level").AddComponent<T>();
		// The level file written above is in place when the round cache is built.
		LevelRoundData.instance.CreateCache();
		TestHost.UnitPrefabs("m", "_AI", "");
		// The player's unit has bossType 0 and hp 100.
		level.SetMyPlayerAI(Unit("Player", 0));
		level.SetUpdateEnabled(true);
		return level;
	}

	// A character made from its prefabs as the loader makes it, held from running (no states); alive.
	static AI Unit(string tag, int bossType)
	{
		// The unit is built from the prefabs that Level registered with the m prefix and _AI
		// suffix.
		AI ai = TestHost.Unit("m", "_AI", tag);
		ai.AddComponents();
		// The unit's root is deactivated so it does not act on its own.
		ai.GetRootGameObject().SetActive(false);
		// A bossType of 1 makes hits on this unit count for boss scoring; 0 makes them count for
		// nothing.
		ai.data.bossType = bossType;
		ai.status.hp = 100;
		return ai;
	}

	// The result screen as the level-clear camera holds it: it hides itself when the scene wakes, and
	// the clear shows it.
	static T Result<T>() where T : Component
	{
		T result = Build<T>("Result");
		// The stage result screen needs a boss panel and a reward panel; the PvP one needs two
		// title sprites and two background sprites, each with a TweenPosition.
		LevelResultUIPanel stage = result as LevelResultUIPanel;
		if (stage != null)
		{
			stage.bossResultPanel = Build<BossLevelResultPanel>("Boss", stage.gameObject);
			stage.stageRewardPanel = Build<StageResultRewardMain>("Reward", stage.gameObject);
		}
		LevelResultUIPanel_pvp pvp = result as LevelResultUIPanel_pvp;
		if (pvp != null)
			foreach (UISprite[] sprites in new[] { pvp.pvpFinishTextSprite = new UISprite[2], pvp.pvpFinishBGSprite = new UISprite[2] })
				for (int i = 0; i < 2; i++)
				{
					sprites[i] = TestHost.Sprite(pvp.gameObject, atlas);
					sprites[i].gameObject.AddComponent<TweenPosition>();
				}
		// Activation lets the screen hide itself as it wakes; a test shows it later by activating
		// it again.
		result.gameObject.SetActive(true);
		return result;
	}

	// The lobby's start button at a stage of the mode the games screen chose, and the loading scene
	// that the start loads over the lobby; the scenes asked for are kept.
	static void Ready(int stage, string path, string reply)
	{
		Begin(stage);
		server.Replies[path] = reply;
		// Click finds this button by name, so each test has exactly one after Begin resets the
		// engine.
		new GameObject("StartButton").AddComponent<ClickStartGame>();
	}

	static void Click()
	{
		GameObject.Find("StartButton").SendMessage("OnClick");
	}

	static void Begin(int stage)
	{
		// Begin clears the engine and shared data, then sets the stage index before any screen
		// reads it.
		TestHost.Reset();
		TestHost.UiPrefabs();
		SharedData.Reset();
		SharedData.stageIndex = stage;
		atlas = new GameObject("Atlas").AddComponent<UIAtlas>();
		// Only the loading scene gets a builder; any other scene asked for is just recorded in
		// scenes.
		scenes = TestHost.Scenes(new Dictionary<string, System.Action<GameObject>> { { "loading", TestHost.Loading } });
	}

	static T Build<T>(string name, GameObject parent = null) where T : Component
	{
		// Every built component uses the current test's atlas.
		return TestHost.Build<T>(name, atlas, parent);
	}
}
