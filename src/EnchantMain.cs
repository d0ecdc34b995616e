using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Main of the lobby's enchant section: holds the mode and target chosen in ManageCharacterList and
/// the chosen source slots, sends the request for the mode and hands the reply to the result panel.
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

	/// <summary>
	/// Sends e.g. "evolve?csn=12&m_csn=34,56": the target and the chosen sources in slot order.
	/// </summary>
	private void SendEnchant()
	{
		List<string> sources = sourceCharacterSlots.SourceCharacterDataList.ConvertAll(data => data.csn.ToString());
		string send = requestPaths[(int)mode] + "?csn=" + TargetCharacterData.csn + "&m_csn=" + string.Join(",", sources.ToArray());
		WWWUtil.instance.Get(send, gameObject, "onSuccessEnchant", "LoadTitle", true, false);
	}

	private void onSuccessEnchant(string text)
	{
		resultPanel.SetData(text);
		resultPanel.gameObject.SetActive(true);
	}
}
