/*
 * Forwards input events from this object through SendMessage to a target, or to the parent when no
 * target is set. An optional event filter limits which event is forwarded, and an optional method
 * name renames only the click and activate messages.
 */
using UnityEngine;

public class ClickMessageToParent : MonoBehaviour {
	public GameObject targetObject;
	public string eventFunctionName = string.Empty;
	public string methodName = string.Empty;
	
	/// <summary>
	/// An empty filter lets every event through; otherwise only the named event passes.
	/// </summary>
	bool CheckEventFunctionName(string functionName) {
		if (eventFunctionName.Length == 0) return true;
		return eventFunctionName == functionName;
	}
	
	void OnClick() {
		if (!CheckEventFunctionName("OnClick")) return;
		
		if (methodName.Length == 0) {
			SendMessageToTarget("OnClick");
		} else {
			SendMessageToTarget(methodName);
		}
	}

	void OnActivate(bool isActive) {
		if (!CheckEventFunctionName("OnActivate")) return;
		
		if (methodName.Length == 0) {
			SendMessageToTarget("OnActivate", isActive);
		} else {
			SendMessageToTarget(methodName, isActive);
		}
	}

	void OnPress(bool pressed) {
		if (!CheckEventFunctionName("OnPress")) return;
		
		SendMessageToTarget("OnPress", pressed);
	}

	void OnDrag(Vector2 delta) {
		if (!CheckEventFunctionName("OnDrag")) return;

		SendMessageToTarget("OnDrag", delta);
	}
	
	void OnScroll(float delta) {
		if (!CheckEventFunctionName("OnScroll")) return;

		SendMessageToTarget("OnScroll", delta);
	}

	/// <summary>
	/// The value-less call runs only when value is null, since the bool, Vector2 and float
	/// arguments arrive boxed. DontRequireReceiver keeps a missing handler from raising an error.
	/// </summary>
	void SendMessageToTarget(string methodName, object value = null) {
		GameObject callbackObject = targetObject;
		if (null == callbackObject) {
			callbackObject = transform.parent.gameObject;
		}
		
		if (value == null) {
			callbackObject.SendMessage(methodName,
									   SendMessageOptions.DontRequireReceiver);
		} else {
			callbackObject.SendMessage(methodName,
									   value,
									   SendMessageOptions.DontRequireReceiver);
		}
	}
}
