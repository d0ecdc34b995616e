/*
 * Shows the stage-clear reward popup. Show reads the cleared stage and notice type from
 * SharedData, and only when the reward table gives a nonzero character index does it fill in the
 * character picture, name and message and activate the panel.
 */
using UnityEngine;

public class ClearRewardPanel : MonoBehaviour {
	public UILabel _labelMessage;
	public UITexture _textureCharacter;
	public UILabel _labelCharacterName;
	
	private int _clearedStageIndex;
	private ClearRewardNoticeType _noticeType;
	
	public void Show() {
		_clearedStageIndex = SharedData.stageIndex;
		_noticeType = SharedData.clearRewardNoticeType;
		
		int rewardCharacterIdx = StageClearRewardTable.Instance.GetRewardCharacterIdx(_clearedStageIndex);
		
		if (rewardCharacterIdx != 0) {
			SetRewardCharacter();
			SetMessageLabel();
			gameObject.SetActive(true);
		}
	}

	void SetRewardCharacter() {
		int idx = StageClearRewardTable.Instance.GetRewardCharacterIdx(_clearedStageIndex);
		string name = CharacterDataManager.GetCharacterName(idx);
		
		CommonUtil.SetCharacterTexture(_textureCharacter, idx);
		
		_labelCharacterName.text = name;
	}
	
	void SetMessageLabel() {
		string rawMessage = null;
		
		if (_noticeType == ClearRewardNoticeType.Notify) {
			rawMessage = Localization.instance.Get("CLEARREWARD1");
		} else if(_noticeType == ClearRewardNoticeType.Reward) {
			rawMessage = Localization.instance.Get("CLEARREWARD2");
		} else {
			rawMessage = string.Empty;
		}
		
		StageTheme stageTheme = CommonUtil.GetStageTheme(_clearedStageIndex);
		
		// The theme's integer value fills the {0} slot of the localized text; for any other notice
		// type the empty format string gives an empty message.
		_labelMessage.text = string.Format(rawMessage, (int)stageTheme);
	}
}
