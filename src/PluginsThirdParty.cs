/*
 * Base tracking plugin whose TrackNanigansEvent only logs to the console; the Android subclass
 * overrides it to send events.
 */
using UnityEngine;

public class PluginsThirdParty
{
	public PluginsThirdParty()
	{
	}

	public virtual void Init()
	{
	}

	public void TrackNanigansLaunchEvent()
	{
		// A stored INSTALLED_VERSION that differs from the current bundle version, including the
		// first launch when nothing is stored yet, saves the new version and sends an install
		// event; otherwise a visit event is sent. So each version update counts as one install.
		string currentVersion = Plugins.common.bundleVersion;
		string installedVersion = PlayerPrefs.GetString("INSTALLED_VERSION", string.Empty);
		if(currentVersion != installedVersion)
		{
			PlayerPrefs.SetString("INSTALLED_VERSION", currentVersion);
			TrackNanigansEvent("install", "main");
		}
		else
		{
			TrackNanigansEvent("visit", "dau");
		}
	}

	public virtual void TrackNanigansEvent(string type, string name)
	{
		Debug.Log("[NANIGANS] " + type + " " + name);
	}
}
