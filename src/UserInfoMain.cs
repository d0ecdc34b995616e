/*
 * Shows a user's lobby profile. Enabling it with userData set requests that user's friend info,
 * and onSuccess parses the response into slot character ids, a character list and privacy flags.
 * UpdateUI then fills the currency labels, profile image, nickname, three character slots and
 * friend buttons. From here the player can send a friend request (ClickAdd, confirmed by popup,
 * then SendAdd) or send friendship points (ClickSend). The send cooldown is kept on
 * userData.send_timer and counted down by the UpdateTimer coroutine. Reset clears the view and
 * userData on back navigation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class UserInfoMain : MonoBehaviour {
	
	public UILabel cashLabel;
	public UILabel coinLabel;
	public UILabel friendPointLabel;
	public LobbyCharacterView characterView;
	public UILabel[] nameLabel;
	public UIImageGauge[] gradeGauges;
	
	public UITexture profileTexture;
	public UILabel nickLabel;
	public UISprite kakaoSprite;
	
	public UIButton addButton;
	public GameObject friendInfo;
	public UIButton sendButton;
	public GameObject timeObjectPoint;
	
	/// <summary>
	/// Character serial numbers for the three lineup slots, taken from the detail response; 0 is
	/// treated as an empty slot by GetCharacterData.
	/// </summary>
	int csn_;
	int slot2csn_;
	int slot3csn_;
	
	public UserData userData;
	
	public List<CharacterData> character_list = new List<CharacterData>();

	/// <summary>
	/// When true, UpdateUI skips loading the profile picture; onSuccess clears it for a real
	/// friend.
	/// </summary>
	bool block_info_;
	bool is_guest_;
	
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null while no instance is alive.
	/// </summary>
	public static UserInfoMain instance;
	
	void Awake() {
		instance = this;
		
		if(LobbySceneBase.instance != null)
			LobbySceneBase.instance.userInfoMain = gameObject;
		
		friendInfo.SetActive(false);
		// Assumes at least three gauges, one per slot.
		for(int i=0; i<3; ++i) {
			gradeGauges[i].SetCount(0);
		}
	}
	
	void OnDestroy() {
		instance = null;
	}
	
	/// <summary>
	/// Does nothing until userData holds a non-empty userid; the cached GET answers through the
	/// onSuccess message on this object.
	/// </summary>
	public void Refresh(){
		if (userData == null) {
			return;
		}
		
		if(string.IsNullOrEmpty(userData.userid)){
			return;
		}
		
		Debug.Log(userData.userid);
		
		string url = "friendinfo?fopenid=" + userData.userid;
		WWWUtil.instance.CachedGet(url, gameObject, "onSuccess");
	}
	
	void OnEnable() {
		Refresh();
	}
	
	void OnBack() {
		Reset();
	}
	
	/// <summary>
	/// Clears userData, so later OnEnable refreshes are skipped until a caller assigns new data.
	/// </summary>
	void Reset() {
		userData = null;
		
		for(int i=0; i<3; ++i) {
			characterView.LoadCharacter(i + 1, 0);
			nameLabel[i].text = string.Empty;
			gradeGauges[i].SetCount(0);
		}
		
		profileTexture.transform.parent.gameObject.SetActive(false);
		profileTexture.mainTexture = null;
		nickLabel.text = string.Empty;
		kakaoSprite.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// The inner loop stops at the first object end it sees, taken as the end of detail;
	/// ParseCharacterList consumes the character objects itself, so their ends do not trigger that
	/// break.
	/// </summary>
	void onSuccess(string text){
		JsonReader reader = new JsonReader(text);
		
		while(reader.Read()){
			if(JsonUtil.IsPropertyName(reader, "detail")){
				while(reader.Read()){
					if(JsonUtil.IsObjectEndToken(reader)){
						break;
					}
					if (JsonUtil.IsPropertyToken(reader)){
						if(JsonUtil.IsPropertyName(reader, "csn")){
							csn_ = JsonUtil.GetValueInt(reader);
						}
						else if(JsonUtil.IsPropertyName(reader, "slot2_csn")){
							slot2csn_ = JsonUtil.GetValueInt(reader);
						}
						else if(JsonUtil.IsPropertyName(reader, "slot3_csn")){
							slot3csn_ = JsonUtil.GetValueInt (reader);
						}
						else if (JsonUtil.IsPropertyName(reader, "img_url")) {
							// A picture URL already on userData takes precedence over the
							// decrypted img_url.
							if(string.IsNullOrEmpty(userData.data.pictureUrl)) {
								userData.data.pictureUrl = CryptUtil.AESDecryptURL(JsonUtil.GetValue(reader));
							}
						}
						else if (JsonUtil.IsPropertyName(reader, "block_info")) {
							block_info_ = JsonUtil.GetValueBoolean(reader);
						}
						else if (JsonUtil.IsPropertyName(reader, "is_guest")) {
							is_guest_ = JsonUtil.GetValueBoolean(reader);
						}
						else if (JsonUtil.IsPropertyName(reader, "characters")) {
							ParseCharacterList(reader);
						}
						else if(JsonUtil.IsPropertyName(reader, "hunt_pnt")) {
							userData.hunt_score = JsonUtil.GetValueInt(reader);
						}
						else if(JsonUtil.IsPropertyName(reader, "survival_score")) {
							userData.survival_score = JsonUtil.GetValueInt(reader);
						}
					}
				}
			}
		}
		
		// The character in the first slot becomes userData.character, which the profile image load
		// and the level lookup after a friend add both use.
		int idx = character_list.FindIndex(x => x.csn == csn_);
		if(idx >= 0) {
			userData.character = character_list[idx].character;
		}
		
		if(FriendManager.instance.IsMyRealFriend(userData.userid)) {
			block_info_ = false;
		}
		
		// The final URL is whatever FriendManager.FindUserPictureURL returns for this user id,
		// given the parsed URL.
		userData.data.pictureUrl = FriendManager.instance.FindUserPictureURL(userData.userid, userData.data.pictureUrl); 
		
		UpdateUI();
	}
	
	/// <summary>
	/// Accepts either an array of character objects or a single object: without an array start, the
	/// first object end stops reading. It is called only for a characters property, so a response
	/// without one keeps the previous list.
	/// </summary>
	void ParseCharacterList(JsonReader reader) {
		character_list.Clear();
		
		CharacterData data = null;
		
		bool array_list = false;
		
		while(reader.Read()){
			if(JsonUtil.IsArrayStartToken(reader)) {
				array_list = true;
			}
			
			if(JsonUtil.IsArrayEndToken(reader)){
				break;
			}
			
			if(JsonUtil.IsObjectStartToken(reader)) {
				data = new CharacterData();
			}
			else if(JsonUtil.IsObjectEndToken(reader)) {
				character_list.Add(data);
				if(array_list == false) {
					break;
				}
			}
			else if(JsonUtil.IsPropertyToken(reader)) {
				if(JsonUtil.IsPropertyName(reader, "exp")) {
					data.exp = JsonUtil.GetValueInt(reader);
				}
				else if(JsonUtil.IsPropertyName(reader, "enchant_lv")) {
					data.enchant_lv = JsonUtil.GetValueInt(reader);
				}
				else if(JsonUtil.IsPropertyName(reader, "csn")) {
					data.csn = JsonUtil.GetValueInt(reader);
				}
				else if(JsonUtil.IsPropertyName(reader, "ctype")) {
					data.character = JsonUtil.GetValueInt(reader);
				}
				else if(JsonUtil.IsPropertyName(reader, "weapon_item_id")) {
					data.weapon_item_id = JsonUtil.GetValueInt(reader);
				}
				else if(JsonUtil.IsPropertyName(reader, "armor_item_id")) {
					data.armor_item_id = JsonUtil.GetValueInt(reader);
				}
				else if(JsonUtil.IsPropertyName(reader, "necklace_item_id")) {
					data.necklace_item_id = JsonUtil.GetValueInt(reader);
				}
				else if(JsonUtil.IsPropertyName(reader, "ring_item_id")) {
					data.ring_item_id = JsonUtil.GetValueInt(reader);
				}
			}
		}
	}
	
	void UpdateUI() {
		MyData m = FriendManager.instance.myData;
		
		// A negative cash amount is shown as a dash.
		if(m.cash >= 0) {
			cashLabel.text = CommonUtil.GetNumFromLanguage(m.cash);
		}
		else {
			cashLabel.text = "-";
		}
		
		coinLabel.text = CommonUtil.GetNumFromLanguage(m.coin);
		friendPointLabel.text = m.friendship + "/1000";
		
		profileTexture.transform.parent.gameObject.SetActive(true);
		
		// Blocked users get no image load; the frame is still shown with whatever texture it
		// holds.
		if(block_info_ == false) {
			SingletonMono<ImageCacheLoader>.Instance.LoadImage(userData.data.pictureUrl, profileTexture, userData.userid, userData.character);
		}
		
		nickLabel.text = userData.nick;
		kakaoSprite.gameObject.SetActive(userData.isRealFriend);
		
		addButton.gameObject.SetActive(false);
		sendButton.gameObject.SetActive(false);
		timeObjectPoint.SetActive(false);
		
		// The own profile or a guest gets a disabled add button; a friend gets the send or
		// cooldown controls; any other non-dummy user gets an add button that is disabled while a
		// request is pending; dummy friends get neither.
		if(FriendManager.instance.IsMyUserId(userData.userid) || is_guest_){
			addButton.gameObject.SetActive(true);
			addButton.isEnabled = false;
		}
		else if(userData.isRealFriend || userData.buddystate == FRIEND_STATE.ISFRIEND)
		{
			UpdateButton(); 
		}
		else if(userData.isDummyFriend == false) {
			addButton.gameObject.SetActive(true);
			addButton.isEnabled = (userData.buddystate == FRIEND_STATE.REQUEST) ? false : true;
		}
		
		// EnableButton and DisableButton also toggle friendInfo and the icon tween to match the
		// add button's state.
		if(addButton.gameObject.activeSelf) {
			if(addButton.isEnabled) {
				EnableButton();
			}
			else {
				DisableButton();
			}
		}
		
		for(int i=0; i<3; ++i) {
			CharacterData data = GetCharacterDataBySlotIndex(i+1);
			if(data != null) {
				characterView.LoadCharacter(i + 1, data.character);
				// The bracketed hex codes are label color markup around the localized level text
				// and the name.
				nameLabel[i].text = "[EEAC4D]" + Localization.Localize("PRIVETOR_COMMON_LEVEL") + data.level + " [FFFFFF]" + data.name;
				gradeGauges[i].SetCharacter(data.character);
			}
			else {
				characterView.LoadCharacter(i + 1, 0);
				nameLabel[i].text = string.Empty;
				gradeGauges[i].SetCount(0);
			}
		}
	}
	
	/// <summary>
	/// Maps slots 1 to 3 to their stored serial numbers; any other index resolves to csn 0 and
	/// returns null.
	/// </summary>
	public CharacterData GetCharacterDataBySlotIndex(int slotIndex) {
		int csn = 0;
		
		if(slotIndex == 1) {
			csn = csn_;
		}
		else if(slotIndex == 2) {
			csn = slot2csn_;
		}
		else if(slotIndex == 3) {
			csn = slot3csn_;
		}
		
		return GetCharacterData(csn);
	}
	
	public CharacterData GetCharacterData(int csn) {
		if(csn == 0) {
			return null;
		}
		
		foreach(CharacterData data in character_list) {
			if(data.csn == csn) {
				return data;
			}
		}
		
		return null;
	}
	
	void ClickAdd() {
		// The popup sends SendAdd to this object when the player confirms.
		PopupUI.instance.ShowOkCancel(string.Format(Localization.Localize("FRIEND1"), userData.nick), gameObject, "SendAdd", string.Empty);
	}
	
	void SendAdd() {
		string url = "addfriend?fopenid="+userData.userid;
		WWWUtil.instance.Get(url, gameObject, "onSuccessAdd", "onFailAdd", true);
	}
	
	void onSuccessAdd(string text){
		JsonReader reader = new JsonReader(text);
		
		while(reader.Read()){
			if(JsonUtil.IsPropertyName(reader, "ret")) {
				// ret 0 means the friendship was made at once; any other value records a pending
				// request.
				if(JsonUtil.GetValueInt(reader) == 0)
				{
					PopupUI.instance.ShowOk(string.Format(Localization.Localize("FRIEND9"),userData.nick), null, string.Empty);
					userData.buddystate = FRIEND_STATE.ISFRIEND;
					userData.isNew = true;
					NMLog.AddFriend(userData.userid, userData.nick);
				}
				else 
				{
					PopupUI.instance.ShowOk(string.Format(Localization.Localize("FRIEND10"),userData.nick), null, string.Empty);
					userData.buddystate = FRIEND_STATE.REQUEST;
					NMLog.RequestFriend(userData.userid, userData.nick);
				}
			}
			else if(JsonUtil.IsPropertyName(reader, "exp")) {
				userData.level = CharacterDataManager.GetLevel(JsonUtil.GetValueInt(reader), userData.character);
			}
			else if(JsonUtil.IsPropertyName(reader, "mission_list")) {
				MissionManager.UpdateMissionList(reader, update:true);
			}
		}
		
		DisableButton();
		// The add button ends up disabled either way, and the user is registered with
		// FriendManager only if it does not already know them.
		if(FriendManager.instance.FindUserData(userData.userid) == null) {
			FriendManager.instance.AddFriend(userData);
		}
	}
	
	/// <summary>
	/// Maps known server error codes to popups; unrecognized codes show nothing.
	/// </summary>
	void onFailAdd(string error){
		if("already-friend" == error) {
			PopupUI.instance.ShowOk(string.Format(Localization.Localize("FRIEND2"), userData.nick), null, string.Empty);
		}
		else if("already-request" == error ) {
			PopupUI.instance.ShowOk(string.Format(Localization.Localize("FRIEND3"), userData.nick), null, string.Empty);
		}
		else if("max-request" == error)	{
			PopupUI.instance.ShowOk(Localization.Localize("FRIEND4"), null, string.Empty);
		}
		else if("max-friend" == error) {
			PopupUI.instance.ShowOk(Localization.Localize("FRIEND8"), null, string.Empty);
		}
		else if("friend-cannot-recv" == error) {
			PopupUI.instance.ShowOk(string.Format(Localization.Localize("FRIEND5"), userData.nick), null, string.Empty);
		}
		else if("cooltime" == error) {
			PopupUI.instance.ShowOk(Localization.Localize("FRIEND6"), null, string.Empty);
		}
	}
	
	void ClickSend() {
		SendFriendshipPoint();
	}
	
	void SendFriendshipPoint(){
		// type is 1 for a real friend and 0 otherwise.
		int type = FriendManager.instance.IsMyRealFriend(userData.userid) ? 1 : 0;
		
		string url = "sendfriendshippnt?fopenid=" + userData.userid;
		url += "&type=" + type ;
		
		WWWUtil.instance.Get(url, gameObject, "onSuccessSend");
	}
	
	void onSuccessSend(string text){
		int diff = 0;
		bool blocked = false;
		
		JsonReader reader = new JsonReader(text);
		while(reader.Read()){
			if(JsonUtil.IsPropertyName(reader, "block-message?")){
				blocked = JsonUtil.GetValueBoolean(reader);
			}
			else if(JsonUtil.IsPropertyName(reader, "mission_list")) {
				MissionManager.UpdateMissionList(reader, update:true);
			}
			else if(JsonUtil.IsPropertyName(reader, "friendship_send_cnt")) {
				Plugins.GameCenter.ReportScore(PluginsGameCenter.eLeaderBoardID.TotalNumberOfSendingFriendPoint, JsonUtil.GetValueInt(reader));
			}
			else if(JsonUtil.IsPropertyName(reader, "friendship_pnt")) {
				int cur = JsonUtil.GetValueInt(reader);
				// Replaces the local friendship total with the server's current value.
				diff = cur - FriendManager.instance.myData.friendship;
				FriendManager.instance.myData.friendship = cur;
			}
		}
		userData.message_blocked = blocked;
		// remainTime 1 and a timestamp one second ahead cancel out in IsSendable, so elapsed
		// equals the seconds since this send, while the nonzero remainTime keeps the cooldown
		// check active.
		userData.send_timer.remainTime = 1f;
		userData.send_timer.timeStamp = 1f + Time.realtimeSinceStartup;
		
		UpdateButton();
		
		AudioManager.PlaySFX("Heart_send");
		
		// Refreshes the labels so the new friendship total shows.
		UpdateUI();
		
		// A social app request goes out only when logged in, the recipient is not message-blocked
		// and is a real friend.
		if(Plugins.facebook.IsLoggedIn && !userData.isMessageBlocked && userData.isRealFriend) {
			SendSocialMessage();
		}
		
		NMLog.GiftFPoint(userData.data.openid);
	}
	
	void SendSocialMessage() {
		Plugins.facebook.AppRequest(userData.data.fbid, string.Empty, string.Format(Localization.Localize("FRIEND24"), FriendManager.instance.myData.data.nickName));
	}
	
	/// <summary>
	/// remainTime 0 means no cooldown is pending. Otherwise, elapsed is remainTime plus the seconds
	/// since timeStamp: 100 s after a send it is 1 + (t0 + 100 - (t0 + 1)) = 100. Sending reopens
	/// once elapsed exceeds CommonData.friendpointCooltime.
	/// </summary>
	bool IsSendable() {
		if (userData.send_timer.remainTime == 0) {
			return true;
		}
		float elapsed = userData.send_timer.remainTime + (Time.realtimeSinceStartup - userData.send_timer.timeStamp);
		return (elapsed > CommonData.friendpointCooltime);
	}
	
	void UpdateButton() {
		// Send controls change only when myData.enabled_gift_cash is set; otherwise the method
		// leaves them as they are.
		if(FriendManager.instance.myData.enabled_gift_cash)
		{
			// Stopping by name first keeps a single countdown running.
			StopCoroutine("UpdateTimer");
			
			sendButton.gameObject.SetActive(false);
			timeObjectPoint.SetActive(false);
			// A sendable friend gets the send button; otherwise the countdown coroutine shows the
			// timer until the cooldown ends.
			if (userData.isFriend) {
				if(IsSendable()) {
					sendButton.gameObject.SetActive(true);
				}
				else {
					StartCoroutine("UpdateTimer");
				}
			}
		}
	}
	
	/// <summary>
	/// Once the cooldown ends, it calls UpdateButton, which hides the timer and shows the send
	/// button, then exits.
	/// </summary>
	IEnumerator UpdateTimer() {
		timeObjectPoint.SetActive(true);
		UILabel label = timeObjectPoint.GetComponentInChildren<UILabel>();
		while (true) {
			if(IsSendable()) {
				UpdateButton();
				yield break;
			}
			
			float elapsed = userData.send_timer.remainTime + (Time.realtimeSinceStartup - userData.send_timer.timeStamp);
			// Shows the whole seconds left: the cooldown minus truncated elapsed time.
			label.text = TimerManager.GetVeryShortKoreanTimeString(CommonData.friendpointCooltime - (int)elapsed);
			yield return new WaitForSeconds(1.0f);
		}
	}
	
	/// <summary>
	/// Returns the slot (1 to 3) holding this serial number, or 0 if none; slots are checked in
	/// order, so slot 1 wins if serials repeat.
	/// </summary>
	public int GetUsingSlot(int csn) {
		if(csn == csn_) {
			return 1;
		}
		else if(csn == slot2csn_) {
			return 2;
		}
		else if(csn == slot3csn_) {
			return 3;
		}
		
		return 0;
	}
	
	void EnableButton() {
		addButton.isEnabled = true;
		friendInfo.SetActive(true);
		TweenScale ts = addButton.transform.GetChild(0).GetComponent<TweenScale> ();
		ts.enabled = true;
	}
	void DisableButton() {
		addButton.isEnabled = false;
		friendInfo.SetActive(false);
		TweenScale ts = addButton.transform.GetChild(0).GetComponent<TweenScale> ();
		// The icon is set to a fixed 200x200 scale before its tween is stopped, so it rests at
		// that scale rather than mid-animation.
		CommonUtil.SetLocalScale (ts.gameObject, 200, 200);
		ts.enabled = false;
	}
}
