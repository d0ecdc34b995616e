/*
 * Wraps the Facebook SDK's FB calls for init, login, profile, app requests and feed posts. Results
 * come back through callbacks on the PluginsCallback singleton. Login and Feed put their listener
 * in the static PluginsCallback.eventListener before starting the call, which replaces any
 * listener set earlier.
 */
using System.Collections.Generic;
using UnityEngine;

public class PluginsFacebook
{
	public PluginsFacebook()
	{
	}

	public void Init()
	{
		FB.Init(PluginsCallback.instance.OnFacebookInit, PluginsCallback.instance.OnFacebookHideUnity);
	}

	public void Login(GameObject listener)
	{
		PluginsCallback.eventListener = listener;
		// The requested permissions are a single comma-separated string: public profile, friends
		// list and email.
		FB.Login("public_profile,user_friends,email", PluginsCallback.instance.OnFacebookLoginNotify);
	}

	public void Logout()
	{
		FB.Logout();
	}

	public bool IsLoggedIn
	{
		// A non-empty user id is required as well as the SDK's logged-in flag.
		get { return FB.IsLoggedIn && !string.IsNullOrEmpty(FB.UserId); }
	}

	public void GetProfile()
	{
		// The Graph API query asks for the user's name, a 120x120 picture, and up to 500 friends
		// with the same two fields. %7B and %7D are the URL-encoded braces of that nested field
		// list.
		FB.API("/me?fields=name,picture.width(120).height(120),friends.limit(500)%7Bname,picture.width(120).height(120)%7D", Facebook.HttpMethod.GET, PluginsCallback.instance.OnFacebookProfileNotify);
	}

	public void GetInvitableFriendList(GameObject listener)
	{
		List<object> filters = new List<object>();
		// The app_non_users filter limits the request dialog to friends who do not use the app
		// yet.
		filters.Add("app_non_users");
		FB.AppRequest(Localization.LocalizeStatic("SHARE5"), null, filters, null, null, string.Empty, Localization.LocalizeStatic("SHARE4"), PluginsCallback.instance.OnFacebookInviteNotify);
	}

	public void AppRequest(string id, string title, string message)
	{
		// Sends a request to one recipient, with no callback.
		FB.AppRequest(message, new string[]{id}, null, null, null, string.Empty, title, null);
	}
	public void InviteFriends(string[] ids, string title, string message, Facebook.FacebookDelegate callback)
	{
		FB.AppRequest(message, ids, null, null, null, string.Empty, title, callback);
	}
	
	public void Feed(string msg, string picture, GameObject listener = null)
	{
		PluginsCallback.eventListener = listener;
		string url = msg;
		string thumbUrl = picture;
		// Only the message and picture are set; every other feed field is an empty string or null.
		FB.Feed("", "", "", "", msg, picture, "", "", "", "", null, PluginsCallback.instance.OnFacebookFeedNotify);
	}
}
