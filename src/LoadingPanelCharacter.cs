/*
 * Fills the character loading panel from one randomly chosen entry of loadingData.txt, which is
 * streamed token by token with LitJson. A size property sets a random index. The first id property
 * equal to that index triggers reading the entry's fields, and the panel's name, grade,
 * description, character texture and background are then set before returning. If no id matches,
 * nothing on the panel is changed.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class LoadingPanelCharacter : LoadingPanelBase
{
	public class loadingData
	{
		public int type;
		public string desc = string.Empty;
	}
	
	public UITexture uiTextureLoadingBg;
	
	public UIImageGauge grade;
	public UITexture characterTexture;
	public UILabel characterName;
	public UILabel characterType;
	public UILabel getTypeLabel;
	public UILabel characterDesc;
	
	public MyCharacterSkillIcons skills;
	
	void OnEnable () 
	{
		camera_.backgroundColor = Color.black;		
		ReadCharacter();
	}
	
	void ReadCharacter()
	{
		StringDictionary str_dic = new StringDictionary("loadingData.txt");
		
		TextAsset txt = AssetBundleLoader.Load("text/data/loadingData.txt", typeof(TextAsset)) as TextAsset;
		
		List<KeyValuePair<int, loadingData>> values = new List<KeyValuePair<int, loadingData>>();

		JsonReader reader = new JsonReader(txt.text);
		loadingData data = null;
		
		int index = 0;
				
		while (reader.Read())
		{
			if ( JsonUtil.IsPropertyToken( reader ))
			{
				if (JsonUtil.IsPropertyName(reader, "size"))
				{
					int size = JsonUtil.GetValueInt(reader);
					// Random.Range with ints excludes the maximum, so a size of 5 gives an index
					// from 0 to 4; until size is read, the index stays 0.
					index = Random.Range(0, size);
				}
				else if (JsonUtil.IsPropertyName(reader, "id"))
				{
					
					// These defaults are used when a matching entry lacks a field; desc and bio
					// are keys looked up in the string dictionary.
					int character = 0;
					int type=1;
					string desc = string.Empty;
					string bio = string.Empty;
					// Each property check below scans forward from the id value, so the fields are
					// read in the order character, gettype, desc, bio.
					if(index == JsonUtil.GetValueInt(reader))
					{
						if (JsonUtil.IsPropertyName(reader, "character"))
						{
							character = JsonUtil.GetValueInt(reader);
						}
						
						if (JsonUtil.IsPropertyName(reader, "gettype"))
						{
							type = JsonUtil.GetValueInt(reader);
						}
						
						if (JsonUtil.IsPropertyName(reader, "desc"))
						{
							desc = str_dic.Get(JsonUtil.GetValue(reader));
						}
						if (JsonUtil.IsPropertyName(reader, "bio"))
						{
							bio = str_dic.Get(JsonUtil.GetValue(reader));
						}
						
						characterName.text = CharacterDataManager.GetCharacterName(character);
						
						grade.SetCharacter(character);

						characterDesc.text = Random.Range(0,1)==0?desc:bio;
						
						// Character 1203, for example, loads ui/loading/character/1203.png, with
						// 1203_alpha.png as its alpha texture.
						CommonUtil.SetExtendTexture(characterTexture, LoadingMain.LoadTexture("ui/loading/character/" + character + ".png"), LoadingMain.LoadTexture("ui/loading/character/" + character + "_alpha.png"));
						characterTexture.MakePixelPerfect();

						CommonUtil.SetTexture(uiTextureLoadingBg, LoadingMain.LoadTexture("ui/loading/loading_bg.png"));
						return;
					}
				}
			}
			
		}
	}
}
