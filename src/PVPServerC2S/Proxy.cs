using Nettention.Proud;
using System;

namespace PVPServerC2S
{
	/// <summary>
	/// Client-to-server RMI proxy: each call writes its RMI id and then its arguments, in order, and
	/// sends them through the NetClient it is attached to. False when nothing could be sent.
	/// </summary>
	public class Proxy : RmiProxy
	{
		public bool KBLogin(HostID remote, RmiContext rmiContext, string hash, int type, string userid, string nick, long hash_timestamp)
		{
			Message msg = NewMessage(Common.KBLogin);
			msg.Write(hash);
			msg.Write(type);
			msg.Write(userid);
			msg.Write(nick);
			msg.Write(hash_timestamp);
			return RmiSend(remote, rmiContext, msg);
		}

		public bool JoinChannel(HostID remote, RmiContext rmiContext, int channel_idx)
		{
			Message msg = NewMessage(Common.JoinChannel);
			msg.Write(channel_idx);
			return RmiSend(remote, rmiContext, msg);
		}

		public bool SendChat(HostID remote, RmiContext rmiContext, string msg_type, string msg)
		{
			Message message = NewMessage(Common.SendChat);
			message.Write(msg_type);
			message.Write(msg);
			return RmiSend(remote, rmiContext, message);
		}

		public bool CloseMe(HostID remote, RmiContext rmiContext)
		{
			return RmiSend(remote, rmiContext, NewMessage(Common.CloseMe));
		}

		static Message NewMessage(RmiID rmiID)
		{
			Message msg = new Message();
			msg.Write((int)rmiID);
			return msg;
		}
	}
}
