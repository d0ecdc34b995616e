using System.Linq;
using UnityEngine;
using Xunit;
using static TestHost;

public class ChatTests
{
	static GameObject labelPrefab, idPrefab, itemPrefab;

	[Fact]
	public void LineSentInAChannelReachesTheOtherClientsChatList()
	{
		EngineHost.Reset();
		// The clients reach the server through server.Port in the version file. The 1 and 10 match
		// its min_channel and max_channel.
		using (ChatServer server = new ChatServer(0, 1, 10))
		{
			ServerInfo.ParseVersionFile("{\"chat_server\":[{\"server_ip\":\"127.0.0.1\",\"server_port\":" + server.Port + ",\"min_channel\":1,\"max_channel\":10}]}");
			ServerInfo.OnLoginHash("{\"hash\":\"h\",\"hash_timestamp\":\"1\"}");
			MyData me = FriendManager.instance.myData;
			me.sid = "sid";
			me.userid = "u1";
			me.nick = "Kim";
			MakePrefabs();

			ChatClient a = NewClient(), b = NewClient();
			Assert.True(RunUntil(() => a.GetConnectionStatus() == ChatClient.State.JoinChannel && b.GetConnectionStatus() == ChatClient.State.JoinChannel));
			// A line only reaches clients in the sender's channel, so both must have joined the
			// same one.
			Assert.Equal(a.CurChannelIndex, b.CurChannelIndex);

			a.SendChat("hello there");
			// The label text starts with a space, and only an exact match counts.
			Assert.True(RunUntil(() => b.chatList.GetComponentsInChildren<UILabel>(true).Any(l => l.text == " hello there")));
		}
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

	// The parts of the chat UI prefab that ChatClient and ChatList use; the preview stays hidden.
	static ChatClient NewClient()
	{
		GameObject root = new GameObject("ChatUI");
		// The root stays inactive while the fields are set. Each component's Awake and OnEnable
		// then run only when the root is activated at the end, with every reference in place.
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
		// Deactivating the parent keeps the three preview items inactive even after the root is
		// turned on.
		hidden.SetActive(false);
		client.chatPreview = Child(hidden, "Preview").AddComponent<ChatPreview>();
		client.chatPreview.chatListItems = new[] { NewItem(Child(hidden, "0")), NewItem(Child(hidden, "1")), NewItem(Child(hidden, "2")) };
		root.SetActive(true);
		return client;
	}
}
