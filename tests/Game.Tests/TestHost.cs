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
