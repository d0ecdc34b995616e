/*
 * Loads a skill icon texture by number and sizes the icon and its box collider. On click, it
 * reports its world position and skill index to the parent, where MyCharacterSkillIcons.OnClick
 * opens a tooltip.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Clickable skill icons in the detailed character view
/// </summary>
public class MyCharacterSkillIcon : MonoBehaviour {
	public UITexture texture;
	public BoxCollider btnCollider;

	int skillIndex_;
	
	void Start() {
		
	}

	public void SetIcon(int iconNumber, int textureSize, int skillIndex) {
		skillIndex_ = skillIndex;

		texture.pivot = UIWidget.Pivot.TopLeft;
		Texture tex = AssetBundleLoader.Load("ui/skillIcons/"+iconNumber+".png", typeof(Texture)) as Texture;
		texture.mainTexture = tex;

		// A textureSize of 0 falls back to 74. The collider centre sits at half the size, with a
		// negative y because the pivot is top-left; e.g. 74 gives (37, -37).
		if (textureSize == 0) {
			texture.transform.localScale = new Vector3(74F, 74F, 1.1F);
			texture.transform.localPosition = new Vector3(0F, 0F, -1F);
			
			btnCollider.center = new Vector3(37F, -37F, 0F);
			btnCollider.size = texture.transform.localScale;
		}
		else {
			texture.transform.localScale = new Vector3(textureSize, textureSize, 1.1F);
			texture.transform.localPosition = new Vector3(0F, 0F, -1F);
			
			btnCollider.center = new Vector3(textureSize*0.5F, -textureSize*0.5F, 0F);
			btnCollider.size = texture.transform.localScale;
		}
	}
	
	void OnClick() {
		transform.parent.SendMessage("OnClick", new KeyValuePair<Vector3, int>(transform.position, skillIndex_));
	}
}
