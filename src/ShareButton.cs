/*
 * On click, the button sends its own GameObject to the handler under a message name chosen by its
 * mode, and the handler later sends the finish message back.
 */
using UnityEngine;

public class ShareButton : MonoBehaviour {
	public enum Mode {
		ToFriend,
		ToMyStroy,
	};

	public GameObject callbackHandler;
	public Mode mode;

	private UIButton button_;

	private void Start() {
		button_ = GetComponent<UIButton>();
	}
	
	private void OnClick() {
		string where = string.Empty;
		if (Mode.ToFriend == mode) {
			where = "onShareToFriend";
		}
		else {
			where = "onShareToMyStory";
		}
			
		callbackHandler.SendMessage(where, gameObject);
	}
	
	/// <summary>
	/// The share handler sends this by message after the feed post. Only story-mode buttons are
	/// disabled; friend-mode buttons stay clickable.
	/// </summary>
	private void onFinishShare() {
		if (Mode.ToMyStroy == mode) {
			button_.isEnabled = false;
		}
	}
}
