/*
 * Runs the lobby games panel for four modes (survivor, PVP, boss and newbie PVP), showing the
 * player's lives, recharge timer, score, rank and a ranking list. Selecting a mode sets the static
 * mode, rebinds the private label fields to that mode's label component and picks the ranking
 * packet name, so SetModeData must run before any method that writes those labels. Setting
 * updateUI_ makes the next Update fetch the player's own rank (once per mode), refresh currency
 * labels and start a one-second timer coroutine. The list comes either from paged server ranking,
 * tracked by cur_page_ and requestState_, or from a friend ranking built locally.
 */
using UnityEngine;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using NMSGSV;

public class GamesMain : MonoBehaviour
{
	/// <summary>
	/// Shared with other code through GetMode; also indexes modeData and titleSprite.
	/// </summary>
	public static GAME_MODE mode;

	public UILabel coinLabel;
	public UILabel cashLabel;
	public GameObject[] titleSprite;
	public GameObject[] modeData;
	public UIButton rewardButton;
	public GameObject rankList;
	public GameObject rewardList;
	public PVPRewardResultPanel rewardResultPanel;

	// ranking
	public UICustomCheckbox totalRankCheckbox;

	/// <summary>
	/// These label fields are reassigned by SetModeData to the children of the active mode's label
	/// component; winLabel and winStreakLabel are not set for survivor, and boss points winLabel at
	/// its honor label.
	/// </summary>
	private UILabel chargeLifeLabel;
	private UILabel lifeLabel;
	private UILabel playCountLabel;
	private UILabel rankLabel;
	private UILabel rankStaticLabel;
	private UILabel scoreLabel;
	private UILabel winLabel;
	private UILabel winStreakLabel;
	
	/// <summary>
	/// Set by OnEnable and ToggleRanking; Update consumes it once per frame, so several requests in
	/// one frame cause a single refresh.
	/// </summary>
	private bool updateUI_ = false;

	/// <summary>
	/// Read and written only through Get and Set.
	/// </summary>
	private CSecureVar<int> rank_ = new CSecureVar<int>();
	private CSecureVar<int> score_ = new CSecureVar<int>();
	/// <summary>
	/// Previous-period values from the own-rank reply; they decide reward button visibility and
	/// feed the reward result panel.
	/// </summary>
	private int prev_rank_ = 0;
	private int prev_play_cnt_ = 0;
	private CSecureVar<int> user_cnt_ = new CSecureVar<int>();
	private int prev_user_cnt_ = 0;

	// ranking
	private int cur_page_ = 1;						// 전체 랭킹에서 받은 패킷의 현재 페이지. 1페이지부터 시작
	/// <summary>
	/// Also blocks new page requests while nonzero; onSuccess sets it back to 0 after the list is
	/// loaded.
	/// </summary>
	private int requestState_ = 0;	// 0:부가 액션 없이 패킷 받기, 1: prev page, 2: next page, 3: my rank page
	
	/// <summary>
	/// Modes whose own-rank reply has arrived; later visits reuse scores written into myData
	/// instead of asking again.
	/// </summary>
	private HashSet<GAME_MODE> packetCheckHash_ = new HashSet<GAME_MODE>();

	/// <summary>
	/// Per-mode reward button state, kept so a cached visit can restore the button without a
	/// request.
	/// </summary>
	private Dictionary<GAME_MODE, bool> rewardValueTable_ = new Dictionary<GAME_MODE, bool>();

	void Awake()
	{		
		// The panel registers itself with the lobby only when a lobby instance exists.
		if( LobbySceneBase.instance != null )
		{
			LobbySceneBase.instance.gamesMain = gameObject;
		}

		// Hidden until LoadMyRank or a cached visit decides a reward is waiting.
		rewardButton.gameObject.SetActive(false);
	}

	void OnSelectMode(CustomEventObj evt)
	{
		// The event argument under "param" carries a GAME_MODE value, as ClickPVP dispatches.
		int mode = (int)evt.arguments["param"];
		GamesMain.mode = (GAME_MODE)mode;
		SetModeData();
	}

	public static GAME_MODE GetMode()
	{
		return mode;
	}

	/// <summary>
	/// Ranking list packet for the current mode, set by SetModeData and used with a "?page=" suffix
	/// for paged requests.
	/// </summary>
	private string packetName;

	void SetModeData()
	{
		// 타이틀과 버튼 셋팅
		for (int i = 0 ; i < modeData.Length ; ++ i) {
			if( i == (int)mode )
			{
				titleSprite[i].SetActive( true );
				modeData[i].SetActive( true );
			}
			else
			{
				titleSprite[i].SetActive( false );
				modeData[i].SetActive( false );
			}
		}
		
		switch( mode )
		{
		case GAME_MODE.SURVIVOR:
			// stageIndex is set per mode here; for boss it is derived from boss_id, e.g. boss_id
			// 8003 gives 8003 - 8000 + 70101 = 70104.
			SharedData.stageIndex = 1;
			packetName = "getsurvivalranklist";
			SurvivorLabel survivorLabel = modeData[(int)mode].GetComponentInChildren<SurvivorLabel>();
			chargeLifeLabel = survivorLabel.chargeLifeLabel;
			lifeLabel = survivorLabel.lifeLabel;
			playCountLabel = survivorLabel.playCountLabel;
			rankStaticLabel = survivorLabel.rankStaticLabel;
			rankLabel = survivorLabel.rankLabel;
			scoreLabel = survivorLabel.scoreLabel;
			// The timer call returns remaining recharge time; zero or less shows "-".
			int survivorChargeTime = TimerManager.instance.UpdateSurvivorChargeTimer();
			if( survivorChargeTime > 0 )
			{
				chargeLifeLabel.text = TimerManager.GetTimeString(survivorChargeTime);
			}
			else
			{
				chargeLifeLabel.text = "-";
			}
			lifeLabel.text = string.Format("{0}/{1}", FriendManager.instance.myData.survivor_life, FriendManager.instance.myData.max_survivor_life);
			break;
		case GAME_MODE.PVP:
			SharedData.stageIndex = 101;
			packetName = "getpvpranklist";
			PVPLabel pvpLabel = modeData[(int)mode].GetComponentInChildren<PVPLabel>();
			chargeLifeLabel = pvpLabel.chargeLifeLabel;
			lifeLabel = pvpLabel.lifeLabel;
			playCountLabel = pvpLabel.playCountLabel;
			rankStaticLabel = pvpLabel.rankStaticLabel;
			rankLabel = pvpLabel.rankLabel;
			scoreLabel = pvpLabel.scoreLabel;
			winLabel = pvpLabel.winLabel;
			winStreakLabel = pvpLabel.winStreakLabel;
			int pvpChargeTime = TimerManager.instance.UpdatePVPChargeTimer();
			if( pvpChargeTime > 0 )
			{
				chargeLifeLabel.text = TimerManager.GetTimeString(pvpChargeTime);
			}
			else
			{
				chargeLifeLabel.text = "-";
			}
			lifeLabel.text = string.Format("{0}/{1}", FriendManager.instance.myData.pvp_life, FriendManager.instance.myData.max_pvp_life);
			break;
		case GAME_MODE.BOSS:
			SharedData.stageIndex = FriendManager.instance.myData.boss_id - 8000 + 70101;
			packetName = "getbossranklist";
			BossModeLabel bossModeLabel = modeData[(int)mode].GetComponentInChildren<BossModeLabel>();
			chargeLifeLabel = bossModeLabel.chargeLifeLabel;
			lifeLabel = bossModeLabel.lifeLabel;
			playCountLabel = bossModeLabel.playCountLabel;
			rankStaticLabel = bossModeLabel.rankStaticLabel;
			rankLabel = bossModeLabel.rankLabel;
			scoreLabel = bossModeLabel.scoreLabel;
			winLabel = bossModeLabel.honorLabel;
			// Boss mode has no recharge timer, so this label shows the current boss life count
			// instead.
			if ( FriendManager.instance.myData.boss_life > 0 ) {
				chargeLifeLabel.text = FriendManager.instance.myData.boss_life.ToString();
			}
			else
			{
				chargeLifeLabel.text = "-";
			}
			lifeLabel.text = string.Format("{0}/{1}", FriendManager.instance.myData.boss_life, FriendManager.instance.myData.max_boss_life);
			winLabel.text = CommonUtil.GetNumFromLanguage(FriendManager.instance.myData.honor);
			break;
		case GAME_MODE.PVPNEWBIE:
			SharedData.stageIndex = 100;
			packetName = "getpvpnewbieranklist";
			PVPNewbieLabel pvpNewbieLabel = modeData[(int)mode].GetComponentInChildren<PVPNewbieLabel>();
			chargeLifeLabel = pvpNewbieLabel.chargeLifeLabel;
			lifeLabel = pvpNewbieLabel.lifeLabel;
			playCountLabel = pvpNewbieLabel.playCountLabel;
			rankStaticLabel = pvpNewbieLabel.rankStaticLabel;
			rankLabel = pvpNewbieLabel.rankLabel;
			scoreLabel = pvpNewbieLabel.scoreLabel;
			winLabel = pvpNewbieLabel.winLabel;
			winStreakLabel = pvpNewbieLabel.winStreakLabel;
			int pvpNewbieChargeTime = TimerManager.instance.UpdateNewbiePVPChargeTimer();
			if( pvpNewbieChargeTime > 0 )
			{
				chargeLifeLabel.text = TimerManager.GetTimeString(pvpNewbieChargeTime);
			}
			else
			{
				chargeLifeLabel.text = "-";
			}
			lifeLabel.text = string.Format("{0}/{1}", FriendManager.instance.myData.newbiepvp_life, FriendManager.instance.myData.max_newbiepvp_life);
			break;
		}

		// Old entries are cleared now; the new list arrives once SendGetMyRankInfo leads to
		// UpdateList.
		rankList.SendMessage("ClearList");
	}

	void SendGetMyRankInfo()
	{
		// On a repeat visit the score comes from myData, which LoadMyRank wrote on the first
		// reply, so no request is needed.
		if( packetCheckHash_.Contains(mode) )	// 이미 받은적 있으면
		{
			switch (mode) {
			case GAME_MODE.SURVIVOR:
				score_.Set(FriendManager.instance.myData.survival_score);
				break;
				
			case GAME_MODE.PVP:
				score_.Set(FriendManager.instance.myData.rating);
				break;
				
			case GAME_MODE.PVPNEWBIE:
				score_.Set(FriendManager.instance.myData.newbie_rating);
				break;
				
			case GAME_MODE.BOSS:
				score_.Set(FriendManager.instance.myData.boss_score);
				break;
				
			// Any other mode value leaves everything unchanged.
			default:
				return;
			}
			
			rewardButton.gameObject.SetActive(GetRewardValue());
			UpdateList();
		}
		else
		{
			// This local shadows the field, so the list packet name set by SetModeData is
			// untouched.
			string packetName;
			switch (mode) {
			case GAME_MODE.SURVIVOR:
				packetName = "getsurvivalrank";		// SURVIVOR
				break;
				
			case GAME_MODE.PVP:
				packetName = "getpvprank";			// PVP
				break;
				
			case GAME_MODE.PVPNEWBIE:
				packetName = "getpvpnewbierank";	// PVP Newbie
				break;
				
			case GAME_MODE.BOSS:
				packetName = "getbossrank";			// BOSS
				break;

			default:
				return;
			}

			// The reply goes to onSuccessMyData, which then loads the list; failures go to
			// LoadTitle.
			WWWUtil.instance.Get(packetName, gameObject, "onSuccessMyData", "LoadTitle", true, true);
		}
	}

	void OnEnable()
	{
		// Clears any page action left over from a previous visit so paging is not locked out.
		requestState_ = 0;
		SingletonMono<EventManager>.Instance.addEventListener( CustomEventObj.UI_GAME_MODE, gameObject, "OnSelectMode" );
		updateUI_ = true;
		// Mode data is rebuilt directly only when coming back from the user info scene; otherwise
		// a UI_GAME_MODE event sets it.
		if( LobbySceneBase.IsPrevScene( LobbyScene.UserInfo ) )
		{
			SetModeData();
		}
	}

	void OnDisable()
	{
		// Stops the timer coroutine started by name in UpdateUI.
		StopCoroutine("UpdateTime");
	}
	
	void OnBack ()
	{
	}

	void Update()
	{
		if( updateUI_ )
		{
			updateUI_ = false;
			// Own rank is requested before the labels refresh; the reply arrives later through a
			// callback.
			SendGetMyRankInfo();
			UpdateUI();
		}
	}

	void UpdateUI()
	{
		MyData myData = FriendManager.instance.myData;
		
		// A negative cash value is shown as "-".
		if( myData.cash >= 0 )
		{
			cashLabel.text = CommonUtil.GetNumFromLanguage(myData.cash);
		}
		else
		{
			cashLabel.text = "-";
		}
		coinLabel.text = CommonUtil.GetNumFromLanguage(myData.coin);
		
		StartCoroutine("UpdateTime");
		
		ClickResetTime();
	}

	void ClickResetTime()
	{
	}
	
	/// <summary>
	/// Loops until stopped in OnDisable, refreshing the current mode's timer and life labels once
	/// per second; for boss only the honor label changes.
	/// </summary>
	IEnumerator UpdateTime()
	{
		int remainTime = 0;
		while(true)
		{
			switch( mode )
			{
			case GAME_MODE.SURVIVOR:
				remainTime = TimerManager.instance.UpdateSurvivorChargeTimer();
				if( remainTime > 0 )
				{
					chargeLifeLabel.text = TimerManager.GetTimeString(remainTime);
				}
				else
				{
					chargeLifeLabel.text = "-";
				}
				lifeLabel.text = string.Format("{0}/{1}", FriendManager.instance.myData.survivor_life, FriendManager.instance.myData.max_survivor_life);
				break;
			case GAME_MODE.PVP:
				remainTime = TimerManager.instance.UpdatePVPChargeTimer();
				if( remainTime > 0 )
				{
					chargeLifeLabel.text = TimerManager.GetTimeString(remainTime);
				}
				else
				{
					chargeLifeLabel.text = "-";
				}
				lifeLabel.text = string.Format("{0}/{1}", FriendManager.instance.myData.pvp_life, FriendManager.instance.myData.max_pvp_life);
				break;
			case GAME_MODE.BOSS:
				winLabel.text = CommonUtil.GetNumFromLanguage(FriendManager.instance.myData.honor);
				break;
			case GAME_MODE.PVPNEWBIE:
				remainTime = TimerManager.instance.UpdateNewbiePVPChargeTimer();
				if( remainTime > 0 )
				{
					chargeLifeLabel.text = TimerManager.GetTimeString(remainTime);
				}
				else
				{
					chargeLifeLabel.text = "-";
				}
				lifeLabel.text = string.Format("{0}/{1}", FriendManager.instance.myData.newbiepvp_life, FriendManager.instance.myData.max_newbiepvp_life);
				break;
			}
			
			yield return new WaitForSeconds(1.0f);
		}
	}
	
	/// <summary>
	/// The mode is marked received before parsing, so even a reply missing "myrank" is not
	/// requested again on the next visit.
	/// </summary>
	void onSuccessMyData(string text)
	{
		packetCheckHash_.Add(mode);
		
		JsonReader jsonReader = new JsonReader(text);
		while (jsonReader.Read()) {
			if (jsonReader.Token == JsonToken.PropertyName) {
				if ("myrank" == (string)jsonReader.Value) {
					LoadMyRank(jsonReader);
				}
				else if ("pvp_info" == (string)jsonReader.Value) {
					LoadPVPInfo(jsonReader);
				}
			}
		}
		
		// The list loads after own data so the friend ranking uses the fresh score_.
		UpdateList();
	}
	
	void onSuccess(string text)
	{	
		JsonReader jsonReader = new JsonReader(text);
		while (jsonReader.Read()) {
			if (jsonReader.Token == JsonToken.PropertyName) {
				if ("ranklist" == (string)jsonReader.Value) {
					LoadRankList(jsonReader);
				}
			}
		}
		
		requestState_ = 0;
	}
	
	/// <summary>
	/// Reads ranking entries from the array until ArrayEnd: ObjectStart creates an entry, each
	/// property fills it, and ObjectEnd finishes it with picture URL and slot name and appends it.
	/// The "page" property updates cur_page_. The list is sorted by rank, handed to the list
	/// object, then scrolled according to requestState_.
	/// </summary>
	void LoadRankList( JsonReader reader )
	{
		List<object> rankList = new List<object>();
		int userIndex = 0;
		UserRankData rankData = null;
		while (reader.Read())
		{
			if (reader.Token == JsonToken.ArrayEnd) {
				break;
			}
			else if (reader.Token == JsonToken.ObjectStart)
			{
				rankData = new UserRankData();
			}
			else if (reader.Token == JsonToken.ObjectEnd)
			{
				// userIndex keeps the position the player's entry had when appended, before
				// sorting.
				if (FriendManager.instance.IsMyUserId(rankData.userid)) {
					userIndex = rankList.Count;
				} else if (FriendManager.instance.IsMyRealFriend(rankData.userid)){
					rankData.block_info = false;
				}
				rankData.img_url = FriendManager.instance.FindUserPictureURL(rankData.userid, rankData.img_url);
				rankData.rankSlotNick = GetRankSlotName(rankData.userid, rankData.nick);
				rankList.Add(rankData);
			}
			else if( reader.Token == JsonToken.PropertyName)
			{
				if( JsonUtil.IsPropertyName(reader, "rank") ) {
					rankData.rank = JsonUtil.GetValueInt(reader);
				} else if( JsonUtil.IsPropertyName(reader, "nick") ) {
					rankData.nick = JsonUtil.GetValue(reader);
				} else if( JsonUtil.IsPropertyName(reader, "score") ) {
					rankData.score = JsonUtil.GetValueInt(reader);
				} else if( JsonUtil.IsPropertyName(reader, "rating") ) {
					// Ranked modes send either "score" or "rating"; both fill the same field.
					rankData.score = JsonUtil.GetValueInt(reader);
				} else if( JsonUtil.IsPropertyName(reader, "openid") ) {
					rankData.userid = JsonUtil.GetValue(reader);
				} else if( JsonUtil.IsPropertyName(reader, "ctype") ) {
					rankData.character = JsonUtil.GetValueInt(reader);
				} else if( JsonUtil.IsPropertyName(reader, "img_url") ) {
					rankData.img_url = CryptUtil.AESDecryptURL(JsonUtil.GetValue(reader));
				} else if( JsonUtil.IsPropertyName(reader, "block_info") ) {
					rankData.block_info = JsonUtil.GetValueBoolean(reader);
				} else if( JsonUtil.IsPropertyName(reader, "page") ) {
					// ranking ---------------------------------------
					cur_page_ = JsonUtil.GetValueInt(reader);
				}
			}
		}
		
		rankList.Sort(SortFunctionByRank);
		
		// A next-page request that returns no entries steps cur_page_ back, so the page number
		// stays on the last page with data.
		if( requestState_ == 2 && rankList.Count == 0 && cur_page_ > 1 ) {
			cur_page_--;
		}
		
		this.rankList.SendMessage("UpdateList", rankList);
		
		// ranking
		if( requestState_ == 1 )	// prev_page
		{
			// After moving back a page the view jumps to its end, 1.0.
			this.rankList.SendMessage("ScrollTo", 1.0f);
		}
		else if( requestState_ == 3 ) // my_rank_page
		{
			float rate = 0;
			// Scroll rate is the player's index over the last index, e.g. index 5 of 11 entries
			// gives 5 / 10 = 0.5; with one or no entries it stays 0 to avoid dividing by zero.
			if( rankList.Count > 1 )
				rate = (float)userIndex / (float)(rankList.Count-1);
			this.rankList.SendMessage("ScrollTo", rate);
		}
	}
	
	/// <summary>
	/// Reads the "myrank" object until its ObjectEnd, then updates the score and rank labels,
	/// writes the score back into myData for the current mode and decides the reward button.
	/// </summary>
	void LoadMyRank( JsonReader reader )
	{
		bool isEmptyReward = false;
		int score = 0;
		while (reader.Read())
		{
			if (reader.Token == JsonToken.ObjectEnd) {
				break;
			}
			else if( reader.Token == JsonToken.PropertyName)
			{
				if( JsonUtil.IsPropertyName(reader, "rank") ) {
					rank_.Set(JsonUtil.GetValueInt(reader));
				} else if( JsonUtil.IsPropertyName(reader, "score") ){
					score = JsonUtil.GetValueInt(reader);
				} else if( JsonUtil.IsPropertyName(reader, "rating") ){
					score = JsonUtil.GetValueInt(reader);
				} else if( JsonUtil.IsPropertyName(reader, "play_cnt") ){
					playCountLabel.text = JsonUtil.GetValue(reader);
				} else if( JsonUtil.IsPropertyName(reader, "prev_rank") ){
					prev_rank_ = JsonUtil.GetValueInt(reader);
				} else if( JsonUtil.IsPropertyName(reader, "prev_play_cnt") ){
					prev_play_cnt_ = JsonUtil.GetValueInt(reader);
				} else if( JsonUtil.IsPropertyName(reader, "prev_user_cnt") ){
					prev_user_cnt_ = JsonUtil.GetValueInt(reader);
				} else if( JsonUtil.IsPropertyName(reader, "user_cnt") ){
					user_cnt_.Set(JsonUtil.GetValueInt(reader));
				}else if( JsonUtil.IsPropertyName(reader, "reward_playcnt_yn") ) {
					// Any of the three reward flags being false marks isEmptyReward.
					if (JsonUtil.GetValueBoolean(reader) == false) isEmptyReward = true;
				}else if( JsonUtil.IsPropertyName(reader, "reward_rank_yn") ) {
					if (JsonUtil.GetValueBoolean(reader) == false) isEmptyReward = true;
				} else if( JsonUtil.IsPropertyName(reader, "reward_yn") ){
					if (JsonUtil.GetValueBoolean(reader) == false) isEmptyReward = true;
				}
			}
		}
		
		scoreLabel.text = CommonUtil.GetNumFromLanguage(score);
		score_.Set(score);
		int myRank = rank_.Get();
		switch (mode) {
		case GAME_MODE.SURVIVOR:
			FriendManager.instance.myData.survival_score = score;
			break;
		case GAME_MODE.PVP:
			FriendManager.instance.myData.rating = score;
			break;
			
		case GAME_MODE.PVPNEWBIE:
			// Newbie PVP moves the static rank label to the rank label's x position.
			CommonUtil.SetLocalPositionX(rankStaticLabel.gameObject, rankLabel.transform.localPosition.x);
			FriendManager.instance.myData.newbie_rating = score;
			break;
			
		case GAME_MODE.BOSS:
			FriendManager.instance.myData.boss_score = score;
			break;
		}
		int myCount = user_cnt_.Get();
		// With no rank or no user count the percentage is left out; otherwise rank 25 of 1000
		// users gives 25 * 100 / 1000 = 2.5 and "(2.5%)".
		if (myRank == 0 || myCount == 0) {
			rankStaticLabel.text = Localization.Localize("LOBBY36");
			rankLabel.text = "-";
		} else {
			rankStaticLabel.text = Localization.Localize("LOBBY36") + " (" + string.Format("{0:#0.0}", (float) myRank * 100 / myCount) + "%)";
			rankLabel.text = CommonUtil.GetNumFromLanguage(myRank);
		}

		
		// The button shows only when a reward flag was false and a previous rank or play count
		// exists, e.g. reward_yn false with prev_rank_ 12 shows it.
		bool hasReward = (isEmptyReward && (prev_rank_ > 0 || prev_play_cnt_ > 0));
		rewardButton.gameObject.SetActive(hasReward);
		SetRewardValue(hasReward);
	}

	void LoadPVPInfo( JsonReader reader )
	{
		while (reader.Read())
		{
			if (reader.Token == JsonToken.ObjectEnd) {
				break;
			}
			else if( reader.Token == JsonToken.PropertyName)
			{
				// Both PVP variants use the same two labels, so whichever keys the reply holds
				// fill them.
				if( JsonUtil.IsPropertyName(reader, "pvp_win_cnt") || JsonUtil.IsPropertyName(reader, "pvp_newbie_win_cnt") ) {
					winLabel.text = JsonUtil.GetValue(reader);
				} else if( JsonUtil.IsPropertyName(reader, "pvp_win_st") || JsonUtil.IsPropertyName(reader, "pvp_newbie_win_st") ) {
					winStreakLabel.text = JsonUtil.GetValue(reader);
				}
			}
		}
	}

	/// <summary>
	/// An unmatched mode leaves packetName empty and still sends the request.
	/// </summary>
	void ClickReward()
	{
		string packetName = string.Empty;
		switch ( mode )
		{
		case GAME_MODE.SURVIVOR:
			packetName = "getsurvivalreward";
			break;
		case GAME_MODE.PVP:
			packetName = "getpvpreward";
			break;
		case GAME_MODE.BOSS:
			packetName = "getbossreward";
			break;
		case GAME_MODE.PVPNEWBIE:
			packetName = "getpvpnewbiereward";
			break;
		}
		WWWUtil.instance.Get( packetName, gameObject, "onSuccessReward", "onFailReward", true, true );		
	}

	void ShowRewardList()
	{
		rewardList.SetActive(true);
		GamesReward gamesReward = rewardList.GetComponentInChildren<GamesReward>();
		gamesReward.SetGamesReward(mode);
	}

	void onSuccessReward(string text)
	{
		// The stored state is cleared too, so a cached revisit does not show the button again.
		SetRewardValue(false);
		// 버튼을 끈다.
		rewardButton.gameObject.SetActive(false);
		
		// 받은 보상 표시
		rewardResultPanel.Show( text, GetRankString(prev_rank_, prev_user_cnt_, true), prev_play_cnt_, mode );
	}
	
	void onFailReward(string error)
	{
		// The "punished-income" error shows the punishment text; others show a coded error popup
		// that calls LoadTitle.
		if( "punished-income" == error )
		{
			PopupUI.instance.ShowOk(FriendManager.instance.GetPunishText(Punish.ZeroProfit));
		}
		else
		{
			PopupUI.instance.ShowOk(string.Format(Localization.Localize("ERROR4"), Error.StringToCode(error)), gameObject, "LoadTitle" );
		}
	}
	
	void OnStepEnd( TutorialData data )
	{
		switch ( data.step )
		{
		// These tutorial steps return the lobby to the Ready scene.
		case 1805:
		case 1905:
		case 2227:
			// 메인으로
			LobbySceneBase.instance.SwitchScene(LobbyScene.Ready, false);
			break;
		}
	}
	
	#region 유저 랭킹
	void ToggleRanking(bool isActive)
	{
		// isActive is not read; any toggle sets the refresh flag so the next Update refetches and
		// rebuilds the list.
		updateUI_ = true;
	}
	
	void UpdateList()
	{
		rankList.SendMessage("ClearList");
		
		// 전체랭킹
		if( totalRankCheckbox.isChecked )
		{
			// Switching to total ranking always restarts at page 1, answered through onSuccess.
			cur_page_ = 1;	// 다시 처음으로 돌아감
			
			string requestUrl = packetName + "?page=" + cur_page_;
			WWWUtil.instance.CachedGet(requestUrl, gameObject, "onSuccess", "LoadTitle", 300f);
		}
		else // 친구랭킹
		{
			LoadFriendsRankList();
		}
	}
	
	/// <summary>
	/// Builds the friend ranking locally: friends and the player's own entry are sorted by score,
	/// then ranks are assigned so equal scores share a rank and the next distinct score skips
	/// ahead.
	/// </summary>
	void LoadFriendsRankList()
	{
		List<object> rankList = new List<object>();
		
		UserRankData rankData = null;
		
		// 친구들 rank 정보
		IList<UserData> dataList = FriendManager.instance.GetFriendList();
		for( int i = 0, count = dataList.Count; i < count; ++i )
		{
			// Dummy friends are dropped; non-real friends count only when buddystate is ISFRIEND.
			if( dataList[i].isDummyFriend ) continue;
			if( false == dataList[i].isRealFriend ) {
				if (dataList[i].buddystate != FRIEND_STATE.ISFRIEND) {
					continue;
				}
			}
			
			rankData = new UserRankData();
			rankData.rank = 0; // 소팅 후에 순위 정하기
			rankData.nick = dataList[i].nick;
			switch (mode) {
			case GAME_MODE.SURVIVOR:
				rankData.score = dataList[i].survival_score;
				break;
				
			case GAME_MODE.PVP:
				rankData.score = dataList[i].rating;
				break;
				
			case GAME_MODE.BOSS:
				rankData.score = dataList[i].boss_score;
				break;
				
			case GAME_MODE.PVPNEWBIE:
				rankData.score = dataList[i].newbie_rating;
				break;
			}
			rankData.userid = dataList[i].userid;
			rankData.character = dataList[i].character; // 친구가 사용중인 캐릭터 번호
			rankData.img_url = dataList[i].data.pictureUrl;
			rankData.rankSlotNick = GetRankSlotName(rankData.userid, rankData.nick, dataList[i]);
			rankList.Add(rankData);
		}
		
		// 내 정보
		if (IsRankPunished() == false) {
			rankData = new UserRankData();
			rankData.nick = FriendManager.instance.myData.nick;
			rankData.score = score_.Get();
			rankData.userid = FriendManager.instance.myData.userid;
			// The shown character is the one in slot index 1.
			rankData.character = FriendManager.instance.GetMyCharacterBySlotIndex(1);
			rankData.img_url = FriendManager.instance.myData.data.pictureUrl;
			rankData.rankSlotNick = GetRankSlotName(rankData.userid, rankData.nick);
			rankList.Add(rankData);
		}
		
		rankList.Sort(SortFunction);
		
		
		int userIndex = 0;
		
		//===========================
		// 랭킹 정보를 완전히 생성.
		//===========================
		int prev_rank = -1, ranking = 0;
		int equal_rank_cnt = 1;
		
		// Ranking trace for scores 500, 500, 300: first entry gets 0 + 1 = 1, the second matches
		// and bumps equal_rank_cnt to 2 keeping rank 1, the third gets 1 + 2 = 3.
		for (int i = 0 ; i < rankList.Count ; ++ i) {
			rankData = (UserRankData) rankList[i];
			if (rankData.score != prev_rank) {
				ranking += equal_rank_cnt;
				prev_rank = rankData.score;
				equal_rank_cnt = 1;
			} else {
				equal_rank_cnt++;
			}
			rankData.rank = ranking;
			if (FriendManager.instance.IsMyUserId(rankData.userid)) {
				userIndex = i;
			}
		}
		
		this.rankList.SendMessage("UpdateList", rankList);
	}

	bool IsRankPunished()
	{
		switch (mode) {
		case GAME_MODE.SURVIVOR:
			return FriendManager.instance.CheckPunished(Punish.SurvivalRanking);
		case GAME_MODE.BOSS:
			return FriendManager.instance.CheckPunished(Punish.BossRanking);
		case GAME_MODE.PVP:
			return FriendManager.instance.CheckPunished(Punish.PVPRanking);
		case GAME_MODE.PVPNEWBIE:
			return FriendManager.instance.CheckPunished(Punish.PVPNewbieRanking);
		default:
			return false;
		}
	}
	
	/// <summary>
	/// Orders by score descending, then by rankSlotNick via string.CompareTo.
	/// </summary>
	private static int SortFunction(object o1, object o2)
	{
		UserRankData rank1 = (UserRankData)o1;
		UserRankData rank2 = (UserRankData)o2;
		
		if( rank1.score > rank2.score ) return -1;
		else if( rank1.score < rank2.score ) return 1;
		else if( rank1.rankSlotNick.CompareTo(rank2.rankSlotNick) < 0 ) return -1;
		else if( rank1.rankSlotNick.CompareTo(rank2.rankSlotNick) > 0 ) return 1;
		
		return 0;
	}
	
	/// <summary>
	/// Orders by rank ascending, then by rankSlotNick via string.CompareTo.
	/// </summary>
	private static int SortFunctionByRank(object o1, object o2)
	{
		UserRankData rank1 = (UserRankData)o1;
		UserRankData rank2 = (UserRankData)o2;
		
		if( rank1.rank > rank2.rank ) return 1;
		else if( rank1.rank < rank2.rank ) return -1;
		else if( rank1.rankSlotNick.CompareTo(rank2.rankSlotNick) < 0 ) return -1;
		else if( rank1.rankSlotNick.CompareTo(rank2.rankSlotNick) > 0 ) return 1;
		
		return 0;
	}
	
	public void SendRequestPrevPage()
	{
		// Guards: not below page 1, no action pending, and only while total ranking is shown.
		if( cur_page_ <= 1 ) return;
		
		if( requestState_ != 0 ) return;	// 페이지 뷰 조작 진행중이면 리턴
		
		if( false == totalRankCheckbox.isChecked ) return;	// 전체 랭킹 보고 있지 않으면 리턴
		
		requestState_ = 1;	// prev_page
		--cur_page_;
		
		string requestUrl = packetName + "?page=" + cur_page_;
		
		WWWUtil.instance.CachedGet( requestUrl, gameObject, "onSuccess", "LoadTitle", 300f );
	}
	
	/// <summary>
	/// No upper bound is checked; an empty reply steps the page back in LoadRankList.
	/// </summary>
	public void SendRequestNextPage()
	{
		if( false == totalRankCheckbox.isChecked ) return;	// 전체 랭킹 보고 있지 않으면 리턴
		
		if( requestState_ != 0 ) return;	// 페이지 뷰 조작 진행중이면 리턴
		
		requestState_ = 2;	// next_page
		++cur_page_;
		
		string requestUrl = packetName + "?page=" + cur_page_;
		
		WWWUtil.instance.CachedGet( requestUrl, gameObject, "onSuccess", "LoadTitle", 300f );
	}
	#endregion
	
	void MoveToPrev()
	{
		LobbySceneBase.instance.SwitchToPrevScene();	
	}

	/// <summary>
	/// msg_type shows a reward popup for that type, and honor_pnt updates myData.honor, which
	/// UpdateTime shows in boss mode within a second.
	/// </summary>
	void onSuccessChangeHonor(string text)
	{
		JsonReader jsonReader = new JsonReader(text);
		while (jsonReader.Read()) {
			if (jsonReader.Token == JsonToken.PropertyName) {
				if( JsonUtil.IsPropertyName(jsonReader, "msg_type") ) {
					int id = JsonUtil.GetValueInt(jsonReader);
					RewardItemUI.ShowItemId((REWARD_TYPE)id, 0, Localization.Localize("REWARDNAME7"));
				} else if( JsonUtil.IsPropertyName(jsonReader, "honor_pnt") ){
					FriendManager.instance.myData.honor = JsonUtil.GetValueInt(jsonReader);
				}
			}
		}
	}
	
	/// <summary>
	/// Switches to the Games scene, clears the newbie PVP flag and dispatches a mode event that
	/// OnSelectMode receives through the listener registered in OnEnable.
	/// </summary>
	void ClickPVP()
	{
		if (LobbySceneBase.instance != null)
			LobbySceneBase.instance.SwitchScene(LobbyScene.Games, false);
		CustomEventObj obj = new CustomEventObj(CustomEventObj.UI_GAME_MODE);
		FriendManager.instance.b_newbiePvp = false;
		obj.arguments.Add("param", GAME_MODE.PVP);
		SingletonMono<EventManager>.Instance.dispatchEvent(obj);
	}
	
	/// <summary>
	/// With zero users this returns 100; otherwise rank 3 of 40 gives 300 / 40 = 7.5.
	/// </summary>
	private float GetRankRate(int rank, int user_cnt)
	{
		if (user_cnt == 0) return 100;
		return (rank * 100f) / user_cnt;
	}

	/// <summary>
	/// The player's slot shows "nickName (nick)", each shortened to 7 by CompactNickname, when
	/// myData has a nickName; real friends get the same form with their own nickName, looked up by
	/// userid if userData was not passed; everyone else shows nick.
	/// </summary>
	private string GetRankSlotName(string userid, string nick, UserData userData = null)
	{
		string slotName;
		if (FriendManager.instance.IsMyUserId(userid))
		{
			if(false == string.IsNullOrEmpty(FriendManager.instance.myData.data.nickName))
				slotName = string.Format("{0} ({1})", CommonUtil.CompactNickname(FriendManager.instance.myData.data.nickName, 7), CommonUtil.CompactNickname(nick, 7));
			else
				slotName = nick;
		}
		else
		{
			if( null == userData )
			{
				userData = FriendManager.instance.FindUserData(userid);
			}

			if( null != userData && userData.isRealFriend )
			{
				slotName = string.Format("{0} ({1})", CommonUtil.CompactNickname(userData.data.nickName, 7), CommonUtil.CompactNickname(nick, 7));
			}
			else
			{
				slotName = nick;
			}
		}
		
		return slotName;
	}
	
	private void SetRewardValue(bool value)
	{
		if (!rewardValueTable_.ContainsKey(mode))
		{
			rewardValueTable_.Add(mode, value);
		}
		else
		{
			rewardValueTable_[mode] = value;
		}
	}
	
	/// <summary>
	/// A mode never stored reports no reward.
	/// </summary>
	private bool GetRewardValue()
	{
		if (!rewardValueTable_.ContainsKey(mode))
			return false;
		return rewardValueTable_[mode];
	}
	
	private string GetRankString(int rank, int user_cnt, bool addPercent)
	{
		// Zero rank or zero user count returns "-" before GetRankRate is called; otherwise e.g.
		// 7.5 formats as "7.5", with "%" added when asked.
		if ((rank == 0) || (user_cnt == 0)) return "-";
		
		string str = string.Format("{0:#0.0}", GetRankRate(rank, user_cnt));
		
		if (addPercent) str += "%";
		
		return str;
	}
	
}
