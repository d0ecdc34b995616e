/*
 * Shows a badge with the count of new items in one lobby category, or the sum over all categories
 * for NEW_ALL. Start subscribes MessageUpdate to the message and/or mission update events that
 * match the category. OnEnable also refreshes the count, so the badge updates on those events and
 * whenever it becomes active again.
 */
using UnityEngine;

public class NewIcon : MonoBehaviour {
	public LOBBY_NEW_MARK status;
	public GameObject new_icon;
	public UILabel countLabel;
	
	void Start() {
		switch( status ) {
		case LOBBY_NEW_MARK.NEW_MESSAGE:
		case LOBBY_NEW_MARK.NEW_HISTORY:
			SingletonMono<EventManager>.Instance.addEventListener( 
				CustomEventObj.UI_MSG_NEW_UPDATE, 
				gameObject, 
				"MessageUpdate");	
			break;
		case LOBBY_NEW_MARK.NEW_MISSION:
			SingletonMono<EventManager>.Instance.addEventListener( 
				CustomEventObj.UI_MISSION_NEW_UPDATE, 
				gameObject, 
				"MessageUpdate");	
			break;
		case LOBBY_NEW_MARK.NEW_ALL:
			SingletonMono<EventManager>.Instance.addEventListener( 
				CustomEventObj.UI_MSG_NEW_UPDATE, 
				gameObject, 
				"MessageUpdate");	
			SingletonMono<EventManager>.Instance.addEventListener( 
				CustomEventObj.UI_MISSION_NEW_UPDATE, 
				gameObject, 
				"MessageUpdate");	
			break;
		}
	}
	
	void OnEnable() {
		// update mark
		MessageUpdate();
	}
	
	private void SetNewMark( LOBBY_NEW_MARK type ) {
		status = type;
		MessageUpdate();
	}
	
	private void MessageUpdate() {
		UpdateCount( GetCount() );
	}
	
	/// <summary>
	/// Categories not listed here count as zero.
	/// </summary>
	private int GetCount() {
		switch( status ) {
		case LOBBY_NEW_MARK.NEW_FRIEND:
			return FriendManager.instance.GetRequestedCount();
		case LOBBY_NEW_MARK.NEW_MESSAGE:
			return FriendManager.instance.GetUnreadMessage();
		case LOBBY_NEW_MARK.NEW_MISSION:
			return MissionManager.GetRewardCount( -1 );
		case LOBBY_NEW_MARK.NEW_HISTORY:
			return CharacterDataManager.GetHistoryNewCount();
		case LOBBY_NEW_MARK.NEW_ALL:
			return FriendManager.instance.GetRequestedCount() + FriendManager.instance.GetUnreadMessage() + MissionManager.GetRewardCount( -1 ) + CharacterDataManager.GetHistoryNewCount();
		}

		return 0;
	}
	
	/// <summary>
	/// Zero or negative hides the badge and clears the label; counts above 9 are capped, e.g. 12
	/// displays "9+" while 3 displays "3".
	/// </summary>
	private void UpdateCount( int n ) {
		if( n <= 0 ) {
			new_icon.SetActive( false );
			countLabel.text = string.Empty;
		}
		else {
			new_icon.SetActive( true );

			if( n > 9 ) {
				countLabel.text = "9+";
			}
			else {
				countLabel.text = n.ToString();
			}
		}
	}
}
