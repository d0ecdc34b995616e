// Stand-in for the Facebook SDK for Unity's FB: sign-in is not rebuilt, so no one is ever logged in and every request fails.
using System.Collections.Generic;
using Facebook;

public static class FB
{
	const string NotLoggedIn = "Facebook is not available: not logged in";

	public static bool IsLoggedIn
	{
		get { return false; }
	}

	public static string UserId
	{
		get { return ""; }
	}

	/// <summary>
	/// In this stub, onHideUnity is ignored and onInitComplete runs at once, inside the call, while
	/// the SDK calls it back once initialization has finished.
	/// </summary>
	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
	{
		if (onInitComplete != null)
			onInitComplete();
	}

	public static void Login(string scope, FacebookDelegate callback)
	{
		Fail(callback);
	}

	public static void Logout()
	{
	}

	public static void API(string query, HttpMethod method, FacebookDelegate callback)
	{
		Fail(callback);
	}

	public static void AppRequest(string message, string[] to, List<object> filters, string[] excludeIds, int? maxRecipients, string data, string title, FacebookDelegate callback)
	{
		Fail(callback);
	}

	public static void Feed(string toId, string link, string linkName, string linkCaption, string linkDescription, string picture, string mediaSource, string actionName, string actionLink, string reference, Dictionary<string, string[]> properties, FacebookDelegate callback)
	{
		Fail(callback);
	}

	static void Fail(FacebookDelegate callback)
	{
		if (callback != null)
			callback(new FBResult("", NotLoggedIn));
	}
}
