/*
 * A click starts the level UI's fade-out and does nothing else here.
 */
using UnityEngine;

public class ClickMoveToLobby : MonoBehaviour {

	void OnClick()
	{
		LevelUIManager.instance.FadeOut();
	}
}
