/*
 * Takes share requests from buttons and asks a callback handler for the message and picture. It
 * logs in to Facebook if needed, posts a feed, then tells the requesting button it is done.
 * caller_ and sendToFriend_ hold the pending request between these messages, so a second request
 * before the first finishes replaces them.
 */
using UnityEngine;

public class ShareHandler : MonoBehaviour {
	public UICamera rootCamera;
	public GameObject callbackHandler;
	
	private GameObject caller_;
	
	private string msg_;
	private string picture_;
	
	private bool sendToFriend_ = true;
	
	private void onShareToFriend(GameObject caller) {
		DoShare(caller, true);
	}
	
	private void onShareToMyStory(GameObject caller) {
		DoShare(caller, false);
	}
	
	private void DoShare(GameObject caller, bool sendToFriend) {
		caller_ = caller;
		sendToFriend_ = sendToFriend;
		
		callbackHandler.SendMessage("onShare", this);
	}
	
	/// <summary>
	/// The callback handler calls this after onShare. The text and picture are stored because, when
	/// a login is needed, the feed is posted later from OnCompleteFaceboockLogin.
	/// </summary>
	public void onShareCallback(string msg, string picture = "") {
		msg_ = msg;
		picture_ = picture;
		
		if (false == Plugins.facebook.IsLoggedIn) {
			Plugins.facebook.Login(gameObject);
		}
		else {
			OnCompleteFaceboockLogin();
		}
	}
		 
	private void OnCompleteFaceboockLogin() {
		Plugins.facebook.Feed(msg_ , picture_, gameObject);
	}
	 
	private void OnFacebookFeed() {
		// The finish message goes to the button stored by DoShare, not to whoever sent the feed
		// result.
		caller_.SendMessage("onFinishShare");
	}	
}
