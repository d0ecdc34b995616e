using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using static TestHost;

public class ChatTests
{
	static GameObject labelPrefab, idPrefab, itemPrefab;

	[Fact]
	public void LineSentInAChannelReachesTheOtherClientsChatList()
	{
		TestHost.Reset();
		// A one-letter ban word: masking keeps a word's first letter, so it is masked to itself.
		WriteResource("text_lo/TB_M_BAN_WORD.txt", "[{\"word\":\"a\",\"type\":1}]");
		using (ChatServer server = new ChatServer(0, 1, 10))
		{
			LogIn(server.Port, 1, 10);
			// The chat window the lobby installs, with its client.
			GameObject chatUI = EngineHost.NewPrefab("ui/ChatUI", "ChatUI");
			chatUI.AddComponent<ChatUI>().rootCamera = NewClient(chatUI).chatList.rootCamera;
			ChatUI.Install();

			ChatClient a = ChatUI.instance.GetComponent<ChatClient>(), b = NewClient();
			Assert.True(RunUntil(() => a.GetConnectionStatus() == ChatClient.State.JoinChannel && b.GetConnectionStatus() == ChatClient.State.JoinChannel));
			Assert.Equal(a.CurChannelIndex, b.CurChannelIndex);

			a.SendChat("hello there");
			Assert.True(RunUntil(() => b.chatList.GetComponentsInChildren<UILabel>(true).Any(l => l.text == " hello there")));

			// The player's line goes through the ban word filter, which must not keep finding the word it masked.
			Task send = Task.Run(() => ChatUI.SendChat("CO", "banana"));
			Assert.True(SpinWait.SpinUntil(() => send.IsCompleted, 3000), "The ban word filter does not end.");
			Assert.True(RunUntil(() => b.chatList.GetComponentsInChildren<UILabel>(true).Any(l => l.text == " banana")));

			// A hero tag whose id is not a number is shown as written.
			a.SendChat("[#hero:abc]");
			Assert.True(RunUntil(() => b.chatList.GetComponentsInChildren<UILabel>(true).Any(l => l.text == "[#hero:abc]")));
		}
	}

	// The server recommends a channel that the client's server (as the version file lists it) does not serve: the
	// client moves to the server for that channel and joins it there.
	[Fact]
	public void RecommendedChannelOfAnotherServerIsJoinedThere()
	{
		EngineHost.Reset();
		using (ChatServer server = new ChatServer(0, 11, 20))
		{
			LogIn(server.Port, 1, 10, 11, 20);
			ChatClient a = NewClient();
			EngineHost.Step(0.02f);	// Start connects to a random server.
			a.TryConnect(5);

			Assert.True(RunUntil(() => a.GetConnectionStatus() == ChatClient.State.JoinChannel));
			Assert.Equal(11, a.CurChannelIndex);
		}
	}

	// What the title leaves for the chat: the version file's chat servers (all on the one port, a min and max channel
	// each), a chat login hash and the player.
	static void LogIn(int port, params int[] channels)
	{
		ServerInfo.ParseVersionFile("{\"chat_server\":[" + string.Join(",", Enumerable.Range(0, channels.Length / 2).Select(i =>
			"{\"server_ip\":\"127.0.0.1\",\"server_port\":" + port + ",\"min_channel\":" + channels[2 * i] + ",\"max_channel\":" + channels[2 * i + 1] + "}")) + "]}");
		ServerInfo.OnLoginHash("{\"hash\":\"h\",\"hash_timestamp\":\"1\"}");
		MyData me = FriendManager.instance.myData;
		me.sid = "sid";
		me.userid = "u1";
		me.nick = "Kim";
		MakePrefabs();
	}

	static void MakePrefabs()
	{
		UIFont font = new GameObject("Font").AddComponent<UIFont>();
		labelPrefab = EngineHost.NewPrefab("chat/label", "Label");
		labelPrefab.AddComponent<UILabel>().font = font;
		idPrefab = EngineHost.NewPrefab("chat/id", "Id");
		GameObject line = new GameObject("Line");
		line.transform.parent = idPrefab.transform;
		ChatId id = idPrefab.AddComponent<ChatId>();
		id.label = idPrefab.AddComponent<UILabel>();
		id.label.font = font;
		id.lineSprite = line.AddComponent<UISprite>();
		idPrefab.AddComponent<BoxCollider>();
		itemPrefab = EngineHost.NewPrefab("chat/item", "Item");
		NewItem(itemPrefab);
	}

	static ChatListItem NewItem(GameObject go)
	{
		ChatListItem item = go.AddComponent<ChatListItem>();
		item.labelPrefab = labelPrefab;
		item.idPrefab = idPrefab;
		return item;
	}

	// The parts of the chat UI prefab that ChatClient and ChatList use, on the prefab given or a new object; the
	// preview stays hidden.
	static ChatClient NewClient(GameObject root = null)
	{
		root = root ?? new GameObject("ChatUI");
		root.SetActive(false);
		ChatClient client = root.AddComponent<ChatClient>();
		GameObject list = Child(root, "List");
		list.AddComponent<UIPanel>();
		list.AddComponent<UIDraggablePanel>();
		GameObject grid = Child(list, "Grid");
		grid.AddComponent<UIGrid>();
		client.chatList = grid.AddComponent<ChatList>();
		client.chatList.prefab = itemPrefab;
		client.chatList.rootCamera = Child(root, "Camera").AddComponent<UICamera>();
		client.channelLabel = Child(root, "Channel").AddComponent<UILabel>();
		GameObject hidden = Child(root, "PreviewCamera");
		hidden.SetActive(false);
		client.chatPreview = Child(hidden, "Preview").AddComponent<ChatPreview>();
		client.chatPreview.chatListItems = new[] { NewItem(Child(hidden, "0")), NewItem(Child(hidden, "1")), NewItem(Child(hidden, "2")) };
		root.SetActive(true);
		return client;
	}
}
