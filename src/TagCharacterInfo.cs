/*
 * Shows the stats, experience and skills of the character chosen through UI_SELECT_CHARACTER_SLOT,
 * and hides the info panel while none is chosen. It also runs random level-up: a click asks for
 * confirmation with the cost, the request goes to the server, and the reply either opens the
 * level-up panel or reports an error. RequestRandomLevelUp and ShowLevelUpError are static, so
 * another screen can use them with its own receiver.
 */
using UnityEngine;

public class TagCharacterInfo : MonoBehaviour
{
	public UILabel				levelLabel;
	public UILabel				nameLabel;
	public UILabel				gradeLabel;
	public UILabel				enchantLabel;
	public UILabel				hpLabel;
	public UILabel				atkLabel;
	public UILabel				defLabel;
	public UISlider				expGauge;
	public UILabel				expLabel;
	public MyCharacterSkillIcons	skillIcons;
	
	public GameObject			infoSlot;
	public MyCharacterLevelUpPanel	levelUpPanel;

	private CharacterData		data_;
	
	void Start()
	{
        SingletonMono<EventManager>.Instance.addEventListener(CustomEventObj.UI_SELECT_CHARACTER_SLOT, gameObject, "SelectCharacter");
        SingletonMono<EventManager>.Instance.addEventListener(CustomEventObj.UI_UPDATE, gameObject, "UpdateUI");
	
		infoSlot.SetActive(false);
	}
	
	void OnDisable()
	{
		// Dropping the selection means a later UI_UPDATE keeps the panel hidden until a character
		// is chosen again.
		data_ = null;
		infoSlot.SetActive(false);
	}

	private void SelectCharacter(CustomEventObj evt)
	{
		data_ = (CharacterData)evt.arguments["data"];
		UpdateUI();
	}
	
	private void UpdateUI()
	{
		if (null == data_)
		{
			infoSlot.SetActive(false);
		}
		else
		{
			infoSlot.SetActive(true);
	
			CommonUtil.SetLevelText(levelLabel, data_.character, data_.level);
			nameLabel.text		= CharacterDataManager.GetCharacterName(data_.character);
            enchantLabel.text = Localization.Localize("PRIVETOR_COMMON_ENCHANT_LEVEL") + data_.enchant_lv;
            gradeLabel.text = Localization.LocalizeStatic("KB_COMMON114") + CharacterDataManager.GetCharacterGrade(data_.character);

			sStatusData status		= CharacterDataManager.GetStatusData(data_.csn, data_.character, data_.level, CharacterType.Player, false);
			hpLabel.text			= status.hp.ToString();
			atkLabel.text			= status.atk.ToString();
			defLabel.text			= status.def.ToString();
	
			// At max level the gauge is full. Otherwise it shows progress within the current
			// level. For level 3 with GetMaxExpByLevel(2) = 100, GetMaxExpByLevel(3) = 250 and exp
			// 175, the result is (175 - 100) / (250 - 100) = 0.5, shown as 50%.
			if (data_.level == CharacterDataManager.GetMaxLevel(data_.character))
			{
				expGauge.sliderValue = 1.0f;
                expLabel.text = Localization.Localize("PRIVETOR_COMMON_EXP_MAX");
			}
			else
			{
				int prevExp = 0;
				// At level 1, progress counts from zero experience.
				if (data_.level > 1)
				{
					prevExp = CharacterDataManager.GetMaxExpByLevel(data_.level-1);
				}
				int maxExp = CharacterDataManager.GetMaxExpByLevel(data_.level);
				float exp = (float)(data_.exp-prevExp)/(float)(maxExp-prevExp);
				expGauge.sliderValue = exp;
				expLabel.text		= Mathf.FloorToInt(exp*100f) + "%";
			}
	
			skillIcons.UpdateUI(data_.character);
		}
	}
	
	/**
	 *	레벨업 버튼 클릭.
	 */
	private void ClickLevelUp()
	{
		// At or above max level, an error is shown instead of the level-up offer.
		if (data_.level >= CharacterDataManager.GetMaxLevel(data_.character))
		{
            PopupUI.instance.ShowOk(Localization.Localize("ERROR12"), null, string.Empty);
		}
		else
		{
			// The cost for the current level fills the confirmation text, and confirming calls
			// SendRandomLevelUp on this object.
			PopupUI.instance.ShowOkCancel(string.Format(Localization.Localize("LOBBY7"), CommonData.GetRandomLevelUpCash(data_.level)), gameObject, "SendRandomLevelUp", string.Empty);
		}
	}

	/**
	 *	캐릭터 레벨업을 요청.
	 */
	private void SendRandomLevelUp()
	{
		RequestRandomLevelUp(data_, gameObject);
	}

	/// <summary>
	/// The manage screen's too (ManageCharacterList): the reply goes to the receiver's
	/// onSuccessLevelUp or onFailLevelUp, which hands an error to ShowLevelUpError.
	/// </summary>
	public static void RequestRandomLevelUp(CharacterData data, GameObject receiver)
	{
		// Only a non-negative cash balance below the cost is caught here, and it offers the cash
		// shop. A negative balance skips this check and the request goes to the server.
		if (0 <= FriendManager.instance.myData.cash && FriendManager.instance.myData.cash < CommonData.GetRandomLevelUpCash(data.level))
		{
			PopupUI.instance.ShowOkCancel(Localization.Localize("SHOP3"), receiver, "MoveToCashShop", string.Empty);
		}
		else
		{
			string url = "levelupgacha?csn=" + data.csn;
			WWWUtil.instance.Get(url, receiver, "onSuccessLevelUp", "onFailLevelUp", true, false);
		}
	}

	/**
	 *	레벨업 재료를 요청하는 것이 성공하면 호출된다.
	 */
	private void onSuccessLevelUp(string text)
	{
		// The panel receives the character and the raw reply text, then the info view refreshes.
		levelUpPanel.Show(data_, text);
		UpdateUI();
	}
	
	/**
	 *	레벨업 재료를 요청할 때 에러가 발생하면 호출된다.
	 */
	private void onFailLevelUp(string error)
	{
		ShowLevelUpError(error, gameObject);
	}

	public static void ShowLevelUpError(string error, GameObject receiver)
	{
		// A "not-enough-cash" reply offers the cash shop, like the local check does. Any other
		// error shows its code, and OK calls LoadTitle on the receiver.
		if ("not-enough-cash" == error)
		{
			PopupUI.instance.ShowOkCancel(Localization.Localize("SHOP3"), receiver, "MoveToCashShop", string.Empty);
		}
		else
		{
			PopupUI.instance.ShowOk(string.Format(Localization.Localize("ERROR4"), Error.StringToCode(error)), receiver, "LoadTitle");
		}
	}

	/**
	 *	현재 파티슬롯에 배치중인 캐릭터인지 체크
	 */
	private bool IsUsingCharacter()
	{
		// True when the character's csn matches myData.csn, slot2csn or slot3csn.
		if (data_.csn == FriendManager.instance.myData.csn		||
			data_.csn == FriendManager.instance.myData.slot2csn	||
			data_.csn == FriendManager.instance.myData.slot3csn
			)
		{
			return true;
		}

		return false;
	}
}
