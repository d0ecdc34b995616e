/*
 * Purchase plugin used in the editor. No store is contacted and each call only logs. Purchase
 * still records the item in mItemData, so ItemData behaves as it does on a device.
 */
using UnityEngine;

public class PluginsFenretoIAPforEditor : PluginFenretoIAP
{
    public PluginsFenretoIAPforEditor()
	{
	}

    public override void Init()
	{
        Debug.Log("PluginsFenretoIAPforEditor INIT");
	}

    public override void GetRemainTransactions()
	{
        Debug.Log("PluginsFenretoIAPforEditor GetRemainTransactions");
	}

	public override void Purchase(string TID, ShopItemData itemData)
	{
		mItemData = itemData;
        Debug.Log("PluginsFenretoIAPforEditor Purchase" +  TID + "==" + mItemData.itemid);
	}

	public override void Consume(string value)
	{
        // Only logs the value; nothing is consumed.
        Debug.Log("VerifyPurchase = " + value);
	}

	public override string GetStoreType()
	{
		return "googleplay";
	}
}
