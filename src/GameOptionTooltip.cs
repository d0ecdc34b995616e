/*
 * A click shows the OPTION text for this index, and press, drag and scroll are passed up so the
 * parent still gets them.
 */
using UnityEngine;

public class GameOptionTooltip : MonoBehaviour
{
	public int index;

	void Start()
	{
	}

	private void OnClick()
	{
		// Anchors 10 units below the parent, converted to world space through the grandparent.
		Vector3 pos = transform.parent.localPosition;
		pos.y -= 10f;
		pos = transform.parent.parent.TransformPoint( pos );
		TooltipUI.Show( Localization.Localize("OPTION" + index), string.Empty, pos.x, pos.y, 0f, TextAnchor.UpperLeft, 0f, 0f );
	}

	private void OnPress( bool pressed )
	{
		transform.parent.SendMessage( "OnPress", pressed, SendMessageOptions.DontRequireReceiver );
	}
	
	private void OnDrag( Vector2 delta )
	{
		transform.parent.SendMessage( "OnDrag", delta, SendMessageOptions.DontRequireReceiver );
	}
	
	private void OnScroll( float delta )
	{
		transform.parent.SendMessage( "OnScroll", delta, SendMessageOptions.DontRequireReceiver );
	}
}
