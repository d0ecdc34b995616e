/*
 * Android payment-logging plugin. Init, LogPayment and isSandbox all forward to static methods of
 * one Java class, so the base class's app_id and app_secret follow whatever the Java side reports.
 */
using UnityEngine;

public class PluginsPrivetorForAndroid : PluginsPrivetor
{
	AndroidJavaClass android_jo;

	public PluginsPrivetorForAndroid()
	{
		android_jo = new AndroidJavaClass("com.galnevia.unityplugins.UnityPluginPrivetor");
	}
			
	public override void Init()
	{
		android_jo.CallStatic("init");		
	}
	
	public override void LogPayment(string inAppPurchaseData)
	{
		android_jo.CallStatic("logPayment", inAppPurchaseData);	
	}		
	
	public override bool isSandbox
	{
		get { return android_jo.CallStatic<bool>("isSandbox"); }		
	}
}
