// Stands in for ProudNet's Nettention.Proud.HostID: who a message goes to or came from.
namespace Nettention.Proud
{
	public enum HostID
	{
		HostID_Server = 1,
	}
}
