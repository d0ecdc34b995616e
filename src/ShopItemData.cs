/**
 *	상점 아이템 데이터
 */
public struct ShopItemData
{
	public string name;
	public string desc;
	public string icon;
	public int price;
	public ITEM_PRICE_TYPE priceType;
	public int discounted_price;
	public int bonus_value;
	public int bonus_coin;
	public string itemid;
	public bool isGift;
	public int id;
	public int tabIdx;
	public SHOP_SLOT_TYPE slotType;
    public int characterId;
    public bool eventItem;

	public string priceString
	{
		get
		{
			string str = price.ToString();
			// For app store and Google Play prices, a decimal point goes before the last two
			// digits, so 1099 becomes "10.99". Other price types print the plain integer.
			if (priceType == ITEM_PRICE_TYPE.APPSTORE || priceType == ITEM_PRICE_TYPE.GOOGLEPLAY)
			{
				str = str.Insert(str.Length-2, ".");
			}
			return str;
		}
	}
}
