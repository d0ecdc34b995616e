/*
 * Keeps a scrolling list of at most maxLines chat rows, adding new rows at the front and reusing
 * the row at the last index once the list is full. While the list is enabled, every other UICamera
 * has collision turned off so that only rootCamera takes input. The cameras it switched off are
 * turned back on when it is disabled. A new line scrolls the list to the end unless the list is
 * hidden or being dragged, and flag_ schedules a panel position fix two frames later.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChatList : MonoBehaviour
{
	public GameObject prefab;
	public int maxLines = 20;
	public UICamera rootCamera;
	UIGrid grid_;
	public UIPanel panel_;
	UIDraggablePanel drag_;

	bool isInit_ = false;	// First Chat
	/// <summary>
	/// Frames left until Update pins the panel position; 0 means nothing is pending.
	/// </summary>
	int flag_;

	List<UICamera> cameraList_ = new List<UICamera>();

	void Awake()
	{
		grid_ = GetComponent<UIGrid>();
		drag_ = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		panel_ = NGUITools.FindInParents<UIPanel> (gameObject);
	}

	void Start()
	{
		isInit_ = true;	// First Chat
	}

	void OnEnable()
	{
		EnableCollision( false);
		// First Chat
		if (isInit_) {
			grid_.ScrollTo( 1f);
			flag_ = 2;
		}
	}

	void OnDisable()
	{
		EnableCollision( true);
	}

	void Update()
	{
		if (flag_ <= 0)
			return;
		// Starting from 2, the first Update only counts down, and the second sets y to 456 minus
		// the clip range's y.
		if (--flag_ == 0) {
			Vector3 pos = panel_.cachedTransform.localPosition;
			pos.y = -panel_.clipRange.y + 456f;
			panel_.cachedTransform.localPosition = pos;
		}
	}

	public void Append(string openid, string msg)
	{
		GameObject child;
		if (grid_.GetItemCount() < maxLines) {
			child = grid_.AddFront(prefab);
		}
		else {
			// When full, the row at index maxLines - 1 is moved to the front and reused; with 20
			// lines that is the 20th row.
			child = grid_.MoveToFront(maxLines - 1);
			child.SetActive( true);
		}

		ChatListItem[] chatListItems = child.GetComponentsInChildren<ChatListItem>( true);	// true: include disabled

		foreach (var _chatListItem in chatListItems) {
			_chatListItem.SetMessage( openid, msg);
		}

		grid_.Reposition();
		// Scrolling is skipped while the list is hidden or being dragged, so a drag in progress
		// keeps its position.
		if (transform.parent.gameObject.activeSelf && !drag_.pressed) {
			grid_.ScrollTo( 1f);
			flag_ = 2;
		}
	}

	public void AppendSystem(string openid, string msg)
	{
		GameObject child;
		if (grid_.GetItemCount() < maxLines) {
			child = grid_.AddFront(prefab);
		}
		else {
			child = grid_.MoveToFront(maxLines - 1);
			child.SetActive( true);
		}

		ChatListItem[] chatListItems = child.GetComponentsInChildren<ChatListItem>( true);	// true: include disabled

		foreach (var _chatListItem in chatListItems) {
			_chatListItem.SetSystemMessage( openid, msg);
		}

		grid_.Reposition();

		// MyCharacterInfo 에 Chat Set 할 때 Item 이 겹치는 문제 때문에...
		if (transform.parent.gameObject.activeSelf && !drag_.pressed) {
			grid_.ScrollTo( 1f);
			flag_ = 2;
		}
	}

	private void EnableCollision(bool enable)
	{
		if (!enable) {
			// Only cameras that had collision on are recorded, so enabling later restores just
			// those.
			cameraList_.Clear();
			UICamera[] cameraArray = FindObjectsOfType(typeof(UICamera)) as UICamera[];
			
			foreach (UICamera cam in cameraArray) {
				if (cam == rootCamera)
					continue;

				if (cam.IsCollisionEnabled()) {
					cam.EnableCollision( false);
					cameraList_.Add(cam);
				}
			}
			rootCamera.EnableCollision( true);
		}
		else {
			foreach (UICamera cam in cameraList_) {
				if (null != cam)
					cam.EnableCollision( true);
			}
		}
	}
}
