// Stands in for ProudNet's Nettention.Proud.ByteArray: a custom block of bytes in handler signatures; the stand-in sends none.
namespace Nettention.Proud
{
	public class ByteArray
	{
	}
}
