/*
 * Places a drag proxy over a character slot and forwards the NGUI press and drag events it
 * receives to that slot.
 */
using UnityEngine;

public class CharacterDragUI : MonoBehaviour
{
    CharacterSlotBase targetSlot;

    public void SetDragSlot(CharacterSlotBase slot, Vector3 pos)
    {
        targetSlot = slot;

        gameObject.SetActive(true);
        transform.position = pos;
        
        // The z is set in local space, so the proxy sits 2 units nearer than the given position,
        // whatever its parent's scale.
        Vector3 temp = transform.localPosition;
        temp.z -= 2.0f;
        transform.localPosition = temp;
    }

    void OnPress(bool pressed)
    {
        // SetDragSlot must run first, because targetSlot is null until then.
        targetSlot.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
    }

    void OnDrag(Vector2 delta)
    {
        targetSlot.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
    }
}
