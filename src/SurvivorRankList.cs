/*
 * Wraps a grid that shows the rank list. The main screen sends it data, scroll positions and clear
 * requests by message. Each frame it checks how far the panel has been dragged and asks the main
 * object for the previous or next page.
 */
using UnityEngine;
using System.Collections.Generic;

public class SurvivorRankList : MonoBehaviour {
	public GameObject prefab;
	public GameObject main;

	private UIPanel panel_;
	private float initialY_;
	private UICustomGrid grid_;
	
	private void Awake() {
		grid_ = GetComponent<UICustomGrid>();
	}
	
	private void Start() {
		panel_ = NGUITools.FindInParents<UIPanel>(gameObject);
		// The starting panel y is recorded once, and drag distance is measured from it.
		initialY_ = panel_.transform.localPosition.y;
	}
	
	private void Update() {
		if (null == grid_) {
			return;
		}
		
		int count = grid_.GetItemCount();
		if (count == 0) return;
		
		// Dragging 80 or more below the start requests the previous page. For the next page, 50
		// rows need the panel at initialY_ + 66*50 - 282 + 80 = initialY_ + 3098 or beyond. The
		// main object refuses requests while one is pending, so firing every frame does not stack
		// them.
		if(initialY_ - 80 >= panel_.transform.localPosition.y) {
			main.SendMessage("SendRequestPrevPage", SendMessageOptions.DontRequireReceiver);
		} else if ((initialY_ + 66 * count - 282 + 80) <= panel_.transform.localPosition.y) {
			// A page shorter than 50 rows never asks for more.
			if (count < 50) return;
			main.SendMessage("SendRequestNextPage", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	private void UpdateList(List<object> rankList) {
		// An empty list is ignored, so the rows already shown stay in place.
		if (0 == rankList.Count) return;
		
		grid_.SetDataList(prefab, rankList);
		grid_.repositionNow = true;
	}

	// main에서호출 0.0~1.0
	private void ScrollTo(float delta) {
		grid_.ScrollTo(delta);
	}

	private void ClearList() {
		grid_.Clear();
	}
}
