/*
 * Install creates a single session object. Its failure handler shows an OK popup that calls
 * LoadTitle when the error text mentions a signed-out or expired session.
 */
using UnityEngine;

public class TimeoutObject : MonoBehaviour {
	private const float SESSION_TIMEOUT = 10800.0f;

	private static TimeoutObject instance_;
	private float timeStamp_;

	void Start() {
	}

	void OnDestroy() {
		instance_ = null;
	}

	void OnApplicationPause(bool pause) {
		if(ProgressUI.IsVisible()) return;
	}

	private void onSuccess(string text) {
	}

	private void onFail(string error) {
		if(error.Contains("signed-out")) {
			// 자동 로그인 재시도 하지않고 타이틀로 로드
			PopupUI.instance.ShowOk(Localization.Localize("ERROR2"), gameObject, "LoadTitle");
		} else if(error.Contains("session-expired")) {
			PopupUI.instance.ShowOk(Localization.Localize("ERROR2"), gameObject, "LoadTitle");
		}
	}

	public static void Install() {
		// Does nothing while an instance exists; OnDestroy clears the instance, so a later call
		// creates a new one.
		if(null != instance_) return;
		GameObject go = new GameObject("TimeoutObject");
		instance_ = go.AddComponent<TimeoutObject>();
	}
}
