// Stand-in for the Facebook SDK for Unity's HttpMethod (of a Graph API request).
namespace Facebook
{
	public enum HttpMethod
	{
		GET
	}
}
