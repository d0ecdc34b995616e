/// <summary>
/// One-based shop tab index: tab 2 is the gift tab, tab 4 sells lives (keys), tab 6 is honor.
/// </summary>
public enum SHOP_TAB
{
	GACHA = 1,
	COIN = 3,
	KEY,
	CASH
}
