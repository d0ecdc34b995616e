using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;

// What the tests share: a fresh engine in its own data folder with empty game data tables (a test
// writes the rows it needs over them), frames stepped in engine time, and the blank UI prefabs that
// WWWUtil's progress overlay and the popup load.
public static class TestHost
{
	public static StringWriter Log;

	static readonly string[] Tables = { "characterList", "statusDefense", "statusAttack", "statusComplex", "statusSupport",
		"levelUpGoldList", "TB_M_CHAR_SELL_PRICE", "partyBuffList", "levelBalance", "enhanceList", "equipList", "setItemList" };

	static readonly Dictionary<FieldInfo, object> SharedDataStart = new Dictionary<FieldInfo, object>();

	// Before any test runs, the values SharedData starts with.
	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void KeepSharedDataStart()
	{
		foreach (FieldInfo field in typeof(SharedData).GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
			if (!field.IsLiteral && (field.FieldType.IsValueType || field.FieldType == typeof(string)))
				SharedDataStart[field] = field.GetValue(null);
	}

	public static void Reset()
	{
		EngineHost.Reset();
		EngineHost.DataPath = Path.Combine(Path.GetTempPath(), "GameTests", Guid.NewGuid().ToString("N"));
		EngineHost.LogWriter = Log = new StringWriter();
		EngineHost.SceneBuilder = name => false;
		foreach (string table in Tables)
			WriteResource("text/data/" + table + ".txt", "[]");
		// The game's data managers load their tables once and keep them in statics, as WWWUtil keeps its
		// cached replies: they start again.
		typeof(CharacterDataManager).GetField("instance_", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		foreach (string cache in new[] { "equips_", "sets_", "danoEquips_" })
			typeof(EquipDataManager).GetField(cache, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		((System.Collections.IDictionary)typeof(WWWUtil).GetField("cacheTable_", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		FriendManager.instance.Clear();
		// SharedData's values start as in a new process (a title test leaves isEnteredFromTitle set), its lists empty.
		foreach (KeyValuePair<FieldInfo, object> field in SharedDataStart)
			field.Key.SetValue(null, field.Value);
		SharedData.Reset();
		// Boss mode is closed until a login reply opens it, as in a new process.
		UnlockManager.unlock_boss = false;
		// A round's score data left by a test ends, as its level's OnDestroy would end it.
		if (LevelScoreData.instance != null)
			LevelScoreData.instance.Dispose();
	}

	public static void Run(float seconds, float step = 0.02f)
	{
		for (float t = 0f; t < seconds; t += step)
			EngineHost.Step(step);
	}

	// Steps frames (sleeping a little, so replies from another thread can arrive) until done or ten seconds.
	public static bool RunUntil(Func<bool> done)
	{
		for (int i = 0; i < 1000 && !done(); i++)
		{
			EngineHost.Step(0.02f);
			Thread.Sleep(5);
		}
		return done();
	}

	// A data file as AssetBundleLoader finds it through Resources, e.g. "text/data/x.txt".
	public static void WriteResource(string path, string text)
	{
		string file = Path.Combine(EngineHost.DataPath, "Resources", path);
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.WriteAllText(file, text);
	}

	public static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	// A screen's component with its NGUI parts (each in a group of its own: screens hide a part's group)
	// and plain objects; a root is left inactive for the caller to finish, a child is activated.
	public static T Build<T>(string name, UIAtlas atlas, GameObject parent = null) where T : Component
	{
		GameObject go = parent == null ? new GameObject(name) : Child(parent, name);
		go.SetActive(false);
		T c = go.AddComponent<T>();
		UIFont font = Child(go, "Font").AddComponent<UIFont>();
		foreach (FieldInfo f in typeof(T).GetFields())
			if (f.FieldType == typeof(GameObject))
				f.SetValue(c, Child(go, f.Name));
			else if (f.FieldType.Assembly == typeof(UILabel).Assembly && typeof(Component).IsAssignableFrom(f.FieldType))
			{
				Component part = Child(Child(go, f.Name), f.Name).AddComponent(f.FieldType);
				if (part is UILabel)
					((UILabel)part).font = font;
				if (part is UISprite)
					((UISprite)part).atlas = atlas;
				f.SetValue(c, part);
			}
		if (parent != null)
			go.SetActive(true);
		return c;
	}

	// A character's prefabs as the game loads them: its model "ai/<name>" (clips, a basic attack
	// reaching 2) and its AI prefab "ai/ai/<name><kind>" ("_AI", "_PartyAI", "_MobAI") naming its
	// states; the prefab's serialized arrays are empty, not null.
	public static AI UnitPrefabs(string name, string kind, string idleScript, Type aiType = null)
	{
		GameObject model = Child(EngineHost.NewPrefab("ai/" + name, name), "model");
		Animation animation = model.AddComponent<Animation>();
		foreach (string clip in new[] { "wait", "walk", "attack01", "hit", "die" })
			animation.AddClip(new AnimationClip { length = 0.3f }, clip);
		model.AddComponent<AnimationController>();
		model.AddComponent<SkillManager>().skillList = new[] { new SkillData { aniName = "attack01", range = 2f, normalHit = new HitData { hitType = HitType.Weak } } };
		AI ai = (AI)EngineHost.NewPrefab("ai/ai/" + name + kind, name + kind).AddComponent(aiType ?? typeof(AI));
		ai.data = new AIData { idleScript = idleScript, targetedScript = "ChaseAttack", skillUseRate = new int[0], height = 2f };
		ai.linkedObjects = new GameObject[0];
		ai._immuneList = new BuffType[0];
		return ai;
	}

	// A character put together from those prefabs as LevelLoader does: a copy of the model, tagged, with
	// a copy of the AI prefab under it.
	public static AI Unit(string name, string kind, string tag)
	{
		GameObject root = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("ai/" + name));
		root.tag = tag;
		GameObject ai = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("ai/ai/" + name + kind));
		ai.transform.parent = root.transform;
		return ai.GetComponent<AI>();
	}

	// The progress overlay and the popup, as blank prefabs with the parts their classes use.
	public static void UiPrefabs()
	{
		GameObject progress = EngineHost.NewPrefab("ui/ProgressUI", "ProgressUI");
		Child(progress, "Camera").AddComponent<UICamera>();
		GameObject popup = EngineHost.NewPrefab("ui/PopupUI", "PopupUI");
		PopupUI ui = popup.AddComponent<PopupUI>();
		ui.rootCamera = Child(popup, "Camera").AddComponent<UICamera>();
		ui.okButton = Child(popup, "Ok");
		ui.cancelButton = Child(popup, "Cancel");
		ui.characterButton = Child(popup, "Character");
		ui.messageButton = Child(popup, "Message");
		ui.survivorButton = Child(popup, "Survivor");
		ui.pvpButton = Child(popup, "Pvp");
		ui.sendButton = Child(popup, "Send");
		ui.notSendButton = Child(popup, "NotSend");
		ui.msgLabel = Child(popup, "Label").AddComponent<UILabel>();
	}

	// The character model "m" (ai/m, with its AI) that character views load.
	public static void Model()
	{
		GameObject model = EngineHost.NewPrefab("ai/m", "m");
		model.AddComponent<Animation>();
		model.AddComponent<SkillManager>();
		EngineHost.NewPrefab("ai/ai/m_AI", "m_AI").AddComponent<AI>().data = new AIData { height = 1f };
	}

	// The reward popup's prefab with the parts RewardItemUI shows.
	public static void RewardPopup()
	{
		GameObject popup = EngineHost.NewPrefab("ui/RewardItemUI", "RewardItemUI");
		RewardItemUI reward = popup.AddComponent<RewardItemUI>();
		reward.rootCamera = Add<UICamera>(popup);
		reward.titleLabel = Add<UILabel>(popup);
		reward.countLabel = Add<UILabel>(popup);
		reward.descLabel = Add<UILabel>(popup);
		reward.iconTexture = Add<UITexture>(popup);
		reward.closeButton = Add<UIButton>(popup);
		reward.shareObject = Child(popup, "Share");
		reward.grid = Add<UIGrid>(popup);
	}

	// The loading scene's root as its LoadingMain needs it: two panels without loading dots.
	public static void Loading(GameObject root)
	{
		LoadingMain main = root.AddComponent<LoadingMain>();
		main._loadingPanels = new[] { Add<LoadingPanelBase>(root), Add<LoadingPanelBase>(root) };
		foreach (LoadingPanelBase panel in main._loadingPanels)
			panel.dotsSprite = new UISprite[0];
	}

	// The scenes the host builds when the code loads them: each given one is a root object, named as the
	// scene, that its action fills. Returns the names asked for, as they come.
	public static List<string> Scenes(Dictionary<string, Action<GameObject>> scenes)
	{
		List<string> asked = new List<string>();
		EngineHost.SceneBuilder = name =>
		{
			asked.Add(name);
			Action<GameObject> build;
			if (!scenes.TryGetValue(name, out build))
				return false;
			build(new GameObject(name));
			return true;
		};
		return asked;
	}

	// lobby_main as its scene holds it: the section base with its background parts and the home section
	// (returned) with its buttons to the sections (Manage is My Team).
	public static GameObject LobbyMain(GameObject root)
	{
		LobbySceneBase lobby = root.AddComponent<LobbySceneBase>();
		lobby.bgDim = Child(root, "Dim");
		lobby._cameraBgEffect = Child(root, "BgFx");
		lobby.lobbyMain = Child(root, "Main");
		foreach (LobbyScene scene in new[] { LobbyScene.Dungeon, LobbyScene.GameMode, LobbyScene.Manage, LobbyScene.Friend, LobbyScene.Shop, LobbyScene.History, LobbyScene.Mission, LobbyScene.Message })
			Child(lobby.lobbyMain, scene.ToString()).AddComponent<ClickToSwitchScene>().scene = scene;
		return lobby.lobbyMain;
	}

	// The lobby loaded as the title scene (which marks itself loaded) leaves for it, run to its first frames.
	public static void LoadLobby()
	{
		SharedData.isLoadTitleScene = true;
		Application.LoadLevel("lobby_main");
		Run(0.04f);
	}

	// A tap on the home section's button to a section.
	public static void Open(LobbyScene scene)
	{
		LobbySceneBase.instance.lobbyMain.transform.FindChild(scene.ToString()).SendMessage("OnClick");
		Run(0.04f);
	}

	// The home section's LobbyMain with its labels, party view and shop offer.
	public static LobbyMain Home(GameObject m)
	{
		LobbyMain main = m.AddComponent<LobbyMain>();
		main.cashLabel = Add<UILabel>(m);
		main.coinLabel = Add<UILabel>(m);
		main.friendPointLabel = Add<UILabel>(m);
		main.nickLabel = Add<UILabel>(m);
		main.friendShipRewardLabel = Add<UILabel>(m);
		main.friendShipRewardPanel = Child(m, "FriendshipReward");
		main.friendShipRewardPanel.SetActive(false);
		main.expBoost = Child(m, "ExpBoost");
		main.eventButton = Child(m, "Event");
		main.punishAlarmButton = Child(m, "PunishAlarm");
		main.gameModeButton = Child(m, "GameMode");
		Child(main.gameModeButton, "Sprite (lock)");
		main.profileTexture = Add<UITexture>(m);
		main._eventPopupButton = Add<EventPopupButton>(m);
		main.characterView = View(m, 3);
		main.nameLabel = new[] { Add<UILabel>(m), Add<UILabel>(m), Add<UILabel>(m) };
		main.gradeGauges = new[] { Gauge(m), Gauge(m), Gauge(m) };
		ShopBuyEvent shop = main.shopBuyEvent = Add<ShopBuyEvent>(m);
		shop.texture = Add<UITexture>(shop.gameObject);
		shop.buyBtn = Add<UIButton>(shop.gameObject);
		shop.shopBtn = Add<UIButton>(shop.gameObject);
		shop.okBtn = Add<UIButton>(shop.gameObject);
		shop.closeBtn = Add<UIButton>(shop.gameObject);
		shop.gameObject.SetActive(false);
		return main;
	}

	// The chat window, the max-level popup and the attendance popup (days 2 to 4) that the lobby opens.
	public static void LobbyPrefabs()
	{
		GameObject chat = EngineHost.NewPrefab("ui/ChatUI", "ChatUI");
		ChatUI chatUI = chat.AddComponent<ChatUI>();
		chatUI.rootCamera = Add<UICamera>(chat);
		chatUI.chatPreview = Add<ChatPreview>(Add<UICamera>(chat).gameObject);
		chatUI.chatPreview.gameObject.SetActive(false);
		EngineHost.NewPrefab("ui/MaxLevelPopupUI", "MaxLevel").AddComponent<MaxLevelPopupUI>();
		GameObject attendance = EngineHost.NewPrefab("ui/AttendancePopupUI", "Attendance");
		attendance.AddComponent<AttendancePopupUI>().rootCamera = Add<UICamera>(attendance);
		for (int day = 2; day <= 4; day++)
		{
			AttendanceDailySlot slot = Add<AttendanceDailySlot>(attendance);
			slot.day = day;
			slot.labelDay = Add<UILabel>(slot.gameObject);
			slot.sprReceive = Add<UISprite>(slot.gameObject);
		}
	}

	// The manage section's root as lobby_manage holds it: the character info camera (with the parts the
	// info shows a character with), the equipment camera and the level-up panel, all hidden.
	public static ManageCharacterList Manage(GameObject root)
	{
		ManageCharacterList manage = root.AddComponent<ManageCharacterList>();
		manage.sortCheckBoxes = new UICustomCheckbox[0];
		manage.infoCamera = Add<UICamera>(root);
		MyCharacterInfo info = manage.infoCamera.gameObject.AddComponent<MyCharacterInfo>();
		info.characterView = View(root, 1);
		info.uiLabelLevel = Add<UILabel>(root);
		info.uiLabelName = Add<UILabel>(root);
		info.atkTypeLabel = Add<UILabel>(root);
		info.hpLabel = Add<UILabel>(root);
		info.atkLabel = Add<UILabel>(root);
		info.defLabel = Add<UILabel>(root);
		info.gradeGauge = Gauge(root);
		info.skillIcons = Add<MyCharacterSkillIcons>(root);
		manage.infoCamera.gameObject.SetActive(false);
		manage.levelUpPanel = LevelUpPanel(root);
		manage.equipCamera = Add<UICamera>(root);
		manage.equipCamera.gameObject.SetActive(false);
		return manage;
	}

	// The random level-up's popup, hidden, with the levels before and after.
	public static MyCharacterLevelUpPanel LevelUpPanel(GameObject parent)
	{
		MyCharacterLevelUpPanel panel = Add<MyCharacterLevelUpPanel>(parent);
		panel.prevLevelLabel = Add<UILabel>(panel.gameObject);
		panel.nextLevelLabel = Add<UILabel>(panel.gameObject);
		panel.gameObject.SetActive(false);
		return panel;
	}

	// A tap on a character of a list: the event its slot raises.
	public static void ClickCharacter(CharacterData data)
	{
		CustomEventObj click = new CustomEventObj(CustomEventObj.UI_CLICK_CHARACTER);
		click.arguments.Add("data", data);
		SingletonMono<EventManager>.Instance.dispatchEvent(click);
	}

	public static LobbyCharacterView View(GameObject parent, int slots)
	{
		LobbyCharacterView view = Add<LobbyCharacterView>(parent);
		view.dataList = new CharacterViewData[slots];
		for (int i = 0; i < slots; i++)
			view.dataList[i] = new CharacterViewData();
		return view;
	}

	public static UIImageGauge Gauge(GameObject parent, int stars = 3)
	{
		UIImageGauge gauge = Add<UIImageGauge>(parent);
		for (int i = 0; i < stars; i++)
			Add<UISprite>(gauge.gameObject).name = "s" + i;
		return gauge;
	}

	public static UIAtkTypeIcons Icons(GameObject parent)
	{
		UIAtkTypeIcons icons = Add<UIAtkTypeIcons>(parent);
		icons.icons = new UISprite[0];
		return icons;
	}

	public static UISprite Sprite(GameObject parent, UIAtlas atlas)
	{
		UISprite sprite = Add<UISprite>(parent);
		sprite.atlas = atlas;
		return sprite;
	}

	public static T Add<T>(GameObject parent) where T : Component
	{
		return Child(parent, typeof(T).Name).AddComponent<T>();
	}
}

// The game server is not here: this answers the game's HTTP requests on this machine from the replies a
// test gives it, and keeps the requests it saw (a posted form follows a space). ServerInfo points the
// game at it, without packet encoding.
public sealed class TestGameServer : IDisposable
{
	readonly HttpListener listener = new HttpListener();
	public readonly Dictionary<string, string> Replies = new Dictionary<string, string>();
	public readonly List<string> Requests = new List<string>();

	public TestGameServer()
	{
		for (int port = 23000 + Environment.ProcessId % 1000; ; port++)
		{
			try
			{
				listener.Prefixes.Clear();
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				listener.Start();
				ServerInfo.url = "http://127.0.0.1:" + port + "/";
				break;
			}
			catch (HttpListenerException) { }
		}
		ServerInfo.encode = false;
		CryptUtil.nextPacketKey = null;
		new Thread(Serve) { IsBackground = true }.Start();
	}

	void Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try { context = listener.GetContext(); }
			catch (Exception) { return; }
			string path = context.Request.Url.AbsolutePath.TrimStart('/');
			string form = new StreamReader(context.Request.InputStream).ReadToEnd(), reply;
			lock (Requests)
			{
				Requests.Add(path + context.Request.Url.Query + (form.Length > 0 ? " " + form : ""));
				if (!Replies.TryGetValue(path, out reply)) reply = "{\"err\":1,\"reason\":\"unknown-request\"}";
			}
			byte[] body = Encoding.UTF8.GetBytes(reply);
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}
	}

	// The requests seen so far, taken while the serving thread may add to them.
	public string[] Seen()
	{
		lock (Requests) return Requests.ToArray();
	}

	public void Dispose() { listener.Close(); }
}
