/*
 * Runs a settings screen: it switches option panels by tab index, opens a support page in a web
 * view with player and device data, and stores option values. Most options are static int
 * properties over PlayerPrefs that are clamped on read, and each setter calls ResetOptions to
 * reapply frame rate, fog, screen keep-on and audio volume. kakaoMsg and showPicture instead
 * mirror flags on FriendManager's player data and send a request when they change. The instance
 * property finds or creates the single ConfigUI, and OnDestroy clears the cached reference so the
 * next access finds or creates it again.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;

public class ConfigUI : MonoBehaviour
{
	/// <summary>
	/// Cached singleton reference, filled lazily by the instance property and set to null in
	/// OnDestroy.
	/// </summary>
	public static ConfigUI instance_ = null;

	/// <summary>
	/// EnableCollision skips this camera, so it keeps receiving input while other UI cameras are
	/// turned off.
	/// </summary>
	public UICamera rootCamera = null;
	
	public GameObject gameOptionPanel = null;
	public GameObject accountOptionPanel = null;
	public GameObject infoPanel = null;
	public GameObject languageOptionPanel = null;
	
	public UILabel				uiLabelLanguage = null;
	public UILabel				uiLabelLanguageFront = null;
	
	/// <summary>
	/// Holds the cameras that EnableCollision(false) turned off; EnableCollision(true) turns only
	/// these back on.
	/// </summary>
	List<UICamera> cameraList_ = new List<UICamera>();

	public SampleWebView webView = null;
	
	public UILabel titleLabel = null;
	
	public UIButton csCloseButton = null;
		
	/// <summary>
	/// Only uiLabelLanguageFront is null-checked, so uiLabelLanguage must be assigned whenever the
	/// front label is.
	/// </summary>
	void Awake() {
		if (null != LobbySceneBase.instance)
			LobbySceneBase.instance.settingMain = this.gameObject;
		
		if (null != uiLabelLanguageFront)
		{
			uiLabelLanguageFront.text = Localization.LocalizeStatic("LANGUAGE1");
			uiLabelLanguage.text = Localization.LocalizeStatic("LANGUAGE1");
		}
	}
	
	void OnDestroy() {
		instance_ = null;
	}
	
	public void Show() {
		this.gameObject.SetActive(true);
	}
	
	public UICustomCheckbox[] uiCustomCheckBoxArr;
	/// <summary>
	/// tabIdx is 1-based, so tabIdx 2 starts and checks the element at index 1. Every other element
	/// only has startsChecked cleared and keeps its current isChecked. A tabIdx of 0, or one above
	/// the array length, matches no element, so all are unmarked.
	/// </summary>
	public void SetStartTab(int tabIdx)
	{
		for(int i = 0 ; i < uiCustomCheckBoxArr.Length ; i++)
		{
			if(i == tabIdx - 1)
			{
				uiCustomCheckBoxArr[tabIdx - 1].startsChecked = true;
				uiCustomCheckBoxArr[tabIdx - 1].isChecked = true;
			}
			else
			{
				uiCustomCheckBoxArr[i].startsChecked = false;
			}
		}
	}
	
	void OnDisable() {
	}

	/// <summary>
	/// The back handler closes the support web view.
	/// </summary>
	void OnBack() {
		CloseCS();
	}

	/// <summary>
	/// With false, it turns off collision on each UI camera other than rootCamera that has it on,
	/// and records those cameras. With true, it turns collision back on for the recorded cameras
	/// only, skipping any that have been destroyed.
	/// </summary>
	void EnableCollision(bool enable) {
		if (!enable) {
			cameraList_.Clear ();
			UICamera[] uiCamerea = FindObjectsOfType (typeof(UICamera)) as UICamera[];
			foreach(UICamera ui in uiCamerea) {
				if (ui == rootCamera) {
					continue;
				}
				
				if (ui.IsCollisionEnabled ()) {
					ui.EnableCollision (false);
					cameraList_.Add (ui);
				}
			}
		} else {
			foreach(UICamera ui in cameraList_) {
				if (null != ui) {
					ui.EnableCollision (true);
				}
			}
		}
	}

	/// <summary>
	/// Tabs 1 to 4 show the game, account, info and language panels, and tab 10 is the support
	/// view, which shows only the close button. Any other value hides all of them and leaves the
	/// title unchanged.
	/// </summary>
	void OnSelectTab(int tabIdx) {
		gameOptionPanel.SetActive(tabIdx == 1);
		accountOptionPanel.SetActive(tabIdx == 2);
		infoPanel.SetActive(tabIdx == 3);
		languageOptionPanel.SetActive(tabIdx == 4);
		csCloseButton.gameObject.SetActive(tabIdx == 10);
		
		if (null != titleLabel)
		{
			switch(tabIdx)
			{
			case 1:
				titleLabel.text = Localization.LocalizeStatic("PREFAB7");
				break;
			case 2:
				titleLabel.text = Localization.LocalizeStatic("PREFAB100");
				break;
			case 3:
				titleLabel.text = Localization.LocalizeStatic("PREFAB5");
				break;
			case 4:
				titleLabel.text = Localization.LocalizeStatic("LANGUAGE1");
				break;
			case 10:
				titleLabel.text = Localization.LocalizeStatic("PREFAB14");
				break;
			}
		}
	}

	/// <summary>
	/// Builds a query string of account, app and device fields, Base64-encodes it into the data
	/// parameter, loads the URL and switches to tab 10. The player name is the only field passed
	/// through EscapeUriString.
	/// </summary>
	void ClickCS() {
		StringBuilder sb = new StringBuilder ();
		sb.Append("naid=").Append(Plugins.privetor.naid);
		sb.Append("&user_id=").Append(FriendManager.instance.myData.userid);
		sb.Append("&game_id=").Append(Plugins.privetor.app_id_product);
		sb.Append("&game_short=").Append(Plugins.privetor.app_short_name_product);
		sb.Append("&language=").Append(Plugins.common.language);
		sb.Append("&geo_ip=").Append(Plugins.common.country);
		sb.Append("&player_name=").Append(CommonUtil.EscapeUriString(FriendManager.instance.myData.nick));
		sb.Append("&date_joined=").Append(Plugins.common.joinedDate);
		sb.Append("&shard=").Append("1");
		sb.Append("&lifetime_spend=").Append(FriendManager.instance.myData.lifetime_spend);
		sb.Append("&game_network_id=").Append(GetNetworkID());
		sb.Append("&game_network_name=").Append(GetNetworkName());
		sb.Append("&release=").Append(Plugins.common.bundleVersion);
		sb.Append("&os_version=").Append(SystemInfo.operatingSystem);
		sb.Append("&os_system=").Append(Plugins.common.platform);
		sb.Append("&device_model=").Append(SystemInfo.deviceModel);
		sb.Append("&device_id=").Append(Plugins.common.deviceID);
		sb.Append("&carrier=").Append(Plugins.common.telecomOperatorName);
		
		Debug.Log (sb.ToString ());
		
		string url = "https://support.example/?data=" + CryptUtil.Base64Encode (sb.ToString());
		
		webView.LoadUrl (url);
		
		OnSelectTab (10);
	}

	/// <summary>
	/// Returns a comma-separated ID list: "0" if FB is logged in, then "3" if GameCenter is
	/// authenticated, then "4" in every case, e.g. "0,4" for FB only or "4" for neither.
	/// </summary>
	string GetNetworkID() {
		StringBuilder network = new StringBuilder ();
		
		if (FB.IsLoggedIn)
			network.Append("0");
		
		if (Plugins.GameCenter.IsAuthenticated())
		{
			if (0 < network.Length)
				network.Append(",");
			network.Append("3");
		}
		
		if (0 < network.Length)
			network.Append(",");
		network.Append("4");
		
		return network.ToString();
	}
	
	/// <summary>
	/// Follows the same order as GetNetworkID, so the two lists line up by position; with both
	/// logins it returns "facebook,google,android".
	/// </summary>
	string GetNetworkName() {
		StringBuilder network = new StringBuilder ();
		
		if (FB.IsLoggedIn)
			network.Append("facebook");
		
		if (Plugins.GameCenter.IsAuthenticated())
		{
			if (0 < network.Length)
				network.Append(",");
			network.Append("google");
		}
		
		if (0 < network.Length)
			network.Append(",");
		network.Append("android");
		
		return network.ToString();
	}
	
	/// <summary>
	/// Does nothing unless the web view reports it has loaded; otherwise it hides the view and
	/// returns to tab 3.
	/// </summary>
	void CloseCS () {
		if (webView.IsLoaded())
		{
			webView.Hide ();
			OnSelectTab(3);
		}
	}

	/// <summary>
	/// The key is written once, and each later call returns early because the key exists.
	/// </summary>
	public static void initGraphicSetting(){
		if (PlayerPrefs.HasKey("Init Graphic Setting")) {
			return;
		}

		PlayerPrefs.SetInt("Init Graphic Setting", 1);
	}

	/// <summary>
	/// Any stored value outside 0 to 2 reads as the nearest bound. The setter stores the raw value.
	/// </summary>
	public static int frame {
		get {
			return Mathf.Clamp(PlayerPrefs.GetInt("frame2", 0), 0, 2);
		}
		set {
			PlayerPrefs.SetInt("frame2", value);
			ResetOptions();
		}
	}

	public static int quality {
		get {
			return Mathf.Clamp(PlayerPrefs.GetInt("quality", 0), 0, 1);
		}
		set {
			PlayerPrefs.SetInt("quality", value);
			ResetOptions();
		}
	}

	public static int vibration {
		get {
			return Mathf.Clamp(PlayerPrefs.GetInt("vibration", 1), 0, 1);
		}
		set {
			PlayerPrefs.SetInt("vibration", value);
			ResetOptions();
		}
	}
	/// <summary>
	/// Stored on player data, not in PlayerPrefs, and 1 means blocked. The setter sends the
	/// blockmessage request and updates the local flag only when the value differs; any value other
	/// than 0 sets the flag to true.
	/// </summary>
	public static int kakaoMsg {
		get {
			return FriendManager.instance.myData.isMessageBlocked ? 1 : 0;
		}
		set {
			if (FriendManager.instance.myData.message_blocked != (value == 1))
			{
				string urlBlockLine = "blockmessage?block="+value;
				// ConfigUI.instance may load the prefab here if no instance exists yet.
				WWWUtil.instance.Get(urlBlockLine , ConfigUI.instance.gameObject, string.Empty, string.Empty, true, true);
				FriendManager.instance.myData.message_blocked = value==0?false:true;
			}
		}
	}
	public static int autoScreenOff {
		get {
			return Mathf.Clamp(PlayerPrefs.GetInt("autoScreenOff", 0), 0, 1);
		}
		set {
			PlayerPrefs.SetInt("autoScreenOff", value);
			ResetOptions();
		}
	}
	/// <summary>
	/// 1 means block_info is set; the setter uses the same change check and request pattern as
	/// kakaoMsg, but with blockmyinfo.
	/// </summary>
	public static int showPicture {
		get {
			return FriendManager.instance.myData.block_info ? 1 : 0;
		}
		set {
			if (FriendManager.instance.myData.block_info != (value == 1))
			{
				string urlBlockInfo = "blockmyinfo?block="+value;
				WWWUtil.instance.Get(urlBlockInfo, ConfigUI.instance.gameObject, string.Empty, string.Empty, true, true);
				FriendManager.instance.myData.block_info = value==0?false:true;
			}
		}	
	}

	public static int autoCounterAttack {
		get {
			return Mathf.Clamp(PlayerPrefs.GetInt("auto", 0), 0, 1);
		}
		set {
			PlayerPrefs.SetInt("auto", value);
			ResetOptions();
		}
	}
	
	public static int bgm {
		get {
			return Mathf.Clamp(PlayerPrefs.GetInt("bgm", 0), 0, 1);
		}
		set {
			PlayerPrefs.SetInt("bgm", value);
			ResetOptions();
		}
	}

	public static int sfx {
		get {
			return Mathf.Clamp(PlayerPrefs.GetInt("sfx", 0), 0, 1);
		}
		set {
			PlayerPrefs.SetInt("sfx", value);
			ResetOptions();
		}
	}

	/// <summary>
	/// When no quality level has this name it returns 0, the first level.
	/// </summary>
	static int GetQualityLevelIndex(string name) {
		for (int i = 0 ; i < QualitySettings.names.Length ; ++i) {
			if (QualitySettings.names[i] == name) {
				return i;
			}
		}

		return 0;
	}

	/// <summary>
	/// Options 0, 1 and 2 give 60, 30 and 20 fps, the same as the in-game table.
	/// </summary>
	static void ResetPVPFrameRate() {
		switch (frame) {
		case 0:
				Application.targetFrameRate = 60;
			break;
		case 1:
				Application.targetFrameRate = 30;
			break;
		case 2:
				Application.targetFrameRate = 20;
			break;
		}
	}

	static void ResetGameFrameRate() {
		switch (frame) {
		case 0:
				Application.targetFrameRate = 60;
			break;
		case 1:
				Application.targetFrameRate = 30;
			break;
		case 2:
				Application.targetFrameRate = 20;
			break;
		}
	}

	/// <summary>
	/// The lobby table runs higher for the reduced settings: 60, 45 and 30 fps.
	/// </summary>
	static void ResetLobbyFrameRate() {
		switch (frame) {
		case 0:
				Application.targetFrameRate = 60;
			break;
		case 1:
				Application.targetFrameRate = 45;
			break;
		case 2:
				Application.targetFrameRate = 30;
			break;
		}
	}

	/// <summary>
	/// LevelBase is checked first, so when both level singletons exist the game table is used.
	/// </summary>
	public static void ResetFrameRate() {
		if (LevelBase.instance != null) {
			ResetGameFrameRate();
		} else if (LevelBase_pvp.instance != null) {
			ResetPVPFrameRate();
		} else {
			ResetLobbyFrameRate();
		}
	}
	
	/// <summary>
	/// A width below 400 is scaled up to 400, keeping the aspect ratio with integer division:
	/// 320x480 becomes 400x600. The width must be positive.
	/// </summary>
	static void SetResolution(int width, int height) {
		if (width < 400) {
			height = 400 * height / width;
			width = 400;
		}
		
		Resolution res = Screen.currentResolution;
		if (res.width == width && res.height == height)
			return;

		Screen.SetResolution(width, height, true);
	}

	/// <summary>
	/// A zero width means the resolution has not been captured yet. Once captured, it stays fixed,
	/// so later screen changes do not alter what the getters return.
	/// </summary>
	static Resolution defaultResolution_;
	public static int GetScreenWidth() {
		if (defaultResolution_.width == 0)
			defaultResolution_ = Screen.currentResolution;
		return defaultResolution_.width;
	}

	public static int GetScreenHeight() {
		if (defaultResolution_.width == 0)
			defaultResolution_ = Screen.currentResolution;
		return defaultResolution_.height;
	}

	/// <summary>
	/// Quality 0 turns fog on and 1 turns it off. autoScreenOff 0 keeps the screen on. For bgm and
	/// sfx, 1 mutes the sound (volume 0) and 0 sets full volume.
	/// </summary>
	public static void ResetOptions() {
		ResetFrameRate();

		if (defaultResolution_.width == 0)
			defaultResolution_ = Screen.currentResolution;
				
		switch (quality) {
		case 0:
			RenderSettings.fog = true;
			break;
		case 1:
			RenderSettings.fog = false;
			break;
		case 2:
			RenderSettings.fog = false;
			break;
		}
		
		switch (autoScreenOff) {
		case 0:
			Plugins.common.KeepScreenOn(true);
			break;
		case 1:
			Plugins.common.KeepScreenOn(false);
			break;
		}
		
		switch(bgm) {
		case 0:
			AudioManager.bgmVolume = 1.0f;
			break;
		case 1:
			AudioManager.bgmVolume = 0.0f;
			break;
		}

		switch(sfx) {
		case 0:
			AudioManager.sfxVolume = 1.0f;
			break;
		case 1:
			AudioManager.sfxVolume = 0.0f;
			break;
		}
	}
	
	/// <summary>
	/// In game, the back key hides the whole screen; elsewhere it only closes the support view, and
	/// only once that view has loaded.
	/// </summary>
	void Update() {
		if (CommonUtil.IsBackKeyPressed (this.gameObject)) {
			if(CommonUtil.IsInGame()) {
				this.gameObject.SetActive(false);
			} else {
				if (webView.IsLoaded()) {
					CloseCS();
				}
			}
		}
	}
	
	/// <summary>
	/// Reads the cached field rather than the property, so this check never searches the scene or
	/// loads the prefab.
	/// </summary>
	public static bool IsVisible() {
		return (null == instance_) ? false : instance.gameObject.activeSelf;		
	}
	
	/// <summary>
	/// Returns the cached instance if there is one; otherwise it searches the scene, and if that
	/// finds nothing it instantiates "ui/ConfigUI.prefab" at the origin.
	/// </summary>
	public static ConfigUI instance
	{
		get {
			if (null == instance_) {
				instance_ = FindObjectOfType(typeof(ConfigUI)) as ConfigUI;
				
				if (null == instance_) {
					GameObject prefab = AssetBundleLoader.Load ("ui/ConfigUI.prefab", typeof(GameObject)) as GameObject;
					GameObject instance = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
					
					instance_ = instance.GetComponent<ConfigUI>();
				}
			}
			
			return instance_;
		}
	}
}
