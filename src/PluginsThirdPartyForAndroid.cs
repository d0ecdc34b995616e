/*
 * Android override that sends each tracking event to a Java class along with
 * Plugins.privetor.naid. If naid has not been filled yet, the empty string is sent.
 */
using UnityEngine;

public class PluginsThirdPartyForAndroid : PluginsThirdParty
{
	AndroidJavaClass android_jo;
	
	public PluginsThirdPartyForAndroid()
	{
		android_jo = new AndroidJavaClass("com.galnevia.unityplugins.UnityPluginThirdParty");
	}
	
	public override void TrackNanigansEvent(string type, string name)
	{
		android_jo.CallStatic("trackNanigansEvent", Plugins.privetor.naid, type, name);
	}	
}
