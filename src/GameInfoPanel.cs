/*
 * Info panel handlers that show the app version, copy the blog text, open the policy page and log
 * out after confirmation.
 */
using UnityEngine;

public class GameInfoPanel : MonoBehaviour
{
	public UILabel versionLabel;
	public UILabel blogLabel;
	public UICamera guidePanel;
	
	void Start()
	{
		versionLabel.text = Plugins.common.bundleVersion;
	}
	
	void ClickCopy()
	{
		Plugins.common.CopyToClipboard( blogLabel.text );
	}
	
	void ClickPolicy()
	{
		Plugins.common.OpenWeb( "http://policy.example/web2014/agreement.htm" );
	}
	
	void ClickLogout()
	{
		PopupUI.instance.ShowOkCancel( Localization.Localize("CONFIG1"), gameObject, "SendLogout", string.Empty );
	}
	
	/// <summary>
	/// Deletes the saved LOGIN_PLATFORM preference, then the OK popup calls GotoTitleScene by name.
	/// </summary>
	void SendLogout()
	{
		PlayerPrefs.DeleteKey( "LOGIN_PLATFORM" );
		PopupUI.instance.ShowOk( Localization.Localize("CONFIG2"), gameObject, "GotoTitleScene" );
	}
	
	void GotoTitleScene()
	{
		LevelLoaderUtil.LoadTitleLevel();
	}
}
