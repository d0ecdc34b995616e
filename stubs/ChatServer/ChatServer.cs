// Stands in for the game's chat server: logs clients in, puts them in a channel and relays each chat line to that channel.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading.Tasks;
using Nettention.Proud;

public class ChatServer : IDisposable
{
	/// <summary>The protocol version the game's ChatClient connects with; another one is refused.</summary>
	public static readonly Guid ProtocolVersion = new Guid("5f090c82-22ca-4bf0-a22d-b7e1bb08acdb");

	// RMI ids from the game's PVPServerC2S and PVPServerS2C Common.cs.
	const int KBLogin = 3020, SendChat = 3002, JoinChannel = 3003, CloseMe = 3004;
	const int LoginResult = 4001, JoinChannelResult = 4002, Chat = 4003;

	readonly TcpListener listener;
	readonly int minChannel, maxChannel;
	readonly List<Session> sessions = new List<Session>();

	class Session
	{
		public TcpClient tcp;
		public string userid, nick;
		public int channel;	// 0 until a channel is joined
	}

	/// <summary>Listens on 127.0.0.1:port (0 picks a free port) and serves channels minChannel..maxChannel.</summary>
	public ChatServer(int port, int minChannel, int maxChannel)
	{
		this.minChannel = minChannel;
		this.maxChannel = maxChannel;
		listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Task.Run(Accept);
	}

	public int Port
	{
		get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
	}

	async Task Accept()
	{
		try
		{
			while (true)
			{
				TcpClient tcp = await listener.AcceptTcpClientAsync();
				_ = Task.Run(() => Serve(tcp));
			}
		}
		catch (Exception)
		{
			// Dispose stopped the listener.
		}
	}

	void Serve(TcpClient tcp)
	{
		Session s = new Session { tcp = tcp };
		lock (sessions)
		{
			sessions.Add(s);
		}
		try
		{
			NetworkStream stream = tcp.GetStream();
			Message hello = Message.ReceiveFrom(stream);
			string version;
			bool accepted = hello != null && hello.Read(out version) && version == ProtocolVersion.ToString();
			Message reply = new Message();
			reply.Write((byte)(accepted ? 1 : 0));
			Send(s, reply);
			for (Message msg = accepted ? Message.ReceiveFrom(stream) : null; msg != null && Handle(s, msg); msg = Message.ReceiveFrom(stream))
			{
			}
		}
		catch (Exception)
		{
			// The client went away.
		}
		lock (sessions)
		{
			sessions.Remove(s);
		}
		tcp.Close();
	}

	/// <summary>Answers one RMI; false closes the connection.</summary>
	bool Handle(Session s, Message msg)
	{
		int id;
		msg.Read(out id);
		switch (id)
		{
		case KBLogin:
			{
				// hash, a number, userid, URI-escaped nick, hash timestamp; the hash is the game
				// server's to check, so any login is let in and sent to the first channel.
				string hash;
				int type;
				if (!msg.Read(out hash) || !msg.Read(out type) || !msg.Read(out s.userid) || !msg.Read(out s.nick))
					return false;
				Message res = Rmi(LoginResult);
				res.Write(1);
				res.Write(minChannel);
				res.Write(string.Empty);
				Send(s, res);
				return true;
			}
		case JoinChannel:
			{
				int channel;
				if (!msg.Read(out channel))
					return false;
				bool ok = channel >= minChannel && channel <= maxChannel;
				if (ok)
					s.channel = channel;
				Message res = Rmi(JoinChannelResult);
				res.Write(ok ? 1 : -1);
				res.Write(channel);
				Send(s, res);
				return true;
			}
		case SendChat:
			{
				// msg_type and the URI-escaped line go out as the JSON ChatClient parses, to
				// everyone in the sender's channel, the sender included.
				string type, text;
				if (!msg.Read(out type) || !msg.Read(out text) || s.channel == 0)
					return true;
				string json = JsonSerializer.Serialize(new { nick = s.nick, msg = text, msg_type = type, openid = s.userid });
				List<Session> targets;
				lock (sessions)
				{
					targets = sessions.FindAll(t => t.channel == s.channel);
				}
				foreach (Session t in targets)
				{
					Message res = Rmi(Chat);
					res.Write(json);
					Send(t, res);
				}
				return true;
			}
		case CloseMe:
			return false;
		default:
			return true;
		}
	}

	static Message Rmi(int id)
	{
		Message msg = new Message();
		msg.Write(id);
		return msg;
	}

	static void Send(Session s, Message msg)
	{
		try
		{
			lock (s)
			{
				msg.SendTo(s.tcp.GetStream());
			}
		}
		catch (Exception e) when (e is IOException || e is InvalidOperationException)
		{
			// That client is gone; its own loop removes it.
		}
	}

	public void Dispose()
	{
		listener.Stop();
		lock (sessions)
		{
			sessions.ForEach(s => s.tcp.Close());
		}
	}

	/// <summary>Runs a server until Enter: ChatServer [port [min channel [max channel]]].</summary>
	public static void Main(string[] args)
	{
		int[] a = { 0, 1, 10 };
		for (int i = 0; i < args.Length && i < a.Length; ++i)
			a[i] = int.Parse(args[i]);
		using (ChatServer server = new ChatServer(a[0], a[1], a[2]))
		{
			Console.WriteLine("Chat server on 127.0.0.1:" + server.Port);
			Console.ReadLine();
		}
	}
}
