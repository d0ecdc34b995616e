/*
 * Draws a clickable hero tag inside a chat line, showing the hero's name and a color-coded grade;
 * clicking it opens the hero details, but only in the lobby.
 */
using UnityEngine;

public class ChatCharacter : MonoBehaviour
{
	public UILabel nameLabel;
	public UILabel gradeLabel;
	private int character_;

	// Use this for initialization
	void Awake()
	{
	}

	void OnClick()
	{
		if (CommonUtil.IsInLobby() == false)
			return;

		ChatUI.ShowCharacterInfo (character_);
	}

	public float SetCharacter(int character)
	{
		character_ = character;
		nameLabel.text = CharacterDataManager.GetCharacterName( character);
		gradeLabel.text = GetGradeText( CharacterDataManager.GetCharacterGrade( character));
		// Fixed width that the calling ChatListItem adds to its x offset before it places the next
		// piece.
		return 366f;
	}

	public string GetGradeText(int grade)
	{
		string color = string.Empty;
		// Grades 1 to 6 get an NGUI color tag; other grades get no tag but still show the
		// localized grade text and number.
		switch (grade) {
		case 1:
			color = "[FFFFFF]";
			break;
		case 2:
			color = "[91D723]";
			break;
		case 3:
			color = "[73CCFF]";
			break;
		case 4:
			color = "[D565FF]";
			break;
		case 5:
			color = "[FF5959]";
			break;
		case 6:
			color = "[FF9600]";
			break;
		}

		return color + Localization.LocalizeStatic ("KB_COMMON114") + grade;
	}
}
