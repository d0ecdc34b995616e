/*
 * Shows a once-a-day shop promotion popup. Show parses a server response into flags for a
 * single-purchase item event and a special event, and records the first-buy status. ShowFirstBuy
 * raises the first-buy flag. ShowNextPopup shows the pending popups one at a time, in the order
 * first-buy, item, special, loading each image with WWW and clearing each flag as it is shown.
 * When none is left it hides the popup. While the popup is open, collision is turned off on every
 * other UICamera and turned back on when it closes. PlayerPrefs keys store the day each kind of
 * popup was last shown.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class ShopBuyEvent : MonoBehaviour
{
	/// <summary>
	/// Used by the static Hide to reach the open popup.
	/// </summary>
	private static ShopBuyEvent instance;
	public UITexture texture;
	
	public UIButton buyBtn;
	public UIButton shopBtn;
    public UIButton okBtn;
    public UIButton closeBtn;
	
	public UICamera rootCamera;
	
	private string item_id_;
	private ShopItemData data_;
	private bool buyEvent_;
	private bool specialEvent_;
	private bool firstBuyEvent_;
	
	/// <summary>
	/// Only the cameras this popup turned off, so closing it turns back on just those.
	/// </summary>
	private List<UICamera> cameraList_ = new List<UICamera>();

    private void Awake()
    {
        instance = this;
    }

	private void OnDestroy()
	{
        instance = null;
	}
	
	/// <summary>
	/// The stored value is the ticks of DateTime.Today. This returns false only when that date is
	/// today.
	/// </summary>
	private bool IsOpenable()
	{
		if( !PlayerPrefs.HasKey("ShopBuyEventDate") )
		{
			return true;
		}
		
		long ticks = long.Parse(PlayerPrefs.GetString("ShopBuyEventDate"));
		DateTime date = new DateTime(ticks);
		
		if( DateTime.Today.Year == date.Year )
		{
			if( DateTime.Today.Month == date.Month )
			{
				if( DateTime.Today.Day == date.Day )
				{
					return false;
				}
			}
		}

		return true;
	}

	private bool IsFirstBuyOpenable()
	{
		if( !PlayerPrefs.HasKey("FirstBuyDate") )
		{
			return true;
		}
		
		long ticks = long.Parse(PlayerPrefs.GetString("FirstBuyDate"));
		DateTime date = new DateTime(ticks);
		
		if( DateTime.Today.Year == date.Year )
		{
			if( DateTime.Today.Month == date.Month )
			{
				if( DateTime.Today.Day == date.Day )
				{
					return false;
				}
			}
		}
		
		return true;
	}

	public void Show(string text)
	{
		if( !IsOpenable() )
		{
			return;
		}
		
		string item_id = null;
		int max_recv_cnt = 0;
		
		JsonReader reader = new JsonReader(text);
		while(reader.Read())
		{
			if(JsonUtil.IsPropertyName(reader, "buy_event_list") )
			{
				while(reader.Read())
				{
					if( JsonUtil.IsArrayEndToken(reader) )
					{
						break;
					}
					else if( JsonUtil.IsObjectEndToken(reader) )
					{
						// Evaluated at the end of each event object. The first object with
						// max_recv_cnt 1 becomes the item event. Any object above 1 raises the
						// special event. Example:
						// [{item_id:"a",max_recv_cnt:1},{item_id:"b",max_recv_cnt:3}] shows item
						// "a" and then the special popup.
						if( string.IsNullOrEmpty(item_id_) && max_recv_cnt == 1 )
						{
							buyEvent_ = true;
							item_id_ = item_id;
						}
						else if( max_recv_cnt > 1 )
						{
							specialEvent_ = true;
						}
					}
					else if(JsonUtil.IsPropertyToken(reader))
					{
						if(JsonUtil.IsPropertyName(reader, "item_id"))
						{
							item_id = JsonUtil.GetValue(reader);
						}
						else if(JsonUtil.IsPropertyName(reader, "max_recv_cnt"))
						{
							max_recv_cnt = JsonUtil.GetValueInt(reader);
						}
					}
				}
			}
			else if( JsonUtil.IsPropertyName(reader, "first_buy_event") )
			{
				FriendManager.instance.myData.isFirstBuy = JsonUtil.GetValueBoolean(reader);
			}
		}
		
		ShowNextPopup();
	}

	public void ShowFirstBuy()
	{
		if( IsFirstBuyOpenable() )
		{
			firstBuyEvent_ = true;
			ShowNextPopup();
		}
	}

	private void ShowNextPopup()
	{
		// Each popup starts with only the close button visible. Each branch below adds its own
		// button.
		buyBtn.gameObject.SetActive(false);
		shopBtn.gameObject.SetActive(false);
        okBtn.gameObject.SetActive(false);
        closeBtn.gameObject.SetActive(true);
		
		if( firstBuyEvent_ )
		{
			// When a later popup runs this again, cameras already turned off fail
			// IsCollisionEnabled, so they are not listed twice.
			EnableCollision(false);

			// Records today so this popup is not shown again the same day. The first-buy popup
			// uses OK instead of close.
			PlayerPrefs.SetString( "FirstBuyDate", DateTime.Today.Ticks.ToString() );
			gameObject.SetActive(true);
			closeBtn.gameObject.SetActive(false);
            okBtn.gameObject.SetActive(true);

			StopCoroutine("LoadTexture");
			StartCoroutine("LoadTexture", PatchSystem.base_url + "SpecialEvent/" + LocalizationModule.GetLanguageCode() + "/firstBuy.png");
			firstBuyEvent_ = false;
		}
		else if( buyEvent_ )
		{
			EnableCollision(false);
			
			PlayerPrefs.SetString("ShopBuyEventDate", DateTime.Today.Ticks.ToString());
			// Fills data_ by reference with the shop entry for the event item.
			ShopItemList.GetItemData(item_id_, ref data_);
			gameObject.SetActive(true);
			buyBtn.gameObject.SetActive(true);
			
			StopCoroutine("LoadTexture");
			StartCoroutine("LoadTexture", "ui/ShopBuyEvent/" + item_id_ + ".png");
			buyEvent_ = false;
		}
		else if( specialEvent_ )
		{
			EnableCollision(false);
			
			PlayerPrefs.SetString("ShopBuyEventDate", DateTime.Today.Ticks.ToString());
			gameObject.SetActive(true);
			shopBtn.gameObject.SetActive(true);
			
			StopCoroutine("LoadTexture");
			StartCoroutine("LoadTexture", "ui/SpecialEvent/1.png");
			specialEvent_ = false;
		}
		else
		{
			// Nothing is pending, so the popup hides and the cameras it turned off are restored.
			if (null != instance)
			{
				instance.gameObject.SetActive(false);

				EnableCollision(true);
			}
		}
	}

	/// <summary>
	/// Moves on to the next pending popup, and hides only when none is left.
	/// </summary>
	public static void Hide()
	{
		if( null != instance )
		{
			instance.ShowNextPopup();
		}
	}
	
	/// <summary>
	/// The item popup asks for purchase confirmation. Otherwise the shop button is showing, so this
	/// opens the shop on its cash tab.
	/// </summary>
	private void ClickBuy()
	{
		if( buyBtn.gameObject.activeSelf )
		{
			PopupUI.instance.ShowOkCancel(Localization.Localize("SHOP21"), gameObject, "BuyItem", "");
		}
		else
		{
			Hide();
			LobbySceneBase.instance.SwitchScene(LobbyScene.Shop);
			CustomEventObj evt = new CustomEventObj(CustomEventObj.UI_OPEN_SHOP);
			evt.arguments.Add("param", SHOP_TAB.CASH);
			SingletonMono<EventManager>.Instance.dispatchEvent(evt);
		}
	}
	
	private void ClickClose()
	{
        // Closing the item offer asks for confirmation before moving to the next popup.
        if (buyBtn.gameObject.activeSelf)
        {
            PopupUI.instance.ShowOkCancel(Localization.Localize("SHOP20"), gameObject, "ShowNextPopup");
        }
        else
        {
            ShowNextPopup();
        }
	}
	
	private void BuyItem()
	{
	}
	
	private void onSuccessBillingStart(string text)
	{
		string tid = string.Empty;

		JsonReader reader = new JsonReader(text);
		while(reader.Read())
		{
			if(JsonUtil.IsPropertyName(reader, "tid"))
			{
				tid = JsonUtil.GetValue(reader);
			}
		}

		ProgressUI.instance.Show();
	}
	
	private IEnumerator LoadTexture(string url)
	{
		// The texture is hidden until the download finishes, then shown at full alpha.
		texture.mainTexture = null;
		texture.alpha = 0f;
		using (WWW www = new WWW(url))
		{
			yield return www;
			CommonUtil.SetTexture(texture, www.texture);
			texture.alpha = 1f;
		}
	}

	private void EnableCollision(bool enable)
	{
		if (!enable)
		{
			UICamera [] list = UnityEngine.Object.FindObjectsOfType(typeof(UICamera)) as UICamera[];
			foreach( UICamera camera in list )
			{
				// This popup's own camera stays on, so the popup can still be clicked.
				if (UnityEngine.Object.ReferenceEquals(camera, rootCamera))
					continue;
				
				if( camera.IsCollisionEnabled() )
				{
					camera.EnableCollision(false);
					cameraList_.Add(camera);
				}
			}
		}
		else
		{
			foreach (UICamera camera in cameraList_)
			{
				camera.EnableCollision(true);
			}
			cameraList_.Clear();
		}
	}
}
