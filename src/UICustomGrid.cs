/*
 * Extends UIGrid into a recycling list. SetDataList keeps the data objects and creates up to ten
 * hidden slot instances from one prefab, plus hidden top and bottom marker slots. Every Update,
 * UpdateVisibility derives the visible index range from the parent panel's clip range and cell
 * size. It parks slots that fell out of range in a buffer and binds buffered slots to newly
 * visible indices by sending them "SetData" with their data object. firstIndex_ and lastIndex_
 * cache the bound range, so Clear, Reposition and Sort zero them to force a full rebind on the
 * next frame.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class UICustomGrid : UIGrid {
	
	GameObject prafab_;
	GameObject topMark_;
	GameObject bottomMark_;
	/// <summary>
	/// DeleteObject sets this so slots that stay visible get "SetData" again. It is cleared after
	/// the next UpdateVisibility that finds data, even when the range has not changed and no
	/// refresh happened.
	/// </summary>
	bool updateData_;
	List<object> objectList_ = new List<object>();
	/// <summary>
	/// Holds inactive slots waiting for reuse; PopSlot takes from the front and PushSlot appends.
	/// </summary>
	List<GameObject> objectBuffer_ = new List<GameObject>();
	/// <summary>
	/// Maps each data index to the slot currently showing it.
	/// </summary>
	Dictionary<int, GameObject> activeSlotTable_ = new Dictionary<int, GameObject>();

	
	void Start () {
	}
	
	private void ClearDataList() {
		if(null != topMark_)
			Destroy(topMark_);
		if(null != bottomMark_)
			Destroy (bottomMark_);
		
		objectList_.Clear();		
		for(int i = 0; i < objectBuffer_.Count; i++) {
			Destroy(objectBuffer_[i]);
		}
		objectBuffer_.Clear();
		
		Dictionary<int, GameObject>.Enumerator enumerator = activeSlotTable_.GetEnumerator();
		while(enumerator.MoveNext()) {
			Destroy(enumerator.Current.Value);
		}
		activeSlotTable_.Clear();	
	}

	public override void Clear() {
		firstIndex_ = lastIndex_ = 0;
		ClearDataList();
	}

	public void SetDataList(GameObject prefab, List<object> objectList) {
		ClearDataList();
		// An empty list leaves the grid cleared and keeps the previous prefab.
		if(objectList.Count == 0)
			return;
		
		prafab_ = prefab;
		objectList_.AddRange(objectList);
		
		//보일만큼 슬롯 객체를 생성한다
		for(int i = 0; i < Mathf.Min(objectList.Count, 10) ; i++) {
			objectBuffer_.Add(GetListSlot(prefab));			
		}
		
		//최상단 인식 마크	
		topMark_ = GetListSlot(prefab); 
		topMark_.name = "topMark";
		topMark_.SetActive(false);
		CommonUtil.SetLocalPositionX(topMark_, 0);
		CommonUtil.SetLocalPositionY(topMark_, 0);
		
		//최하단 인식 마크
		bottomMark_ = GetListSlot(prefab); 
		bottomMark_.name = "bottomMark";
		bottomMark_.SetActive(false);
		// The bottom marker sits at the last item's cell.
		SetSlotPosition(bottomMark_, objectList.Count-1);
		
		ResetScrollPosition();
	}
	
	public void AddObject(GameObject prefab) {
		// The new entry is null, and the visibility pass skips null entries. The slot made here
		// therefore stays where it is placed and is never recorded in activeSlotTable_ or the
		// buffer.
		objectList_.Add(null);

		GameObject obj = GetListSlot(prefab);
		obj.SetActive(true);
		SetSlotPosition(obj,objectList_.Count-1);

		if(null != bottomMark_) {
			SetSlotPosition(bottomMark_, objectList_.Count-1);
		}
		
		ResetScrollPosition();
	}
	
	
	
	private GameObject PopSlot() {
		GameObject ret;
		if(objectBuffer_.Count == 0)
		{
			ret = GetListSlot(prafab_) as GameObject;
		}
		else
		{
			ret = objectBuffer_[0];
			objectBuffer_.RemoveAt(0);
		}
		ret.SetActive(true);
		return ret;
	}
	
	private void PushSlot(GameObject obj) {
		// A parked slot is moved to cell 0 and deactivated before reuse.
		SetSlotPosition(obj, 0);
		obj.SetActive(false);
		objectBuffer_.Add(obj);
	}

	 
	protected override void Update() {
		if(repositionNow) {
			repositionNow = false;
			Reposition();
		}
		
		UpdateVisibility();
	}
	
	protected override void UpdateVisibility() {
		if(objectList_.Count == 0)
			return;
		
		UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
		if (panel != null) {
			
			//필요한 리스트 범위를 구한다
			int first, last;
			if (arrangement == Arrangement.Vertical) {

				// In vertical mode, first is the number of whole rows scrolled past. last adds the
				// rows that fit in the clip height plus 2 for partly visible ones. With clip y
				// -250, clip height 400 and cell height 100, first is 2 and last is 8, capped at
				// the item count.
				first = Mathf.Max(0, Mathf.FloorToInt(-panel.clipRange.y / cellHeight));
				last = Mathf.Min(first + Mathf.FloorToInt(panel.clipRange.w / cellHeight) + 2, objectList_.Count);
			}
			else {
				first = Mathf.Max(0, Mathf.FloorToInt(panel.clipRange.x / cellWidth));
				last = Mathf.Min(first + Mathf.FloorToInt(panel.clipRange.z / cellWidth) + 2, objectList_.Count);;
			}

			// Converts rows to item indices: with 3 per line, rows 2 to 8 become items 6 to 24,
			// each capped at the count.
			if(0 < maxPerLine) {
				first = Mathf.Min(first * maxPerLine,objectList_.Count);
				last = Mathf.Min(last * maxPerLine, objectList_.Count);
			}
			
			// Mirrors the range from the end: with 20 items, 0 to 6 becomes 14 to 20.
			if (reverseY) {
				int temp = first;
				first = objectList_.Count - last;
				last = objectList_.Count - temp;
			}

			//보이는 리스트 범위가 변경되었나 확인한다
			if (firstIndex_ != first || lastIndex_ != last) {
				//충돌 방지를 위해 사용이 안 되는 경우 먼저 해제한다
				for(int i = 0; i < objectList_.Count; i++) {
					if(null == objectList_[i])
						continue;
					if(i < first || i >= last) {
						if (activeSlotTable_.ContainsKey(i)) {
							GameObject obj = activeSlotTable_[i];
							activeSlotTable_.Remove(i);
							PushSlot(obj);
						}
					}
				}
				
				firstIndex_ = first;
				lastIndex_ = last;

				for(int i = firstIndex_; i < lastIndex_; i++) {
					if(null == objectList_[i])
						continue;
					if(!activeSlotTable_.ContainsKey(i)) {
						GameObject obj = PopSlot();
						activeSlotTable_.Add(i,obj);
						SetSlotPosition(obj, i);
						obj.SendMessage("SetData", objectList_[i] ,SendMessageOptions.DontRequireReceiver); 
					}
					else {
						// Slots that stayed in range are rebound only when updateData_ is set.
						if(updateData_) {
							GameObject obj = activeSlotTable_[i];
							SetSlotPosition(obj, i);
							obj.SendMessage("SetData", objectList_[i], SendMessageOptions.DontRequireReceiver); 
						}
					}
				}
			}
		}
		
		updateData_ = false;
	}
	
	public override void Reposition() {
		// Zeroing the cache makes the next UpdateVisibility treat the range as changed.
		firstIndex_ = lastIndex_ = 0;

		UpdateScroll();


		UIDraggablePanel draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (draggablePanel != null)
			draggablePanel.UpdateScrollbars(true);
	}
	
	
	void SetSlotPosition(GameObject obj, int i) {	
		
		Transform t = obj.transform;
		float z = t.localPosition.z;
		t.localPosition = GetSlotLocalPosition(i, z);
	}
	
	/// <summary>
	/// maxPerLine splits the index into a cell within the line and a line number. With 3 per line
	/// in vertical mode, index 7 maps to column 1 and row 2, giving (cellWidth, -2 × cellHeight).
	/// With maxPerLine 0, all items sit in one line.
	/// </summary>
	public Vector3 GetSlotLocalPosition(int i, float z = 0f) {
		int x = 0;
		if(0 != maxPerLine) {
			x = i % maxPerLine;
			i = i / maxPerLine;
		}
		return arrangement == Arrangement.Horizontal ? new Vector3(cellWidth * i, -cellHeight * x, z) : new Vector3(cellWidth * x, -cellHeight * i, z);
	}
	
	/// <summary>
	/// Each instance is parented to the grid at local zero with unit scale and starts inactive.
	/// </summary>
	GameObject GetListSlot(GameObject prefab) {
		GameObject obj = Instantiate(prefab) as GameObject;
		obj.transform.parent = gameObject.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
		obj.SetActive(false);
		return obj;

	}
	

	public override int GetItemCount() {
		return objectList_.Count;
	}
	
	
	/// <summary>
	/// Removes only the first entry equal by object.Equals. Its slot and every slot with a higher
	/// index are released because those indices shift down by one, and updateData_ makes the next
	/// pass rebind them.
	/// </summary>
	public void DeleteObject(object obj) {
		for(int i = 0; i < objectList_.Count ; i++) {
			if(object.Equals(objectList_[i], obj)) {
				objectList_.RemoveAt(i);
				if (activeSlotTable_.ContainsKey(i)) {
					GameObject slotObj = activeSlotTable_[i];
					activeSlotTable_.Remove(i);
					PushSlot(slotObj);
				}
				
				List<int> keyList = new List<int>();
				Dictionary<int, GameObject>.Enumerator enumerator = activeSlotTable_.GetEnumerator();
				while(enumerator.MoveNext()) {
					if(enumerator.Current.Key > i)
						keyList.Add(enumerator.Current.Key);
				}
				for(int j = 0; j < keyList.Count ; j++) {
					GameObject slotObj = activeSlotTable_[keyList[j]];
					activeSlotTable_.Remove(keyList[j]);
					PushSlot(slotObj);
				}
				break;
			}
		}
		ResetScroll();
		if(objectList_.Count == 0) {
			ClearDataList();
		}
		else {
			SetSlotPosition(bottomMark_.gameObject, objectList_.Count -1);
			updateData_ = true;
		}
	}
	
	public void Sort(System.Comparison<object> comparison) {
		// Releases every slot and zeroes the cache, so the next pass binds slots in the new order.
		objectList_.Sort(comparison);
		firstIndex_ = lastIndex_ = 0;

		Dictionary<int, GameObject>.Enumerator enumerator = activeSlotTable_.GetEnumerator();
		while(enumerator.MoveNext()) {
			PushSlot(enumerator.Current.Value);
		}
		activeSlotTable_.Clear();
		ScrollTo(0f);
	}

	/// <summary>
	/// Returns a slot only for an index currently bound to one; off-screen indices give null.
	/// </summary>
	public override GameObject GetItem(int idx) {
		if (idx < 0)
			return null;
		
		if (!activeSlotTable_.ContainsKey(idx))
			return null;
		
		return activeSlotTable_[idx];
	}

	/// <summary>
	/// Returns the data object, or null for an index outside the list.
	/// </summary>
	public object GetItemObject(int idx) {
		if (idx < 0)
			return null;
		
		if (objectList_.Count <= idx)
			return null;
		
		return objectList_[idx];
	}
}
