/*
 * Defines an extension that turns a state name into a PrivetorSessionState value, and the abstract
 * base for the payment-logging plugins. The base picks the app id and secret from its sandbox or
 * product fields according to the subclass's isSandbox. It also keeps uid and naid as public
 * strings that other plugins read; for example, naid is sent with each tracking event on Android.
 */
using System;
using UnityEngine;

/// <summary>
/// Extentions 확장 클래스.
/// 
/// </summary>
public static class Extentions
{
	// Return a PrivetorSessionState Enum value for the supplied String. 
	public static PrivetorSessionState ValueOf(this PrivetorSessionState state, string name)
	{
		// Matching is exact and case-sensitive: "AUTHORIZED" returns AUTHORIZED, while
		// "authorized" or any unknown name reaches the default case and throws.
		switch (name)
		{
			case "OPENING":
				return PrivetorSessionState.OPENING;
			case "REQUESTING_NAID":
				return PrivetorSessionState.REQUESTING_NAID;
			case "NAID_SET":
				return PrivetorSessionState.NAID_SET;
			case "AUTHORIZING":
				return PrivetorSessionState.AUTHORIZING;
			case "AUTHORIZED":
				return PrivetorSessionState.AUTHORIZED;
			case "SENDING_BI_EVENT":
				return PrivetorSessionState.SENDING_BI_EVENT;
			case "BI_EVENT_SEND":
				return PrivetorSessionState.BI_EVENT_SEND;
			case "BI_EVENT_FAILED":
				return PrivetorSessionState.BI_EVENT_FAILED;
			case "CLOSED_NO_NAID":
				return PrivetorSessionState.CLOSED_NO_NAID;
			case "CLOSED_LOGIN_FAILED":	
				return PrivetorSessionState.CLOSED_LOGIN_FAILED;
			case "CLOSED":
				return PrivetorSessionState.CLOSED;
			default:
				throw new Exception("Invalid Enum Argument Exception");
		}
	}
}

public abstract class PluginsPrivetor
{
	public string uid;

	public readonly int app_id_sandbox = 0;
	public readonly string app_secret_sandbox = "YOUR_SANDBOX_APP_SECRET";
	public readonly int app_id_product = 0;
	public readonly string app_secret_product = "YOUR_PRODUCT_APP_SECRET";
	public readonly string app_short_name_product = "YOUR_APP_SHORT_NAME";
	
	protected PluginsPrivetor()
	{
	}
	
	public int app_id
	{
		// isSandbox is read on every access, so on Android each get calls into Java. When it is
		// true, app_id_sandbox is returned, and app_id_product otherwise.
		get { return isSandbox ? app_id_sandbox : app_id_product; }		
	}
	
	public string app_secret
	{
		get { return isSandbox ? app_secret_sandbox : app_secret_product; }
	}
	
	public string naid = string.Empty;
	
	public abstract bool isSandbox { get; }

	public abstract void Init();

	public abstract void LogPayment(string inAppPurchaseData);	
}
