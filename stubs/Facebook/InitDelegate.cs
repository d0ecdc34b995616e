// Stand-in for the Facebook SDK for Unity's InitDelegate (FB.Init's completion callback).
namespace Facebook
{
	public delegate void InitDelegate();
}
