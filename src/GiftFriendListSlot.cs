/*
 * Shows one friend's shortened nickname and downloads their profile picture into a texture. On
 * click it sends ClickGift with the friend's UserData to its parent transform. SetData must run
 * first, since UpdateUI and ClickGift both read the stored UserData.
 */
using UnityEngine;
using System.Collections;

public class GiftFriendListSlot : MonoBehaviour
{
	public UILabel		nameLabel;
	public UITexture	profileTexture;
	
	private UserData	userData_;
	
	#region PROTECTED METHODS
	
    private void SetData(UserData userData)
    {
        userData_ = userData;
        UpdateUI();
    }
	
    private void UpdateUI()
    {
        nameLabel.text = CommonUtil.CompactNickname(userData_.data.nickName, 10);

		// Stopping the coroutine by name first cancels a download still running for earlier data,
		// so the old reply can't replace the new picture.
		StopCoroutine("LoadProfileImage");
		StartCoroutine("LoadProfileImage", userData_.data.pictureUrl);
    }

    private IEnumerator LoadProfileImage(string url)
    {
        using(WWW www = new WWW(url))
        {
            yield return www;

            if(string.IsNullOrEmpty(www.error) && true == www.isDone)
            {
				bool isGifImage = www.bytes[0] == 0x47 && www.bytes[1] == 0x49 && www.bytes[2] == 0x46;
				if (isGifImage)
				{
					profileTexture.mainTexture = GifDecoder.Decode(www.bytes);
				}
				else
				{
                	profileTexture.mainTexture = www.texture;
				}
				// The picture object is hidden when no texture came out. A failed request leaves
				// the texture as it was.
				profileTexture.gameObject.SetActive(null != profileTexture.mainTexture);
            }
        }
    }
	
	private void ClickGift()
	{
		transform.parent.SendMessage("ClickGift", userData_);
	}
	
	#endregion
}
