/*
 * Opens the chat list on click and logs the channel, ignoring clicks while time is stopped.
 */
using UnityEngine;

public class ClickOpenChatList : MonoBehaviour
{
	// Use this for initialization
	void Awake()
	{
	}

	void OnClick()
	{
		if(Time.timeScale <=0.0f)
			return;
	
		ChatUI.ShowList (true);
		
		PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb ("Chat");
		NMLog.ChatOpen (ChatUI.instance.channel);
	}
}
