// Stands in for ProudNet's Nettention.Proud.NetClient: one TCP connection to a server; FrameMove hands what arrived to the caller's thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Nettention.Proud
{
	public class NetClient
	{
		public Action<ErrorInfo, ByteArray> JoinServerCompleteHandler;
		public Action<ErrorInfo> LeaveServerHandler;
		public Action<ErrorInfo> ErrorHandler;
		public Action<ErrorInfo> WarningHandler;
		public Action<HostID, Exception> ExceptionHandler;
		public Action<RmiID> NoRmiProcessedHandler;
		public Action<HostID, HostID, int, ByteArray> P2PMemberJoinHandler;
		public Action<HostID, HostID, int> P2PMemberLeaveHandler;

		readonly List<RmiStub> stubs = new List<RmiStub>();
		/// <summary>The current connection; Disconnect drops it, and with it whatever it had not yet delivered.</summary>
		volatile Connection connection;

		class Connection
		{
			public readonly TcpClient tcp = new TcpClient();
			public readonly ConcurrentQueue<Action> events = new ConcurrentQueue<Action>();
			public volatile bool joined;
		}

		public void AttachProxy(RmiProxy proxy)
		{
			proxy.core = this;
		}

		public void AttachStub(RmiStub stub)
		{
			stubs.Add(stub);
		}

		/// <summary>
		/// Starts connecting and returns at once; JoinServerCompleteHandler reports the outcome from a
		/// later FrameMove. False while a connection is already in use.
		/// </summary>
		public bool Connect(NetConnectionParam param)
		{
			if (connection != null)
			{
				return false;
			}
			Connection conn = new Connection();
			connection = conn;
			Task.Run(() => Run(conn, param));
			return true;
		}

		public void Disconnect()
		{
			Connection conn = connection;
			connection = null;
			if (conn != null)
			{
				conn.tcp.Close();
			}
		}

		/// <summary>Delivers the connection's events and received RMIs, in order, on the calling thread.</summary>
		public void FrameMove()
		{
			Connection conn = connection;
			Action ev;
			while (conn != null && conn == connection && conn.events.TryDequeue(out ev))
			{
				ev();
			}
		}

		internal bool Send(Message msg)
		{
			Connection conn = connection;
			if (conn == null || !conn.joined)
			{
				return false;
			}
			try
			{
				msg.SendTo(conn.tcp.GetStream());
				return true;
			}
			catch (IOException)
			{
				return false;
			}
		}

		/// <summary>
		/// Background side of one connection: connects, sends the protocol version, waits for the
		/// server to accept it, then queues every received message until the connection ends.
		/// </summary>
		void Run(Connection conn, NetConnectionParam param)
		{
			ErrorType error = ErrorType.ErrorType_TCPConnectFailure;
			try
			{
				conn.tcp.Connect(param.serverIP, param.serverPort);
				NetworkStream stream = conn.tcp.GetStream();
				Message hello = new Message();
				hello.Write(param.protocolVersion.ToString());
				hello.SendTo(stream);
				Message reply = Message.ReceiveFrom(stream);
				byte accepted;
				if (reply != null && reply.Read(out accepted))
				{
					error = accepted == 1 ? ErrorType.ErrorType_Ok : ErrorType.ErrorType_ProtocolVersionMismatch;
				}
				if (error == ErrorType.ErrorType_Ok)
				{
					conn.joined = true;
					conn.events.Enqueue(() => Raise(JoinServerCompleteHandler, new ErrorInfo(ErrorType.ErrorType_Ok), new ByteArray()));
					while (true)
					{
						Message msg = Message.ReceiveFrom(stream);
						if (msg == null)
						{
							break;
						}
						conn.events.Enqueue(() => Dispatch(msg));
					}
				}
			}
			catch (Exception)
			{
				// The socket failed or was closed by Disconnect; the end is reported below.
			}
			if (conn.joined)
			{
				conn.events.Enqueue(() => Raise(LeaveServerHandler, new ErrorInfo(ErrorType.ErrorType_DisconnectFromRemote)));
			}
			else
			{
				conn.events.Enqueue(() => Raise(JoinServerCompleteHandler, new ErrorInfo(error), null));
			}
		}

		/// <summary>Hands an RMI to the attached stubs; an exception from a handler goes to ExceptionHandler.</summary>
		void Dispatch(Message msg)
		{
			int id;
			if (!msg.Read(out id))
			{
				return;
			}
			try
			{
				foreach (RmiStub stub in stubs)
				{
					if (stub.ProcessReceivedMessage((RmiID)id, HostID.HostID_Server, RmiContext.ReliableSend, msg))
					{
						return;
					}
				}
				Raise(NoRmiProcessedHandler, (RmiID)id);
			}
			catch (Exception e)
			{
				if (ExceptionHandler == null)
				{
					throw;
				}
				ExceptionHandler(HostID.HostID_Server, e);
			}
		}

		static void Raise<T>(Action<T> handler, T arg)
		{
			if (handler != null)
			{
				handler(arg);
			}
		}

		static void Raise<T1, T2>(Action<T1, T2> handler, T1 arg1, T2 arg2)
		{
			if (handler != null)
			{
				handler(arg1, arg2);
			}
		}
	}
}
