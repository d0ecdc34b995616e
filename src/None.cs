/*
 * Waits for a login result and loads the title scene on success, on error or after a 10 second
 * timeout, whichever comes first. Each path checks and sets isEnded, so only the first of them
 * acts.
 */
using UnityEngine;

public class None : MonoBehaviour
{
	bool isEnded = false;

	// Use this for initialization
	void Start ()
	{
	}

	private void onLoginComplete(string text)
	{
		if (isEnded)
			return;

		if (IsInvoking ("CancelLoginRoutine"))
			CancelInvoke ("CancelLoginRoutine");

		isEnded = true;

		Application.LoadLevel ("title");
	}

	private void onLoginError(string error)
	{
		if (isEnded)
			return;

		if (IsInvoking ("CancelLoginRoutine"))
			CancelInvoke ("CancelLoginRoutine");

		isEnded = true;

		Application.LoadLevel ("title");
	}

	void OnApplicationPause(bool pause)
	{
		if (pause == false && !IsInvoking ("CancelLoginRoutine")) {
			// The timeout is armed on resume or when focus returns, but only if none is already
			// pending.
			Invoke ("CancelLoginRoutine", 10.0f);
		}
	}

	void OnApplicationFocus(bool focus)
	{
		if (focus == true && !IsInvoking ("CancelLoginRoutine")) {
			Invoke ("CancelLoginRoutine", 10.0f);
		}
	}

	void CancelLoginRoutine()
	{
		if (isEnded)
			return;

		isEnded = true;

		Application.LoadLevel ("title");
	}
}
