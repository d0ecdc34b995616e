/*
 * Keeps the account panel's Facebook and Game Center link buttons in step with each service's
 * sign-in state, and turns clicks into connect or disconnect calls. OnEnable redraws the buttons
 * and subscribes to the EventManager's Game Center connect and disconnect events, so those
 * handlers redraw the buttons whenever the state changes. OnDisable removes the subscriptions.
 * After a Facebook logout the redraw runs on a short delay, and after login it runs in the
 * login-completion handler.
 */
using UnityEngine;
using System.Security.Cryptography;

public class AccountOptionPanel : MonoBehaviour
{
	public UIButton uiButtonFacebookConnect;
	public UIButton uiButtonGoogleConnect;
	public UIButton uiButtonLinkDevice;
	public GameObject androidObjs;
	public GameObject iOSObjs;
	public GameObject linkDevicePopup;

	void OnEnable()
	{
		UpdateButtonUI ();

		// Listeners are bound by method name, so renaming OnGameCenterConnect or
		// OnGameCenterDisConnect silently stops these updates.
		SingletonMono<EventManager>.Instance.addEventListener( PluginsGameCenter.GAMECENTER_CONNECT, gameObject, "OnGameCenterConnect" );
		SingletonMono<EventManager>.Instance.addEventListener( PluginsGameCenter.GAMECENTER_DISCONNECT, gameObject, "OnGameCenterDisConnect" );
		// The Android group is shown and the iOS group hidden whatever platform is running.
		androidObjs.SetActive( true );
		iOSObjs.SetActive( false );
	}

	void OnDisable()
	{
		if( gameObject.activeSelf == false )
		{
			return;
		}

		SingletonMono<EventManager>.Instance.removeEventListener( PluginsGameCenter.GAMECENTER_CONNECT, gameObject );
		SingletonMono<EventManager>.Instance.removeEventListener( PluginsGameCenter.GAMECENTER_DISCONNECT, gameObject );
	}

	/// <summary>
	/// ACCOUNT19 labels a connected service and ACCOUNT18 a disconnected one. On Android the Google
	/// button's sprite and label follow Game Center authentication, while the Facebook label is set
	/// on every platform.
	/// </summary>
	void UpdateButtonUI()
	{

		Debug.Log( "UpdateButtonUI Plugins.facebook.IsLoggedIn() = " + Plugins.facebook.IsLoggedIn );

    if (Application.platform == RuntimePlatform.Android)
    {	
		{	/*
			 * 안드로이드 수정페이지
			 */


			androidObjs.transform.Find( "GameCenter" ).gameObject.SetActive( Plugins.GameCenter.IsAuthenticated() );

			uiButtonGoogleConnect.gameObject.SetActive( true );

			Debug.Log( "UpdateButtonUI Plugins.googleplus.IsSignedIn = " + Plugins.GameCenter.IsAuthenticated() );
			if( Plugins.GameCenter.IsAuthenticated() == true )
			{
				uiButtonGoogleConnect.tweenTarget.GetComponent<UISprite>().spriteName = "btn_02_bg";
				uiButtonGoogleConnect.transform.FindChild( "Label_connectState" ).GetComponent<UILabel>().text = Localization.LocalizeStatic("ACCOUNT19");
			}
			else
			{
				uiButtonGoogleConnect.tweenTarget.GetComponent<UISprite>().spriteName = "btn_5";
				uiButtonGoogleConnect.transform.FindChild( "Label_connectState" ).GetComponent<UILabel>().text = Localization.LocalizeStatic("ACCOUNT18");
			}
		}
	}

		if( Plugins.facebook.IsLoggedIn == true )
    {
        uiButtonFacebookConnect.transform.FindChild("Label_connectState").GetComponent<UILabel>().text = Localization.LocalizeStatic("ACCOUNT19");
    }
    else
    {
        uiButtonFacebookConnect.transform.FindChild("Label_connectState").GetComponent<UILabel>().text = Localization.LocalizeStatic("ACCOUNT18");
    }
	}

	void OnClickGameCenterConnect()
	{
		linkDevicePopup.SetActive( false );
    // Android toggles the connection. On iPhone an authenticated click does nothing; otherwise the
    // Game Center URL is opened before connecting. Other platforms do nothing.
    if (Application.platform == RuntimePlatform.Android)
    {	
		
		if( Plugins.GameCenter.IsAuthenticated() == true )
		{
			Plugins.GameCenter.Disconnect();
		}
		else
		{
			Plugins.GameCenter.Connect();
		}
	}
	else if (Application.platform == RuntimePlatform.IPhonePlayer)
	{
		if( Plugins.GameCenter.IsAuthenticated() == true )
		{
		}
		else
		{
			Application.OpenURL("gamecenter:");
			Plugins.GameCenter.Connect();
		}
	}
	}

	void OnClickFacebookConnect()
	{
		PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb ("Settings/Account/Facebook Connect");
		if( Plugins.facebook.IsLoggedIn == true )
		{
			// Friends are removed before logging out, and the redraw is invoked by name 0.2 s
			// later rather than right away.
			FriendManager.instance.RemoveRealFriends();
			Plugins.facebook.Logout();
			Invoke( "UpdateButtonUI", 0.2f );
		}
		else
		{
			Plugins.facebook.Login( gameObject );
		}
	}

	private	void OnCompleteFaceboockLogin()
	{
		if( FB.IsLoggedIn == true )
		{
			// The user's id is appended to the relative path, e.g. id 123 gives
			// "getfacebookfriendlist?my_fbid=123", and this object is passed as the receiver.
			string friendGetUrl = "getfacebookfriendlist?my_fbid=" + FB.UserId;
			WWWUtil.instance.Get( friendGetUrl, gameObject, string.Empty, string.Empty, true, false );
		}
		//	로그인 후 버튼 UI 갱신
		UpdateButtonUI();
	}

	private void OnGameCenterConnect()
	{
		UpdateButtonUI();
	}

	private void OnGameCenterDisConnect()
	{
		UpdateButtonUI();
	}
	
	private void OnClickLinkDeviceStart()
	{
		PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb ("Settings/Account/Link Device");
		linkDevicePopup.SetActive( true );
	}
	
	private void ShowLeaderboard()
	{
		// When not authenticated, a click only starts a connect, and the leaderboard is not shown
		// until a later click.
		if( Plugins.GameCenter.IsAuthenticated() == true )
      {
          Plugins.GameCenter.ShowLeaderboard();
      }
      else
      {
          Plugins.GameCenter.Connect();
      }
   }

   private void ShowAchievement()
   {
		if( Plugins.GameCenter.IsAuthenticated() == true )
      {
          Plugins.GameCenter.ShowAchievement();
      }
      else
      {
          Plugins.GameCenter.Connect();
      }

	}
   private void ShowQuests()
   {
       Plugins.GameCenter.ShowQuest();
   }
}
