using UnityEngine;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// The equipment and set tables, read on first use. text/data/equipList.txt holds one object per
/// item: "id", "grade", "cate1" (1 weapon, 2 armor, 3 necklace, 4 ring, the order of a character's
/// equipment slots), "cate2", "price", "name" and "desc" (keys of text_lo/equipList.txt), "icon"
/// (ui/equipIcons/&lt;icon&gt;.png), "type1", "value1", "type2", "value2" and, for the emblem of an
/// event dano reward, "dano_id". text/data/setItemList.txt holds one object per set: "id", "desc"
/// (key of text_lo/setItemList.txt), "type1", "value1", "type2", "value2" and the pairs of items,
/// "weapons" and "armors".
/// </summary>
public static class EquipDataManager
{
	private static Dictionary<int, EquipData> equips_;
	private static Dictionary<int, SetAbilData> sets_;
	private static Dictionary<int, int> danoEquips_;

	private static void Load()
	{
		if (null != equips_)
		{
			return;
		}
		equips_ = new Dictionary<int, EquipData>();
		sets_ = new Dictionary<int, SetAbilData>();
		danoEquips_ = new Dictionary<int, int>();

		StringDictionary strDic = new StringDictionary("equipList.txt");
		EquipData data = null;
		JsonReader reader = new JsonReader((AssetBundleLoader.Load("text/data/equipList.txt", typeof(TextAsset)) as TextAsset).text);
		while (reader.Read())
		{
			if (JsonUtil.IsObjectStartToken(reader))
			{
				data = new EquipData();
			}
			else if (JsonUtil.IsObjectEndToken(reader))
			{
				data.isWeapon = (data.cate1 == 1);
				data.isArmor = (data.cate1 == 2);
				data.isNecklace = (data.cate1 == 3);
				data.isRing = (data.cate1 == 4);
				data.iconpath = "ui/equipIcons/" + data.icon + ".png";
				equips_[data.id] = data;
			}
			else if (JsonUtil.IsPropertyToken(reader))
			{
				string name = JsonUtil.GetPropertyName(reader);
				if (name == "id") data.id = JsonUtil.GetValueInt(reader);
				else if (name == "grade") data.grade = JsonUtil.GetValueInt(reader);
				else if (name == "cate1") data.cate1 = JsonUtil.GetValueInt(reader);
				else if (name == "cate2") data.cate2 = JsonUtil.GetValueInt(reader);
				else if (name == "price") data.price = JsonUtil.GetValueInt(reader);
				else if (name == "name") data.name = strDic.Get(JsonUtil.GetValue(reader));
				else if (name == "desc") data.desc = strDic.Get(JsonUtil.GetValue(reader));
				else if (name == "icon") data.icon = JsonUtil.GetValue(reader);
				else if (name == "type1") data.type1 = (EquipAbilityType)JsonUtil.GetValueInt(reader);
				else if (name == "value1") data.value1 = JsonUtil.GetValueInt(reader);
				else if (name == "type2") data.type2 = (EquipAbilityType)JsonUtil.GetValueInt(reader);
				else if (name == "value2") data.value2 = JsonUtil.GetValueInt(reader);
				else if (name == "dano_id") danoEquips_[JsonUtil.GetValueInt(reader)] = data.id;
			}
		}

		strDic = new StringDictionary("setItemList.txt");
		SetAbilData set = null;
		int id = 0;
		reader = new JsonReader((AssetBundleLoader.Load("text/data/setItemList.txt", typeof(TextAsset)) as TextAsset).text);
		while (reader.Read())
		{
			if (JsonUtil.IsObjectStartToken(reader))
			{
				set = new SetAbilData();
			}
			else if (JsonUtil.IsObjectEndToken(reader))
			{
				sets_[id] = set;
			}
			else if (JsonUtil.IsPropertyToken(reader))
			{
				string name = JsonUtil.GetPropertyName(reader);
				if (name == "id") id = JsonUtil.GetValueInt(reader);
				else if (name == "desc") set.desc = strDic.Get(JsonUtil.GetValue(reader));
				else if (name == "type1") set.type1 = (EquipAbilityType)JsonUtil.GetValueInt(reader);
				else if (name == "value1") set.value1 = JsonUtil.GetValueInt(reader);
				else if (name == "type2") set.type2 = (EquipAbilityType)JsonUtil.GetValueInt(reader);
				else if (name == "value2") set.value2 = JsonUtil.GetValueInt(reader);
				else if (name == "weapons") ReadIds(reader, set.weapons);
				else if (name == "armors") ReadIds(reader, set.armors);
			}
		}
	}

	private static void ReadIds(JsonReader reader, List<int> list)
	{
		while (reader.Read() && !JsonUtil.IsArrayEndToken(reader))
		{
			if (!JsonUtil.IsArrayStartToken(reader))
			{
				list.Add(int.Parse(reader.Value.ToString()));
			}
		}
	}

	/// <summary>
	/// Null for an id the table does not hold, such as 0 for an empty slot.
	/// </summary>
	public static EquipData GetEquipData(int id)
	{
		Load();
		EquipData data;
		equips_.TryGetValue(id, out data);
		return data;
	}

	public static string GetEquipName(int id)
	{
		EquipData data = GetEquipData(id);
		return (null != data) ? data.name : string.Empty;
	}

	public static int GetEventDanoEquipId(int danoId)
	{
		Load();
		int id;
		danoEquips_.TryGetValue(danoId, out id);
		return id;
	}

	/// <summary>
	/// The icons a gacha spins through: the won item's first, then those of the other items of its
	/// grade.
	/// </summary>
	public static Texture[] GetRandomIconTextures(int id)
	{
		EquipData won = GetEquipData(id);
		List<Texture> textures = new List<Texture>();
		textures.Add(won.iconTexture);
		foreach (EquipData data in equips_.Values)
		{
			if (data != won && data.grade == won.grade)
			{
				textures.Add(data.iconTexture);
			}
		}
		return textures.ToArray();
	}

	public static SetAbilData GetSetData(int setId)
	{
		Load();
		SetAbilData set;
		sets_.TryGetValue(setId, out set);
		return set;
	}

	/// <summary>
	/// The set one of whose pairs holds the item, or null.
	/// </summary>
	public static SetAbilData GetSetDataByEquip(int id)
	{
		return GetSetData(GetSetId(id));
	}

	/// <summary>
	/// Id of the set that holds the item, 0 when it belongs to none.
	/// </summary>
	public static int GetSetId(int id)
	{
		Load();
		foreach (KeyValuePair<int, SetAbilData> set in sets_)
		{
			if (set.Value.weapons.Contains(id) || set.Value.armors.Contains(id))
			{
				return set.Key;
			}
		}
		return 0;
	}
}
