/*
 * Activates the assigned popup when this object receives a click.
 */
using UnityEngine;

public class ClickOpenPopup : MonoBehaviour {

	public GameObject popup;

	void OnClick() {
		popup.SetActive (true);
	}
}
