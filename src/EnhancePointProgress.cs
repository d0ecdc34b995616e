/*
 * Animates an enhance-point bar across enchant levels, with rank icons and a preview of the stats
 * at the level reached. SetData must run first: it builds a cumulative threshold table for the
 * character's grade and sets the current level band. AddPoint, RemovePoint and SetPoint set a new
 * target total. Update then eases the shown total toward it over one second, crossing at most one
 * level boundary per frame and updating icons and labels. When the shown total reaches the target,
 * callbackObj is sent OnCompleteMehtod.
 */
using UnityEngine;

public class EnhancePointProgress : MonoBehaviour
{
	/// <summary>
	/// mSaveLevel and mSavePoint are the character's level and points at SetData; mChangeLevel is
	/// the level that the shown total currently sits in.
	/// </summary>
	int 				mSaveLevel;
	int 				mSavePoint;
	int 				mChangeLevel;
	
	/// <summary>
	/// mPoint is the start of the current ease, mUpdatePoint its target and mProgressPoint the
	/// value shown now; mMinPoint and mMaxPoint bound the current level band.
	/// </summary>
	float				mPoint;
	float				mMinPoint;
	float				mMaxPoint;
	float				mUpdatePoint= 0f;
	float				mProgressPoint;
	
	/// <summary>
	/// Cumulative thresholds: entry i is the total needed to reach level i + 1.
	/// </summary>
	int[]				mPointTable;
	
	[System.NonSerialized]
	public string		OnCompleteMehtod = string.Empty;
	[System.NonSerialized]
	public string		OnChangeMehtod 	 = string.Empty;
	
	public EnhanceRankIcon[]	enhanceRankIconArr;
	public UISlider				uiSliderProgress;

	public UILabel		uiLabelHpValue;
	public UILabel		uiLabelUHpUpValue;
	public UILabel		uiLabelDefenceValue;
	public UILabel		uiLabelDefenceUpValue;
	public UILabel		uiLabelPowerValue;
	public UILabel		uiLabelPowerUpValue;
	public UILabel		uiLabelEnhancePercent;	
	public GameObject 	nextLevelInfoContainer;
	
	public GameObject	callbackObj;			// 끝나면 이벤트 전달 할 오브젝트
	public bool			onProgressSoundFx;
	
	bool				isUpdate			= false;
	float 				mMoveTime			= 1f;
	AnimationCurve 		mMoveControlCurve;
	float 				controlTime			= 0.0f;
	CharacterData		mData;
	
	/// <summary>
	/// True when the target total sits exactly on the last threshold, which is where AddPoint
	/// clamps it.
	/// </summary>
	public bool IsMaxPoint { get { return mUpdatePoint == mPointTable[CharacterDataManager.MAX_ENCHANT_LEVEL - 1]; } }
	
	void Awake()
	{
		// A linear 0 to 1 curve, so the ease is a plain lerp; changing the keys changes the
		// easing.
		mMoveControlCurve = new AnimationCurve();
		mMoveControlCurve.AddKey(0, 0);
		mMoveControlCurve.AddKey(1, 1);
	}
	
	/// <summary>
	/// Clears the callback so a later animation does not call an earlier listener; the caller has
	/// to set it again after each enable.
	/// </summary>
	void OnDisable()
	{
		isUpdate = false;
		callbackObj = null;
		OnCompleteMehtod = string.Empty;
		OnChangeMehtod = string.Empty;
	}
	
	public void SetData(CharacterData data)
	{
		if (data == null)
			return;
		
		mData = data;
		
		// Builds the running sum: per-level costs {10, 20, 30} give {10, 30, 60}.
		int[] grateEnchanctPointTable = CharacterDataManager.instance.EnhanceDatas.enhancePointDic[data.grade];
		mPointTable = new int[grateEnchanctPointTable.Length];
		
		int acc = 0;
		for (int i = 0; i < grateEnchanctPointTable.Length; i++)
		{
			if (i == 0)
				mPointTable[i] = grateEnchanctPointTable[i];
			else
				mPointTable[i] = grateEnchanctPointTable[i] + acc;
			
			acc += grateEnchanctPointTable[i];
		}
	
		
		// Expects enhanceRankIconArr to have at least MAX_ENCHANT_LEVEL entries; icons below the
		// current level are lit without animation.
		for (int i = 0; i < CharacterDataManager.MAX_ENCHANT_LEVEL; i++)
		{
			// 활성 비활성	
			if (i < data.enchant_lv )
			{
				enhanceRankIconArr[i].OnDefault();
			}
			else
			{
				enhanceRankIconArr[i].Off();		
			}
			
			enhanceRankIconArr[i].SetRank(i + 1);
		}
		
		
		// init
		controlTime = 0f;
		mSaveLevel = data.enchant_lv;
		mSavePoint = data.enchant_pnt;
		mChangeLevel = data.enchant_lv;
		// Example with {10, 30, 60} at level 1: the band runs from 10 to 30, so 20 points shows
		// 50%.
		mMinPoint = mSaveLevel == 0 ? 0 : mPointTable[mSaveLevel - 1];
		mMaxPoint = mPointTable[mSaveLevel];
		mUpdatePoint = mSavePoint;
		mPoint = mSavePoint;
		mProgressPoint = mSavePoint;
		
		// These labels show the stats at the current level; the next-level labels are filled as
		// the bar crosses into higher levels.
		sStatusData status = CharacterDataManager.GetStatusData(data.csn, data.character , data.level, CharacterType.Player, false);
		uiLabelHpValue.text = status.hp.ToString();
		uiLabelPowerValue.text = status.atk.ToString();
		uiLabelDefenceValue.text = status.def.ToString();

		data.enchant_lv++;
			
		nextLevelInfoContainer.SetActive(false);

		data.enchant_lv = mSaveLevel;
		
		UpdateEnhanceProgress();		
	}
	
	public void AddPoint(int point)
	{
		mUpdatePoint += point;
		
		// Clamps to the last threshold, which is the total for all levels.
		if (mUpdatePoint > mPointTable[CharacterDataManager.MAX_ENCHANT_LEVEL - 1])
			mUpdatePoint = mPointTable[CharacterDataManager.MAX_ENCHANT_LEVEL - 1];
		
		// Starts the new ease from the value shown now, so adding points mid-animation continues
		// from there instead of jumping.
		mPoint 			= mProgressPoint;
		controlTime 	= 0f;
		isUpdate 		= true;
	}
	
	public void RemovePoint(int point)
	{
		mUpdatePoint -= point;
		
		if (mUpdatePoint < 0f)
			mUpdatePoint = 0;
		
		mPoint 			= mProgressPoint;
		controlTime 	= 0f;
		isUpdate 		= true;
	}
	
	/// <summary>
	/// Unlike AddPoint, this sets an absolute total and does not clamp it.
	/// </summary>
	public void SetPoint(int point)
	{
		isUpdate = true;
		controlTime 	= 0f;
		
		mUpdatePoint = point;
		mPoint = mProgressPoint;
	}
	
	void Update()
	{
		if(isUpdate)
		{
			// Mathf.Lerp clamps its factor to 1, so once controlTime passes 1 the shown total
			// equals the target exactly, which the equality check below needs.
			controlTime += Time.deltaTime / mMoveTime;
			float deltaPosition = mMoveControlCurve.Evaluate(controlTime);
			
			mProgressPoint = Mathf.Lerp(mPoint, mUpdatePoint, deltaPosition);
			
			// 레벨 변경 - 내림
			if (mProgressPoint < mMinPoint)
			{
				// Falling below the band's floor drops one level, turns that icon off and moves
				// the band down; at level 0 the floor is 0.
				mChangeLevel--;
				enhanceRankIconArr[mChangeLevel].Off();
				
				DownEnhanceInfoUI();
				
				if (mChangeLevel >= 1)
				{
					mMinPoint = mPointTable[mChangeLevel - 1];
					mMaxPoint = mPointTable[mChangeLevel];
				}
				else
				{
					mMinPoint = 0;
					mMaxPoint = mPointTable[mChangeLevel];
				}
			}
			// 레벨 변경 - 올림
			else if (mProgressPoint >= mMaxPoint)
			{
				// Reaching the band's top raises one level and lights that icon with its tweens.
				// At the last level the band stays on the final step: if MAX_ENCHANT_LEVEL were 3
				// with {10, 30, 60}, it keeps 30 to 60, so the bar shows 100%.
				if (mChangeLevel < CharacterDataManager.MAX_ENCHANT_LEVEL)
				{
					enhanceRankIconArr[mChangeLevel].On();		
					mChangeLevel++;
			
					UpEnhanceInfoUI();
						
					if (mChangeLevel == CharacterDataManager.MAX_ENCHANT_LEVEL)
					{
						mMinPoint = mPointTable[mChangeLevel - 2];
						mMaxPoint = mPointTable[mChangeLevel - 1];
					}
					else
					{
						mMinPoint = mPointTable[mChangeLevel - 1];
						mMaxPoint = mPointTable[mChangeLevel];
					}
				}
			}
			else if (mChangeLevel == CharacterDataManager.MAX_ENCHANT_LEVEL)
			{
				// At the last level the band's top is that level's own threshold, so dropping
				// below it has to step the level down here; the first branch would only fire below
				// the previous threshold.
				if (mProgressPoint < mMaxPoint)
				{
					mChangeLevel--;
					enhanceRankIconArr[mChangeLevel].Off();
					
					DownEnhanceInfoUI();
				
					if (mChangeLevel >= 1)
					{
						mMinPoint = mPointTable[mChangeLevel - 1];
						mMaxPoint = mPointTable[mChangeLevel];
					}
					else
					{
						mMinPoint = 0;
						mMaxPoint = mPointTable[mChangeLevel];
					}
				}
			}
					
			// 업데이트 완료
			if (mProgressPoint == mUpdatePoint)
			{
				mPoint = mUpdatePoint;
				isUpdate = false;
				controlTime = 0f;
				
				// Sent with DontRequireReceiver, so a missing method is ignored; the progbar
				// sounds play only when onProgressSoundFx is set.
				if(callbackObj != null)
					callbackObj.SendMessage(OnCompleteMehtod, SendMessageOptions.DontRequireReceiver);
				
				PlayProgressSound("progbar_02");
			}
			else
			{
				PlayProgressSound("progbar_01");
			}
			
			UpdateEnhanceProgress();
		}
	}	
	
	/// <summary>
	/// Previews the stats at the level now reached by setting mData's enchant level, computing the
	/// stats and restoring mSaveLevel. At or below the saved level the preview is hidden, because
	/// no gain remains.
	/// </summary>
	void DownEnhanceInfoUI()
	{
		if(mChangeLevel > 0 && mData.enchant_lv < mChangeLevel)
		{
			if (!nextLevelInfoContainer.activeInHierarchy)
				nextLevelInfoContainer.SetActive(true);
			
			mData.enchant_lv = mChangeLevel;
			
			sStatusData status = CharacterDataManager.GetStatusData(mData.csn, mData.character , mData.level, CharacterType.Player, false);
			uiLabelUHpUpValue.text 		= status.hp.ToString();
			uiLabelPowerUpValue.text 	= status.atk.ToString();
			uiLabelDefenceUpValue.text	= status.def.ToString();
			
			mData.enchant_lv = mSaveLevel;
		}
		else
		{
			nextLevelInfoContainer.SetActive(false);
		}
	}
	
	/// <summary>
	/// Uses the same temporary swap as DownEnhanceInfoUI; only levels above the saved one update
	/// the preview.
	/// </summary>
	void UpEnhanceInfoUI()
	{
		if(mChangeLevel <= CharacterDataManager.MAX_ENCHANT_LEVEL && mData.enchant_lv < mChangeLevel)
		{
			if (!nextLevelInfoContainer.activeInHierarchy)
				nextLevelInfoContainer.SetActive(true);
			
			mData.enchant_lv = mChangeLevel;
			
			sStatusData status = CharacterDataManager.GetStatusData(mData.csn, mData.character , mData.level, CharacterType.Player, false);
			uiLabelUHpUpValue.text 		= status.hp.ToString();
			uiLabelPowerUpValue.text 	= status.atk.ToString();
			uiLabelDefenceUpValue.text	= status.def.ToString();
			
			mData.enchant_lv = mSaveLevel;
		}
	}
	
	void UpdateEnhanceProgress()
	{
		float current = mProgressPoint - mMinPoint;
		float total   = mMaxPoint - mMinPoint;
		
		// The percentage is floored: in the 10 to 30 band, 25 points gives 15 / 20, which shows
		// 75%.
		uiLabelEnhancePercent.text = Mathf.FloorToInt((current / total) * 100) + "%";
		uiSliderProgress.sliderValue = current / total;
	}
	
	void PlayProgressSound(string soundName)
	{
		if (onProgressSoundFx)
			AudioManager.PlaySFX(soundName, 0);
	}
}
