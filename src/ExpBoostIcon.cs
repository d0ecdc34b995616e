/*
 * On click, refreshes the exp boost timer and shows a tooltip with its remaining time formatted
 * into a localized description.
 */
using UnityEngine;

public class ExpBoostIcon : MonoBehaviour {
	void OnClick() {
		// timer update
		int time = TimerManager.instance.UpdateExpBoostTimer();
		
		// tooltip
		string description = string.Format( Localization.Localize("LOBBY25"), TimerManager.GetShortKoreanTimeString( time ) );
		TooltipUI.Show(Localization.Localize("LOBBY24"), description, transform.position.x, transform.position.y, 74.0f, TextAnchor.UpperLeft, 0.0f, 0.0f);
	}
}
