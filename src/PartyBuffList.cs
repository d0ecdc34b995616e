/*
 * Rebuilds a grid of party buff entries at most once per frame through the update_ flag. The flag
 * is set on enable, on checkbox toggle, and on party change while filtering is on. While the
 * checkbox is checked, only applied buffs are listed.
 */
using UnityEngine;
using System.Collections.Generic;

public class PartyBuffList : MonoBehaviour
{
	public	GameObject		prefab;
	public	UICustomCheckbox	checkBox;

	bool	update_;

	void OnEnable()
	{
		update_ = true;
	}

	void Start()
	{
		SingletonMono<EventManager>.Instance.addEventListener(CustomEventObj.UI_PARTY_CHANGED, gameObject, "onChanged");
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
		GetComponent<UICustomGrid>().ClearImmediate();

		List<object> dataList = new List<object>();
		List<sPartyBuffData> list = CharacterDataManager.GetPartyBuffDataList();
		foreach (sPartyBuffData data in list) {
			if (checkBox.isChecked) {
				if (data.IsApplied()) {
					dataList.Add(data);
				}
			}
			else {
				dataList.Add(data);
			}
		}
		GetComponent<UICustomGrid>().SetDataList(prefab, dataList);
	}

	void OnActivate(bool isActive)
	{
		update_ = true;
	}

	void onChanged()
	{
		// Party changes mark the list for rebuild only while the applied-only filter is on.
		if (checkBox.isChecked)
			update_ = true;
	}
}
