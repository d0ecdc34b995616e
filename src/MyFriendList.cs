/*
 * Drives a tabbed friend screen. Each tab is chosen by a checkbox or by the UI_OPEN_FRIEND_TAB
 * event and goes through OpenTab. OpenTab resets the scroll panel and grid layout, then fills the
 * grid from FriendManager's cached users or from a server request whose callback fills it later.
 * The static curTab is shared with MyFriendListSlot, which reads it to decide which buttons to
 * show, so it is set before the grid spawns rows. Rows report removals back through DeleteSlot,
 * which keeps slotCount_ and the header labels in step. A second grid, randomUserList, holds users
 * from the random-buddy request and from nickname searches.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

public class MyFriendList : MonoBehaviour
{
	/// <summary>
	/// Static so every MyFriendListSlot reads the same tab. Awake resets it to FACEBOOK_FRIEND, so
	/// each new instance of this component opens on that tab.
	/// </summary>
	public static FRIEND_TAB curTab = FRIEND_TAB.FACEBOOK_FRIEND;
	
	public UIInput inputText = null;
	public UIPanel panel = null;

	public GameObject friendPrefab = null;
	public GameObject kakaoPrefab = null;
	public GameObject invitePrefab = null;
	public GameObject gameFriendInvitePrefab = null;
	public GameObject acceptPrefab = null;

	public GameObject listPanel = null;
	public GameObject invitePanel = null;
	public GameObject acceptPanel = null;

	public UILabel leftDescLabel = null;
	public UILabel rightDescLabel = null;

	public UICustomGrid randomUserList = null;

	public GameObject rankButtonGroup;
	public GameObject noFriendFacebook;
	public GameObject noFriendInGame;
	public UIButton uiButtonFacebookInvite;

	public UICustomCheckbox[] checkBoxes = null;
	
	/// <summary>
	/// Set at the end of Start, so OnEnable skips its refresh on the first enable, which Unity runs
	/// before Start. Start then opens the tab itself.
	/// </summary>
	[HideInInspector()]
	private bool isStarted_ = false;
	private int slotCount_ = 0;
	/// <summary>
	/// Last raw reply of getrandombuddy. UpdateRequestedList replays it instead of asking the
	/// server again while it is less than five seconds old, measured from timeStamp_.
	/// </summary>
	private string randomFriendParam_ = null;
	/// <summary>
	/// realtimeSinceStartup when the last getrandombuddy request was sent. OnEnable also resets it,
	/// which keeps a cached reply valid for another five seconds.
	/// </summary>
	private float timeStamp_ = 0;

	/// <summary>
	/// Main list grid on this same GameObject; randomUserList is a separate grid.
	/// </summary>
	private UICustomGrid grid_ = null;
	
	/// <summary>
	/// Chosen sort order, reapplied each time a list is rebuilt and switched by the two sort
	/// checkbox handlers.
	/// </summary>
	private bool sortByName_ = true;

	private void Awake()
	{
		curTab = FRIEND_TAB.FACEBOOK_FRIEND;
		grid_ = GetComponent<UICustomGrid>();
	}
	
	// Use this for initialization
	void Start ()
	{
		// The listener is given as a method name string, so it must match OnSelectTab.
		SingletonMono<EventManager>.Instance.addEventListener( CustomEventObj.UI_OPEN_FRIEND_TAB, gameObject, "OnSelectTab" );

		rankButtonGroup.SetActive( false );
		isStarted_ = true;
		InitTab();
	}

	private void OnEnable()
	{
		if (false == isStarted_)
		{
			return;
		}

		// Rebuilds only when both grids are empty, as after OnBack cleared them. Otherwise the
		// existing rows are kept, except on the requested tab when returning from the user info
		// scene, where the list is rebuilt.
		if (0 == grid_.GetItemCount() && 0 == randomUserList.GetItemCount())
		{
			InitTab();
		}
		else
		{
			if (FRIEND_TAB.REQUESTED == curTab && LobbySceneBase.IsPrevScene(LobbyScene.UserInfo))
			{
				// Resetting the timestamp makes UpdateRequestedList replay the cached random-buddy
				// reply, if one exists, instead of issuing a new request.
				timeStamp_ = Time.realtimeSinceStartup;
				InitTab();
			}
		}
	}

	/// <summary>
	/// Empties both grids so the next OnEnable rebuilds the current tab from scratch.
	/// </summary>
	private void OnBack()
	{
		grid_.Clear();
		randomUserList.Clear();
	}
	
	private void InitTab()
	{
		OpenTab( curTab );
	}
	
	/// <summary>
	/// The tab's enum value is used as the index into checkBoxes, so their order must match
	/// FRIEND_TAB.
	/// </summary>
	private void SelectTab(FRIEND_TAB tab)
	{
		checkBoxes[(int)tab].isChecked = true;
	}
	
	/// <summary>
	/// Sets curTab first, because rows created by the grid read it while initialising. The layout
	/// is reset to the default list geometry, every row is removed immediately and the state
	/// widgets are hidden before the chosen branch reshows what it needs.
	/// </summary>
	private void OpenTab(FRIEND_TAB tab)
	{
		curTab = tab;
		// Looks up the clipping panel among the parents rather than using the panel field.
		UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
		panel.transform.localPosition = new Vector3(0, -136, 0);
		// Clip rectangle centred at (0,0), 1512 by 588. The grid corner at (-754, 294) sits near
		// half the width and exactly half the height, so rows start at the clip's upper-left edge.
		panel.clipRange = new Vector4(0, 0, 1512, 588);
		grid_.transform.localPosition = new Vector3(-754, 294, -2);
		grid_.ClearImmediate();
		randomUserList.Clear();
		
		noFriendFacebook.SetActive( false );
		noFriendInGame.SetActive( false );
		uiButtonFacebookInvite.gameObject.SetActive( false );

		switch (tab)
		{
		case FRIEND_TAB.FACEBOOK_FRIEND:
			// The invite button and the no-friend notice follow login state in opposite ways. The
			// list request still runs in both cases and falls back to the local list when not
			// logged in.
			uiButtonFacebookInvite.gameObject.SetActive( Plugins.facebook.IsLoggedIn );
			noFriendFacebook.SetActive( !Plugins.facebook.IsLoggedIn );
			rankButtonGroup.SetActive( true );
			grid_.maxPerLine = 0;
			grid_.cellWidth = 1520;
			SendGetFBFriendList();
			break;
			
		case FRIEND_TAB.FRIEND:
			rankButtonGroup.SetActive( true );
			grid_.maxPerLine = 0;
			grid_.cellWidth = 1520;
			UpdateFriendList();
			break;

		case FRIEND_TAB.REQUESTED:
			rankButtonGroup.SetActive( false );
			panel.transform.localPosition = new Vector3(0, -136, 0);
			panel.clipRange = new Vector4(0, 0, 1512, 588);
			grid_.transform.localPosition = new Vector3(-754, 294, -2);
			grid_.maxPerLine = 0;
			grid_.cellWidth = 1520;
			UpdateRequestedList();
			break;

		case FRIEND_TAB.INVITE:
			rankButtonGroup.SetActive( false );
			// The invite tab uses a smaller clip window, 752 by 306, shifted right, with the grid
			// corner at half its width.
			panel.transform.localPosition = new Vector3(380, -122, 0);
			panel.clipRange = new Vector4(0, 0, 752, 306);
			grid_.transform.localPosition = new Vector3(-376, 306, -2);
			grid_.maxPerLine = 1;
			grid_.cellWidth = 1520;
			UpdateInviteList();
			break;
			
		default:
			break;
		}
		
		// Set after every branch, so the grid lays rows out again and its scroll returns to the
		// start.
		grid_.repositionNow = true;
		grid_.ResetScrollPosition();
		
		UpdateLabels();
	}

	private void OnSelectTab(CustomEventObj evt)
	{
		// The event carries the tab as a boxed int under "param": it is unboxed to int, then
		// converted to the enum.
		FRIEND_TAB tab = (FRIEND_TAB)(int)evt.arguments["param"];
		OpenTab( tab );
	}

	private void UpdateLabels()
	{
		// Tests the tab whose enum value is 0 by number, alongside FRIEND; both share listPanel.
		listPanel.SetActive( (0 == (int)curTab || FRIEND_TAB.FRIEND == curTab) );
		invitePanel.SetActive( FRIEND_TAB.INVITE == curTab );
		acceptPanel.SetActive( FRIEND_TAB.REQUESTED == curTab );
		rightDescLabel.gameObject.SetActive(false);
		
		switch (curTab)
		{
		case FRIEND_TAB.FACEBOOK_FRIEND:
			leftDescLabel.text = string.Empty;
			break;

		case FRIEND_TAB.FRIEND:
			// slotCount_ is the count from the last UpdateFriendList pass minus the rows deleted
			// since, so the label tracks removals.
			leftDescLabel.text = string.Format(Localization.Localize("FRIEND16"), slotCount_);
			rightDescLabel.gameObject.SetActive(true);
			break;

		case FRIEND_TAB.REQUESTED:
			leftDescLabel.text = string.Format(Localization.Localize("FRIEND17"), slotCount_);
			break;

		case FRIEND_TAB.INVITE:
			leftDescLabel.text = string.Empty;
			break;
			
		default:
			break;
		}
	}
	
	/// <summary>
	/// Shows only in-game users: not linked through the social account, not dummy, and in the given
	/// buddy state. Example: of three users, one isRealFriend and two ISFRIEND game users, the
	/// FRIEND state shows two. slotCount_ records the shown count for the labels.
	/// </summary>
	private void UpdateFriendList(FRIEND_STATE state, GameObject prefab)
	{
		IList<UserData> source = FriendManager.instance.GetFriendList();
		List<object> target = new List<object>();
		
		for (int i = 0, max = source.Count; i < max; ++i)
		{
			if (source[i].isRealFriend) continue;
			if (source[i].isDummyFriend) continue;
			if (source[i].buddystate != state) continue;
			
			target.Add( source[i] );
		}

		Debug.Log(string.Format("Game Friend List Count : {0}, View List Count : {1}", source.Count, target.Count));

		// Sorting runs on plain objects and both comparers cast to UserData, so target must hold
		// only UserData.
		if (sortByName_) target.Sort( SortByName );
		else target.Sort( SortByDate );
		
		grid_.SetDataList( prefab, target );
		grid_.repositionNow = true;

		slotCount_ = target.Count;
	}

	/// <summary>
	/// Builds getfacebookfriendlist with the player's id and a comma list of friend ids; ids 11 and
	/// 22 give "&amp;ffbids=11,22". The reply goes to OnFBFriendList and a failure goes straight to
	/// UpdateKakaoFriendList, so the grid is filled either way.
	/// </summary>
	private void SendGetFBFriendList()
	{
		// Bails out while a progress popup is shown or once another tab is open, since this can
		// also run from an Invoke two seconds after login.
		if ( ProgressUI.IsVisible() ) return;
		if ( curTab != FRIEND_TAB.FACEBOOK_FRIEND ) return;

		if (FB.IsLoggedIn)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder(10000);
			
			sb.Append("getfacebookfriendlist?my_fbid=").Append(FB.UserId);
			
			IList<FriendData> datas = FriendManager.instance.GetRealFriendList();
			
			if (null != datas && datas.Count > 0)
			{
				sb.Append("&ffbids=");
				
				for (int i = 0, max = datas.Count; i < max; ++i)
				{
					if (0 != i) sb.Append(",");
					sb.Append(datas[i].fbid);
				}
				
				WWWUtil.instance.Get(sb.ToString(), gameObject, "OnFBFriendList", "UpdateKakaoFriendList", true, true);
			}
			else
			{
				UpdateKakaoFriendList();
			}
		}
		else
		{
			UpdateKakaoFriendList();
		}
	}

	private void OnFBFriendList(string text)
	{
		// Merges the server reply into FriendManager before the list is read back.
		FriendManager.instance.FriendList(text);

		UpdateKakaoFriendList();
	}

	/// <summary>
	/// Counterpart of UpdateFriendList: keeps only users flagged isRealFriend that are not dummy
	/// and have a nickname. It does not change slotCount_.
	/// </summary>
	private void UpdateKakaoFriendList()
	{
		List<object> target = new List<object>();

		IList<UserData> source = FriendManager.instance.GetFriendList();

		for (int i = 0, max = source.Count; i < max; ++i)
		{
			if (false == source[i].isRealFriend) continue;
			if (source[i].isDummyFriend) continue;
			if (string.IsNullOrEmpty(source[i].nick)) continue;

			target.Add( source[i] );
		}

		Debug.Log(string.Format("Messager Friend List Count : {0}, View List Count : {1}", source.Count, target.Count));

		if (sortByName_) target.Sort( SortByName );
		else target.Sort( SortByDate );
		
		grid_.SetDataList( kakaoPrefab, target );
		grid_.repositionNow = true;
	}

	/// <summary>
	/// noFriendInGame is only turned on here; OpenTab hides it before each tab change.
	/// </summary>
	private void UpdateFriendList()
	{
		UpdateFriendList(FRIEND_STATE.ISFRIEND, friendPrefab);

		if (0 == grid_.GetItemCount())
		{
			noFriendInGame.SetActive( true );
		}
	}

	/// <summary>
	/// Fills the main grid with pending requests, then the random grid with suggested users. These
	/// are fetched anew only when nothing is cached or the cache is at least five seconds old; a
	/// cache stamped at 100 s is reused at 104 s and refreshed at 105 s.
	/// </summary>
	private void UpdateRequestedList()
	{
		UpdateFriendList(FRIEND_STATE.REQUESTED, acceptPrefab);
		
		randomUserList.Clear();

		float remain = Time.realtimeSinceStartup;

		if (string.IsNullOrEmpty(randomFriendParam_) || 5 <= remain - timeStamp_)
		{
			string url = "getrandombuddy";
			WWWUtil.instance.Get(url, gameObject, "onGetRandomBuddy", "LoadTitle", true, true);

			// Stamped when the request is sent, not when the reply arrives.
			timeStamp_ = remain;
		}
		else
		{
			onGetRandomBuddy(randomFriendParam_);
		}
	}

	/// <summary>
	/// Caches the raw reply, then walks the tokens inside buddy_list. Each object's fields fill a
	/// new UserData, kept at the object's end only if FriendManager does not already know the
	/// openid and it is not the player's. openid lives in a local that carries over between
	/// objects, so an entry without one reuses the previous entry's id.
	/// </summary>
	private void onGetRandomBuddy( string text )
	{
		randomFriendParam_ = text;
		string openid = string.Empty;
		UserData userData = null;
		
		List<object> target = new List<object>();
		
		JsonReader reader = new JsonReader(text);
		while ( reader.Read() )
		{
			if ( JsonUtil.IsPropertyName(reader, "buddy_list") )
			{
				while ( reader.Read() )
				{
					// Stops at the end of buddy_list; the outer loop then reads any tokens after
					// it.
					if ( JsonUtil.IsArrayEndToken(reader) )
					{
						break;
					}
					
					if ( JsonUtil.IsObjectStartToken(reader) )
					{
						userData = new UserData();
					}
					else if ( JsonUtil.IsObjectEndToken(reader) )
					{
						if(FriendManager.instance.FindUserData(openid) == null && !FriendManager.instance.IsMyUserId(openid))
						{
							userData.data = new FriendData();
							userData.userid = openid;
							
							target.Add(userData);
						}
					}
					else if ( JsonUtil.IsPropertyToken(reader) )
					{
						if ( JsonUtil.IsPropertyName(reader, "nick") )
						{
							userData.nick = JsonUtil.GetValue(reader);
						}
						else if ( JsonUtil.IsPropertyName(reader, "ctype") )
						{
							userData.character = JsonUtil.GetValueInt(reader);
						}
						else if ( JsonUtil.IsPropertyName(reader, "openid") )
						{
							openid = JsonUtil.GetValue(reader);
						}
					}
				}
			}
		}
		
		randomUserList.SetDataList( gameFriendInvitePrefab, target );
		randomUserList.repositionNow = true;
	}

	/// <summary>
	/// Binds an empty list, which leaves the grid empty under the invite tab's layout.
	/// </summary>
	private void UpdateInviteList()
	{
		List<object> target = new List<object>();

		grid_.SetDataList( invitePrefab, target );
	}
	
	/// <summary>
	/// Instantiates a prefab as a child of this grid, resetting local position and scale so the
	/// grid's layout alone places it.
	/// </summary>
	private GameObject GetListSlot(GameObject prefab)
	{
		GameObject clone = Instantiate(prefab) as GameObject;
		clone.transform.parent = transform;
		clone.transform.localPosition = Vector3.zero;
		clone.transform.localScale = Vector3.one;
		
		return clone;
	}
	
	/// <summary>
	/// Reached from a row via SendMessage after the server confirms an accept, delete, refuse or
	/// cancel. Removes the row's data, decrements the count and refreshes the labels.
	/// </summary>
	private void DeleteSlot(System.Object obj)
	{
		grid_.DeleteObject(obj);
		--slotCount_;
		
		UpdateLabels();
	}
	
	private void UpdateInviteCountUI()
	{
		// Reaches any components on invitePanel that handle the message; a missing receiver is not
		// an error.
		invitePanel.SendMessage("UpdateInviteCountUI", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Counts ISFRIEND users not linked through the social account. Unlike UpdateFriendList, this
	/// count includes dummy friends.
	/// </summary>
	private int GetGameFriendCount()
	{
		int count = 0;

		IList<UserData> source = FriendManager.instance.GetFriendList();

		for (int i = 0, max = source.Count; i < max; ++i)
		{
			if (source[i].isRealFriend) continue;
			if (FRIEND_STATE.ISFRIEND == source[i].buddystate) ++count;
		}

		return count;
	}

	private void OnSubmit()
	{
		// Symbols are stripped and the nickname is URL-escaped before searching; an empty result
		// sends nothing.
		string nick = NGUITools.StripSymbols( inputText.text );
		if ( false == string.IsNullOrEmpty(nick) )
		{
			string url = "searchuser?nick=" + CommonUtil.EscapeUriString( nick );
			WWWUtil.instance.Get(url, gameObject, "onSuccessSearchUser", "onFailSearchUser", true, true);
		}
	}

	/// <summary>
	/// Parses the search reply as a flat run of objects, adding at each object end the UserData
	/// built since the last object start. Unlike onGetRandomBuddy, nothing is filtered, so the
	/// player and known friends can appear.
	/// </summary>
	private void onSuccessSearchUser(string text)
	{
		UserData userData = new UserData ();
		userData.data = new FriendData ();
		List<object> target = new List<object>();
		JsonReader reader = new JsonReader(text);
		
		while (reader.Read())
		{
			// Reading stops at the first array end.
			if (JsonUtil.IsArrayEndToken(reader))
			{
				break;
			}
			
			if (JsonUtil.IsObjectStartToken(reader))
			{
				userData = new UserData();
			}
			else if (JsonUtil.IsObjectEndToken(reader))
			{
				target.Add(userData);
			}
			else if (JsonUtil.IsPropertyToken(reader))
			{
				if (JsonUtil.IsPropertyName(reader, "nick"))
				{
					userData.nick = JsonUtil.GetValue(reader);
				}
				else if (JsonUtil.IsPropertyName(reader, "ctype"))
				{
					userData.character = JsonUtil.GetValueInt(reader);
				}
				else if (JsonUtil.IsPropertyName(reader, "openid"))
				{
					userData.userid = JsonUtil.GetValue(reader);
				}
			}
		}
		
		randomUserList.SetDataList( gameFriendInvitePrefab, target );
		randomUserList.repositionNow = true;
	}

	private void onFailSearchUser(string error)
	{
		randomUserList.Clear();
	}

	/// <summary>
	/// Checkbox callbacks fire on both check and uncheck. Only the checked box acts, so switching
	/// between the two sorts once.
	/// </summary>
	private void OnSelectByName( bool isChecked )
	{
		if( true == isChecked )
		{
			sortByName_ = true;
			grid_.Sort( SortByName );
		}
	}

	private void OnSelectByDate( bool isChecked )
	{
		if( true == isChecked )
		{
			sortByName_ = false;
			grid_.Sort( SortByDate );
		}
	}

	/// <summary>
	/// Orders new users first, then users linked through the social account, then by nickname with
	/// culture-sensitive string.Compare. Example: a new game friend sorts before an older linked
	/// friend, because isNew is tested first.
	/// </summary>
	public static int SortByName(object a_, object b_)
	{
		UserData a = (UserData)a_;
		UserData b = (UserData)b_;

		if (a.isNew && false == b.isNew) return -1;
		if (false == a.isNew && b.isNew) return 1;

		if (a.isRealFriend && false == b.isRealFriend) return -1;
		if (false == a.isRealFriend && b.isRealFriend) return 1;
		
		return string.Compare(a.nick, b.nick);
	}

	/// <summary>
	/// Same leading keys as SortByName, then the smaller login_timer.remainTime first, with the
	/// nickname breaking ties.
	/// </summary>
	public static int SortByDate(object a_, object b_)
	{
		UserData a = (UserData)a_;
		UserData b = (UserData)b_;
		
		if (a.isNew && false == b.isNew) return -1;
		if (false == a.isNew && b.isNew) return 1;
		
		if (a.isRealFriend && false == b.isRealFriend) return -1;
		if (false == a.isRealFriend && b.isRealFriend) return 1;
		
		if (a.login_timer.remainTime < b.login_timer.remainTime) return -1;
		if (a.login_timer.remainTime > b.login_timer.remainTime) return 1;
		
		return string.Compare(a.nick, b.nick);
	}

	private void OnFacebookLogin()
	{
		PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb("Friends/FB Login");

		Plugins.facebook.Login( gameObject );
	}

	/// <summary>
	/// Login callback. Shows the invite button, then calls SendGetFBFriendList by name via Invoke
	/// two seconds later.
	/// </summary>
	private void OnCompleteFaceboockLogin()
	{
		noFriendFacebook.SetActive( false );
		uiButtonFacebookInvite.gameObject.SetActive( true );
		Invoke("SendGetFBFriendList", 2.0f);
	}

	private void OnClickFacebookInvite()
	{
		if (Plugins.facebook.IsLoggedIn)
		{
			Plugins.facebook.GetInvitableFriendList( gameObject );
		}
	}

	/// <summary>
	/// Receives the invitable list from the plugin and hands the raw JSON to the invite popup.
	/// </summary>
	private void OnFacebookInvitableFriendList(string jsonData)
	{
		InviteFacebookPopupUI.Show(jsonData);
	}
	
	/// <summary>
	/// Switches to the requested tab by checking its checkbox.
	/// </summary>
	private void OnClickMakeFriend()
	{
		SelectTab(FRIEND_TAB.REQUESTED);
	}
}
