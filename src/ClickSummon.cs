/*
 * Runs the friend-summon button. It is deactivated when no friend user id is set, in tutorials,
 * and in Survivor and Boss modes. Awake shows the chosen friend's picture and sprite, using the
 * random friend when that friend is the one chosen. A click asks LevelManager.SummonParty.
 * SummonStart then shows the blocking disabled state and a countdown that Update runs down, and
 * SummonEnd cuts it to zero.
 */
using NMSGSV;
using UnityEngine;

public class ClickSummon : MonoBehaviour {

	public GameObject enabledObject;
	public GameObject disabledObject;

	private UILabel label_;
	private UITexture texture_;

	public UISprite	iconSprite;

	bool bUpdate_;

	private float remainSummonTimer
	{
		get { return remainSummonTimer_.Get(); }
		set { remainSummonTimer_.Set(value); }
	}
	
	/// <summary>
	/// The remaining time is kept in a CSecureVar and read and written only through the property's
	/// Get and Set.
	/// </summary>
	private CSecureVar<float> remainSummonTimer_ = new CSecureVar<float>(0.0f);

	void Awake()
	{
		if(string.IsNullOrEmpty(SharedData.friendUserId)
		   || SharedData.IsTutorial()
		   || SharedData.GetGameMode() == GameMode.Survivor
		   || SharedData.GetGameMode() == GameMode.Boss
		)
		{
			this.gameObject.SetActive(false);
		}
		else
		{
		label_ = GetComponentInChildren<UILabel>();
		texture_ = GetComponentInChildren<UITexture>();
		label_.gameObject.SetActive(false);


		if(string.IsNullOrEmpty(SharedData.friendUserId))
		{
			enabledObject.SetActive(false);
			disabledObject.SetActive(true);
		}
		else
		{
			enabledObject.SetActive(true);
			disabledObject.SetActive(false);
		}
		}



		// This part runs whatever the branch above did, including on an object that was just
		// deactivated.
		UserData userData = FriendManager.instance.FindUserData(SharedData.friendUserId);

		// In a tutorial, the object is briefly activated so its children can be cached and set,
		// then it is deactivated again.
		if(SharedData.IsTutorial())
		{
			this.gameObject.SetActive(true);
			label_ = GetComponentInChildren<UILabel>();
			texture_ = GetComponentInChildren<UITexture>();
			label_.gameObject.SetActive(false);
			enabledObject.SetActive(true);
			disabledObject.SetActive(false);
			this.gameObject.SetActive(false);
		}

		// A friend id not found in the friend data matches the random friend only when that
		// friend's userid is equal to it.
		if(null == userData)
		{
			if(null != SharedData.friendUserId
			   && null != FriendManager.instance.RandomFriendData
			   && SharedData.friendUserId == FriendManager.instance.RandomFriendData.userid)
			{
				userData = FriendManager.instance.RandomFriendData;
			}
		}

		// Without user data, the icon sprite is hidden and no picture is loaded.
		if(userData != null)
		{
			string imageUrl = userData.data.pictureUrl;

			SingletonMono<ImageCacheLoader>.Instance.LoadImage(imageUrl, texture_, userData.userid, userData.character );

			iconSprite.spriteName = userData.spriteName;
		}
		else
		{
			iconSprite.gameObject.SetActive(false);
		}
	}

	void OnDestroy()
	{
		// The random friend, and the choice of it, are cleared only if it was the one used here.
		if(null != FriendManager.instance.RandomFriendData
		   && FriendManager.instance.RandomFriendData.userid == SharedData.friendUserId)
		{
			FriendManager.instance.RandomFriendData = null;
			SharedData.friendUserId = null;
		}
	}

	void OnClick()
	{
		if(!LevelManager.instance.isControlEnabled())
			return;
		
		if(Time.timeScale <= 0)
			return;
		
		// After SummonStart, nothing in this class reactivates enabledObject or hides
		// disabledObject, so later clicks keep returning here.
		if(disabledObject.activeSelf)
			return;


		LevelManager.instance.SummonParty();
	}

	/// <summary>
	/// The click guard above is blocked by showing disabledObject, and bUpdate_ starts the
	/// countdown in Update.
	/// </summary>
	void SummonStart(float timer)
	{
		remainSummonTimer = timer;
		label_.gameObject.SetActive(true);
		disabledObject.SetActive(true);
		enabledObject.SetActive(false);
		bUpdate_ = true;
	}
	
	void SummonEnd()
	{
		remainSummonTimer = 0;
	}

	/// <summary>
	/// The countdown stops on the first frame the timer is zero or below, which hides the label.
	/// SummonEnd relies on this.
	/// </summary>
	void Update()
	{
		if(!bUpdate_)
			return;

		if(remainSummonTimer > 0)
		{
			remainSummonTimer -= Time.deltaTime;
			// The cast truncates the label: 4.7 seconds shows as "4".
			label_.text = ((int)remainSummonTimer).ToString();
		}
		else
		{
			label_.gameObject.SetActive(false);
			bUpdate_ = false;
		}

	}

	/// <summary>
	/// Restarts Update. With time left the countdown resumes; at zero the next frame only hides the
	/// label again.
	/// </summary>
	public void Reset()
	{
		bUpdate_ = true;
	}
}
