/*
 * Drives the title scene against a local TestGameServer whose canned replies each test adjusts
 * before loading the scene. The constructor resets the host, starts the server, and points the
 * patch base at the same server. It records every scene name the game asks for, building only
 * "title" from blank parts. Title writes the device's server file, clears the server URLs so that
 * file must supply them, loads the scene and steps one frame. Tests then step frames until the
 * expected request, popup text or scene appears. Popup reads the shared PopupUI's message only
 * while its camera is active, so null means no popup is showing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class TitleTests : IDisposable
{
	readonly TestGameServer server;
	/// <summary>
	/// Every scene name the game asks the host for, in order; tests look in it for "lobby_main" or
	/// "logo".
	/// </summary>
	readonly List<string> scenes = new List<string>();
	/// <summary>
	/// The server's address, kept because Title nulls ServerInfo's URLs and the written server file
	/// has to bring them back from this value.
	/// </summary>
	readonly string url;

	// The title scene answers with an empty patch list and no notices; prelogin gives a guest session; the
	// patch server (here too) holds the random names.
	public TitleTests()
	{
		TestHost.Reset();
		server = new TestGameServer();
		url = PatchSystem.base_url = ServerInfo.url;
		// CRLF and comma both separate names here, and the random-name test accepts only Ann, Bo
		// or Cy.
		server.Replies["Android/nickname.txt"] = "Ann,Bo\r\nCy";
		TestHost.UiPrefabs();
		// The tutorial in play outlives FriendManager.Clear; none is here.
		FriendManager.instance.SetTutorialPlay(TUTORIAL_STEP.NONE);
		server.Replies["getversion"] = "{\"data\":[]}";
		server.Replies["notice"] = "{\"notice_list\":[]}";
		// The login test shows each reply's nextkey riding on the next request: n1 goes on login
		// and n2 on friendlist. The aeskey k ends up in CryptUtil.packetKey.
		server.Replies["prelogin"] = "{\"sid\":\"s1\",\"aeskey\":\"k\",\"nextkey\":\"n1\",\"openid\":\"u1\",\"apk_token\":\"t\"}";
		server.Replies["login"] = "{\"err\":0,\"openid\":\"u1\",\"nick\":\"Kim\",\"coin\":300,\"nextkey\":\"n2\"}";
		server.Replies["friendlist"] = "{\"err\":0,\"friendlist\":[],\"attendance_cnt\":4}";
		// Any scene other than "title" is only recorded, and the builder answers false for it.
		EngineHost.SceneBuilder = name => { scenes.Add(name); return name == "title" && BuildTitle(); };
	}

	public void Dispose()
	{
		// Closing the listener makes the serving thread's GetContext throw, and Serve returns on
		// that.
		server.Dispose();
	}

	// The server file on the device points the game at the test server; the title scene is then loaded.
	TitleMain Title(string fileFields = "\"min_ver\":\"0\",\"max_ver\":\"0\"")
	{
		// fileFields is spliced in raw, so callers pass JSON members without their braces.
		File.WriteAllText(Path.Combine(Application.persistentDataPath, ServerInfo.GetServerFileName()),
			"{\"url\":\"" + url + "\",\"ssl_url\":\"" + url + "\",\"notice\":\"\"," + fileFields + "}");
		// Both URLs are cleared so that any address the scene uses can only come from the file
		// just written.
		ServerInfo.url = ServerInfo.ssl_url = null;
		Application.LoadLevel("title");
		EngineHost.Step(0.02f);
		return TitleMain.instance;
	}

	// The objects of the title scene that TitleMain and its notice panel read.
	static bool BuildTitle()
	{
		new GameObject("UI Root").AddComponent<UIRoot>();
		GameObject go = new GameObject("TitleMain");
		go.AddComponent<AudioSource>();
		TitleMain title = go.AddComponent<TitleMain>();
		title.label = TestHost.Child(go, "Label").AddComponent<UILabel>();
		title.uiLabelNickNameFlow = TestHost.Child(go, "Flow").AddComponent<UILabel>();
		title.versionLabel = TestHost.Child(go, "Version").AddComponent<UILabel>();
		title.button = TestHost.Child(go, "Connect").AddComponent<UIButton>();
		title.bg = Enumerable.Range(0, 7).Select(i => TestHost.Child(go, "Bg" + i).AddComponent<UISprite>()).ToArray();
		title.BI_typo = TestHost.Child(go, "Typo").AddComponent<UISprite>();
		title.biObj = TestHost.Child(go, "BI");
		// The BI fade's end is reported to TitleMain through this receiver and the method name
		// below.
		TweenAlpha bi = title.biObj.AddComponent<TweenAlpha>();
		bi.eventReceiver = go;
		bi.callWhenFinished = "OnBIPlayEnded";
		title.patchGauge = TestHost.Child(go, "Gauge").AddComponent<UISlider>();
		title.storySlideUI = TestHost.Child(go, "Story").AddComponent<StorySlideUI>();
		title.storySlideUI.gameObject.SetActive(false);
		title.nicknameCamera = TestHost.Child(go, "NicknameCamera");
		title.nicknamePanel = TestHost.Child(title.nicknameCamera, "Panel");
		title.nicknameInput = TestHost.Child(title.nicknamePanel, "Input").AddComponent<UIInput>();
		GameObject notice = TestHost.Child(go, "Notice");
		title.noticePanel = notice.AddComponent<NoticePanel>();
		title.noticePanel.textNotice = TestHost.Child(notice, "Text");
		title.noticePanel.noticeLabel = title.noticePanel.textNotice.AddComponent<UILabel>();
		title.noticePanel.imageNotice = TestHost.Child(notice, "Image");
		title.noticePanel.dontShowCheckbox = TestHost.Child(notice, "DontShow").AddComponent<UICheckbox>();
		// Hidden at first; the notice test expects it shown only once a notice has arrived.
		notice.SetActive(false);
		return true;
	}

	bool Asked(string path)
	{
		// This is a prefix match on the recorded request including its query, so "notice" matches
		// "notice?locale=en". It is false once RunUntil's thousand frames pass without a match.
		return TestHost.RunUntil(() => server.Seen().Any(r => r.StartsWith(path)));
	}

	static string Popup()
	{
		return PopupUI.instance.rootCamera.gameObject.activeSelf ? PopupUI.instance.msgLabel.text : null;
	}

	static void PressOk()
	{
		// SendMessage runs onPressOk at once; the stepped frame lets whatever the press starts
		// take its first frame.
		PopupUI.instance.SendMessage("onPressOk");
		EngineHost.Step(0.02f);
	}

	[Fact]
	public void ServerFileOnTheDeviceSetsTheServersAndThePatchCheckAndNoticeFollow()
	{
		Title("\"min_ver\":\"0\",\"max_ver\":\"0\",\"chat_server\":[{\"server_ip\":\"127.0.0.1\",\"server_port\":7001,\"min_channel\":1,\"max_channel\":9}]");
		Assert.True(Asked("notice"));
		// getversion and notice come first, before any login, each with the query shown.
		Assert.Equal(new[] { "getversion?platform=Android&ver=", "notice?locale=en" }, server.Seen().Take(2));
		Assert.Equal(url, ServerInfo.ssl_url);
		// Channel 5 lies in the file's range of 1 to 9, so the one listed chat server answers for
		// it.
		Assert.Equal(7001, ServerInfo.GetChatServerByChannel(5).server_port);
	}

	[Fact]
	public void VersionBelowTheServersMinimumOnlyOffersTheStore()
	{
		Title("\"min_ver\":\"1.0.2\",\"max_ver\":\"1.0.2\"");
		TestHost.Run(1f);
		Assert.Equal("PATCH11", Popup());
		// Nothing goes to the server when the version check fails this way; the OK's store link
		// shows up in the host log.
		Assert.Empty(server.Seen());
		PressOk();
		Assert.Contains("market://details?id=", TestHost.Log.ToString());
		Assert.True(EngineHost.QuitRequested);
	}

	[Fact]
	public void NoticeBoardShowsTheTextNoticeOpensItsLinkAndLogsInWhenClosed()
	{
		// msg_type 1 is the text notice; OnClick opens its click_url, which the host logs.
		server.Replies["notice"] = "{\"notice_list\":[{\"msg_type\":1,\"msg_dtl\":\"Maintenance at 3\",\"click_url\":\"http://127.0.0.1/event\"}]}";
		TitleMain title = Title();
		Assert.True(Asked("notice"));
		TestHost.Run(0.1f);
		Assert.True(title.noticePanel.gameObject.activeSelf);
		Assert.Equal("Maintenance at 3", title.noticePanel.noticeLabel.text);
		// Login waits on the notice: no prelogin is sent while the panel is open.
		Assert.DoesNotContain(server.Seen(), r => r.StartsWith("prelogin"));
		title.noticePanel.SendMessage("OnClick");
		Assert.Contains("Application.OpenURL: http://127.0.0.1/event", TestHost.Log.ToString());
		title.noticePanel.SendMessage("OnCloseNotice");
		Assert.True(Asked("prelogin"));
		Assert.False(title.noticePanel.gameObject.activeSelf);
	}

	[Fact]
	public void GuestLogInRunsPreloginLoginAndFriendListThenAsksForTheLobby()
	{
		Title();
		Assert.True(TestHost.RunUntil(() => scenes.Contains("lobby_main")));
		// Skip(2) passes over getversion and notice. prelogin posts its form, shown after the
		// space, with an empty usertoken and the plugin's IP.
		Assert.Equal(new[] { "prelogin usertoken=&client_ip=" + Plugins.common.ipAddress + "&platform=Android",
			"login?userid=u1&ver=&platform=Android&cert=&nextkey=n1", "friendlist?locale=en&nextkey=n2" }, server.Seen().Skip(2));
		MyData me = FriendManager.instance.myData;
		// sid comes from prelogin, userid, nick and coin from login, and attendance_cnt from
		// friendlist.
		Assert.Equal(new object[] { "s1", "u1", "Kim", 300, 4 }, new object[] { me.sid, me.userid, me.nick, me.coin, me.attendance_cnt });
		Assert.Equal("k", CryptUtil.packetKey);
	}

	[Fact]
	public void RejectedNicknameIsChosenAgainOnThePanelAndSentWithTheNextLogin()
	{
		// "xBADx" is refused with TITLE7 although its letters differ in case. " Ok|2 " passes and
		// is sent trimmed and without the bar, as Ok2.
		TestHost.WriteResource("text_lo/TB_M_BAN_WORD.txt", "[{\"word\":\"bad\",\"type\":1},{\"word\":\"ok\",\"type\":2}]");
		// The good reply is restored just before the confirming OK, so the retried login succeeds.
		string welcome = server.Replies["login"];
		server.Replies["login"] = "{\"err\":1,\"reason\":\"login-bad-nick\"}";
		TitleMain title = Title();
		Assert.True(TestHost.RunUntil(() => Popup() == "TITLE7"));
		PressOk();
		Assert.True(TestHost.RunUntil(() => title.nicknamePanel.activeInHierarchy));
		title.nicknameInput.text = "xBADx";
		title.SendMessage("ClickCreate");
		Assert.Equal("TITLE7", Popup());
		PressOk();
		title.nicknameInput.text = " Ok|2 ";
		title.SendMessage("ClickCreate");
		Assert.Equal("TITLE10", Popup());
		server.Replies["login"] = welcome;
		PressOk();
		Assert.True(TestHost.RunUntil(() => scenes.Contains("lobby_main")));
		// The retried login carries the chosen nick and no nextkey.
		Assert.Equal("login?userid=u1&nick=Ok2&ver=&platform=Android&cert=", server.Seen()[5]);
	}

	[Fact]
	public void TakenNicknameOpensThePanelWithTheNameTableFromThePatchServerForARandomName()
	{
		server.Replies["login"] = "{\"err\":1,\"reason\":\"login-already-exist-nick\"}";
		TitleMain title = Title();
		Assert.True(TestHost.RunUntil(() => Popup() == "TITLE6"));
		PressOk();
		Assert.True(TestHost.RunUntil(() => title.nicknamePanel.activeInHierarchy));
		// Opening the panel fetches the name table from the patch server, so it is the latest
		// request.
		Assert.Equal("Android/nickname.txt", server.Seen().Last());
		title.SendMessage("ClickRandomName");
		Assert.Contains(title.nicknameInput.text, new[] { "Ann", "Bo", "Cy" });
	}

	[Fact]
	public void NicknameNeedsTwoLettersOrDigitsAndAtMostFourteenUnitsWithWideLettersCountingTwo()
	{
		TitleMain title = Title();
		foreach (string[] c in new[] { new[] { "ab!", "TITLE8" }, new[] { "a", "TITLE9" }, new[] { "가나다라마바사아", "TITLE9" }, new[] { "가나다라마바사", "TITLE10" } })
		{
			// Any earlier popup is hidden first, so Popup reads only this attempt's answer. The
			// symbol in "ab!" gives TITLE8 and the single letter TITLE9. Eight Hangul syllables
			// count 16 units, over 14, and give TITLE9, while seven count exactly 14 and get
			// TITLE10.
			PopupUI.instance.Hide();
			title.nicknameInput.text = c[0];
			title.SendMessage("ClickCreate");
			Assert.Equal(c[1], Popup());
		}
	}

	[Fact]
	public void LoginLimitOverHoldsLogInsBackForTheServersWaitEvenAfterTheTitleReloads()
	{
		server.Replies["prelogin"] = "{\"err\":1,\"reason\":\"login-limit-over\",\"errmsg\":300}";
		Title();
		Assert.True(TestHost.RunUntil(() => Popup() == "ERROR53"));
		// errmsg 300 is kept as a preference, so it survives the title reload below.
		Assert.Equal(300, PlayerPrefs.GetInt("LoginLimitThreshold"));
		// sent counts the first attempt's requests. After the reload nothing new is sent until OK;
		// then the same requests repeat, so the total doubles and both halves match.
		int sent = server.Seen().Length;
		Title();
		TestHost.Run(1f);
		Assert.Equal("ERROR53", Popup());
		Assert.Equal(sent, server.Seen().Length);
		PressOk();
		Assert.False(PlayerPrefs.HasKey("LoginLimitWaitTime"));
		Assert.True(TestHost.RunUntil(() => server.Seen().Length == 2 * sent));
		Assert.Equal(server.Seen().Take(sent), server.Seen().Skip(sent));
	}

	[Fact]
	public void WithdrawnAccountCancelsTheWithdrawalAndConnectsAgain()
	{
		server.Replies["login"] = "{\"err\":1,\"reason\":\"login-withdraw\"}";
		server.Replies["withdrawcancel"] = "{\"err\":0}";
		Title();
		Assert.True(TestHost.RunUntil(() => Popup() == "CONFIG8"));
		PressOk();
		Assert.True(TestHost.RunUntil(() => Popup() == "CONFIG10"));
		PressOk();
		// The seven requests are getversion, notice, prelogin, the refused login, withdrawcancel,
		// prelogin and login. Split drops any posted form.
		Assert.True(Asked("prelogin") && TestHost.RunUntil(() => server.Seen().Length == 7));
		Assert.Equal(new[] { "withdrawcancel?userid=u1", "prelogin" }, server.Seen().Skip(4).Take(2).Select(r => r.Split(' ')[0]));
	}

	[Fact]
	public void BlockedAccountIsToldAndSentBackToTheStart()
	{
		server.Replies["login"] = "{\"err\":1,\"reason\":\"login-blocked\"}";
		Title();
		Assert.True(TestHost.RunUntil(() => Popup() == "ERROR30"));
		PressOk();
		Assert.Equal("logo", scenes.Last());
	}

	[Fact]
	public void PunishedLoginWaitsOutTheBanPlusAMinuteThenLogsInAgain()
	{
		// now 1000 and dt 1060 give a 60-second ban; with the extra minute OK stays disabled for
		// 120 seconds.
		server.Replies["login"] = "{\"err\":1,\"reason\":\"punished-login\",\"errmsg\":\"Cheating\",\"now\":1000,\"dt\":1060}";
		Title();
		// A UIButton on the popup's OK object exposes isEnabled, which shows whether the wait is
		// over.
		UIButton ok = PopupUI.instance.okButton.AddComponent<UIButton>();
		Assert.True(TestHost.RunUntil(() => Popup() == "Cheating\nPUNISH14"));
		// With half-second steps, OK is still disabled at 119 seconds and enabled by 122.
		TestHost.Run(119f, 0.5f);
		Assert.False(ok.isEnabled);
		TestHost.Run(3f, 0.5f);
		Assert.True(ok.isEnabled);
		PressOk();
		Assert.True(TestHost.RunUntil(() => server.Seen().Count(r => r.StartsWith("login?")) == 2));
	}
}
