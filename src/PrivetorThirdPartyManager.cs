/*
 * Singleton component that wires up AdX tracking and Crittercism crash reporting. Awake reports
 * the app open and initializes the crash reporter with the constants below. The static helpers
 * forward events, the username, device metadata and breadcrumbs. A "Launch" event is sent whenever
 * the app returns from pause.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrivetorThirdPartyManager : SingletonMono<PrivetorThirdPartyManager>
{
    private const string ADX_CLIENT_ID = "ADX_CLIENT_ID_PLACEHOLDER";
    
    private const string CRITTERCISM_APP_ID = "CRITTERCISM_APP_ID_PLACEHOLDER";
	/// <summary>
	/// Init options, passed through to CrittercismAndroid.Init unchanged.
	/// </summary>
	private const bool bDelaySendingAppLoad = false;
	private const bool bShouldCollectLogcat = false;
	private const string CustomVersionName = "1.0.0";
    
    private const string CB_APP_ID_ANDROID = "CB_APP_ID_PLACEHOLDER";
	private const string CB_APP_SIG_ANDROID = "CB_APP_SIGNATURE_PLACEHOLDER";
	
    private void Awake()
    {
        // The second argument is passed as an empty string.
        AdXTracking.reportAppOpen(ADX_CLIENT_ID, string.Empty);
    
		CrittercismAndroid.Init(CRITTERCISM_APP_ID, bDelaySendingAppLoad, bShouldCollectLogcat, CustomVersionName);
	}
	
	public static void SendAdXEvent(string eventname, string valuestr, string currency)
	{
		AdXTracking.SendAdXEvent(ADX_CLIENT_ID, eventname, valuestr, currency);
	}
	
	public static void CrittercismSetUsername()
	{
		// Reads FriendManager.instance.myData, so the user data must be loaded first.
		CrittercismAndroid.SetUsername(FriendManager.instance.myData.userid);
	}
	
	public static void CrittercismSetMetaData()
	{
		// Parallel lists: the key at index i pairs with the value at index i. Each line adds one
		// key and its value together to keep them aligned.
		List<string> custom_key_list = new List<string>();
		List<string> custom_val_list = new List<string>();

		custom_key_list.Add("NAID");custom_val_list.Add(Plugins.privetor.naid);
		custom_key_list.Add("UUID");custom_val_list.Add(Plugins.common.uuid);
		custom_key_list.Add("StoreType");custom_val_list.Add(Plugins.common.storeType);
		custom_key_list.Add("BundleVersion");custom_val_list.Add(Plugins.common.bundleVersion);
		custom_key_list.Add("Telecom");custom_val_list.Add(Plugins.common.telecomOperatorName);
		custom_key_list.Add("ConnectionType");custom_val_list.Add(Plugins.common.connectionType);
		custom_key_list.Add("Frequency");custom_val_list.Add(Plugins.common.processPrequency);
		
		// Device details come from Unity's SystemInfo. The numeric and enum values are turned into
		// strings to fit the string arrays.
		custom_key_list.Add("DeviceModel");custom_val_list.Add(SystemInfo.deviceModel);
		custom_key_list.Add("SystemMemorySize");custom_val_list.Add(SystemInfo.systemMemorySize.ToString());
		custom_key_list.Add("DeviceName");custom_val_list.Add(SystemInfo.deviceName);
		custom_key_list.Add("DeviceType");custom_val_list.Add(SystemInfo.deviceType.ToString());
		
		CrittercismAndroid.SetMetadata(custom_key_list.ToArray(), custom_val_list.ToArray());
	}
	
	public static void CrittercismLeaveBreadcrumb(string l)
	{
		CrittercismAndroid.LeaveBreadcrumb(l);
	}
	
	private void OnApplicationPause(bool paused)
	{
		// paused == false means the app has resumed, so each resume sends one "Launch" event with
		// empty value and currency.
		if(paused == false)
		{
			SendAdXEvent("Launch", string.Empty, string.Empty);
		}
	}
}
