/*
 * Shows the punishment text for `punish` and hides it after 3 seconds or as soon as the primary
 * mouse button is held. Hiding fires the optional callback passed to Show.
 */
using UnityEngine;
using System.Collections;

public class PunishedAlarmLabel : MonoBehaviour {
	public UILabel textLabel;
	public Punish punish;

	private GameObject eventhandler_;
	private string eventmethod_ = string.Empty;

	void Update() {
		if (Input.GetMouseButton(0)) {
			// The timer is stopped so it cannot call Hide a second time after the early hide.
			StopCoroutine("HideRoutine");
			Hide();
		}
	}

	public void Show(GameObject eventhandler = null, string eventmethod = "") {
		gameObject.SetActive(true);

		eventhandler_ = eventhandler;
		eventmethod_ = eventmethod;

		textLabel.text = FriendManager.instance.GetPunishText(punish);

		StartCoroutine("HideRoutine");
	}

	private IEnumerator HideRoutine() {
		yield return new WaitForSeconds(3.0f);

		Hide();
	}

	private void Hide() {
		// The callback fires only when both a handler and a method name were given.
		if (null != eventhandler_ && false == string.IsNullOrEmpty(eventmethod_)) {
			eventhandler_.SendMessage(eventmethod_, SendMessageOptions.DontRequireReceiver);
		}

		gameObject.SetActive(false);
	}
}
