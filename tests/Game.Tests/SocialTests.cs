/*
 * Drives the game's friend, account, event and sharing screens through engine frames. It checks
 * the HTTP requests they send to a local TestGameServer and what they show afterwards. Tests that
 * talk to the server start with Server, which resets the host, loads the blank popup prefabs and
 * registers canned replies by request path. Await then steps frames until the n-th request has
 * arrived and the progress overlay is gone, and returns that request for comparison. Screens come
 * from Scene and Fill: the object stays inactive while the test sets the fields it cares about and
 * every other empty public field gets a placeholder child, and only then is it woken.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class SocialTests
{
	[Fact]
	public void SearchByNickListsTheUserAndAddingHimMakesAFriend()
	{
		// Replies are keyed by path. The addfriend reply's exp of 250 lies between level 2's
		// maxExp of 200 and level 3's maxExp of 300 in the table Characters writes, and the test
		// expects level 3.
		using (TestGameServer server = Server("searchuser", "{\"err\":0,\"list\":[{\"openid\":\"u2\",\"nick\":\"Lee\",\"ctype\":3}]}",
			"addfriend", "{\"err\":0,\"ret\":0,\"exp\":250}"))
		{
			// Written before any screen reads the character tables, which are loaded once and kept
			// in statics until TestHost.Reset clears them.
			Characters();
			// Registered as a prefab so the list can copy it for each search result; Fill then
			// gives the slot placeholder labels and buttons.
			GameObject prefab = EngineHost.NewPrefab("ui/SearchSlot", "Slot");
			Fill(prefab.AddComponent<SearchFriendListSlot>(), prefab);
			MyFriendList list = FriendScreen(prefab);
			list.inputText.text = "Lee";
			// The nick typed into the input travels as the request's query, so the first request
			// must read searchuser?nick=Lee.
			list.SendMessage("OnSubmit");
			Assert.Equal("searchuser?nick=Lee", Await(server, 1));
			// A few frames let the list build its slots from the reply; the search reply lists one
			// user, so Single on the next line finds exactly one slot.
			TestHost.Run(0.1f);
			SearchFriendListSlot slot = list.randomUserList.GetComponentsInChildren<SearchFriendListSlot>().Single();
			Assert.Equal("Lee", slot.nameLabel.text);

			// Adding asks first, so Click also presses OK on the popup that ClickAdd opened.
			Click(slot, "ClickAdd");
			Assert.Equal("addfriend?fopenid=u2", Await(server, 2));
			UserData lee = FriendManager.instance.FindUserData("u2");
			// Comparing two object arrays checks the state and the level in one assertion and
			// shows both values on failure.
			Assert.Equal(new object[] { FRIEND_STATE.ISFRIEND, 3 }, new object[] { lee.buddystate, lee.level });
			Assert.False(slot.addBtn.gameObject.activeSelf);
			Assert.Equal("FRIEND9", PopupUI.instance.msgLabel.text);
			// The add is also logged as an NMLog line, which TestHost.Log captures.
			Assert.Contains("[NMLog] AddFriend u2,Lee", TestHost.Log.ToString());
		}
	}

	[Fact]
	public void RequestsTabAcceptsOneRequestAndRefusesTheOther()
	{
		// Opening the friend screen asks for random users first, so the request count here starts
		// with getrandombuddy.
		using (TestGameServer server = Server("getrandombuddy", "{\"err\":0,\"buddy_list\":[]}", "acceptfriend", "{\"err\":0}", "refusefriend", "{\"err\":0}"))
		{
			// Both users, Ann (u3) and Bob (u4), arrive as pending requests on the REQUESTED tab.
			MyFriendList list = FriendTab(FRIEND_TAB.REQUESTED, FRIEND_STATE.REQUESTED);
			Assert.Equal("getrandombuddy", Await(server, 1));
			Click(Slot(list, "Ann"), "ClickAccept");
			Assert.Equal("acceptfriend?fopenid=u3", Await(server, 2));
			Click(Slot(list, "Bob"), "ClickDelete");
			Assert.Equal("refusefriend?fopenid=u4", Await(server, 3));
			FriendManager fm = FriendManager.instance;
			Assert.Equal(new[] { FRIEND_STATE.ISFRIEND, FRIEND_STATE.NOT }, new[] { fm.FindUserData("u3").buddystate, fm.FindUserData("u4").buddystate });
			// Both slots leave the request list after the accept and the refusal, so the grid
			// count drops from 2 to 0.
			Assert.Equal(0, list.GetComponent<UICustomGrid>().GetItemCount());
		}
	}

	[Fact]
	public void FriendTabSendsFriendshipPointsThenDeletesTheFriend()
	{
		// The reply sets the player's friendship points to 15, and the assertion that follows
		// reads them back.
		using (TestGameServer server = Server("sendfriendshippnt", "{\"err\":0,\"friendship_pnt\":15,\"friendship_send_cnt\":4}", "deletefriend", "{\"err\":0}"))
		{
			MyFriendList list = FriendTab(FRIEND_TAB.FRIEND, FRIEND_STATE.ISFRIEND);
			MyFriendListSlot slot = Slot(list, "Ann");
			Assert.True(slot.sendBtn.gameObject.activeSelf);
			// Sending asks for no confirmation, unlike deleting, so the message goes out without
			// Click.
			slot.SendMessage("ClickSend");
			Assert.Equal("sendfriendshippnt?fopenid=u3&type=0", Await(server, 1));
			Assert.Equal(15, FriendManager.instance.myData.friendship);
			Assert.False(slot.sendBtn.gameObject.activeSelf);
			// The label FriendTab put under timeObjectPoint now holds text in place of the hidden
			// send button.
			Assert.Equal("1일", slot.timeObjectPoint.GetComponentInChildren<UILabel>().text);

			Click(slot, "ClickDelete");
			Assert.Equal("deletefriend?fopenid=u3", Await(server, 2));
			Assert.Equal(FRIEND_STATE.NOT, FriendManager.instance.FindUserData("u3").buddystate);
			// Only Ann leaves the friend tab, so Bob's slot is left and the count is 1.
			Assert.Equal(1, list.GetComponent<UICustomGrid>().GetItemCount());
		}
	}

	[Fact]
	public void ProfileAsksForTheUsersInfoAndShowsHisParty()
	{
		// The party has one character, csn 11 of type 3 with 250 exp. Slots 2 and 3 hold csn 0,
		// which leaves their name labels empty.
		using (TestGameServer server = Server("friendinfo", "{\"err\":0,\"detail\":{\"csn\":11,\"slot2_csn\":0,\"slot3_csn\":0,\"hunt_pnt\":7," +
			"\"characters\":[{\"csn\":11,\"ctype\":3,\"exp\":250}]}}"))
		{
			Characters();
			// Registers model "m", which character 3 names, so the character view has something to
			// load.
			TestHost.Model();
			// Ann is not yet a friend, so the profile is expected to show an enabled add button.
			Users(FRIEND_STATE.NOT);
			UserData ann = FriendManager.instance.FindUserData("u3");
			// The lambda runs before the object wakes; fields it leaves unset get placeholders
			// from Fill.
			UserInfoMain info = Scene<UserInfoMain>("UserInfo", u =>
			{
				u.userData = ann;
				// Three view slots, one for each party slot in the reply.
				u.characterView = TestHost.View(u.gameObject, 3);
				u.gradeGauges = new[] { TestHost.Gauge(u.gameObject), TestHost.Gauge(u.gameObject), TestHost.Gauge(u.gameObject) };
				u.addButton = TestHost.Child(u.gameObject, "Add").AddComponent<UIButton>();
				TestHost.Child(u.addButton.gameObject, "Pulse").AddComponent<TweenScale>();
			});
			Assert.Equal("friendinfo?fopenid=u3", Await(server, 1));
			Assert.Equal("Ann", info.nickLabel.text);
			Assert.Equal(new[] { "[EEAC4D]PRIVETOR_COMMON_LEVEL3 [FFFFFF]Bat", "", "" }, info.nameLabel.Select(l => l.text));
			Assert.NotNull(info.characterView.dataList[0].characterObj_);
			Assert.True(info.addButton.gameObject.activeSelf && info.addButton.isEnabled && info.friendInfo.activeSelf);
			// hunt_pnt from the reply ends up on Ann's user data, not only on the screen.
			Assert.Equal(7, ann.hunt_score);
		}
	}

	[Fact]
	public void InvitesGoOutOnlyToTheCheckedFacebookFriendAndFailWhileKakaoSendsNothing()
	{
		// No replies are registered, so any request would get the unknown-request error; the test
		// expects none at all.
		using (TestGameServer server = Server())
		{
			GameObject row = EngineHost.NewPrefab("ui/FacebookInviteSlot", "Slot");
			Fill(row.AddComponent<FacebookInviteListSlot>(), row);
			GameObject prefab = EngineHost.NewPrefab("ui/InviteFacebookPopupUI", "InvitePopup");
			prefab.AddComponent<UIPanel>();
			InviteFacebookPopupUI popup = prefab.AddComponent<InviteFacebookPopupUI>();
			popup.invitePrefab = row;
			Fill(popup, prefab);
			// Each friend entry is closed by the final brace of this picture fragment.
			string picture = ",\"picture\":{\"data\":{\"url\":\"\"}}}";
			// Zed comes first in the data, yet Amy is expected on top.
			InviteFacebookPopupUI.Show("{\"invitable_friends\":{\"data\":[{\"id\":\"f2\",\"name\":\"Zed\"" + picture + ",{\"id\":\"f1\",\"name\":\"Amy\"" + picture + "]}}");
			TestHost.Run(0.1f);
			// Sorting by descending local y puts the rows in on-screen order, top first.
			FacebookInviteListSlot[] rows = UnityEngine.Object.FindObjectsOfType(typeof(FacebookInviteListSlot)).Cast<FacebookInviteListSlot>()
				.OrderByDescending(r => r.transform.localPosition.y).ToArray();
			Assert.Equal(new[] { "Amy", "Zed" }, rows.Select(r => r.nameLabel.text));
			// rows[1] is Zed, id f2, the only friend checked.
			rows[1].SendMessage("OnCheck", true);
			GameObject shown = ((InviteFacebookPopupUI)UnityEngine.Object.FindObjectOfType(typeof(InviteFacebookPopupUI))).gameObject;
			// Invite is pressed twice, yet the log must hold exactly one "Callback = " line and
			// nothing for the unchecked f1.
			shown.SendMessage("OnClickInvite");
			shown.SendMessage("OnClickInvite");
			string log = TestHost.Log.ToString();
			Assert.Contains("data.id = f2", log);
			Assert.DoesNotContain("data.id = f1", log);
			Assert.Single(Regex.Matches(log, "Callback = "));

			KakaoFriendListSlot kakao = Scene<KakaoFriendListSlot>("KakaoSlot");
			// SendMessage passes the FriendData to SetData as its argument.
			kakao.SendMessage("SetData", new FriendData { openid = "k1", nickName = "Kim" });
			kakao.SendMessage("ClickInvite");
			TestHost.Run(0.5f);
			Assert.Equal("Kim", kakao.nameLabel.text);
			Assert.True(kakao.inviteBtn.isEnabled);
			Assert.Empty(server.Requests);
		}
	}

	[Fact]
	public void GooglePlayConnectLinksTheNewAccountIdAndKeepsIt()
	{
		// Both replies name the same openid u1; loaddata is 1 here and 2 in the next test.
		using (TestGameServer server = Server("changelinkbygcid", "{\"err\":0,\"detail\":{\"openid\":\"u1\",\"loaddata\":1}}",
			"unlinkdevice", "{\"err\":0,\"detail\":{\"openid\":\"u1\"}}"))
		{
			FriendManager.instance.myData.sid = "s1";
			// Stands in for the plugin's sign-in callback carrying the account id gc7.
			PluginsCallback.instance.SendMessage("OnGooglePlusSuccessConnect", "gc7");
			Assert.Equal("changelinkbygcid?gcid=gc7&change_type=1&cn=", Await(server, 1));
			// The new id is kept in PlayerPrefs under the key AccountManager names.
			Assert.Equal("gc7", PlayerPrefs.GetString(AccountManager.GCID_REF_KEY));
			AccountManager.Instance.UnLinkDevice();
			// The unlink request carries no query and no form.
			Assert.Equal("unlinkdevice", Await(server, 2));
		}
	}

	[Fact]
	public void KeepingThePreviousDataRelinksByDeviceAndRestartsFromTheLogo()
	{
		// Both changelinkbygcid requests get this one reply, because Replies is keyed by path
		// only.
		using (TestGameServer server = Server("changelinkbygcid", "{\"err\":0,\"detail\":{\"openid\":\"u1\",\"loaddata\":2}}"))
		{
			List<string> scenes = new List<string>();
			// Records each scene the game loads but builds none, since the builder returns false.
			EngineHost.SceneBuilder = name => { scenes.Add(name); return false; };
			FriendManager.instance.myData.sid = "s1";
			PluginsCallback.instance.SendMessage("OnGooglePlusSuccessConnect", "gc7");
			Await(server, 1);
			Assert.Equal("ACCOUNT29", PopupUI.instance.msgLabel.text);
			// Confirming the ACCOUNT29 popup sends the second request with change_type=2, after
			// which the game loads only the logo scene.
			PopupUI.instance.SendMessage("onPressOk");
			Assert.Equal("changelinkbygcid?gcid=gc7&change_type=2&cn=", Await(server, 2));
			TestHost.Run(0.1f);
			Assert.Equal(new[] { "logo" }, scenes);
		}
	}

	[Fact]
	public void DeviceTransferIssuesATempKeyThatCountsDownAndRefusesAnUnknownKey()
	{
		using (TestGameServer server = Server("linkdevicebytempkey", "{\"err\":0,\"detail\":{\"temp_key\":\"K123\"}}"))
		{
			LinkDevicePopup popup = Scene<LinkDevicePopup>("LinkDevice");
			Assert.Equal("ACCOUNT6", popup.uiLabelGameCenterLoginInduce.text);
			popup.LinkDeviceByTempKeyChange();
			Assert.Equal("linkdevicebytempkey?cmd_type=1", Await(server, 1));
			// 3.5 seconds of frames after the key arrives; the limit label is then expected to
			// read 01:57.
			TestHost.Run(3.5f);
			Assert.Equal(new[] { "K123", "01:57" }, new[] { popup.uiLabelTempKey.text, popup.uiLabelTempKeyLimitTime.text });

			// Later requests to this path get the error reply; the first reply is already handled.
			server.Replies["linkdevicebytempkey"] = "{\"err\":1,\"reason\":\"temp-key-not-found\"}";
			popup.uiInputTempkey.text = "K999";
			popup.SendMessage("OnClickGetLinkDevice");
			Assert.Equal("linkdevicebytempkey?cmd_type=2&temp_key=K999&cn=", Await(server, 2));
			Assert.Equal("ACCOUNT27", PopupUI.instance.msgLabel.text);
		}
	}

	[Fact]
	public void NewYearFortuneSpendsOneAndUnrollsTheRewardFromTheFortuneTable()
	{
		using (TestGameServer server = Server("fortuneevent", "{\"err\":0,\"message\":1,\"fortune_qty\":2,\"msg_type\":1,\"qty\":500}"))
		{
			// Row 1 ties to the expected results: its msg F1 becomes the description through
			// text_lo, and gold is the only reward panel shown.
			TestHost.WriteResource("text/data/eventFortune.txt", "[{\"id\":1,\"reward_type\":1,\"title_id\":2,\"msg\":\"F1\"},{\"id\":2,\"reward_type\":3,\"title_id\":1,\"msg\":\"F2\"}]");
			TestHost.WriteResource("text_lo/eventFortune.txt", "F1=A golden year\nF2=A new friend");
			GameObject prefab = EngineHost.NewPrefab("ui/NewyearEventPopupUI", "NewyearPopup");
			NewyearEventPopupUI popup = prefab.AddComponent<NewyearEventPopupUI>();
			Fill(popup, prefab);
			popup.fxComponent.prefab = EngineHost.NewPrefab("fx/fortune", "Fx");
			// The count starts at 3 and is expected to read 2 after use, the reply's fortune_qty.
			FriendManager.instance.myData.fortune_qty = 3;
			NewyearEventPopupUI.Show();
			popup = (NewyearEventPopupUI)UnityEngine.Object.FindObjectOfType(typeof(NewyearEventPopupUI));
			Assert.Equal("3", popup.fortuneCountLabel.text);

			popup.SendMessage("OnClickUseFortune");
			Assert.Equal("fortuneevent", Await(server, 1));
			TestHost.Run(1f);
			Assert.Equal(new[] { "2", "NEWYEAREVENT2", "A golden year", "500" },
				new[] { popup.fortuneCountLabel.text, popup.resultScroll.title.text, popup.resultScroll.desc.text, popup.rewardGold.descLabel.text });
			Assert.Equal(new[] { true, false, false, false }, new[] { popup.rewardGold, popup.rewardMonster, popup.rewardGacha, popup.rewardKey }.Select(r => r.root.activeSelf));
			// The result panel's clip height must be at least 210 after a second of frames.
			Assert.True(popup.resultScroll.resultPanel.clipRange.w >= 210f);
		}
	}

	[Fact]
	public void DanoPopupShowsTheLoginsEmblemCountsPerTierAndExchangesAnAffordableOne()
	{
		using (TestGameServer server = Server("exchangeemblem", "{\"err\":0,\"emb1\":2}"))
		{
			// Two tiers: tier 1 needs 10 emblems and tier 2 needs 20.
			TestHost.WriteResource("text/data/eventDano.txt", "[{\"id\":1,\"require\":10,\"reward_type\":1,\"reward_value\":500},{\"id\":2,\"require\":20,\"reward_type\":3,\"reward_value\":3}]");
			TestHost.WriteResource("text/data/equipList.txt", "[{\"id\":901,\"icon\":\"e1\",\"dano_id\":1},{\"id\":902,\"icon\":\"e2\",\"dano_id\":2}]");
			// The login gives 12 emblems of type 1 and 5 of type 2.
			FriendManager.instance.Login("{\"now\":1000,\"tutorial_step\":-1,\"emb1\":12,\"emb2\":5}");
			GameObject slot = EngineHost.NewPrefab("ui/DanoSlot", "Slot");
			EventDanoEmblemSlot prefab = slot.AddComponent<EventDanoEmblemSlot>();
			Fill(prefab, slot);
			// Fill gives the sprite no atlas, so the slot gets one here.
			prefab.rewardTypeSprite.atlas = new GameObject("Atlas").AddComponent<UIAtlas>();
			GameObject ui = EngineHost.NewPrefab("ui/EventDanoPopupUI", "DanoPopup");
			EventDanoPopupUI popup = ui.AddComponent<EventDanoPopupUI>();
			popup.prefab = slot;
			Fill(popup, ui);
			TestHost.LobbyPrefabs();
			// Only lobby_main is built; any other scene the lobby asks for is refused.
			TestHost.Scenes(new Dictionary<string, Action<GameObject>> { { "lobby_main", root => TestHost.Home(TestHost.LobbyMain(root)) } });
			TestHost.LoadLobby();
			LobbyMain.instance.SendMessage("ClickDano");
			popup = (EventDanoPopupUI)UnityEngine.Object.FindObjectOfType(typeof(EventDanoPopupUI));
			EventDanoEmblemSlot[] slots = popup.slotPivot.GetComponentsInChildren<EventDanoEmblemSlot>();
			// The slots are laid out top to bottom, 56 apart.
			Assert.Equal(new[] { 0f, -56f }, slots.Select(s => s.transform.localPosition.y));
			Assert.Equal(new[] { "12", "5" }, slots.Select(s => s.emblemCountLabel.text));
			// Tier 1 is affordable (12 ≥ 10) and tier 2 is not (5 < 20).
			Assert.Equal(new[] { true, false }, slots.Select(s => s.getRewardButton.isEnabled));
			slots[0].SendMessage("OnClickReward");
			Assert.Equal("exchangeemblem?type=1", Await(server, 1));
			// Tier 1's count becomes the reply's emb1 of 2, and tier 2 keeps its 5.
			Assert.Equal(new[] { "2", "5" }, slots.Select(s => s.emblemCountLabel.text));
		}
	}

	[Fact]
	public void HonorExchangeAsksOnlyWhenAffordableAndSendsTheChosenGoods()
	{
		using (TestGameServer server = Server("exchangehonorpnt", "{\"err\":0,\"honor_pnt\":200,\"reward_list\":[{\"msg_type\":2},{\"msg_type\":3}]}"))
		{
			TestHost.RewardPopup();
			// The games screen that receives the reply, kept from asking for its rankings.
			GameObject games = new GameObject("Games");
			// Kept inactive until its button and camera are attached, so nothing wakes half-built.
			games.SetActive(false);
			GamesMain main = games.AddComponent<GamesMain>();
			main.rewardButton = TestHost.Child(games, "Reward").AddComponent<UIButton>();
			main.enabled = false;
			UICamera gamesCamera = TestHost.Add<UICamera>(games);
			games.SetActive(true);
			FriendManager.instance.myData.honor = 500;
			HonorChanging honor = Scene<HonorChanging>("Honor", h => h.main = games);
			// Goods 4 is refused: the ERROR34 popup shows and the exchange popup hides itself.
			honor.SendMessage("SetSendId_4");
			Assert.Equal("ERROR34", PopupUI.instance.msgLabel.text);
			Assert.False(honor.gameObject.activeSelf);

			PopupUI.instance.SendMessage("onPressOk");
			honor.gameObject.SetActive(true);
			honor.SendMessage("SetSendId_2");
			TestHost.Run(0.1f);
			// The preview shows 500 now and 300 after the exchange. The stored honor then becomes
			// the reply's honor_pnt of 200, not that 300.
			Assert.Equal(new[] { "500", "300" }, new[] { honor.honorLabel.text, honor.changingHonorLabel.text });
			honor.SendMessage("PopupOk");
			Assert.Equal("exchangehonorpnt?goods_index=2", Await(server, 1));
			Assert.Equal(200, FriendManager.instance.myData.honor);
			// Each reward of the reply is shown in turn on the one popup; closing it gives the games screen its input back.
			Assert.Equal("REWARDNAME3", RewardItemUI.instance.countLabel.text);
			RewardItemUI.instance.SendMessage("OnClose");
			Assert.True(gamesCamera.IsCollisionEnabled());
		}
	}

	[Fact]
	public void ChristmasPopupShowsTheEventStagesAndTheTriesLeft()
	{
		// Tries left per mode: easy 2 of 3, normal 3 of 3, hard 0 of 1.
		using (TestGameServer server = Server("geteventdungeongateinfo", "{\"err\":0,\"easy_max_count\":3,\"normal_max_count\":3,\"hard_max_count\":1," +
			"\"easy_count\":2,\"normal_count\":3,\"hard_count\":0}"))
		{
			// Range(4, 3) yields 4, 5 and 6, so the stages are 90104 to 90106, titled T4 to T6.
			TestHost.WriteResource("text/popup/90103.txt", "[" + string.Join(",", Enumerable.Range(4, 3).Select(i =>
				"{\"stage\":9010" + i + ",\"title\":\"T" + i + "\",\"hide\":false}")) + "]");
			FriendManager.instance.myData.sid = "s1";
			ChristmasPopupUI popup = Scene<ChristmasPopupUI>("Christmas");
			Assert.Equal("geteventdungeongateinfo?sid=s1", Await(server, 1));
			Assert.Equal(new[] { 90104, 90105, 90106 }, popup.stageIndexArr);
			Assert.Equal(new[] { "T4", "T5", "T6" }, popup.uiLabelTitleArr.Select(l => l.text));
			Assert.Equal(new[] { "[FFFF00]2[-] / 3", "[FFFF00]0[-] / 1" }, new[] { popup.m1_cntText.text, popup.m3_cntText.text });
			Assert.Equal(new[] { false, false, true }, popup.uiLabelLockTextArr.Select(l => l.activeSelf));
		}
	}

	[Fact]
	public void SharingAThemeClearAsksFacebookToLogInAndShowsTheErrorWhenItFails()
	{
		// This test sends no HTTP request, so it resets the host and loads the popup prefabs
		// without a server.
		TestHost.Reset();
		TestHost.UiPrefabs();
		ShareThemeClearPopupUI card = Scene<ShareThemeClearPopupUI>("ThemeClearPopup");
		ShareHandler handler = Scene<ShareHandler>("Share", h => h.callbackHandler = card.gameObject);
		ShareButton button = Scene<ShareButton>("ShareToStory", b => { b.callbackHandler = handler.gameObject; b.mode = ShareButton.Mode.ToMyStroy; });
		UIButton uiButton = button.gameObject.AddComponent<UIButton>();
		TestHost.Run(0.1f);
		button.SendMessage("OnClick");
		// Sharing ends in the ERROR21 popup, and the share button must be enabled again.
		Assert.Equal("ERROR21", PopupUI.instance.msgLabel.text);
		Assert.True(uiButton.isEnabled);
	}

	[Fact]
	public void SharePhotoCapturesTheScreenToAPngInTheCache()
	{
		TestHost.Reset();
		FriendManager.instance.myData.nick = "Kim";
		SharePhoto photo = Scene<SharePhoto>("SharePhoto");
		// Taking the photo fills in the labels and sprite and hides every object in hideObjects.
		photo.TakePhoto("Cleared!");
		Assert.Equal(new[] { "Kim", "Cleared!", "1" }, new[] { photo.nameLabel.text, photo.msgLabel.text, photo.characterSprite.spriteName });
		Assert.DoesNotContain(photo.hideObjects, o => o.activeSelf);
		photo.SendMessage("onFinishLoadAppIcon");
		// The capture finishes over several frames once the app icon has loaded.
		Assert.True(TestHost.RunUntil(() => photo.isFinished));
		byte[] png = File.ReadAllBytes(photo.imgFilePath);
		Assert.Equal(photo.photoData, png);
		// Compares the first four bytes of the file and the eight bytes that start at offset 16.
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0, 0, 5, 0, 0, 0, 2, 0xD0 }, png.Take(4).Concat(png.Skip(16).Take(8)));
		photo.EndPhoto();
		// Ending the photo shows the hidden objects again and deactivates the photo itself.
		Assert.All(photo.hideObjects, o => Assert.True(o.activeSelf));
		Assert.False(photo.gameObject.activeSelf);
	}

	[Fact]
	public void GooglePlayScoresAndEventsAreDroppedWhileNotSignedIn()
	{
		TestHost.Reset();
		Plugins.GameCenter.ReportScore(PluginsGameCenter.eLeaderBoardID.TotalNumberOfSendingFriendPoint, 4);
		Plugins.GameCenter.ReportEvent((int)PluginsGameCenter.eEventID.DropItem, 1);
		string log = TestHost.Log.ToString();
		// Each of the two calls asks the plugin once whether the player is signed in, and neither
		// sends a report.
		Assert.Equal(2, Regex.Matches(log, Regex.Escape("[Android] com.galnevia.unityplugins.UnityPluginGooglePlus.isSignedIn()")).Count);
		Assert.DoesNotContain("report", log);
	}

	[Fact]
	public void AnalyticsCrashReportAndAdCallsGoThroughWithoutEffect()
	{
		TestHost.Reset();
		// A Unity object converts to true only while it exists and has not been destroyed.
		Assert.True(PrivetorThirdPartyManager.Instance);
		// Feeds the game a resume from pause, so its pause handlers run too.
		EngineHost.ApplicationPause(false);
		PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb("Store/BuyStart");
		PrivetorThirdPartyManager.CrittercismSetMetaData();
		Plugins.chartboost.ShowInterstitial();
		NMLog.ShopView();
		string log = TestHost.Log.ToString();
		Assert.Contains("[Android] com.galnevia.unityplugins.UnityPluginCommon.getUUID()", log);
		Assert.Contains("[NMLog] ShopView", log);
		Assert.DoesNotContain("[Exception]", log);
	}

	// Two users, Ann (u3) and Bob (u4), in the given state, from a friend list reply.
	static void Users(FRIEND_STATE state)
	{
		FriendManager.instance.myData.userid = "me";
		// The state goes into the JSON as its integer value, the same for both users.
		FriendManager.instance.FriendList("{\"err\":0,\"now\":1000,\"friendlist\":[{\"openid\":\"u3\",\"nick\":\"Ann\",\"ctype\":3,\"buddystate\":" + (int)state +
			"},{\"openid\":\"u4\",\"nick\":\"Bob\",\"ctype\":3,\"buddystate\":" + (int)state + "}]}");
	}

	// The friend screen opened on a tab, listing the two users in the given state.
	static MyFriendList FriendTab(FRIEND_TAB tab, FRIEND_STATE state)
	{
		Users(state);
		GameObject prefab = EngineHost.NewPrefab("ui/FriendSlot", "Slot");
		MyFriendListSlot slot = prefab.AddComponent<MyFriendListSlot>();
		Fill(slot, prefab);
		// Fill gives timeObjectPoint only an empty object, so the label the slot's time display
		// reads is added here.
		TestHost.Child(slot.timeObjectPoint, "Time").AddComponent<UILabel>();
		MyFriendList list = FriendScreen(prefab);
		TestHost.Run(0.1f);
		// Opening a tab goes through the tab button, as a tap would; new_icon gives it the child
		// it needs.
		OpenFriendTab button = new GameObject("Tab").AddComponent<OpenFriendTab>();
		button.friendTab = tab;
		button.new_icon = TestHost.Child(button.gameObject, "New");
		button.SendMessage("OnClick");
		TestHost.Run(0.1f);
		return list;
	}

	static MyFriendListSlot Slot(MyFriendList list, string nick)
	{
		// A few frames let the list build its slots; Single throws if no slot, or more than one,
		// carries the nick.
		TestHost.Run(0.1f);
		return list.GetComponentsInChildren<MyFriendListSlot>().Single(s => s.nameLabel.text == nick);
	}

	// A button that asks first: its message, then OK on the popup.
	static void Click(Component button, string message)
	{
		button.SendMessage(message);
		// This must follow the message, since OK answers whichever question the message has just
		// asked.
		PopupUI.instance.SendMessage("onPressOk");
	}

	// Character 3 ("Bat", grade 1: levels up to 10, 100 exp a level).
	static void Characters()
	{
		TestHost.WriteResource("text/data/characterList.txt", "[{\"id\":3,\"name\":\"Bat\",\"prefab\":\"m\",\"grade\":1}]");
		// Range(1, 9) gives levels 1 to 9 with maxExp 100 to 900; for example, level 3 has maxExp
		// 300.
		TestHost.WriteResource("text/data/levelUpGoldList.txt", "[" + string.Join(",", Enumerable.Range(1, 9).Select(l => "{\"level\":" + l + ",\"maxExp\":" + l * 100 + "}")) + "]");
	}

	static TestGameServer Server(params string[] pathsAndReplies)
	{
		// Every server test starts from a fresh engine, data folder and data caches.
		TestHost.Reset();
		TestHost.UiPrefabs();
		TestGameServer server = new TestGameServer();
		// Even indexes are paths and odd ones their replies; with an odd count the last i + 1
		// reads past the end and throws.
		for (int i = 0; i < pathsAndReplies.Length; i += 2)
			server.Replies[pathsAndReplies[i]] = pathsAndReplies[i + 1];
		return server;
	}

	// Steps frames until the server has seen that many requests and the last reply is handled; gives that request.
	static string Await(TestGameServer server, int count)
	{
		// RunUntil gives up after 1000 frames and the assertion fails. Waiting until the progress
		// overlay is gone means the game has handled the reply, not just sent the request.
		Assert.True(TestHost.RunUntil(() => server.Seen().Length >= count && !ProgressUI.IsVisible()));
		// count is 1-based: Await(server, 2) returns Requests[1].
		return server.Requests[count - 1];
	}

	// The friend screen as lobby_friend holds it, every slot list showing the given slot prefab.
	static MyFriendList FriendScreen(GameObject slot)
	{
		// The list is placed under an object with a UIPanel.
		GameObject panel = new GameObject("Panel");
		panel.AddComponent<UIPanel>();
		return Scene<MyFriendList>("FriendList", l =>
		{
			l.gameObject.AddComponent<UICustomGrid>();
			// All four slot prefab fields share the one prefab, so whichever list the screen fills
			// uses it.
			l.friendPrefab = l.acceptPrefab = l.kakaoPrefab = l.gameFriendInvitePrefab = slot;
		}, panel);
	}

	// A scene object holding T (under parent, if given): set() gives the fields a test cares about, every other
	// inspector field gets a child of its type (arrays three) under the parent or the object, and then it wakes.
	static T Scene<T>(string name, Action<T> set = null, GameObject parent = null) where T : MonoBehaviour
	{
		GameObject go = parent == null ? new GameObject(name) : TestHost.Child(parent, name);
		// Deactivated before AddComponent, so the component's wake-up code waits until set and
		// Fill are done.
		go.SetActive(false);
		T component = go.AddComponent<T>();
		if (set != null) set(component);
		// Placeholders go under the parent when one is given, otherwise under the new object.
		Fill(component, parent ?? go);
		go.SetActive(true);
		return component;
	}

	static void Fill(object target, GameObject root)
	{
		// Only public instance fields are filled; private serialized fields are left as they are.
		foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			// Fields already holding a value are kept. A Unity object that compares equal to null
			// is refilled, and value-type fields always box to non-null, so they are never
			// touched.
			if (f.GetValue(target) is object v && !(v is UnityEngine.Object o && o == null)) continue;
			// For arrays, the element type decides what is made.
			Type t = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
			Func<object> make;
			if (t == typeof(GameObject)) make = () => TestHost.Child(root, f.Name);
			else if (t == typeof(Transform)) make = () => TestHost.Child(root, f.Name).transform;
			else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract) make = () => TestHost.Child(root, f.Name).AddComponent(t);
			else if (t.IsClass && t.DeclaringType == target.GetType()) make = () => { object x = Activator.CreateInstance(t); Fill(x, root); return x; };
			else continue;
			// A single field gets one new object; an array field gets three, each made separately.
			if (!f.FieldType.IsArray) { f.SetValue(target, make()); continue; }
			Array a = Array.CreateInstance(t, 3);
			for (int i = 0; i < 3; i++) a.SetValue(make(), i);
			f.SetValue(target, a);
		}
	}
}
