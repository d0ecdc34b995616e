/*
 * Wraps a reward JSON object and exposes the drop list found at detail.dropitemlist.
 */
using UnityEngine;

public class RewardData : JSONData
{
	public RewardData(JSONObject data)
	{
		jsonData = data;
	}
	
	//드롭 리스트
	public JSONObject[] dropitemlist
	{
		get
		{
			return jsonData.GetJSONObject("detail").GetJSONArray("dropitemlist");
		}
	}
}
