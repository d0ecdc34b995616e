// Stands in for ProudNet's Nettention.Proud.ErrorType: why a connection failed or ended.
namespace Nettention.Proud
{
	public enum ErrorType
	{
		ErrorType_Ok = 0,
		ErrorType_TCPConnectFailure,
		ErrorType_ProtocolVersionMismatch,
		ErrorType_DisconnectFromRemote,
	}
}
