// Stands in for ProudNet's Nettention.Proud.Marshaler: base of the project's own marshalers, which add static Read/Write pairs.
namespace Nettention.Proud
{
	public class Marshaler
	{
	}
}
