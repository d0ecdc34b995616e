/*
 * EquipDataManager fills it from equipList.txt, deriving iconpath and the four slot flags from
 * icon and cate1.
 */
using UnityEngine;

/// <summary>
/// One equipment item of the equipment table.
/// </summary>
public class EquipData
{
	public int id;
	public int grade;
	public int cate1;
	public int cate2;
	public int price;
	public string name;
	public string desc;
	public string icon;
	public string iconpath;
	public EquipAbilityType type1;
	public EquipAbilityType type2;
	public int value1;
	public int value2;
	public bool isWeapon;
	public bool isArmor;
	public bool isNecklace;
	public bool isRing;

	public Texture iconTexture
	{
		// Each read calls AssetBundleLoader.Load anew; a result that is not a Texture reads as
		// null.
		get { return AssetBundleLoader.Load(iconpath, typeof(Texture)) as Texture; }
	}
}
