/*
 * Lazy singleton that reads the drop table once, on first access, and maps each stage theme to a
 * reward character id. GetRewardCharacterIdx turns a stage index into its theme and returns that
 * id, or 0 when the theme has no entry.
 */
using UnityEngine;

using System.Collections.Generic;

public class StageClearRewardTable {
	public class ClearRewardData{
		public StageTheme stageTheme;
		public int rewardCharacterIdx;
	}

	/// <summary>
	/// Keyed by theme; only rows with a positive reward character are kept.
	/// </summary>
	private Dictionary<StageTheme, ClearRewardData> _rewardTable =
		new Dictionary<StageTheme, ClearRewardData>(10);

	private static StageClearRewardTable _instance = null;
	
	public static StageClearRewardTable Instance  {
		get{
			if(_instance == null)
			{
				_instance = new StageClearRewardTable();
			}
			
			return _instance;
		}
	}
	
	private StageClearRewardTable()
	{
		LoadData();
	}
	
	private void LoadData()
	{
		_rewardTable.Clear();
		
		TextAsset ta = AssetBundleLoader.Load( "text/data/TB_M_DROP.txt" , typeof(TextAsset)) as TextAsset;	
		ClearRewardData curRewardData = null;
		
		LitJson.JsonReader reader = new LitJson.JsonReader(ta.text);
		while(reader.Read()) {
			if( JsonUtil.IsObjectStartToken(reader))
			{
				// Each JSON object starts a fresh record; unlisted fields such as the
				// probabilities are ignored.
				curRewardData = new ClearRewardData();
			}
			else if( JsonUtil.IsObjectEndToken(reader))
			{
				// The first qualifying row per theme wins, and later rows for the same theme are
				// dropped.
				if( curRewardData.rewardCharacterIdx > 0 && !_rewardTable.ContainsKey(curRewardData.stageTheme))
				{
					_rewardTable.Add(curRewardData.stageTheme, curRewardData);
				}
			}
			else if( JsonUtil.IsPropertyToken(reader))
			{
				if( JsonUtil.IsPropertyName(reader , "baseprob") ) {
					continue;
				}
				if( JsonUtil.IsPropertyName(reader , "dungeon_id") ) {				
					int id = JsonUtil.GetValueInt(reader);
					// The theme is the ten-thousands part of the dungeon id: 30105 gives theme 3.
					curRewardData.stageTheme = (StageTheme)(id / 10000);
				}
				else if( JsonUtil.IsPropertyName(reader , "group_id") ) {
					continue;
				}				
				else if( JsonUtil.IsPropertyName(reader , "prob") ) {
					continue;
				}
				else if( JsonUtil.IsPropertyName(reader , "reward_char_id") ) {
					curRewardData.rewardCharacterIdx = JsonUtil.GetValueInt(reader);
				}
			}
		}		
	}
	
	public int GetRewardCharacterIdx(int stageIdx)
	{
		// A stage index of 20103 looks up theme 2.
		StageTheme stageTheme = (StageTheme)(stageIdx / 10000);
		
		if(_rewardTable.ContainsKey(stageTheme))
		{
			return _rewardTable[stageTheme].rewardCharacterIdx;
		}
		
		return 0;
	}
}
