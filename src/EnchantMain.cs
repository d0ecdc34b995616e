using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Main of the lobby's enchant section: holds the mode and target chosen in ManageCharacterList and
/// the chosen source slots, fills them from the taps on characters, sends the request for the mode
/// and hands the reply to the result panel.
/// </summary>
public class EnchantMain : MonoBehaviour
{
	/// <summary>
	/// ManageCharacterList sets ENCHANT and EnchantResultPanel reads ENHANCE for the same job, so both
	/// names share one value.
	/// </summary>
	public enum ENCHANT_MODE
	{
		ENCHANT,
		ENHANCE = ENCHANT,
		EVOLVE,
		ULTIMATE_ENCHANT,
		MIX,
	}

	// Request path of each mode, by its value.
	private static readonly string[] requestPaths = { "enchant", "evolve", "ultimateenchant", "mix" };

	public static EnchantMain instance = null;

	public SourceCharacterSlotContainer sourceCharacterSlots;
	public EnchantResultPanel resultPanel;
	public EnhanceInfo enhanceInfo;
	public EvolveInfo evolveInfo;

	public ENCHANT_MODE mode;
	public CharacterData TargetCharacterData { get; set; }

	private void Awake()
	{
		instance = this;

		if (null != LobbySceneBase.instance)
		{
			LobbySceneBase.instance.enchantMain = gameObject;
		}
	}

	private void Start()
	{
		SingletonMono<EventManager>.Instance.addEventListener(CustomEventObj.UI_CLICK_CHARACTER, gameObject, "ClickCharacter");
	}

	/// <summary>
	/// The section opens on the target set by ManageCharacterList; the enhance and evolve panels show
	/// it in their modes.
	/// </summary>
	private void OnEnable()
	{
		if (mode == ENCHANT_MODE.ENCHANT)
		{
			enhanceInfo.SetData(TargetCharacterData);
		}
		else if (mode == ENCHANT_MODE.EVOLVE)
		{
			evolveInfo.SetData(TargetCharacterData);
		}
	}

	/// <summary>
	/// Heard only while the section is shown: a tap on a chosen character takes it out of the source
	/// slots, a tap on another one puts it in while a slot is free; the panel of the mode and the
	/// list's marks follow.
	/// </summary>
	private void ClickCharacter(CustomEventObj evt)
	{
		CharacterData data = (CharacterData)evt.arguments["data"];
		if (sourceCharacterSlots.IsSelectSlot(data))
		{
			sourceCharacterSlots.RemoveCharacterSlot(data);
			if (mode == ENCHANT_MODE.ENCHANT)
			{
				enhanceInfo.RemoveEnhanceSourceData(data);
			}
			else if (mode == ENCHANT_MODE.EVOLVE)
			{
				evolveInfo.RemoveEvolveSourceData(data);
			}
		}
		else if (!sourceCharacterSlots.isFullSlot())
		{
			sourceCharacterSlots.AddCharacterSlot(data);
			if (mode == ENCHANT_MODE.ENCHANT)
			{
				enhanceInfo.AddEnhanceSourceData(data);
			}
			else if (mode == ENCHANT_MODE.EVOLVE)
			{
				evolveInfo.AddEvolveSourceData(data);
			}
		}
		SingletonMono<EventManager>.Instance.dispatchEvent(new CustomEventObj(EnchantCharacterList.UPDATE_SELECT));
	}

	/// <summary>
	/// Sends e.g. "evolve?csn=12&m_csn=34,56": the target and the chosen sources in slot order. An
	/// enhance costing more coin than the player has offers the coin shop instead (not in the enchant
	/// tutorial, which shows the price as 0); an evolve is sent only when the target may evolve and
	/// the sources cover its cost.
	/// </summary>
	private void SendEnchant()
	{
		if (mode == ENCHANT_MODE.ENCHANT && FriendManager.instance.myData.coin < enhanceInfo.EnhancePrice && !FriendManager.instance.IsTutorialPlaying(TUTORIAL_STEP.ENCHANT))
		{
			// 코인이 부족합니다! 충전하기
			PopupUI.instance.ShowOkCancel(Localization.Localize("SHOP1"), gameObject, "MoveToCoinShop", string.Empty);
			return;
		}
		if (mode == ENCHANT_MODE.EVOLVE && (!evolveInfo.EvolveAble || !evolveInfo.IsFullCost))
		{
			return;
		}
		List<string> sources = sourceCharacterSlots.SourceCharacterDataList.ConvertAll(data => data.csn.ToString());
		string send = requestPaths[(int)mode] + "?csn=" + TargetCharacterData.csn + "&m_csn=" + string.Join(",", sources.ToArray());
		WWWUtil.instance.Get(send, gameObject, "onSuccessEnchant", "LoadTitle", true, false);
	}

	private void onSuccessEnchant(string text)
	{
		FriendManager.instance.myData.coin = new EnhanceSeverData(new JSONObject(text)).coin;
		resultPanel.SetData(text);
		resultPanel.gameObject.SetActive(true);
	}
}
