/*
 * Shows the character in one party slot and lets it be dragged after a hold. A press starts a
 * timer in Update. After half a second a copy of the slot follows the pointer, and
 * UI_SLOT_START_DRAG_CHARACTER is dispatched with the csn. Releasing removes the copy and
 * dispatches UI_SLOT_STOP_DRAG_CHARACTER with the touched target and this slot. A click otherwise
 * selects the slot on the parent MyPartyPanel.
 */
using UnityEngine;


public class TagCharacterSlot : CharacterSlotBase
{
    public GameObject baseSlotObject;
    public GameObject emptySlotObject;
    public GameObject selectSlotObject;
    public int slotIndex;
    public GameObject dragDim;
    public bool isDragable = true;
    private float mDragTimer;
    private bool isPressed = false;
    private bool isDragStart = false;
    private GameObject copySlot;


    //드래그 충분한 시간이 있어야 드래그 시작한다.
    private static float mDragStartTime = 0.5f;


    void Start()
    {
        SetLabelText(slotIndex.ToString());
    }

    void OnEnable()
    {
        UpdateUI();
    }

    protected override void UpdateUI()
    {
        // The slot's character is looked up again on each refresh. An empty slot shows the empty
        // object and skips the base refresh.
        data_ = FriendManager.instance.GetMyCharacterDataBySlotIndex(slotIndex);
        if (null == data_)
        {
            baseSlotObject.SetActive(false);
            emptySlotObject.SetActive(true);
        }
        else
        {
            baseSlotObject.SetActive(true);
            emptySlotObject.SetActive(false);

            base.UpdateUI();
        }
    }


    public bool IsSelected()
    {
        if (null != selectSlotObject)
        {
            return selectSlotObject.activeSelf;
        }

        return false;
    }

    public void Select(bool bSelect)
    {
        if (null != selectSlotObject)
        {
            selectSlotObject.SetActive(bSelect);
        }
    }

    // 클릭 시 호출될 함수.
    protected virtual void OnClick()
    {
        // Clicks are ignored while a drag is in progress.
        if (isDragStart)
        {
            return;
        }

        // The party panel is looked for on the parent first, then on the grandparent.
        MyPartyPanel manage_ = transform.parent.GetComponent<MyPartyPanel>();
        if (null == manage_)
        {
            manage_ = transform.parent.parent.GetComponent<MyPartyPanel>();
        }

        if (null != manage_)
        {
            manage_.SendMessage("SelectCharacterSlot", slotIndex);
        }
    }

    void Update()
    {
        // The timer only runs while a slot that allows dragging and holds a character is pressed,
        // and it stops counting once the drag starts.
        if (CheckDragable() && isPressed)
        {
            if (!isDragStart)
            {
                mDragTimer += Time.deltaTime;

                if (mDragTimer > mDragStartTime)
                {
                    isDragStart = true;
                    StartDragSlot();
                }
            }
        }
    }

    /// <summary>
    /// 선택 했을 때 드래그 되는 캐릭터 슬롯을 만든다.
    /// </summary>
    private void StartDragSlot()
    {
        // The copy is cloned from the filled slot view, parented to the camera for this layer and
        // reset to unit scale.
        copySlot = (GameObject)GameObject.Instantiate(baseSlotObject);
        copySlot.name = this.gameObject.name;
        copySlot.SetActive(true);
        copySlot.transform.parent = NGUITools.FindCameraForLayer(gameObject.layer).transform;
        copySlot.transform.localScale = Vector3.one;
        UpdateDragPosition();


        dragDim.SetActive(true);
        CustomEventObj evt = new CustomEventObj(CustomEventObj.UI_SLOT_START_DRAG_CHARACTER);
        evt.arguments.Add("csn", data_.csn);
        SingletonMono<EventManager>.Instance.dispatchEvent(evt);
    }

    private void StopDragSlot()
    {
        mDragTimer = 0;
        isDragStart = false;
        dragDim.SetActive(false);

        if (this.copySlot != null)
        {
            DestroyObject(this.copySlot);
        }
    }

    private void OnPress(bool pressed)
    {
        if (CheckDragable())
        {
            // A press only arms the timer. A drag ends only when a started drag is released.
            isPressed = pressed;
            if (!isPressed && isDragStart)
            {
                StopDragSlot();
                CustomEventObj evt = new CustomEventObj(CustomEventObj.UI_SLOT_STOP_DRAG_CHARACTER);


                if (null != UICamera.currentTouch && null != UICamera.currentTouch.current)
                {
                    // The target is the object under the touch at release, or null when there is
                    // none.
                    evt.arguments.Add("target", UICamera.currentTouch.current);
                }
                else
                {
                    evt.arguments.Add("target", null);
                }

                evt.arguments.Add("drag", this);
                SingletonMono<EventManager>.Instance.dispatchEvent(evt);
            }
        }
    }

    public void OnDrag(Vector2 delta)
    {
        if (isDragable)
        {
            // Before the drag starts, movement that stays on this slot resets the hold timer, so
            // the pointer must rest for the full half second. Moving off the slot cancels the
            // press.
            if (!isDragStart)
            {
                if (IsTouchOn())
                {
                    mDragTimer = 0;

                }
                else
                {
                    isPressed = false;
                    StopDragSlot();
                }
            }
            else
            {
                UpdateDragPosition();
            }
        }
    }

    private bool IsTouchOn()
    {
        GameObject obj = UICamera.currentTouch.current;

        //케릭터 슬롯이 아니라면.
        if (null == obj)
        {
            return false;
        }

        // Only a touch on a direct child of this slot counts as being on it.
        if (obj.transform.parent.gameObject == this.gameObject)
        {
            return true;
        }

        return false;
    }

    private void UpdateDragPosition()
    {
        if (copySlot != null)
        {
            Camera cam = NGUITools.FindInParents<Camera>(gameObject);
            Vector3 pos = cam.ScreenToWorldPoint(Input.mousePosition);
            // The copy's local z is set to -20 first. The pointer's world position then takes that
            // z, so only x and y follow the pointer.
            CommonUtil.SetLocalPositionZ(this.copySlot, -20);
            pos.z = this.copySlot.transform.position.z;
            this.copySlot.transform.position = pos;
        }
    }


    /// <summary>
    /// Dragging needs both the flag and a character in the slot.
    /// </summary>
    bool CheckDragable()
    {
        if (isDragable && data_ != null)
        {
            return true;
        }

        return false;
    }
}
