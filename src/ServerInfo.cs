using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using LitJson;

/// <summary>
/// Where the servers are and which client versions they take, from the server file (a JSON object):
/// "url" (game API), "ssl_url" (prelogin), "review_url", "notice", "encode", "min_ver", "max_ver"
/// and "chat_server", a list of {"server_ip", "server_port", "min_channel", "max_channel"}. Also
/// holds the chat login hash.
/// </summary>
public static class ServerInfo
{
	public static string url;
	public static string ssl_url;
	public static string review_url;
	public static string notice;
	public static bool encode;
	public static float min_ver;
	public static float max_ver;
	public static string hash;
	public static long hash_timestamp;

	private static List<sChatServerInfo> chatServers_ = new List<sChatServerInfo>();
	private static int hashLogins_;

	public static string GetServerFileName()
	{
		return "server.txt";
	}

	/// <summary>
	/// The server file kept on the device (the app's files folder), or null when there is none and
	/// it has to be downloaded.
	/// </summary>
	public static string ReadLocalServerFile()
	{
		string path = Path.Combine(Application.persistentDataPath, GetServerFileName());
		return File.Exists(path) ? File.ReadAllText(path) : null;
	}

	/// <summary>
	/// Takes the top-level values and the chat server list; other blocks, such as common_data, are
	/// passed over.
	/// </summary>
	public static void ParseVersionFile(string text)
	{
		chatServers_.Clear();
		sChatServerInfo chat = null;
		bool inChatList = false;
		int depth = 0;

		JsonReader reader = new JsonReader(text);
		while (reader.Read())
		{
			switch (reader.Token)
			{
			case JsonToken.ObjectStart:
			case JsonToken.ArrayStart:
				depth++;
				if (inChatList && JsonToken.ObjectStart == reader.Token)
				{
					chat = new sChatServerInfo();
					chatServers_.Add(chat);
				}
				break;
			case JsonToken.ObjectEnd:
			case JsonToken.ArrayEnd:
				depth--;
				inChatList &= (depth > 1);
				break;
			case JsonToken.PropertyName:
				string name = reader.Value.ToString();
				if (inChatList && null != chat)
				{
					if (name == "server_ip") chat.server_ip = JsonUtil.GetValue(reader);
					else if (name == "server_port") chat.server_port = JsonUtil.GetValueInt(reader);
					else if (name == "min_channel") chat.min_channel = JsonUtil.GetValueInt(reader);
					else if (name == "max_channel") chat.max_channel = JsonUtil.GetValueInt(reader);
				}
				else if (depth == 1)
				{
					if (name == "chat_server") inChatList = true;
					else if (name == "url") url = JsonUtil.GetValue(reader);
					else if (name == "ssl_url") ssl_url = JsonUtil.GetValue(reader);
					else if (name == "review_url") review_url = JsonUtil.GetValue(reader);
					else if (name == "notice") notice = JsonUtil.GetValue(reader);
					else if (name == "encode") encode = JsonUtil.GetValueBoolean(reader);
					else if (name == "min_ver") min_ver = GetVersionFloat(JsonUtil.GetValue(reader));
					else if (name == "max_ver") max_ver = GetVersionFloat(JsonUtil.GetValue(reader));
				}
				break;
			}
		}
		reader.Close();
	}

	/// <summary>
	/// A version as a number: the digits after the first dot follow it, so "1.2.3" gives 1.23. A
	/// version the device does not report ("") counts as 0.
	/// </summary>
	public static float GetVersionFloat(string version)
	{
		int dot = version.IndexOf('.');
		if (dot >= 0)
		{
			version = version.Substring(0, dot + 1) + version.Substring(dot + 1).Replace(".", string.Empty);
		}
		float value;
		float.TryParse(version, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
		return value;
	}

	public static sChatServerInfo GetRandomChatServer()
	{
		if (chatServers_.Count == 0)
		{
			return null;
		}
		return chatServers_[Random.Range(0, chatServers_.Count)];
	}

	/// <summary>
	/// The server whose channel range holds the channel, or null.
	/// </summary>
	public static sChatServerInfo GetChatServerByChannel(int channel)
	{
		return chatServers_.Find(info => info.min_channel <= channel && channel <= info.max_channel);
	}

	/// <summary>
	/// The chat login hash from getchatloginhash ("hash", "hash_timestamp"); an empty reply, as
	/// after a key error, leaves none, so the next login asks again.
	/// </summary>
	public static void OnLoginHash(string text)
	{
		InvalidateLoginHash();
		if (!string.IsNullOrEmpty(text))
		{
			hash = JsonUtil.GetValue(text, "hash");
			long.TryParse(JsonUtil.GetValue(text, "hash_timestamp"), out hash_timestamp);
		}
	}

	/// <summary>
	/// Called before each chat login with the hash; counts the logins it is used for.
	/// </summary>
	public static bool IsLoginHashValid()
	{
		if (string.IsNullOrEmpty(hash))
		{
			return false;
		}
		hashLogins_++;
		return true;
	}

	/// <summary>
	/// A rejected hash is worth renewing only if it had served an earlier login and so has
	/// expired; a new one rejected on its first login would fail again.
	/// </summary>
	public static bool IsLoginHashRenewable()
	{
		return hashLogins_ > 1;
	}

	public static void InvalidateLoginHash()
	{
		hash = null;
		hash_timestamp = 0;
		hashLogins_ = 0;
	}
}
