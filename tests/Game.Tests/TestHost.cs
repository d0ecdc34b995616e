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
		// A round's score data left undisposed would, once finalized, clear the next test's instance.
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
	public static AI UnitPrefabs(string name, string kind, string idleScript)
	{
		GameObject model = Child(EngineHost.NewPrefab("ai/" + name, name), "model");
		Animation animation = model.AddComponent<Animation>();
		foreach (string clip in new[] { "wait", "walk", "attack01", "hit", "die" })
			animation.AddClip(new AnimationClip { length = 0.3f }, clip);
		model.AddComponent<AnimationController>();
		model.AddComponent<SkillManager>().skillList = new[] { new SkillData { aniName = "attack01", range = 2f, normalHit = new HitData { hitType = HitType.Weak } } };
		AI ai = EngineHost.NewPrefab("ai/ai/" + name + kind, name + kind).AddComponent<AI>();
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

	public void Dispose() { listener.Close(); }
}
