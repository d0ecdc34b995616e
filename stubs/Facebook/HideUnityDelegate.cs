// Stand-in for the Facebook SDK for Unity's HideUnityDelegate (called when the SDK covers or uncovers the game).
namespace Facebook
{
	public delegate void HideUnityDelegate(bool isUnityShown);
}
