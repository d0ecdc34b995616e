using UnityEngine;

/// <summary>
/// Another user as the friend, ranking and helper lists know him. data is his social-network
/// profile.
/// </summary>
[System.Serializable]
public class UserData : CustomScoreData
{
	public string userid;
	public string nick;
	public int level;
	public int character;
	public int friendship;
	public FriendData data = new FriendData();
	public FRIEND_STATE buddystate;
	public bool isNew;
	public bool message_blocked;
	public TimerData login_timer;
	public TimerData send_timer;
	public TimerData recv_timer;
	public TimerData pickup_timer;
	public TimerData key_timer;

	public bool isFriend { get { return buddystate == FRIEND_STATE.ISFRIEND; } }

	/// <summary>
	/// A social-network friend: his fbid is in the player's social-network friend list.
	/// </summary>
	public bool isRealFriend
	{
		get { return data != null && !string.IsNullOrEmpty(data.fbid) && FriendManager.instance.GetRealFriendIndex(data.fbid) >= 0; }
	}

	/// <summary>
	/// A social-network friend with no game account: added from his FriendData alone, no userid.
	/// </summary>
	public bool isDummyFriend { get { return string.IsNullOrEmpty(userid); } }

	public bool isMessageBlocked { get { return message_blocked; } }

	/// <summary>
	/// Character icon sprites are named by character id.
	/// </summary>
	public string spriteName { get { return character.ToString(); } }
}
