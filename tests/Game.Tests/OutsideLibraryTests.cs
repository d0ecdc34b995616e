/*
 * Checks two outside inputs. The first is the login reply JSON as FriendManager.Login spreads it
 * over MyData, the timers and the unlocks. The second is a bundle zip that AssetBundleMgr
 * downloads over HTTP and unpacks. Download builds the zip in memory, serves it once from a
 * loopback TcpListener on a background thread, and starts the download with a Listener whose
 * onDone receives the finish message. The tests then run frames until that message arrives or the
 * error popup shows.
 */
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class OutsideLibraryTests
{
	[Fact]
	public void LoginReplyFillsMyDataCharactersInventoryAndTimers()
	{
		TestHost.Reset();
		FriendManager fm = FriendManager.instance;
		// tutorial_step 4294967296 is 2^32 and weapon_isn 90000000001 is past the int range, so
		// both must come through as long.
		fm.Login("{\"openid\":\"u77\",\"sid\":\"s-1\",\"nick\":\"Kim\",\"coin\":1200,\"tutorial_step\":4294967296," +
			"\"block-message?\":true,\"available_login_reward\":1,\"scoreboard\":[{\"nick\":\"other\",\"coin\":5}]," +
			"\"characters\":[{\"csn\":11,\"ctype\":3,\"exp\":250,\"weapon_isn\":90000000001},{\"csn\":12,\"ctype\":5}]," +
			"\"inventory\":[{\"isn\":90000000001,\"item_id\":301,\"equip_yn\":true}],\"open_pvp\":1,\"life_cooltime\":600.5," +
			"\"now\":1700000000,\"weekly_rank_reset_dt\":1700003600,\"block_login_dt\":1700000600,\"msg\":\"banned\"}");

		MyData me = fm.myData;
		Assert.Equal(new[] { "u77", "s-1", "Kim" }, new[] { me.userid, me.sid, me.nick });
		Assert.Equal(1200, me.coin);
		Assert.Equal(4294967296L, me.tutorial_step);
		Assert.True(me.message_blocked && me.available_login_reward && UnlockManager.unlock_pvp);
		Assert.Equal(2, me.character_list.Count);
		Assert.Equal(new[] { 11, 3, 250 }, new[] { me.character_list[0].csn, me.character_list[0].character, me.character_list[0].exp });
		Assert.Equal(90000000001L, me.character_list[0].weapon_isn);
		Assert.Equal(12, me.character_list[1].csn);
		InventoryData item = Assert.Single(me.inventory_list);
		Assert.True(item.isn == 90000000001L && item.item_id == 301 && item.equipped);
		Assert.Equal(600.5f, TimerManager.instance.life_cooltime);
		// weekly_rank_reset_dt is 3600 seconds after now, giving a remaining time of 3600.
		// block_login_dt is 600 seconds after now, so the login punishment is in force.
		Assert.Equal(3600f, TimerManager.instance.weeklyRankResetData.remainTime);
		Assert.True(fm.CheckPunished(Punish.Login));
	}

	[Fact]
	public void DownloadedBundleZipIsUnpackedIntoTheBundleFolder()
	{
		// Both entries, a bundle and a text file, must land in the bundle folder, and the
		// downloaded zip itself must not be left there.
		Listener listener = Download(("a.unity3d", "bundle bytes"), ("b.txt", "text"));
		Assert.True(TestHost.RunUntil(() => listener.result != null));
		Assert.Equal("", listener.result);
		string dir = AssetBundleMgr.GetBundleLocalPath();
		Assert.Equal("bundle bytes", File.ReadAllText(dir + "a.unity3d"));
		Assert.Equal("text", File.ReadAllText(dir + "b.txt"));
		Assert.False(File.Exists(dir + "pack.zip"));
	}

	[Fact]
	public void ZipEntryLeavingTheBundleFolderIsNotWrittenAndTheDownloadFails()
	{
		// The entry's name points one folder above the bundle folder.
		Listener listener = Download(("../escape.txt", "evil"));
		// A failed download shows the popup instead of calling back, so the wait ends on either.
		Assert.True(TestHost.RunUntil(() => listener.result != null || PopupUI.instance.rootCamera.gameObject.activeSelf));
		// Nothing is written one folder up, the callback never runs, and the popup shows PATCH4.
		Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "escape.txt")));
		Assert.Null(listener.result);
		Assert.Equal("PATCH4", PopupUI.instance.msgLabel.text);
	}

	public class Listener : MonoBehaviour
	{
		/// <summary>
		/// Stays null until onDone runs; the tests poll it.
		/// </summary>
		public string result;

		void onDone(string error)
		{
			result = error;
		}
	}

	// Serves the zip once on this machine, as the patch server would, and starts its download as PatchSystem does.
	static Listener Download(params (string name, string text)[] entries)
	{
		TestHost.Reset();
		TestHost.UiPrefabs();
		MemoryStream zip = new MemoryStream();
		// leaveOpen keeps the MemoryStream usable after the archive is disposed. Disposing the
		// archive writes the zip's central directory, so the bytes are read only after this block.
		using (ZipArchive archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
			foreach ((string name, string text) in entries)
				using (StreamWriter w = new StreamWriter(archive.CreateEntry(name).Open()))
					w.Write(text);
		byte[] body = zip.ToArray();
		// Port 0 lets the system pick a free loopback port, which is read back for the URL.
		TcpListener server = new TcpListener(IPAddress.Loopback, 0);
		server.Start();
		new Thread(() =>
		{
			using (TcpClient client = server.AcceptTcpClient())
			{
				NetworkStream s = client.GetStream();
				StringBuilder request = new StringBuilder();
				// Reads one byte at a time until the blank line that ends the request headers; the
				// request itself is not checked.
				while (!request.ToString().EndsWith("\r\n\r\n"))
					request.Append((char)s.ReadByte());
				// Content-Length and Connection: close tell the client where the body ends. The
				// listener stops after this one client, so the zip is served once.
				byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/zip\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
				s.Write(head, 0, head.Length);
				s.Write(body, 0, body.Length);
			}
			server.Stop();
		}) { IsBackground = true }.Start();
		// DownloadBundle is given this object and the method name onDone, and answers through it.
		Listener listener = new GameObject("PatchSystem").AddComponent<Listener>();
		string url = "http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port + "/pack.zip";
		SingletonMono<AssetBundleMgr>.Instance.DownloadBundle(url, null, listener.gameObject, "onDone");
		return listener;
	}
}
