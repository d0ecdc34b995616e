/*
 * Builds the lobby friend grid from FriendManager's friend list and hands the entries to a
 * UICustomGrid, together with two fixed button slots. Before building, it can first refresh that
 * list with a server request keyed by the Facebook ids of real friends. The selected friend's id
 * lives in SharedData.friendUserId. Slot objects change it through SelectFriend and UnselectFriend
 * via SendMessage, and each change is broadcast back to the slots as onSelectFriend. LateUpdate
 * moves an arrow sprite under the selected slot or the random-friend button every frame. A random
 * friend is drawn from FriendManager's pool, fetched from the server when the pool is empty, and
 * shown as an extra slot over the random-friend button.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Main script for lobby friend list panel
/// </summary>
public class FriendList : MonoBehaviour {
	public GameObject prefab;
	public UILabel nameLabel;
	public UISprite arrowSprite;

	/// <summary>
	/// Set in Start, so OnEnable skips the first enable, which comes before Start, and only Start
	/// sends the initial request.
	/// </summary>
	bool isStarted_;
	UICustomGrid grid_;
	/// <summary>
	/// Index of the selected friend in grid_'s data, or -1 when nothing is selected or the
	/// selection is the random friend; LateUpdate reads it to place the arrow.
	/// </summary>
	int selectedIndex_ = -1;

	/// <summary>
	/// Found by clone name after UpdateList adds the random-friend slot prefab, so it is null until
	/// the first UpdateList; UpdateRandomFriendUI places the random friend's slot at its position.
	/// </summary>
	private Transform mRandomFriendBtn;
	private GameObject mAddFriendBtn;
	
	void Awake() {
		grid_ = GetComponent<UICustomGrid>();
	}
	
	void Start() {
		isStarted_ = true;
		SendGetFBFriendList ();
	}

	private void OnEnable()
	{
		if (!isStarted_)
			return;
		
		// Coming back from the Friend scene reuses the current grid instead of requesting the list
		// again.
		if (!LobbySceneBase.IsPrevScene(LobbyScene.Friend))
			SendGetFBFriendList ();
	}

	private void OnDisable()
	{
	}

	void LateUpdate() {
		if (selectedIndex_ >= 0) {
			// The arrow sits at a fixed offset below the slot, with x clamped to the visible clip
			// range; e.g. a panel localPosition.x of -200 and a clipRange.z of 600 clamp x into
			// 200..800. TransformPoint then turns the local point into the world position the
			// arrow needs.
			Vector3 pos = grid_.GetSlotLocalPosition(selectedIndex_, 0F);
			pos.x += 85F;
			pos.y -= 160F;
			pos.z -= 30F;

			UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
			float widgetPosX = panel.cachedTransform.localPosition.x;
			pos.x = Mathf.Clamp(pos.x, -widgetPosX, panel.clipRange.z - widgetPosX);

			pos = transform.TransformPoint(pos);
			arrowSprite.transform.position = pos;
		}
		else if ((FriendManager.instance.RandomFriendData != null) && (FriendManager.instance.RandomFriendData.userid == SharedData.friendUserId))
		{

			// Same placement as above, but anchored to the random-friend button because the random
			// friend has no grid index.
			Vector3 pos = mRandomFriendBtn.localPosition;
			pos.x += 85F;
			pos.y -= 160F;
			pos.z -= 30F;
			
			UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
			float widgetPosX = panel.cachedTransform.localPosition.x;
			pos.x = Mathf.Clamp(pos.x, -widgetPosX, panel.clipRange.z - widgetPosX);
			
			pos = transform.TransformPoint(pos);
			arrowSprite.transform.position = pos;
		}
	}
	
	/// <summary>
	/// Builds a query such as
	/// getfacebookfriendlist?my_fbid=&lt;id&gt;&amp;ffbids=&lt;a&gt;,&lt;b&gt;. The request is sent
	/// only when logged in with at least one real friend; otherwise the grid is rebuilt straight
	/// from cached data. Success calls OnFBFriendList and failure calls UpdateList, so the grid is
	/// refreshed either way.
	/// </summary>
	private void SendGetFBFriendList() {
		if (FB.IsLoggedIn) {
			var sb = new System.Text.StringBuilder(10000);
			sb.Append("getfacebookfriendlist?my_fbid=").Append(FB.UserId);
			
			var guildList = FriendManager.instance.GetRealFriendList();
			if ((guildList != null) && (guildList.Count > 0)) {
				sb.Append("&ffbids=");
				// Commas go only between ids, so ids 11 and 22 give "11,22".
				for (int index = 0, max = guildList.Count; index < max; index++) {
					if (index != 0) {
						sb.Append(",");
					}
					sb.Append(guildList[index].fbid);
				}
				WWWUtil.instance.Get(sb.ToString(), gameObject, "OnFBFriendList", "UpdateList", true, true);
			} else {
				UpdateList();
			}
		} else {
			UpdateList();
		}
	}
	
	void OnFBFriendList(string text) {
		// FriendManager parses the response first, so UpdateList reads the refreshed list.
		FriendManager.instance.FriendList(text);

		UpdateList();
	}
	
	/// <summary>
	/// Keeps entries that have a userid, are real friends or have ISFRIEND buddystate, and pass
	/// CheckLoginTime. It then sorts them and gives them to the grid.
	/// </summary>
	void UpdateList() {
		var list = new List<object>();
		IList<UserData> fullList = FriendManager.instance.GetFriendList();
		
		for (int index = 0, max = fullList.Count; index < max; index++) {
			if(string.IsNullOrEmpty(fullList[index].userid)){
				continue;
			}
			
			if(!fullList[index].isRealFriend && fullList[index].buddystate != FRIEND_STATE.ISFRIEND){
				continue;
			}

			if (!CheckLoginTime(fullList[index]))
			{
				continue;
			}

			list.Add(fullList[index]);
		}
		
		// SortByLevel casts each element to UserData, so this list must hold only UserData.
		list.Sort(new Comparison<object>(SortByLevel));
		grid_.SetDataList(prefab, list);
		// Each button slot is added only when its cached reference is null, so rebuilds don't
		// stack duplicate buttons.
		if ((UnityEngine.Object)mRandomFriendBtn == (UnityEngine.Object)null)
		{
			GameObject randomFriendBtn = Resources.Load ("ui/RandomFriendListSlot") as GameObject;
			grid_.AddObject ( randomFriendBtn );
			mRandomFriendBtn = grid_.transform.FindChild ("RandomFriendListSlot(Clone)");
		}
		
		if ((UnityEngine.Object)mAddFriendBtn == (UnityEngine.Object)null)
		{
			GameObject randomFriendBtn = Resources.Load ("ui/AddFriendListSlot") as GameObject;
			grid_.AddObject ( randomFriendBtn );
			mAddFriendBtn = grid_.transform.FindChild ("AddFriendListSlot(Clone)").gameObject;
		}
		grid_.repositionNow = true;
		
		// The arrow is hidden here and shown again by UpdateSelectedIndex when a selection exists.
		arrowSprite.gameObject.SetActive(false);
		if (string.IsNullOrEmpty(SharedData.friendUserId)) {
			// Auto-select takes only the first sorted entry. Sorting puts friends with a finished
			// pickup timer first, so if list[0] is still on cooldown, every entry is.
			if (SharedData.friendAutoSelect && (list.Count > 0)) {
				UserData userData = list[0] as UserData;
				if(userData.pickup_timer.remainTime <= 0){
					SelectFriend(userData);
				}
			}
		}
		else {
			UpdateSelectedIndex();
		}
		
		// The parent panel's vertical clip offset is reset to 0 on every rebuild.
		UIPanel panel = transform.parent.GetComponent<UIPanel>();
		Vector4 clipRange = panel.clipRange;
		clipRange.y = 0;
		panel.clipRange = clipRange;
	}

	/// <summary>
	/// Dummy friends always pass; any other friend passes only while login_timer.remainTime is
	/// under 259200.
	/// </summary>
	private bool CheckLoginTime(UserData userData)
	{
		if (userData.isDummyFriend)
			return true;

		return (userData.login_timer.remainTime < 259200f);	// 3day
	}

	/// <summary>
	/// Order: a finished pickup timer first, then higher level, higher grade, dummy before
	/// non-dummy, and finally nick by string.Compare. Example: A at level 10 and ready sorts before
	/// B at level 20 on cooldown.
	/// </summary>
	public static int SortByLevel(object a, object b) {
		UserData userData1 = (UserData)a;
		UserData userData2 = (UserData)b;

		if(userData1.pickup_timer.remainTime <= 0 && userData2.pickup_timer.remainTime > 0){
			return -1;
		}
		else if(userData1.pickup_timer.remainTime > 0 && userData2.pickup_timer.remainTime <= 0){
			return 1;
		}

		int grade1 = CharacterDataManager.GetCharacterGrade(userData1.character);
		int grade2 = CharacterDataManager.GetCharacterGrade(userData2.character);

		if (userData1.level > userData2.level) {
			return -1;
		}
		else if (userData1.level < userData2.level) {
			return 1;
		}
		else if (grade1 > grade2) {
			return -1;
		}
		else if (grade1 < grade2) {
			return 1;
		}
		else if (userData1.isDummyFriend && !userData2.isDummyFriend) {
			return -1;
		}
		else if(!userData1.isDummyFriend && userData2.isDummyFriend) {
			return 1;
		}
		return string.Compare(userData1.nick, userData2.nick);
	}
	
	/// <summary>
	/// Passing null clears the selection. A real friend with a nickName is labelled
	/// "nickName(nick)"; any other friend is labelled with nick alone.
	/// </summary>
	void SelectFriend(UserData userData) {
		string userId = (userData == null) ? string.Empty : userData.userid;

		string name = string.Empty;
		if (userData != null) {
			if (userData.isRealFriend && !string.IsNullOrEmpty(userData.data.nickName)) {
				name = userData.data.nickName + "(" + userData.nick + ")";
			}
			else {
				name = userData.nick;
			}
		}
		nameLabel.text = name;

		SharedData.friendUserId = userId;
		// Auto-select stays on after a selection and turns off after an unselect, so UpdateList
		// won't pick the first friend again once the user clears it.
		SharedData.friendAutoSelect = !string.IsNullOrEmpty(SharedData.friendUserId);

		// Reaches every slot in the hierarchy below, so each one updates its selected sprite and
		// timer.
		BroadcastMessage("onSelectFriend", SendMessageOptions.DontRequireReceiver);
		
		UpdateSelectedIndex();
	}
	
	void UnselectFriend() {
		SelectFriend(null);
	}
	
	void UpdateSelectedIndex() {
		if (string.IsNullOrEmpty(SharedData.friendUserId)) {
			selectedIndex_ = -1;
			arrowSprite.gameObject.SetActive(false);
		}
		else if ((FriendManager.instance.RandomFriendData != null) && (FriendManager.instance.RandomFriendData.userid == SharedData.friendUserId))
		{
			selectedIndex_ = -1;
			arrowSprite.gameObject.SetActive(true);
		}
		else {
			for (int index = 0, max = grid_.GetItemCount(); index < max; index++) {
				// Grid items are the UserData objects that UpdateList passed to SetDataList.
				var item = grid_.GetItemObject(index) as UserData;
				if (item.userid == SharedData.friendUserId) {
					selectedIndex_ = index;
					break;
				}
			}

			arrowSprite.gameObject.SetActive(true);
		}
	}
	
	void OnClickAddFriend() {
		LobbySceneBase.instance.SwitchScene(LobbyScene.Friend, false);
	}
	
	/// <summary>
	/// Tries the cached pool first; only when GetRandomFriend returns null is randomfriendlist
	/// requested from the server.
	/// </summary>
	void OnClickRandomFriend()
	{
		//리스트상에 유저가 없다면 네트웍 통신으로 리스트를 가져옴
		FriendManager.instance.RandomFriendData = FriendManager.instance.GetRandomFriend ();
		if( FriendManager.instance.RandomFriendData == null )
		{
			WWWUtil.instance.Get ("randomfriendlist", gameObject, "OnRandomFriendListSuccess", "OnRandomFriendListFail", true, false);	
		}else{
			//리스트에 유저가 있으면 UI 를 띄워줌
			UpdateRandomFriendUI();
		}
	}

	/// <summary>
	/// Reads tokens one by one and stops at the first array end. Field values are held in locals
	/// and a UserData is created at each object end, so a field missing from one object keeps the
	/// previous object's value. New entries are appended to any existing RandomFriendList.
	/// </summary>
	void OnRandomFriendListSuccess(string jsonString)
	{
		Debug.Log ("OnRandomFriendListSuccess = " + jsonString );
		
		//json을 파싱해서 서버로부터 받은 애들을 넣어줌, 친구의 nick, ctype, lv는 모두 필요하며
		//리스트 ui에 아이콘 등을 띄워주는 데에 활용됨
		JsonReader jsonReader = new JsonReader( jsonString );
		
		string nick = string.Empty;
		int ctype = 0;
		int lv = 0;
		string openId = string.Empty;
		
		if (FriendManager.instance.RandomFriendList == null) {
			FriendManager.instance.RandomFriendList = new List<UserData> ();
		}
		
		while( jsonReader.Read() ) 
		{
			//해당 토큰이 배열의 끝이면 파싱을 그 배열에 대해서는 그만함
			if (JsonUtil.IsArrayEndToken(jsonReader))
			{
				break;
			}
			else if(JsonUtil.IsObjectStartToken(jsonReader))
			{
			}
			//해당 토큰이 오브젝트의 끝이면 오브젝트의 끝인 것으로 파악 후 리스트에 추가 
			else if(JsonUtil.IsObjectEndToken(jsonReader))
			{
				UserData userData = new UserData();
				
				userData.level = lv;
				userData.character = ctype;
				userData.userid = openId;
				userData.nick = nick;
				
				FriendManager.instance.RandomFriendList.Add(userData);
			}
			else if(JsonUtil.IsPropertyToken(jsonReader))
			{
				//nick, ctype, lv, openid는 파싱하여 클래스 UserData에 넣어줌
				if(JsonUtil.IsPropertyName(jsonReader, "nick"))
				{
					nick = JsonUtil.GetValue(jsonReader);
				}
				else if(JsonUtil.IsPropertyName(jsonReader, "ctype"))
				{
					ctype = JsonUtil.GetValueInt(jsonReader);
				}
				else if(JsonUtil.IsPropertyName(jsonReader, "lv"))
				{
					lv = JsonUtil.GetValueInt(jsonReader);
				}
				else if(JsonUtil.IsPropertyName(jsonReader, "openid"))
				{
					openId = JsonUtil.GetValue(jsonReader);
				}
			}
		}
		
		//파싱 후 하나가 뽑아지므로, 뽑아진 하나의 정보를 받아옴
		FriendManager.instance.RandomFriendData = FriendManager.instance.GetRandomFriend ();
		// If the pool is still empty after parsing, nothing is shown.
		if( FriendManager.instance.RandomFriendData != null )
		{
			UpdateRandomFriendUI();
		}
	}

	/// <summary>
	/// Creates a new friend slot under the grid at the random-friend button's position, with z set
	/// to -1 so it draws in front. It fills the slot via SetData, selects that friend and hides the
	/// button.
	/// </summary>
	void UpdateRandomFriendUI()
	{
		GameObject friendSlot = UnityEngine.Object.Instantiate( this.prefab ) as GameObject;
		
		friendSlot.name = "RandomFriendSlot";
		friendSlot.transform.parent = grid_.transform;
		friendSlot.transform.localScale = Vector3.one;
		
		Vector3 pos = mRandomFriendBtn.localPosition;
		pos.z = -1;
		friendSlot.transform.localPosition = pos;
		
		friendSlot.SendMessage("SetData", FriendManager.instance.RandomFriendData, SendMessageOptions.DontRequireReceiver);
		
		//랜덤으로 하나 뽑았으니까 그 친구를 선택해줌
		SelectFriend(FriendManager.instance.RandomFriendData);

		mRandomFriendBtn.gameObject.SetActive( false );
	}

	void OnRandomFriendListFail(string str)
	{
		Debug.Log ("OnRandomFriendListFail = " + str );
	}

	/// <summary>
	/// Uses the same filter as UpdateList plus a finished pickup timer, and returns true as soon as
	/// a second matching friend is counted.
	/// </summary>
	public bool IsPickupFriendTutorial()
	{
		int tutorialFriendCnt = 0;
		
		IList<UserData> fullList = FriendManager.instance.GetFriendList();
		for (int index = 0, max = fullList.Count; index < max; index++) {
			if(string.IsNullOrEmpty(fullList[index].userid)){
				continue;
			}
			
			if(!fullList[index].isRealFriend && fullList[index].buddystate != FRIEND_STATE.ISFRIEND){
				continue;
			}

			if (!CheckLoginTime(fullList[index]))
			{
				continue;
			}

			if(fullList[index].pickup_timer.remainTime > 0){
				continue;
			}

			++tutorialFriendCnt;

			if(tutorialFriendCnt >= 2){
				return true;
			}
		}
		
		return false;
	}
}
