/*
 * Holds item prices, cooldowns and crystal costs as static values with built-in defaults, which
 * ParseData overwrites from JSON. Level-up cash is tiered by level and read only through
 * GetRandomLevelUpCash. The start crystal costs are exposed through read-only properties, so only
 * parsing changes them.
 */
using UnityEngine;

public class CommonData : MonoBehaviour {
	// 아이템류 재화 가격 및 설정
	public static int oneshotItemCoin 		= 200;
	public static int autoPlayItemCoin 		= 100;
	public static int autoSkillItemCoin 	= 500;
	public static int skipItemCoin 			= 400;
	public static int randomItemCoin 		= 1000;
	public static int rewardRetryCash   	= 10;
	public static int friendpointCooltime   = 86400;
	private static int randomLevelupCash1   = 100; // 1~10
	private static int randomLevelupCash2   = 100; // 11~20
	private static int randomLevelupCash3   = 100; // 21~
	/// <summary>
	/// These are private behind getters, so code outside this class can read them but only
	/// ParseData can set them.
	/// </summary>
	private static int _survivorStartCrystal = 1;
	private static int _pvpStartCrystal = 1;
	private static int _newbiepvpStartCrystal = 1;
	private static int _bossStartCrystal = 1;

	public static int pvpStartCrystal {
		get { return _pvpStartCrystal; }
	}

	public static int newbiepvpStartCrystal {
		get { return _newbiepvpStartCrystal; }
	}

	public static int bossStartCrystal {
		get { return _bossStartCrystal; }
	}

	public static int survivorStartCrystal {
		get { return _survivorStartCrystal; }
	}


	/// <summary>
	/// Reads tokens until an array-end token or the end of input, so the reader should already be
	/// inside that array. Property names that are not listed are ignored. Values absent from the
	/// JSON keep their current settings.
	/// </summary>
	public static void ParseData( LitJson.JsonReader reader ) {
		while (reader.Read()) {
			if (JsonUtil.IsArrayEndToken(reader)) {
				break;
			}
			else if (JsonUtil.IsPropertyToken(reader)) {
				if( JsonUtil.IsPropertyName( reader, "oneshotItemCoin" ) ){			oneshotItemCoin 		= JsonUtil.GetValueInt(reader);	
				} else if( JsonUtil.IsPropertyName( reader, "autoPlayItemCoin" ) ){		autoPlayItemCoin 		= JsonUtil.GetValueInt(reader);	
				} else if( JsonUtil.IsPropertyName( reader, "autoSkillItemCoin" ) ){	autoSkillItemCoin 		= JsonUtil.GetValueInt(reader);	
				} else if( JsonUtil.IsPropertyName( reader, "skipItemCoin" ) ){			skipItemCoin 			= JsonUtil.GetValueInt(reader);	
				} else if( JsonUtil.IsPropertyName( reader, "randomItemCoin" ) ){		randomItemCoin 			= JsonUtil.GetValueInt(reader);	
				} else if( JsonUtil.IsPropertyName( reader, "rewardRetryCash" ) ){		rewardRetryCash 		= JsonUtil.GetValueInt(reader);	
				} else if( JsonUtil.IsPropertyName( reader, "friendpointCooltime" ) ){	friendpointCooltime 	= JsonUtil.GetValueInt(reader);	
				} else if( JsonUtil.IsPropertyName( reader, "randomLevelupCash1" ) ){	randomLevelupCash1 		= JsonUtil.GetValueInt(reader);	
				} else if( JsonUtil.IsPropertyName( reader, "randomLevelupCash2" ) ){	randomLevelupCash2		= JsonUtil.GetValueInt(reader);	
				} else if( JsonUtil.IsPropertyName( reader, "randomLevelupCash3" ) ){	randomLevelupCash3		= JsonUtil.GetValueInt(reader);	
				} else if( JsonUtil.IsPropertyName( reader, "pvpStartCrystal" ) ){		_pvpStartCrystal		= JsonUtil.GetValueInt(reader);	
				} else if( JsonUtil.IsPropertyName( reader, "newbiepvpStartCrystal" ) ){	_newbiepvpStartCrystal	= JsonUtil.GetValueInt(reader);	
				} else if( JsonUtil.IsPropertyName( reader, "bossStartCrystal" ) ){	_bossStartCrystal		= JsonUtil.GetValueInt(reader);	
				} else if( JsonUtil.IsPropertyName( reader, "survivorStartCrystal" ) ){	_survivorStartCrystal	= JsonUtil.GetValueInt(reader);	
				}
			}
		}
	}

	/// <summary>
	/// Tiers are 1–10, 11–20 and 21 up, and levels of zero or below fall into the first tier; e.g.
	/// level 15 returns randomLevelupCash2 and level 25 returns randomLevelupCash3.
	/// </summary>
	public static int GetRandomLevelUpCash( int level ) {
		// 1~10
		if( level <= 10 ) return randomLevelupCash1;
		// 11~20
		else if( level <= 20 ) return randomLevelupCash2;
		// 21~
		else return randomLevelupCash3;
	}
}
