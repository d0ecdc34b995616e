/*
 * Fills one ranking row: a medal sprite for ranks 1 to 3 or the rank number otherwise, a nickname
 * shortened to 7, the clear time, and up to three character icons. The profile image is loaded
 * with the user's character as extra input to the loader.
 */
using UnityEngine;

public class DungeonUserSlot : MonoBehaviour {
	public UISprite rankSprite;
	public UILabel rankLabel;
	public UITexture profileTexture;
	public UILabel nameLabel;
	public UILabel timeLabel;
	public UISprite[] iconSprites;

	void OnDisable() {
	}

	public void UpdateUI(string nick, string profile_image_url, int rank, int sec, int ctype1, int ctype2, int ctype3, string userid) {
		gameObject.SetActive(true);

		// Rows are reused, so both the sprite and the label are reset for every rank.
		if (rank == 1) {
			rankSprite.spriteName = "ico_1st";
		} else if (rank == 2) {
			rankSprite.spriteName = "ico_2nd";
		} else if (rank == 3) {
			rankSprite.spriteName = "ico_3rd";
		} else {
			rankLabel.text = rank.ToString();
		}

		if (null != rankLabel && rank <= 3) {
			rankLabel.text = string.Empty;
		}
		rankSprite.gameObject.SetActive(rank <= 3);

		nameLabel.text = CommonUtil.CompactNickname(nick, 7);
		timeLabel.text = TimerManager.GetTimeString(sec);
		// The first character icon is always set; the second and third show only for ids above 0.
		iconSprites[0].spriteName = ctype1.ToString();

		if (ctype2 > 0) {
			iconSprites[1].gameObject.SetActive(true);
			iconSprites[1].spriteName = ctype2.ToString();			
		} else {
			iconSprites[1].gameObject.SetActive(false);			
		}

		if (ctype3 > 0) {
			iconSprites[2].gameObject.SetActive(true);
			iconSprites[2].spriteName = ctype3.ToString();
		} else {
			iconSprites[2].gameObject.SetActive(false);
		}

		SingletonMono<ImageCacheLoader>.Instance.LoadImage(profile_image_url, profileTexture, userid, GetCharacter(userid));
	}

	/// <summary>
	/// Returns the player's own character for their id, a known user's character otherwise, and -1
	/// for anyone not found.
	/// </summary>
	private int GetCharacter(string userid) {
		if (FriendManager.instance.IsMyUserId(userid)) {
			return FriendManager.instance.GetMyCharacter();
		}

		UserData data = FriendManager.instance.FindUserData(userid);
		if (data != null) {
			return data.character;
		}

		return -1;
	}
}
