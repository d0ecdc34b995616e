/*
 * Opens the configuration UI singleton when this object is clicked.
 */
using UnityEngine;

public class ClickOpenConfig : MonoBehaviour {
	void OnClick()
	{
		ConfigUI.instance.Show();
	}
}
