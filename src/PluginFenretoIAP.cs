/*
 * Base for the in-app purchase plugins. Subclasses send init, purchase, pending-transaction and
 * consume requests to their store. This class parses the product list JSON into a static table
 * keyed by item id and answers lookups from it. Both shown subclasses store the purchased item in
 * mItemData before anything else, and ItemData returns it.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class PluginFenretoIAP
{
	protected ShopItemData mItemData;
	/// <summary>
	/// Static, so every instance shares one set of parsed product details; entries are only added
	/// here, never removed.
	/// </summary>
	static Dictionary<string, IAPSkuDetails> skuList_ = new Dictionary<string, IAPSkuDetails>();
	
	protected PluginFenretoIAP()
	{
	}

	public ShopItemData ItemData { get { return mItemData; } }

	public abstract void Init();
	
	public abstract void GetRemainTransactions();
	
	public abstract void Purchase(string TID, ShopItemData itemData);
	
	public abstract void Consume(string value);		
	
	public abstract string GetStoreType();
	
	/// <summary>
	/// Reads the JSON token by token. Each object start begins a new record, the itemid,
	/// localcurrency and price properties fill it, and the object end files it under its itemid.
	/// Dictionary.Add throws if that itemid is already in the table, for example when the same list
	/// is parsed a second time.
	/// </summary>
	public void OnGetProducts(string text)
	{
		IAPSkuDetails skuData = null;
		
		LitJson.JsonReader reader = new LitJson.JsonReader(text);
	
		while (reader.Read()) 
		{
			if (JsonUtil.IsObjectStartToken(reader))
			{
				skuData = new IAPSkuDetails();
			}
			else if (JsonUtil.IsObjectEndToken(reader))
			{
				skuList_.Add(skuData.itemid, skuData);
			}
			else if (JsonUtil.IsPropertyToken(reader)) 
			{
				if(JsonUtil.IsPropertyName(reader, "itemid"))
				{
					skuData.itemid = JsonUtil.GetValue(reader);
				}
				else if(JsonUtil.IsPropertyName(reader, "localcurrency"))
				{
					skuData.localcurrency = JsonUtil.GetValue(reader);
				}
				else if(JsonUtil.IsPropertyName(reader, "price"))
				{
					skuData.price = JsonUtil.GetValue(reader);
				}			
			}
		}
	}
	
	/// <summary>
	/// Returns null for an item id that has not been parsed yet.
	/// </summary>
	public IAPSkuDetails GetProductDetails(string itemid)
	{
		if(skuList_.ContainsKey(itemid))
		{
			return skuList_[itemid];
		}
		
		return null;
	}
}
