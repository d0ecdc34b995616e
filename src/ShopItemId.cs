public static class ShopItemId
{
	public static readonly int LuckBox = 101;

	/// <summary>
	/// Key for event fields that is recharged by watching an ad, once every 10 minutes.
	/// </summary>
	public static readonly int FreeKeyCharge = 1000;
	// 이벤트 필드에서 열쇠 사용 전에 10분에 한번씩 광고보고 충전해서 사용하는 열쇠
}
