/*
 * Fills a reward grid with the entries of a bundled JSON reward table that match one game mode and
 * one category. SetGamesReward selects the mode and resets to category 1; checkbox changes pick
 * another category, and each change reparses the whole file and rebuilds the grid.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class GamesRewardData
{
	public int id;
	public int[] type;
	public int[] qty;
	public string desc;
	public string extra;

	// id에서 가져옴
	public GAME_MODE mode { get { return (GAME_MODE)(id / 100000 - 1); } }
	/// <summary>
	/// From id % 100000: 100 or more gives 2, 20 to 99 gives 0, below 20 gives 1; e.g. 200021 gives
	/// 21, so 0. Categories match checkbox indexes.
	/// </summary>
	public int category
	{
		get
		{
			if( 100 <= id % 100000 ) return 2;		// 100등록 보상
			else if( 20 <= id % 100000 ) return 0;	// 참여 보상
			return 1;								// 순위 보상
		}
	}
}

public class GamesReward : MonoBehaviour
{
	public UILabel titleLabel;
	public UICustomCheckbox[] checkBox;
	public GameObject prefab;
	
	private UICustomGrid grid_;
	private GAME_MODE mode_;
	private List<object> dataList_ = new List<object>();
	private int category_ = 1;

	public void SetGamesReward(GAME_MODE mode)
	{
		mode_ = mode;
		category_ = 1;
		SetCategor(1);

		titleLabel.text = Localization.Localize("GAMEMODE" + (int)mode_);

		LoadData();
	}

	void LoadData()
	{
		// The grid and list are cleared before parsing so entries from the previous mode or
		// category do not remain.
		grid_ = GetComponent<UICustomGrid>();
		grid_.Clear();
		dataList_.Clear();
		
		StringDictionary strDic = new StringDictionary("gamesReward.txt");
		TextAsset textAsset = AssetBundleLoader.Load("text/data/gamesReward.txt", typeof(TextAsset)) as TextAsset;
		JsonReader jsonReader = new JsonReader(textAsset.text);
		
		GamesRewardData data = null;
		while (jsonReader.Read()) {
			if ("ObjectStart" == jsonReader.Token.ToString()) {
				data = new GamesRewardData();
			} else if ("ObjectEnd" == jsonReader.Token.ToString()) {
				// Only objects matching both mode_ and category_ are kept.
				if (mode_ == data.mode && category_ == data.category)
					dataList_.Add(data);
			} else if ("PropertyName" == jsonReader.Token.ToString()) {
				if (JsonUtil.IsPropertyName(jsonReader, "id")) {
					data.id = JsonUtil.GetValueInt(jsonReader);
				} else if (JsonUtil.IsPropertyName(jsonReader, "description")) {
					// Description and extra values are looked up through the string dictionary
					// built from the same file name.
					data.desc = strDic.Get(JsonUtil.GetValue(jsonReader));
				} else if (JsonUtil.IsPropertyName(jsonReader, "item_type")) {
					data.type = CommonUtil.ParseStrToIntArray(",", JsonUtil.GetValue(jsonReader));
				} else if (JsonUtil.IsPropertyName(jsonReader, "qty")) {
					data.qty = CommonUtil.ParseStrToIntArray(",", JsonUtil.GetValue(jsonReader));
				} else if (JsonUtil.IsPropertyName(jsonReader, "extra")) {
					data.extra = strDic.Get(JsonUtil.GetValue(jsonReader));
				}
			}
		}
		
		grid_.SetDataList(prefab, dataList_);
		grid_.repositionNow = true;
	}
	
	void OnCategoryList()
	{
		// The first checked checkbox index becomes the category; if none is checked the previous
		// category stays.
		for (int i = 0; i < checkBox.Length; ++i)
		{
			if (checkBox[i].isChecked)
			{
				category_ = i;
				break;
			}
		}
		
		LoadData();
	}
	
	void OnActivate(bool isActive) {
		if (isActive) OnCategoryList();
	}
	
	void SetCategor(int id)
	{	
		checkBox[id].isChecked = true;
	}

	void Update()
	{
		if( CommonUtil.IsBackKeyPressed(gameObject) )
		{
			// The back key deactivates the object of the nearest UICamera among the parents.
			NGUITools.FindInParents<UICamera>(gameObject).gameObject.SetActive(false);
		}
	}
}
