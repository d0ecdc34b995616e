/*
 * Checks the boxes at the stored music and effect indexes on start. A selection stores its index
 * minus one.
 */
using UnityEngine;

public class SoundOptionPanel : MonoBehaviour {
	public UICheckbox[] bgmBoxes;
	public UICheckbox[] sfxBoxes;
	
	void Start() {
		bgmBoxes[ConfigUI.bgm].isChecked = true;
		sfxBoxes[ConfigUI.sfx].isChecked = true;
	}
	
	void OnSelectBGM(int idx) {
		ConfigUI.bgm = idx - 1;
	}
	
	void OnSelectSFX(int idx) {
		ConfigUI.sfx = idx - 1;
	}
}
