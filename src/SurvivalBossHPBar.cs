/*
 * Tracks a linked AI's HP on a slider next to its owner's nickname and picture, and hides itself
 * two seconds after HP reaches zero. Link sets the target, and Update redraws only when HP has
 * changed.
 */
using UnityEngine;
using System.Collections;

public class SurvivalBossHPBar : MonoBehaviour {
	UILabel label_;
	UISlider slider_;
	UITexture profile_;
	public UISprite profileEmpty_;

	AI linkedAI_;
	int prevHP_;

	void Awake()
	{
		slider_ = gameObject.GetComponentInChildren<UISlider>();
		label_ = gameObject.GetComponentInChildren<UILabel>();
		profile_ = gameObject.GetComponentInChildren<UITexture>();

		NGUITools.SetActive(gameObject, false);
	}

	void Update()
	{
		if (null == linkedAI_)return;

		if (prevHP_ != linkedAI_.status.hp)
		{
			// Fill is hp over maxhp: 300 of 1200 gives 0.25.
			float hp = (float)linkedAI_.status.hp / (float)linkedAI_.status.maxhp;
			slider_.sliderValue = hp;

			prevHP_ = linkedAI_.status.hp;

			if (0 == prevHP_)
			{
				// Hide
				StartCoroutine("HideRoutine");
			}
		}
	}

	public void Link(AI ai)
	{
		linkedAI_ = ai;
		prevHP_ = ai.status.hp;
		slider_.sliderValue = (float)linkedAI_.status.hp / (float)linkedAI_.status.maxhp;

		// Name and picture are looked up only while the label is empty; HideRoutine clears it, so
		// the next Link looks them up again.
		if (string.IsNullOrEmpty(label_.text))
		{
			UserData data = FriendManager.instance.FindUserDataByCharacter(ai.characterId);

			if (null == data)
			{
				profileEmpty_.gameObject.SetActive(false);
				profile_.gameObject.SetActive(false);
				label_.text = string.Empty;
			}
			else
			{
				SetUserData(data.nick, data.data.pictureUrl);
			}
		}
	}

	void SetUserData(string nick, string profile_url)	
	{
		// Nicknames longer than 8 characters keep their first 8 and gain "...".
		if (nick.Length > 8)	
		{
			label_.text = nick.Substring(0, 8) + "...";
		}
		else
		{
			label_.text = nick;
		}
		
		profile_.gameObject.SetActive(true);
		profileEmpty_.gameObject.SetActive(true);

		SingletonMono<ImageCacheLoader>.Instance.LoadImage(profile_url, profile_, null, -1);	

		linkedAI_.SetProfile(profile_url, null);
	}

	IEnumerator HideRoutine()
	{
		yield return new WaitForSeconds(2f);

		profile_.mainTexture = null;
		label_.text = string.Empty;

		NGUITools.SetActive(gameObject, false);
	}
}
