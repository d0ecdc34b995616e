using UnityEngine;

/// <summary>
/// A social-network profile. openid is the game account id and is kept by Clear.
/// </summary>
[System.Serializable]
public class FriendData
{
	public string fbid;
	public string nickName;
	public string openid;
	public string pictureUrl;
	public bool isRequested;

	public void Clear()
	{
		fbid = nickName = pictureUrl = string.Empty;
		isRequested = false;
	}
}
