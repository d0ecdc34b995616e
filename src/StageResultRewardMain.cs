/*
 * Shows the stage-result reward dice. Reward entries are collected from the server reply or from a
 * fixed tutorial set, and activating the object starts the dice intro. Start plays the "start"
 * animation under white ambient light and sets mReady when it ends. ClickDice then runs
 * RollingDice, which plays an ending clip chosen by reward count, restores the light, spawns one
 * reward item per entry and opens the result panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StageResultRewardMain : MonoBehaviour {

	public UILabel errorLabel;
	public LevelResultUIPanel resultPanel;
	
	public GameObject simpleRewardItem;
	
	public GameObject dice;
	public GameObject diceEffect;
	
	public Camera diceCamera;
	
	/// <summary>
	/// Reward entries in arrival order; the count picks the ending clip and the number of spawned
	/// items.
	/// </summary>
	List<StageResultRewardData> mDataList = new List<StageResultRewardData>();
	
	public UISprite uiSpriteTitle;
	
	/// <summary>
	/// Values match the "type" field of each dropped item, starting at 1.
	/// </summary>
	public enum RewardType
	{
		Character = 1,
		Coin,
		Equipment,
	}
	
	bool mReady;
	Color mAmbientLight;

	/// <summary>
	/// Becomes true once any reward carries a non-zero check_message, and stays true until the
	/// notice is shown.
	/// </summary>
	bool mRewardSentByMessage;

	public void TutorialSetData()
	{
		StageResultRewardData tutorialDataFriend = new StageResultRewardData();
		tutorialDataFriend.character = 1006;
		mDataList.Add(tutorialDataFriend);
		
		StageResultRewardData tutorialDataCoin = new StageResultRewardData();
		tutorialDataCoin.coin = 300;
		mDataList.Add(tutorialDataCoin);
		
		StageResultRewardData tutorialDataItem = new StageResultRewardData();
		tutorialDataItem.item = 1002;
		mDataList.Add(tutorialDataItem);
		
		// On first activation Start runs the dice intro, so entries must already be in mDataList.
		gameObject.SetActive(true);
	}
	
	// Use this for initialization
	IEnumerator Start ()
	{
		diceCamera.gameObject.SetActive(false);
		
		// The scene's ambient light is saved here and restored in RollingDice before the rewards
		// appear.
		mAmbientLight = RenderSettings.ambientLight;
		RenderSettings.ambientLight = Color.white;
		
		mReady = false;
		uiSpriteTitle.gameObject.SetActive(true);
		dice.animation.Play("start", PlayMode.StopAll);
		
		// Waits one frame before raising the dice camera depth and showing it.
		yield return null;
		
		diceCamera.camera.depth = 3f;
		diceCamera.gameObject.SetActive(true);	
		
		AnimationClip startClip = dice.animation.GetClip("start");
		
		yield return new WaitForSeconds(startClip.length);
		
		mReady = true;
		
		if (SharedData.IsTutorial())
		{
			TutorialUI.Show(27, null);
		}
	}
	
	public void SetRewardData(string text)
	{
		RewardData rewardData = new RewardData(new JSONObject(text));
		for (int i = 0; i < rewardData.dropitemlist.Length; ++i) {
			StageResultRewardData data = new StageResultRewardData();
			JSONObject jsonObject = rewardData.dropitemlist [i];
			int type = jsonObject.GetInt ("type");

			switch(type) {
			case (int)RewardType.Character: {
				int check_message = jsonObject.GetInt ("check_message");
				// Once set, later items with check_message 0 do not clear the flag.
				if (!mRewardSentByMessage) mRewardSentByMessage = System.Convert.ToBoolean(check_message);
				int csn = 0;
				int ctype = 0;
				bool new_char_hist = false;
				// check_message 0 means the character is added to the local roster and history
				// now; otherwise only its type is read for display.
				if (check_message == 0) {
					ctype = jsonObject.GetInt ("ctype");
					csn = jsonObject.GetInt ("csn");

					new_char_hist = jsonObject.GetInt("new_char_hist") == 0 ? false : true;
					
					CharacterData characterData = new CharacterData ();
					characterData.csn = csn;
					characterData.character = ctype;

					FriendManager.instance.AddMyCharacter (characterData);
					CharacterDataManager.SetHistoryNew (ctype, new_char_hist);
					NMLog.GetChar (csn, ctype, false);
				}
				else ctype = jsonObject.GetInt ("ctype");

				data.character = ctype;
				break;
			}
			case (int)RewardType.Coin: {
				int coin = jsonObject.GetInt("coin");
				data.coin = coin;
				NMLog.GetCoin(coin, false);
				break;
			}
			case (int)RewardType.Equipment: {
				int check_message = jsonObject.GetInt ("check_message");
				if (!mRewardSentByMessage) mRewardSentByMessage = System.Convert.ToBoolean(check_message);
				int isn = 0;
				int item_id = 0;
				if (check_message == 0) {
					isn = jsonObject.GetInt ("isn");
					item_id = jsonObject.GetInt ("item_id");

					data.item = item_id;

					FriendManager.instance.AddInventory(isn, item_id);
					NMLog.GetItem(isn, item_id, false);
				}
				else item_id = jsonObject.GetInt ("item_id");

				data.item = item_id;
				break;
			}
			}
			// An item whose type matches no case is still added as an empty entry.
			mDataList.Add(data);
		}
		
		gameObject.SetActive(true);
	}

	void ClearErrorLabel()
	{
		errorLabel.text = string.Empty;
	}

	void ShowMessageNotice()
	{
		errorLabel.text = Localization.Localize ("ERROR40");
	}
	
	void ClickDice()
	{
		// mReady blocks clicks during the intro and after the first roll, so the dice rolls once.
		if (mReady)
		{
			mReady = false;
			uiSpriteTitle.gameObject.SetActive(false);
			StartCoroutine("RollingDice");
		}
	}
	
	IEnumerator RollingDice()
	{
		// The clip name comes from the entry count: three rewards give "end03". With no such clip
		// the wait below is zero.
		AnimationClip endClip = dice.animation.GetClip("end0" + mDataList.Count);
		if (endClip != null)
			dice.animation.Play(endClip.name);

		AudioManager.PlaySFX("dice_01");

		// Ends the wait 0.3 seconds before the clip finishes.
		yield return new WaitForSeconds(endClip != null ? endClip.length - 0.3f : 0f);
		
		RenderSettings.ambientLight = mAmbientLight;
		diceCamera.camera.depth = 2f;
		
		diceEffect.transform.position = dice.transform.FindChild("Bone001").position;
		diceEffect.gameObject.SetActive(true);
		
		AudioManager.PlaySFX("dice_02");
		
		for (int i = 0; i < mDataList.Count; i++)
		{
			GameObject item = NGUITools.AddChild(gameObject, simpleRewardItem);
			item.GetComponent<StageResultRewardItem>().Init(mDataList[i]);

			// Each item tweens to (1000, 700, 0) over 0.3 seconds, and items start 0.1 seconds
			// apart.
			TweenPosition.Begin(item, 0.3f, new Vector3(1000f, 700f, 0f));

			yield return new WaitForSeconds(0.1f);
		}
		
		yield return new WaitForSeconds(0.2f);
		
		resultPanel.ShowStageResultPanel(mDataList);
		// The notice label is shown only when some reward went by message, and the flag is reset
		// afterwards.
		errorLabel.gameObject.SetActive (mRewardSentByMessage);
		if (mRewardSentByMessage)
		{
			ShowMessageNotice();
			mRewardSentByMessage = false;
		}

		if (SharedData.IsTutorial()) {
			TutorialUI.Show(28, null);
		}
	}
}
