/// <summary>
/// Party slots are 0 and 1, my own character is None, the summoned friend is 2.
/// </summary>
public enum PartyIndex
{
	None = -1,
	SummonFriend = 2
}
