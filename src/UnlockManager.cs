using UnityEngine;

/// <summary>
/// The features the server has opened for the player, read from the login reply.
/// </summary>
public static class UnlockManager
{
	public static bool unlock_pvp;
	public static bool unlock_boss;
	/// <summary>
	/// The highest stage index the player may enter, e.g. 60112.
	/// </summary>
	public static int unlock_stage;
	public static int invite_reward_character;
	public static bool unlock_ultimateEnchant;
	public static bool only_pvp_newbie;
	public static bool unlock_accessory;
	public static bool unlock_chat;
	public static bool unlock_theme_clear_reward;
	public static bool unlock_pay;
	public static bool event_fortune;
	public static int mob_grade_max;

	public static int getMaxUnlockStage()
	{
		return unlock_stage;
	}

	public static int getMobGradeMax()
	{
		return mob_grade_max;
	}

	public static bool isOnlyPVPNewbie()
	{
		return only_pvp_newbie;
	}

	public static bool isOpenAccessory()
	{
		return unlock_accessory;
	}

	public static bool isOpenBoss()
	{
		return unlock_boss;
	}

	/// <summary>
	/// Hell is the Hero theme: open once the unlocked stage lies in it.
	/// </summary>
	public static bool isOpenHell()
	{
		return unlock_stage / 10000 >= (int)StageTheme.Hero;
	}

	public static bool isOpenPVP()
	{
		return unlock_pvp;
	}
}
