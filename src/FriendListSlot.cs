using UnityEngine;
using System.Collections;
using LitJson;

/// <summary>
/// System that shows all details about a friend in the list
/// </summary>
public class FriendListSlot : MonoBehaviour {
	// 붙는 프리팹마다 구성이 조금 다름
	public UISprite sprite;
	public GameObject selectedSprite;
	public UILabel levelLabel;
	public UILabel enchantLabel;
	public UIAtkTypeIcons atkType;
	public UILabel timeLabel;

	[HideInInspector]
	public UserData userData_;
	
	void Start() {
		
	}
	
	/// <summary>
	/// Called by FriendList through SendMessage; it must run before any click or timer, since those
	/// read data.
	/// </summary>
	void SetData(UserData userData) {	// 이 userData_(UserData) 는 친구 리스트의 user 하나하나의 내용임
		userData_ = userData;

		UpdateUI();
	}

	void UpdateUI() {
		levelLabel.text = Localization.Localize("PRIVETOR_COMMON_LEVEL") + data.level;
		sprite.spriteName = data.spriteName;
		atkType.attackType = CharacterDataManager.GetAttackType(data.character);
		enchantLabel.transform.parent.gameObject.SetActive(false);

		onSelectFriend();
	}

	// 캐릭터 아이콘을 클릭한 이벤트
	void OnClick() {
		// A slot on cooldown cannot be selected, but clicking the already-selected slot always
		// unselects it.
		if (userData_.userid != SharedData.friendUserId) { // 자신이 클릭한 아이콘이 아닐 때
			if(data.pickup_timer.remainTime <= 0){
				transform.parent.SendMessage("SelectFriend", userData_, SendMessageOptions.DontRequireReceiver);
			}
		}
		else {
			transform.parent.SendMessage("UnselectFriend", SendMessageOptions.DontRequireReceiver);
		}
	}

	void onSelectFriend(){
		if(data.pickup_timer.remainTime <= 0){		// 쿨타임이 다 돌았으며
			selectedSprite.SetActive(userData_.userid == SharedData.friendUserId); // 선택된 유저에 체크가 맞는지에 따라 selected 스프라이트 표시 or NOT

			timeLabel.transform.parent.gameObject.SetActive(false);
			// StopCoroutine by name only stops routines that were started by name, which is why
			// the start call also uses the string.
			StopCoroutine ("TimerRoutine");
		}
		else{										// 쿨타임 중
			selectedSprite.SetActive(false);

			timeLabel.transform.parent.gameObject.SetActive(true);
			// onSelectFriend runs again on every broadcast, so the running TimerRoutine is stopped
			// before a new one starts, and only one of them calls Elapse.
			StopCoroutine ("TimerRoutine");
			StartCoroutine ("TimerRoutine");
		}
	}

	IEnumerator TimerRoutine() {
		while (true) {
			data.pickup_timer.Elapse();
			timeLabel.text = string.Format( Localization.Localize ("FRIEND100"), TimerManager.GetTimeString((int)data.pickup_timer.remainTime));
			// When the cooldown reaches zero, the slot switches to the selectable state and the
			// loop ends.
			if(data.pickup_timer.remainTime <= 0){
				onSelectFriend();
				yield break;
			}

			yield return new WaitForSeconds(1);
		}
	}
	
	public UserData data {
		get { return userData_; }
	}
}
