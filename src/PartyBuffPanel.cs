/*
 * Shows icons for applied party buffs in three groups: grade type, attack type and everything
 * else. A rebuild runs once after enable through update_, and directly on party-changed events.
 * Each rebuild first hides all icons and forgets the stored data. Each group keeps its last
 * applied buff, so its click handler can show a tooltip with the buff's name and effect lines.
 */
using UnityEngine;
using System.Collections.Generic;

public class PartyBuffPanel : MonoBehaviour
{
	public	UITexture[]	buff1Tex;
	public	UITexture[]	buff2Tex;
	public	UITexture[]	buff3Tex;

	bool	update_;

	sPartyBuffData data1_;
	sPartyBuffData data2_;
	sPartyBuffData data3_;

	void OnEnable()
	{
		update_ = true;
	}

	void Start()
	{
		SingletonMono<EventManager>.Instance.addEventListener(CustomEventObj.UI_PARTY_CHANGED, gameObject, "UpdateUI");
	}

	void Update()
	{
		if (update_) {
			UpdateUI();
			update_ = false;
		}
	}

	void UpdateUI()
	{
		Reset();

		List<sPartyBuffData> list = CharacterDataManager.GetPartyBuffDataList();
		foreach (sPartyBuffData data in list) {
			if (data.IsApplied()) {
				UpdateSlot(data);
			}
		}
	}

	void UpdateSlot(sPartyBuffData data)
	{
		UITexture[] texs;

		// When several applied buffs fall in the same group, the later one overwrites both the
		// stored data and the icons.
		if(data.IsGradeType()) {
			texs = buff1Tex;
			data1_ = data;
		}
		else if (data.IsAttackType()) {
			texs = buff2Tex;
			data2_ = data;
		}
		else {
			texs = buff3Tex;
			data3_ = data;
		}

		// Only the first three effect types get icons, so each texture array needs at least three
		// entries.
		LoadIcon(texs[0], data.type1);
		LoadIcon(texs[1], data.type2);
		LoadIcon(texs[2], data.type3);
	}

	void LoadIcon(UITexture tex, int type)
	{
		if (type > 0) {
			// The path is built from the type number; for example, type 7 loads
			// "ui/partyBuffIcons/7.png".
			tex.mainTexture = AssetBundleLoader.Load("ui/partyBuffIcons/" + type + ".png", typeof(Texture)) as Texture;
			tex.gameObject.SetActive(true);
		}
		else {
			tex.gameObject.SetActive(false);
		}
	}

	void Reset()
	{
		data1_ = null;
		data2_ = null;
		data3_ = null;

		foreach (UITexture t in buff1Tex) {
			t.gameObject.SetActive(false);
		}
		foreach (UITexture t in buff2Tex) {
			t.gameObject.SetActive(false);
		}
		foreach (UITexture t in buff3Tex) {
			t.gameObject.SetActive(false);
		}
	}

	void OnClick1()
	{
		// The data stays null when no applied buff fell in this group, so the click does nothing.
		if (data1_ == null)
			return;

		// The tooltip is anchored at the parent of the group's first icon.
		Vector2 pos = buff1Tex[0].transform.parent.position;
		TooltipUI.Show(Localization.Localize(data1_.name), GetDesc(data1_), pos.x, pos.y, 0.0f, TextAnchor.UpperLeft, 0, 0);
	}

	void OnClick2()
	{
		if (data2_ == null)
			return;

		Vector2 pos = buff2Tex[0].transform.parent.position;
		TooltipUI.Show(Localization.Localize(data2_.name), GetDesc(data2_), pos.x, pos.y, 0.0f, TextAnchor.UpperLeft, 0, 0);
	}

	void OnClick3()
	{
		if (data3_ == null)
			return;

		Vector2 pos = buff3Tex[0].transform.parent.position;
		TooltipUI.Show(Localization.Localize(data3_.name), GetDesc(data3_), pos.x, pos.y, 0.0f, TextAnchor.UpperLeft, 0, 0);
	}

	string GetDesc(sPartyBuffData data)
	{
		// The first line is always formatted; lines for types 2 and 3 are added only when those
		// types are positive, and type 4 is not included.
		string desc = string.Format(Localization.Localize("EQUIPABIL" + data.type1), data.value1);
		if (data.type2 > 0) {
			desc = desc + "\n" + string.Format(Localization.Localize("EQUIPABIL" + data.type2), data.value2);
		}
		if (data.type3 > 0) {
			desc = desc + "\n" + string.Format(Localization.Localize("EQUIPABIL" + data.type3), data.value3);
		}
		return desc;
	}
}
