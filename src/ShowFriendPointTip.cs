/*
 * Shows a localized friend point tooltip anchored 107 units right of and 20 below the parent's
 * position, converted into world space.
 */
using UnityEngine;

public class ShowFriendPointTip : MonoBehaviour {
	void OnClick() {
		// 약간 왼쪽 하단이 꼭지점이 되게..
		Vector3 pos = transform.parent.localPosition;
		pos.x += 107.0f;
		pos.y -= 20.0f;
		pos = transform.parent.parent.TransformPoint(pos);
		
		TooltipUI.Show( Localization.Localize("LOBBY29"), string.Empty, pos.x, pos.y, 0, TextAnchor.UpperRight, 3.0f, 0.0f);
	}
}
