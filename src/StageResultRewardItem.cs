/*
 * Holds one reward's data and the tile that shows it as a coin, item or character. The tile fades
 * and rises into place, and a selected item or character tile swaps to the detail view after a
 * short delay.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Only one of coin, item and character is shown; 0 means that kind is absent.
/// </summary>
public class StageResultRewardData {
	public int coin = 0;
	public int character = 0;
	public int item = 0;
	public System.Int64 sn;

	public StageResultRewardItem rewardItem;
}

public class StageResultRewardItem : MonoBehaviour 
{
	public GameObject itemObj;
	public GameObject characterObj;
	public GameObject coinObj;
	
	public UITexture itemTexture;
	public UIImageGauge itemGrade;
	public UILabel itemLabel;
	public UISprite characterSprite;
	public UIImageGauge characterGrade;
	public UILabel characterLabel;
	public UILabel coinLabel;
	public UILabel coinDescLabel;
	
	public StageResultCharacterInfo characterInfo;
	
	private StageResultRewardData data_;
	
	/// <summary>
	/// Local position saved in Awake. Init restores it, undoing the 150 unit rise from SetPosition.
	/// </summary>
	private Vector3 firstPos;
	
	/// <summary>
	/// The transform is cached here and Init uses it, so Awake has to run before Init.
	/// </summary>
	void Awake()
	{
		cachedTransform = this.transform;
		firstPos = cachedTransform.localPosition;
		
		Hide();
	}
	
	/// <summary>
	/// Coin is checked first, then item, then character. Example: coin 0, item 5 and character 3
	/// shows only the item.
	/// </summary>
	public void Init(StageResultRewardData data)
	{
		Hide();
		ResetAlpha();
		
		data_ = data;
		
		if(0 != data.coin)
		{
			SetCoin(data.coin);
		}
		else if(0 != data.item)
		{
			SetItem(data.item);
		}
		else if(0 != data.character)
		{
			SetCharacter(data.character);
		}
		
		cachedTransform.localPosition = firstPos;
	}
	
	/// <summary>
	/// Uses the panel alpha if this object has a UIPanel. Otherwise it resets every child widget,
	/// inactive ones included.
	/// </summary>
	void ResetAlpha()
	{
		UIPanel panel = GetComponent<UIPanel>();
		if(null != panel)
		{
			panel.alpha = 1.0f;
		}
		else
		{
			UIWidget[] widgets = GetComponentsInChildren<UIWidget>(true);
			foreach(UIWidget widget in widgets)
			{
				widget.alpha = 1.0f;
			}
		}
	}
	
	/// <summary>
	/// Sets world x and y but keeps z. The tile fades in over 1 second and rises 150 local units
	/// over 0.5 seconds, and tiles that are not selected start rising 0.3 seconds later.
	/// </summary>
	public void SetPosition(Vector2 pos, bool selected)
	{
		gameObject.SetActive(true);
		
		transform.position = new Vector3(pos.x, pos.y, transform.position.z);
		
		CommonUtil.ClearTweens(gameObject);
		
		CommonUtil.AddTweenAlpha(gameObject, 0, 1, 1, 0);
		
		Vector3 to = transform.localPosition;
		to.y += 150;
		
		CommonUtil.AddTweenPosition(gameObject, transform.localPosition, to, 0.5f, selected ? 0 : 0.3f);
		
		// A selected item or character swaps to the detail view; coins never do.
		if(selected && data_.coin == 0) StartCoroutine("ShowRoutine");
		
		if(selected && 0 != data_.item)
		{
			//grade가 5 이상인 경우에 채팅을 보낸다.
			EquipData equip = EquipDataManager.GetEquipData(data_.item);
			// Items with no equipment data are skipped.
			if(equip != null && equip.grade >= 5)
			{
				ChatUI.SendChat("EQURWD", data_.item.ToString());
				VibrationManager.Vibrate();
			}
		}
	}
	
	/// <summary>
	/// Hides this tile's groups and opens the detail view at the same x.
	/// </summary>
	IEnumerator ShowRoutine()
	{
		yield return new WaitForSeconds(0.5f);
		Hide();
		characterInfo.Show(data_, transform.position.x);
	}
	
	public void SetCoin(int coin)
	{
		gameObject.SetActive(true);
		
		coinObj.SetActive(true);
		
		coinLabel.text = CommonUtil.GetNumFromLanguage(coin);
	}
	
	public void SetItem(int item)
	{
		gameObject.SetActive(true);
		
		itemObj.SetActive(true);
		
		EquipData data = EquipDataManager.GetEquipData(item);
		itemTexture.mainTexture = data.iconTexture;
		itemGrade.SetCount(data.grade);
		itemLabel.text = data.name;
		
		// grade 0 아이템은 별 텍스쳐가 없으므로 이름 라벨 위치를 수동으로 조정.
		if(data.grade == 0) CommonUtil.SetLocalPositionY(itemLabel.gameObject, itemLabel.transform.localPosition.y + 15);
	}
	
	public void SetCharacter(int character)
	{
		gameObject.SetActive(true);
		
		characterObj.SetActive(true);
		
		characterSprite.spriteName = character.ToString();
		characterLabel.text = CharacterDataManager.GetCharacterName(character);
		characterGrade.SetCharacter(character);
	}
	
	/// <summary>
	/// Hides only the three content groups, not this object itself.
	/// </summary>
	void Hide()
	{
		itemObj.SetActive(false);
		characterObj.SetActive(false);
		coinObj.SetActive(false);
	}
	
	/// <summary>
	/// Hides the labels of the first visible group only, checking coin, then item, then character.
	/// </summary>
	void HideDesc()
	{
		if (coinObj.activeSelf) 
		{
			coinLabel.gameObject.SetActive (false);
			coinDescLabel.gameObject.SetActive (false);
		}
		else if (itemObj.activeSelf) 
		{
			itemGrade.gameObject.SetActive (false);
			itemLabel.gameObject.SetActive (false);
		}
		else if (characterObj.activeSelf) {
			characterLabel.gameObject.SetActive (false);
			characterGrade.gameObject.SetActive (false);
		}
	}
	
	[HideInInspector] public Transform cachedTransform;
}
