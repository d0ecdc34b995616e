/*
 * Lays out the gauge's child sprites in a row, ordered by name. SetCount shows the first count
 * sprites and spaces them by the first sprite's x scale plus offset, aligned by the flags.
 * SetCharacter sets each sprite to the front or back sprite name by the character's current grade,
 * then shows as many sprites as the maximum grade.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIImageGauge : MonoBehaviour {
	public string frontSpriteName = "ico_6";
	public string backSpriteName = "ico_6gray";
	public bool copyBgRender = false;
	public bool rightAlign = false;
	public bool centerAlign = false;
	public bool leftAlign = false;
	public float offset = 0.0f;
	protected List<UISprite> enabledList_ = new List<UISprite>();
	protected List<UISprite> disabledList_ = null;

	void Awake() {
		Collect();
	}

	protected void Collect() {
		if (0 < enabledList_.Count)
			return;

		UISprite[] datas = GetComponentsInChildren<UISprite>(true);
		// String CompareTo orders names character by character, so "s10" sorts before "s2".
		System.Array.Sort(datas, (spr1, spr2) => { return spr1.name.CompareTo(spr2.name); });
		for (int i = 0; i < datas.Length; i++) {
			enabledList_.Add(datas[i]);
		}
	}

	public void SetCount(int count) {
		Collect();
		// Needs at least one child sprite. With width 20, offset 2 and count 3, x totals 66.
		// centerAlign starts the row at -23, placing sprites at -23, -1 and 21; rightAlign starts
		// at -66, leftAlign at 0, and no flag at 66.
		float deltaX = enabledList_[0].gameObject.transform.localScale.x;
		float x= 0;
		for(int i = 0; i < enabledList_.Count; i++) {
			if(i < count)
				x+=deltaX+offset;
		}
		if(centerAlign){
			x=(x/-2)+(deltaX/2);
		}else if(rightAlign){
			 x=-x;
		}else if(leftAlign){
			x = 0;
		}

		// Background copies from a previous call are destroyed and removed from the list
		// before new ones are added.
		if (copyBgRender) {
			if (null == disabledList_) {
				disabledList_ = new List<UISprite>();
			}
			else {
				for (int i = 0; i < disabledList_.Count; i++) {
					NGUITools.Destroy(disabledList_[i].gameObject);
				}
				disabledList_.Clear();
			}
		}

		for(int i = 0; i < enabledList_.Count; i++) {
			if(i < count)
			{
				enabledList_[i].gameObject.SetActive(true);
				enabledList_[i].gameObject.transform.localPosition = new Vector3(x, 0, 0);
				// Each shown sprite not already using the back sprite gets a back-sprite copy one
				// depth below, at the same position.
				if (copyBgRender && enabledList_[i].spriteName != backSpriteName) {
					UISprite sprite = NGUITools.AddWidget<UISprite>(gameObject);
					sprite.name = enabledList_[i].name + "_";
					sprite.atlas = enabledList_[i].atlas;
					sprite.depth = enabledList_[i].depth - 1;
					sprite.spriteName = backSpriteName;
					sprite.transform.localScale = enabledList_[i].transform.localScale;
					sprite.transform.localPosition = enabledList_[i].transform.localPosition;
					disabledList_.Add(sprite);
				}
			}
			else
			{
				enabledList_[i].gameObject.SetActive(false);
			}

			// x advances for hidden sprites too, but hidden sprites are never moved.
			x += deltaX+offset;
		}
	}

	public void SetCharacter(int character) {
		Collect();
		// Character 0 hides every sprite. At grade 2 of 5, two front and three back sprites are
		// shown.
		if (0 == character)  {
			SetCount(0);
			return;
		}

		int curGrade = CharacterDataManager.GetCharacterGrade(character);
		int maxGrade = CharacterDataManager.GetCharacterMaxGrade(character);

		for(int i = 0; i < enabledList_.Count; i++) {

			UISprite spr = enabledList_[i];
			if(i < curGrade) {
				spr.spriteName = frontSpriteName;
			}
			else {
				spr.spriteName = backSpriteName;
			}
		}

		SetCount(maxGrade);
	}
}
