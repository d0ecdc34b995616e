/*
 * Evolution panel for one character: it shows the current form and the evolved form, a gauge of
 * collected evolve cost, and an evolve button that is enabled only at max level, max enchant
 * level, and when the character is not in use. Each source character added or removed changes the
 * target cost by its grade. Update then tweens the shown value from where it is to the new target
 * over mMoveTime seconds. Clicking either portrait swaps the evolve view for a stats view, and the
 * close handler swaps it back.
 */
using UnityEngine;

public class EvolveInfo : MonoBehaviour
{
	public UISlider uiSliderCost;
	public UILabel uiLabelCostCnt;
	public UILabel uiLabelEvolveDesc;

	public GameObject evolveDesc;
	public UIButton uiButtonEvolve;
	
	public TargetCharacterSlot targetSlotPrev;
	public TargetCharacterSlot targetSlotNext;
	
	private CharacterData mCharacterData;

	/// <summary>
	/// Tween length in seconds; the gauge reaches its target after this long.
	/// </summary>
	public float mMoveTime = 0.5f;
	private float mNeedCost;
	/// <summary>
	/// mCurrentCost is where the tween starts, mUpdateCost the target sum of source grades, and
	/// mProgressCost the value shown now.
	/// </summary>
	private float mCurrentCost;
	private float mUpdateCost;
	private float mProgressCost;

	private bool isUpdate;
	
	private AnimationCurve mMoveControlCurve;
	private float controlTime;

	public GameObject clickCharacterInfo;
	public GameObject evolveCharacterInfo;
	
	public UILabel uiLabelHpValue;
	public UILabel uiLabelDefenceValue;
	public UILabel uiLabelPowerValue;
	public UILabel uiLabelTypeValue;
	
	public TargetCharacterSlot clickCharacterSlot;
	public MyCharacterSkillIcons skillIcons;
	
	private void Awake()
	{
		// A linear curve from 0 to 1, so the tween moves at a constant speed.
		mMoveControlCurve = new AnimationCurve();
		
		mMoveControlCurve.AddKey(0.0f,0.0f);
		mMoveControlCurve.AddKey(1.0f,1.0f);
	}
	
	void OnEnable()
	{
		// Each enable starts on the evolve view, not on a stats view left open earlier.
		if(clickCharacterInfo.activeInHierarchy)
		{
			clickCharacterInfo.SetActive(false);
		}
		if(!evolveCharacterInfo.activeInHierarchy)
		{
			evolveCharacterInfo.SetActive(true);
		}
	}
    void OnDisable()
    {
        isUpdate = false;
    }
    public void SetData (CharacterData data) 
    {
		// A null record leaves the panel showing the previous character.
		if(data == null)
			return;
		
		mCharacterData = data;
		
		targetSlotPrev.SetData(data.character, data.name);
		targetSlotNext.SetData(data.evolveID, CharacterDataManager.GetCharacterName(data.evolveID)); 
		
		// The needed cost is looked up by the character's grade.
		mNeedCost = CharacterDataManager.instance.EnhanceDatas.evolveCostArr[data.grade];
		mCurrentCost = 0.0f;
		mUpdateCost = 0.0f;
		mProgressCost = 0.0f;
		UpdateCostProgress();
		
		if(mCharacterData.level < CharacterDataManager.GetMaxLevel(mCharacterData.character)
			||mCharacterData.enchant_lv < CharacterDataManager.MAX_ENCHANT_LEVEL
            || IsUsingCharacter()
			)//레벨, 강화레벨 부족 또는 사용중이면
		{
            uiLabelEvolveDesc.text = string.Format(Localization.Localize("ENHANCE0"), CharacterDataManager.GetMaxLevel(mCharacterData.character));

            evolveDesc.SetActive(true);
			uiButtonEvolve.isEnabled = false;
		}
		else if(mCharacterData.level == CharacterDataManager.GetMaxLevel(mCharacterData.character)
			&&mCharacterData.enchant_lv == CharacterDataManager.MAX_ENCHANT_LEVEL
            && !IsUsingCharacter()
			)//레벨, 강화레벨 만족하면
		{
			evolveDesc.SetActive(false);
			uiButtonEvolve.isEnabled = true;
		}

		// After coming back from Shop or History the gauge starts at zero, so the cost of source
		// slots that are still filled is added again.
		if(LobbySceneBase.IsPrevScene(LobbyScene.Shop)||LobbySceneBase.IsPrevScene(LobbyScene.History))
		{
			for(int i=0; i<EnchantMain.instance.sourceCharacterSlots.sourceCharacterSlot.Length; i++)
			{
				if( EnchantMain.instance.sourceCharacterSlots.sourceCharacterSlot[i].Data != null)
				{
					AddEvolveSourceData( EnchantMain.instance.sourceCharacterSlots.sourceCharacterSlot[i].Data);
				}
			}
		}

    }
    /// <summary>
    /// In use means the csn matches the player's main character or slot2csn or slot3csn.
    /// </summary>
    private bool IsUsingCharacter()
    {
        if (mCharacterData.csn == FriendManager.instance.myData.csn
            || mCharacterData.csn == FriendManager.instance.myData.slot2csn
            || mCharacterData.csn == FriendManager.instance.myData.slot3csn
            )
            return true;
        return false;
    }
	public void AddEvolveSourceData(CharacterData sourceData)
	{
		// Each source adds its grade as cost. The tween restarts from the value on screen, so
		// adding during a running tween continues smoothly from there.
		mUpdateCost += sourceData.grade;
		mCurrentCost = mProgressCost; 
		controlTime = 0f;
		isUpdate = true;
	}
	
	private void UpdateCostProgress()
	{
		// With mNeedCost 10 and progress 4.6 this shows "4/10" and sets the slider to 0.46.
		uiLabelCostCnt.text = (int)mProgressCost+"/"+mNeedCost;
		uiSliderCost.sliderValue = mProgressCost/mNeedCost;
	}

	public void RemoveEvolveSourceData(CharacterData sourceData)
	{
		mUpdateCost -= sourceData.grade;
		mCurrentCost = mProgressCost; 
		controlTime = 0f;
		isUpdate = true;
	}
	
	public bool EvolveAble
	{
		get { return mCharacterData.level == CharacterDataManager.GetMaxLevel(mCharacterData.character)
			&& mCharacterData.enchant_lv == CharacterDataManager.MAX_ENCHANT_LEVEL
			&& !IsUsingCharacter(); }
	}

	/// <summary>
	/// Compares the target sum, not the animated value, so it is true at once after adding sources.
	/// </summary>
	public bool IsFullCost
	{
		get { return mUpdateCost >= mNeedCost; }
	}
	// Update is called once per frame
	void Update () 
    {
		if(isUpdate)
		{
			// With mMoveTime 0.5 and progress at 2, adding a grade 3 source shows 3.5 after 0.25
			// seconds and 5 after 0.5 seconds.
			controlTime += Time.deltaTime/mMoveTime;
			
			float value = mMoveControlCurve.Evaluate(controlTime);
			
			mProgressCost = Mathf.Lerp(mCurrentCost,mUpdateCost,value);
			
			// On reaching the target the start point becomes the target and the tween stops.
			if(mProgressCost == mUpdateCost)
			{
				mCurrentCost = mUpdateCost;
				isUpdate = false;
				controlTime = 0f;
			}
			UpdateCostProgress();
		}
    }

	void OnClickNextCharacter()
	{
		if(!clickCharacterInfo.activeInHierarchy)
		{
			clickCharacterInfo.SetActive(true);
		}
		if(evolveCharacterInfo.activeInHierarchy)
		{
			evolveCharacterInfo.SetActive(false);
		}
		
		int evolveID = mCharacterData.evolveID;
		
		// The evolved form is shown with its stats at its own max level.
		sStatusData data = CharacterDataManager.GetStatusData(CharacterDataManager.GetMaxLevel(evolveID),
		                                           CharacterDataManager.GetCharacterGrade(evolveID),
		                                           CharacterDataManager.GetAttackType(evolveID));
			
		clickCharacterSlot.SetData(evolveID, CharacterDataManager.GetCharacterName(evolveID));
		uiLabelHpValue.text = data.hp.ToString();
		uiLabelPowerValue.text = data.atk.ToString();
		uiLabelDefenceValue.text = data.def.ToString();
		uiLabelTypeValue.text = CommonUtil.GetAtkTypeText(CharacterDataManager.GetAttackType(evolveID));

		skillIcons.UpdateUI(evolveID);
		

	}
	void OnClickPrevCharacter()
	{
		if(!clickCharacterInfo.activeInHierarchy)
		{
			clickCharacterInfo.SetActive(true);
		}
		if(evolveCharacterInfo.activeInHierarchy)
		{
			evolveCharacterInfo.SetActive(false);
		}
		
		// The current form is shown with its stats at its present level.
		sStatusData data = CharacterDataManager.GetStatusData(mCharacterData.csn, mCharacterData.character, mCharacterData.level);
		
		clickCharacterSlot.SetData(mCharacterData.character, mCharacterData.name);
		uiLabelHpValue.text = data.hp.ToString();
		uiLabelPowerValue.text = data.atk.ToString();
		uiLabelDefenceValue.text = data.def.ToString();

        uiLabelTypeValue.text = CommonUtil.GetAtkTypeText(CharacterDataManager.GetAttackType(mCharacterData.character));
		skillIcons.UpdateUI(mCharacterData.character);
	}
	
	void OnClickCharacterClose()
	{
		if(clickCharacterInfo.activeInHierarchy)
		{
			clickCharacterInfo.SetActive(false);
		}
		if(!evolveCharacterInfo.activeInHierarchy)
		{
			evolveCharacterInfo.SetActive(true);
		}
	}
}
