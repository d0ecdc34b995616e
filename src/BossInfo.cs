/*
 * Shows a boss's picture, name and area icon, plus a detail panel with its explanation and point
 * texts, all read from the bossInfo.txt JSON asset. Each lookup streams the JSON token by token
 * and keeps the latest id, name and area seen, and in BossInfo the text fields as well. At the
 * first object end whose id equals the wanted boss, it applies those values and stops reading.
 * Display strings come from a StringDictionary keyed by the raw JSON values. BossInfo rereads the
 * current boss from FriendManager whenever it is enabled, and it closes itself on the back key.
 */
using UnityEngine;

public class BossIMG : MonoBehaviour 
{
	public UISprite  areaSprite;
	public UISprite  bossImg;
	public UILabel   nameLabel;

	public void SetData(string name, int area, BOSS_ID bossid)
	{
		nameLabel.text = name;
		CommonUtil.SetSprite ( areaSprite, GetAreaSpriteName (area), 1.0f);
		// The sprite name is the numeric enum value appended to the prefix, so boss id 3 gives
		// img_boss_3.
		bossImg.spriteName = "img_boss_" + (int)bossid;
	}

	private string GetAreaSpriteName(int areaIndex)
	{
		string _name = string.Empty;
		// Areas 1 to 6 map to icons; any other index leaves the name empty.
		switch( areaIndex)
		{
		case 1 : _name = "ico_nature";	break;
		case 2 : _name = "ico_swamp";	break;
		case 3 : _name = "ico_darkness";break;
		case 4 : _name = "ico_flame";	break;
		case 5 : _name = "ico_star";	break;
		case 6 : _name = "ico_hero2";	break;
		}
		return _name;
	}

	public void noInfoSetBoss(BOSS_ID bossId)
	{
		StringDictionary bossInfoText = new StringDictionary("bossInfo.txt");
		TextAsset bossInfoData = AssetBundleLoader.Load( "text/data/bossInfo.txt", typeof(TextAsset)) as TextAsset;		
		LitJson.JsonReader reader = new LitJson.JsonReader(bossInfoData.text);

		int		_bossArea = 0;
		BOSS_ID	_bossId = BOSS_ID.NONE;
		string 	_bossName  = string.Empty;

		// Values are not reset between objects, so an object missing a property inherits the
		// previous object's value; if no object matches, nothing is set.
		while (reader.Read()) {
			if ("ObjectEnd" == reader.Token.ToString()) {
				if (bossId == _bossId) {
					SetData(  _bossName, _bossArea, _bossId);
					break;
				}
			}
			else if ("PropertyName" == reader.Token.ToString()) {
				if (JsonUtil.IsPropertyName(reader, "id")) {
					_bossId = (BOSS_ID)JsonUtil.GetValueInt(reader);
				}
				else if (JsonUtil.IsPropertyName(reader, "name")) {
					_bossName = bossInfoText.Get(JsonUtil.GetValue(reader));
				}
				else if (JsonUtil.IsPropertyName(reader, "area")) {
					_bossArea = JsonUtil.GetValueInt(reader);
				}
			}
		}
	}
}

public class BossInfo : MonoBehaviour 
{
	public BossIMG img;
	public UILabel	explainLabel;
	public UILabel	mainPointLabel;
	public UILabel 	nameLabel;
	public UILabel 	pointLabel;

	/// <summary>
	/// Read from FriendManager each time the panel is enabled.
	/// </summary>
	BOSS_ID bossId;

	void OnEnable()
	{
		// Reading here means a boss change made while the panel was hidden shows the next time it
		// opens.
		bossId = (BOSS_ID)FriendManager.instance.myData.boss_id;
		UpdateUI ();
	}

	void UpdateUI()
	{
		StringDictionary bossInfoText = new StringDictionary("bossInfo.txt");
		TextAsset bossInfoData = AssetBundleLoader.Load( "text/data/bossInfo.txt", typeof(TextAsset)) as TextAsset;		
		LitJson.JsonReader reader = new LitJson.JsonReader(bossInfoData.text);
		
		int		_bossArea = 0;
		BOSS_ID	_bossId = BOSS_ID.NONE;
		string 	_bossName  = string.Empty;
		string	_explain   = string.Empty;
		string	_mainPoint = string.Empty;
		string	_point     = string.Empty;
		
		while (reader.Read()) {
			if ("ObjectEnd" == reader.Token.ToString()) {
				// Image, name and all three texts are set together from the matching object, then
				// the scan ends.
				if (bossId == _bossId) {
					img.SetData( _bossName, _bossArea, _bossId);
					nameLabel.text = _bossName;
					explainLabel.text = _explain;
					mainPointLabel.text = _mainPoint;
					pointLabel.text = _point;
					break;
				}
			}
			else if ("PropertyName" == reader.Token.ToString()) {
				if (JsonUtil.IsPropertyName(reader, "id")) {
					_bossId = (BOSS_ID)JsonUtil.GetValueInt(reader);
				}
				else if (JsonUtil.IsPropertyName(reader, "name")) {
					_bossName = bossInfoText.Get(JsonUtil.GetValue(reader));
				}
				else if (JsonUtil.IsPropertyName(reader, "area")) {
					_bossArea = JsonUtil.GetValueInt(reader);
				}
				else if (JsonUtil.IsPropertyName(reader, "explain")) {
					_explain = bossInfoText.Get(JsonUtil.GetValue(reader));
				}
				else if (JsonUtil.IsPropertyName(reader, "main_point")) {
					_mainPoint = bossInfoText.Get(JsonUtil.GetValue(reader));
				}
				else if (JsonUtil.IsPropertyName(reader, "point")) {
					_point = bossInfoText.Get(JsonUtil.GetValue(reader));
				}
			}
		}
	}

	void Update()
	{
		// The back key hides only this panel.
		if (CommonUtil.IsBackKeyPressed( gameObject)) {
			gameObject.SetActive( false);
		}
	}
}
