/*
 * Runs one shared modal message box. The instance property finds or loads it and starts it hidden,
 * and every Show variant goes through ShowPopup, which blocks input on all other UI cameras,
 * arranges the buttons, and stores a receiver with OK and cancel method names. A button press or
 * the back key hides the box first. ProcessMethod then handles a few names itself, and when it
 * returns false the same name is also sent to the receiver with SendMessage. While the box is
 * visible, further show requests are ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopupUI : MonoBehaviour
{
	public UICamera rootCamera;

	public GameObject okButton;

	public GameObject cancelButton;

	public GameObject characterButton;

	public GameObject messageButton;

	public GameObject survivorButton;

	public GameObject pvpButton;

	public GameObject sendButton;

	public GameObject notSendButton;

	public UILabel msgLabel;

	/// <summary>
	/// Target for SendMessage after a press; when null, only ProcessMethod's built-in names have
	/// any effect.
	/// </summary>
	private GameObject eventReceiver_;

	private string okMethodName_;

	private string cancelMethodName_;

	private string formatText_;

	/// <summary>
	/// Holds only the cameras this popup switched off, so Hide restores exactly those and leaves
	/// cameras that were already disabled untouched.
	/// </summary>
	private List<UICamera> cameraList_ = new List<UICamera>();

	private static PopupUI instance_;

	public static PopupUI instance
	{
		get
		{
			if (null == instance_)
			{
				// Reuses a PopupUI already in the scene before falling back to loading and
				// instantiating the prefab.
				instance_ = UnityEngine.Object.FindObjectOfType(typeof(PopupUI)) as PopupUI;
				if (null == instance_)
				{
					GameObject gameObject = AssetBundleLoader.Load("ui/PopupUI.prefab", typeof(GameObject)) as GameObject;
					GameObject gameObject2 = UnityEngine.Object.Instantiate(gameObject, Vector3.zero, Quaternion.identity) as GameObject;
					instance_ = gameObject2.GetComponent<PopupUI>();
				}
				// Runs on every first resolve, whether the popup was found or created, so the box
				// always starts hidden until a Show call.
				instance_.rootCamera.gameObject.SetActive(false);
			}
			return instance_;
		}
	}

	private void Start()
	{
	}

	private void OnDestroy()
	{
		// Clearing the static lets the next access find or recreate the popup after a scene change
		// destroys it.
		instance_ = null;
	}

	private void ShowPopup(string msg, float okXPos, bool showCancel, GameObject eventReceiver, string okMethodName, string cancelMethodName = "")
	{
		// The active root camera marks a visible popup; a second request is dropped, so the first
		// message wins and its callbacks are kept.
		if (rootCamera.gameObject.activeSelf)
		{
			return;
		}
		if (TutorialUI.IsPlaying())
		{
			TutorialUI.Hide();
		}
		// Must run before the root camera is activated, because EnableCollision skips only
		// rootCamera and records every other camera that still has collision enabled.
		EnableCollision(false);
		rootCamera.gameObject.SetActive(true);
		// The OK button's x is set per variant: 0 centres it, and the mirrored cancel x places it
		// opposite the cancel button.
		Vector3 localPosition = okButton.transform.localPosition;
		localPosition.x = okXPos;
		okButton.transform.localPosition = localPosition;
		okButton.SetActive(true);
		cancelButton.SetActive(showCancel);
		characterButton.SetActive(false);
		messageButton.SetActive(false);
		survivorButton.SetActive(false);
		pvpButton.SetActive(false);
		sendButton.SetActive(false);
		notSendButton.SetActive(false);
		// Overwritten on every successful show, so an older popup's callbacks are never kept.
		eventReceiver_ = eventReceiver;
		okMethodName_ = okMethodName;
		cancelMethodName_ = cancelMethodName;
		SetLabel(msg);
	}

	public void ShowOk(string msg, GameObject eventReceiver = null, string okMethodName = "")
	{
		ShowPopup(msg, 0f, false, eventReceiver, okMethodName);
	}

	public void ShowOkCancel(string msg, GameObject eventReceiver = null, string okMethodName = "", string cancelMethodName = "")
	{
		// With cancel at x = 120, for example, OK is placed at -120, mirroring it across the
		// centre.
		ShowPopup(msg, 0f - cancelButton.transform.localPosition.x, true, eventReceiver, okMethodName, cancelMethodName);
	}

	public void ShowFriendPointSend(string msg, GameObject eventReceiver = null, string okMethodName = "", string cancelMethodName = "")
	{
		// Cancel stays hidden and OK is switched off after ShowPopup, leaving the send and
		// not-send buttons as the visible choices.
		ShowPopup(msg, 0f - cancelButton.transform.localPosition.x, false, eventReceiver, okMethodName, cancelMethodName);
		okButton.SetActive(false);
		sendButton.SetActive(true);
		notSendButton.SetActive(true);
	}

	public void ShowCharacterError(GameObject eventReceiver = null, string okMethodName = "MoveToManage")
	{
		// OK gets an empty method name, and the caller's name goes into the cancel slot, which the
		// character button's handler calls through onPressCancel.
		ShowPopup(Localization.Localize("ERROR14"), cancelButton.transform.localPosition.x, false, eventReceiver, string.Empty, okMethodName);
		characterButton.SetActive(true);
	}

	public void ShowInventoryError(GameObject eventReceiver = null, string okMethodName = "MoveToManage")
	{
		ShowPopup(Localization.Localize("ERROR22"), cancelButton.transform.localPosition.x, false, eventReceiver, string.Empty, okMethodName);
		characterButton.SetActive(true);
	}

	public void ShowPvpError(GameObject eventReceiver = null, string okMethodName = "MoveToPvp")
	{
		// Newbies get a plain OK box with no receiver, so no move to the PvP screen happens.
		if (UnlockManager.isOnlyPVPNewbie())
		{
			ShowOk(Localization.Localize("ERROR41"));
			return;
		}
		ShowPopup(Localization.Localize("ERROR41"), cancelButton.transform.localPosition.x, false, eventReceiver, string.Empty, okMethodName);
		pvpButton.SetActive(true);
	}

	public void ShowMessageError()
	{
		ShowPopup(Localization.Localize("ERROR13"), cancelButton.transform.localPosition.x, false, null, string.Empty);
		messageButton.SetActive(true);
	}

	public void ShowSurvivorEvent(GameObject eventReceiver, string okMethodName, string cancelMethodName)
	{
		// The two names are stored crosswise: OK sends cancelMethodName, while the cancel path,
		// including the back key, sends okMethodName.
		ShowPopup(Localization.Localize("LOBBY30"), cancelButton.transform.localPosition.x, false, eventReceiver, cancelMethodName, okMethodName);
		survivorButton.SetActive(true);
	}

	public void ShowTimer(string format, int remainTime, GameObject eventReceiver = null, string methodName = "")
	{
		// Checked here as well as in ShowPopup; otherwise an already visible box would keep its
		// content, yet formatText_ would change and a second countdown would start on it.
		if (rootCamera.gameObject.activeSelf)
		{
			return;
		}
		// The label starts empty, and TimerRoutine fills it on its first frame using formatText_.
		ShowPopup(string.Empty, 0f, false, eventReceiver, methodName);
		formatText_ = format;
		UIButton component = okButton.GetComponent<UIButton>();
		if (null != component)
		{
			// OK stays disabled until the countdown ends, or until Hide re-enables it.
			component.isEnabled = false;
		}
		StartCoroutine(TimerRoutine(remainTime));
	}

	private IEnumerator TimerRoutine(int remainTime)
	{
		float initTime = Time.realtimeSinceStartup;
		// Remaining seconds equal remainTime minus whole real seconds elapsed, unaffected by
		// Time.timeScale. With remainTime 3, the label shows 3 during the first second and 0
		// during the fourth, and the loop exits at -1.
		for (int realRemainTime = remainTime; realRemainTime >= 0; realRemainTime = remainTime - (int)(Time.realtimeSinceStartup - initTime))
		{
			SetLabel(string.Format(formatText_, TimerManager.GetKoreanTimeString(realRemainTime)));
			yield return null;
		}
		// After the countdown the label shows "-" in place of a time, and OK becomes pressable.
		SetLabel(string.Format(formatText_, "-"));
		UIButton button = okButton.GetComponent<UIButton>();
		if (null != button)
		{
			button.isEnabled = true;
		}
	}

	public void Hide()
	{
		if (rootCamera.gameObject.activeSelf)
		{
			EnableCollision(true);
			rootCamera.gameObject.SetActive(false);
			// Stops a running countdown so it cannot rewrite the label or re-enable OK after the
			// box is hidden.
			StopAllCoroutines();
			UIButton button = okButton.GetComponent<UIButton>();
			if (null != button)
			{
				button.isEnabled = true;
			}
		}
	}

	private void SetLabel(string msg)
	{
		msgLabel.text = msg;
	}

	private void EnableCollision(bool enable)
	{
		if (!enable)
		{
			cameraList_.Clear();
			UICamera[] array = UnityEngine.Object.FindObjectsOfType(typeof(UICamera)) as UICamera[];
			foreach (UICamera uICamera in array)
			{
				// Skips the popup's own camera and destroyed cameras, and only records cameras
				// whose collision was on, so restoring never turns on one that started off.
				if (!(uICamera == rootCamera) && !(uICamera == null) && uICamera.IsCollisionEnabled())
				{
					uICamera.EnableCollision(false);
					cameraList_.Add(uICamera);
				}
			}
			return;
		}
		foreach (UICamera cameraList in cameraList_)
		{
			cameraList.EnableCollision(true);
		}
	}

	private void onPressOk()
	{
		// Hiding before the callback lets the callback open a new popup, because ShowPopup ignores
		// requests while the root camera is active.
		Hide();
		// If ProcessMethod returns true, the receiver is not messaged. If it returns false,
		// including for empty or unknown names, the receiver gets the same name through
		// SendMessage, with no error when nothing handles it.
		if (!ProcessMethod(okMethodName_) && null != eventReceiver_)
		{
			eventReceiver_.SendMessage(okMethodName_, SendMessageOptions.DontRequireReceiver);
		}
	}

	private void onPressCancel()
	{
		Hide();
		if (!ProcessMethod(cancelMethodName_) && null != eventReceiver_)
		{
			eventReceiver_.SendMessage(cancelMethodName_, SendMessageOptions.DontRequireReceiver);
		}
	}

	private void onPressCharacter()
	{
		// The character, message and PvP buttons all reuse the cancel path, so they trigger
		// whatever name sits in cancelMethodName_.
		onPressCancel();
	}

	private void onPressMessage()
	{
		onPressCancel();
	}

	private void onPressPvp()
	{
		onPressCancel();
	}

	private bool ProcessMethod(string methodName)
	{
		// Returns true only for the title and the three shop cases. MoveToManage, MoveToPvp, Quit
		// and OpenMarket act here and still return false, so the receiver is also messaged.
		if ("LoadTitle" == methodName)
		{
			LevelLoaderUtil.LoadTitleLevel();
			return true;
		}
		if ("MoveToCoinShop" == methodName)
		{
			LobbySceneBase.instance.SwitchScene(LobbyScene.Shop);
			CustomEventObj customEventObj = new CustomEventObj(CustomEventObj.UI_OPEN_SHOP);
			customEventObj.arguments.Add("param", SHOP_TAB.COIN);
			SingletonMono<EventManager>.Instance.dispatchEvent(customEventObj);
			return true;
		}
		if ("MoveToKeyShop" == methodName)
		{
			LobbySceneBase.instance.SwitchScene(LobbyScene.Shop);
			CustomEventObj customEventObj2 = new CustomEventObj(CustomEventObj.UI_OPEN_SHOP);
			customEventObj2.arguments.Add("param", SHOP_TAB.KEY);
			SingletonMono<EventManager>.Instance.dispatchEvent(customEventObj2);
			return true;
		}
		if ("MoveToCashShop" == methodName)
		{
			LobbySceneBase.instance.SwitchScene(LobbyScene.Shop);
			CustomEventObj customEventObj3 = new CustomEventObj(CustomEventObj.UI_OPEN_SHOP);
			customEventObj3.arguments.Add("param", SHOP_TAB.CASH);
			SingletonMono<EventManager>.Instance.dispatchEvent(customEventObj3);
			return true;
		}
		if ("MoveToManage" == methodName)
		{
			LobbySceneBase.instance.SwitchScene(LobbyScene.Manage);
			return false;
		}
		if ("MoveToPvp" == methodName)
		{
			// Switches scene only when a lobby exists, yet the game-mode event is always
			// dispatched.
			if (null != LobbySceneBase.instance)
			{
				LobbySceneBase.instance.SwitchScene(LobbyScene.Games);
			}
			CustomEventObj customEventObj4 = new CustomEventObj(CustomEventObj.UI_GAME_MODE);
			FriendManager.instance.b_newbiePvp = false;
			customEventObj4.arguments.Add("param", GAME_MODE.PVP);
			SingletonMono<EventManager>.Instance.dispatchEvent(customEventObj4);
			return false;
		}
		if ("Quit" == methodName)
		{
			Plugins.common.Quit();
			return false;
		}
		if ("OpenMarket" == methodName)
		{
			Plugins.common.OpenMarket();
			Plugins.common.Quit();
			return false;
		}
		return false;
	}

	private void Update()
	{
		// The back key acts like the cancel button, running cancelMethodName_ through the same
		// path.
		if (CommonUtil.IsBackKeyPressed(base.gameObject))
		{
			onPressCancel();
		}
	}
}
