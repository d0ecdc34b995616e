/*
 * Plain data holder with three public strings and no logic.
 */
using UnityEngine;

public class IAPSkuDetails
{
    /// <summary>
    /// All three stay null until a caller assigns them.
    /// </summary>
    public string itemid, localcurrency, price;

}
