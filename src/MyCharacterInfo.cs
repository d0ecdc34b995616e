using UnityEngine;

/// <summary>
/// Used for the detailed character view
/// </summary>
public class MyCharacterInfo :  MonoBehaviour {
	// general labels
	public UILabel uiLabelLevel;
	public UILabel uiLabelName;
	public UIImageGauge gradeGauge;
	public UILabel enchantLabel;	// Do not change label text Lv0 design concept change
	public UILabel atkTypeLabel;
	public UILabel hpLabel;
	public UILabel atkLabel;
	public UILabel defLabel;

	public UISlider expGauge;
	public UILabel expLabel;
	
	public UIButton uiButtonEquip;
	public UIButton uiButtonEnhance;
	public UIButton uiButtonEvolve;

	public UIButton selectBtn;		// 캐릭터를 내 팀에 넣을 때
	public UIButton changeBtn;		// 캐릭터를 내 팀에서 바꾸고 싶을 때
	public UIButton unselectBtn;	// 캐릭터를 내 팀에서 바꾸고 싶을 때
	public UISprite selectedSprite;	// 캐릭터를 내 팀에서 사용중일 때 우측 상단에 빛나는 체크 스프라이트
	public UISprite maxLevelSprite;	// 해당 캐릭터가 max 레벨일 때 보이게 될 스프라이트

	public MyCharacterSkillIcons skillIcons;

	public EquipmentSlot weaponSlot;
	public EquipmentSlot armorSlot;
	public EquipmentSlot necklaceSlot;
	public EquipmentSlot ringSlot;

	public LobbyCharacterView characterView;
	public MyTeamPanel teamPanel;

	public Transform closeButton;

	protected CharacterData data_;	//MyTeamPanel 의 InstantiateCharacters 함수에서 데이터를 가져옴
	public CharacterData data {
		get {
			return data_;
		}
		set {
			data_ = value;
		}
	}

	bool update_;
	int slotIndex_;
	
	// Use this for initialization
	protected virtual void Start() {
		// Handlers are looked up by method name; renaming UpdateStatus or UpdateSlotIndex silently
		// breaks these events.
		SingletonMono<EventManager>.Instance.addEventListener (CustomEventObj.UI_EQUIP, this.gameObject, "UpdateStatus");		//UI_EQUIP 이벤트가 발생할 때 스테이터스 갱신
		SingletonMono<EventManager>.Instance.addEventListener (CustomEventObj.UI_SELECT_CHARACTER_SLOT, this.gameObject, "UpdateSlotIndex");		//UI_SELECT_CHARACTER_SLOT 이벤트가 발생할 때 슬롯 체크

		if(!UnlockManager.isOpenAccessory()){	// 악세서리가 오픈되지 않았으면
			HideAccessorySlot();
		}
	}

	void Close() {
		var camera = NGUITools.FindInParents<UICamera>(this.gameObject);

		camera.gameObject.SetActive(false);
	}
	
	//UI가 활성화 됐을 때(Obj가 꺼졌다/켜짐 OO: iOs에서 백버튼 사용할 때 OnApplicationPause함수에서 꺼진것 처럼 처리하는 구문으로 인해 OnEnable함수가 호출됨)
	protected virtual void OnEnable() {
		// The refresh is deferred to the next Update, so data set after enabling is what gets
		// drawn.
		update_ = true;

		if (null != maxLevelSprite) {
			maxLevelSprite.gameObject.SetActive(false);
		}
	}

	//UI가 비활성화 됐을 때
	protected virtual void OnDisable() {
		characterView.Unload(); // 해당 캐릭터 statusInfo 를 정리하고 내림(DOWN)
	}

	// 정보 창에서 선택 / 해제 버튼이 아닌 경우 슬롯번호를 구하면 가운데 슬롯으로 나옴
	int GetDefaultCharacterSlotIndex() {
		// Prefers the slot already holding this character, then the first empty slot among 2 and
		// 3, then falls back to slot 1.
		if (data_.csn == FriendManager.instance.myData.csn) {
			return 1;
		}
		else if (data_.csn == FriendManager.instance.myData.slot2csn) {
			return 2;
		}
		else if (data_.csn == FriendManager.instance.myData.slot3csn) {
			return 3;
		}
		if (FriendManager.instance.myData.slot2csn == 0) {
			return 2;
		}
		else if (FriendManager.instance.myData.slot3csn == 0) {
			return 3;
		}
		return 1;
	}

	// Update is called once per frame
	protected virtual void Update() {
		if(LobbySceneBase.IsCurrentScene(LobbyScene.Manage) && CommonUtil.IsBackKeyPressed(gameObject))		// My Team 화면일때 백버튼을 누르면
			Close();

		if (!update_) { // OnEnable&OnDisable 이 O 일 때
			return;
		}
		update_ = false;

		if (LobbySceneBase.IsCurrentScene(LobbyScene.Manage)) {		// 현재의 화면이 My Team 일때
			teamPanel.SendMessage("HideSelectButtons");

			if (data_ == null) {
				Close();
			}
			else if (!FriendManager.instance.IsExistCharacter(data_.csn)) { // 해당 캐릭터가 보유중이지 않다면
				Close();
			}
			else {
				UpdateUI();
			}
		}
		else if (LobbySceneBase.IsCurrentScene(LobbyScene.UserMonsterInfo)) {
			if (data_ == null) {
				data_ = UserInfoMain.instance.GetCharacterDataBySlotIndex(1);
			}
			UpdateUI();
		}
	}

	protected void UpdateUI() {  // MyTeamPanel 에서 캐릭터 사진 클릭하면 아래와 같은 내용으로 캐릭터 이미지, 레벨을 업데이트 해줌
		
		// Prefabs without a level label put the level into the name label instead.
		if (null == uiLabelLevel) {		// 위치나 형태에 차이가 있어서 null == 조건으로 체크
			uiLabelName.text = "[EEAC4D]" + Localization.Localize("PRIVETOR_COMMON_LEVEL") +data_.level+ "[FFFFFF] " + CharacterDataManager.GetCharacterName(data_.character);
		}
		else {
			int maxLevel = CharacterDataManager.GetMaxLevel(data_.character);	// 레벨 마다 조정된 레벨CSV가 레벨만큼 있으니까.
			if (data_.level < maxLevel) {
				uiLabelLevel.text = string.Format("[EEAC4D]{0}{1} [A4DF09]({2} {3})", Localization.Localize("PRIVETOR_COMMON_LEVEL"), data_.level,Localization.Localize("PRIVETOR_COMMON_EXP_MAX"), maxLevel);
			}
			else {
				uiLabelLevel.text = string.Format("[EEAC4D]{0}{1}", Localization.Localize("PRIVETOR_COMMON_LEVEL"), data_.level);
			}
			
			uiLabelName.text = CharacterDataManager.GetCharacterName(data_.character);
		}

		int grade = CharacterDataManager.GetCharacterGrade(data_.character);
		gradeGauge.SetCharacter(data_.character);

		if (null != enchantLabel) {
			bool isEnchanted = data_.enchant_lv > 0;
			enchantLabel.transform.parent.gameObject.SetActive(isEnchanted);

			// The "Label_none" sibling is shown in place of the enchant level when enchant_lv is
			// 0.
			Transform enableObj = enchantLabel.transform.parent.parent.FindChild("Label_none");
			if (null != enableObj) {
				enableObj.gameObject.SetActive(!isEnchanted);
			}

			if(data_.enchant_lv > 0)
				enchantLabel.text = Localization.Localize("PRIVETOR_COMMON_ENCHANT_LEVEL") + data_.enchant_lv;
		}

		atkTypeLabel.text = CommonUtil.GetAtkTypeText( CharacterDataManager.GetAttackType(data_.character) );		//공격 타입의 텍스트 형태로 바꿈

		UpdateStatus();

		if (null != expGauge) {
			if (data_.level == CharacterDataManager.GetMaxLevel(data_.character)) {
				expGauge.sliderValue = 1;
				expLabel.text = Localization.Localize("PRIVETOR_COMMON_EXP_MAX");
			} else {
				int currentMaxExp = 0;
				if (data_.level > 1) {
					// Experience is cumulative. For example, with a level-1 cap of 100 and a
					// level-2 cap of 250, level 2 with exp 175 gives (175-100)/150, which is 50%.
					currentMaxExp = CharacterDataManager.GetMaxExpByLevel(data_.level - 1);
				}
				int nextMaxExp = CharacterDataManager.GetMaxExpByLevel(data_.level);

				float rate = (float)(data_.exp - currentMaxExp) / (float)(nextMaxExp - currentMaxExp); 
				
				expGauge.sliderValue = rate;
				expLabel.text = Mathf.FloorToInt(rate * 100) + "%";
			}
		}
		
		if (null != selectedSprite) {
			selectedSprite.gameObject.SetActive(IsUsingCharacter());
		}

		if (null != maxLevelSprite) {
			maxLevelSprite.gameObject.SetActive(CharacterDataManager.GetMaxLevel(data.character) == data.level);
		}

		skillIcons.UpdateUI(data_.character);
		characterView.LoadCharacter(1, data_.character, false); //스테이터스 정보의 배경에 캐릭터 이미지를 그림

		UpdateButtonState();
	}
	
	protected virtual void UpdateStatus() {
		sStatusData statusData = CharacterDataManager.GetStatusData(data_.csn, data_.character, data_.level, CharacterType.Player, false);

		hpLabel.text = statusData.hp.ToString();
		atkLabel.text = statusData.atk.ToString();
		defLabel.text = statusData.def.ToString();

		UpdateEquipment();
	}

	void UpdateButtonState(){

		if (null != selectBtn) {
			selectBtn.gameObject.SetActive(!IsUsingCharacter());
		}
		if (null != unselectBtn) {
			// Slot 1 can never be unselected; it can only be changed.
			unselectBtn.gameObject.SetActive(IsUsingCharacter() && GetSlotIndex() != 1);
		}
		if (null != changeBtn) {
			if (!IsUsingCharacter()) {		// myteam에서 아직 설정을 하지 않은 상태일 때
				changeBtn.gameObject.SetActive(false);	// 변경 버튼은 보이지 않게 설정
			}
			else if (GetSlotIndex() == 1 && FriendManager.instance.myData.slot2csn == 0 && FriendManager.instance.myData.slot3csn == 0) {
				changeBtn.gameObject.SetActive(false);
			}
			else {
				changeBtn.gameObject.SetActive(true);	// myteam에서 캐릭터 설정을 다 한 후면 변경 버튼을 보이게 설정
			}
		}

		if (null != uiButtonEnhance) {
			if (data_.enchant_lv >= CharacterDataManager.MAX_ENCHANT_LEVEL) {
				uiButtonEnhance.isEnabled = false;
				uiButtonEnhance.transform.FindChild("Label").GetComponent<UILabel>().text = Localization.instance.Get("MAX_ENHANCE");
			}
			else {
				uiButtonEnhance.isEnabled = true;
				uiButtonEnhance.transform.FindChild("Label").GetComponent<UILabel>().text = Localization.instance.Get("ENCHANT2");
			}
		}

		if (null != uiButtonEvolve) {
			if (data_.grade == data_.maxGrade) {
				uiButtonEvolve.isEnabled = false;
				uiButtonEvolve.transform.FindChild("Label").GetComponent<UILabel>().text = Localization.instance.Get("MAX_EVOLVE");
			}
			else {
				uiButtonEvolve.isEnabled = true;
				uiButtonEvolve.transform.FindChild("Label").GetComponent<UILabel>().text = Localization.instance.Get("EVOLVE");
			}
		}
	}

	void UpdateEquipment() {
		CommonUtil.SetEquipmentSlot(weaponSlot, armorSlot, data.weapon_item_id, data.armor_item_id);

		if(UnlockManager.isOpenAccessory()){
			CommonUtil.SetEquipmentSlot(necklaceSlot, ringSlot, data.necklace_item_id, data.ring_item_id);
		}
	}
	
	bool IsSameSlotIndex() {
		return (GetSelectedSlotIndex() == GetSlotIndex());
	}
	
	// 해당 캐릭터가 myteam 슬롯에 설정되었는지에 대한 체크
	bool IsUsingCharacter() {
		if (data.csn == FriendManager.instance.myData.csn || data.csn == FriendManager.instance.myData.slot2csn || data.csn == FriendManager.instance.myData.slot3csn) {
			return true;
		}
		return false;
	}
	
	// 캐릭터를 myteam 으로 세팅하는 함수
	void ClickSelect() {
		PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb ("MyTeam/Order");
		
		// Closes before messaging teamPanel so the team panel handles the choice with this view
		// gone.
		Close();
		teamPanel.SendMessage("ClickSelectCharacter", data_.csn);
	}
	
	// 캐릭터를 myteam 으로 원복하는 함수
	void ClickUnselect() {
		PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb ("MyTeam/Remove");
		
		Close();
		teamPanel.SendMessage("ClickUnselectCharacter", data_.csn);
	}
	
	int GetSlotIndex() {
		if (data.csn == FriendManager.instance.myData.csn) {
			return 1;
		}
		else if (data.csn == FriendManager.instance.myData.slot2csn) {
			return 2;
		}
		else if (data.csn == FriendManager.instance.myData.slot3csn) {
			return 3;
		}
		return -1;
	}
	
	void UpdateSlotIndex(CustomEventObj evt) {
		// The event argument "slotIndex" must be boxed as an int, or this cast throws.
		slotIndex_ = (int)evt.arguments["slotIndex"];
		UpdateButtonState();
	}
	
	int GetSelectedSlotIndex() {
		return slotIndex_;
	}

	// (UI) My Team 힌 show stat' 터치시 팝업 창에서 악세서리를 보여줄 지 아닐지 처리하는 함수
	protected virtual void HideAccessorySlot()
	{
		// With accessories locked, weapon and armor move into the necklace and ring positions, so
		// those slots must have their layout positions before Start.
		CommonUtil.SetLocalPositionX(weaponSlot.gameObject, necklaceSlot.transform.localPosition.x );
		CommonUtil.SetLocalPositionX(armorSlot.gameObject, ringSlot.transform.localPosition.x );
		
		necklaceSlot.gameObject.SetActive( false );
		ringSlot.gameObject.SetActive( false );
	}

	// 승급 버튼 누르는 함수. 현재 하는 일 없음
	void OnClickEvolve() {
	}
}
