/*
 * Hero detail view opened from chat; it reuses MyCharacterInfo but takes stats from hero, level
 * and enchant level alone, and resets its view when closed or disabled.
 */
using UnityEngine;

public class ChatCharacterInfo : MyCharacterInfo
{
	protected override void Start()
	{
		base.Start();
	}

	void ClickCharacter(CustomEventObj evt)
	{
		data = (CharacterData)evt.arguments [("data")];
		UpdateUI();
	}

	/// <summary>
	/// This empty override keeps the base class's per-frame work from running.
	/// </summary>
	protected override void Update()
	{
	}

	protected override void UpdateStatus()
	{
		sStatusData status = CharacterDataManager.GetStatusData(-1, data_.character, data_.level, CharacterType.Player, false);
		// Base stats for the hero at its level get the enchant bonus applied in place through ref
		// before they are shown.
		CharacterDataManager.ApplyEnchantStatus(data_.enchant_lv, ref status);

		hpLabel.text =	status.hp.ToString();
		atkLabel.text =	status.atk.ToString();
		defLabel.text =	status.def.ToString();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		data = null;
		characterView.LoadCharacter(1, 0, false);
	}

	void OnClickClose()
	{
		ChatUI.instance.HideCharacterInfo();
		characterView.LoadCharacter(1, 0, false);
	}
}
