/*
 * One character slot in the list. SetData stores the character and activates the object, while
 * drawing waits for UpdateUI, which runs on OnVisible or a matching level-up event. The isInit_
 * flag limits drawing to once per data assignment. Refresh chooses the label sprite and the new
 * and disabled markers according to the lobby scene. A sell event for this slot's csn becomes a
 * reposition event, so the list removes this object and returns it to the pool. On a draggable
 * slot, a press held past mDragStartTime spawns a copy that follows the pointer, and the release
 * dispatches stop-drag with the touched object.
 */
using UnityEngine;

/** 내 슬롯
 */
public class MyCharacterSlot : CharacterSlotBase
{
	static readonly string	LABEL_USING = "dravarex_enter";
	static readonly string	LABEL_USING_OTHER_DECK = "dravarex_enter2";
	static readonly string	LABEL_SELECTED = "dravarex_select";
	static readonly string	LABEL_MAXLV = "ribbon_level30";

	public UISprite		newSprite;
	public GameObject	disabledObject;

	/// <summary>
	/// Marks UpdateUI as done for the current data; SetData and level-up events clear it to force a
	/// redraw.
	/// </summary>
	public	bool		isInit_;

	UISprite labelSprite_;

	public	bool		isDragable;
	float mDragTimer;
	/// <summary>
	/// A press must last 0.5 seconds before a drag starts; the value is shared by all slots.
	/// </summary>
	static float mDragStartTime = 0.5f;
	bool isPressed;
	bool isDragStart;
	GameObject copySlot;

	public GameObject dragDim;

	protected override void Awake()
	{
		base.Awake();

		newSprite.gameObject.SetActive(false);
		disabledObject.SetActive(false);
		// The slot starts inactive, and SetData activates it once it has data.
		gameObject.SetActive(false);
	}

	void Start()
	{
		SingletonMono<EventManager>.Instance.addEventListener(CustomEventObj.UI_RANDOM_LEVELUP, gameObject, "UpdateLevel");
		SingletonMono<EventManager>.Instance.addEventListener(CustomEventObj.UI_SELL_CHARACTER, gameObject, "Destroy");
	}

	void OnEnable()
	{
		if (data_ == null)
			return;

		Refresh();
	}

	void Destroy(CustomEventObj evt)
	{
		// Every slot hears the sell event, but only the one whose csn matches asks the list to
		// remove it.
		if (data_ != null && (int)evt.arguments["csn"] == data_.csn) {
			CustomEventObj newEvt = new CustomEventObj(CustomEventObj.UI_REPOSITION_CHARACTERLIST);
			newEvt.arguments.Add("objectToDelete", gameObject);
			SingletonMono<EventManager>.Instance.dispatchEvent(newEvt);
		}
	}

	void Refresh()
	{
		if (data_ == null)
			return;

		if (null == labelSprite_) {
			// Looked up once and cached for later refreshes.
			labelSprite_ = labelObject.GetComponent<UISprite>();
		}

		// In the Enchant scene the selected sprite is shown active and the new marker is hidden.
		if (LobbySceneBase.IsCurrentScene(LobbyScene.Enchant)) {
			bool isUsing = true;
			if (isUsing) {
				SetLabelSprite(LABEL_SELECTED, isUsing);
			}
			else {
				if (CharacterDataManager.IsHistoryMaxLv(data_.character))
					SetLabelSprite(LABEL_MAXLV, true);
				else
					SetLabelSprite(LABEL_SELECTED, false);
			}
			newSprite.gameObject.SetActive(false);
		}
		else if (!LobbySceneBase.IsCurrentScene(LobbyScene.UserInfo)) {
			// In any scene other than UserInfo: a character in use gets the using label. Otherwise
			// it gets the max-level ribbon when its history is at max level, or the label is
			// hidden.
			bool isUsing = IsUsingCharacter();
			bool isDisabled = false;

			if (IsUsingCharacter()) {
				SetLabelSprite(LABEL_USING, isUsing);
			}
			else {
				isDisabled = IsDisabledCharacter();

				if (CharacterDataManager.IsHistoryMaxLv(data_.character))
					SetLabelSprite(LABEL_MAXLV, true);
				else
					SetLabelSprite(LABEL_USING, false);
			}

			disabledObject.SetActive(isDisabled);
			newSprite.gameObject.SetActive(data_.isNew);
		}
		else {
			SetLabelSprite(LABEL_USING, IsUsingCharacter());
			newSprite.gameObject.SetActive(false);
		}
	}

	void SetLabelSprite(string spriteName, bool activate)
	{
		CommonUtil.SetSprite(labelSprite_, spriteName, 1f);
		// The max-level ribbon sits at a different offset and depth than the other labels.
		if (spriteName == LABEL_MAXLV)
			labelSprite_.transform.localPosition = new Vector3(-80, 110, -5);
		else
			labelSprite_.transform.localPosition = new Vector3(-72, 104, -10);
		labelObject.SetActive(activate);
	}

	void UpdateLevel(CustomEventObj evt)
	{
		if (data_ != null && (int)evt.arguments["csn"] == data_.csn) {
			isInit_ = false;
			UpdateUI();
		}
	}

	public override void SetData(CharacterData data)
	{
		isInit_ = false;
		data_ = data;
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Drawing is deferred until the slot becomes visible.
	/// </summary>
	void OnVisible(bool visible)
	{
		if (visible)
			UpdateUI();
	}

	protected override void UpdateUI()
	{
		// Skips redrawing until SetData or a level-up event clears isInit_.
		if (isInit_)
			return;

		Refresh();
		base.UpdateUI();
		isInit_ = true;
	}
	private bool IsUsingCharacter()
	{
		if (null == data_)
			return false;

		// A character counts as in use when its csn matches any of the three deck slots.
		if (!LobbySceneBase.IsCurrentScene(LobbyScene.UserMonsterInfo)) {
			return (
				data_.csn == FriendManager.instance.myData.csn ||
				data_.csn == FriendManager.instance.myData.slot2csn ||
				data_.csn == FriendManager.instance.myData.slot3csn
			);
		}
		else {
			return UserInfoMain.instance.GetUsingSlot(data_.csn) != 0;
		}
	}

	private bool IsDisabledCharacter()
	{
		return false;
	}

	void Update()
	{
		// The hold timer advances only while the slot is pressed and no drag has started. For
		// example, holding still for just over 0.5 seconds starts the drag.
		if (isDragable) {
			if (isPressed) {
				if (!isDragStart) {
					mDragTimer += Time.deltaTime;

					if (mDragTimer > mDragStartTime) {
						isDragStart = true;
						StartDragSlot();
					}
				}
			}
		}
	}

	void StartDragSlot()
	{
		// Stops the scroll panel from moving while the copy is carried.
		GetComponent<UIDragPanelContents>().enabled = false;

		copySlot = (GameObject)Instantiate(gameObject);
		copySlot.name = gameObject.name;

		// The copy's collider is turned off so it does not catch touches itself.
		copySlot.collider.enabled = false;
		copySlot.SetActive(true);
		// Parenting the copy to the layer's camera takes it out of the scrolling grid.
		copySlot.transform.parent = NGUITools.FindCameraForLayer(gameObject.layer).transform;
		copySlot.transform.localScale = Vector3.one;

		UpdateDragPosition();

		dragDim.SetActive(true);

		CustomEventObj evt = new CustomEventObj(CustomEventObj.UI_SLOT_START_DRAG_CHARACTER);
		evt.arguments.Add("csn", data_.csn);
		SingletonMono<EventManager>.Instance.dispatchEvent(evt);
	}

	void StopDragSlot()
	{
		// Resets the timer and drag flag so the next press starts a new hold.
		mDragTimer = 0;
		isDragStart = false;

		GetComponent<UIDragPanelContents>().enabled = true;
		dragDim.SetActive(false);

		if (copySlot != null) {
			DestroyObject(copySlot);
		}
	}

	void OnClick()
	{
		// No click is handled while a drag copy is active.
		if (isDragStart)
			return;

		// Clearing the flag on the data hides the new marker on later refreshes as well.
		data.isNew = false;
		newSprite.gameObject.SetActive(false);

		CustomEventObj evt = new CustomEventObj(CustomEventObj.UI_CLICK_CHARACTER);
		evt.arguments.Add("data", data_);
		evt.arguments.Add("scene", LobbySceneBase.GetCurrentScene());
		SingletonMono<EventManager>.Instance.dispatchEvent(evt);
	}

	void OnPress(bool pressed)
	{
		if (isDragable) {
			isPressed = pressed;

			if (!isPressed) {
				if (isDragStart) {
					StopDragSlot();

					CustomEventObj evt = new CustomEventObj(CustomEventObj.UI_SLOT_STOP_DRAG_CHARACTER);

					// The target is the object under the touch when the pointer is released, or
					// null.
					if (UICamera.currentTouch != null && UICamera.currentTouch.current != null) {
						evt.arguments.Add("target", UICamera.currentTouch.current);
					}
					else {
						evt.arguments.Add("target", null);
					}

					SingletonMono<EventManager>.Instance.dispatchEvent(evt);
				}
			}
		}
	}

	public void OnDrag(Vector2 delta)
	{
		if (isDragable) {
			if (!isDragStart) {

				// While the pointer stays on this slot, movement restarts the hold timer; moving
				// off the slot cancels the pending drag.
				if (IsTouchOn()) {
					mDragTimer = 0;
				}
				else {
					isPressed = false;
					StopDragSlot();
				}
			}
			else {
				UpdateDragPosition();
			}
		}
	}

	bool IsTouchOn()
	{
		GameObject go = UICamera.currentTouch.current;

		if (null == go)
			return false;

		// The touched collider is expected to be a direct child of this slot.
		return (go.transform.parent.gameObject == gameObject);
	}

	void UpdateDragPosition()
	{
		if (copySlot != null) {
			Camera camera = NGUITools.FindInParents<Camera>(gameObject);
			Vector3 pos = camera.ScreenToWorldPoint(Input.mousePosition);

			// The local z is set to -15, then the copy's world z is kept, so only x and y follow
			// the pointer.
			CommonUtil.SetLocalPositionZ(copySlot, -15f);
			pos.z = copySlot.transform.position.z;
			copySlot.transform.position = pos;
		}
	}
}
