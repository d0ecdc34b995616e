/*
 * Shows a user id inside a chat line as an underlined link that opens that user's profile in the
 * lobby. Its text and color depend on whether the id belongs to the local player, a system sender,
 * a real friend or a buddy.
 */
using UnityEngine;

public class ChatId : MonoBehaviour
{
	public UILabel label;
	public UISprite lineSprite;
	public bool disableClick = false;
	private string id_;
	private string openid_;

	// Use this for initialization
	void Awake()
	{
	}

	void OnClick()
	{
		if (CommonUtil.IsInLobby() == false)
			return;

		FriendInfoPopup.instance.SearchUser(id_, openid_);
	}

	public float SetId(string openid, string id, bool isSystem)
	{
		id_ = id;
		openid_ = openid;
		// GetString may already turn off clicking, when the id is the local player's.
		label.text = GetString(openid, id, isSystem);
		Vector2 size = CommonUtil.CalculatePrintedSize( label);

		if (disableClick) {
			DisableClick();
		} else {
			BoxCollider box = GetComponent<BoxCollider>();
			// The collider is centered half the printed size right of and below the label origin,
			// so it covers the text; a 120x30 label gives center (60, -15).
			box.center = new Vector3(size.x * 0.5f, -size.y * 0.5f, -4f);
			box.size = new Vector3(size.x, size.y, 1f);	
			lineSprite.transform.localScale = new Vector3(size.x, 2f, 1f);
		}
		// The returned width lets the caller move its x offset past this id.
		return size.x;
	}

	void DisableClick()
	{
		lineSprite.gameObject.SetActive( false);
		collider.enabled = false;
	}

	private string GetString(string openid, string id, bool isSystem)
	{
		if (FriendManager.instance.myData.userid == openid) {
			DisableClick();
			if (!isSystem) {
				label.color = new Color(0.99f, 0.83f, 0.26f);
				return string.Format (Localization.Localize("CHAT8"), id);
			}
		}

		// System ids are colored red and shown bare, ahead of any friend check.
		if (isSystem) {
			lineSprite.color = Color.red;
			label.color = Color.red;
			return id;
		}

		UserData user = FriendManager.instance.FindUserData (openid);
		if (user != null) {
			// Friends
			if (user.isRealFriend)	{
				lineSprite.color = new Color(0.38f, 1f, 0.27f);
				label.color = new Color(0.38f, 1f, 0.27f);
				return id + " (" + user.data.nickName + ")";
			}
			else if (user.buddystate == FRIEND_STATE.ISFRIEND) {
				return string.Format (Localization.Localize("CHAT9"), id);
			}
		}
		return id;
	}
}
