/*
 * Lays out this object's child transforms in a grid of fixed-size cells and keeps only the part
 * inside a parent UIPanel's clip range active. Reposition runs only after Start has set mStarted;
 * earlier calls just raise repositionNow, which Update acts on later. With sorted set, the layout
 * reads the hierarchy each time; otherwise it works on childrenList_, which is filled from the
 * hierarchy on first use or by Add/AddFront. ScrollTo stores a fraction that UpdateScroll applies
 * at the end of the next Reposition, moving the draggable panel from the position
 * ResetScrollPosition recorded.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Very simple widget grid that allows physically dragging its contents. Use it as an alternative to UITable if you don't want
/// the contents to be sorted automatically and you want to be able to reposition some elements without resorting to scripting.
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("NGUI/Interaction/Grid")]
public class UIGrid : MonoBehaviour
{
	#region enum
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}
	#endregion

	#region public Variables
	public Arrangement arrangement = Arrangement.Horizontal;
	/// <summary>
	/// 最大出力数、0＝無制限
	/// </summary>
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow = false;
	public bool sorted = false;
	public bool hideInactive = true;
	public bool inactiveInvisible = true;
	public bool reverseY = false;
	[HideInInspector] public bool usePrefabPool = false;
	#endregion

	#region private Variables
	/// <summary>
	/// Half-open range [firstIndex_, lastIndex_) of childrenList_ entries last activated by
	/// UpdateVisibility; resetting both to 0 makes the next change check re-run the toggle pass.
	/// </summary>
	protected int firstIndex_ = 0;
	protected int lastIndex_ = 0;
	/// <summary>
	/// Item order for unsorted mode and for every index-based method (GetItem, MoveToFront,
	/// visibility ranges).
	/// </summary>
	private List<Transform> childrenList_ = new List<Transform>();
	private bool mStarted = false;
	/// <summary>
	/// A negative value means no scroll request is pending; any other value is clamped to 0..1 when
	/// applied.
	/// </summary>
	private float scrollTo_ = -1f;
	private Vector3 panelInitialPos_ = Vector3.zero;
	#endregion

	#region MonoBehavior Functions
	/// <summary>
	/// Layout runs first, then the panel is reset and its resulting position is stored as the base
	/// for later scroll requests.
	/// </summary>
	void Start()
	{
		mStarted = true;
		Reposition();
		ResetScrollPosition();
	}
	protected virtual void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}

		if (inactiveInvisible)
		{
			UpdateVisibility();
		}
	}
	#endregion

	#region const Functions
	/// <summary>
	/// Used only by the sorted branch of Reposition, ordering siblings by string.Compare on their
	/// names.
	/// </summary>
	static public int SortByName(Transform a, Transform b) { return string.Compare(a.name, b.name); }
	#endregion

	/// <summary>
	/// Reposition the contents of the grid. All children are enumerated and re-positioned.
	/// </summary>
	virtual public void Reposition()
	{
		// Called before Start: the request is kept in repositionNow and carried out by the first
		// Update after Start.
		if (!mStarted)
		{
			repositionNow = true;
			return;
		}

		// first index and last index are meaningless once repositioned
		firstIndex_ = lastIndex_ = 0;

		Transform t = transform;
		int x = 0;
		int y = 0;

		if (sorted)
		{
			List<Transform> list = new List<Transform>();

			// Gather a list of all children
			for (int i = 0; i < t.childCount; ++i)
			{
				Transform child = t.GetChild(i);
				if (!child)
				{
					continue;
				}
				if (hideInactive)
				{
					if (NGUITools.GetActive(child.gameObject))
					{
						list.Add(child);
					}
				}
				else
				{
					list.Add(child);
				}
			}
			list.Sort(SortByName);

			for (int i = 0, imax = list.Count; i < imax; ++i)
			{
				Transform child = list[i];
				if ((!NGUITools.GetActive(child.gameObject)) && hideInactive)
				{
					continue;
				}
				float depth = child.localPosition.z;
				// Horizontal fills rows left to right, Vertical fills columns downward; z is kept.
				// Example: maxPerLine 3, 5 children, 200x200 cells, Horizontal gives (0,0),
				// (200,0), (400,0), (0,-200), (200,-200).
				child.localPosition = (arrangement == Arrangement.Horizontal) ?
					new Vector3(cellWidth * x, -cellHeight * y, depth) :
					new Vector3(cellWidth * y, -cellHeight * x, depth);

				if (++x >= maxPerLine && maxPerLine > 0)
				{
					x = 0;
					++y;
				}
			}
		}
		else
		{
			// The list is built only while empty, so hierarchy children added later are not picked
			// up here unless added through Add or AddFront.
			if (childrenList_.Count == 0)
			{
				for (int i = 0; i < t.childCount; ++i)
				{
					Transform child = t.GetChild(i);
					if ((!NGUITools.GetActive(child.gameObject)) && hideInactive)
					{
						continue;
					}
					childrenList_.Add(child);
					if (inactiveInvisible)
					{
						// Children start hidden so that UpdateVisibility activates only those
						// inside the clip range.
						child.gameObject.SetActive(false);
					}
				}
			}

			//now childrenList_ has all children.

			float depth = 0f;
			float prev = 0f;
			if (reverseY)
			{
				UIPanel panel_ = NGUITools.FindInParents<UIPanel>(gameObject);
				// Starting offset for reverseY: if the items span at least the clip height, the
				// first item goes (count-1) cells below 4; e.g. 5 items of height 200 start at
				// -796 and the last lands at 4.
				if (panel_.clipRange.w <= (childrenList_.Count - 1) * cellHeight)
				{
					prev = -(childrenList_.Count - 1) * cellHeight + 4;
				}
				else
				{
					prev = -panel_.clipRange.y - panel_.clipRange.w + cellHeight + 4;//＋４しないと端ギリギリになる
				}
			}
			else
			{
				prev = 0f;
			}
			for (int ii = 0; ii < childrenList_.Count; )
			{
				Transform child = childrenList_[ii];

				// A destroyed child compares equal to null; it is dropped and ii stays put so the
				// shifted next entry is not skipped.
				if (null == child)
				{
					childrenList_.RemoveAt(ii);
					continue;
				}
				else
				{
					depth = child.localPosition.z;
					// Unsorted mode puts prev on the main axis and x on the cross axis, unlike the
					// sorted branch above.
					child.localPosition = (arrangement == Arrangement.Horizontal) ?
						new Vector3(prev, -cellHeight * x, depth) :
						new Vector3(cellWidth * x, prev, depth);

					// With no limit every item advances prev by one cell, giving a single line;
					// reverseY runs it in the opposite direction.
					if (maxPerLine == 0)
					{
						if (arrangement == Arrangement.Horizontal)
						{
							if (!reverseY)
							{
								prev += cellWidth;
							}
							else
							{
								prev -= cellWidth;
							}
						}
						else
						{
							if (!reverseY)
							{
								prev -= cellHeight;
							}
							else
							{
								prev += cellHeight;
							}
						}
					}
					else if (++x >= maxPerLine && maxPerLine > 0)
					{
						if (arrangement == Arrangement.Horizontal)
						{
							prev += reverseY ? -cellWidth : cellWidth;
						}
						else if (!reverseY)
						{
							prev -= cellHeight;
						}
						else
						{
							prev += cellHeight;
						}
						x = 0;
						++y;
					}
					++ii;
				}
			}
		}
		//scroll
		UpdateScroll();
		//draggable
		UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if ((drag != null))
		{
			drag.UpdateScrollbars(true);
			drag.UpdateShouldMove();
			drag.DisableSpring();
		}
	}

	protected virtual void UpdateVisibility()
	{
		if (childrenList_.Count == 0)
		{
			return;
		}
		UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
		if (panel != null)
		{
			int firstVisibleIndex;
			int lastVisibleIndex;
			if (arrangement == Arrangement.Vertical)
			{
				// Converts the clip offset to a first visible line and adds two lines of margin.
				// Example: clip.y -450, clip.w 600, cellHeight 200 gives lines [2, 7), capped at
				// the item count.
				firstVisibleIndex = Mathf.Max(0, Mathf.FloorToInt(-panel.clipRange.y / cellHeight));
				lastVisibleIndex = Mathf.Min(firstVisibleIndex + Mathf.FloorToInt(panel.clipRange.w / cellHeight) + 2, childrenList_.Count);
			}
			else
			{
				firstVisibleIndex = Mathf.Max(0, Mathf.FloorToInt(panel.clipRange.x / cellWidth));
				lastVisibleIndex = Mathf.Min(firstVisibleIndex + Mathf.FloorToInt(panel.clipRange.z / cellWidth) + 2, childrenList_.Count);
			}

			if (maxPerLine > 0)
			{
				// Line indexes become item indexes; with 3 per line, lines [2, 7) become items [6,
				// 21).
				firstVisibleIndex = Mathf.Min(firstVisibleIndex * maxPerLine, childrenList_.Count);
				lastVisibleIndex = Mathf.Min(lastVisibleIndex * maxPerLine, childrenList_.Count);
			}
			if (reverseY)
			{
				int tmp = firstVisibleIndex;
				// Mirrors the range for reverseY: with 20 items, [2, 7) becomes [13, 18).
				firstVisibleIndex = childrenList_.Count - lastVisibleIndex;
				lastVisibleIndex = childrenList_.Count - tmp;
			}
			// Work is done only when the range changes. OnVisible false is sent before
			// deactivation and true after activation, so the object is active for both messages.
			if (firstIndex_ != firstVisibleIndex || lastIndex_ != lastVisibleIndex)
			{
				for (int i = 0; i < childrenList_.Count; ++i)
				{
					if (childrenList_[i].gameObject.activeSelf)
					{
						if (i < firstVisibleIndex || i >= lastVisibleIndex)
						{
							childrenList_[i].gameObject.SendMessage("OnVisible", false, SendMessageOptions.DontRequireReceiver);
							childrenList_[i].gameObject.SetActive(false);
						}
					}
				}
				firstIndex_ = firstVisibleIndex;
				lastIndex_ = lastVisibleIndex;
				for (int i = firstIndex_; i < lastIndex_; ++i)
				{
					if (!childrenList_[i].gameObject.activeSelf)
					{
						childrenList_[i].gameObject.SetActive(true);
						childrenList_[i].gameObject.SendMessage("OnVisible", true, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
		}
	}

	/// <summary>
	/// Clear all grid
	/// </summary>
	virtual public void Clear()
	{
		// Destroy is deferred; with usePrefabPool nothing is destroyed, yet the list is still
		// emptied.
		for (int i = 0; i < childrenList_.Count; ++i)
		{
			DestroyChild(childrenList_[i].gameObject);
		}
		childrenList_.Clear();
		firstIndex_ = lastIndex_ = 0;
	}

	/// <summary>
	/// Clear direct children of UIGrid
	/// </summary>
	private void ClearChildren()
	{
		List<GameObject> remList = new List<GameObject>();
		// Children are collected first because destroying them while enumerating the transform
		// would change the collection being walked.
		foreach (Transform t in transform)
		{
			remList.Add(t.gameObject);
		}
		foreach (GameObject o in remList)
		{
			DestroyChildImmediate(o);
		}
	}
	public void ClearImmediate()
	{
		for (int i = 0; i < childrenList_.Count; ++i)
		{
			DestroyChildImmediate(childrenList_[i].gameObject);
		}
		childrenList_.Clear();
		firstIndex_ = lastIndex_ = 0;
		// Also removes hierarchy children that were never in childrenList_.
		ClearChildren();
	}

	protected void DestroyChild(GameObject child, bool Immediate = false)
	{
		if (!usePrefabPool)
		{
			if (Immediate)
			{
				Object.DestroyImmediate(child);
			}
			else
			{
				Object.Destroy(child);
			}
		}
	}

	protected void DestroyChildImmediate(GameObject child)
	{
		if (!usePrefabPool)
		{
			Object.DestroyImmediate(child);
		}
	}

	public void Sort(System.Comparison<Transform> comparison)
	{
		// Deactivating everything and zeroing the range lets the next UpdateVisibility reactivate
		// only what is visible in the new order; the reorder affects the unsorted layout only.
		firstIndex_ = lastIndex_ = 0;
		foreach (Transform trans in childrenList_)
		{
			trans.gameObject.SetActive(false);
		}
		childrenList_.Sort(comparison);
		repositionNow = true;
	}

	public GameObject Add(GameObject prefab)
	{
		// Parenting is done before setting local position and scale so those values are relative
		// to the grid. Nothing is repositioned; callers raise repositionNow or call Reposition.
		GameObject go = Instantiate(prefab) as GameObject;
		go.transform.parent = transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		childrenList_.Add(go.transform);
		return go;
	}
	public GameObject AddFront(GameObject prefab)
	{
		GameObject go = Instantiate(prefab) as GameObject;
		go.transform.parent = transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		// Inserting at 0 shifts every index, so the stored visible range no longer matches the
		// same objects.
		childrenList_.Insert(0, go.transform);
		return go;
	}

	public GameObject MoveToFront(int index)
	{
		// An index outside the list throws from List indexing.
		Transform target = childrenList_[index];
		childrenList_.RemoveAt(index);
		childrenList_.Insert(0, target);
		return target.gameObject;
	}

	/// <summary>
	/// Get item count of UIGrid
	/// </summary>
	virtual public int GetItemCount()
	{
		return childrenList_.Count;
	}

	public int GetActivatedItemCount()
	{
		int count = 0;
		for (int i = 0; i < childrenList_.Count; ++i)
		{
			// Counts objects whose own active flag is set, ignoring parents.
			if (childrenList_[i].gameObject.activeSelf)
			{
				count++;
			}
		}
		return count;
	}

	public void ScrollTo(float delta)
	{
		// delta is a fraction of the scrollable length, 0 at the start and 1 at the end.
		scrollTo_ = delta;
		repositionNow = true;	// this will force reposition
	}

	// reset scroll position to head of uigrid.
	public void ResetScroll()
	{
		// Re-requests the fraction currently shown by the clip, which takes effect after the next
		// reposition.
		ScrollTo(GetScrollDelta());
	}

	public void ResetScrollPosition()
	{
		UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (drag != null)
		{
			if (!reverseY)
			{
				drag.ResetPosition();
			}
			// Stored after any reset; UpdateScroll offsets the panel from this position.
			panelInitialPos_ = drag.transform.localPosition;
		}
	}

	public float GetScrollDelta()
	{
		UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (drag == null) return 0f;
		Vector4 clip = drag.panel.clipRange;

		if (arrangement == Arrangement.Vertical)
		{
			float diff;
			if (maxPerLine == 0)
			{
				// Content length along the scroll axis minus the clip size gives the scrollable
				// length. Example: 10 items of height 200 and clip.w 600 give 1400; clip.y -700
				// then returns 0.5. Content that fits returns 0.
				diff = GetItemCount() * cellHeight;
			}
			else
			{
				diff = Mathf.Ceil((float)GetItemCount() / (float)maxPerLine) * cellHeight;
			}
			diff -= clip.w;
			if (diff > 0f) return clip.y / -diff;
			else return 0f;
		}
		else
		{
			float diff;
			if (maxPerLine == 0)
			{
				diff = GetItemCount() * cellWidth;
			}
			else
			{
				diff = Mathf.Ceil((float)GetItemCount() / (float)maxPerLine) * cellWidth;
			}
			diff -= clip.z;
			if (diff > 0f)
			{
				return clip.x / -diff;
			}
			else return 0f;
		}
	}

	protected void UpdateScroll()
	{
		// 要求があればスクロール
		if (scrollTo_ < 0f)
			return;
		UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (drag == null) return;
		float delta = Mathf.Clamp01(scrollTo_);
		// The request is consumed here so it is applied once.
		scrollTo_ = -1f;
		Vector4 clip = drag.panel.clipRange;
		Vector3 pos = panelInitialPos_;

		int _count = 0;
		// Uses all items or only active ones depending on the panel's setting, while
		// GetScrollDelta always counts all items.
		if (drag.includeInactive)
		{
			_count = GetItemCount();
		}
		else
		{
			_count = GetActivatedItemCount();
		}
		if (arrangement == Arrangement.Vertical)
		{
			float diff;
			if (maxPerLine == 0)
			{
				diff = _count * cellHeight;
			}
			else
			{
				diff = Mathf.Ceil((float)_count / (float)maxPerLine) * cellHeight;
			}
			diff -= clip.w;
			if (diff > 0f)
			{
				// Example: delta 0.5 and scrollable length 1400 set clip.y to -700 and move the
				// panel up by 700 from its initial position, keeping the two offsets opposite.
				clip.y = delta * -diff;
			}
			else
			{
				clip.y = 0f;
			}
			pos.y += -clip.y;
		}
		else
		{
			float diff;
			if (maxPerLine == 0)
			{
				diff = _count * cellWidth;
			}
			else
			{
				diff = Mathf.Ceil((float)_count / (float)maxPerLine) * cellWidth;
			}
			diff -= clip.z;
			if (diff > 0f)
			{
				clip.x = delta * -diff;
			}
			else
			{
				clip.x = 0f;
			}
			pos.x += -clip.x;
		}
		drag.transform.localPosition = pos;
		drag.panel.clipRange = clip;
		drag.DisableSpring();
		drag.UpdateScrollbars(true);//needed for others DraggablePanel and UIScrollView.
	}

	virtual public GameObject GetItem(int idx)
	{
		// Out-of-range indexes return null instead of throwing.
		if (idx < 0)
		{
			return null;
		}
		if (childrenList_.Count <= idx)
		{
			return null;
		}
		return childrenList_[idx].gameObject;
	}

	public void DeleteItem(GameObject obj, bool Immediate = false)
	{
		for (int i = 0; i < childrenList_.Count; ++i)
		{
			// Only the first match is removed; the scroll is re-requested even when no item
			// matched.
			if (childrenList_[i].gameObject == obj)
			{
				DestroyChild(obj, Immediate);
				childrenList_.RemoveAt(i);
				break;
			}
		}
		ResetScroll();
	}
}
