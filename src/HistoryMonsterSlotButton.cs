/*
 * Forwards NGUI input from the clickable child object. Clicks go to the direct parent, while
 * press, drag and scroll go three levels up, so dragging over an icon still reaches whatever
 * handles scrolling there. DontRequireReceiver avoids errors when no handler exists.
 */
using UnityEngine;

// 実際にクリック・ドラッグされるのは、このオブジェクトになるので、そこから
// 親に通知する
public class HistoryMonsterSlotButton : MonoBehaviour 
{
	void OnClick()
	{
		transform.parent.SendMessage( "OnClick", SendMessageOptions.DontRequireReceiver );
	}

	void OnPress( bool pressed )
	{
		transform.parent.parent.parent.SendMessage( "OnPress", pressed, SendMessageOptions.DontRequireReceiver );
	}

	void OnDrag( Vector2 delta )
	{
		transform.parent.parent.parent.SendMessage( "OnDrag", delta, SendMessageOptions.DontRequireReceiver );
	}

	void OnScroll( float delta )
	{
		transform.parent.parent.parent.SendMessage( "OnScroll", delta, SendMessageOptions.DontRequireReceiver );
	}
}
