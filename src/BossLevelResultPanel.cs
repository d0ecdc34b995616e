/*
 * Only holds four public UILabel fields for other code or the inspector to fill.
 */
using UnityEngine;

public class BossLevelResultPanel : MonoBehaviour {

	public UILabel _gamePoint;
	public UILabel _playTime;
	public UILabel _totalPlayCount;
	public UILabel _totalPoint;

}
