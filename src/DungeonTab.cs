/*
 * A theme tab that stays hidden for theme 6 until hell is open. When activated it forwards its
 * theme to the listener as ClickTab and places a tooltip next to itself: locked tabs show a lock
 * message, and the open hero tab shows its own text. Any other open tab hides the tooltip.
 */
using UnityEngine;

public class DungeonTab : MonoBehaviour {
	public int themeIndex;
	public GameObject eventListener;
	public bool locked;

	void Start() {
		// Adventure, Hell Theme 개수 6개로 변경 및
		// stage 6(Hero)은 Open 된 경우에만 보임
		gameObject.SetActive(themeIndex != 6 || UnlockManager.isOpenHell() == true);
	}

	void OnActivate(bool isActivate) {

		if (isActivate) {
			eventListener.SendMessage("ClickTab", themeIndex, SendMessageOptions.DontRequireReceiver);

			Vector3 pos = transform.localPosition;
			TextAnchor anchor = TextAnchor.UpperCenter;

			// Tab 5 shifts the tooltip 30 units left; tabs 6 and up anchor it top-right and shift
			// it 62 units right.
			if (themeIndex == 5) {
				pos.x -= 30;
			} else if (themeIndex >= 6) {
				anchor = TextAnchor.UpperRight;

				pos.x += 62;
			}

			pos = transform.parent.TransformPoint(pos);
			if (locked) {
				if (themeIndex == 6 && UnlockManager.isOpenHell() == false)	{
					TooltipUI.Show(Localization.Localize("KB_LOBBY1"), string.Empty, pos.x, pos.y, 0f, anchor);
				} else {
					TooltipUI.Show(Localization.Localize("LOBBY33"), string.Empty, pos.x, pos.y, 0f, anchor);
				}
			} else {
				if (themeIndex == 6) {
					if (UnlockManager.isOpenHell() == true) {
						TooltipUI.Show(Localization.Localize("LOBBY37"), string.Empty, pos.x, pos.y, 0f, anchor);
					} else {
						TooltipUI.Show(Localization.Localize("KB_LOBBY1"), string.Empty, pos.x, pos.y, 0f, anchor);
					}
				} else {
					TooltipUI.Hide();
				}
			}
		}
	}
}
