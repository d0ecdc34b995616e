/*
 * Android implementation of the common device-information and UI plugin. Most properties and
 * methods forward to a static method of one Java class through the AndroidJavaClass created in the
 * constructor. The store type and platform are fixed strings. The IP address is read from DNS on
 * the managed side, Quit calls Unity directly, and local notifications go through a native library
 * instead of the Java class.
 */
using System;
using System.Runtime.InteropServices;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

public class PluginsCommonForAndroid : PluginsCommon
{
	/// <summary>
	/// Each getter below calls into Java again, so no value is cached and every read crosses the
	/// Java boundary.
	/// </summary>
	AndroidJavaClass android_jo;

	/// <summary>
	/// Native entry point from the library named here; only ShowLocalNotification calls it.
	/// </summary>
	[DllImport ("UnityAddOn")]
	static extern void _showLocalNotification(string title, string text);

	public PluginsCommonForAndroid()
	{
		android_jo = new AndroidJavaClass("com.galnevia.unityplugins.UnityPluginCommon");
	}

	public override string storeType { get { return "Tencent"; } }

	public override string productName { get { return android_jo.CallStatic<string>("getProductName"); } }
	public override string bundleVersion { get { return android_jo.CallStatic<string>("getBundleVersion"); } }
	public override string ipAddress
	{
		get
		{
			IPHostEntry Host = Dns.GetHostEntry(Dns.GetHostName());
			string ipAddress = "0.0.0.0";
			for (int i = 0; i < Host.AddressList.Length; i++)
			{
				if (Host.AddressList[i].AddressFamily == AddressFamily.InterNetwork)
				{
					ipAddress = Host.AddressList[i].ToString();
					break;
				}
				
			}
			return ipAddress;
		}
	}
	
	public override string telecomOperatorName { get { return android_jo.CallStatic<string>("getTelecomOperatorName"); } }
	public override string connectionType { get { return android_jo.CallStatic<string>("getNetworkType"); } }
	public override string macAddress { get { return android_jo.CallStatic<string>("getMacAddress"); } }
	public override string processPrequency { get { return android_jo.CallStatic<string>("getProcessPrequency"); } }
	public override string uuid { get { return android_jo.CallStatic<string>("getUUID"); } }
	/// <summary>
	/// The country code is upper-cased on the managed side, so a Java result of "us" reaches
	/// callers as "US".
	/// </summary>
	public override string country { get { return android_jo.CallStatic<string>("getCountry").ToUpper(); } }
	public override string language { get { return android_jo.CallStatic<string>("getLanguage"); } }
	public override string platform { get { return "Android"; } }
	
	public override string deviceID { get { return android_jo.CallStatic<string>("getDeviceID"); } }
	public override int sdkVersion { get { return android_jo.CallStatic<int>("getSDKVersion"); } }
	public override int maxTextureSize { get { return android_jo.CallStatic<int>("getMaxTextureSize"); } }
	public override string callbackName { get { return android_jo.CallStatic<string>("getCallbackName"); } }

	public override void CopyToClipboard(string str)
	{
		android_jo.CallStatic("copyToClipboard", str);
	}
	public override string GetExternalFilesDir()
	{
		return android_jo.CallStatic<string>("getExternalFilesDir");
	}
	public override void ShowActivityIndicator(bool bShow)
	{
		android_jo.CallStatic("showActivityIndicator", bShow);
	}
	public override void ShowExit()
	{
		// The exit text is localized here from the EXIT key and passed as the argument of the Java
		// showExit call.
		android_jo.CallStatic("showExit", Localization.Localize("EXIT"));
	}
	public override void Quit()
	{
		Application.Quit();
	}
	public override void ShowLocalNotification(string title, string text)
	{
		_showLocalNotification(title, text);
	}

	public override void ShowToast(string msg, int duration)
	{
		// The message and duration are passed through unchanged; the Java showToast method decides
		// what the duration means.
		android_jo.CallStatic("showToast", msg, duration);
	}
}
