/*
 * Runs a multi-step popup that links this device to another through a temporary key issued and
 * checked by the server. Each step is a GameObject, and mStepStack holds the steps shown so far
 * with the visible one on top, so handlers push and show the next step while Prev pops back. The
 * send path requests a key and counts down limitTimeSecond in a coroutine, and leaving that step
 * stores the time so returning can resume the same key. The get path submits a typed key and, on
 * success, locks the popup on its final step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class LinkDevicePopup : MonoBehaviour {
	
	public UILabel uiLabelTempKey;
	public UILabel uiLabelTempKeyLimitTime;

	public UILabel uiLabelSycPlatformDescription;
	public UILabel uiLabelCurrentPlatform;
	public UILabel uiLabelOtherPlatform;

	public UIInput uiInputTempkey;

	public GameObject parent; //싱크 윈도우 팝업

	public UILabel uiLabelGameCenterLoginInduce;
	public GameObject gameCenterLoginInduce;

	public GameObject startStep;
	public GameObject linkDeviceSync;

	public GameObject sendStep1;
	public GameObject sendStep2;

	public GameObject getStep1;
	public GameObject getStep2;
	
	public UIButton uiButtonPrev;
	public UIButton uiButtonClose;

	/// <summary>
	/// Filled in Awake so that Init can hide every send and get step in a loop.
	/// </summary>
	private GameObject[] mSendStepObjects;
	private GameObject[] mGetStepObjects;
	/// <summary>
	/// The top entry is the visible step. Init leaves the stack empty while the sign-in prompt
	/// shows, and otherwise puts the start step at the bottom.
	/// </summary>
	private Stack<GameObject> mStepStack;
		
	/// <summary>
	/// Seconds left on the current key. The coroutine lowers it once a second, and
	/// OnSendOtherPlatform subtracts the time spent away from the key step.
	/// </summary>
	public int limitTimeSecond = 120;
	private string mTempKey = string.Empty;

	private bool mTempKeyLimitTimeStart = false;
	private float mStartCountTime = 0;

	// Use this for initialization
	void Awake () {
		mSendStepObjects = new GameObject[2];
		mSendStepObjects[0] = sendStep1;
		mSendStepObjects[1] = sendStep2;
		
		mGetStepObjects = new GameObject[2];
		mGetStepObjects[0] = getStep1;
		mGetStepObjects[1] = getStep2;

		mStepStack = new Stack<GameObject>();
 	}

	/// <summary>
	/// Runs on every enable: it clears the stack, disables Prev and hides all steps. If the
	/// game-center sign-in check fails, only the sign-in prompt is shown and the stack stays empty.
	/// </summary>
	private void Init()
	{
		mStepStack.Clear();
		
		uiButtonPrev.isEnabled = false;
		uiButtonClose.isEnabled = true;
		
		startStep.SetActive(false);
		linkDeviceSync.SetActive(false);
		
		for (int i = 0; i < mSendStepObjects.Length; ++i)
		{
			mSendStepObjects[i].SetActive(false);
		}
		
		for (int i = 0; i < mGetStepObjects.Length; ++i)
		{
			mGetStepObjects[i].SetActive(false);
		}
		if(Plugins.GameCenter.IsAuthenticated() == false)
		{
			gameCenterLoginInduce.SetActive(true);
			if(Application.platform == RuntimePlatform.Android)
			{
				uiLabelGameCenterLoginInduce.text = Localization.LocalizeStatic("ACCOUNT6");
			}
			else if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
				uiLabelGameCenterLoginInduce.text = Localization.LocalizeStatic("ACCOUNT5");
			}
			return;
		}
		
		gameCenterLoginInduce.SetActive(false);
		
		mStepStack.Push(startStep);
		startStep.SetActive(true);
	}

	void OnEnable()
	{
		Init();
	}
	
	void OnDisable()
	{
		
	}
	
	//Clciked

	void OnClickSendStepStart()
	{
		mStepStack.Push(sendStep1);
		startStep.SetActive(false);
		sendStep1.SetActive(true);
		
		// On platforms other than Android and iPhone, both labels keep their previous text.
		if(Application.platform == RuntimePlatform.Android)
		{
			uiLabelCurrentPlatform.text = Localization.LocalizeStatic("ACCOUNT9");
			uiLabelOtherPlatform.text = Localization.LocalizeStatic("ACCOUNT8");
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			uiLabelCurrentPlatform.text = Localization.LocalizeStatic("ACCOUNT7");
			uiLabelOtherPlatform.text = Localization.LocalizeStatic("ACCOUNT10");
		}
		
		uiButtonPrev.isEnabled = true;
	}
	
	void OnClickGetStep()
	{
		mStepStack.Push(getStep1);
		startStep.SetActive(false);
		getStep1.SetActive(true);
		uiButtonPrev.isEnabled = true;
	}
	
	void OnSendOtherPlatform()
	{
		mStepStack.Peek().SetActive(false);
		
		mStepStack.Push(sendStep2);
		sendStep2.SetActive(true);

		// mStartCountTime is nonzero only after leaving the key step via Prev or Cancel; zero
		// or an empty mTempKey means no key is pending.
		if (mStartCountTime > 0.0f && mTempKey != string.Empty)
		{
			// Example: the countdown had gone from 120 to 90, Prev was pressed at Time.time 100
			// and the user returns at 130, so 90 - 30 = 60 seconds remain and the same key is
			// shown again.
			limitTimeSecond -= (int)(Time.time - mStartCountTime);
			if (limitTimeSecond > 0)
			{
				uiLabelTempKey.text = mTempKey;
				mTempKeyLimitTimeStart = true;
				StartCoroutine("UpdateTempKeyLimitTime");
			}
			else
			{
				// The paused key has run out, so the limit goes back to 120 and a fresh key is
				// requested.
				limitTimeSecond = 120;
				mTempKey = string.Empty;
				LinkDeviceByTempKeyChange();
				uiLabelTempKeyLimitTime.text = TimerManager.GetTimeString(limitTimeSecond);
			}
		}
		else
		{
			// No key is pending, so a new one is requested. The countdown starts only when the
			// reply arrives.
			mTempKey = string.Empty;
			LinkDeviceByTempKeyChange();
			uiLabelTempKeyLimitTime.text = TimerManager.GetTimeString(limitTimeSecond);			
		}
	}
	
	void OnSendCurrentPlatform()
	{
		mStepStack.Peek().SetActive(false);

		mStepStack.Push(linkDeviceSync);
		linkDeviceSync.SetActive(true);
		
		if(Application.platform == RuntimePlatform.Android)
		{
			uiLabelSycPlatformDescription.text = Localization.LocalizeStatic("ACCOUNT23");
		}
		else
		{
			uiLabelSycPlatformDescription.text = Localization.LocalizeStatic("ACCOUNT16");
		}
	}

	/// <summary>
	/// Shows the time, waits a second, then decrements. At zero it clears the flag and
	/// mStartCountTime, so the loop ends after one more wait and decrement.
	/// </summary>
	IEnumerator UpdateTempKeyLimitTime()
	{
		while (mTempKeyLimitTimeStart)
		{
			if (limitTimeSecond <= 0)
			{
				mStartCountTime = 0;
				mTempKeyLimitTimeStart = false;
			}
			
			uiLabelTempKeyLimitTime.text = TimerManager.GetTimeString(limitTimeSecond);
			
			yield return new WaitForSeconds(1);

			limitTimeSecond--;
		}
	}

	void OnClickPrev()
	{
		// Leaving the key step stores the time and stops the countdown so the key can be resumed.
		// Stopping by name works because the coroutine was started by name.
		if (mStepStack.Peek() == sendStep2)
		{
			mStartCountTime = Time.time;
			mTempKeyLimitTimeStart = false;
			StopCoroutine("UpdateTempKeyLimitTime");
		}
		
		// Needs at least two entries. Prev is enabled only after a step has been pushed above the
		// start step.
		mStepStack.Pop().SetActive(false);		
		mStepStack.Peek().SetActive(true);

		// singlestep
		if (mStepStack.Count <= 1)
		{			
			uiButtonPrev.isEnabled = false;
		}
		
	}
	
	void OnClickCancel()
	{
		// The count check covers the sign-in prompt case, where the stack is empty and Peek would
		// throw.
		if (mStepStack.Count > 0 && mStepStack.Peek() == sendStep2)
		{
			mStartCountTime = Time.time;
			mTempKeyLimitTimeStart = false;
			StopCoroutine("UpdateTempKeyLimitTime");
		}

		parent.SetActive(false);
		
	}
		
	void OnClickGetLinkDevice()
	{
		LinkDeviceByTempKeyCertification(uiInputTempkey.text);
	}
	
	public void LinkDeviceByTempKeyChange()
	{
		StringBuilder sb = new StringBuilder();
		
		// cmd_type=1 asks for a new key. The reply goes by name to the success or Failed method on
		// this object.
		sb.Append("linkdevicebytempkey?cmd_type=1");
		
		WWWUtil.instance.Get(sb.ToString(), gameObject, "OnLinkDeviceByTempKeyChange", "OnLinkDeviceByTempKeyChangeFailed", true, false);
	}

	void OnLinkDeviceByTempKeyChange(string text)
	{
		LinkDeviceByTempKeyData data = new LinkDeviceByTempKeyData(new JSONObject(text));
		if (data.error == 0) // success
		{
			Debug.Log("OnLinkDeviceByTempKey success = " + data.temp_key);
			mTempKey = data.temp_key;
			uiLabelTempKey.text = mTempKey;
			mTempKeyLimitTimeStart = true;
			StartCoroutine("UpdateTempKeyLimitTime");
		}
		else
		{
			Debug.Log("OnLinkDeviceByTempKey error = " + data.reason);
			PopupUI.instance.ShowOk(Localization.Localize("ERROR21"), null, string.Empty);
		}
	}
	
	void OnLinkDeviceByTempKeyChangeFailed(string error)
	{
		PopupUI.instance.ShowOk(Localization.Localize("ERROR21"), null, string.Empty);
	}
	
	//싱크윈도우
	public void LinkDeviceByTempKeyCertification(string tempKey)
	{
		StringBuilder sb = new StringBuilder();		

		// cmd_type=2 submits the typed key together with this device's uuid.
		sb.Append("linkdevicebytempkey?cmd_type=2");
		sb.Append("&temp_key=");
		sb.Append(tempKey);
		sb.Append("&cn=");
		sb.Append(Plugins.common.uuid);
		
		WWWUtil.instance.Get(sb.ToString(), gameObject, "OnLinkDeviceByTempKeyCertification", "OnLinkDeviceByTempKeyCertificationFail", true, false);
	}
	
	void OnLinkDeviceByTempKeyCertificationFail(string error)
	{
		//싱크 윈도우
		Debug.Log("OnLinkDeviceByTempKeyCertificationFail  = " + error);
		
		// Two known error strings get their own messages, with this object as the popup target.
		// Any other error shows the generic message with no target.
		if (error == "temp-key-not-found")
		{
			PopupUI.instance.ShowOk(Localization.LocalizeStatic("ACCOUNT27"), gameObject, string.Empty);
		}
		else 
		{
			if(error == "temp-key-is-empty")
			{
				PopupUI.instance.ShowOk(Localization.LocalizeStatic("ACCOUNT38"), gameObject, string.Empty);
			}
			else
			{
				PopupUI.instance.ShowOk(Localization.Localize("ERROR21"), null, string.Empty);
			}
			
		}
	}
	
	void OnLinkDeviceByTempKeyCertification(string text)
	{
		LinkDeviceByTempKeyData data = new LinkDeviceByTempKeyData(new JSONObject(text));
		if (data.error == 0) // success
		{
			Debug.Log("OnLinkDeviceByTempKeyCertification success = " + data.openid);
			// The final get step is pushed and both Prev and Close are disabled, which also blocks
			// the back key in Update.
			mStepStack.Peek().SetActive(false);
			mStepStack.Push(getStep2);
			getStep2.SetActive(true);
			
			uiButtonPrev.isEnabled = false;
			uiButtonClose.isEnabled = false;
		}
	}
	
	void OnLinkDeviceSuccess()
	{
		LevelLoaderUtil.LoadTitleLevel();
	}
		

	// Update is called once per frame
	void Update () {
		// Back key acts as Prev while there is a step to return to, and closes the popup
		// otherwise while Close is enabled.
		if (CommonUtil.IsBackKeyPressed(gameObject))
		{
			if (uiButtonPrev.isEnabled)
			{
				OnClickPrev();
			}
			else if (uiButtonClose.isEnabled)
			{	
				OnClickCancel();
			}
		}
	}
}



/// <summary>
/// Wraps a linkdevicebytempkey reply: err and reason are at the top level, and temp_key and openid
/// are under detail.
/// </summary>
public class LinkDeviceByTempKeyData : JSONData
{
	public LinkDeviceByTempKeyData(JSONObject data)
	{
		jsonData = data;
	}
	
	public int error
	{
		get
		{
			return jsonData.GetInt ("err");
		}
	}
	
	public string reason
	{
		get
		{
			return jsonData.GetString("reason");
		}
	}
	
	public string temp_key
	{
		get
		{
			return jsonData.GetJSONObject("detail").GetString("temp_key");
		}
	}
	
	public string openid
	{
		get
		{
			return jsonData.GetJSONObject("detail").GetString("openid");
		}
	}
}
