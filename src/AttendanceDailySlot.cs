/*
 * Shows one attendance day cell with its day number, and a received stamp once the player's
 * attendance count has reached that day.
 */
using UnityEngine;

public class AttendanceDailySlot : MonoBehaviour {
	public UISprite sprReceive;
	public UISprite sprIcon;
	public UILabel labelDay;
	public UILabel labelCount;
	public int day;

	void Awake() {
		// day count
		labelDay.text = day.ToString();
		
		// receive checker
		sprReceive.gameObject.SetActive( false );
	}

	void Start () {
		// A count above day means an earlier, already collected day, so the stamp simply shows.
		if ( FriendManager.instance.myData.attendance_cnt > day ) {
			sprReceive.gameObject.SetActive( true );
		}
		else if ( FriendManager.instance.myData.attendance_cnt == day ) {
			// The day equal to the count is today: the stamp starts invisible, then scales from
			// 184 to 92 while fading in, with a sound.
			sprReceive.gameObject.SetActive( true );
			sprReceive.alpha = 0;
			CommonUtil.AddTweenScale( sprReceive.gameObject, new Vector2( 184, 184 ), new Vector2( 92, 92 ), 0.5f, 1f );
			CommonUtil.AddTweenAlpha( sprReceive.gameObject, 0, 1, 0.5f, 1f );
			AudioManager.PlaySFX("attend", 1f);
		}
	}
}
