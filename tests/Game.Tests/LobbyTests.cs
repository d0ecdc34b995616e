/*
 * Drives the lobby scene against a TestGameServer that, through Server, answers each path of the
 * five-request chain with err 0 unless a test overrides it. It checks the order of those requests,
 * the popups that hold the chain back, options kept in PlayerPrefs, and the scenes asked for.
 * Fresh resets the engine, registers lobby_main's builder and records scene loads in asked, and
 * Lobby loads lobby_main; tests then send UI messages and advance engine time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestHost;

public class LobbyTests
{
	/// <summary>
	/// The lobby's requests in the order the tests expect them sent; Server gives each a default
	/// err 0 reply.
	/// </summary>
	static readonly string[] Chain = { "getmissionlist", "geteventreward", "getcharacterhistory", "getpickupfriendshippnt", "getshopevent" };
	/// <summary>
	/// Scene names asked for since the last Fresh; PressOk returns them.
	/// </summary>
	static List<string> asked;

	[Fact]
	public void LoginChainAsksInOrderPicksUpFriendshipAndShowsTheCurrencies()
	{
		MyData me = Fresh();
		me.nick = "Kim";
		me.cash = 12345;
		me.coin = 1500;
		me.friendship = 100;
		me.friendship_recv_cnt = 3;
		TestHost.WriteResource("text/data/characterList.txt", "[{\"id\":101,\"name\":\"c\",\"prefab\":\"m\",\"grade\":1}]");
		using (TestGameServer server = Server())
		{
			server.Replies["getcharacterhistory"] = "{\"err\":0,\"char_list\":[{\"ctype\":101,\"max_lv_yn\":true}]}";
			server.Replies["getpickupfriendshippnt"] = "{\"err\":0,\"friendship_pnt\":130}";
			server.Replies["getshopevent"] = "{\"err\":0,\"buy_event_list\":[{\"item_id\":\"x\",\"max_recv_cnt\":1},{\"item_id\":\"y\",\"max_recv_cnt\":2}]}";
			TestHost.WriteResource("text/data/shopItemList.txt", "[]");
			LobbyMain main = Lobby(true);
			UICamera lobbyCamera = Add<UICamera>(main.gameObject);
			// 12345 and 1500 show with thousands separators, and friendship shows as a count out
			// of 1000.
			Assert.Equal(new[] { "12,345", "1,500", "100/1000", "Kim" }, new[] { main.cashLabel.text, main.coinLabel.text, main.friendPointLabel.text, main.nickLabel.text });
			// With friendship waiting to be picked up, only the first three requests have been
			// sent when the reward panel shows.
			Assert.True(TestHost.RunUntil(() => main.friendShipRewardPanel.activeSelf));
			Assert.Equal(Chain.Take(3), server.Seen());
			Assert.True(CharacterDataManager.IsHistoryOpened(101) && CharacterDataManager.IsHistoryMaxLv(101));

			// The pickup sends the last two requests; friendship_pnt 130 replaces the 100 shown
			// before.
			main.SendMessage("ClickPickupFriendshippnt");
			Assert.True(TestHost.RunUntil(() => main.shopBuyEvent.gameObject.activeSelf));
			Assert.Equal(Chain, server.Seen());
			Assert.Equal("130/1000", main.friendPointLabel.text);
			Assert.True(main.shopBuyEvent.buyBtn.gameObject.activeSelf);
			// While the buy offer is open, the lobby camera takes no input.
			Assert.False(lobbyCamera.IsCollisionEnabled());

			// Closing the buy offer (confirmed) shows the special offer; closing that gives the lobby its input back.
			main.shopBuyEvent.SendMessage("ClickClose");
			// The OK confirms the close; the offer is then expected to turn into the special offer
			// with its shop button.
			PopupUI.instance.SendMessage("onPressOk");
			Assert.True(main.shopBuyEvent.shopBtn.gameObject.activeSelf);
			main.shopBuyEvent.SendMessage("ClickClose");
			Assert.False(main.shopBuyEvent.gameObject.activeSelf);
			Assert.True(lobbyCamera.IsCollisionEnabled());
		}
	}

	[Fact]
	public void AttendanceFromTheFriendListStampsTheDaysAndHoldsTheChainUntilClosed()
	{
		Fresh();
		// attendance_cnt 3 with attendance_new 1: the first two days are expected to be stamped,
		// and the new flag is expected to be cleared to 0.
		FriendManager.instance.FriendList("{\"err\":0,\"attendance_cnt\":3,\"attendance_new\":1,\"attendance_month\":5}");
		using (TestGameServer server = Server())
		{
			Lobby(true);
			Assert.True(TestHost.RunUntil(() => AttendancePopupUI.instance.gameObject.activeSelf));
			TestHost.Run(0.1f);
			AttendanceDailySlot[] days = AttendancePopupUI.instance.GetComponentsInChildren<AttendanceDailySlot>();
			Assert.Equal(new[] { true, true, false }, days.Select(d => d.sprReceive.gameObject.activeSelf));
			Assert.Equal(0, FriendManager.instance.myData.attendance_new);
			Assert.Equal(Chain.Take(3), server.Seen());

			// Hiding the attendance popup releases the chain, whose fourth request is expected to
			// be getshopevent.
			AttendancePopupUI.instance.SendMessage("Hide");
			Assert.True(TestHost.RunUntil(() => server.Seen().Length == 4));
			Assert.Equal("getshopevent", server.Seen()[3]);
		}
	}

	[Fact]
	public void NextDayRewardOffersTheCharacterClaimsItAndClearsTheFlags()
	{
		MyData me = Fresh();
		me.available_login_reward = me.available_nextday_login_reward = true;
		TestHost.WriteResource("text/data/characterList.txt", "[{\"id\":5,\"name\":\"Bat\",\"prefab\":\"m\",\"grade\":2}]");
		Model();
		GameObject prefab = EngineHost.NewPrefab("ui/NextdayRewardPopupUI", "Nextday");
		NextdayRewardPopupUI ui = prefab.AddComponent<NextdayRewardPopupUI>();
		ui.rootCamera_ = Add<UICamera>(prefab);
		ui.characterView = View(prefab, 1);
		ui.gradeGauge = Gauge(prefab);
		ui.nameLabel = Add<UILabel>(prefab);
		ui.titleLabel = Add<UILabel>(prefab);
		ui.rewardButton = Add<UIButton>(prefab);
		// The reward button starts disabled; showing the popup is expected to enable it.
		ui.rewardButton.isEnabled = false;
		ui.closeButton = Add<UIButton>(prefab);
		using (TestGameServer server = Server())
		{
			server.Replies["getloginreward"] = "{\"err\":0}";
			// Entered not from the title, and the popup is opened from the lobby's next-day reward
			// button.
			Lobby(false).SendMessage("ClickNextDayReward");
			NextdayRewardPopupUI popup = (NextdayRewardPopupUI)UnityEngine.Object.FindObjectOfType(typeof(NextdayRewardPopupUI));
			Assert.Equal("Bat", popup.nameLabel.text);
			Assert.True(popup.rewardButton.isEnabled);

			popup.SendMessage("OnClickReward");
			// The claim sends getloginreward once and is expected to clear both reward flags.
			Assert.True(TestHost.RunUntil(() => PopupUI.instance.msgLabel.text == "REWARDDESC10"));
			Assert.Equal(new[] { "getloginreward" }, server.Seen());
			Assert.False(me.available_login_reward || me.available_nextday_login_reward);
			PopupUI.instance.SendMessage("onPressOk");
			TestHost.Run(0.04f);
			// The OK is expected to destroy the popup; Unity's == null is true for a destroyed
			// object.
			Assert.True(popup == null);
		}
	}

	[Fact]
	public void GameOptionsKeepTheirPrefsAndSendBlockingOnlyOnChange()
	{
		Fresh();
		// The sfx pref is set before the panels start, so box index 1 is expected to be checked on
		// both sfx rows.
		PlayerPrefs.SetInt("sfx", 1);
		GameObject config = new GameObject("Setting");
		config.AddComponent<ConfigUI>();
		GameOptionPanel panel = Add<GameOptionPanel>(config);
		panel.bgmBoxes = Boxes(panel);
		panel.sfxBoxes = Boxes(panel);
		panel.vibrationBoxes = Boxes(panel);
		panel.autoScreenOffBoxes = Boxes(panel);
		panel.autoCounterAttackBoxes = Boxes(panel);
		SoundOptionPanel sound = Add<SoundOptionPanel>(config);
		sound.bgmBoxes = Boxes(sound);
		sound.sfxBoxes = Boxes(sound);
		using (TestGameServer server = Server())
		{
			server.Replies["blockmessage"] = server.Replies["blockmyinfo"] = "{\"err\":0}";
			// One frame lets the panels read the prefs.
			TestHost.Run(0.02f);
			Assert.Equal(new[] { false, true, true, true }, new[] { sound.sfxBoxes[0].isChecked, sound.sfxBoxes[1].isChecked, panel.sfxBoxes[1].isChecked, panel.vibrationBoxes[1].isChecked });
			sound.SendMessage("OnSelectBGM", 2);
			panel.SendMessage("OnSelectVibration", 1);
			// Selecting BGM choice 2 is expected to store 1, which silences the BGM, and vibration
			// choice 1 is expected to store 0.
			Assert.Equal(new[] { 1, 0 }, new[] { PlayerPrefs.GetInt("bgm"), PlayerPrefs.GetInt("vibration") });
			Assert.Equal(0f, AudioManager.bgmVolume);

			// The first pick of 2 is expected to leave message_blocked false; repeating it sends
			// blockmessage.
			panel.SendMessage("OnSelectMessageBlock", 2);
			Assert.False(FriendManager.instance.myData.message_blocked);
			panel.SendMessage("OnSelectMessageBlock", 2);
			Assert.True(TestHost.RunUntil(() => server.Seen().Length == 1));
			panel.SendMessage("OnSelectShowPicture", 2);
			Assert.True(TestHost.RunUntil(() => server.Seen().Length == 2));
			// Repeating the picture choice and picking message-block 1 are expected to send
			// nothing more, leaving two requests and the ERROR28 popup.
			panel.SendMessage("OnSelectShowPicture", 2);
			panel.SendMessage("OnSelectMessageBlock", 1);
			TestHost.Run(0.2f);
			Assert.Equal(new[] { "blockmessage?block=1", "blockmyinfo?block=1" }, server.Seen());
			Assert.Equal("ERROR28", PopupUI.instance.msgLabel.text);
		}
	}

	[Fact]
	public void LanguageChangeKeepsTheChoiceAndRestartsFromTheLogo()
	{
		Fresh();
		GameObject button = new GameObject("French");
		Add<UISprite>(button).name = "Background";
		Add<UILabel>(button).name = "Label_connectState";
		TestHost.Child(button, "Point");
		button.AddComponent<UIButton>();
		button.AddComponent<ClickToSwitchLanguage>().language = ClickToSwitchLanguage.eLang.French;
		TestHost.Run(0.02f);
		button.SendMessage("OnClick");
		// One OK confirms the switch, and the logo scene is the only scene asked for.
		Assert.Equal(new[] { "logo" }, PressOk(1));
		Assert.Equal("French", PlayerPrefs.GetString(LocalizationModule.LANGUAGE));
		Assert.Equal("French", Localization.instance.currentLanguage);
	}

	[Fact]
	public void LogoutForgetsTheLoginPlatformAndRestartsFromTheLogo()
	{
		Fresh();
		PlayerPrefs.SetString("LOGIN_PLATFORM", "GUEST");
		GameObject info = new GameObject("Info");
		info.AddComponent<GameInfoPanel>().versionLabel = Add<UILabel>(info);
		TestHost.Run(0.02f);
		info.SendMessage("ClickLogout");
		// Logging out needs two OKs before the logo scene is asked for.
		Assert.Equal(new[] { "logo" }, PressOk(2));
		Assert.False(PlayerPrefs.HasKey("LOGIN_PLATFORM"));
	}

	[Fact]
	public void ReviewPromptShowsOnceADayAndReviewOpensTheStoreForGood()
	{
		Fresh();
		ServerInfo.review_url = "market://details?id=test";
		GameObject prefab = EngineHost.NewPrefab("ui/ReviewPopupUI", "Review");
		prefab.AddComponent<ReviewPopupUI>().rootCamera_ = Add<UICamera>(prefab);
		// Shows the prompt, runs a frame and returns the popup, or null if none stayed shown.
		Func<ReviewPopupUI> shown = () =>
		{
			ReviewPopupUI.Show();
			TestHost.Run(0.02f);
			return (ReviewPopupUI)UnityEngine.Object.FindObjectOfType(typeof(ReviewPopupUI));
		};
		// Later is expected to suppress the prompt for the rest of the day.
		shown().SendMessage("OnClickLater");
		TestHost.Run(0.02f);
		Assert.Null(shown());

		// Back-dating the saved date a day lets the prompt show again.
		PlayerPrefs.SetString("ReviewDate", DateTime.Today.AddDays(-1).Ticks.ToString());
		shown().SendMessage("OnClickReview");
		Assert.Contains("Application.OpenURL: market://details?id=test", TestHost.Log.ToString());
		// After a review, even a back-dated date is expected not to bring the prompt back.
		PlayerPrefs.SetString("ReviewDate", DateTime.Today.AddDays(-1).Ticks.ToString());
		TestHost.Run(0.02f);
		Assert.Null(shown());
	}

	[Fact]
	public void PunishNoticeHoldsTheChainAndTheAlarmTellsTheBanLeft()
	{
		Fresh();
		Punishing();
		GameObject prefab = EngineHost.NewPrefab("ui/LobbyNoticePopupUI", "Notice");
		LobbyNoticePopupUI ui = prefab.AddComponent<LobbyNoticePopupUI>();
		ui.rootCamera_ = Add<UICamera>(prefab);
		ui.texture = Add<UITexture>(prefab);
		ui.titleLabel = Add<UILabel>(prefab);
		ui.textLabel = Add<UILabel>(prefab);
		using (TestGameServer server = Server())
		{
			LobbyMain main = Lobby(true);
			Func<LobbyNoticePopupUI> notice = () => (LobbyNoticePopupUI)UnityEngine.Object.FindObjectOfType(typeof(LobbyNoticePopupUI));
			// While the punishment notice is open, no lobby request is sent.
			TestHost.Run(0.2f);
			Assert.Equal("Cheating found", notice().textLabel.text);
			Assert.Empty(server.Seen());
			Assert.True(main.punishAlarmButton.activeSelf);

			// Closing the notice starts the chain at getmissionlist.
			notice().SendMessage("OnClose");
			Assert.True(TestHost.RunUntil(() => server.Seen().Length > 0));
			Assert.Equal("getmissionlist", server.Seen()[0]);
			TestHost.Run(0.04f);
			main.SendMessage("ClickPunishAlarm");
			// The alarm button reopens the notice with the ban's remaining time put into PUNISH1's
			// template.
			Assert.Equal("No rewards for 1시간", notice().textLabel.text);
		}
	}

	[Fact]
	public void PunishedAlarmLabelShowsTheBanLeftAndHidesAfterThreeSeconds()
	{
		Fresh();
		Punishing();
		GameObject go = new GameObject("Alarm");
		PunishedAlarmLabel alarm = go.AddComponent<PunishedAlarmLabel>();
		alarm.textLabel = Add<UILabel>(go);
		alarm.punish = Punish.ZeroProfit;
		go.SetActive(false);
		alarm.Show();
		Assert.Equal("No rewards for 1시간", alarm.textLabel.text);
		// At 2.9 s the label is still shown; by 3.1 s it has hidden itself.
		TestHost.Run(2.9f);
		Assert.True(go.activeSelf);
		TestHost.Run(0.2f);
		Assert.False(go.activeSelf);
	}

	// A zero-profit ban of an hour and a notice from the login reply, and the text the ban is told with.
	static void Punishing()
	{
		TestHost.WriteResource("English.txt", "PUNISH1 = No rewards for {0}");
		Localization.instance.currentLanguage = "English";
		// block_income_dt 4600 less now 1000 leaves 3600 s, the hour of the ban.
		FriendManager.instance.Login("{\"now\":1000,\"block_income_dt\":4600,\"msg\":\"Cheating found\"}");
		FriendManager.instance.myData.tutorial_step = -1;
	}

	// A fresh engine, the popups the lobby opens, lobby_main as its scene holds it, a player past the
	// tutorials on a story stage.
	static MyData Fresh()
	{
		TestHost.Reset();
		TestHost.UiPrefabs();
		LobbyPrefabs();
		// Loading lobby_main builds the lobby through LobbyMain and Home; every scene asked for is
		// kept in asked.
		asked = Scenes(new Dictionary<string, Action<GameObject>> { { "lobby_main", root => Home(LobbyMain(root)) } });
		// A story-stage index, with no lobby entry behaviour or unlocked theme pending.
		SharedData.stageIndex = 10101;
		SharedData.lobbyEnterBehavior = LobbyEnterBehavior.None;
		SharedData.unlockedStageTheme = StageTheme.None;
		MyData me = FriendManager.instance.myData;
		me.tutorial_step = -1;
		return me;
	}

	static TestGameServer Server()
	{
		TestGameServer server = new TestGameServer();
		// Each chain path gets a default err 0 reply, which a test can replace before the lobby
		// loads.
		foreach (string path in Chain)
			server.Replies[path] = "{\"err\":0}";
		return server;
	}

	static LobbyMain Lobby(bool fromTitle)
	{
		// Whether the lobby was entered from the title is set before the load, which then reads
		// it.
		SharedData.isEnteredFromTitle = fromTitle;
		LoadLobby();
		return LobbyMain.instance;
	}

	// The OK of each popup in turn, and the scenes asked for then.
	static string[] PressOk(int popups)
	{
		for (int i = 0; i < popups; i++)
			PopupUI.instance.SendMessage("onPressOk");
		// A short run lets the OKs' scene loads happen before the list is read.
		TestHost.Run(0.04f);
		return asked.ToArray();
	}

	static UICheckbox[] Boxes(Component panel)
	{
		UICheckbox[] boxes = { Add<UICheckbox>(panel.gameObject), Add<UICheckbox>(panel.gameObject) };
		// Both boxes start unchecked, so any checked box comes from the panel reading its pref.
		boxes[0].startsChecked = boxes[1].startsChecked = false;
		return boxes;
	}
}
