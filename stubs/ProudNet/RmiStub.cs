// Stands in for ProudNet's Nettention.Proud.RmiStub: base of the generated stubs, which parse a received RMI and call its handler.
namespace Nettention.Proud
{
	public abstract class RmiStub
	{
		/// <summary>msg is positioned after the RMI id; true when this stub handled the RMI.</summary>
		public abstract bool ProcessReceivedMessage(RmiID rmiID, HostID remote, RmiContext rmiContext, Message msg);
	}
}
