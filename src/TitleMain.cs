/*
 * Takes the title scene from startup to the lobby. It resets shared game state, runs the login
 * stored in PlayerPrefs, reads the server file and checks the app version. It then patches assets,
 * shows the notice, and calls prelogin and login on the game server before loading the lobby or
 * the stage tutorial. Most steps hand on through callbacks named by string, given to popups,
 * WWWUtil requests and Invoke, so each handler's name is part of the chain. isLoginProcessing and
 * isConnecting stop the login and the server connection from running twice, and readyStartFlag
 * collects three bits that must all be set before the lobby loads.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using LitJson;

public class TitleMain : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and nulled in OnDestory.
	/// </summary>
	public static TitleMain instance;

	public UILabel uiLabelNickNameFlow;
	public UILabel label;
	public UIButton button;
	public GameObject biObj;
	public GameObject nicknameCamera;
	public GameObject nicknamePanel;
	public UIInput nicknameInput;
	public UILabel versionLabel;
	public UISprite[] bg;

	public NoticePanel noticePanel;
	public StorySlideUI storySlideUI;
	public UISlider patchGauge;
	public UISprite BI_typo;
	public GameObject buttom;

	/// <summary>
	/// Stops connect from sending a second prelogin while one is in flight; the failure paths of
	/// onPreLogin and onLoginFail set it back to false so the user can retry.
	/// </summary>
	private bool isConnecting;
	/// <summary>
	/// True from login() until onLoginComplete, onLoginError or CancelLoginRoutine; while true,
	/// login() returns at once, and returning to the app schedules a cancel.
	/// </summary>
	private bool isLoginProcessing;

	// LoginPlatform 에 해당
	private int loginProcessingPlatform_;

	/// <summary>
	/// Bit set: 1 when the friend list has loaded (MoveToLobby), 2 when the BI animation ends, 4
	/// when PlayBI starts it; LoadLevel waits for all three, CheckTutorial for 2 and 4 only.
	/// </summary>
	private int readyStartFlag;
	/// <summary>
	/// Index of the last random nickname shown; -1 means none yet, which makes ClickRandomName's
	/// offset formula start from a plain random index.
	/// </summary>
	private int selectedRandomNickname = -1;
	private string nickname_;

	/// <summary>
	/// apk_token from the prelogin response, turned into the cert parameter of the login request.
	/// </summary>
	private string svrToken = string.Empty;
	/// <summary>
	/// Nickname sent with the next login; null for a normal connect, set from nickname_ by
	/// SendCreate.
	/// </summary>
	private string loginNickname_;

	/// <summary>
	/// Feeds the "current of total" file counts in the patch progress texts.
	/// </summary>
	private int totalFileCount_;
	private int curFileCount_;

	/// <summary>
	/// Loaded on the first IsBadName call and reused afterwards.
	/// </summary>
	private List<string> banWordList_;
	private string managementMsg_;

	private string[] randomNicknames;

	private delegate void InvokeMethod();
	/// <summary>
	/// Holds CancelLoginRoutine so its method name can be passed to Invoke, IsInvoking and
	/// CancelInvoke, which take names as strings.
	/// </summary>
	private InvokeMethod cancelLoginMethod;

	private void Awake()
	{
		instance = this;
		nicknameCamera.SetActive(false);
		cancelLoginMethod = CancelLoginRoutine;

		SharedData.isLoadTitleScene = true;

		// While the stage tutorial is still playing, the nickname camera is turned back on with an
		// empty flow label.
		if (FriendManager.instance.IsTutorialPlaying(TUTORIAL_STEP.STAGE))
		{
			uiLabelNickNameFlow.text = string.Empty;
			nicknameCamera.SetActive(true);
		}
	}

	private void OnDestory()
	{
		instance = null;
	}

	private void Start()
	{
		Resources.UnloadUnusedAssets();

		if (ConfigUI.bgm == 0)
		{
			GetComponentInChildren<AudioSource>().Play();
		}

		// Element 6 is sized 89 by 96, elements 0 and 1 are sized 175 by 96, and all others are
		// sized 168 by 96; bg must hold at least seven sprites or the index throws.
		foreach (UISprite bgImg in bg)
		{
			if (bg[6] == bgImg)
				CommonUtil.ResizingBackground(bgImg, 89.0f, 96.0f );
			else if( bg[0] == bgImg || bg[1] == bgImg )
				CommonUtil.ResizingBackground( bgImg, 175.0f, 96.0f ) ;
			else
				CommonUtil.ResizingBackground(bgImg, 168.0f, 96.0f);
		}

		SetBI_Typo();
		// Clears state left from earlier play before anything is entered from the title.
		SharedData.Reset();
		SharedData.stageIndex = -1;
		SharedData.isConnected = true;
		SharedData.isEnteredFromTitle = true;
		SharedData.unlockedStageTheme = StageTheme.None;
		SharedData.clearRewardNoticeType = ClearRewardNoticeType.None;
		SharedData.lobbyEnterBehavior = LobbyEnterBehavior.None;
		SharedData.autoPlay = false;
		SharedData.prevItemInfo = 0;
		SharedData.friendAutoSelect = true;
		MissionManager.Reset();
		WWWUtil.Reset();
		button.isEnabled = false;
		versionLabel.text = "v" + Plugins.common.bundleVersion;
		HideLoginButtons();

		// If a login wait stored by onPreLogin is still running, a timer popup shows and calls
		// OnRetryCheckVersion when it ends; otherwise the login flow starts at once.
		if (!CheckLoginLimit("OnRetryCheckVersion"))
		{
			CheckVersion();
		}

        // Installs the plugin callbacks only when none exist yet, so reloading the title scene
        // does not install them again.
        if(!PluginsCallback.IsCreated())
        {
            PluginsCallback.instance.Install();
            CheckFacebookSDK();
        }
		LoadLocalText();
		// The first launch of each bundle version shows the story slide and hides the version
		// label; OnPatchEnded later waits for the slide to finish one round.
		if (PlayerPrefs.GetString("PATCH_STORY_VER") != Plugins.common.bundleVersion)
		{
			PlayerPrefs.SetString("PATCH_STORY_VER", Plugins.common.bundleVersion);
			PlayerPrefs.Save();
			storySlideUI.gameObject.SetActive(true);
			versionLabel.gameObject.SetActive(false);
		}
		else
		{
			ResetBI();
		}
	}

	private void CheckFacebookSDK()
	{
		GameObject unityFacebookGo = GameObject.Find( "UnityFacebookSDKPlugin" );

		if(unityFacebookGo != null)
            DontDestroyOnLoad(unityFacebookGo);
	}

	private void OnRetryCheckVersion()
	{
		// Timer callback from the check in Start: the wait is over, so the stored limit is dropped
		// before the flow restarts.
		DeleteLoginLimitWaitTime();
		CheckVersion();
	}

	private void AndroidLog(string log)
	{
		Debug.Log(log);
	}

	private void Update()
	{
		if (!Plugins.chartboost.ChartboostEscapeFlag && Input.GetKeyDown(KeyCode.Escape))
		{
			Plugins.common.ShowExit();
		}

		// Repeats the Start resizing every frame with the same sizes.
		foreach (UISprite bgImg in bg)
		{
			if (bg[6] == bgImg)
				CommonUtil.ResizingBackground(bgImg, 89.0f, 96.0f);
			else if (bg[0] == bgImg || bg[1] == bgImg)
				CommonUtil.ResizingBackground(bgImg, 175.0f, 96.0f);
			else
				CommonUtil.ResizingBackground(bgImg, 168.0f, 96.0f);
		}
	}

	/// <summary>
	/// Returns the whole text of filename from the external files directory, or null when that
	/// directory path is empty or the file does not exist.
	/// </summary>
	private string ReadLocalText(string filename)
	{
		string path = Plugins.common.GetExternalFilesDir();
		if (!string.IsNullOrEmpty(path))
		{
			path = path + "/" + filename;

			if (!File.Exists(path))
			{
				return null;
			}

			string content = string.Empty;

			using (StreamReader sr = File.OpenText(path))
			{
				content = sr.ReadToEnd();
				sr.Close();
				return content;
			}
		}

		return null;
	}

	/// <summary>
	/// Overrides the current language's texts with &lt;lang&gt;.txt and its static texts with
	/// &lt;lang&gt;Static.txt when those files exist and are not empty, then reloads Localization;
	/// without them the built-in texts stay.
	/// </summary>
	private void LoadLocalText()
	{
		string content = ReadLocalText(Localization.instance.currentLanguage + ".txt");
		if (!string.IsNullOrEmpty(content))
		{
			Localization.instance.ChangeText(Localization.instance.currentLanguage, content);
		}

		content = ReadLocalText(Localization.instance.currentLanguage + "Static.txt");
		if (!string.IsNullOrEmpty(content))
		{
			Localization.instance.ChangeStaticText(Localization.instance.currentLanguage, content);
		}

		Localization.Reload();
	}

	/// <summary>
	/// Any reply containing "&lt;html" counts as not found, since an HTML page came back instead of
	/// the expected data.
	/// </summary>
	private bool IsFileNotFoundResponse(string text)
	{
		if (text.Contains("<html"))
		{
			return true;
		}

		return false;
	}

	private void WaitGameStart()
	{
		FriendManager.instance.Clear();
		login();
	}

	private void OnExitGame()
	{
		Plugins.common.Quit();
	}

	private void OnChangePlatform()
	{
		SendLogout();
		ShowLoginButtons();
	}

	private void CheckVersion()
	{
		WaitGameStart();
	}

	struct sVersionInfo
	{
		public float max_ver;
		public string url;
		public string chat_server;
		public string pvp_server;
		public string log_server;
		public string type;
		public bool encode;
	}

	/// <summary>
	/// Uses a locally stored server file when there is one, otherwise downloads it from the patch
	/// URL; either way the text ends up in SetServerData.
	/// </summary>
	private void CheckServer()
	{
		string text = ServerInfo.ReadLocalServerFile();
		if (string.IsNullOrEmpty(text))
		{
			WWWUtil.instance.Get2(PatchSystem.url + ServerInfo.GetServerFileName(), gameObject, "SetServerData", string.Empty);
		}
		else
		{
			SetServerData(text);
		}
	}

	private void SetServerData(string text)
	{
		ServerInfo.ParseVersionFile(text);

		// A second pass over the same text stops at the first common_data property and hands the
		// reader, positioned there, to CommonData.
		JsonReader reader = new JsonReader(text);
		while (reader.Read())
		{
			if (JsonUtil.IsPropertyName(reader, "common_data"))
			{
				CommonData.ParseData(reader);
				break;
			}
		}

		// A non-empty server notice blocks the game: its OK button calls Quit instead of
		// continuing.
		if (string.IsNullOrEmpty(ServerInfo.notice))
		{
			onCheckServerComplete();
		}
		else
		{
			PopupUI.instance.ShowOk(ServerInfo.notice, gameObject, "Quit");
		}
	}

	private bool CheckNeedForUpdate()
	{
		var version = ServerInfo.GetVersionFloat(Plugins.common.bundleVersion);
		Debug.Log( string.Format( "VER : {0} MIN_VER : {1} MAX_VER : {2}",version, ServerInfo.min_ver, ServerInfo.max_ver ) );
		bool isMinVer = false;
		bool isMaxVer = false;

		// Approximately absorbs float error, so a version equal to min_ver or max_ver counts as up
		// to date. Example: version 1.2 with min 1.0 and max 1.5 sets only isMaxVer.
		if (!Mathf.Approximately(version, ServerInfo.min_ver))
		{
			if (version < ServerInfo.min_ver)
			{
				isMinVer = true;
			}
		}

		if (!Mathf.Approximately(version, ServerInfo.max_ver))
		{
			if (version < ServerInfo.max_ver)
			{
				isMaxVer = true;
			}
		}

		// Below the minimum the only way forward is the market; the flow stops here.
		if (isMinVer)
		{
			PopupUI.instance.ShowOk(Localization.Localize("PATCH11"), gameObject, "OpenMarket");
			return true;
		}

		// The optional update is offered at most once per calendar day. The date is stored before
		// the popup, and Cancel re-enters onCheckServerComplete, where the same-day check now
		// fails and the flow goes on.
		if (VersionLowErrorPopupIsOpenable() && isMaxVer)
		{
			PlayerPrefs.SetString("VersionLowError", System.DateTime.Today.Ticks.ToString());
			PopupUI.instance.ShowOkCancel(Localization.Localize("PATCH12"), gameObject, "OpenMarket", "onCheckServerComplete");
			return true;
		}

		return false;
	}

	private void StartPatch()
	{
		// 튜토리얼 완료 하지 않았을 경우 패치 건너뛰기
		if (FriendManager.instance.IsTutorialPlaying(TUTORIAL_STEP.STAGE))
		{
			connect(null);
			return;
		}

		SetGauge(Localization.Localize("PATCH1"));

		SingletonMono_DestoryType<PatchSystem>.Instance.StartPatch(this.gameObject);
	}

	private void OnPatchStarted(int totalFileCount)
	{
		totalFileCount_ = totalFileCount;
	}

	public void OnPatchEnded()
	{
		SetGauge(string.Empty, false);

		CharacterDataManager.Reset();

		// Goes on only when the story slide is hidden or has shown one full round, and the patch
		// system reports the patch finished.
		if (!storySlideUI.gameObject.activeSelf ||
			storySlideUI.oneRoundFinished)
		{
			if (SingletonMono_DestoryType<PatchSystem>.Instance.IsFinishPatch())
			{
				Debug.Log("OnPatchEnded");
				ConfigUI.ResetOptions();
				// PlayBI runs 0.2 seconds later and sets bit 4 of readyStartFlag; ShowNotice
				// starts the notice request that leads to connect.
				Invoke("PlayBI", 0.2f);
				ShowNotice();
				storySlideUI.gameObject.SetActive(false);
				versionLabel.gameObject.SetActive(true);
			}
		}
	}

	public void CloseStorySlideUI()
	{
		storySlideUI.gameObject.SetActive(false);
		versionLabel.gameObject.SetActive(true);
	}

	private void ConnectGameCenter()
	{
		Debug.Log("ConnectGameCenter==" + string.IsNullOrEmpty(PlayerPrefs.GetString("gcid_ref_key", null)));

		// Connects Game Center only when gcid_ref_key holds a non-empty value.
		if (!string.IsNullOrEmpty(PlayerPrefs.GetString("gcid_ref_key", null)))
		{
			Plugins.GameCenter.Connect();
		}
	}

	private void OnPatchFailed()
	{
		print("OnPatchFailed");
		SetGauge(string.Empty, false);

		// Ok restarts the whole patch through StartPatch; Cancel calls LoadTitle.
		PopupUI.instance.ShowOkCancel(Localization.Localize("PATCH2"), gameObject, "StartPatch", "LoadTitle");
	}

	private void OnPatchDownloadStarted(int curFileCount)
	{
		// PlayBI is also scheduled here; its bit-4 check makes every call after the first return
		// at once.
		Invoke("PlayBI", 0.2f);

		curFileCount_ = curFileCount;
		SetGauge(string.Format(Localization.Localize("PATCH5"), curFileCount_, totalFileCount_));
	}

	private void OnPatchDownloadStarted(string showText)
	{
		Invoke("PlayBI", 0.2f);
		SetGauge(showText);
	}

	private void OnPatchDownloadEnded(int curFileCount)
	{

	}

	private void OnPatchDownloadEnded(string showText)
	{

	}

	private void OnPatchDownloadFailed()
	{
		print("OnPatchDownloadFailed");
		SetGauge(string.Empty, false);

		PopupUI.instance.ShowOkCancel(Localization.Localize("PATCH4"), gameObject, "StartPatch", "LoadTitle");
	}

	private void OnPatchDownloadFailed(string showText)
	{
		print("OnPatchDownloadFailed");
		SetGauge(showText);

		PopupUI.instance.ShowOkCancel(Localization.Localize("PATCH4"), gameObject, "StartPatch", "LoadTitle");
	}

	private void OnPatchDownloadProgress(string showText)
	{
		SetGauge(showText);
	}

	private void OnPatchDownloadProgress(float progress)
	{
		// progress runs from 0 to 1. Below 1 the label shows it as a percentage with two decimals
		// (0.4567 becomes 45.67) plus the file counts; at 1 or above the gauge is pinned full with
		// the PATCH6 text.
		if (progress < 1.0f)
		{
			SetGauge(string.Format(Localization.Localize("PATCH3"), (string.Format("{0:#0.00}", progress * 100.0f)), curFileCount_, totalFileCount_));
			patchGauge.sliderValue = progress;
		}
		else
		{
			patchGauge.sliderValue = 1.0f;
			SetGauge(Localization.Localize("PATCH6"));
		}
	}

	private void OnPatchLoadProgress(float delta)
	{

	}

	private void OnClearText()
	{
		label.text = string.Empty;
		uiLabelNickNameFlow.text = label.text;
	}

	private void ShowLoginButtons()
	{
		Debug.Log("ShowLoginButtons");
		label.text = string.Empty;
		uiLabelNickNameFlow.text = label.text;
	}

	private void HideLoginButtons()
	{
	}

	private void ClickLoginWeixin()
	{

	}

	private void ClickLoginQQ()
	{

	}

	private void ClickGuestLogin()
	{
		PopupUI.instance.ShowOkCancel(Localization.Localize("LOBBY12"), gameObject, "SendGuestLogin", "ShowLoginButtons");
	}

	private void SendGuestLogin()
	{

	}

	public void login()
	{
		// LOGIN_PLATFORM defaults to 0 when it was never stored.
		int platform = PlayerPrefs.GetInt("LOGIN_PLATFORM", 0);
		if (isLoginProcessing)
		{
			return;
		}

		isLoginProcessing = true;
		loginProcessingPlatform_ = platform;

		FriendManager.instance.Clear();
		HideLoginButtons();

		label.text = Localization.Localize("TITLE1");
		uiLabelNickNameFlow.text = label.text;
		Debug.Log("System Memory : " + SystemInfo.systemMemorySize);
		// The GUEST branch completes at once through onLoginComplete.
		switch (platform)
		{
			case (int)LoginPlatform.GUEST: /* 게스트 */
				{
					onLoginComplete();
				}
				break;

			case (int)LoginPlatform.OPEN: /* OPEN PLATFORM(QQ, WX) */
				{

				}
				break;

			case (int)LoginPlatform.GAMECENTER:
				{

				}
				break;

			case (int)LoginPlatform.GOOGLEPLAY:
				{

				}
				break;
		}
	}

	private void onLoginComplete()
	{
		Debug.Log("onLoginComplete");
		isLoginProcessing = false;

		// Cancels a pending CancelLoginRoutine scheduled on app resume, so a finished login is not
		// reset ten seconds later.
		if (IsInvoking(cancelLoginMethod.Method.Name))
		{
			CancelInvoke(cancelLoginMethod.Method.Name);
		}


		loginProcessingPlatform_ = (int)LoginPlatform.GUEST;

		HideLoginButtons();

		label.text = Localization.Localize("TITLE2");
		uiLabelNickNameFlow.text = label.text;

		// The login is done; the server file is read next.
		CheckServer();
	}

	private void onCheckServerComplete()
	{
		// Reached from SetServerData or from Cancel on the optional update popup; a true result
		// means a popup now owns the flow.
		if (CheckNeedForUpdate())
		{
			return;
		}

		CheckSameUser();

		StartPatch();
	}

	private void CheckSameUser()
	{

	}


	private void ClearOldUserPrefs()
	{

	}

	private void onLoginError(string result)
	{
		isLoginProcessing = false;

		if (IsInvoking(cancelLoginMethod.Method.Name))
		{
			CancelInvoke(cancelLoginMethod.Method.Name);
		}


		Debug.Log("onLoginError : " + result);
		if (!string.IsNullOrEmpty(result))
		{
			// A "cancel" result only shows the login buttons again; every other result, null or
			// empty included, logs out and shows ERROR20.
			if (result.CompareTo("cancel") == 0)
			{
				ShowLoginButtons();
				return;
			}
			
		}

		SendLogout();
		PopupUI.instance.ShowOk(Localization.Localize("ERROR20"), gameObject, "ShowLoginButtons");
	}

	private void OnApplicationPause(bool pause)
	{
		// When the app resumes during a login, CancelLoginRoutine is scheduled ten seconds out
		// unless one is already pending.
		if (!pause)
		{
			if (isLoginProcessing)
			{
				if (!IsInvoking(cancelLoginMethod.Method.Name))
				{
					Invoke(cancelLoginMethod.Method.Name, 10);
				}
			}
		}
	}

	private void OnApplicationFocus(bool focus)
	{
		// Same scheduling on regaining focus; the IsInvoking check keeps pause and focus events
		// from stacking two timers.
		if (focus)
		{
			if (isLoginProcessing)
			{
				if (!IsInvoking(cancelLoginMethod.Method.Name))
				{
					Invoke(cancelLoginMethod.Method.Name, 10);
				}
			}
		}
	}

	private void CancelLoginRoutine()
	{
		// Releases the login guard so login() can run again.
		if (isLoginProcessing)
		{
			ShowLoginButtons();
			isLoginProcessing = false;
		}
	}

	private void onLocalUserComplete(string result)
	{
		label.text = Localization.Localize("TITLE3");
		uiLabelNickNameFlow.text = label.text;

	}

	private void onLocalUserError(string result)
	{
		Debug.Log("onLocalUserError : " + result);

		SendLogout();

		PopupUI.instance.ShowOk(Localization.Localize("ERROR20"), gameObject, "ShowLoginButtons");
	}

	private void onFriendsComplete(string result)
	{
		Debug.Log("onFriendsComplete");
		StartPatch();
	}

	private void onFriendsError(string result)
	{
		Debug.Log("onFriendsError : " + result);
		// A failed friend request still goes on to the patch.
		StartPatch();
	}

	private void ShowNotice()
	{
		// Cleared here and refilled by onPreLogin from the prelogin response.
		CryptUtil.nextPacketKey = string.Empty;
		label.text = string.Empty;
		uiLabelNickNameFlow.text = label.text;

		// ReadyToLogin takes the second callback slot, the one ShowNickName uses for its failure
		// handler; a reply goes to onGetNotice.
		WWWUtil.instance.Get2("notice?locale=" + LocalizationModule.GetLanguageCode(), gameObject, "onGetNotice", "ReadyToLogin");
	}

	private void onGetNotice(string text)
	{
		// Any exception while showing the notice offers to send the request again or to go back
		// through LoadTitle.
		try
		{
			noticePanel.Show(text);
		}
		catch (Exception)
		{
			PopupUI.instance.ShowOkCancel(Localization.Localize("ERROR1"), gameObject, "ShowNotice", "LoadTitle");
		}
	}

	private void ReadyToLogin()
	{
		noticePanel.gameObject.SetActive(false);
		label.text = string.Empty;
		uiLabelNickNameFlow.text = label.text;
		// Connects without a nickname.
		connect();
	}

	/// <summary>
	/// Step numbers passed to TutorialUI.Show and matched against TutorialData.step in OnStepStart.
	/// </summary>
	enum NickNameTutorialStep
	{
		Ready = 30,
		Start = 31,
		Create = 32,
		End = 33,
	}

	private void OnBIPlayEnded()
	{
		readyStartFlag |= 2;
	}

	private void ClickConnect()
	{
		connect();
	}

	private void connect(string nickname = null)
	{
		if (isConnecting)
		{
			return;
		}

		isConnecting = true;
		loginNickname_ = nickname;
		button.isEnabled = false;

		Debug.Log("prelogin:" + Plugins.common.uuid);

		label.text = Localization.Localize("TITLE4");
		uiLabelNickNameFlow.text = label.text;

		// The form sends the device uuid, IP address and platform over SSL; onPreLogin receives
		// the reply text.
		WWWForm form = new WWWForm();
		form.AddField("usertoken", Plugins.common.uuid);
		form.AddField("client_ip", Plugins.common.ipAddress);
		form.AddField("platform", Plugins.common.platform);

		WWWUtil.instance.PostSSL(ServerInfo.ssl_url + "prelogin", form, gameObject, "onPreLogin");
	}

	private void onPreLogin(string text)
	{
		string reason = null;
		try
		{
			// Picks out known properties: session id, current and next packet keys, openid, the
			// apk token and any refusal reason; other properties are ignored.
			JsonReader reader = new JsonReader(text);
			while (reader.Read())
			{
				if (JsonUtil.IsPropertyToken(reader))
				{
					if (JsonUtil.IsPropertyName(reader, "sid"))
					{
						FriendManager.instance.myData.sid = JsonUtil.GetValue(reader);
					}
					else if (JsonUtil.IsPropertyName(reader, "aeskey"))
					{
						CryptUtil.packetKey = JsonUtil.GetValue(reader);
					}
					else if (JsonUtil.IsPropertyName(reader, "nextkey"))
					{
						CryptUtil.nextPacketKey = JsonUtil.GetValue(reader);
					}
					else if (JsonUtil.IsPropertyName(reader, "reason"))
					{
						reason = JsonUtil.GetValue(reader);
					}
					else if (JsonUtil.IsPropertyName(reader, "openid"))
					{
						FriendManager.instance.myData.data.openid = JsonUtil.GetValue(reader);
					}
					else if (JsonUtil.IsPropertyName(reader, "apk_token"))
					{
						svrToken = JsonUtil.GetValue(reader);
					}
				}
			}
		}
		catch (Exception)
		{
			// A parse exception becomes the invalid-response reason, which offers a retry.
			reason = "invalid-response";
		}

		// No reason means success, and the login request follows at once.
		if (string.IsNullOrEmpty(reason))
		{
			SendLogin();
		}
		else
		{
			isConnecting = false;

			// On login-limit-over the errmsg property holds the wait in seconds; it is stored as a
			// deadline, and CheckLoginLimit shows a timer that calls OnRetryPreLogin.
			if (reason == "login-limit-over")
			{
				JsonReader reader = new JsonReader(text);
				int waitTime = 0;
				while (reader.Read())
				{
					if (JsonUtil.IsPropertyName(reader, "errmsg"))
					{
						waitTime = JsonUtil.GetValueInt(reader);
					}
				}

				StoreLoginLimitWaitTime(waitTime);
				CheckLoginLimit("OnRetryPreLogin");
			}
			else if (reason == "invalid-response")
			{
				PopupUI.instance.ShowOkCancel(Localization.Localize("ERROR1"), gameObject, "ClickConnect", "LoadTitle");
			}
			else
			{
				// Other reasons are turned into a numeric code for the ERROR4 text and lead back
				// to the title.
				PopupUI.instance.ShowOk(string.Format(Localization.Localize("ERROR4"), Error.StringToCode(reason)), gameObject, "LoadTitle");
			}
		}
	}

	private void OnRetryPreLogin()
	{
		// Retries with the same nickname as the refused attempt.
		DeleteLoginLimitWaitTime();
		connect(loginNickname_);
	}

	private void StoreLoginLimitWaitTime(int waitTime)
	{
		// Saves the deadline (UTC now plus waitTime seconds) in DateTime binary form, and waitTime
		// itself as the upper bound CheckLoginLimit compares against.
		var now = DateTime.UtcNow;
		var futureTime = now.AddSeconds(waitTime);
		PlayerPrefs.SetString("LoginLimitWaitTime", futureTime.ToBinary().ToString());
		PlayerPrefs.SetInt("LoginLimitThreshold", waitTime);
	}

	private void DeleteLoginLimitWaitTime()
	{
		PlayerPrefs.DeleteKey("LoginLimitWaitTime");
		PlayerPrefs.DeleteKey("LoginLimitThreshold");
	}

	private bool CheckLoginLimit(string callbackMethod)
	{
		// No stored wait means no limit.
		string waitTimeString = PlayerPrefs.GetString("LoginLimitWaitTime");
		if (string.IsNullOrEmpty(waitTimeString))
		{
			return false;
		}

		var now = DateTime.UtcNow;
		var futureTime = DateTime.FromBinary(long.Parse(waitTimeString));
		var offset = futureTime.Subtract(now);
		// delta is the whole seconds left until the deadline. Example: a 300-second wait stored
		// 100 seconds ago leaves 200, so a 200-second timer shows and true is returned.
		var delta = (int)offset.TotalSeconds;

		int waitTime = PlayerPrefs.GetInt("LoginLimitThreshold");

		// A deadline already passed, or a remaining time at or above the stored wait, as when the
		// clock reads no later than when it was stored, clears the wait and lets the flow go on.
		if (delta <= 0 || delta >= waitTime)
		{
			DeleteLoginLimitWaitTime();
			return false;
		}
		else
		{
			PopupUI.instance.ShowTimer(Localization.Localize("ERROR53"), delta, gameObject, callbackMethod);
			return true;
		}
	}

	private void SendLogin()
	{
		StringBuilder uriBuilder = new StringBuilder(128);
		// The query carries the openid from prelogin, the picture URL AES-encrypted when present,
		// the escaped nickname when set, the bundle version, a fixed Android platform and a cert
		// value derived from svrToken.
		uriBuilder.Append("login?userid=").Append(FriendManager.instance.myData.data.openid);
		if (!string.IsNullOrEmpty(FriendManager.instance.myData.data.pictureUrl))
		{
			uriBuilder.Append("&img_url=").Append(CryptUtil.AESEncrypt(FriendManager.instance.myData.data.pictureUrl));
		}

		if (!string.IsNullOrEmpty(loginNickname_))
		{
			uriBuilder.Append("&nick=").Append(CommonUtil.EscapeUriString(loginNickname_));
		}

		uriBuilder.Append("&ver=").Append(Plugins.common.bundleVersion);
		uriBuilder.Append("&platform=");

		uriBuilder.Append("Android");

		string cert = Plugins.security.GetCertValue(svrToken);

		uriBuilder.Append("&cert=").Append(cert);

		// Success goes to onLoginSuccess and refusals to onLoginFail; the punished-login timer
		// also calls this method again.
		WWWUtil.instance.Get(uriBuilder.ToString(), gameObject, "onLoginSuccess", "onLoginFail", true, false);
	}

	private void onLoginSuccess(string text)
	{
		// FriendManager reads the login reply before the friend list is requested; that reply goes
		// to onFriendListSuccess, and its failure reloads the title.
		FriendManager.instance.Login(text);

		PrivetorThirdPartyManager.SendAdXEvent("Launch", string.Empty, string.Empty);
		PrivetorThirdPartyManager.CrittercismSetUsername();

		label.text = Localization.Localize("TITLE5");
		uiLabelNickNameFlow.text = label.text;

		StringBuilder uriBuilder = new StringBuilder(10000);
		uriBuilder.Append("friendlist?locale=").Append(LocalizationModule.GetLanguageCode());
		WWWUtil.instance.Get(uriBuilder.ToString(), gameObject, "onFriendListSuccess", "LoadTitle", true, false);

		// Send GA log
		NMLog.Login();
		NMLog.LoginFlow(2);

		ConnectGameCenter();
	}
	private void RunStageTutorial()
	{
		// Loads sceneBase through LoadingMain with stage index 0.
		SharedData.stageIndex = 0;
		LoadingMain.LoadLevel("sceneBase");
	}

	private void onLoginFail(KeyValuePair<string, string> errpair)
	{
		// errpair.Key is the server's reason code and errpair.Value the raw reply, which only the
		// punished-login branch parses.
		string reason = errpair.Key;
		isConnecting = false;

		if ("low-version" == reason)
		{
			PopupUI.instance.ShowOk(Localization.Localize("PATCH11"), gameObject, "OpenMarket");
		}
		else if ("login-withdraw" == reason)
		{
			PopupUI.instance.ShowOkCancel(Localization.Localize("CONFIG8"), gameObject, "SendWithdrawCancel", "SendUnregister");
		}
		else if ("login-already-exist-nick" == reason)
		{
			PopupUI.instance.ShowOk(Localization.Localize("TITLE6"), gameObject, "ShowNickName");
		}
		else if ("login-input-nick" == reason)
		{
			// An account without a nickname goes through CheckTutorial, which picks the stage
			// tutorial or the nickname tutorial step.
			StartCoroutine("CheckTutorial");
		}
		else if ("login-bad-nick" == reason)
		{
			PopupUI.instance.ShowOk(Localization.Localize("TITLE7"), gameObject, "ShowNickName");
		}
		else if ("login-blocked" == reason)
		{
			PopupUI.instance.ShowOk(Localization.Localize("ERROR30"), gameObject, "LoadTitle");
		}
		else if ("punished-login" == reason)
		{
			string errmsg = string.Empty;
			int now = 0;
			int dt = 0;
			JsonReader jsonReader = new JsonReader(errpair.Value);
			while (jsonReader.Read())
			{
				if (JsonUtil.IsPropertyName(jsonReader, "errmsg"))
				{
					errmsg = JsonUtil.GetValue(jsonReader);
				}
				else if (JsonUtil.IsPropertyName(jsonReader, "now"))
				{
					now = JsonUtil.GetValueInt(jsonReader);
				}
				else if (JsonUtil.IsPropertyName(jsonReader, "dt"))
				{
					dt = JsonUtil.GetValueInt(jsonReader);
				}
			}

			// remnant is the server's end time minus its current time plus 60 seconds: dt 1000 and
			// now 700 give a 360-second timer, after which SendLogin retries.
			var remnant = dt - now + 60;
			var prefix = string.IsNullOrEmpty(errmsg) ? Localization.Localize("PUNISH3") : string.Format("{0}\n", errmsg);

			PopupUI.instance.ShowTimer(prefix + Localization.Localize("PUNISH14"), remnant, gameObject, "SendLogin");
		}
		else if ("certification-error" == reason)
		{
			Plugins.security.DetectAppFalsification();
		}
		else
		{
			// Reasons mentioning a token, balance, openid, expiry or something missing log out and
			// return to the title; any other reason shows its numeric code.
			if (reason.Contains("token") || reason.Contains("get-balance") || reason.Contains("openid") || reason.Contains("expire") || reason.Contains("missing"))
			{
				SendLogout();
				PopupUI.instance.ShowOk(Localization.Localize("ERROR2"), gameObject, "LoadTitle");
			}
			else
			{
				PopupUI.instance.ShowOk(string.Format(Localization.Localize("ERROR4"), Error.StringToCode(reason)), gameObject, "LoadTitle");
			}
		}
	}

	private void ShowNickName()
	{
		// The table of random names lies on the patch server beside the server file.
		WWWUtil.instance.Get2(PatchSystem.url + "nickname.txt", gameObject, "onSuccessNameTable", "onFailNameTable");
	}

	private void onSuccessNameTable(string text)
	{
		Debug.Log("onSuccessNameTable");
		if (!string.IsNullOrEmpty(text))
		{
			// Splits the table on newlines, carriage returns and commas and drops empty entries;
			// an empty reply keeps any table loaded earlier.
			randomNicknames = text.Split(new char[] { '\n', '\r', ',' }, StringSplitOptions.RemoveEmptyEntries);
		}

		nicknameCamera.SetActive(true);
		nicknamePanel.SetActive(true);
		nicknameInput.text = string.Empty;
	}

	private void onFailNameTable(string error)
	{
		Debug.Log("onFailNameTable");
		// Without a table the panel still opens; ClickRandomName then does nothing unless a table
		// was loaded before.
		nicknameCamera.SetActive(true);
		nicknamePanel.SetActive(true);
		nicknameInput.text = string.Empty;
	}

	private void onFriendListSuccess(string text)
	{
		Debug.Log("onFriendListSuccess");
		FriendManager.instance.FriendList(text);

		label.text = Localization.Localize("TITLE_START");
		uiLabelNickNameFlow.text = label.text;
		MoveToLobby();
	}

	private void MoveToLobby()
	{
		Debug.Log("MoveToLobby");
		// Sets bit 1 and starts LoadLevel, which waits for the other two bits.
		readyStartFlag |= 1;
		this.StartCoroutine("LoadLevel");
	}

	private void SendWithdrawCancel()
	{
		// Sent from Ok on the withdrawal popup; once accepted, the CONFIG10 popup reconnects
		// through ClickConnect.
		string uri = "withdrawcancel?userid=" + FriendManager.instance.myData.data.openid;
		WWWUtil.instance.Get(uri, gameObject, "onSuccessWithdrawCancel", "LoadTitle", true, true);
	}

	private void onSuccessWithdrawCancel()
	{
		PopupUI.instance.ShowOk(Localization.Localize("CONFIG10"), gameObject, "ClickConnect");
	}

	private void SendUnregister()
	{

	}

	private void SendLogout()
	{

	}

	private IEnumerator LoadLevel()
	{
		// During the stage tutorial the Create step is shown instead; OnStepStart then hides the
		// nickname panel.
		if (FriendManager.instance.IsTutorialPlaying(TUTORIAL_STEP.STAGE))
		{
			TutorialUI.Show((int)NickNameTutorialStep.Create, gameObject);
		}
		else
		{
			// Waits one frame at a time until readyStartFlag is exactly 7, then shows the activity
			// indicator and loads lobby_main after 0.3 seconds.
			while (readyStartFlag != (1 | 2 | 4))
			{
				yield return null;
			}

			Plugins.common.ShowActivityIndicator(true);
			yield return new WaitForSeconds(0.3f);
			Application.LoadLevel("lobby_main");
		}
	}

	private void ClickRandomName()
	{
		if (randomNicknames == null || randomNicknames.Length == 0)
		{
			return;
		}

		while (true)
		{
			// Adds a random offset of 0 to n-1 to the last index plus one and wraps around.
			// Example: n 5, last 2, offset 4 gives 7 % 5 = 2, which equals the last pick, so it
			// steps to 3.
			int random = UnityEngine.Random.Range(0, randomNicknames.Length) + selectedRandomNickname + 1;
			random %= randomNicknames.Length;
			if (random == selectedRandomNickname)
			{
				random = (random + 1) % randomNicknames.Length;
			}
			Debug.Log(random);
			// Entries of one character or fewer are skipped, and another index is drawn.
			if (randomNicknames[random].Length > 1)
			{
				nicknameInput.text = randomNicknames[random];
				selectedRandomNickname = random;
				break;
			}
		}
	}

	private void ClickCreate()
	{
		// Pipes are removed before the checks, and a name left empty is ignored.
		string nickname = nicknameInput.text.Trim();
		nickname = nickname.Replace("|", string.Empty);
		if (string.IsNullOrEmpty(nickname))
		{
			return;
		}

		int ret = CheckValidNickname(nickname);
		if (ret == 0)
		{
			nickname_ = nickname;
			PopupUI.instance.ShowOkCancel(string.Format(Localization.Localize("TITLE10"), nickname), gameObject, "SendCreate", string.Empty);
		}
		else
		{
			// A failure code is negated into a text key: -7 gives TITLE7, -8 gives TITLE8, -9
			// gives TITLE9.
			PopupUI.instance.ShowOk(Localization.Localize("TITLE" + -ret), null, string.Empty);
		}
	}

	private void SendCreate()
	{
		isConnecting = true;
		loginNickname_ = nickname_;

		SendLogin();
	}

	private int CheckValidNickname(string nickname)
	{
		// Banned words are checked before any length or character rule.
		if (IsBadName(nickname))
		{
			return -7;
		}

		int monoByteLength = 0;
		int mixedByteLength = 0;
		char[] chArr = nickname.ToCharArray();
		// Letters of either case and decimal digits count one toward both lengths. Other letters
		// such as Hangul or CJK count one toward the first and two toward the second. Any other
		// character, space or symbol, rejects with -8.
		foreach (char ch in chArr)
		{
			UnicodeCategory cat = char.GetUnicodeCategory(ch);
			switch (cat)
			{
				case UnicodeCategory.LowercaseLetter:
				case UnicodeCategory.UppercaseLetter:
				case UnicodeCategory.DecimalDigitNumber: monoByteLength++; mixedByteLength += 1; break;
				case UnicodeCategory.OtherLetter: monoByteLength += 1; mixedByteLength += 2; break;
				default: return -8;
			}
		}

		// At least two characters and at most 14 weighted units: 7 Hangul syllables give 14 and
		// pass, 8 give 16 and fail.
		if (monoByteLength < 2) return -9;
		if (mixedByteLength > 14) return -9;

		return 0;
	}

	private bool IsBadName(string name)
	{
		// The ban list is built once from the TB_M_BAN_WORD table; if the asset is missing, the
		// list stays empty and no name counts as banned.
		if (banWordList_ == null)
		{
			banWordList_ = new List<string>();
			TextAsset asset = AssetBundleLoader.Load("text_lo/TB_M_BAN_WORD.txt", typeof(TextAsset)) as TextAsset;
			if (null == asset)
			{
				return false;
			}

			int type = 0;
			string word = null;

			JsonReader jsonReader = new JsonReader(asset.text);
			while (jsonReader.Read())
			{
				// At each object end the last word read is kept when the last type read is 1.
				if (JsonUtil.IsObjectEndToken(jsonReader))
				{
					if (type == 1 && !string.IsNullOrEmpty(word))
					{
						banWordList_.Add(word);
					}
				}
				else if (JsonUtil.IsPropertyToken(jsonReader))
				{
					if (JsonUtil.IsPropertyName(jsonReader, "word"))
					{
						word = JsonUtil.GetValue(jsonReader);
					}
					else if (JsonUtil.IsPropertyName(jsonReader, "type"))
					{
						type = JsonUtil.GetValueInt(jsonReader);
					}
				}
			}
		}

		foreach (string banWord in banWordList_)
		{
			// A case-insensitive substring test, so a banned word anywhere in the name rejects it.
			if (name.IndexOf(banWord, StringComparison.OrdinalIgnoreCase) >= 0)
			{
				return true;
			}
		}

		return false;
	}

	private void ResetBI()
	{
		// Rewinds the BI tweens without playing them.
		CommonUtil.ResetTweens(biObj.GetComponentsInChildren<UITweener>(true), false);
	}

	private void PlayBI()
	{
		// Bit 4 lets only the first call play the tweens and sound.
		if ((readyStartFlag & 4) != 0)
		{
			return;
		}

		readyStartFlag |= 4;

		CommonUtil.ResetTweens(biObj.GetComponentsInChildren<UITweener>(true), true);
		AudioManager.PlaySFX("BI_sound", 0.5f);
	}

	private void OnPlayBIWing()
	{
	}

	private bool VersionLowErrorPopupIsOpenable()
	{
		// True when no date is stored or the stored ticks fall on a calendar day other than today.
		if (!PlayerPrefs.HasKey("VersionLowError"))
		{
			return true;
		}

		long lastTimeTick = long.Parse(PlayerPrefs.GetString("VersionLowError"));
		var lastTime = new System.DateTime(lastTimeTick);

		if (System.DateTime.Today.Year == lastTime.Year &&
			System.DateTime.Today.Month == lastTime.Month &&
			System.DateTime.Today.Day == lastTime.Day)
		{
			return false;
		}

		return true;
	}

	private void SetGauge(string text, bool visibleGauge = true)
	{
		// Sets the status label only; the flow label is left unchanged.
		label.text = text;
		patchGauge.gameObject.SetActive(visibleGauge);
	}

	private void StartNickNameCreateTutorial()
	{
		uiLabelNickNameFlow.text = string.Empty;
		nicknameCamera.SetActive(true);

		TutorialUI.Show((int)NickNameTutorialStep.Ready, gameObject);
	}

	private IEnumerator CheckTutorial()
	{
		if (!FriendManager.instance.IsTutorialPlaying(TUTORIAL_STEP.STAGE))
		{
			// Waits for readyStartFlag to equal exactly 6 (BI started and ended, bit 1 unset),
			// then loads the stage tutorial after one second.
			while (readyStartFlag != (2 | 4))
			{
				yield return null;
			}

			yield return new WaitForSeconds(1.0f);
			RunStageTutorial();
		}
		else
		{
			TutorialUI.Show((int)NickNameTutorialStep.Ready, gameObject);
		}
	}

	private void OnStepStart(TutorialData data)
	{
		// Start requests the nickname table and re-enables tutorial input, and Create hides the
		// nickname panel. End marks the stage tutorial cleared and loads the lobby directly,
		// without LoadLevel's flag wait.
		switch (data.step)
		{
			case (int)NickNameTutorialStep.Start:
				{
					ShowNickName();
					TutorialUI.instance.EnableCollision(true);
				}
				break;
			case (int)NickNameTutorialStep.Create:
				{
					nicknamePanel.SetActive(false);
				}
				break;
			case (int)NickNameTutorialStep.End:
				{
					FriendManager.instance.SetTutorialCleared(TUTORIAL_STEP.STAGE);
					Plugins.common.ShowActivityIndicator(true);
					Application.LoadLevel("lobby_main");
					// Send GA log - tutorial flow: nickname creation completed.
					NMLog.TutorialFlow(10);
				}
				break;
		}
	}

	private void SetBI_Typo()
	{
		// Expects a sprite named BI_typo_ plus the current language code.
		BI_typo.spriteName = "BI_typo_" + LocalizationModule.GetLanguageCode();

	}
}
