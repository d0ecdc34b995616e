using UnityEngine;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Enhance and evolve costs per character grade, from text/data/enhanceList.txt: one object per
/// grade with "grade" first, then "exp" (enhance points a material of that grade gives), "evolve_cost",
/// "point" (the points each enchant level of that grade needs) and "price" (the coins an enhance
/// of that grade costs per material, indexed by the material's grade).
/// </summary>
public class EnhanceDataManager
{
	public int[] enhanceExpArr;
	public int[] evolveCostArr;
	public Dictionary<int, int[]> enhancePointDic = new Dictionary<int, int[]>();
	public Dictionary<int, int[]> enhancePriceDic = new Dictionary<int, int[]>();

	public void Init()
	{
		Dictionary<int, int> exp = new Dictionary<int, int>();
		Dictionary<int, int> evolveCost = new Dictionary<int, int>();
		int grade = 0;
		int maxGrade = 0;

		TextAsset textAsset = AssetBundleLoader.Load("text/data/enhanceList.txt", typeof(TextAsset)) as TextAsset;
		JsonReader reader = new JsonReader(textAsset.text);
		while (reader.Read())
		{
			if (JsonUtil.IsPropertyToken(reader))
			{
				string name = JsonUtil.GetPropertyName(reader);
				if (name == "grade") maxGrade = Mathf.Max(maxGrade, grade = JsonUtil.GetValueInt(reader));
				else if (name == "exp") exp[grade] = JsonUtil.GetValueInt(reader);
				else if (name == "evolve_cost") evolveCost[grade] = JsonUtil.GetValueInt(reader);
				else if (name == "point") enhancePointDic[grade] = ReadInts(reader);
				else if (name == "price") enhancePriceDic[grade] = ReadInts(reader);
			}
		}

		enhanceExpArr = new int[maxGrade + 1];
		evolveCostArr = new int[maxGrade + 1];
		foreach (KeyValuePair<int, int> pair in exp)
			enhanceExpArr[pair.Key] = pair.Value;
		foreach (KeyValuePair<int, int> pair in evolveCost)
			evolveCostArr[pair.Key] = pair.Value;
	}

	private static int[] ReadInts(JsonReader reader)
	{
		List<int> list = new List<int>();
		while (reader.Read() && !JsonUtil.IsArrayEndToken(reader))
		{
			if (!JsonUtil.IsArrayStartToken(reader))
			{
				list.Add(int.Parse(reader.Value.ToString()));
			}
		}
		return list.ToArray();
	}
}
