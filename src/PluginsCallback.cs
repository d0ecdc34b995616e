/*
 * A single persistent MonoBehaviour receives plugin and network callbacks by method name and
 * routes them into the game's account, friend, event and UI code. The instance getter finds or
 * creates the GameObject named by Plugins.common.callbackName, and Install then initializes each
 * plugin. Unity's Update, pause and disable events are forwarded to static delegates that plugins
 * subscribe to. Billing runs as a chain: OnPurchase or OnGetRemainTransactions fills
 * purchaseTable_ and calls SendVerify, which retries through ResendVerify; OnVerifySuccess updates
 * cash and calls Consume, and OnConsume leads to OnConsumeSuccess and the reward popup.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using LitJson;


// プラグイン解析結果受け取り処理
public class PluginsCallback : MonoBehaviour
{
    /// <summary>
    /// Cached component set by the instance getter; IsCreated checks it without creating anything.
    /// </summary>
    static PluginsCallback instance_;

    /// <summary>
    /// Receives SendMessage notifications from the Facebook callbacks. OnFacebookLoginNotify clears
    /// it after a successful result, while the feed and friend-list callbacks leave it set.
    /// </summary>
    public static GameObject eventListener;

    /// <summary>
    /// Plugins add handlers to these static delegates, as PluginsChartboost.Init does. They are
    /// invoked from this component's Update, OnApplicationPause and OnDisable, so the handlers run
    /// only while the component exists.
    /// </summary>
    public delegate void OnProc();
    public static OnProc onUpdateProc;	    
    public delegate void OnProc2(bool pause);
    public static OnProc2 onApplicationPauseProc;
    public static OnProc onDisableProc;


    public static PluginsCallback instance
    {
        get
        {
            // Searches by name first so a second object isn't made. DontDestroyOnLoad applies only
            // to an object created here, and an existing object without the component gets one
            // added.
            if (instance_ == null) {
                string goname = Plugins.common.callbackName;
                GameObject obj = GameObject.Find(goname);
                if (obj == null) {
                    obj = new GameObject(goname);
                    GameObject.DontDestroyOnLoad(obj);
                }
                instance_ = obj.GetComponent<PluginsCallback>();
                if (instance_ == null) {
                    instance_ = obj.AddComponent<PluginsCallback>();
                }
            }
            return instance_;
        }
    }


    public static bool IsCreated()
    {
        return (instance_ != null);
    }


    /// <summary>
    /// Each Plugins property read creates its plugin just before Init runs. The calls go in a fixed
    /// order, privetor first and GameCenter last.
    /// </summary>
    public void Install()
    {
        Plugins.privetor.Init();
        Plugins.chartboost.Init();
        Plugins.facebook.Init();
        Plugins.thirdparty.Init();
        Plugins.FenretosIAP.Init();
        Plugins.GameCenter.Init();
    }


    void Update()
    {
        if (onUpdateProc != null) {
			onUpdateProc.Invoke();
        }
    }


    void OnApplicationPause(bool pause)
    {
        if (onApplicationPauseProc != null) {
            onApplicationPauseProc.Invoke(pause);
        }
    }


    void OnDisable()
    {
        if (onDisableProc != null) {
			onDisableProc.Invoke();
        }
    }



    /// <summary>
    /// Set by OnFacebookInit; until then OnFacebookHideUnity ignores its notifications.
    /// </summary>
    bool isInitializedFacebook = false;

    public void OnFacebookInit()
    {
        isInitializedFacebook = true;

        if (FB.IsLoggedIn) {
            Plugins.facebook.GetProfile();
        }
    }

    public void OnFacebookHideUnity(bool isGameShown)
    {
        if (!isInitializedFacebook) {
            return;
        }

        // Freezes game time (timeScale 0) while the game is hidden and restores normal speed (1)
        // when it is shown again.
        if (!isGameShown) {
            Time.timeScale = 0;
        }
        else {
            Time.timeScale = 1;
        }
    }

    /// <summary>
    /// A successful result with a listener sends OnCompleteFaceboockLogin and requests the profile,
    /// but only if FB.IsLoggedIn. The listener is cleared either way, so a later login needs a new
    /// one. An error shows the ERROR21 popup, and the result is disposed in every case.
    /// </summary>
    public void OnFacebookLoginNotify(FBResult result)
    {
        if (string.IsNullOrEmpty(result.Error)) {
			if (eventListener != null) {
				Debug.Log(result.Text);
				if (FB.IsLoggedIn) {
					eventListener.SendMessage("OnCompleteFaceboockLogin", SendMessageOptions.DontRequireReceiver);
					Plugins.facebook.GetProfile();
				}
				eventListener = null;
			}
        }
        else
        {
            PopupUI.instance.ShowOk(Localization.Localize("ERROR21"), null, "");
        }
        result.Dispose();
    }

    /// <summary>
    /// On success passes the profile text to FriendManager.ParseMyFacebookData; on error shows the
    /// ERROR21 popup.
    /// </summary>
    public void OnFacebookProfileNotify(FBResult result)
    {
        Debug.Log("OnFacebookProfileNotify:" + result.Text + " " + result.Error);
        if (string.IsNullOrEmpty(result.Error)) {
            FriendManager.instance.ParseMyFacebookData(result.Text);
            Debug.Log(result.Text);
        }
        else
        {
            PopupUI.instance.ShowOk(Localization.Localize("ERROR21"), null, "");
        }
        result.Dispose();
    }

    /// <summary>
    /// Forwards the text to eventListener as OnFacebookInvitableFriendList. Errors are only logged,
    /// with no popup.
    /// </summary>
    public void OnFacebookInvitableFriendListNotify(FBResult result) {
        Debug.Log("OnFacebookInvitableFriendListNotify result.Error=" + result.Error);
        if (string.IsNullOrEmpty(result.Error)) 
        {
            if (null != eventListener)
            {
                eventListener.SendMessage("OnFacebookInvitableFriendList", result.Text, SendMessageOptions.DontRequireReceiver);
            }
            Debug.Log("OnFacebookInvitableFriendListNotify =" + result.Text);
        }
        result.Dispose();
    }

	/// <summary>
	/// Same pattern as the friend-list callback, forwarding the text as OnFacebookFeed;
	/// eventListener stays set afterwards.
	/// </summary>
	public void OnFacebookFeedNotify(FBResult result) {
        Debug.Log("OnFacebookFeedNotify result.Error=" + result.Error);
        if (string.IsNullOrEmpty(result.Error)) 
        {
            if(null != eventListener)
            {
                eventListener.SendMessage("OnFacebookFeed", result.Text, SendMessageOptions.DontRequireReceiver);
            }
            Debug.Log("OnFacebookFeedNotify =" + result.Text);
        }
        result.Dispose();
    }

    public void OnFacebookInviteNotify(FBResult result)
    {
        Debug.Log("OnFacebookInviteNotify result.Error=" + result.Error);
        if (string.IsNullOrEmpty(result.Error)) 
        {
            Debug.Log("OnFacebookInviteNotify =" + result.Text);
        }
        else 
        {
            PopupUI.instance.ShowOk(Localization.Localize("ERROR21"), null, "");
        }
        result.Dispose();
    }


    void OnGooglePlusFailedConnect(string args) {
        int ret;
        if (int.TryParse(args, out ret)) {
            if (ret == 0) {
            }
        }
    }

    /// <summary>
    /// If the connected id differs from AccountManager.GcID, the id is parked in
    /// GameCenter.tempGCID and a link change is requested instead of a connect event. Only a
    /// matching id dispatches GAMECENTER_CONNECT.
    /// </summary>
    void OnGooglePlusSuccessConnect(string args) {
        Debug.Log("OnGooglePlusSuccessConnect AccountManager.Instance.GcID   : = " + AccountManager.Instance.GcID   + "==" + args );
        
		if(AccountManager.Instance.GcID!=args)
		{
			Plugins.GameCenter.tempGCID = args;		
            AccountManager.Instance.ChangeLinkBygcID(AccountManager.CHANGE_LINK_TYPE.OpenIDConnectGCID);            
            return;
        }
		
        CustomEvent ev = new CustomEvent(PluginsGameCenter.GAMECENTER_CONNECT);
        EventManager.Instance.dispatchEvent(ev);
    }

    /// <summary>
    /// Clears the stored GcID before dispatching GAMECENTER_DISCONNECT, so listeners see no linked
    /// id.
    /// </summary>
    void OnGooglePlusDisconnected(string args) {
        Debug.Log("OnGooglePlusDisconnected  ");
		AccountManager.Instance.GcID = null;
                CustomEvent ev = new CustomEvent(PluginsGameCenter.GAMECENTER_DISCONNECT);
                EventManager.Instance.dispatchEvent(ev);        
    }
    
    void OnGooglePlusAccessRevoke(string args) {
        int ret;
        if (int.TryParse(args, out ret)) {
            if (ret == 0) {
            }
        }
    }

    /// <summary>
    /// Reports the quest only when the player's data and openid are present. The request takes the
    /// form quest?openid=&lt;openid&gt;&amp;questid=&lt;questId&gt; and is sent with no result
    /// callbacks.
    /// </summary>
    void OnGooglePlusQuestCompleted(string questId) {
        Debug.Log("OnGooglePlusQuestCompleted:" + questId);
        if (FriendManager.instance.myData.data != null && !string.IsNullOrEmpty(FriendManager.instance.myData.data.openid)) {
            string key = "quest?" + "openid=" + FriendManager.instance.myData.data.openid;
            key += "&questid=" + questId;
            WWWUtil.instance.Get2(key, null, string.Empty, string.Empty);
        }
    }



    /// <summary>
    /// Handled like a Google Plus disconnect: GcID is cleared and GAMECENTER_DISCONNECT is
    /// dispatched.
    /// </summary>
    void OnGameCenterConnectFail() {		
      Debug.Log("OnGameCenterConnectFail  : = ");
      AccountManager.Instance.GcID = null;       
      CustomEvent ev = new CustomEvent(PluginsGameCenter.GAMECENTER_DISCONNECT);
      EventManager.Instance.dispatchEvent(ev);        	   
    }
    
    void OnGameCenterConnectSuccess(string args) {				
        Debug.Log("OnGameCenterConnectSuccess AccountManager.Instance.GcID   : = " + AccountManager.Instance.GcID   + "==" + args + "==" + PlayerPrefs.GetInt("gc_cancel_state", 0));
		
		// When the id already parked in tempGCID arrives while the gc_cancel_state preference is
		// 1, the callback is dropped and the flag stays 1. Every other arrival resets the flag to
		// 0 below.
		if(Plugins.GameCenter.tempGCID == args && PlayerPrefs.GetInt("gc_cancel_state", 0) == 1)
		{
			return;
		}
		PlayerPrefs.SetInt("gc_cancel_state", 0);

		// Same id check as OnGooglePlusSuccessConnect: a different id starts a link change instead
		// of dispatching the connect event.
		if(AccountManager.Instance.GcID!=args)
		{
			Plugins.GameCenter.tempGCID = args;
            AccountManager.Instance.ChangeLinkBygcID(AccountManager.CHANGE_LINK_TYPE.OpenIDConnectGCID);
            return;
        }
		
        CustomEvent ev = new CustomEvent(PluginsGameCenter.GAMECENTER_CONNECT);
        EventManager.Instance.dispatchEvent(ev);
    }



    /// <summary>
    /// Scans the JSON for naid and uid at any depth; a missing key leaves that value as an empty
    /// string. Both are stored on Plugins.privetor before the metadata, launch-tracking and
    /// tracking-id calls that follow. The tracking id is naid, a hyphen, then privetor.app_id. Any
    /// exception, including from malformed JSON, is logged and skips the remaining steps.
    /// </summary>
    void OnChangedPrivetorSession(string args)
    {
        try
        {
            string naid = string.Empty;
            string uid = string.Empty;

            JsonReader reader = new JsonReader(args);
            while (reader.Read()) {
                if (JsonUtil.IsPropertyToken(reader))
                {
                    if (JsonUtil.IsPropertyName(reader, "naid"))
                    {
                        naid = JsonUtil.GetValue(reader);
                    }
                    else if (JsonUtil.IsPropertyName(reader, "uid"))
                    {
                        uid = JsonUtil.GetValue(reader);
                    }
                }
            }
            Plugins.privetor.naid = naid;
            Plugins.privetor.uid = uid;
            Debug.Log(string.Format("Plugins.privetor.naid :{0} ,Plugins.privetor.uid : {1}", Plugins.privetor.naid, Plugins.privetor.uid));

            PrivetorThirdPartyManager.CrittercismSetMetaData();

            Plugins.thirdparty.TrackNanigansLaunchEvent();
            OtherLevelsSDK.SetTrackingID(naid + "-" + Plugins.privetor.app_id);
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }
    }

    void OnErrorPrivetorSession(string args)
    {
        // Converts args through ValueOf, starting from OPENING, and only logs the result as a
        // warning; nothing is stored.
        PrivetorSessionState state = PrivetorSessionState.OPENING;
        state = state.ValueOf(args);
        Debug.LogWarning(state);
    }

    void OnErrorPrivetorInit(string args)
    {
    }

    /// <summary>
    /// A native exit request goes straight to Plugins.common.Quit.
    /// </summary>
    void OnExitGame() {
        Plugins.common.Quit();
    }


    void OnGetProducts(string text)
    {
        Debug.Log("OnGetProducts:" + text);
        Plugins.FenretosIAP.OnGetProducts(text);
    }

    /// <summary>
    /// Runs purchases left over from earlier sessions through the same verify path as OnPurchase.
    /// It clears isPurchasePhase_, so OnConsumeSuccess shows no cash reward for them.
    /// </summary>
    void OnGetRemainTransactions(string text)
    {
        Debug.Log("OnGetRemainTransactions:" + text);

        parsePurchases(text);
        isPurchasePhase_ = false;

        ProgressUI.instance.Hide();
        // Allows three attempts in total: ResendVerify decrements this after each failure and asks
        // the player once it reaches 0.
        retryCount_ = 3;
        SendVerify(text);
    }

    /// <summary>
    /// Builds the JSON string stored as each purchase's paylog, or returns an empty string when
    /// ShopItemList has no such item. serverid is fixed at 1. platform ends up as googleapp because
    /// the Editor value is overwritten. locale, ipaddr and lang come from Plugins.common.
    /// </summary>
    string VerifyLog(string itemID, string localcurrency, long localcents)
    {
        ShopItemData itemData = new ShopItemData();
        if(!ShopItemList.GetItemData(itemID, ref itemData)) return string.Empty;

        int serverid = 1;
        string platform = "Editor";
        platform = "googleapp";
        string locale = Plugins.common.country;
        string ipaddr = Plugins.common.ipAddress;
        string lang = Plugins.common.language;
        string ordertype = "payment";
        JsonWriter writer = new JsonWriter();
        writer.WriteObjectStart();
        {
            writer.WritePropertyName("serverid"); writer.Write(serverid);
            writer.WritePropertyName("localcents"); writer.Write(localcents);
            writer.WritePropertyName("localcurrency"); writer.Write(localcurrency);
            writer.WritePropertyName("platform"); writer.Write(platform);
            writer.WritePropertyName("locale"); writer.Write(locale);
            writer.WritePropertyName("ipaddr"); writer.Write(ipaddr);
            writer.WritePropertyName("lang"); writer.Write(lang);
            writer.WritePropertyName("ordertype"); writer.Write(ordertype);
        }
        writer.WriteObjectEnd();
        Debug.Log("VerifyLog = " + writer.ToString());
        return writer.ToString();
    }


    /// <summary>
    /// Rewrites the purchase array, keeping only itemId, transactionId, purchaseData, signature,
    /// receiptData and marketTID, and adds a paylog string to each object. The result is sent as
    /// the purchases value of a billingverify request. The text is kept in verifyParam_ so retries
    /// resend the same purchases. Empty text sends nothing.
    /// </summary>
    void SendVerify(string text)
    {
        if (string.IsNullOrEmpty(text)) {
            return;
        }
        verifyParam_ = text;

        // Crittercism logging
        PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb("Store/BillingVerifyStart");

        StringBuilder sb = new StringBuilder();
        JsonWriter writer = new JsonWriter(sb);

        writer.WriteArrayStart();

        JsonReader reader = new JsonReader(verifyParam_);

        string itemId = string.Empty;
        // VerifyLog uses these defaults when an object lacks the fields. They aren't reset between
        // objects, so a later object without them reuses the previous object's values.
        string localcurrency = "ZZZ";
        long localcents = -1;

        while (reader.Read()) {
            // Stops at the first array end, so anything after it is ignored.
            if (JsonUtil.IsArrayEndToken(reader)) {
                break;
            }

            if (JsonUtil.IsObjectStartToken(reader)) {
				writer.WriteObjectStart();
            }
			else if (JsonUtil.IsObjectEndToken(reader)) {
				// Written when the object closes, so the paylog uses the itemId and price fields
				// read earlier in the same object.
				writer.WritePropertyName("paylog"); writer.Write(VerifyLog(itemId, localcurrency, localcents));
				writer.WriteObjectEnd();
			}
            else if (JsonUtil.IsPropertyToken(reader))
            {
                if (JsonUtil.IsPropertyName(reader, "itemId"))
                {
                    itemId = JsonUtil.GetValue(reader); 

                    writer.WritePropertyName("itemId"); writer.Write(itemId);
                }
                else if (JsonUtil.IsPropertyName(reader, "transactionId"))
                {
                    writer.WritePropertyName("transactionId"); writer.Write(JsonUtil.GetValue(reader));
                }
                else if (JsonUtil.IsPropertyName(reader, "purchaseData"))
                {
                    writer.WritePropertyName("purchaseData"); writer.Write(JsonUtil.GetValue(reader));
                }
                else if (JsonUtil.IsPropertyName(reader, "signature"))
                {
                    writer.WritePropertyName("signature"); writer.Write(JsonUtil.GetValue(reader));
                }
                else if (JsonUtil.IsPropertyName(reader, "receiptData"))
                {
                    writer.WritePropertyName("receiptData"); writer.Write(JsonUtil.GetValue(reader));
                }
				else if (JsonUtil.IsPropertyName(reader, "marketTID"))
                {
                    writer.WritePropertyName("marketTID"); writer.Write(JsonUtil.GetValue(reader));
                }
                else if (JsonUtil.IsPropertyName(reader, "localcurrency"))
                {
                    localcurrency = JsonUtil.GetValue(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "localmicrocents")) {
                    // Integer division: a localmicrocents of 1990000 gives localcents 199, and any
                    // remainder is dropped.
                    localcents = JsonUtil.GetValueLong(reader) / 10000;
                }
            }
        }

        writer.WriteArrayEnd();

        string naid = Plugins.privetor.naid;
        string uid = Plugins.privetor.uid;
        string key = "billingverify?" + "sid=" + FriendManager.instance.myData.sid;
        key += "&storetype=" + Plugins.FenretosIAP.GetStoreType();
        key += "&purchases=" + sb.ToString();
        key += "&uid=" + uid;
        key += "&mobileid=" + uid;
        key += "&naid=" + naid;
        // On success calls OnVerifySuccess and on failure ResendVerify, both looked up by name on
        // this GameObject.
        WWWUtil.instance.Get(key, gameObject, "OnVerifySuccess", "ResendVerify", true, true);
    }

    /// <summary>
    /// cash updates the player's cash and purchasedCount_; a new 150 against an old 100 gives 50.
    /// Each succ_ids entry is logged using purchaseTable_. failed_ids entries with result 8 are
    /// also collected, and the spend fields are stored. After the UI update event, every collected
    /// transaction id goes to Consume.
    /// </summary>
    void OnVerifySuccess(string text)
    {
        // Crittercism logging
        PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb("Store/BillingVerifySucceed");

        List<string> transactionIds = new List<string>();
        long fusn = 0; 

        JsonReader reader = new JsonReader(text);
        while (reader.Read()) {
            if (JsonUtil.IsPropertyName(reader, "cash")) {
                int cash = JsonUtil.GetValueInt(reader);
                purchasedCount_ = cash - FriendManager.instance.myData.cash;
                FriendManager.instance.myData.cash = cash;  
            }
            else if (JsonUtil.IsPropertyName(reader, "succ_ids")) {
                bool isBonus = false;
                while (reader.Read()) {
                    if (JsonUtil.IsArrayEndToken(reader)) {
                        break;
                    }

                    if (JsonUtil.IsObjectStartToken(reader)) {
                        isBonus = false;
                    }
                    else if (JsonUtil.IsObjectEndToken(reader)) {
                        // The object's id is the last one appended, so its transactionId must come
                        // before the object end. An id not found in purchaseTable_ is skipped.
                        string tid = transactionIds[transactionIds.Count - 1];
                        if (purchaseTable_.ContainsKey(tid)) {
                            PurchaseData purchaseData = purchaseTable_[tid];

                            // DB key (itemId) でマスターを検索
                            string itemId = purchaseData.itemid;
                            string marketTID = purchaseData.marketTID;

                            ShopItemData data = new ShopItemData();
                            if (ShopItemList.GetItemData(itemId, ref data)) {
                                // fusn is declared outside the loop and never reset. Once any
                                // entry sets a nonzero fusn, later entries in this reply skip
                                // BuyCash. The sale event is still sent for every entry whose item
                                // is found.
                                if (fusn == 0) {
                                    NMLog.BuyCash(data.name.GetNumberFromString(), data.price, tid, marketTID, isBonus);
                                }
                                PrivetorThirdPartyManager.SendAdXEvent("Sale", purchaseData.localcents.ToString(), purchaseData.localcurrency);
                            }
                        }
                    }
                    else if (JsonUtil.IsPropertyToken(reader)) {
                        if (JsonUtil.IsPropertyName(reader, "transactionId")) {
                            transactionIds.Add(JsonUtil.GetValue(reader));
                        }
                        else if (JsonUtil.IsPropertyName(reader, "fusn")) {
                            fusn = JsonUtil.GetValueLong(reader);
                        }
                        else if (JsonUtil.IsPropertyName(reader, "bonus")) {
                            isBonus = JsonUtil.GetValueBoolean(reader);
                        }
                    }
                }
            }
            else if (JsonUtil.IsPropertyName(reader, "failed_ids")) {
                string tid = string.Empty;
                int result = 0;
                while (reader.Read()) {
                    if (JsonUtil.IsArrayEndToken(reader)) {
                        break;
                    }

                    if (JsonUtil.IsObjectEndToken(reader)) {
                        // Only entries whose result is 8 are added for consumption. tid and result
                        // carry over between entries because they aren't reset.
                        if (result == 8) {
                            transactionIds.Add(tid);
                        }
                    }
                    else if (JsonUtil.IsPropertyToken(reader)) {
                        if (JsonUtil.IsPropertyName(reader, "transactionId")) {
                            tid = JsonUtil.GetValue(reader);
                        }
                        else if (JsonUtil.IsPropertyName(reader, "result")) {
                            result = JsonUtil.GetValueInt(reader);
                        }
                    }
                }
            }
            else if (JsonUtil.IsPropertyName(reader, "total_cent_spent")) {
                FriendManager.instance.myData.lifetime_spend = JsonUtil.GetValueLong(reader);
            }
            else if (JsonUtil.IsPropertyName(reader, "first_by_dt")) {
                FriendManager.instance.myData.first_buy_dt = JsonUtil.GetValueLong(reader);
            }
        }
        
        EventManager.Instance.dispatchEvent(new CustomEventObj(CustomEventObj.UI_UPDATE));
        
        Consume(transactionIds);
    }

    /// <summary>
    /// Last non-empty purchase text sent; ResendVerify and ResetResendVerify send it again.
    /// </summary>
    private string verifyParam_;
    public int retryCount_;
    
    /// <summary>
    /// With retryCount_ at 3, failures take it to 2 and 1, each resending, and then to 0. At 0 it
    /// shows the ERROR1 OK/Cancel popup, with ResetResendVerify as its callback name.
    /// </summary>
    void ResendVerify(string error)
    {
        if (--retryCount_ == 0) {
            // Crittercism logging
            PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb("Store/BillingVerifyFailed");

            PopupUI.instance.ShowOkCancel(Localization.Localize("ERROR1"), gameObject, "ResetResendVerify", "");
        }
        else
        {
            SendVerify(verifyParam_);
        }
    }

    /// <summary>
    /// Starts a fresh cycle of three attempts with the same purchases.
    /// </summary>
    void ResetResendVerify()
    {
        retryCount_ = 3;
        SendVerify(verifyParam_);
    }


    /// <summary>
    /// Joins the ids into one JSON object; for ids a and b the string is
    /// {"transactionIds":["a","b"]}. It shows the progress UI and passes the string to the IAP
    /// plugin. An empty list does nothing.
    /// </summary>
    public void Consume(List<string> list)
    {
        if (list.Count == 0) {
            return;
        }

        StringBuilder purchases  = new StringBuilder(128);
        purchases.Append("{\"transactionIds\":[");
        for (int i = 0 ; i < list.Count; i++) {
            if (i != 0) {
                purchases.Append(",");
            }
            purchases.Append("\"");
            purchases.Append(list[i]);
            purchases.Append("\"");
        }
        purchases.Append("]}");

        Debug.Log("Consume:" + purchases);

        ProgressUI.instance.Show();

        Plugins.FenretosIAP.Consume(purchases.ToString());

        PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb("Store/BillingConsumeStart");
    }



    /// <summary>
    /// Refills purchaseTable_ with one PurchaseData per object, keyed by that object's
    /// transactionId. Dictionary.Add throws if two objects share a transactionId.
    /// </summary>
    void parsePurchases(string text)
    {
        purchaseTable_.Clear();
        
        PurchaseData purchaseData = null;
        string transactionId = string.Empty;
        JsonReader reader = new JsonReader(text);
        while (reader.Read()) {
            if (JsonUtil.IsObjectStartToken(reader)) {
                purchaseData = new PurchaseData();
            }
            else if (JsonUtil.IsObjectEndToken(reader)) {
                purchaseTable_.Add(transactionId, purchaseData);
            }
            else if (JsonUtil.IsPropertyToken(reader)) {
                if (JsonUtil.IsPropertyName(reader, "itemId")) {
                    purchaseData.itemid = JsonUtil.GetValue(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "transactionId")) {
                    transactionId = JsonUtil.GetValue(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "marketTID")) {
                    purchaseData.marketTID = JsonUtil.GetValue(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "localmicrocents")) {
                    purchaseData.localcents = JsonUtil.GetValueLong(reader) / 10000;
                }
                else if (JsonUtil.IsPropertyName(reader, "localcurrency")) {
                    purchaseData.localcurrency = JsonUtil.GetValue(reader);
                }
            }
        }
    }

    /// <summary>
    /// Closes the buy UI, records the purchases and sets the purchase phase so the reward popup
    /// appears after consumption. It then starts verification with three attempts.
    /// </summary>
    void OnPurchase(string text)
    {
        // Crittercism logging
        PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb("Store/BillingPurchaseSucceed");

        ShopBuyEvent.Hide();

        Debug.Log("onPurchase:" + text);

        parsePurchases(text);
        isPurchasePhase_ = true;

        ProgressUI.instance.Hide();
        retryCount_ = 3;
        SendVerify(text);
    }

    /// <summary>
    /// Reads transactionId and the numeric error, logs a cancel with the price from
    /// Plugins.FenretosIAP.ItemData, and sends billingcancel. OnCancelSuccess, whose body is empty,
    /// handles both outcomes.
    /// </summary>
    void OnPurchaseFailed(string text)
    {
        // Crittercism logging
        PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb("Store/BillingPurchaseFailed");

        Debug.Log("onPurchaseFailed:" + text);

        string tid = string.Empty;
        int result = 0;
        JsonReader reader = new JsonReader(text);
        while (reader.Read()) {
            if (JsonUtil.IsPropertyName(reader, "transactionId")) {
                tid = JsonUtil.GetValue(reader);
            }
            else if (JsonUtil.IsPropertyName(reader, "error")) {
                result = JsonUtil.GetValueInt(reader);
            }
        }

        NMLog.BuyCancel(Plugins.FenretosIAP.ItemData.price, result, tid);

        string key = "billingcancel?sid=" + FriendManager.instance.myData.sid;
        key += "&tid=" + tid;
        WWWUtil.instance.Get(key, gameObject, "OnCancelSuccess", "OnCancelSuccess", true, true);
    }

    /// <summary>
    /// Empty text skips the server and calls OnConsumeSuccess directly. Otherwise billingconsume is
    /// sent, and OnConsumeSuccess runs on success and failure alike.
    /// </summary>
    void OnConsume(string text)
    {
        Debug.Log("onConsume:" + text);

        ProgressUI.instance.Hide();

        if (string.IsNullOrEmpty(text)) {
            OnConsumeSuccess(string.Empty);
        }
        else {
            string key = "billingconsume?sid=" + FriendManager.instance.myData.sid;
            key += "&storetype=" + Plugins.FenretosIAP.GetStoreType();
            key += "&purchases=" + text;
            WWWUtil.instance.Get(key, gameObject, "OnConsumeSuccess", "OnConsumeSuccess", true, true);
        }
    }

    /// <summary>
    /// Set true by OnPurchase and false by OnGetRemainTransactions; decides whether
    /// OnConsumeSuccess shows the cash reward.
    /// </summary>
    bool isPurchasePhase_ = false;

    void OnConsumeSuccess(string text)
    {
        // Crittercism logging
        PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb("Store/BillingConsumeSucceed");

        // purchasedCount_ holds the change from the last verify reply that contained cash, and the
        // reward appears only when that change is nonzero.
        if(isPurchasePhase_ && purchasedCount_ != 0) {
            RewardItemUI.ShowCash(purchasedCount_, Localization.Localize("SHOP8"), this.gameObject, "OnCloseCash");
        }
    }
    
    /// <summary>
    /// Runs when the cash reward closes. The first-purchase dialog appears once, because isFirstBuy
    /// is cleared after it is shown.
    /// </summary>
    void OnCloseCash() {
    	//初回購入時はダイアログを表示
     	if(FriendManager.instance.myData.isFirstBuy) {
        	PopupUI.instance.ShowOk(Localization.Localize("SHOP19"), null, "");
        	FriendManager.instance.myData.isFirstBuy = false;
        }
  	}

    void OnCancelSuccess(string text)
    {
    }



    /// <summary>
    /// The server's cash minus the cash held before the last verify reply; starts at 0.
    /// </summary>
    int purchasedCount_ = 0;

    /// <summary>
    /// Details kept from the purchase JSON so OnVerifySuccess can log the item, market id and local
    /// price. localcents reads and writes the public localcents_ field.
    /// </summary>
    public class PurchaseData
    {
        public string itemid;
        public string marketTID;
        

		public long localcents
        {
    		set{localcents_ = value;}
        	get{return localcents_;}
		 }
		 
		public string localcurrency;
		public long localcents_;
    }
    /// <summary>
    /// Keyed by transactionId; parsePurchases clears and refills it and OnVerifySuccess reads it.
    /// </summary>
    private Dictionary<string, PurchaseData> purchaseTable_ = new Dictionary<string, PurchaseData>();
}
