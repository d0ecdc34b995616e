/*
 * Builds a grid of pooled character slots from one of two character lists, chosen by whether the
 * current lobby scene is UserMonsterInfo. UpdateList clears the grid, resets the pool, sorts a
 * copy of the list and lays the slots out three per row. Characters in deck slots 1, 2 and 3 come
 * first, followed by level or grade order. The list is rebuilt at Start, on each later enable and
 * on party-changed events. A reposition event removes one slot object and returns it to the pool,
 * and the count label is refreshed after every rebuild or removal.
 */
using UnityEngine;
using System.Collections.Generic;


/** 캐릭터 목록
 */
public class MyCharacterList : MonoBehaviour
{
	public	GameObject	prefab;
	public	UILabel		countLabel;

	/// <summary>
	/// Unity calls OnEnable before Start, so this flag stops the first enable from building the
	/// list before Start has registered the listeners and built it itself.
	/// </summary>
	bool	isStarted_;
	UIGrid	grid_;
	public	bool	slotDragable = true;

	/// <summary>
	/// True sorts with the level comparer and false with the grade comparer; Reset sets it back to
	/// true but does not rebuild.
	/// </summary>
	bool	isSortByLevel_ = true;

	void Awake()
	{
		grid_ = GetComponent<UIGrid>();
		grid_.usePrefabPool = true;
		PrefabPool.Create(prefab, 50);
	}

	void Start()
	{
		SingletonMono<EventManager>.Instance.addEventListener(CustomEventObj.UI_REPOSITION_CHARACTERLIST, gameObject, "Reposition");
		SingletonMono<EventManager>.Instance.addEventListener(CustomEventObj.UI_PARTY_CHANGED, gameObject, "UpdateList");

		isStarted_ = true;

		UpdateList();
	}

	void OnEnable()
	{
		if (!isStarted_)
			return;

		UpdateList();
	}

	void OnDisable()
	{
		// Clearing on disable means the next enable rebuilds from the current data.
		grid_.Clear();
	}

	void OnBack()
	{
	}

	public void Reset()
	{
		isSortByLevel_ = true;
	}

	void UpdateList()
	{
		grid_.ClearImmediate();
		// The pool is reset before any Get so instances from the previous build can be handed out
		// again.
		PrefabPool.Reset(prefab);

		// Sorting this copy leaves the source character list in its own order.
		List<CharacterData> slotList = new List<CharacterData>();
		

		if (!LobbySceneBase.IsCurrentScene(LobbyScene.UserMonsterInfo)) {
			slotList.AddRange(FriendManager.instance.myData.character_list);
		}
		else {
			slotList.AddRange(UserInfoMain.instance.character_list);
		}

		if (isSortByLevel_)
			slotList.Sort(SortByLevel);
		else
			slotList.Sort(SortByGrade);

		for (int i = 0; i < slotList.Count; ++i) {
			GameObject go = PrefabPool.Get(prefab);

			CommonUtil.ChangeLayer(go, gameObject.layer);

			go.transform.parent = transform;
			// Column is i % 3 and row is i / 3; for example index 4 lands at column 1, row 1,
			// giving (114, -140).
			go.transform.localPosition = new Vector3((i % 3) * 114f, (i / 3) * -140f, 0);
			go.transform.localScale = Vector3.one;

			MyCharacterSlot slot = go.GetComponent<MyCharacterSlot>();
			slot.isDragable = slotDragable;
			slot.SetData(slotList[i]);
		}

		// Asks the grid to lay out its children again on its next update.
		grid_.repositionNow = true;
		UIDraggablePanel panel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		panel.ResetPosition(); // 드래그 패널의 상태 초기

		UpdateCount();
	}

	void Reposition(CustomEventObj evt)
	{
		// The "objectToDelete" argument is the slot's own GameObject, sent by MyCharacterSlot when
		// its character is sold.
		GameObject go = (GameObject)evt.arguments["objectToDelete"];
		grid_.DeleteItem(go, false);
		PrefabPool.Collect(prefab, go);

		UpdateCount();
	}

	void UpdateCount()
	{
		if (null != countLabel) {
			// The LOBBY16 format receives the current character count and the maximum.
			countLabel.text = string.Format(Localization.Localize("LOBBY16"), GetCharacterCount(), CommonUtil.MaxCharacterCount);
		}
	}

	int GetCharacterCount()
	{
		if (!LobbySceneBase.IsCurrentScene(LobbyScene.UserMonsterInfo)) {
			return FriendManager.instance.myData.character_list.Count;
		}
		else {
			return UserInfoMain.instance.character_list.Count;
		}
	}

	/// <summary>
	/// Handler for the sort toggle that shares its name with the comparer; it rebuilds only when
	/// the requested order actually changes.
	/// </summary>
	void SortByLevel(bool isActive)
	{
		if (isSortByLevel_ == isActive)
			return;

		isSortByLevel_ = isActive;
		UpdateList();
	}

	/// <summary>
	/// Returns 1, 2 or 3 for the deck slot holding this csn, or 0 when it is not in use.
	/// </summary>
	static int GetUsingSlot(int csn)
	{
		if (!LobbySceneBase.IsCurrentScene(LobbyScene.UserMonsterInfo)) {
			if (csn == FriendManager.instance.myData.csn)
				return 1;
			else if (csn == FriendManager.instance.myData.slot2csn)
				return 2;
			else if (csn == FriendManager.instance.myData.slot3csn)
				return 3;

			return 0;
		}
		else {
			return UserInfoMain.instance.GetUsingSlot(csn);
		}
	}

	/// <summary>
	/// Orders slot 1, then 2, then 3, then unused; then higher grade, higher level and finally name
	/// ascending. For example, A (unused) against B (slot 2) reaches the usingSlot2 == 2 test and
	/// returns 1, so B sorts first.
	/// </summary>
	public static int SortByGrade(CharacterData d1, CharacterData d2)
	{
		int usingSlot1 = GetUsingSlot(d1.csn);
		int usingSlot2 = GetUsingSlot(d2.csn);
		if (usingSlot1 != usingSlot2) {
			if (usingSlot1 == 1)
				return -1;
			else if (usingSlot2 == 1)
				return 1;
			else if (usingSlot1 == 2)
				return -1;
			else if (usingSlot2 == 2)
				return 1;
			else if (usingSlot1 == 3)
				return -1;
			else if (usingSlot2 == 3)
				return 1;
		}

		int grade1 = CharacterDataManager.GetCharacterGrade(d1.character);
		int grade2 = CharacterDataManager.GetCharacterGrade(d2.character);

		if (grade1 > grade2)
			return -1;
		else if (grade1 < grade2)
			return 1;

		if (d1.level > d2.level)
			return -1;
		else if (d1.level < d2.level)
			return 1;

		return string.Compare(CharacterDataManager.GetCharacterName(d1.character), CharacterDataManager.GetCharacterName(d2.character));
	}

	/// <summary>
	/// Same deck-slot ordering as SortByGrade, but level is compared before grade.
	/// </summary>
	public static int SortByLevel(CharacterData d1, CharacterData d2)
	{
		int usingSlot1 = GetUsingSlot(d1.csn);
		int usingSlot2 = GetUsingSlot(d2.csn);
		if (usingSlot1 != usingSlot2) {
			if (usingSlot1 == 1)
				return -1;
			else if (usingSlot2 == 1)
				return 1;
			else if (usingSlot1 == 2)
				return -1;
			else if (usingSlot2 == 2)
				return 1;
			else if (usingSlot1 == 3)
				return -1;
			else if (usingSlot2 == 3)
				return 1;
		}

		int grade1 = CharacterDataManager.GetCharacterGrade(d1.character);
		int grade2 = CharacterDataManager.GetCharacterGrade(d2.character);

		if (d1.level > d2.level)
			return -1;
		else if (d1.level < d2.level)
			return 1;

		if (grade1 > grade2)
			return -1;
		else if (grade1 < grade2)
			return 1;

		return string.Compare(CharacterDataManager.GetCharacterName(d1.character), CharacterDataManager.GetCharacterName(d2.character));
	}
}
