/// <summary>
/// Gimmick kinds, numbered from None at 0 to GiftBox at 6.
/// </summary>
public enum GimmickType
{
	None,
	Meteor,
	Slow,
	Poison,
	Flame,
	Waterspout,
	GiftBox
}
