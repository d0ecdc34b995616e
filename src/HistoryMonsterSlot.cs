/*
 * Shows one character icon in the history grid, with locked, new and max-level markers read from
 * CharacterDataManager. A click clears the new flag and dispatches UI_SELECT_HISTORY_SLOT with the
 * id, which HistoryMain uses to open the details and HistoryThemeTab uses to refresh its badge.
 */
using UnityEngine;

public class HistoryMonsterSlot : MonoBehaviour 
{
	public UISprite iconSprite;
	public UISprite disabledSprite;
	public UISprite newSprite;
	public UISprite maxLvSprite;
	public UIImageGauge gradeGauge;

	private int id_;
	private CharacterTheme theme_;


	void OnEnable()
	{
		// id_ stays 0 until SetData runs, so enabling before setup skips the refresh. Later
		// enables re-read the flags, since they may have changed while the slot was hidden.
		if ( id_ != 0 )
		{
			UpdateState();
		}
	}

	public void SetData( int id, CharacterTheme theme )
	{
		id_ = id;
		theme_ = theme;

		iconSprite.spriteName = id.ToString();

		gradeGauge.SetCharacter( id );
		UpdateState();
	}

	// 表示状態を更新
	private void UpdateState()
	{
		bool bOpened = CharacterDataManager.IsHistoryOpened(id_);
		maxLvSprite.gameObject.SetActive( CharacterDataManager.IsHistoryMaxLv(id_) );
		disabledSprite.gameObject.SetActive( ! bOpened );

		bool bHistoryNew = CharacterDataManager.IsHistoryNew(id_);
		newSprite.gameObject.SetActive( bHistoryNew );
	}

	void OnClick()
	{
		Debug.Log("[History Selet] character:" + id_);
		// The badge and flag are cleared before dispatch, so listeners see the character as no
		// longer new.
		newSprite.gameObject.SetActive( false );
		CharacterDataManager.SetHistoryNew(id_, false );

		CustomEventObj evt = new CustomEventObj( CustomEventObj.UI_SELECT_HISTORY_SLOT );
		evt.arguments.Add( "transform", transform );
		evt.arguments.Add( "id", id_ );
		SingletonMono<EventManager>.Instance.dispatchEvent( evt );
	}
}
