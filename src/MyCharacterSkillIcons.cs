/*
 * Rebuilds a character's skill icons: clears the children, reads the first SkillManager in the
 * character prefab, and adds an icon for each skill whose aniName contains "skill" and that has an
 * icon. Icons are laid out in rows. Icon clicks come back as OnClick and open a tooltip.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Handles icon alignment AND clicks for the various skills in the
/// detailed character view
/// </summary>
public class MyCharacterSkillIcons : MonoBehaviour {
	public int offset = 39;
	public int maxLineCount;
	public int textureSize;
	public TextAnchor alignment = TextAnchor.UpperRight;
	public GameObject prefab;

	int character_;
	int count_;
	
	void Start() {
		
	}

	/// <summary>
	/// Destroy is deferred to the end of the frame, so childCount doesn't shrink inside the loop
	/// and every child is reached.
	/// </summary>
	void Clear() {
		for (int index = 0; index < transform.childCount; index++) {
			Destroy(transform.GetChild(index).gameObject);
		}

		count_ = 0;
	}

	public void UpdateUI(int character) {
		Clear();
		character_ = character;
		
		GameObject obj = CharacterDataManager.GetCharacterPrefab(character);
		SkillManager[] skillManagers = obj.GetComponentsInChildren<SkillManager>(true);
		
		foreach (var skillData in skillManagers[0].skillList) {
			if (skillData.aniName.Contains("skill") == false) {
				continue;
			}
			if (null == skillData.skillIcon) {
				continue;
			}

			AddIcon(CommonUtil.GetNumberFromString(skillData.skillIcon.name));
		}
	}

	void AddIcon(int iconNumber) {
		float posX = 0F;
		float posY = 0F;

		// With maxLineCount 3 and offset 39, the fifth icon (count_ 4) goes to x = 39 and y = -39;
		// a maxLineCount of 0 or less keeps every icon on one row.
		if (maxLineCount <= 0) {
			posX = count_ * offset;
		}
		else {
			posX = (count_ % maxLineCount) * offset;
			posY = -(count_ / maxLineCount) * offset;
		}

		GameObject obj = (GameObject)GameObject.Instantiate(prefab);
		CommonUtil.ChangeLayer(obj, gameObject.layer);
		obj.transform.parent = transform;
		obj.transform.localPosition = new Vector3(posX, posY, -1F);
		obj.transform.localScale = Vector3.one;

		var skillIcon = obj.GetComponent<MyCharacterSkillIcon>();
		// Skill indexes passed to the icons start at 1.
		skillIcon.SetIcon(iconNumber, textureSize, count_+1);

		++count_;
	}
	
	void OnClick(KeyValuePair<Vector3, int> pair) {
		Vector3 pos = pair.Key;

		// The default of 74 matches the size MyCharacterSkillIcon uses when textureSize is 0.
		float boxColliderArea = 74F;
		if (textureSize > 0) {
			boxColliderArea = textureSize;
		}
		
		TooltipUI.Show(character_, pair.Value, pos.x, pos.y, boxColliderArea, alignment, 0F);
	}
}
