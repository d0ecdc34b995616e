/*
 * A tab button for one character theme. Depending on eventMethodName, it opens on click or on
 * activation by dispatching UI_OPEN_HISTORY_TAB with its theme, which HistoryList handles. Its new
 * badge is shown while any character of the theme has the history-new flag. The badge is checked
 * on enable and after a slot of this theme is selected.
 */
using UnityEngine;
using System.Collections.Generic;

public class HistoryThemeTab : MonoBehaviour 
{
	public string eventMethodName = "OnClick";
	public CharacterTheme theme;

	public UISprite newSprite;


	void Start()
	{
		SingletonMono<EventManager>.Instance.addEventListener( CustomEventObj.UI_SELECT_HISTORY_SLOT, gameObject, "SelectCharacter");
	}

	void OnEnable()
	{
		SetNewCharacterIcon();
	}

	void OnActivate( bool isActive )
	{
		// Opens on activation only when eventMethodName is "OnActivate".
		if ( isActive && "OnActivate" == eventMethodName )
		{
			OpenTab();
		}
	}

	void OnClick()
	{
		// An empty eventMethodName also counts as click mode. Any value other than these and
		// "OnActivate" means the tab never opens itself.
		if ( eventMethodName.Length == 0 || "OnClick" == eventMethodName )
		{
			OpenTab();
		}
	}

	void OpenTab()
	{
		CustomEventObj evt = new CustomEventObj( CustomEventObj.UI_OPEN_HISTORY_TAB );
		evt.arguments.Add( "CharacterTheme", theme );
		SingletonMono<EventManager>.Instance.dispatchEvent( evt );
	}

	private void SetNewCharacterIcon()
	{
		if ( newSprite )
		{
			newSprite.gameObject.SetActive( IsNewCharacterExist() );
		}
	}

	private bool IsNewCharacterExist()
	{
		List<int> idList = CharacterDataManager.GetCharacterListByTheme( theme );
		foreach ( int id in idList )
		{
			if ( CharacterDataManager.IsHistoryNew( id ) )
			{
				return true;
			}
		}

		return false;
	}
	
	void SelectCharacter( CustomEventObj evt )
	{
		int id = (int)evt.arguments["id"];
		// Only the tab matching the character's theme rechecks its badge, since the slot has just
		// cleared that character's flag.
		if ( theme == CharacterDataManager.GetCharacterTheme( id ) )
		{
			// 保持しているIDとテーマが一致しているのであれば、New表示をリフレッシュする
			// 予定なかったが・・・
			SetNewCharacterIcon();
		}
	}
}
