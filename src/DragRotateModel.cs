/*
 * Turns the lobby character in the given slot by each drag's horizontal delta, finding a view in
 * the scene if none is assigned.
 */
using UnityEngine;

public class DragRotateModel : MonoBehaviour {
	public LobbyCharacterView targetView;
	public int slot = 1;

	void Awake() {
		if( null == targetView ) {
			targetView = FindObjectOfType( typeof(LobbyCharacterView) ) as LobbyCharacterView;
		}
	}

	void OnDrag( Vector2 delta ) {
		targetView.RotateDelta( slot, delta.x );
	}
}
