/*
 * Hides the assigned popup on click or when the back key is pressed.
 */
using UnityEngine;

public class ClickClosePopup : MonoBehaviour {
	
	public GameObject popup;
	
	void OnClick() {
		popup.SetActive(false);
	}
	
	void Update() {
		if(CommonUtil.IsBackKeyPressed(popup))
		{
			OnClick();	
		}
	}
}
