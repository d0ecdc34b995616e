/*
 * Shows only the icon whose array index equals the attack type's integer value.
 */
using UnityEngine;

public class UIAtkTypeIcons : MonoBehaviour {
	public UISprite[] icons;

	public AttackType attackType {
		set {
			for (int i = 0; i < icons.Length; i++) {
				icons[i].gameObject.SetActive(i == (int)value);
			}
		}
	}
}
