/*
 * Wraps one Java class. Init sends the device uuid from Plugins.common and two URLs formed by
 * appending fixed paths to PatchSystem.url. The other calls forward their arguments to Java, and
 * GetCertValue returns the Java string result.
 */
using UnityEngine;

public class PluginsNetmableSecurity
{
	AndroidJavaClass android_jo;

	public PluginsNetmableSecurity()
	{
		android_jo = new AndroidJavaClass("com.galnevia.unityplugins.UnityPluginFenretoSecurity");
	}

	public void Init()
	{
		android_jo.CallStatic(
			"initSecurity", 
			Plugins.common.uuid,
			PatchSystem.url + "nmss/nmssgt.ssv", 
			PatchSystem.url + "nmss/nmssgt.ssd");
	}

	public void DetectAppFalsification()
	{
		android_jo.CallStatic("detectAppFalsification", true, true);
	}
	
	public string GetCertValue(string svrToken)
	{
		return android_jo.CallStatic<string>("getCertValue", svrToken);
	}
}
