/*
 * Turns off the UIButton on the same object during Awake, if one is present.
 */
using UnityEngine;

public class UIDisableButton : MonoBehaviour
{
	void Awake() {
		UIButton btn = GetComponent<UIButton>();
		if(null != btn)
			btn.isEnabled = false;
	}
}
