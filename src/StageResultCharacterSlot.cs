/*
 * Shows one character's level and experience after a stage and can animate the bar from the old
 * experience to the new. SetData must run first, because it stores the id and old experience that
 * UpdateRoutine reads.
 */
using UnityEngine;
using System.Collections;

public class StageResultCharacterSlot : MonoBehaviour {

	public UISprite iconSprite;
	public UILabel nameLabel;
	public UILabel expLabel;
	
	public GameObject levelMaxLabel;
		
	public UISlider expSlider;
	
	/// <summary>
	/// Id of the slot's character, saved by SetData for UpdateRoutine.
	/// </summary>
	private int csn_;
	private int prevExp_;
	/// <summary>
	/// Last level drawn; UpdateExp compares against it to play the level-up sound.
	/// </summary>
	private int prevLevel_;
	
	void Awake()
	{
		gameObject.SetActive(false);	
	}
	
	/// <summary>
	/// An unowned character returns early, so the slot stays hidden from Awake. During the stage
	/// tutorial, the character's exp is overwritten with 120.
	/// </summary>
	public void SetData(int csn, int prevExp)
	{
		if (!FriendManager.instance.IsExistCharacter(csn)) 
		{
			return;
		}
		
		csn_ = csn;
		prevExp_ = prevExp;
		
		gameObject.SetActive(true);
		
		CharacterData data = FriendManager.instance.GetMyCharacterData(csn);
		
		iconSprite.spriteName = data.character.ToString();
		
		int prev = prevExp_;
		
		if (FriendManager.instance.IsTutorialPlaying(TUTORIAL_STEP.STAGE))
		{
			data.exp = 120;
		}
		// Setting prevLevel_ first stops the first draw from playing the level-up sound.
		prevLevel_ = CharacterDataManager.GetLevel(prev, data.character);
		UpdateExp(data, prev);	
	}
	
	/// <summary>
	/// Starts the animation only if the slot is active in the hierarchy.
	/// </summary>
	public void OnUpdateRoutine()
	{
		if(gameObject.activeInHierarchy)
			StartCoroutine("UpdateRoutine");	
	}

	/// <summary>
	/// Plays a sound whenever the level differs from the last one drawn. At max level the bar and
	/// label read 100%.
	/// </summary>
	void UpdateExp(CharacterData data, int exp)
	{
		int level = CharacterDataManager.GetLevel(exp, data.character); 
		
		if(prevLevel_ != level)
		{
			AudioManager.PlaySFX("level up", 0.5f);
		}
		prevLevel_ = level;
		
		nameLabel.text = "[FF0000]" + Localization.Localize("PRIVETOR_COMMON_LEVEL") + level + "[-] " + data.name;
		if(level == CharacterDataManager.GetMaxLevel(data.character))
		{
			expSlider.sliderValue = 1;
			expLabel.text = "100%";
			levelMaxLabel.SetActive(true);
		}
		else
		{
			//이경우 레벌이 1인 경우 분모가 0이 되므로 분홍 닷셋이 된다.
			int prevExp = 0;
			// Example: at level 3, if level 2 caps at 100 and level 3 at 250, then exp 175 gives
			// 75/150, which is 0.5 and shows "50%".
			if(level > 1)
				prevExp = CharacterDataManager.GetMaxExpByLevel(level-1);
			
			int nextExp = CharacterDataManager.GetMaxExpByLevel(level);
			float exp_rate = (float)(exp - prevExp) / (float)(nextExp - prevExp);
			expSlider.sliderValue = exp_rate;
			expLabel.text = Mathf.FloorToInt(exp_rate * 100) + "%";
			levelMaxLabel.SetActive(false);
		}
	}
	
	/// <summary>
	/// After 0.5 seconds, t rises by half of each frame's time, so experience sweeps from the old
	/// value to data.exp over about 2 seconds. Level-ups along the way play their sound.
	/// </summary>
	IEnumerator UpdateRoutine()
	{
		CharacterData data = FriendManager.instance.GetMyCharacterData(csn_);
		int prev = prevExp_;
		int next = data.exp;
		float t = 0.0f;
		
		prevLevel_ = CharacterDataManager.GetLevel(prev, data.character);
		UpdateExp(data, prev);				
		
		yield return new WaitForSeconds(0.5f);
		while(true) 
		{
			t += Time.deltaTime * 0.5f;
			
			UpdateExp(data, (int)Mathf.Lerp(prev, next, t));
			
			// The frame where t reaches 1 draws the exact final value before the loop stops.
			if(1.0f <= t) break;
			yield return 0;
		}
		
		
	}
}
