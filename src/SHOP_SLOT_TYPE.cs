/// <summary>
/// Kind of shop slot; NONE, being 0, is an unset field's default.
/// </summary>
public enum SHOP_SLOT_TYPE
{
	NONE,
	CHAR_CARD
}
