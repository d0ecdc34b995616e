/*
 * Shows one reward slot per entry of an event data table and lets the player claim rewards through
 * a server request. Awake parses the JSON text asset into dataList_, builds slots in the same
 * order into slotList_, then fills them, so slot i always pairs with dataList_[i]. A successful
 * exchange response rewrites the player's emblem values and refreshes the slots.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventDanoPopupUI : AbstractPopupUI_NonDestroy<EventDanoPopupUI>
{
	public Transform slotPivot;

	public GameObject prefab;

	public UILabel countLabel;

	List<EventDanoData> dataList_ = new List<EventDanoData>();
	List<EventDanoEmblemSlot> slotList_ = new List<EventDanoEmblemSlot>();

	protected override void Awake()
	{
		LoadData();

		InitUI();

		base.Awake();
	}

	public static void Show()
	{
		instance.OnShow();
	}

	void LoadData()
	{
		// Load from text file
		TextAsset textAsset = AssetBundleLoader.Load("text/data/eventDano.txt", typeof(TextAsset)) as TextAsset;
		LitJson.JsonReader reader = new LitJson.JsonReader(textAsset.text);

		EventDanoData data = null;

		// Streaming parse: an object start creates a new record, property tokens fill it, and the
		// object end appends it, so a record is kept only once its closing brace is read; unknown
		// property names are ignored.
		while (reader.Read())
		{
			if (JsonUtil.IsObjectEndToken(reader))
			{
				dataList_.Add(data);
			}
			else
			if (JsonUtil.IsObjectStartToken(reader))
			{
				data = new EventDanoData();
			}
			else
			if (JsonUtil.IsPropertyToken(reader))
			{
				if (JsonUtil.IsPropertyName(reader, "id")) data.id = JsonUtil.GetValueInt(reader);
				else if (JsonUtil.IsPropertyName(reader, "require")) data.require = JsonUtil.GetValueInt(reader);
				else if (JsonUtil.IsPropertyName(reader, "reward_type")) data.reward_type = (REWARD_TYPE)JsonUtil.GetValueInt(reader);
				else if (JsonUtil.IsPropertyName(reader, "reward_value")) data.reward_value = JsonUtil.GetValueInt(reader);
			}
		}
	}

	void InitUI()
	{
		Vector3 vPos = new Vector3(0.0f, 0.0f, 0.0f);

		for (int i = 0; i < dataList_.Count; i++)
		{
			GameObject obj = (GameObject)Instantiate(prefab);
			CommonUtil.ChangeLayer(obj, gameObject.layer);

			obj.transform.parent = slotPivot;
			obj.transform.localScale = new Vector3(1, 1, 1);
			obj.transform.localPosition = vPos;
			// Slots stack downward 56 units apart under slotPivot, so the third slot sits at y =
			// -112.
			vPos.y -= 56.0f;

			EventDanoEmblemSlot slot = obj.GetComponent<EventDanoEmblemSlot>();
			slotList_.Add(slot);
		}

		UpdateUI();
	}

	void UpdateUI()
	{
		UpdateSlot();
	}

	void UpdateSlot()
	{
		for (int i = 0; i < slotList_.Count; i++)
		{
			// Indexing dataList_ with the slot index relies on both lists having been built
			// together in InitUI; the second argument is the player's current value for that
			// emblem id.
			slotList_[i].SetData(dataList_[i], FriendManager.instance.myData.GetDanoEmblem(dataList_[i].id));
		}
	}

	void OnClickEnterStage()
	{
		LobbySceneBase.instance.SwitchScene(LobbyScene.Ready);
		OnClose();
	}

	void OnClickReward(int emblemId)
	{
		// emblemId is sent as the exchange type; the response is delivered by method name to
		// onSuccess or onFail on this GameObject.
		string strURL = string.Format("exchangeemblem?type={0}", emblemId);
		WWWUtil.instance.Get(strURL, gameObject, "onSuccess", "onFail", true, true);
	}

	void onSuccess(string text)
	{
		LitJson.JsonReader reader = new LitJson.JsonReader(text);

		while (reader.Read())
		{
			// Every property whose name passes the emblem-property test is stored under its own
			// name, so one response can update several emblems at once.
			if (JsonUtil.IsPropertyName(reader, CommonUtil.IsDanoEmblemProprty))
			{
				FriendManager.instance.myData.SetDanoEmblem(JsonUtil.GetPropertyName(reader), JsonUtil.GetValueInt(reader));
			}
		}

		AudioManager.PlaySFX("item_buy");

		UpdateSlot();
		CommonUtil.UpdateNewIcon();
	}

	void onFail(string text)
	{
	}
}
