/*
 * Registers itself as the static instance and with the lobby scene, and refreshes cash, coin and
 * friendship labels from FriendManager's player data each time it is enabled.
 */
using UnityEngine;

public class UserMonsterInfo : MonoBehaviour {
	
	public UILabel cashLabel;
	public UILabel coinLabel;
	public UILabel friendPointLabel;
	
	public static UserMonsterInfo instance;
	
	void Awake() {
		instance = this;
		
		if(LobbySceneBase.instance != null)
			LobbySceneBase.instance.userMonsterInfoMain = gameObject;
	}
	
	void OnDestroy() {
		instance = null;
	}
	
	void OnEnable() {
		UpdateUI();
	}
	
	void UpdateUI() {
		MyData m = FriendManager.instance.myData;
		
		// A negative cash amount is shown as a dash.
		if(m.cash >= 0) {
			cashLabel.text = CommonUtil.GetNumFromLanguage(m.cash);
		}
		else {
			cashLabel.text = "-";
		}
		
		coinLabel.text = CommonUtil.GetNumFromLanguage(m.coin);
		friendPointLabel.text = m.friendship + "/1000";
	}
}
