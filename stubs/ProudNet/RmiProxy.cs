// Stands in for ProudNet's Nettention.Proud.RmiProxy: base of the generated proxies, sending their messages through the NetClient they are attached to.
namespace Nettention.Proud
{
	public class RmiProxy
	{
		internal NetClient core;

		/// <summary>False when the proxy is not attached or its client has no joined connection.</summary>
		protected bool RmiSend(HostID remote, RmiContext rmiContext, Message msg)
		{
			return core != null && core.Send(msg);
		}
	}
}
