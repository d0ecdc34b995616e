// Stand-in for the Facebook SDK for Unity's FacebookDelegate (a request's callback).
namespace Facebook
{
	public delegate void FacebookDelegate(FBResult result);
}
