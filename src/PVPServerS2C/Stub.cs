using Nettention.Proud;
using System;

namespace PVPServerS2C
{
	/// <summary>
	/// Server-to-client RMI stub: parses a received RMI by its id and calls the handler assigned to
	/// its field. A handler left unassigned returns false, which reports the RMI as not processed.
	/// </summary>
	public class Stub : RmiStub
	{
		public delegate bool LoginResultDelegate(HostID remote, RmiContext rmiContext, int result, int recommand_channel_idx, string message);
		public LoginResultDelegate LoginResult = delegate { return false; };
		public delegate bool JoinChannelResultDelegate(HostID remote, RmiContext rmiContext, int result, int channel_idx);
		public JoinChannelResultDelegate JoinChannelResult = delegate { return false; };
		public delegate bool ChatDelegate(HostID remote, RmiContext rmiContext, string message);
		public ChatDelegate Chat = delegate { return false; };

		public override bool ProcessReceivedMessage(RmiID rmiID, HostID remote, RmiContext rmiContext, Message msg)
		{
			int result;
			int channel_idx;
			string message;
			switch (rmiID)
			{
			case Common.LoginResult:
				if (!msg.Read(out result) || !msg.Read(out channel_idx) || !msg.Read(out message))
					return false;
				return LoginResult(remote, rmiContext, result, channel_idx, message);
			case Common.JoinChannelResult:
				if (!msg.Read(out result) || !msg.Read(out channel_idx))
					return false;
				return JoinChannelResult(remote, rmiContext, result, channel_idx);
			case Common.Chat:
				if (!msg.Read(out message))
					return false;
				return Chat(remote, rmiContext, message);
			default:
				return false;
			}
		}
	}
}
