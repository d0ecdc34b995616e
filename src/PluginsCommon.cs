using UnityEngine;

/// <summary>
/// Device queries and actions, filled by the platform class that Plugins.common creates. The
/// members a platform does not replace are done here through the engine.
/// </summary>
public abstract class PluginsCommon
{
	public abstract string storeType { get; }
	public abstract string productName { get; }
	public abstract string bundleVersion { get; }
	public abstract string ipAddress { get; }
	public abstract string telecomOperatorName { get; }
	public abstract string connectionType { get; }
	public abstract string macAddress { get; }
	public abstract string processPrequency { get; }
	public abstract string uuid { get; }
	public abstract string country { get; }
	public abstract string language { get; }
	public abstract string platform { get; }
	public abstract string deviceID { get; }
	public abstract int sdkVersion { get; }
	public abstract int maxTextureSize { get; }
	public abstract string callbackName { get; }

	/// <summary>
	/// The device keeps no join date, so the support query gets an empty one.
	/// </summary>
	public virtual string joinedDate { get { return string.Empty; } }

	public abstract void CopyToClipboard(string str);
	public abstract string GetExternalFilesDir();
	public abstract void ShowActivityIndicator(bool bShow);
	public abstract void ShowExit();
	public abstract void Quit();
	public abstract void ShowLocalNotification(string title, string text);
	public abstract void ShowToast(string msg, int duration);

	/// <summary>
	/// The string's hash as the Java side computes String.hashCode: h = 31 * h + c.
	/// </summary>
	public virtual int GenerateHash(string str)
	{
		int hash = 0;
		foreach (char c in str)
		{
			hash = unchecked(31 * hash + c);
		}
		return hash;
	}

	/// <summary>
	/// Screen.sleepTimeout -1 is Unity's SleepTimeout.NeverSleep, -2 its SystemSetting.
	/// </summary>
	public virtual void KeepScreenOn(bool on)
	{
		Screen.sleepTimeout = on ? -1 : -2;
	}

	public virtual void NSLog(string msg)
	{
		Debug.Log(msg);
	}

	/// <summary>
	/// Opens this app's page in the store.
	/// </summary>
	public virtual void OpenMarket()
	{
		Application.OpenURL("market://details?id=" + Application.bundleIdentifier);
	}

	public virtual void OpenWeb(string url)
	{
		Application.OpenURL(url);
	}
}
