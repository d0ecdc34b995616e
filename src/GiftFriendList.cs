/*
 * Fills a custom grid with the friends that have a user id and are marked as real friends. It
 * rebuilds on Start and on each later enable, and clears the grid on disable. ClickGift passes a
 * chosen UserData on to shopItemList.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GiftFriendList : MonoBehaviour
{
	public GameObject	prefab;
    public ShopItemList shopItemList;

	private bool		isStarted_ = false;
	
	void Start()
	{
		isStarted_ = true;
		UpdateList();
	}
	
	void OnEnable()
	{
		// OnEnable runs before Start on the first activation, so the list is built only after
		// Start has set the flag.
		if(false == isStarted_)
		{
			return;	
		}
		
		UpdateList();
	}
	
	void OnDisable()
	{
		UIGrid grid = GetComponent<UIGrid>();
		grid.Clear();
	}
	
	#region PROTECTED METHODS
	
	private void UpdateList()
	{
		// 프렌드 목록 중에서 게임 내 친구인 사람들만 뿌려야 함.
		List<object> friendList = new List<object>();
		IList<UserData> userList = FriendManager.instance.GetFriendList();
		for (int i = 0, max = userList.Count; i < max; ++i)
		{
			if (string.IsNullOrEmpty(userList[i].userid))
			{
				continue;
			}
			
			if (false == userList[i].isRealFriend)
			{
				// 게임 내의 친구가 아님.
				continue;
			}
			
			friendList.Add(userList[i]);
		}
		
		UICustomGrid grid = GetComponent<UICustomGrid>();
        grid.SetDataList(prefab, friendList);
    }
	
        
    private void ClickGift(UserData userData)
    {
        shopItemList.SendMessage("ClickGift", userData);
    }
	
	#endregion
}
