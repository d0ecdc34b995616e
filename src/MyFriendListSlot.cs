/*
 * Renders one row of a friend grid and runs its actions. SetData stores a UserData and fills in
 * the name, last-login time, avatar and buttons. Each click sends a server request whose success
 * callback updates that UserData in place. Button visibility depends on MyFriendList.curTab and
 * the send cooldown and is re-evaluated on enable and after each send or receive. While no action
 * is available, a coroutine counts the cooldown down each second. Rows that leave the list tell
 * the parent grid through DeleteSlot, and a successful send spawns a floating heart count that
 * FinishHeartCountEffect removes.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class MyFriendListSlot : MonoBehaviour
{
	/// <summary>
	/// The live floating effect; while it is set, another send shows no new effect.
	/// </summary>
	public GameObject heartCntObj = null;
	/// <summary>
	/// Template for that effect; its Label child is rewritten before each copy.
	/// </summary>
	public GameObject heeartObject = null;

	public UISprite sprite = null;
	public UITexture texture = null;
	
	public UILabel nameLabel = null;
	public UILabel timeLabel = null;

	public UIButton visitBtn = null;
	public UIButton acceptBtn = null;
	
	public UIButton sendBtn = null;
	public UIButton sendAndRecvBtn = null;
	public UIButton recvBtn = null;
	
	public GameObject timeObjectPoint = null;

	public UISprite newSprite = null;

	/// <summary>
	/// Set by SetData; UpdateButton and UpdateTimer read it without a null check.
	/// </summary>
	private UserData userData_ = null;

	private bool isStarted_ = false;

	private void Start()
	{
		isStarted_ = true;
	}

	/// <summary>
	/// Re-evaluates the buttons when the row is re-enabled, since the cooldown may have run out
	/// while it was hidden. Skipped before Start and before SetData.
	/// </summary>
	private void OnEnable()
	{
		if (isStarted_ && null != userData_)
		{
			UpdateButton();
		}
	}

	/// <summary>
	/// Stores the row's user and redraws everything from it.
	/// </summary>
	private void SetData (UserData data)
	{
		userData_ = data;
		
		UpdateUI();
	}

	private void UpdateUI()
	{
		UpdateButton();

		// Name
		string nickName;
		// Linked friends show both names: nick "A" with social name "B" gives "A (B)".
		if (userData_.isRealFriend && false == string.IsNullOrEmpty(userData_.data.nickName) )
		{
			nickName = string.Format("{0} ({1})", userData_.nick, userData_.data.nickName);
		}
		else
		{
			nickName = userData_.nick;
		}
		nameLabel.text = nickName;

		// The nickName variable is reused for the formatted login time. Seconds are rounded up, so
		// 0.2 counts as 1, and an empty result clears the label.
		nickName = TimerManager.GetShortKoreanTimeString(Mathf.CeilToInt(userData_.login_timer.remainTime));
		if (!string.IsNullOrEmpty(nickName))
			timeLabel.text = string.Format(Localization.Localize("FRIEND11"), nickName);
		else
			timeLabel.text = string.Empty;

		if (userData_.isRealFriend)
		{
			// Linked friends load a picture into the texture. Others show a sprite named after
			// their character number, so character 3 uses sprite "3".
			SingletonMono<ImageCacheLoader>.Instance.LoadImage( userData_.data.pictureUrl, texture, userData_.userid, userData_.character, null, string.Empty );
		}
		else if (null != sprite)
		{
			sprite.spriteName = userData_.character.ToString();
		}

		// The new marker is shown once: isNew and the tab's new-icon flag are cleared as soon as
		// the row displays it. The marker sits 40 units right of the printed end of the name.
		if (MyFriendList.curTab == FRIEND_TAB.FRIEND && userData_.isNew == true)
		{
			newSprite.gameObject.SetActive(true);
			userData_.isNew = false;
			FriendManager.instance.SetFriendTapNewIcon(false);
			Vector2 textLenth = CommonUtil.CalculatePrintedSize(nameLabel);
			Vector3 imagePos = newSprite.gameObject.transform.localPosition;
			imagePos.x = nameLabel.transform.localPosition.x + textLenth.x + 40f;
			newSprite.gameObject.transform.localPosition = imagePos;
		}
		else
		{
			newSprite.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Hides all gift buttons and the timer, then on the friend tabs with gifting enabled shows one
	/// of: send-and-receive, receive, send, or the countdown. The accept button depends only on the
	/// requested tab.
	/// </summary>
	private void UpdateButton()
	{
		acceptBtn.gameObject.SetActive( MyFriendList.curTab == FRIEND_TAB.REQUESTED );
		
		if (null != sendBtn) sendBtn.gameObject.SetActive( false );
		if (null != sendAndRecvBtn) sendAndRecvBtn.gameObject.SetActive( false );
		if (null != recvBtn) recvBtn.gameObject.SetActive( false );
		if (null != timeObjectPoint) timeObjectPoint.SetActive ( false );
		
		if (MyFriendList.curTab == FRIEND_TAB.FRIEND || 0 == (int)MyFriendList.curTab)
		{
			if ( FriendManager.instance.myData.enabled_gift_cash == true) 
			{
				// Stops any running countdown by name before choosing, so repeated calls never
				// leave two timers running. Stopping by string only affects coroutines started by
				// string, as here.
				StopCoroutine ( "UpdateTimer" ); 
								
				if ( IsReceivable() )
				{
					if ( IsSendable() )
					{
						sendAndRecvBtn.gameObject.SetActive( true );
					}
					else
					{				
						recvBtn.gameObject.SetActive( true );
					}
				}
				else if ( IsSendable() )
				{
					sendBtn.gameObject.SetActive( true );
				}
				else
				{
					StartCoroutine ( "UpdateTimer" );
				}
			}
		}
	}

	/// <summary>
	/// Shows the countdown and rewrites it each second until IsSendable turns true, then redraws
	/// the buttons and ends. Shown value = cooldown - (remainTime + seconds since timeStamp); a
	/// cooldown of 3600, remainTime 1 and 10 s since the stamp show 3589.
	/// </summary>
	private IEnumerator UpdateTimer ()
	{		
		timeObjectPoint.SetActive ( true );
		UILabel label = timeObjectPoint.GetComponentInChildren<UILabel>();
		
		while (true)
		{
			if ( IsSendable() )
			{
				UpdateButton();
				yield break;
			}
		
			float elapsed = userData_.send_timer.remainTime + (Time.realtimeSinceStartup - userData_.send_timer.timeStamp);
			label.text = TimerManager.GetVeryShortKoreanTimeString( CommonData.friendpointCooltime - (int)elapsed );
				
			yield return new WaitForSeconds(1f);
		}
	}

	private void ClickSend()
	{
		SendFriendshipPoint();
	}

	private void SendFriendshipPoint()
	{
		// SendGift
		int type = FriendManager.instance.IsMyRealFriend(userData_.userid) ? 1 : 0;
		
		// type is 1 for a friend linked through the social account and 0 otherwise, sent with the
		// friend's openid.
		string url = "sendfriendshippnt?fopenid=" + userData_.userid;
		url += "&type=" + type;
		
		WWWUtil.instance.Get(url, gameObject, "onSuccessSend", "onFailSend", true, true);
	}

	private void ClickRecvAndSend()
	{
		SendGetFriendshipPoint();
	}

	/// <summary>
	/// Receives first; onSuccessRecvAndSend then sends, so a failed receive sends nothing.
	/// </summary>
	private void SendGetFriendshipPoint()
	{
		string url = "getfriendshippnt?fopenid=" + userData_.userid;

		WWWUtil.instance.Get(url, gameObject, "onSuccessRecvAndSend", "onFailRecv", true, true);
	}

	private void ClickRecv()
	{
		string url = "getfriendshippnt?fopenid=" + userData_.userid;
		WWWUtil.instance.Get(url, gameObject, "onSuccessRecv", "onFailRecv", true, true);
	}

	private void ClickVisit()
	{
		UserInfoMain.instance.userData = userData_;
		LobbySceneBase.instance.SwitchScene( LobbyScene.UserInfo, false );
	}

	/// <summary>
	/// The confirmation popup calls SendAccept by name on OK.
	/// </summary>
	private void ClickAccept()
	{
		PopupUI.instance.ShowOkCancel(string.Format(Localization.Localize("FRIEND1"), userData_.nick), gameObject, "SendAccept", string.Empty);
	}

	/// <summary>
	/// Asks for confirmation first. On the requested tab this refuses the request instead of
	/// deleting; other tabs do nothing.
	/// </summary>
	private void ClickDelete()
	{
		switch (MyFriendList.curTab)
		{
		case FRIEND_TAB.FRIEND:
			PopupUI.instance.ShowOkCancel(string.Format(Localization.Localize("FRIEND12"), userData_.nick), gameObject, "SendDelete", string.Empty);
			break;
			
		case FRIEND_TAB.REQUESTED:
			PopupUI.instance.ShowOkCancel(string.Format(Localization.Localize("FRIEND14"), userData_.nick), gameObject, "SendRefuse", string.Empty);
			break;
			
		default:
			break;
		}
	}

	private void SendAccept()
	{
		string url = "acceptfriend?fopenid=" + userData_.userid;
		WWWUtil.instance.Get(url, gameObject, "onSuccessAccept", "onFailAccept", true, true);
	}
	
	private void SendDelete()
	{
		string url = "deletefriend?fopenid=" + userData_.userid;
		
		WWWUtil.instance.Get(url, gameObject, "onSuccessDelete", "onFailDelete", true, true);
	}

	/// <summary>
	/// Cancel and refuse share onSuccessDelete and pass no failure handler.
	/// </summary>
	private void SendCancel()
	{
		string url = "canceladdfriend?fopenid=" + userData_.userid;
		WWWUtil.instance.Get(url, gameObject, "onSuccessDelete", string.Empty, true, true);
	}

	private void SendRefuse()
	{
		string url = "refusefriend?fopenid=" + userData_.userid;
		WWWUtil.instance.Get(url, gameObject, "onSuccessDelete", string.Empty, true, true);
	}

	/// <summary>
	/// Marks the user as a friend and new before the row leaves the requests list, so the friend
	/// tab shows the new marker.
	/// </summary>
	private void onSuccessAccept()
	{
		userData_.buddystate = FRIEND_STATE.ISFRIEND;
		userData_.isNew = true;
		
		DeleteSlot();
		FriendManager.instance.SetFriendTapNewIcon(true);
	}

	/// <summary>
	/// Only two server error codes get a popup; any other error shows nothing here.
	/// </summary>
	private void onFailAccept(string error)
	{
		if ("max-friend" == error)
		{
			PopupUI.instance.ShowOk(Localization.Localize("FRIEND8"), null, string.Empty);
		}
		else if ("friend-cannot-recv" == error)
		{
			PopupUI.instance.ShowOk(string.Format(Localization.Localize("FRIEND5"), userData_.nick), null, string.Empty);
		}
	}
	
	private void onSuccessDelete()
	{
		userData_.buddystate = FRIEND_STATE.NOT;
		
		DeleteSlot();
	}

	private void onFailDelete(string error)
	{
		if ("delete-count-over" == error)
		{
			PopupUI.instance.ShowOk(Localization.Localize("FRIEND15"), null, string.Empty);
		}
	}
	
	/// <summary>
	/// Reads the blocked flag, mission updates, the leaderboard send count and the new friendship
	/// total. The total's difference from the old value drives the floating count: 120 before and
	/// 130 after shows "+10".
	/// </summary>
	private void onSuccessSend(string text)
	{
		// Result
		int diff = 0;
		bool isBlocked = false;
		
		JsonReader reader = new JsonReader(text);
		while (reader.Read())
		{
			if (JsonUtil.IsPropertyName(reader, "block-message?"))
			{
				isBlocked = JsonUtil.GetValueBoolean(reader);
			}
			else if (JsonUtil.IsPropertyName(reader, "mission_list"))
			{
				MissionManager.UpdateMissionList(reader, true, true, false);
			}
			else if (JsonUtil.IsPropertyName(reader, "friendship_send_cnt"))
			{
				Plugins.GameCenter.ReportScore(PluginsGameCenter.eLeaderBoardID.TotalNumberOfSendingFriendPoint, JsonUtil.GetValueInt( reader ) );
			}
			else if (JsonUtil.IsPropertyName(reader, "friendship_pnt"))
			{
				int newValue = JsonUtil.GetValueInt(reader);
				diff = newValue - FriendManager.instance.myData.friendship;
				FriendManager.instance.myData.friendship = newValue;
			}
		}
		
		userData_.message_blocked = isBlocked;
		// Restarts the cooldown. remainTime 1 with a stamp one second ahead makes elapsed 0 right
		// now, so IsSendable stays false until the full cooldown passes.
		userData_.send_timer.remainTime = 1;
		userData_.send_timer.timeStamp = 1 + Time.realtimeSinceStartup;
		UpdateButton();
		
		AudioManager.PlaySFX("Heart_send", 0f);

		// The social message goes only to linked friends who have not blocked messages, and only
		// while logged in.
		if (Plugins.facebook.IsLoggedIn && false == userData_.isMessageBlocked && userData_.isRealFriend)
		{
			SendSocialMessage();
		}
		
		SingletonMono<EventManager>.Instance.dispatchEvent(new CustomEventObj( CustomEventObj.UI_UPDATE ));
		OnSendHeartCountEffect(diff);
		
		NMLog.GiftFPoint(userData_.data.openid);
	}
	
	private void onFailSend(string error)
	{
		// A failure starts the cooldown the same way, so the button cannot be pressed again at
		// once.
		userData_.send_timer.remainTime = 1;
		userData_.send_timer.timeStamp = 1 + Time.realtimeSinceStartup;
		UpdateButton();
		
		AudioManager.PlaySFX("Heart_send", 0f);
	}

	private void SendSocialMessage()
	{
		Plugins.facebook.AppRequest(userData_.data.fbid, string.Empty, string.Format(Localization.Localize("FRIEND24"), FriendManager.instance.myData.data.nickName));
	}

	private void onTutorialSend()
	{
		// Applies the same cooldown and sound as a send, without making a request here.
		userData_.message_blocked = false;
		userData_.send_timer.remainTime = 1;
		userData_.send_timer.timeStamp = 1 + Time.realtimeSinceStartup;
		UpdateButton();
		
		AudioManager.PlaySFX("Heart_send", 0f);
	}

	private void onSuccessRecv(string text)
	{
		// Result
		JsonReader reader = new JsonReader(text);
		while (reader.Read())
		{
			if (JsonUtil.IsPropertyName(reader, "friendship_pnt"))
			{
				FriendManager.instance.myData.friendship = JsonUtil.GetValueInt(reader);
			}
		}
		
		SingletonMono<EventManager>.Instance.dispatchEvent(new CustomEventObj( CustomEventObj.UI_UPDATE ));

		// A zero receive time marks the gift as collected before the buttons redraw.
		userData_.recv_timer.remainTime = 0;
		UpdateButton();
	}

	private void onSuccessRecvAndSend(string text)
	{
		onSuccessRecv(text);
		SendFriendshipPoint();
	}

	private void onFailRecv(string error)
	{
		if ("max-today-pnt" == error)
		{
			PopupUI.instance.ShowOk(Localization.Localize("ERROR23"), null, string.Empty);
		}
	}

	private void DeleteSlot()
	{
		// Asks the parent grid to remove this row. SendMessage here requires a receiver and logs
		// an error if none handles it.
		transform.parent.SendMessage("DeleteSlot", userData_);
	}
	
	private bool IsSendable()
	{
		// remainTime 0 means sendable at once. Otherwise elapsed is remainTime plus the seconds
		// since timeStamp, compared strictly against the cooldown.
		if ( userData_.send_timer.remainTime == 0 ) return true;

		float elapsed = userData_.send_timer.remainTime + (Time.realtimeSinceStartup - userData_.send_timer.timeStamp);
		return elapsed > CommonData.friendpointCooltime;
	}

	private bool IsReceivable()
	{
		return false;
	}

	private FRIEND_TAB curTab
	{
		get { return MyFriendList.curTab; }
	}

	public bool IsTutorialDummyFriend()
	{
		return FriendMain.TUTORIAL_DUMMY_USERID == userData_.userid;
	}

	private void OnSendHeartCountEffect(int cnt)
	{
		// Copies the template under the camera for its layer at the template's world position,
		// then fades it and raises it 50 units.
		if(heartCntObj != null) return;

		heeartObject.transform.FindChild("Label").GetComponent<UILabel>().text = "+" + cnt.ToString();

		heartCntObj = Instantiate(heeartObject.gameObject) as GameObject;
		heartCntObj.SetActive(true);
			
		Transform t = heartCntObj.transform;
		t.parent = NGUITools.FindCameraForLayer(heartCntObj.layer).transform;
		t.transform.localScale = heeartObject.transform.localScale;
		t.transform.position = heeartObject.transform.position;
			
		heartCntObj.GetComponent<TweenAlpha>().Play(true);
		
		TweenPosition tweenPos = heartCntObj.GetComponent<TweenPosition>();
		tweenPos.from = t.transform.localPosition;
		Vector3 toV = t.transform.localPosition;
		toV.y += 50;
		tweenPos.to = toV;
		
		tweenPos.Play(true);
	}

	private void FinishHeartCountEffect()
	{
		// Clearing the field lets the next send show a new effect.
		NGUITools.Destroy(heartCntObj);
		heartCntObj = null;
	}
}
