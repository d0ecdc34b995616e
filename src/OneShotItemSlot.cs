/*
 * Handles one checkbox for a buyable one-shot item. Ticking it records the choice in SharedData
 * and checks the coin balance. It broadcasts UI_SELECT_ONESHOT_ITEM so the autoplay and autoskill
 * slots untick each other, and asks the panel two parents up to show the description. isInit_ and
 * updateDesc_ are one-shot flags that stop changes made by code from being treated as taps.
 */
using UnityEngine;

public class OneShotItemSlot : MonoBehaviour
{
	public ONESHOT_ITEM_TYPE itemType;
	public UILabel priceLabel;
	/// <summary>
	/// While false, the next OnActivate call only sets this to true and returns. Start and the
	/// low-coin branch clear it before they change the checkbox themselves.
	/// </summary>
	bool isInit_ = false;
	UICustomCheckbox checkBox_;
	/// <summary>
	/// Set false when another slot unticks this one, so that untick skips one description update.
	/// </summary>
	bool updateDesc_ = true;

	// Use this for initialization
	void Awake()
	{
		priceLabel.text = GetPrice().ToString();
		checkBox_ = GetComponent<UICustomCheckbox>();
	}
	
	void Start()
	{
		EventManager.Instance.addEventListener(CustomEventObj.UI_SELECT_ONESHOT_ITEM, gameObject, "OnSelectOneshotItem");
		
		// 서버에서 저장한 아이템 정보에 맞춰 초기화
		if(SharedData.CheckItemInfo(itemType) == true)
		{
			isInit_ = false;
			checkBox_.isChecked = true;			
		}

		string path = "ui/oneshotitem/item_" + (int)itemType + ".png";
		// Takes the first UITexture among the children, inactive ones included, and scales it to
		// the texture's pixel size.
		UITexture tex = GetComponentsInChildren<UITexture>(true)[0];

		Texture texMas = AssetBundleLoader.Load(CommonUtil.GetAlphaTexturePath(path), typeof(Texture)) as Texture;
		CommonUtil.SetExtendTexture(tex, AssetBundleLoader.Load(path, typeof(Texture)) as Texture, texMas);
		CommonUtil.SetLocalScale(tex.gameObject, tex.mainTexture.width, tex.mainTexture.height);
	}
	
	void OnEnable()
	{
	}

	void OnBack()
	{
		if(checkBox_.isChecked == true)
		{
			checkBox_.isChecked = false;
		}
	}
	
	void OnActivate(bool isActive)
	{
		if (isInit_ == false)
		{
			isInit_ = true;
			return;
		}
		else
		{
			if(updateDesc_ == true)
			{
				transform.parent.parent.SendMessage("onSelectItem", this);
			}
			else
			{
				updateDesc_ = true;
			}
		}
		
		// Until the STAGE_1_1 tutorial is cleared, the item is recorded as selected with no coin
		// check, whatever isActive is.
		if(FriendManager.instance.CheckTutorialCleared(TUTORIAL_STEP.STAGE_1_1) == false)
		{
			SharedData.SetItemInfo(itemType, true);
			return ;
		}
		
		if(isActive)
		{
			// With too few coins, the shop is offered and the box is unticked. Clearing isInit_
			// absorbs the next OnActivate call.
			if(FriendManager.instance.myData.coin < GetPrice())
			{
				PopupUI.instance.ShowOkCancel(Localization.Localize("SHOP1"), gameObject, "MoveToCoinShop", string.Empty);
				isInit_ = false;
				checkBox_.isChecked = false;
			}
			else
			{
				SharedData.SetItemInfo(itemType, isActive);
				EventManager.Instance.dispatchEvent(new CustomEventObj(CustomEventObj.UI_UPDATE));
				
				CustomEventObj evt = new CustomEventObj(CustomEventObj.UI_SELECT_ONESHOT_ITEM);
				evt.arguments["itemType"] = itemType;
				EventManager.Instance.dispatchEvent(evt);

                PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb("Adventure/Tapping Boosts");
			}
		}
		else
		{
			SharedData.SetItemInfo(itemType, isActive);
			EventManager.Instance.dispatchEvent(new CustomEventObj(CustomEventObj.UI_UPDATE));
		}
	}
	
	void OnSelectOneshotItem(CustomEventObj evt)
	{
		if(checkBox_.isChecked == false)
			return;
	
		ONESHOT_ITEM_TYPE curItemType = (ONESHOT_ITEM_TYPE)(int)evt.arguments["itemType"];
		// AUTOPLAY and AUTOSKILL exclude each other: selecting one unticks the other if it is
		// checked.
		if(itemType == ONESHOT_ITEM_TYPE.AUTOPLAY && curItemType == ONESHOT_ITEM_TYPE.AUTOSKILL)
		{
			updateDesc_ = false;
			checkBox_.isChecked = false;
		}
		if(itemType == ONESHOT_ITEM_TYPE.AUTOSKILL && curItemType == ONESHOT_ITEM_TYPE.AUTOPLAY)
		{
			updateDesc_ = false;
			checkBox_.isChecked = false;		
		}
	}

	int GetPrice()
	{
		if(itemType == ONESHOT_ITEM_TYPE.AUTOPLAY)
		{
			return CommonData.autoPlayItemCoin;
		}
		else if(itemType == ONESHOT_ITEM_TYPE.AUTOSKILL)
		{
			return CommonData.autoSkillItemCoin;
		}
		else if(itemType == ONESHOT_ITEM_TYPE.SKIP)
		{
			return CommonData.skipItemCoin;
		}
		
		// Every type other than the three named above uses the common one-shot price.
		return CommonData.oneshotItemCoin;
	}
}
