/*
 * Runs the survivor lobby screen. It refreshes currency, key and life timers every second, fetches
 * the player's rank once on start, and fills the rank list either from server pages or from the
 * local friend list. update_ is the shared trigger: LoadMyRank and ToggleRanking set it, and the
 * next Update calls UpdateList and reloads the profile picture. requestState_ tracks which server
 * rank request is pending, so paging requests do not overlap and the reply knows how to scroll.
 * List data, scroll position and clearing reach the rank list object by SendMessage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class SurvivorMain : MonoBehaviour {
	public UILabel coinLabel;
	public UILabel cashLabel;
	public UILabel keyLabel;
	public UIImageGauge keyGauge;
	
	public UILabel scoreLabel;
	public UILabel playCountLabel;
	public UILabel rankLabel;
	public UILabel rankStaticLabel;
	public UILabel lifeLabel;
	public UILabel chargeLifeLabel;
	
	public UIButton rewardButton;
	
	public UITexture profileTexture;
	
	public GameObject survivorRankList;
	
	public PVPRewardResultPanel rewardResultPanel;
	
	private bool isStarted_ = false;
	private bool update_;
	
	private int prev_rank_;
	private int prev_play_cnt_;

	/// <summary>
	/// Rank and score are stored in CSecureVar and read and written only through Get and Set.
	/// </summary>
	private NMSGSV.CSecureVar<int> rank_ = new NMSGSV.CSecureVar<int>();
	private NMSGSV.CSecureVar<int> score_ = new NMSGSV.CSecureVar<int>();
	
	/// <summary>
	/// State 3 is also used, for the around-me request in UpdateList. onSuccess returns the state
	/// to 0 once the reply has been parsed.
	/// </summary>
	private int requestState_; // 0(iddle), 1(first page), 2(next page)
	/// <summary>
	/// The server's "page" value overwrites this. An empty next-page reply steps it back by one.
	/// </summary>
	private int cur_page_ = 1;

	public UICustomCheckbox totalRankCheckbox;
	public UICustomCheckbox myRankCheckbox;
	public UICustomCheckbox topRankCheckbox;
	
	private int ignoreCnt_ = 2; // > 비활성화 툴팁 클릭 2번 무시
	
	private void Awake() {
		// Stays hidden until LoadMyRank finds a reward to claim.
		rewardButton.gameObject.SetActive(false);
	}
	
	private void Start() {
		isStarted_ = true;
		
		// The stage index is set to 1 here and on every later re-enable.
		SharedData.stageIndex = 1;
		UpdateUI();
		SingletonMono<EventManager>.Instance.addEventListener( CustomEventObj.UI_UPDATE, gameObject, "UpdateUI");
		
		string where = "getsurvivalrank";
		// The my-rank request is sent only here, once, not on re-enable.
		WWWUtil.instance.Get(where, gameObject, "onSuccessMyData", "LoadTitle", true, true);		
	}
	
	private void OnEnable() {
		// Re-enabling clears any pending request state so paging can work again.
		requestState_ = 0;
		
		// On the first enable, Start has not run yet, so the UI refresh is left to Start.
		if (isStarted_) {
			SharedData.stageIndex = 1;
			UpdateUI();
		}
		
		// Started by name so OnDisable can stop it by the same name.
		StartCoroutine("UpdateTime");
	}
	
	private void OnDisable() {
		StopCoroutine("UpdateTime");
	}
	
	private void OnBack() {
	}
	
	private void Update() {
		if (update_) {
			update_ = false;
			UpdateList();
			
			// The profile picture is reloaded each time the list is refreshed.
			SingletonMono<ImageCacheLoader>.Instance.LoadImage(FriendManager.instance.myData.data.pictureUrl,
				profileTexture, 
				FriendManager.instance.myData.userid,
				FriendManager.instance.GetMyCharacter()
			);
		}
	}
	
	private void UpdateUI() {
		MyData myData = FriendManager.instance.myData;
		
		if (myData.cash >= 0) {
			cashLabel.text = CommonUtil.GetNumFromLanguage(myData.cash);
		}
		else {
			cashLabel.text = "-";
		}
		
		coinLabel.text = CommonUtil.GetNumFromLanguage(myData.coin);
		ClickResetTime();
	}
	
	private void ClickResetTime() {
	}

	IEnumerator UpdateTime() {
		while(true) {
			int remain = TimerManager.instance.UpdateLifeChargeTimer();
			
			// A nonzero remaining time shows the countdown. With no countdown, a life of 5 shows
			// the max text, and any other value shows the count, for example "x 3".
			if (0 != remain) {
				keyLabel.text = TimerManager.GetTimeString(remain);
			}
			else if (FriendManager.instance.myData.life == 5) {
				keyLabel.text = Localization.Localize("PRIVETOR_COMMON_KEY_MAX");
			}
			else {
				keyLabel.text = "x " + FriendManager.instance.myData.life;
			}
			keyGauge.SetCount(FriendManager.instance.myData.life);
			
			int remainTime = TimerManager.instance.UpdateSurvivorChargeTimer();
			if (remainTime > 0) {
				chargeLifeLabel.text = TimerManager.GetTimeString(remainTime);
			}
			else {
				chargeLifeLabel.text = "-";
			}
			
			lifeLabel.text = string.Format("{0}/{1}", FriendManager.instance.myData.survivor_life,
				FriendManager.instance.myData.max_survivor_life);
			
			// Repeats once a second while the object is enabled.
			yield return new WaitForSeconds(1);
		}
	}
	
	private void onSuccessMyData(string text) {
		JsonReader reader = new JsonReader(text);
		
		while(reader.Read()) {
			if (reader.Token == JsonToken.PropertyName && JsonUtil.IsPropertyName(reader, "myrank")) {
				LoadMyRank(reader);
			}
		}
	}
	
	private void onSuccess(string text) {
		JsonReader reader = new JsonReader(text);
		
		while(reader.Read()) {
			if (reader.Token == JsonToken.PropertyName && JsonUtil.IsPropertyName(reader, "ranklist")) {
				LoadRankList(reader);
			}
		}
		
		// Set back to idle only after parsing, so paging requests are refused until the reply has
		// been handled.
		requestState_ = 0;
	}
	
	/// <summary>
	/// Builds one UserRankData per object, reading until the first ArrayEnd, then pushes the list
	/// and picks a scroll position from requestState_.
	/// </summary>
	private void LoadRankList(JsonReader reader) {
		List<object> rankListData = new List<object>();
		
		int scrollIdx = 0;
		
		
		UserRankData data = null;
		
		while(reader.Read()) {
			if (reader.Token == JsonToken.ArrayEnd) {
				break;
			}

			if (reader.Token == JsonToken.ObjectStart) {
				data = new UserRankData();
			}
			else if (reader.Token == JsonToken.ObjectEnd) {
				if (FriendManager.instance.IsMyUserId(data.userid)) {
					// The position of the player's own entry is remembered for scrolling. Entries
					// for real friends have block_info turned off.
					scrollIdx = rankListData.Count;
				}
				else if (FriendManager.instance.IsMyRealFriend(data.userid)) {
					data.block_info = false;		
				}
				// The picture URL may be replaced with one known locally for this user, with the
				// decrypted server URL passed along.
				data.img_url = FriendManager.instance.FindUserPictureURL(data.userid, data.img_url);
				
				rankListData.Add(data);
			}
			else if (reader.Token == JsonToken.PropertyName) {
				if (JsonUtil.IsPropertyName(reader, "rank")) {
					data.rank = JsonUtil.GetValueInt(reader);
				}
				else if (JsonUtil.IsPropertyName(reader, "nick")) {
					data.nick = JsonUtil.GetValue(reader);
				}  
				else if (JsonUtil.IsPropertyName(reader, "score")) {
					data.score = JsonUtil.GetValueInt(reader);
				}
				else if (JsonUtil.IsPropertyName(reader, "openid")) {
					data.userid = JsonUtil.GetValue(reader);
				}
				else if (JsonUtil.IsPropertyName(reader, "ctype")) {
					data.character = JsonUtil.GetValueInt(reader);
				}
				else if (JsonUtil.IsPropertyName(reader, "img_url")) {
					data.img_url = CryptUtil.AESDecryptURL(JsonUtil.GetValue(reader));
				}
				else if (JsonUtil.IsPropertyName(reader, "block_info")) {
					data.block_info = JsonUtil.GetValueBoolean(reader);
				}
				else if (JsonUtil.IsPropertyName(reader, "page")) {
					cur_page_ = JsonUtil.GetValueInt(reader);
				}
			}
		}
		
		// An empty next-page reply means paging went past the end, so the page goes back by one.
		// The list's UpdateList ignores an empty list, so the previous rows stay visible.
		if (2 == requestState_ && 0 == rankListData.Count && cur_page_ > 1) {
			cur_page_--;
		}
		
		survivorRankList.SendMessage("UpdateList", rankListData);
		
		if (1 == requestState_) { // first page
			survivorRankList.SendMessage("ScrollTo", 1.0f);
		}
		else if (3 == requestState_) { // around me
			float scroll = 0;
			if (rankListData.Count > 1) {
				// For example, the player's entry at index 5 of 11 entries scrolls to 5/10 = 0.5.
				// A one-entry list scrolls to 0. Next-page replies (state 2) do not scroll.
				scroll = (float)scrollIdx/(rankListData.Count - 1);
			}
			survivorRankList.SendMessage("ScrollTo", scroll);
		}
	}
	
	/// <summary>
	/// Reads the "myrank" object until its ObjectEnd, then updates the rank labels and the reward
	/// button and triggers a list refresh.
	/// </summary>
	private void LoadMyRank(JsonReader reader) {
		bool isRankReward = false;
		int userCnt = 0;
		
		while(reader.Read()) {
			if (reader.Token == JsonToken.ObjectEnd) {
				break;
			}
			
			if (reader.Token == JsonToken.PropertyName) {
				if(JsonUtil.IsPropertyName(reader, "rank")) {
					rank_.Set(JsonUtil.GetValueInt(reader));
				}
				else if(JsonUtil.IsPropertyName(reader, "score")) {
					score_.Set(JsonUtil.GetValueInt(reader));
					scoreLabel.text = CommonUtil.GetNumFromLanguage(score_.Get());
				}
				else if(JsonUtil.IsPropertyName(reader, "play_cnt")) {
					playCountLabel.text = JsonUtil.GetValue(reader);
				}
				else if(JsonUtil.IsPropertyName(reader, "prev_rank")) {
					prev_rank_ = JsonUtil.GetValueInt(reader);
				}
				else if(JsonUtil.IsPropertyName(reader, "prev_play_cnt")) {
					prev_play_cnt_ = JsonUtil.GetValueInt(reader);
				}
				else if(JsonUtil.IsPropertyName(reader, "user_cnt")) {
					userCnt = JsonUtil.GetValueInt(reader);
				}
				else if(JsonUtil.IsPropertyName(reader, "reward_playcnt_yn")) {
					// If either reward flag is false, a reward is marked as available.
					if (false == JsonUtil.GetValueBoolean(reader)) {
						isRankReward = true;
					}
				}
				else if(JsonUtil.IsPropertyName(reader, "reward_rank_yn")) {
					if (false == JsonUtil.GetValueBoolean(reader)) {
						isRankReward = true;
					}
				}
			}
		}
		
		int rank = rank_.Get();
		// Zero rank or zero user count shows "-" and selects the top-rank checkbox, which also
		// avoids dividing by zero. Otherwise the percentage is added; for example, rank 30 of 1000
		// users shows "(3%)".
		if (0 == rank || 0 == userCnt) {
			rankStaticLabel.text = Localization.Localize("LOBBY36");
			rankLabel.text = "-";
			topRankCheckbox.isChecked = true;
		}
		else {
			rankStaticLabel.text = Localization.Localize("LOBBY36") + " (" + Mathf.Round(rank * 100f / userCnt) + "%)";
			rankLabel.text = CommonUtil.GetNumFromLanguage(rank);
		}
		
		Vector2 size = CommonUtil.CalculatePrintedSize(rankStaticLabel);
	    // The rank label is placed to the left of the static label: its x is the static label's x,
	    // minus the label's printed width, minus 9.
	    CommonUtil.SetLocalPositionX(rankLabel.gameObject, rankStaticLabel.transform.localPosition.x - size.x - 9 );
		
		// The button is shown only when a reward is available and either prev_rank_ or
		// prev_play_cnt_ is positive.
		rewardButton.gameObject.SetActive(isRankReward && (prev_rank_ > 0 || prev_play_cnt_ > 0));
		
		update_ = true;
	}
	
	private void ClickReward() {
		string where = "getsurvivalreward";
		WWWUtil.instance.Get(where, gameObject, "onSuccessReward", "LoadTitle", true, true);
	}
	
	private void onSuccessReward(string text) {
		// The reply text is not parsed; a successful request simply hides the button.
		rewardButton.gameObject.SetActive(false);
	}
	
    private void OnStepEnd(TutorialData data) {
    	int step = data.step;
    	switch(step) {
		// Tutorial step 1905 switches the lobby to the Ready scene; other steps do nothing here.
		case 1905:
    		LobbySceneBase.instance.SwitchScene(LobbyScene.Ready);
    		break;
    	}
    }
	
	private void ToggleRanking(bool isActive) {
		// 모든랭킹 > 토글체크(내순위) > 비활성화 > 리스트 갱신 : ignoreCnt_ = 2(비활성화버튼 토클정보, 토클값변화 반영)
		if (ignoreCnt_-- > 0) return;
		
		update_ = true;
	}
	
	private void UpdateList() {
		// Total plus my-rank requests the page around the player. Total alone requests page 1 of
		// the top list. Otherwise the friend ranking is built locally.
		if (totalRankCheckbox.isChecked) {
			if (myRankCheckbox.isChecked) {	 // 모든랭킹 > 내순위
				// With no rank there is nothing to center on, so the list is cleared instead.
				if (rank_.Get() > 0) { // 랭킹리스트가 없을 수 있기 때문에
					requestState_ = 3;
					string where = "getsurvivalranklistaroundme";
					WWWUtil.instance.Get(where, gameObject, "onSuccess", "LoadTitle", true, true);
				}
				else {
					survivorRankList.SendMessage("ClearList");					
				}				
			}
			else { // 모든랭킹 > TOP
				// The top view always restarts at page 1. requestState_ is left unchanged here, so
				// this reply does not trigger a scroll.
				cur_page_ = 1;
				String cmd = "getsurvivalranklist?page=" + cur_page_;
				WWWUtil.instance.Get(cmd, gameObject, "onSuccess", "LoadTitle", true, true);
			}
		} else {
			LoadFriendsRankList();
		}
	}

	/// <summary>
	/// Builds a friend ranking locally from the friend list plus the player's own entry, ranks it
	/// by score, and scrolls to the player when my-rank mode is checked.
	/// </summary>
	private void LoadFriendsRankList() {
		List<object> friends = new List<object>();
		
		UserRankData frdData = null;
				
		IList<UserData> friend_list = FriendManager.instance.GetFriendList();
		for (int i = 0, e = friend_list.Count; i < e; i++) {
			// A friend is included if it is a real friend or its buddy state is ISFRIEND.
			if (!friend_list[i].isRealFriend && friend_list[i].buddystate != FRIEND_STATE.ISFRIEND)
				continue;
			
			frdData = new UserRankData();
			frdData.rank = 0;
			frdData.nick = friend_list[i].nick;
			frdData.score = friend_list[i].survival_score;
			frdData.userid = friend_list[i].userid;
			frdData.character = friend_list[i].character;
			frdData.img_url = friend_list[i].data.pictureUrl;
			friends.Add(frdData);
		}
		
		frdData = new UserRankData();
		frdData.nick = FriendManager.instance.myData.nick;
		frdData.score = score_.Get();
		frdData.userid = FriendManager.instance.myData.userid;
		// The player's own character is taken from character slot index 1.
		frdData.character = FriendManager.instance.GetMyCharacterBySlotIndex(1);
		frdData.img_url = FriendManager.instance.myData.data.pictureUrl;
		friends.Add(frdData);

		// sort
		friends.Sort(SortFunction);

		int scroll = 0;
		// ranking
		int result_rank = 0;
		// Ties share a rank and the next score skips ahead. For example, scores 900, 800, 800, 700
		// get ranks 1, 2, 2, 4.
		int curr_score = -1;
		int rank_point = 1;
		for (int i = 0, e = friends.Count; i < e; i++) {
			frdData = (UserRankData)friends[i];
			if (frdData.score != curr_score) {
				result_rank += rank_point;
				curr_score = frdData.score;
				rank_point = 1;
			} else {
				rank_point++;
			}
			frdData.rank = result_rank;
			
			if (FriendManager.instance.IsMyUserId(frdData.userid)) { //scroll
				scroll = i;
			}
		}
	
		survivorRankList.SendMessage("UpdateList", friends);	
		// Scrolling to the player happens only in my-rank mode; otherwise the list keeps its
		// scroll position.
		if (myRankCheckbox.isChecked) {
			float scrollPos = 0;
			if (friends.Count > 1) {
				scrollPos = (float)scroll/(friends.Count - 1);
			}
			survivorRankList.SendMessage("ScrollTo", scrollPos);
		}
	}
	
	/// <summary>
	/// Sorts by score, highest first, and ignores the other fields.
	/// </summary>
	private static int SortFunction(object o1, object o2) {
		UserRankData data1 = (UserRankData)o1;
		UserRankData data2 = (UserRankData)o2;
   		if (data1.score > data2.score) return -1;
   		if (data1.score < data2.score) return 1;
   		return 0;
   }
	
	// 모든 랭킹탭 넘기는 버튼
	public void SendRequestPrevPage() {
		// Stops at page 1, does nothing while another request is pending, and works only in the
		// total-ranking view.
		if (cur_page_ <= 1) {return;}
		if (requestState_ != 0) {return;}
		if (!totalRankCheckbox.isChecked) {return;}

		requestState_ = 1;
		cur_page_--;
		String cmd = "getsurvivalranklist?page=" + cur_page_;
		WWWUtil.instance.Get(cmd, gameObject, "onSuccess", "LoadTitle", true, true);
	}
	
	// 모든 랭킹탭 넘기는 버튼
	public void SendRequestNextPage() {
		// There is no upper page limit here. An empty reply past the last page makes LoadRankList
		// step the page back.
		if (requestState_ != 0) {return;}
		if (!totalRankCheckbox.isChecked) {return;}

		requestState_ = 2;
		cur_page_++;
		String cmd = "getsurvivalranklist?page=" + cur_page_;
		WWWUtil.instance.Get(cmd, gameObject, "onSuccess", "LoadTitle", true, true);
	}
}
