/*
 * Opens a friend tab by dispatching UI_OPEN_FRIEND_TAB with friendTab as "param". The trigger is a
 * click or activation, as chosen by eventMethodName. FRIEND and REQUESTED tabs also show a new
 * icon, which is refreshed at Start and on every UI_FRIEND_TAP_NEW event.
 */
using UnityEngine;

public class OpenFriendTab : MonoBehaviour {

	public FRIEND_TAB friendTab; 
	public GameObject new_icon;
	/// <summary>
	/// "OnClick" or an empty string makes a click open the tab. "OnActivate" opens it when the
	/// object activates. Any other value opens it on neither.
	/// </summary>
	public string eventMethodName = "OnClick";

	private void Start () 
	{
		if( friendTab == FRIEND_TAB.FRIEND || friendTab == FRIEND_TAB.REQUESTED )
		{
			SingletonMono<EventManager>.Instance.addEventListener( CustomEventObj.UI_FRIEND_TAP_NEW, gameObject, "NewIconReset" );
			// The listener only fires on later events, so the icon's starting state is set here.
			NewIconReset();
		}
	}

	private void OnActivate(bool isActive)
	{
		if (isActive && "OnActivate" == eventMethodName)
		{
			OpenTab();
		}
	}

	private void OnClick()
	{
		if (eventMethodName.Length == 0 || "OnClick" == eventMethodName)
		{
			OpenTab();
		}
	}

	private void NewIconReset()
	{
		// Only FRIEND and REQUESTED touch new_icon. Other tabs leave it alone.
		switch( friendTab )
		{
		case FRIEND_TAB.FRIEND:
			new_icon.SetActive( FriendManager.instance.GetFriendTapNewIcon() );
			break;
		case FRIEND_TAB.REQUESTED:
			new_icon.SetActive( FriendManager.instance.IsRequested() );
			break;
		}
	}


	private void OpenTab()
	{
		CustomEventObj evt = new CustomEventObj( CustomEventObj.UI_OPEN_FRIEND_TAB );
		evt.arguments.Add("param", friendTab);
		SingletonMono<EventManager>.Instance.dispatchEvent( evt );

		if( friendTab == FRIEND_TAB.FRIEND )
		{
			PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb("Friends/Game Friends");
		}
		else if( friendTab == FRIEND_TAB.REQUESTED )
		{
			PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb("Friends/Make Friends");
		}
	}
}
