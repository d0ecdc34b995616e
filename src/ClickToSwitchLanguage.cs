/*
 * A language button that labels itself with its language's localized name and highlights itself
 * when that language is active. Otherwise it asks for confirmation, then saves the choice and
 * reloads the title scene.
 */
using UnityEngine;

public class ClickToSwitchLanguage : MonoBehaviour
{
	/// <summary>
	/// Ordinal order must match LocalizationModule's language index and LANGUAGE_LIST, since both
	/// are compared with or indexed by (int)language.
	/// </summary>
	public enum eLang
	{
		English,
		French,
		German,
		Italian,
		Portuguese,
		Russian,
		Spanish
	}

	public eLang language;

	void Start()
	{
		UISprite bg = transform.FindChild( "Background" ).GetComponent<UISprite>();
		UILabel menu = transform.FindChild( "Label_connectState" ).GetComponent<UILabel>();
		GameObject point = transform.FindChild( "Point" ).gameObject;

		menu.text = Localization.Localize( "LANGUAGE_" + LocalizationModule.GetLanguageToCode( language.ToString() ) );

		if( LocalizationModule.GetLanguageIdx() == (int)language )
		{
			bg.spriteName = "btn_2_on";
			gameObject.GetComponent<UIButton> ().enabled = false;
			Color color = menu.color;
			menu.color = menu.effectColor;
			menu.effectColor = color;
			point.SetActive( true );
			float width  = CommonUtil.CalculatePrintedSize(menu).x;
			// Puts the marker 10 units left of the centred text, so a printed width of 80 puts it
			// at x = -50.
			CommonUtil.SetLocalPositionX( point, -width * 0.5f - 10f );
		}
	}

	private void OnClick()
	{
		if( LocalizationModule.GetLanguageIdx() != (int)language )
		{
			//popupUI
			PopupUI.instance.ShowOkCancel( string.Format( Localization.Localize("LANGUAGE1"),LocalizationModule.LANGUAGE_LIST[(int)language] ), gameObject, "OnChageLanguage", string.Empty );
		}
	}

	private void OnChageLanguage()
	{
		string language_ = LocalizationModule.LANGUAGE_LIST[(int)language];
		PlayerPrefs.SetString( LocalizationModule.LANGUAGE, language_ );
		Localization.instance.currentLanguage = language_;
		
		LevelLoaderUtil.LoadTitleLevel();
	}
}
