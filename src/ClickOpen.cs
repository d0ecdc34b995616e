/*
 * A click activates the GameObject of the assigned target camera.
 */
using UnityEngine;

public class ClickOpen : MonoBehaviour {

	public Camera targetCamera;

	void Awake()
	{
	}


	void OnClick()
	{
		NGUITools.SetActive(targetCamera.gameObject, true);
	}
}
