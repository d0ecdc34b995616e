/*
 * Android purchase plugin. Each operation forwards to a static method of one Java class, and no
 * result is returned here. Purchase keeps the item in mItemData and then sends the transaction id
 * and item id. GetStoreType reports googleplay.
 */
using UnityEngine;

public class PluginsFenretoIAPforAndroid : PluginFenretoIAP
{
	AndroidJavaClass android_jo;

	public PluginsFenretoIAPforAndroid()
	{
		android_jo = new AndroidJavaClass("com.galnevia.unityplugins.UnityPluginFenretoSIAP");
	}

	public override void Init()
	{
		Debug.Log("PluginsFenretoIAPforAndroid Init");
		android_jo.CallStatic("init");
	}
	
	public override void GetRemainTransactions()
	{
		Debug.Log("PluginsFenretoIAPforAndroid GetRemainTransactions");
		android_jo.CallStatic("GetRemainTransactions");
	}
	
	public override void Purchase(string TID, ShopItemData itemData)
	{
		// Overwritten on each purchase, so ItemData reflects only the latest one.
		mItemData = itemData;
		
		android_jo.CallStatic("Purchase", TID, mItemData.itemid);
	}
	
	public override void Consume(string value)
	{		
		android_jo.CallStatic("Consume", value);
	}

	public override string GetStoreType()
	{
		return "googleplay";
	}
}
