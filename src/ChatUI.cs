/*
 * Central chat controller that survives scene loads and is reached through the static instance,
 * which Install creates once from a prefab. The static methods do nothing until Install has run.
 * Showing the list or the hero detail view turns off collision on every other UICamera and
 * records, for each target camera, which ones it turned off, so hiding restores exactly those.
 * Outgoing CO messages go through a ban-word filter loaded at install time. The hero detail view
 * is created when first needed and destroyed when hidden.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ChatUI : MonoBehaviour
{
	public static ChatUI instance;
	public UICamera rootCamera;
	public UICamera characterInfoCamera;
	public UIPanel inputPanel;
	public UIPanel listPanel;
	public ChatPreview chatPreview;
	private List<UICamera> cameraList_ = new List<UICamera>();
	/// <summary>
	/// Maps each target camera to the cameras that showing it turned off; an entry lasts from
	/// disabling until the matching enable.
	/// </summary>
	private Dictionary<UICamera, List<UICamera>> disabledCameras_ = new Dictionary<UICamera, List<UICamera>>();
	private List<string> banWordList_ = new List<string>();

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	void OnDestroy()
	{
		instance = null;
	}

	public static void Install()
	{
		if (null != instance)
			return;

		GameObject obj = AssetBundleLoader.Load( "ui/ChatUI.prefab", typeof(GameObject)) as GameObject;
		GameObject _object = Instantiate( obj) as GameObject;
		instance = _object.GetComponent<ChatUI>();

		// Hiding here finds no record for rootCamera, so no camera is touched.
		ShowList( false);
		instance.LoadBanWords ();
	}

	public static void Show(bool bShow)
	{
		if (null == ChatUI.instance)
			return;

		instance.gameObject.SetActive( bShow);
		if( !bShow)
			ShowList( false);
	}

	public static void ShowList(bool bShow)
	{
		if (null == ChatUI.instance)
			return;

		instance.ShowUI( bShow);
	}

	public static void ShowPreview(bool bShow)
	{
		if (null == ChatUI.instance)
			return;

		instance.chatPreview.Show (bShow);
	}

	public static void SendChat(string msg_type, string msg)
	{
		if (null == ChatUI.instance)
			return;

		if (msg_type == "CO") {
			msg = instance.Filter (msg);
		}

		instance.GetComponent<ChatClient>().SendChat(msg_type, msg);
	}

	public static void ShowCharacterInfo(int character)
	{
		if (null == ChatUI.instance)
			return;

		ChatUI.instance.ShowCharacterInfoUI (character, 0);
	}

	public void ShowCharacterInfoUI(int character, int enchant_lv)
	{
		// The prefab is loaded only when no detail view exists; HideCharacterInfo destroys it and
		// clears this reference, so the next call loads it again.
		if (null == ChatUI.instance.characterInfoCamera) {
			GameObject obj = AssetBundleLoader.Load( "ui/ChatCharacterInfo.prefab", typeof(GameObject)) as GameObject;
			GameObject _object = Instantiate( obj) as GameObject;
			_object.transform.parent = this.transform;
			_object.transform.localPosition = Vector3.zero;
			_object.transform.localScale = Vector3.one;
			ChatUI.instance.characterInfoCamera = _object.GetComponent<UICamera>();
		}

		EnableCollision (false, ChatUI.instance.characterInfoCamera);

		CharacterData data = new CharacterData();
		data.character = character;
		data.enchant_lv = enchant_lv;
		// Heroes opened from chat are shown at their maximum level with the given enchant level,
		// which is 0 from ShowCharacterInfo.
		data.level = CharacterDataManager.GetMaxLevel (data.character); 
		ChatCharacterInfo characterInfo = ChatUI.instance.characterInfoCamera.GetComponent<ChatCharacterInfo>();
		characterInfo.gameObject.SetActive (true);
		characterInfo.data = data;
		// UpdateUI is sent after data is assigned, so the view reads the new hero.
		characterInfo.SendMessage ("UpdateUI");
	}

	public void HideCharacterInfo()
	{
		if (null != ChatUI.instance.characterInfoCamera) {
			// Collision is restored before the camera is destroyed, because the record is keyed by
			// that camera.
			EnableCollision (true, ChatUI.instance.characterInfoCamera);
			DestroyObject( ChatUI.instance.characterInfoCamera.gameObject);
			ChatUI.instance.characterInfoCamera = null;
			Resources.UnloadUnusedAssets ();
		}
	}

	/// <summary>
	/// Disabling records only the cameras it actually switched off, so enabling restores those and
	/// leaves the rest alone. Each target camera keeps its own record.
	/// </summary>
	private void EnableCollision(bool enable, UICamera targetCamera)
	{
		if (!enable) {
			cameraList_.Clear();
			UICamera[] cameraArray = FindObjectsOfType(typeof(UICamera)) as UICamera[];
			
			foreach (UICamera cam in cameraArray) {
				if (cam == targetCamera)
					continue;
				
				if (cam.IsCollisionEnabled()) {
					cam.EnableCollision( false);
					cameraList_.Add(cam);
				}
			}
			List<UICamera> recorded;
			// Disabling again for the same target adds to its record instead of replacing it.
			if (disabledCameras_.TryGetValue(targetCamera, out recorded))
				recorded.AddRange(cameraList_);
			else
				disabledCameras_[targetCamera] = new List<UICamera>(cameraList_);
		}
		else {
			List<UICamera> recorded;
			if (!disabledCameras_.TryGetValue(targetCamera, out recorded))
				return;
			disabledCameras_.Remove(targetCamera);
			foreach (UICamera cam in recorded) {
				if (null != cam)
					cam.EnableCollision( true);
			}
		}
	}

	private void LoadBanWords()
	{
		TextAsset textAsset = AssetBundleLoader.Load( "text_lo/TB_M_BAN_WORD.txt", typeof(TextAsset)) as TextAsset;
		if (textAsset == null)
			return;

		// Values carry over between JSON objects, so an object missing word or type reuses the
		// previous one's value; only words of type 1 are kept.
		int _type = 0;
		string _word = null;

		LitJson.JsonReader reader = new LitJson.JsonReader(textAsset.text);
		while (reader.Read()) {
			if (JsonUtil.IsObjectEndToken(reader)) {
				if (_type == 1) {
					banWordList_.Add(_word);
				}
			}
			else if (JsonUtil.IsPropertyToken(reader)) {
				if (JsonUtil.IsPropertyName(reader, "word")) {
					_word = JsonUtil.GetValue(reader);
				}
				else if (JsonUtil.IsPropertyName(reader, "type")) {
					_type = JsonUtil.GetValueInt(reader);
				}
			}
		}
	}

	private string Filter(string msg)
	{
		foreach (string banWord in banWordList_) {
			int _start = 0;
			while (true) {
				// Matching ignores case, and the replacement has the same length, so the next
				// search starts right after it; ban word bad turns "Bad bad" into "BXX bXX".
				int _index = msg.IndexOf( banWord, _start, StringComparison.OrdinalIgnoreCase);
				if (_index >= 0) {
					string _word = msg.Substring( _index, banWord.Length);
					msg = msg.Remove( _index, banWord.Length);
					
					msg = msg.Insert( _index, GetReplaceWord( _word));
					_start = _index + banWord.Length;
				}
				else {
					break;
				}
			}
		}
		return msg;
	}

	private string GetReplaceWord(string banWord)
	{
		// 첫글자는 그대로.
		
		string _word;
		
		// Every character after the first becomes X, so a four-letter word keeps its first letter
		// followed by XXX.
		int replaceLength = banWord.Length - 1;
		
		_word = banWord.Substring (0, 1);
		while (replaceLength-- > 0) {
			_word += "X";
		}
		
		return _word;
	}

	public void ShowUI(bool bShow)
	{	
		rootCamera.gameObject.SetActive( bShow);
		// Showing the list turns off collision on the other cameras; hiding restores the ones
		// recorded for rootCamera.
		EnableCollision (!bShow, rootCamera);
	}

	void OnClose()
	{
		ShowUI( false);
	}

	void Update()
	{
		if (rootCamera.gameObject.activeSelf) {
			if (CommonUtil.IsBackKeyPressed( rootCamera.gameObject)) {
				OnClose();
			}
		}
	}

	public static bool IsListVisible()
	{
		if (null == ChatUI.instance)
			return false;

		return ChatUI.instance.rootCamera.gameObject.activeSelf;
	}

	public int channel
	{
		get {
			return GetComponent<ChatClient>().CurChannelIndex;
		}
	}
}
