/// <summary>
/// One-based: price type 1 shows priceTypeObjs[0].
/// </summary>
public enum ITEM_PRICE_TYPE
{
	FREE = 1,
	COIN,
	CASH,
	FRIENDPOINT,
	HONOR,
	APPSTORE,
	GOOGLEPLAY
}
