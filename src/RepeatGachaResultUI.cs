/*
 * Shows the result of a multi-character gacha pull. OnShow checks that the list holds exactly one
 * more character than the slot children, then UpdateCharacterSlots places the highest-grade
 * character in the bonus slot and the others, in their original order, in the regular slots. A
 * white panel then fades from opaque to clear over 1.5 seconds while a sound plays.
 */
using UnityEngine;

public class RepeatGachaResultUI : AbstractPopupUI<RepeatGachaResultUI>
{
	public GameObject whitePanel;

	public GameObject characterSlotList;

	public CharacterSlotBase bonusCharacterSlot;

	public static void Show(int[] characterList, GameObject eventListener = null, string methodName = "")
	{
		instance.OnShow(characterList, eventListener, methodName);
	}

	private void OnShow(int[] characterList, GameObject eventListener = null, string methodName = "")
	{
		base.OnShow(eventListener, methodName);
		CharacterSlotBase[] componentsInChildren = characterSlotList.GetComponentsInChildren<CharacterSlotBase>();
		// An empty or wrongly sized list logs an error and deactivates the popup instead of
		// filling the slots.
		if (characterList.Length - 1 != componentsInChildren.Length)
		{
			Debug.LogError("Gacha10 : Invalid character count - " + characterList.Length);
			base.gameObject.SetActive(false);
			return;
		}
		UpdateCharacterSlots(characterList, componentsInChildren);
		whitePanel.SetActive(true);
		CommonUtil.ClearTweens(whitePanel);
		CommonUtil.AddTweenAlpha(whitePanel, 1f, 0f, 1.5f, 0f);
		AudioManager.PlaySFX("item_lottery", 0.1f);
	}

	private void UpdateCharacterSlots(int[] characterList, CharacterSlotBase[] characterSlotObjList)
	{
		int bonusIndex = 0;
		int bestGrade = 0;
		int grade = 0;
		for (int i = 0; i < characterList.Length; i++)
		{
			grade = CharacterDataManager.GetCharacterGrade(characterList[i]);
			// The strict comparison keeps the first character with the top grade: grades [2, 4, 3,
			// 4] pick index 1. If no grade is above 0, index 0 is chosen.
			if (grade > bestGrade)
			{
				bestGrade = grade;
				bonusIndex = i;
			}
		}
		bonusCharacterSlot.SetCharacter(characterList[bonusIndex]);
		int j = 0;
		int characterIndex = 0;
		// Walks the list, skipping only the bonus index. With bonusIndex 1 and four characters,
		// the slots receive indices 0, 2 and 3; the length check guarantees characterIndex stays
		// in range.
		while (j < characterSlotObjList.Length)
		{
			if (characterIndex != bonusIndex)
			{
				characterSlotObjList[j].SetCharacter(characterList[characterIndex]);
				j++;
			}
			characterIndex++;
		}
	}

	private void onShare(ShareHandler shareCallback)
	{
		shareCallback.onShareCallback(Localization.instance.Get("SOCIAL1"), string.Empty);
	}
}
