/*
 * Lazily created singleton popup that presents rewards in one of three ways: a single icon with
 * text, a grid of reward slots, or an animated roll of icons that ends on the won equipment or
 * character. The static Show* entry points choose an icon path and localized text, then pass them
 * to Show. Show activates the popup, blocks input on other UICameras and remembers a listener and
 * a method name. Equipment lists are queued in itemList_ and shown one per close. OnClose restores
 * input, shows the next queued item or destroys the popup, then notifies the listener through
 * SendMessage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class RewardItemUI : MonoBehaviour
{
	/// <summary>
	/// Backing field for the instance property. OnDestroy and OnClose clear it, so the next access
	/// builds a fresh popup from the prefab.
	/// </summary>
	private static RewardItemUI instance_ = null;
	
	/// <summary>
	/// The popup's own camera. EnableCollision skips it, so the popup stays clickable while other
	/// UI is blocked.
	/// </summary>
	public UICamera rootCamera;
	public UILabel titleLabel;
	public UILabel countLabel;
	public UILabel descLabel;
	public UITexture iconTexture;
	public UIButton closeButton;
	public GameObject shareObject;

	public GameObject prefab;
	public UIGrid grid;
	
	/// <summary>
	/// Cameras whose collision this popup turned off. OnClose re-enables exactly these and no
	/// others.
	/// </summary>
	private List<UICamera> cameraList_ = new List<UICamera>();
	private GameObject eventListener_ = null;
	private string methodName_ = null;
	/// <summary>
	/// Equipment ids still waiting to be shown. Each close pops one from the front.
	/// </summary>
	private List<int> itemList_ = new List<int>();
	private bool isGacha_ = false;
	private string chatMsgType_ = null;
	
	/// <summary>
	/// Set by ShowEquipmentCharacterGacha and read later by EventGachaRoutine inside the coroutine.
	/// </summary>
	private int boxId_;
	private int item_id_;
	private REWARD_TYPE rewardType_;
	private void OnDestroy() 
	{
		instance_ = null;
	}
	
	/// <summary>
	/// Loads the icon and its alpha companion from asset bundles, appending .png when it is absent;
	/// for example, ui/shopItem/img_gold_1 becomes ui/shopItem/img_gold_1.png.
	/// </summary>
	public static void Show(string title, string icon, string msg, GameObject eventListener = null, string methodName = "", string desc = "", float scale = 1.0f)
	{
		string iconPath = icon;
		if(iconPath.Contains(".png") == false)
		{
			iconPath += ".png";
		}
		
		Texture texture = AssetBundleLoader.Load(iconPath, typeof(Texture)) as Texture;
		Texture alphaTexture = AssetBundleLoader.Load(CommonUtil.GetAlphaTexturePath(iconPath), typeof(Texture)) as Texture;
		
		Show(title, texture, alphaTexture, msg, eventListener, methodName, desc, scale);
	}
	
	public static void Show(string title, Texture texture, Texture alphaTexture, string msg, GameObject eventListener = null, string methodName = "", string desc = "", float scale = 1.0f)
	{
		// This runs on every Show. Cameras that are already disabled fail the IsCollisionEnabled
		// check, so repeated calls never record a camera twice.
		instance.gameObject.SetActive(true);
		instance.EnableCollision(false);
		
		instance.countLabel.text = msg;
		instance.titleLabel.text = title;
		instance.descLabel.text = desc;
		
		CommonUtil.SetExtendTexture(instance.iconTexture, texture, alphaTexture);
		instance.iconTexture.alpha = 1.0f;
		
		// The icon is sized to the texture's pixel size times scale; for example, a 64x64 texture
		// at 1.5 becomes 96x96. A null texture keeps the previous scale.
		if(null != texture)
		{
			instance.iconTexture.transform.localScale = new Vector3(texture.width * scale, texture.height * scale, 1.0f);
		}
		
		// Removes slots left over from an earlier ShowList, so only the single icon shows.
		instance.ClearItemSlots();

		instance.eventListener_ = eventListener;
		instance.methodName_ = methodName;
		
		// Hides the share object and shows the close button. ShowEquipmentPopup may switch this
		// afterwards.
		ShowShareButton(false);
	}
	
	private static void ShowShareButton(bool bShow)
	{
		instance.closeButton.gameObject.SetActive(!bShow);
		instance.shareObject.SetActive(bShow);
	}
	
	public static void ShowCoin(int count, string title, GameObject eventListener = null, string methodName = "")
	{	
		// The count passes through GetNumFromLanguage before it is placed into the localized
		// REWARD2 format.
		string msg = string.Format(Localization.Localize("REWARD2"), CommonUtil.GetNumFromLanguage(count));
		AudioManager.PlaySFX("event_cash");
		Show(title, "ui/shopItem/img_gold_1", msg, eventListener, methodName, string.Empty);
		
		// Reports the coin gain to the game center plugin with arguments 1 and the count.
		Plugins.GameCenter.ReportEvent(1, count);
	}
	
	public static void ShowLife(int count, string title, GameObject eventListener = null, string methodName = "")
	{
		string msg = string.Format(Localization.Localize("REWARD5"), count);
		
		Show(title, "ui/shopItem/img_key_1", msg, eventListener, methodName, string.Empty);
	}
	
	public static void ShowCash(int count, string title, GameObject eventListener = null, string methodName = "")
	{
		string msg = string.Format(Localization.Localize("REWARD4"), count);
		
		Show(title, "ui/shopItem/img_crystal_1", msg, eventListener, methodName, string.Empty);
	}
	
	public static void ShowHalloweenChar(string title, GameObject eventListener = null, string methodName = "")
	{
		string msg = Localization.Localize("REWARD11");
		
		Show(title, "ui/character/2005", msg, eventListener, methodName, string.Empty);
	}
	
	public static void ShowHalloweenBox(string title, GameObject eventListener = null, string methodName = "")
	{
		string msg = Localization.Localize("REWARD10");
		Show(title, "ui/rewardItem/icon_10", msg, eventListener, methodName, string.Empty);
	}
	
	public static void ShowChristmasChar(string title, GameObject eventListener = null, string methodName = "")
	{
		string msg = Localization.Localize("REWARD13");
		
		Show(title, "ui/character/2014", msg, eventListener, methodName, string.Empty);
	}
	
	public static void ShowChristmasBox(string title, GameObject eventListener = null, string methodName = "")
	{
		string msg = Localization.Localize("REWARD12");
		Show(title, "ui/rewardItem/icon_12", msg, eventListener, methodName, string.Empty);
	}
	
	/// <summary>
	/// A zero count shows only the reward name from REWARDNAME plus the type's numeric value. Any
	/// other count is formatted into REWARD plus that value.
	/// </summary>
	public static void ShowItemId(REWARD_TYPE type, int count, string title, GameObject eventListener = null, string methodName = "")
	{				
		string msg = string.Empty;
		
		if(count == 0)
		{
			msg = Localization.Localize("REWARDNAME" + (int)type);
		}
		else
		{
			msg = string.Format(Localization.Localize("REWARD" + (int)type), count);
		}
		Show(title, instance.GetImgName(type), msg, eventListener, methodName, Localization.Localize("REWARDDESC10"), instance.GetImgScale(type));
		
		// Also marks one unread message and broadcasts UI_MSG_NEW_UPDATE so that other UI can
		// refresh.
		FriendManager.instance.SetUnreadMessage(1);
		SingletonMono<EventManager>.Instance.dispatchEvent(new CustomEventObj(CustomEventObj.UI_MSG_NEW_UPDATE));
	}
	
	/// <summary>
	/// The four currency types use shop icons. Every other type maps to ui/rewardItem/icon_
	/// followed by its numeric value.
	/// </summary>
	private string GetImgName(REWARD_TYPE type)
	{
		switch (type)
		{
		case REWARD_TYPE.COIN:
			return "ui/shopItem/img_gold_1";
			
		case REWARD_TYPE.CASH:
			return "ui/shopItem/img_crystal_1";
			
		case REWARD_TYPE.KEY:
			return "ui/shopItem/img_key_1";
			
		case REWARD_TYPE.FRIENDPOINT:
			return "ui/shopItem/img_heart_1";

		default:
			return "ui/rewardItem/icon_" + (int)type;
			
		}
	}
	
	/// <summary>
	/// Currency icons show at their pixel size, while all other reward icons are enlarged by half.
	/// </summary>
	private float GetImgScale(REWARD_TYPE type)
	{
		switch (type)
		{
		case REWARD_TYPE.COIN:
		case REWARD_TYPE.CASH:
		case REWARD_TYPE.KEY:
		case REWARD_TYPE.FRIENDPOINT:
			return 1.0f;
			
		default:
			return 1.5f;
		}
	}
	
	/// <summary>
	/// Shows one equipment reward. An unknown id shows nothing, but the lottery sound still plays.
	/// </summary>
	private void ShowEquipmentPopup(int item_id, string title, UnityEngine.GameObject eventListener, string methodName)
	{	
		EquipData data = EquipDataManager.GetEquipData(item_id);
		if (null != data)
		{
			string msg = string.Format(Localization.Localize("REWARD3"), data.grade, data.name);
			Show(title, data.iconpath, msg, eventListener, methodName, string.Empty);
			
			// Enlarges the icon 1.3 times after Show has sized it from the texture.
			Vector3 scale = instance.iconTexture.transform.localScale;
			scale.x *= 1.3f;
			scale.y *= 1.3f;
			instance.iconTexture.transform.localScale = scale;
			
			if(IsSharable(data.grade))
			{
				ChatUI.SendChat("EQURWD", data.id.ToString());
				
				VibrationManager.Vibrate();
				ShowShareButton(true);
			}
			else
			{
				ShowShareButton(false);
			}

			// Remembered so that onShare can look up the same item later.
			item_id_ = item_id;
		}
		
		AudioManager.PlaySFX("item_lottery");
		
	}
	
	private bool IsSharable(int grade)
	{
		return false;
	}
	
	private void onShare(ShareHandler shareCallback)
	{	
		// Builds the share text from SHARE3 with the item's grade and name, plus an icon URL in
		// the SNS/equipIcons folder under the patch base URL.
		EquipData data = EquipDataManager.GetEquipData(item_id_);
		Debug.Log(data.icon);
		shareCallback.onShareCallback(string.Format(Localization.LocalizeStatic("SHARE3"), data.grade, data.name),
			PatchSystem.base_url + "SNS/equipIcons/" + data.icon + ".png");
	}
	
	private void ShowEquipmentCharacterGachaPopup(int item_id, string title, UnityEngine.GameObject eventListener, string methodName)
	{	
		// The close button stays disabled until the roll coroutine finishes.
		closeButton.isEnabled = false;
		
		Texture texture = null;
		
		// A null texture leaves the icon scale untouched; the coroutine sets it instead.
		Show(title, texture, null, string.Empty, eventListener, methodName, string.Empty);
		
		// The coroutine is started by name, so this string must match the method name exactly.
		StartCoroutine("EventGachaRoutine", item_id);
	}
	
	private IEnumerator GachaRoutine(int item_id)
	{
		// Rolls random equipment icons, then settles on the first texture and re-enables closing.
		// It writes the grade and name, and if a chat type is set and the grade is 5 or higher, it
		// posts to chat and vibrates.
		Texture[] randomTextures = EquipDataManager.GetRandomIconTextures(item_id);
		
		int randomIndex = Random.Range(0, randomTextures.Length);
		
		Vector2 localScale;
		localScale.x = randomTextures[0].width * 1.3f;
		localScale.y = randomTextures[0].height * 1.3f;
		instance.iconTexture.transform.localScale = localScale;
		
		float totalRandomizeTime = 3f;
		float frameRandomizeTime = 0.1f;
		
		AudioManager.PlaySFX("item_lottery_loding");
		
		while(true)
		{
			instance.iconTexture.mainTexture = randomTextures[randomIndex];
			
			if(totalRandomizeTime <= 0f)
			{
				break;
			}
			
			while(frameRandomizeTime > 0f)
			{
				totalRandomizeTime -= Time.deltaTime;
				frameRandomizeTime -= Time.deltaTime;
				
				yield return 0;
			}
			
			// Redraws until the index differs, so two consecutive textures never repeat.
			while(true)
			{
				int newRandomIndex = Random.Range(0, randomTextures.Length);
				if(newRandomIndex != randomIndex)
				{
					randomIndex = newRandomIndex;
					break;
				}
			}
			
			frameRandomizeTime = 0.1f;
		}
		
		instance.iconTexture.mainTexture = randomTextures[0];
		
		closeButton.isEnabled = true;
		
		EquipData data = EquipDataManager.GetEquipData(item_id);
		string msg = string.Format(Localization.Localize("REWARD3"), data.grade, data.name);
		instance.countLabel.text = msg;
		
		if(!string.IsNullOrEmpty(chatMsgType_) && data.grade >= 5)
		{
			ChatUI.SendChat(chatMsgType_, item_id.ToString());
			
			VibrationManager.Vibrate();
		}
		
		AudioManager.PlaySFX("item_lottery");
	}
	
	
	private IEnumerator EventGachaRoutine(int item_id)
	{
		// Performs the same roll as GachaRoutine, but takes its textures from the event list for
		// boxId_, uses a fixed 100x100 icon, and picks the result message by rewardType_.
		Texture[] randomTextures = ReadEventGachItemList(boxId_, item_id);
		
		int randomIndex = Random.Range(0, randomTextures.Length);
		
		Vector2 localScale;
		localScale.x = 100f;
		localScale.y = 100f;
		instance.iconTexture.transform.localScale = localScale;
		
		// Each pass shows a texture for about 0.1 s of frame time and charges that time against
		// the 3 s total, so roughly 30 swaps happen before the loop exits.
		float totalRandomizeTime = 3f;
		float frameRandomizeTime = 0.1f;
		
		AudioManager.PlaySFX("item_lottery_loding");
		
		while(true)
		{
			instance.iconTexture.mainTexture = randomTextures[randomIndex];
			
			if(totalRandomizeTime <= 0f)
			{
				break;
			}
			
			while(frameRandomizeTime > 0f)
			{
				totalRandomizeTime -= Time.deltaTime;
				frameRandomizeTime -= Time.deltaTime;
				
				yield return 0;
			}
			
			while(true)
			{
				int newRandomIndex = Random.Range(0, randomTextures.Length);
				if(newRandomIndex != randomIndex)
				{
					randomIndex = newRandomIndex;
					break;
				}
			}
			
			frameRandomizeTime = 0.1f;
		}
		
		// Index 0 holds the won item's icon, because ReadEventGachItemList inserts it at the
		// front.
		instance.iconTexture.mainTexture = randomTextures[0];
		
		closeButton.isEnabled = true;
		
		string msg = string.Empty;
		
		// Characters take their grade and name from the character data. Any other type is looked
		// up as equipment.
		if(rewardType_ == REWARD_TYPE.CHARACTER)
		{
			msg = string.Format(Localization.Localize("REWARD3"), CharacterDataManager.GetCharacterGrade(item_id), CharacterDataManager.GetCharacterName(item_id));
		}
		else
		{
			EquipData data = EquipDataManager.GetEquipData(item_id);
			msg = string.Format(Localization.Localize("REWARD3"), data.grade, data.name);
		}
		
		instance.countLabel.text = msg;
		
		AudioManager.PlaySFX("item_lottery");
	}
	
	private Texture[] ReadEventGachItemList(int boxId, int reward_item_id)
	{
		// Scans the JSON list token by token, keeping property values in locals and judging each
		// entry at its ObjectEnd. An entry that lacks a property reuses the value from the entry
		// before it.
		TextAsset textAsset = AssetBundleLoader.Load("text/data/eventGachaList.txt", typeof(TextAsset)) as TextAsset;
		
		int parseBoxId = 0;
		int parseItemId = 0;
		REWARD_TYPE parseRewardType = REWARD_TYPE.NONE;
		
		List<Texture> texture = new List<Texture>();
		
		JsonReader reader = new JsonReader(textAsset.text);
		while(reader.Read())
		{
			if("ObjectStart" == reader.Token.ToString())
			{
			}
			else if("ObjectEnd" == reader.Token.ToString())
			{
				if(boxId == parseBoxId)
				{
					Texture icon = null;
					// Characters load their portrait by id, and equipment uses its data's icon.
					// Other types get no icon and are skipped.
					if(parseRewardType == REWARD_TYPE.CHARACTER)
					{
						icon = AssetBundleLoader.Load("ui/character/" + parseItemId + ".png", typeof(Texture)) as Texture;
					}
					else if(parseRewardType == REWARD_TYPE.EQUIPMENT)
					{
						EquipData data = EquipDataManager.GetEquipData(parseItemId);
						icon = data.iconTexture;
					}
					
					if(null != icon)
					{
						// The won item is inserted at the front as well as appended. It therefore
						// appears twice, and index 0 is its icon whenever it is listed with one.
						if(reward_item_id == parseItemId)
						{
							texture.Insert(0, icon);
						}
						
						texture.Add(icon);
					}
				}
			}
			else if("PropertyName" == reader.Token.ToString())
			{
				if(JsonUtil.IsPropertyName(reader, "box_id"))
				{
					parseBoxId = JsonUtil.GetValueInt(reader);
				}
				else if(JsonUtil.IsPropertyName(reader, "item_id"))
				{
					parseItemId = JsonUtil.GetValueInt(reader);
				}
				else if(JsonUtil.IsPropertyName(reader, "reward_type"))
				{
					parseRewardType = (REWARD_TYPE)JsonUtil.GetValueInt(reader);
				}
			}
		}
		
	
		return texture.ToArray();
	}
	
	private void ShowNextEquipmentPopup(string title, GameObject eventListener, string methodName)
	{
		// Takes the front id off the queue and shows it. An empty queue does nothing.
		if(itemList_.Count == 0)
		{
			return;
		}
		
		int item_id = itemList_[0];
		itemList_.RemoveAt(0);
		
		ShowEquipmentPopup(item_id, title, eventListener, methodName);
	}
	
	public static void ShowEquipment(int item_id, string title, GameObject eventListener = null, string methodName = "")
	{		
		instance.isGacha_ = false;
		
		instance.itemList_.Clear();
		
		instance.ShowEquipmentPopup(item_id, title, eventListener, methodName);
	}
	
	public static void ShowEquipment(int[] item_id_list, string title, GameObject eventListener = null, string methodName = "")
	{	
		instance.isGacha_ = false;
		
		instance.itemList_.Clear();
		instance.itemList_.AddRange(item_id_list);
		
		// The first id shows at once, and each later one waits for a close.
		instance.ShowNextEquipmentPopup(title, eventListener, methodName);
	}
	
	public static void ShowEquipmentGacha(int item_id, string title, GameObject eventListener = null, string methodName = "")
	{
		instance.isGacha_ = true;
		// Chat message type that GachaRoutine uses when a high-grade item is won.
		instance.chatMsgType_ = "EQUTKT";
		
		instance.itemList_.Clear();
		
		instance.ShowEquipmentPopup(item_id, title, eventListener, methodName);
	}
	
	public static void ShowEquipmentGacha(int[] item_id_list, string title, GameObject eventListener = null, string methodName = "")
	{
		instance.isGacha_ = true;
		instance.chatMsgType_ = "EQU";
		
		instance.itemList_.Clear();
		instance.itemList_.AddRange(item_id_list);
		
		instance.ShowNextEquipmentPopup(title, eventListener, methodName);
	}
	
	
	public static void ShowList(string title, string msg, KeyValuePair<REWARD_TYPE, int>[] rewardList)
	{
		// An empty list shows nothing. A single coin, cash, key, seasonal character or seasonal
		// box reward uses its own popup. Any other single reward, and every longer list, fills the
		// grid with slots.
		if(rewardList.Length == 0)
		{
			return;
		}
		
		instance.ClearItemSlots();
		
		if(rewardList.Length == 1)
		{
			switch (rewardList[0].Key) 
			{
			case REWARD_TYPE.COIN:
			{
				ShowCoin(rewardList[0].Value, title);
				return;
			}
			case REWARD_TYPE.CASH:
			{
				ShowCash(rewardList[0].Value, title);
				return;
			}
			case REWARD_TYPE.KEY:
			{
				ShowLife(rewardList[0].Value, title);
				return;
			}
			case REWARD_TYPE.HALLOWEEN_CHARACTER:
			{
				ShowHalloweenChar(title);
				return;
			}
			case REWARD_TYPE.HALLOWEEN_GACHA:
			{
				ShowHalloweenBox(title);
				return;
			}
			case REWARD_TYPE.CHRISTMAS_GACHA:
			{
				ShowChristmasBox(title);
				return;
			}
			case REWARD_TYPE.CHRISTMAS_CHARACTER:
			{
				ShowChristmasChar(title);
				return;
			}
			}
		}
		
		for(int i = 0; i < rewardList.Length; ++i)
		{
			// Each slot is parented to the grid and reset to zero position and unit scale, so the
			// grid alone decides the layout.
			GameObject slot = (GameObject)Instantiate(instance.prefab);
			slot.transform.parent = instance.grid.transform;
			slot.transform.localPosition = Vector3.zero;
			slot.transform.localScale = Vector3.one;
			
			RewardItemSlot rewardItemSlot = slot.GetComponent<RewardItemSlot>();
			
			rewardItemSlot.SetData(rewardList[i]);
		}
		
		// Asks the grid to lay out the slots, then scrolls the surrounding draggable panel back to
		// its start.
		instance.grid.repositionNow = true;
		
		UIDraggablePanel panel = NGUITools.FindInParents<UIDraggablePanel>(instance.grid.gameObject);
		panel.ResetPosition();
		
		instance.gameObject.SetActive(true);
		instance.EnableCollision(false);
		
		instance.countLabel.text = string.Empty;
		instance.titleLabel.text = title;
		instance.descLabel.text = msg;
		instance.iconTexture.mainTexture = null;
		// The single icon is hidden with alpha 0, since the slots carry the rewards.
		instance.iconTexture.alpha = 0f;

		// No listener is kept, so closing a list notifies nobody.
		instance.eventListener_ = null;
		instance.methodName_ = string.Empty;
	}
	
	public static void ShowEquipmentCharacterGacha(int box_id, REWARD_TYPE rewardType, int item_id, string title, GameObject eventListener = null, string methodName = "")
	{
		instance.isGacha_ = true;
		
		instance.boxId_ = box_id;
		instance.rewardType_ = rewardType;
		
		instance.itemList_.Clear();
		
		instance.ShowEquipmentCharacterGachaPopup(item_id, title, eventListener, methodName);
	}
	
	private void OnClose()
	{
		// Input is restored before the next queued item is shown; Show then blocks it again.
		EnableCollision(true);
		
		gameObject.SetActive(false);
		
		if(0 < itemList_.Count)
		{
			ShowNextEquipmentPopup(titleLabel.text, eventListener_, methodName_);
		}
		else
		{
			
			// Destroy takes effect at the end of the frame, so eventListener_ is still readable
			// below.
			Destroy(gameObject);
			
			instance_ = null;
		}
		
		// The listener is called after every close, including each step of a queued list.
		if(null != eventListener_)
		{
			eventListener_.SendMessage(methodName_,SendMessageOptions.DontRequireReceiver );
		}
	}
	
	private void EnableCollision(bool enable)
	{
		// Passing false disables collision on every other UICamera that had it on and records
		// those cameras. Passing true re-enables only the recorded cameras and then forgets them.
		if( enable == false )
		{
			UICamera[] cameras = FindObjectsOfType(typeof(UICamera)) as UICamera[];
			
			foreach (UICamera camera in cameras) 
			{
				if(null == camera)
				{
					continue;
				}
				
				if(camera == rootCamera)
				{
					continue;
				}
				
				if( camera.IsCollisionEnabled() )
				{
					camera.EnableCollision( false );
					cameraList_.Add( camera );
				}
			}
		}
		else
		{
			foreach( UICamera camera in cameraList_ )
			{
				camera.EnableCollision( true );
			}
			cameraList_.Clear();
		}
	}
	
	private void ClearItemSlots()
	{
		instance.grid.ClearImmediate();
	}
	
	private void Update()
	{
		// The back key acts like the close button.
		if(CommonUtil.IsBackKeyPressed(gameObject))
		{
			OnClose();
		}
	}
	
	public static RewardItemUI instance
	{
		get
		{
			// Creates the popup from ui/RewardItemUI.prefab on first use, or after the previous
			// one was destroyed.
			if(instance_ == null)
			{
				GameObject instancePrefab = AssetBundleLoader.Load("ui/RewardItemUI.prefab", typeof(GameObject)) as GameObject;
				
				GameObject instanceObject = Instantiate(instancePrefab, Vector3.zero, Quaternion.identity) as GameObject; 
				
				instance_ = instanceObject.GetComponent<RewardItemUI>();
			}
			
			return instance_;
		}
	}
}
