// Stands in for ProudNet's Nettention.Proud.RmiID: the number of a remote method, given by the generated Common.cs files.
namespace Nettention.Proud
{
	public enum RmiID
	{
	}
}
