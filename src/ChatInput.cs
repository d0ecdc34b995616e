/*
 * Sends what the player types in the chat box, and joins the channel whose number is typed into
 * the channel field.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Examples/Chat Input")]
[RequireComponent(typeof(UIInput))]
public class ChatInput : MonoBehaviour
{
	public ChatClient chatclient;
	public UIInput channelInput;
	public bool fillWithDummyData = false;

	UIInput mInput;

	void Start()
	{
		mInput = GetComponent<UIInput>();
	}

	void Update()
	{
	}

	void OnKeyboardOpened()
	{
		NMLog.ChatStart (ChatUI.instance.channel);
	}

	void OnSubmit()
	{
		string text = NGUITools.StripSymbols(mInput.text);

		// Input is cleared and deselected only after a non-empty message is sent.
		if (!string.IsNullOrEmpty(text))
		{
			// Type CO is the type ChatUI runs through its ban-word filter before sending.
			ChatUI.SendChat("CO", text);
			mInput.text = string.Empty;
			mInput.selected = false;
		}
	}

	void OnSubmitChannel()
	{
    	if (chatclient != null)
		{
			string text = NGUITools.StripSymbols(channelInput.text);

			if (!string.IsNullOrEmpty(text))
			{
				chatclient.SendJoinChannel(int.Parse(channelInput.text), false);

				channelInput.text = string.Empty;
				channelInput.selected = false;
			}
		}
	}
}
