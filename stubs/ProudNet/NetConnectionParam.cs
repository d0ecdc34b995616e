// Stands in for ProudNet's Nettention.Proud.NetConnectionParam: where NetClient.Connect goes and the protocol it must share with the server.
namespace Nettention.Proud
{
	public class NetConnectionParam
	{
		public string serverIP;
		public ushort serverPort;
		public System.Guid protocolVersion;
	}
}
