/*
 * Writes each player-action event to the Unity log as one line: "[NMLog]", the event name, then
 * its values. There is one public method per event kind, and each hands its name and arguments to
 * the private Log. No state is kept and nothing is returned, so the calls can be made from
 * anywhere, in any order.
 */
using UnityEngine;

/// <summary>
/// Analytics log of the player's actions. The analytics service is not part of this client, so
/// each entry is written to the log.
/// </summary>
public static class NMLog
{
	/// <summary>
	/// Tutorial flow step ids beside the numbered ones passed to TutorialFlow (1 to 12 and 14).
	/// </summary>
	public static class TUTORIAL_FLOW
	{
		/// <summary>
		/// Passed to TutorialFlow like the plain step numbers, so it is logged as 13.
		/// </summary>
		public const int ITEM_MANAGE = 13;
	}

	/// <summary>
	/// Joins the values with bare commas and no spaces. Each value is written through its own
	/// ToString. With no values, the line ends in a space after the name.
	/// </summary>
	private static void Log(string name, params object[] values)
	{
		// For example, BuyCoin(3, 500) writes "[NMLog] BuyCoin 3,500".
		Debug.Log("[NMLog] " + name + " " + string.Join(",", values));
	}

	/// <summary>
	/// Each wrapper passes its arguments to Log in parameter order, so the logged fields follow the
	/// method's signature.
	/// </summary>
	public static void AddFriend(string userid, string nick) { Log("AddFriend", userid, nick); }
	public static void RequestFriend(string userid, string nick) { Log("RequestFriend", userid, nick); }
	public static void BuyBooster(int id, int price) { Log("BuyBooster", id, price); }
	public static void BuyCancel(int price, int result, string tid) { Log("BuyCancel", price, result, tid); }
	/// <summary>
	/// isBonus is printed as True or False, the bool's ToString.
	/// </summary>
	public static void BuyCash(int cash, int price, string tid, string marketTid, bool isBonus) { Log("BuyCash", cash, price, tid, marketTid, isBonus); }
	/// <summary>
	/// Enum arguments such as priceType, and rewardType below, are printed by member name rather
	/// than by number.
	/// </summary>
	public static void BuyChar(int csn, int character, int price, ITEM_PRICE_TYPE priceType) { Log("BuyChar", csn, character, price, priceType); }
	public static void BuyCoin(int id, int price) { Log("BuyCoin", id, price); }
	public static void BuyItem(long isn, int itemId, int price, ITEM_PRICE_TYPE priceType) { Log("BuyItem", isn, itemId, price, priceType); }
	public static void BuyLife(int id, int price, ITEM_PRICE_TYPE priceType) { Log("BuyLife", id, price, priceType); }
	public static void ChatOpen(int channel) { Log("ChatOpen", channel); }
	public static void ChatStart(int channel) { Log("ChatStart", channel); }
	public static void ComposeChar(int character, int csn) { Log("ComposeChar", character, csn); }
	public static void EquipItem(int csn, long weaponIsn, long armorIsn, long necklaceIsn, long ringIsn) { Log("EquipItem", csn, weaponIsn, armorIsn, necklaceIsn, ringIsn); }
	public static void GameEnd(int coin, int result, int rating, int winStreak) { Log("GameEnd", coin, result, rating, winStreak); }
	public static void GameStart(int cash) { Log("GameStart", cash); }
	public static void GetChar(int csn, int character, bool value) { Log("GetChar", csn, character, value); }
	public static void GetCoin(int coin, bool value) { Log("GetCoin", coin, value); }
	public static void GetFPoint(int point) { Log("GetFPoint", point); }
	public static void GetItem(long isn, int itemId, bool value) { Log("GetItem", isn, itemId, value); }
	public static void GetPickupFPoint(int point) { Log("GetPickupFPoint", point); }
	public static void GiftFPoint(string openid) { Log("GiftFPoint", openid); }
	public static void InviteFriend(string openid) { Log("InviteFriend", openid); }
	public static void Login() { Log("Login"); }
	public static void LoginFlow(int step) { Log("LoginFlow", step); }
	public static void MissionComplete(int mission) { Log("MissionComplete", mission); }
	public static void MissionReward(int mission, REWARD_TYPE rewardType, int value) { Log("MissionReward", mission, rewardType, value); }
	public static void NewUser() { Log("NewUser"); }
	public static void SellChar(int csn, int grade, int price) { Log("SellChar", csn, grade, price); }
	public static void SellItem(int coin, long isn, int itemId) { Log("SellItem", coin, isn, itemId); }
	public static void ShopView() { Log("ShopView"); }
	public static void SurvivalPlay() { Log("SurvivalPlay"); }
	public static void SurvivalReward(REWARD_TYPE rewardType, int value) { Log("SurvivalReward", rewardType, value); }
	public static void TutorialFlow(int step) { Log("TutorialFlow", step); }
	/// <summary>
	/// Only data.character is logged, not the CharacterData object itself.
	/// </summary>
	public static void ViewEvolve(CharacterData data) { Log("ViewEvolve", data.character); }
}
