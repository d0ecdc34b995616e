/*
 * Sends the configured method with param to eventListener when the checkbox turns on, and relays
 * press, drag and scroll events to draggableListener when one is set.
 */
using UnityEngine;

public class UIActivateCheckBox : MonoBehaviour
{
	public GameObject eventListener;
	public UIDragPanelContents draggableListener;
	public string method;
	public int param;
	
	void OnActivate(bool isActivate)
	{
		if(isActivate)
		{
			// Only activation sends a message; deactivation is ignored, and a listener without the
			// method raises no error.
			eventListener.SendMessage(method, param, SendMessageOptions.DontRequireReceiver);
		}
		
	}
	
	void OnPress(bool pressed)
	{
		if(draggableListener != null )
			draggableListener.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
	}
	
	void OnDrag(Vector2 delta)
	{
		if( draggableListener != null )
			draggableListener.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver );
	}
	
	void OnScroll( float delta )
	{
		if( draggableListener != null )
			draggableListener.SendMessage("OnScroll", delta, SendMessageOptions.DontRequireReceiver );		
	}
}
