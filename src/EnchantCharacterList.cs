/*
 * Builds the scrollable list of characters that can serve as material for EnchantMain's current
 * target, drawing slot objects from a prefab pool into an NGUI grid. ResetList rebuilds
 * everything: it filters the player's characters through IsEnchantableCharacter according to
 * EnchantMain's mode, sorts them by level or by grade, puts tutorial placeholders in front and
 * fills the grid. After Start registers the listeners, EventManager events drive updates: an
 * enchant result removes the consumed slot, and UPDATE_SELECT refreshes every slot's UI. OnEnable
 * rebuilds the list again on each later activation.
 */
using System.Collections.Generic;
using UnityEngine;
public class EnchantCharacterList : MonoBehaviour
{
	public static string UPDATE_SELECT = "UPDATE_SELECT";
	
	public GameObject prefab;
	
	private bool isStarted_;
	
	private UIGrid grid_;
	private bool isSortByLevel_ = true;
	
	private List<CharacterData> dataList_ = new List<CharacterData>();

	private void Awake()
	{
		grid_ = GetComponent<UIGrid>();
		grid_.usePrefabPool = true;
		// Pre-creates 50 pooled slot instances; ResetList resets the pool and draws from it on
		// each rebuild.
		PrefabPool.Create(prefab, 50);
	}
	// Use this for initialization
	void Start ()
	{
		isStarted_ = true;

		SingletonMono<EventManager>.Instance.addEventListener(CustomEventObj.UI_ENCHANT_RESULT, gameObject, "UpdateList");
		SingletonMono<EventManager>.Instance.addEventListener(UPDATE_SELECT, gameObject, "UpdateListSelectSlot");
		
		ResetList();
	}
	
	private void OnEnable()
	{
		// Start already builds the list and registers the listeners, so the first enable, which
		// Unity runs before Start, is skipped.
		if(isStarted_ == false)
		{
			return;
		}
		
		// Selected source slots are kept only when returning from the Shop or History scene.
		if(LobbySceneBase.IsPrevScene(LobbyScene.Shop) == false && LobbySceneBase.IsPrevScene(LobbyScene.History) == false)
		{
			EnchantMain.instance.sourceCharacterSlots.RemoveAllCharacterSlot();
		}
		
		ResetList();
	}
	
	private void OnDisable()
	{
		grid_.Clear();
	}
	
	public void ResetList()
	{
		grid_.ClearImmediate();
		dataList_.Clear();
		PrefabPool.Reset(prefab);
		
		foreach(CharacterData data in FriendManager.instance.myData.character_list)
		{
			if(true == this.IsEnchantableCharacter(data))
			{
				dataList_.Add(data);
			}
		}
		
		if(isSortByLevel_ == true)
		{
			// This resolves to the static two-argument SortByLevel comparison, not the bool
			// overload below.
			dataList_.Sort(SortByLevel);
		} 
		else
		{
			dataList_.Sort(SortByGrade);
		}
		
		if(FriendManager.instance.IsTutorialPlaying(TUTORIAL_STEP.ENCHANT) == true)
		{
			CharacterData tutorialData = new CharacterData();
			tutorialData.character = CharacterId.TutorialEnchant;
			tutorialData.level = 1;
			tutorialData.enchant_lv = 0;
			dataList_.Insert(0, tutorialData);
		}
		
		if(FriendManager.instance.IsTutorialPlaying(TUTORIAL_STEP.EVOLVE) == true)
		{
			CharacterData tutorialData = new CharacterData();
			tutorialData.character = CharacterId.TutorialEvolve;
			tutorialData.level = 1;
			tutorialData.enchant_lv = 0;
			// This is inserted after the enchant placeholder, so if both tutorials are playing,
			// the evolve one ends up at index 0.
			dataList_.Insert(0, tutorialData);
		}

		
		for(int i = 0; i < dataList_.Count; i++)
		{
			GameObject obj = PrefabPool.Get(prefab);
			CommonUtil.ChangeLayer(obj, gameObject.layer);
			obj.transform.parent = this.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			
			CharacterListSlot slot = obj.GetComponent<CharacterListSlot>();
			slot.SetData(dataList_[i]);
		}
		
		grid_.Reposition();
		
		UIDraggablePanel panel = NGUITools.FindInParents<UIDraggablePanel>(this.gameObject);
		panel.ResetPosition();
	}
	
	private void UpdateListSelectSlot(CustomEventObj evt)
	{
		CharacterListSlot[] slotArr = grid_.GetComponentsInChildren<CharacterListSlot>(true);
		
		foreach(CharacterListSlot slot in slotArr)
		{
			slot.UpdateUI();
		}
	}
	
	private void UpdateList(CustomEventObj evt)
	{
		if(evt.arguments.Contains("m_csn") == false)
		{
			return;
		}
		
		int csn = (int)evt.arguments["m_csn"];
		
		int activeChildCnt = 0;
		CharacterListSlot[] slotArr = grid_.GetComponentsInChildren<CharacterListSlot>(true);
		CharacterListSlot targetSlot = null;
		
		foreach(CharacterListSlot slot in slotArr)
		{
			if(csn == slot.Data.csn)
			{
				targetSlot = slot;
			}
			
			
			// Active slots are counted before the target is removed, so the count includes it. For
			// example, 7 active slots leave 6 shown with no rebuild, while 6 active slots trigger
			// ResetList.
			if(slot.gameObject.activeSelf == true)
			{
				++activeChildCnt;				
			}
		}
		
		if(null != targetSlot)
		{
			grid_.DeleteItem(targetSlot.gameObject, false);
			PrefabPool.Collect(prefab, targetSlot.gameObject);			
		}
		
		if(activeChildCnt <= 6)
		{
			ResetList();
		}
	}
	
	private bool IsEnchantableCharacter(CharacterData data)
	{
		// A character whose csn matches the player's main, second or third slot is never offered.
		if(this.IsUsingCharacter(data) == true)
		{
			return false;
		}
		
		if(EnchantMain.instance.mode == EnchantMain.ENCHANT_MODE.ENCHANT)
		{
			// Enchant mode accepts any other character whose grade is not above the target's.
			if(data.csn != EnchantMain.instance.TargetCharacterData.csn && data.grade <= EnchantMain.instance.TargetCharacterData.grade)
			{
				return true;
			}
		}
		else if(EnchantMain.instance.mode == EnchantMain.ENCHANT_MODE.EVOLVE)
		{
			if(IsUsingCharacter(EnchantMain.instance.TargetCharacterData) == true)
			{
				return false;
			}
			
			// Evolve mode needs the target itself out of use and already at its max level and at
			// MAX_ENCHANT_LEVEL. The material must be a different character and must not exceed
			// the target's grade.
			if(data.csn != EnchantMain.instance.TargetCharacterData.csn && 
			   data.grade <= EnchantMain.instance.TargetCharacterData.grade && 
			   EnchantMain.instance.TargetCharacterData.level == CharacterDataManager.GetMaxLevel(EnchantMain.instance.TargetCharacterData.character) &&
			   EnchantMain.instance.TargetCharacterData.enchant_lv == CharacterDataManager.MAX_ENCHANT_LEVEL)
			{
				return true;
			}
		}
		else if(EnchantMain.instance.mode == EnchantMain.ENCHANT_MODE.MIX)
		{
			if(data.csn == EnchantMain.instance.TargetCharacterData.csn)
			{
				return false;				
			}
			if(EnchantMain.instance.TargetCharacterData.grade != data.grade)
			{
				return false;
			}
			// The material's level is compared against the max level of the target's character,
			// not the material's own.
			if(data.level < CharacterDataManager.GetMaxLevel(EnchantMain.instance.TargetCharacterData.character))
			{
				return false;
			}
			if(data.enchant_lv < CharacterDataManager.MAX_ENCHANT_LEVEL)
			{
				return false;
			}
						
			return true;
		}
		else
		{
			// Any other mode accepts a different character of exactly the target's grade.
			if(data.csn == EnchantMain.instance.TargetCharacterData.csn)
			{
				return false;				
			}
			if(EnchantMain.instance.TargetCharacterData.grade != data.grade)
			{
				return false;
			}
			
			return true;
		}
		
		return false;
	}
	
	private bool IsUsingCharacter(CharacterData data)
	{
		return (data.csn == FriendManager.instance.myData.csn
			|| data.csn == FriendManager.instance.myData.slot2csn
			|| data.csn == FriendManager.instance.myData.slot3csn
			);			
	}

	/// <summary>
	/// This toggle handler rebuilds only when the requested order differs from the current one.
	/// </summary>
	private void SortByLevel(bool isActive)
	{
		if(isSortByLevel_ != isActive)
		{
			isSortByLevel_ = isActive;
			this.ResetList();
		}
	}
	
	
	void TutorialEnchantOrMixReady()
	{
		// Takes the first list entry, which is a tutorial placeholder when one was inserted, and
		// dispatches it as a character click for the current scene.
		CharacterData data = dataList_[0];
		
		CustomEventObj evt = new CustomEventObj(CustomEventObj.UI_CLICK_CHARACTER);
		evt.arguments.Add("data", data);
		evt.arguments.Add("scene", LobbySceneBase.GetCurrentScene());
		SingletonMono<EventManager>.Instance.dispatchEvent(evt);
	}
	
	/// <summary>
	/// Orders by CharacterDataManager grade descending, then by level descending, then by name
	/// through string.Compare. For example, of two grade-5 characters at levels 30 and 20, the
	/// level-30 one comes first.
	/// </summary>
	public static int SortByGrade(CharacterData d1, CharacterData d2)
	{
		int grade1 = CharacterDataManager.GetCharacterGrade(d1.character);
		int grade2 = CharacterDataManager.GetCharacterGrade(d2.character);
		
		if(grade1 > grade2)
		{
			return -1;
		}
		else if(grade1 < grade2)
		{
			return 1;
		}
		
		if(d1.level > d2.level)
		{
			return -1;
		}
		else if(d1.level < d2.level)
		{
			return 1;
		}
		
		return string.Compare(CharacterDataManager.GetCharacterName(d1.character), CharacterDataManager.GetCharacterName(d2.character));
	}

	/// <summary>
	/// Uses the same keys as SortByGrade, but level takes priority over grade.
	/// </summary>
	public static int SortByLevel(CharacterData d1, CharacterData d2)
	{
		int grade1 = CharacterDataManager.GetCharacterGrade(d1.character);
		int grade2 = CharacterDataManager.GetCharacterGrade(d2.character);
		
		if(d1.level > d2.level)
		{
			return -1;
		}
		else if(d1.level < d2.level)
		{
			return 1;
		}
		
		if(grade1 > grade2)
		{
			return -1;
		}
		else if(grade1 < grade2)
		{
			return 1;
		}
		
		return string.Compare(CharacterDataManager.GetCharacterName(d1.character), CharacterDataManager.GetCharacterName(d2.character));
	}
	
	public CharacterData GetCharacterSlot(int slot)
	{
		// Returns null for any index at or past the end of the list.
		if(dataList_.Count > slot)
		{
			return dataList_[slot];
		}

		return null;
	}	
}
