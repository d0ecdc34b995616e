/*
 * Keeps the character theme currently shown on the history screen. A UI_OPEN_HISTORY_TAB event
 * with a different theme redraws the child HistoryThemeSlot and scrolls the parent UIGrid back to
 * the start.
 */
using UnityEngine;

public class HistoryList : MonoBehaviour
{
	public UIPanel panel;

	CharacterTheme curTheme;
	int updateCount_ = 0;


	void Start()
	{
		SingletonMono<EventManager>.Instance.addEventListener( CustomEventObj.UI_OPEN_HISTORY_TAB, gameObject, "OnSelectThemeTab");
	}


	void LateUpdate()
	{
		// updateCount_ counts down once per frame, and the panel's widgets are marked static only
		// on the frame it reaches zero.
		if ( updateCount_ > 0 )
		{
			if ( --updateCount_ == 0 )
			{
				panel.widgetsAreStatic = true;
			}
		}
	}


	public void UpdateUI()
	{
		HistoryThemeSlot slot = gameObject.GetComponentInChildren<HistoryThemeSlot>();
		if ( slot )
		{
			slot.gameObject.SetActive( true );
			slot.UpdateUI( curTheme );
		}
	}

	void OnSelectThemeTab( CustomEventObj evt )
	{
		CharacterTheme theme = (CharacterTheme)(int)(evt.arguments["CharacterTheme"]);
		// Re-selecting the theme already shown does nothing, so the list is not rebuilt and the
		// scroll position is kept.
		if ( curTheme != theme )
		{	// テーマが変わった
			curTheme = theme;
			UpdateUI();

			// スクロールを初期位置にする・・?
			UIGrid grid = transform.parent.GetComponent<UIGrid>();
			if ( grid )
			{
				grid.ScrollTo( 0 );
			}
		}
	}
}
