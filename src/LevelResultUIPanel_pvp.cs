/*
 * Shows the end-of-match PvP screen: it reports the match to the server, reads back the ratings
 * and result, animates the finish banners, then the result panel. Start saves the battle log and,
 * after 2 seconds, SendPvPEnd makes the request. Its response reaches OnSuccess, which starts
 * WaitRoutine. WaitRoutine must call SetPvPResult before ShowClearPanel and ShowResultPanel,
 * because it fills the shared win_ and winStreak_ fields that both of them read. ExitGame and
 * ClickVisit both finish through onSuccessFriendList, which hides the screen and fades the level
 * out.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using LitJson;

public class LevelResultUIPanel_pvp : MonoBehaviour {
	//상대, 무승부
	public UILabel prevRatingLabel, addRatingLabel, currRatingLabel;
	
	//승
	public UILabel winSteakLabel;
	/// <summary>
	/// Hidden in Awake and shown by ShowResultPanel only for streaks of 10, 20, 30, 40 or 50.
	/// </summary>
	public UITexture winSteakTexture;
	
	/// <summary>
	/// Hidden at first. WaitRoutine keeps it hidden while the punishment alarm shows, and
	/// ShowResultPanel turns it on.
	/// </summary>
	public UIPanel pvpResultPanel;
	
	//3,2,1 패널
	public UIPanel pvpFinishPanel;
	
	/// <summary>
	/// Stays hidden until ShowResultStampRoutine's delay ends.
	/// </summary>
	public GameObject resultStampObject;
	public UISprite resultTextSprite;
	public GameObject blinkObject;
	public UISprite resultTrophy;
	
	/// <summary>
	/// Element 0 is the left banner and element 1 the right one. ShowClearPanel needs both, and
	/// each needs a TweenPosition.
	/// </summary>
	public UISprite[] pvpFinishTextSprite;
	/// <summary>
	/// Background pair for the banners, indexed the same way as pvpFinishTextSprite.
	/// </summary>
	public UISprite[] pvpFinishBGSprite;
	
	/// <summary>
	/// May be null; SetButton checks for this before using it.
	/// </summary>
	public UIButton buttonOtherUser;
	/// <summary>
	/// Used only when the player has the ZeroProfit punishment. It is given this object and the
	/// method name ShowResultPanel to continue with.
	/// </summary>
	public PunishedAlarmLabel punishedAlaram;
	
	//  타이틀
	public UILabel subTitleLabel;
	
	/// <summary>
	/// The screen and its sub parts start hidden. WaitRoutine, ShowClearPanel and ShowResultPanel
	/// turn them back on in order.
	/// </summary>
	void Awake () 
	{
		this.gameObject.SetActive(false);
		
		pvpFinishPanel.gameObject.SetActive(false);
		pvpResultPanel.gameObject.SetActive(false);
		winSteakTexture.gameObject.SetActive(false);
		pvpFinishPanel.gameObject.SetActive(false);
		
		resultStampObject.SetActive(false);
	}
	
	/// <summary>
	/// The 2 second Invoke delays the server request after the battle log is saved.
	/// </summary>
	void Start () 
	{
		// 배틀로그 저장
		BattleLogManager.StageEnd();
		
		this.Invoke("SendPvPEnd", 2.0f);
	}
	
	/// <summary>
	/// Order matters here: SetPvPResult fills win_ first, and ShowClearPanel then picks its banners
	/// from it. The 2.8 second wait lets the banner slide-in play before the result panel appears.
	/// </summary>
	IEnumerator WaitRoutine(string text) 
	{
		VibrationManager.Vibrate();
		
		AudioManager.StopBGM();
		SetPvPResult(text);
		ShowClearPanel(pvpFinishPanel);
		
		yield return new WaitForSeconds(2.8f);
		
		// A punished player sees the alarm first, and the result panel is opened later through the
		// method name passed in.
		if(!FriendManager.instance.CheckPunished(Punish.ZeroProfit))
			ShowResultPanel();
		else
		{
			pvpResultPanel.gameObject.SetActive(false);
			punishedAlaram.Show(gameObject, "ShowResultPanel");
		}
	}
	
	/// <summary>
	/// Builds a query such as "pvpend?gamekey=&lt;key&gt;&amp;p=&lt;battle log&gt;". The newbie
	/// queue uses the "pvpnewbieend?" endpoint instead.
	/// </summary>
	void SendPvPEnd()
	{
		BattleLogManager.StageEnd();
		
		StringBuilder sb = new StringBuilder(128);
		if(!FriendManager.instance.b_newbiePvp)
		{
			sb.Append("pvpend?");
		}
		else
		{
			sb.Append("pvpnewbieend?");
		}
		sb.Append("gamekey=").Append(SharedData.gameKey);
		sb.Append("&p=").Append(BattleLogManager.LogString());
		// OnSuccess, named here, takes the response text; LoadTitle is the other method name
		// passed.
		WWWUtil.instance.Get(sb.ToString(), gameObject, "OnSuccess","LoadTitle", true, false);
	}
	
	/// <summary>
	/// The coroutine is started by name, so the response text is its only argument.
	/// </summary>
	void OnSuccess(string text)
	{
		PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb("Battles/Collect Rewards");
		StartCoroutine("WaitRoutine", text); 
	}
	
	/// <summary>
	/// Raises the saved stage to the current stage index but never lowers it.
	/// </summary>
	void UnlockNextStage()
	{
		if(SharedData.stageIndex > FriendManager.instance.myData.stage) 
			FriendManager.instance.myData.stage = (int)SharedData.stageIndex;
	}
	
	/// <summary>
	/// Walks the JSON token stream, and each known property name reads the value that follows it. A
	/// missing rating stays 0, while a missing win or win_streak keeps the field's earlier value.
	/// curr_rating is also stored into rating or newbie_rating depending on the queue.
	/// </summary>
	void SetPvPResult(string text)
	{
		JsonReader reader = new JsonReader(text);
		int prevrating = 0;
		int currrating = 0;
		int addrating = 0;
		while(reader.Read())
		{
			if(JsonUtil.IsPropertyName(reader, "prev_rating"))
			{
				prevrating = JsonUtil.GetValueInt(reader);
			}else if(JsonUtil.IsPropertyName(reader, "add_rating"))
			{
				addrating = JsonUtil.GetValueInt(reader);
			}else if(JsonUtil.IsPropertyName(reader, "curr_rating")){
				currrating = JsonUtil.GetValueInt(reader);
				if(!FriendManager.instance.b_newbiePvp)
					FriendManager.instance.myData.rating = (int)currrating;
				else
					FriendManager.instance.myData.newbie_rating = (int)currrating;
					
			}else if(JsonUtil.IsPropertyName(reader, "win_streak")){
				winStreak_ = JsonUtil.GetValueInt(reader);
			}else if(JsonUtil.IsPropertyName(reader, "win")){
				win_ = JsonUtil.GetValueInt(reader);
			}else if(JsonUtil.IsPropertyName(reader, "unread_msg_cnt")) {
				FriendManager.instance.myData.unread_msg = (int)JsonUtil.GetValueInt(reader);
			}else if (JsonUtil.IsPropertyName(reader, "mission_list")) {
				// The reader is passed on, so the mission list is read from the same token stream.
				MissionManager.UpdateMissionList(reader, true, true, false);
			}
		}
		
		// Both rating totals go through GetNumFromLanguage for formatting, but the gain is shown
		// as a raw number.
		prevRatingLabel.text = CommonUtil.GetNumFromLanguage(prevrating);
		addRatingLabel.text = addrating.ToString();
		currRatingLabel.text = CommonUtil.GetNumFromLanguage(currrating);
		winSteakLabel.text = winStreak_.ToString();
		
		//  타이틀 설정.
		subTitleLabel.text 	=	Localization.Localize("PVPRESULT" + (FriendManager.instance.b_newbiePvp ? "2" : "1"));
		// Logs the result code, the new rating and the streak.
		NMLog.GameEnd(0, win_, currrating, winStreak_);
	}
	
	/// <summary>
	/// Result code from the server. ShowClearPanel treats 1 as a win, 2 as a loss and anything else
	/// as a draw, and ShowResultPanel and the stamp use it in sprite names.
	/// </summary>
	int win_;
	/// <summary>
	/// Win streak from the server, shown on the label and used to choose the streak stamp.
	/// </summary>
	int winStreak_;
	
	/// <summary>
	/// Reached directly from WaitRoutine, or later through the punishment alarm.
	/// </summary>
	void ShowResultPanel()
	{
		if(LevelScoreData.instance.isCleared)
		{
			AudioManager.PlaySFX("reward");
		}
	
		pvpResultPanel.gameObject.SetActive(true); 
		
		//연승 10단위.
		if(winStreak_ % 10 == 0 && winStreak_ > 0 && winStreak_ <= 50)
		{
			// Example: a streak of 20 loads "etc/stamp_20.png". Streaks of 15 or 60 show no stamp.
			AudioManager.PlaySFX("record_best", 2.5f);
			
		   	winSteakTexture.gameObject.SetActive(true);
			winSteakTexture.mainTexture = AssetBundleLoader.Load("etc/stamp_" + winStreak_.ToString() + ".png", typeof(Texture)) as Texture;
		}
		
		//result_mark_3,2,1을 위해
		CommonUtil.SetSprite(resultTrophy, "trophy_"+win_);
		
		//재방문 버튼 체크.
		SetButton(); 
		
		// The stamp waits until the panel's own scale-in animation has finished.
		StartCoroutine(ShowResultStampRoutine(win_));
	}
	
	/// <summary>
	/// The wait uses the duration of the TweenScale on the child "UI", or 0.25 seconds if there is
	/// none.
	/// </summary>
	IEnumerator ShowResultStampRoutine(int win)
	{
		float interval = 0.25f;
		Transform t = transform.FindChild("UI");
		if(t != null)
		{
			TweenScale scale = t.gameObject.GetComponent<TweenScale>();
			if(scale != null)
				interval = scale.duration;
		}
		
		yield return new WaitForSeconds(interval);
		
		resultStampObject.SetActive(true);
		CommonUtil.SetSprite(resultTextSprite, "result_" + win);
		
		// The blink effect runs only for result code 1.
		blinkObject.SetActive(win == 1);
	}
	
	/// <summary>
	/// Counts the match in the counter for the current queue and asks the lobby to open in PvP. The
	/// friend list is refreshed only when CheckFriendListUpdate returns false; otherwise the screen
	/// continues at once with empty text.
	/// </summary>
	void ExitGame()
	{
		if(!FriendManager.instance.b_newbiePvp)
		{
			FriendManager.instance.pvpPlayCount++;
		}
		else
		{
			FriendManager.instance.newbiePvpPlayCount++;
		}
		
		SharedData.lobbyEnterBehavior = LobbyEnterBehavior.PvP;
		
		ProgressUI.instance.Show();
		if(!SharedData.CheckFriendListUpdate()) // 갱신 필요
		{
			FriendManager.instance.SendUpdateFriendList(gameObject, "onSuccessFriendList", false);
		}
		else
		{
			onSuccessFriendList(string.Empty);
		}
	}
	
	/// <summary>
	/// Same exit path as ExitGame, but the lobby opens on the user info view.
	/// </summary>
	void ClickVisit()
	{
		if(!FriendManager.instance.b_newbiePvp)
			FriendManager.instance.pvpPlayCount++;
		else
			FriendManager.instance.newbiePvpPlayCount++;
		
		SharedData.lobbyEnterBehavior = LobbyEnterBehavior.UserInfo;
		
		ProgressUI.instance.Show();
		if(!SharedData.CheckFriendListUpdate()) // 갱신 필요
		{
			FriendManager.instance.SendUpdateFriendList(gameObject, "onSuccessFriendList", false);
		}
		else
		{
			onSuccessFriendList(string.Empty);
		}
		
		Debug.Log("PVP USERINFO:" + FriendManager.instance.enemyData.nick);
		
	}
	
	void onLocalUserComplete(string result)
	{
	}
	
	/// <summary>
	/// Requests the friend list again, with the last argument true instead of false.
	/// </summary>
	void onLocalUserError(string result)
	{
		 FriendManager.instance.SendUpdateFriendList(gameObject, "onSuccessFriendList", true);
	}
	
	void onFriendsComplete(string result)
	{
		 FriendManager.instance.SendUpdateFriendList(gameObject, "onSuccessFriendList", true);
	}
	
	void onFriendsError(string result)
	{
		 FriendManager.instance.SendUpdateFriendList(gameObject, "onSuccessFriendList", true);
	}
	
	/// <summary>
	/// Both exit paths end here, and the text is empty when no refresh was needed.
	/// </summary>
	void onSuccessFriendList(string text)
	{
		FriendManager.instance.FriendList(text);
	
		gameObject.SetActive(false);
		LevelUIManager.instance.FadeOut();
	}
	
	/// <summary>
	/// Plays the clear sound or the failed sound. On failure, the autoPlay of the child effect is
	/// turned off. In PvP mode it picks the win, lose or draw banners, then slides the left pair in
	/// from one screen width to the left and the right pair from one screen width to the right.
	/// </summary>
	void ShowClearPanel(UIPanel panel) 
	{	
		pvpFinishPanel.gameObject.SetActive(true);
		
		if(LevelScoreData.instance.isCleared)
		{
			AudioManager.PlaySFX("stage clear");
		}
		else
		{
			CustomEffectComponent effect = GetComponentInChildren<CustomEffectComponent>();
			effect.autoPlay = false; // 사운드 차이
			
			AudioManager.PlaySFX("Stage_BGM_Failed");
		}
		
		//pvp라면,
		if(SharedData.GetGameMode() == GameMode.PvP)
		{
			//1이 승리, 2가 패배, 0이 무승부
			string leftresult, rightresult;
			
			//승리한 경우
			if(win_ == 1) 
			{
				leftresult = "tit_win_l";
				rightresult = "tit_win_r";
			}
			else if(win_ == 2)//패배
			{
			   	leftresult = "tit_lose_l";
				rightresult = "tit_lose_r";
			}
			else//무승부
			{
			   	leftresult = "tit_draw_l";
				rightresult = "tit_draw_r";
			}
			
			//왼쪽 승 텍스처 바꿔줌.
			CommonUtil.SetSprite(pvpFinishTextSprite[0], leftresult);
			
			//오른쪽 승 텍스처 바꿔줌.
			CommonUtil.SetSprite(pvpFinishTextSprite[1], rightresult);
		}
		
		TweenPosition tp = pvpFinishTextSprite[0].gameObject.GetComponent<TweenPosition>();
		TweenPosition tp2 = pvpFinishBGSprite[0].gameObject.GetComponent<TweenPosition>();
		// Only the start x is set; the end position comes from the tween's own settings.
		tp2.from.x = tp.from.x = -ConfigUI.GetScreenWidth();
		tp.Reset(); tp.Play(true);
		tp2.Reset(); tp2.Play(true);
		
		tp = pvpFinishTextSprite[1].gameObject.GetComponent<TweenPosition>();
		tp2 = pvpFinishBGSprite[1].gameObject.GetComponent<TweenPosition>();
		tp2.from.x = tp.from.x = ConfigUI.GetScreenWidth();
		tp.Reset(); tp.Play(true);
		tp2.Reset(); tp2.Play(true);
	}
	
	/// <summary>
	/// Example: with pvp_life at 0, cash at 30 and pvpStartCrystal at 50, the button is disabled.
	/// With any life left, it is enabled whatever the cash.
	/// </summary>
	void SetButton()
	{
		if(buttonOtherUser != null)
		{
			if(FriendManager.instance.b_newbiePvp)
			{
				buttonOtherUser.isEnabled = (FriendManager.instance.myData.newbiepvp_life > 0 || FriendManager.instance.myData.cash >= CommonData.newbiepvpStartCrystal);
			}
			else
			{
				buttonOtherUser.isEnabled = (FriendManager.instance.myData.pvp_life > 0 || FriendManager.instance.myData.cash >= CommonData.pvpStartCrystal);
			}
		}
	}
}
