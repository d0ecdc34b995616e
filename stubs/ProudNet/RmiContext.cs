// Stands in for ProudNet's Nettention.Proud.RmiContext: how an RMI is sent; over the stand-in's TCP every send is reliable.
namespace Nettention.Proud
{
	public class RmiContext
	{
		public static RmiContext ReliableSend = new RmiContext();
		public static RmiContext SecureReliableSend = new RmiContext();
	}
}
