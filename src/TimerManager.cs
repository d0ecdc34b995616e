using UnityEngine;
using System.Text;

/// <summary>
/// The player's timers from the server's timestamps: the charge timers of the life keys and of the
/// survival, PvP and newbie PvP lives, the exp booster and the weekly rank reset; plus the time
/// formats the UI shows.
/// </summary>
public class TimerManager
{
	public static readonly TimerManager instance = new TimerManager();

	private const float WEEK = 604800f;
	private static readonly int[] UNIT_SECONDS = { 86400, 3600, 60, 1 };
	private static readonly string[] UNIT_NAMES = { "일", "시간", "분", "초" };

	public TimerData expBoosterData = new TimerData(0, 0);
	public TimerData weeklyRankResetData = new TimerData(0, 0);

	public int max_life;
	public float life_cooltime;
	public float survivor_cooltime;
	public float pvp_cooltime;
	public float newbiepvp_cooltime;

	private TimerData lifeCharge_ = new TimerData(0, 0);
	private TimerData survivorCharge_ = new TimerData(0, 0);
	private TimerData pvpCharge_ = new TimerData(0, 0);
	private TimerData newbiePvpCharge_ = new TimerData(0, 0);

	/// <summary>
	/// Each charge timer runs from the server's now to the time its next life is charged.
	/// </summary>
	public void SetupLifeChargeTimer(long now, long chargeTime)
	{
		lifeCharge_.Setup(now, chargeTime);
	}

	public void SetupSurvivorChargeTimer(long now, long chargeTime)
	{
		survivorCharge_.Setup(now, chargeTime);
	}

	public void SetupPVPChargeTimer(long now, long chargeTime)
	{
		pvpCharge_.Setup(now, chargeTime);
	}

	public void SetupNewbiePVPChargeTimer(long now, long chargeTime)
	{
		newbiePvpCharge_.Setup(now, chargeTime);
	}

	/// <summary>
	/// The Update*ChargeTimer calls give the seconds until the next life, or 0 once lives are full,
	/// and charge the lives whose cool time has passed.
	/// </summary>
	public int UpdateLifeChargeTimer()
	{
		MyData myData = FriendManager.instance.myData;
		int life = myData.life;
		int remain = Charge(ref lifeCharge_, life_cooltime, ref life, max_life);
		myData.life = life;
		return remain;
	}

	public int UpdateSurvivorChargeTimer()
	{
		MyData myData = FriendManager.instance.myData;
		int life = myData.survivor_life;
		int remain = Charge(ref survivorCharge_, survivor_cooltime, ref life, myData.max_survivor_life);
		myData.survivor_life = life;
		return remain;
	}

	public int UpdatePVPChargeTimer()
	{
		MyData myData = FriendManager.instance.myData;
		int life = myData.pvp_life;
		int remain = Charge(ref pvpCharge_, pvp_cooltime, ref life, myData.max_pvp_life);
		myData.pvp_life = life;
		return remain;
	}

	public int UpdateNewbiePVPChargeTimer()
	{
		MyData myData = FriendManager.instance.myData;
		int life = myData.newbiepvp_life;
		int remain = Charge(ref newbiePvpCharge_, newbiepvp_cooltime, ref life, myData.max_newbiepvp_life);
		myData.newbiepvp_life = life;
		return remain;
	}

	/// <summary>
	/// Seconds of exp boost left, 0 once it has ended.
	/// </summary>
	public int UpdateExpBoostTimer()
	{
		expBoosterData.Elapse();
		return Mathf.Max(0, Mathf.CeilToInt(expBoosterData.remainTime));
	}

	/// <summary>
	/// Seconds until the weekly ranking resets; when a reset passes, the next comes 7 days later.
	/// </summary>
	public int UpdateWeeklyRankTimer()
	{
		weeklyRankResetData.Elapse();
		if (weeklyRankResetData.remainTime <= 0f)
		{
			weeklyRankResetData.remainTime = weeklyRankResetData.remainTime % WEEK + WEEK;
		}
		return Mathf.CeilToInt(weeklyRankResetData.remainTime);
	}

	/// <summary>
	/// Below max, each run-out of the timer charges one life and starts the next cool time.
	/// </summary>
	private static int Charge(ref TimerData timer, float cooltime, ref int life, int max)
	{
		if (life >= max)
		{
			return 0;
		}

		timer.Elapse();
		while (timer.remainTime <= 0f && life < max)
		{
			life++;
			timer.remainTime += cooltime;
		}
		return (life < max) ? Mathf.CeilToInt(timer.remainTime) : 0;
	}

	/// <summary>
	/// "1:05:09" with hours, else "05:09"; less than zero shows as zero.
	/// </summary>
	public static string GetTimeString(int sec)
	{
		sec = Mathf.Max(0, sec);
		if (sec >= 3600)
		{
			return string.Format("{0}:{1:00}:{2:00}", sec / 3600, sec / 60 % 60, sec % 60);
		}
		return string.Format("{0:00}:{1:00}", sec / 60, sec % 60);
	}

	/// <summary>
	/// Days, hours, minutes and seconds, e.g. 90061 gives "1일 1시간 1분 1초".
	/// </summary>
	public static string GetKoreanTimeString(int sec)
	{
		return GetKoreanTimeString(sec, 4);
	}

	/// <summary>
	/// The largest unit and the next, e.g. 90061 gives "1일 1시간".
	/// </summary>
	public static string GetShortKoreanTimeString(int sec)
	{
		return GetKoreanTimeString(sec, 2);
	}

	/// <summary>
	/// The largest unit alone, e.g. 90061 gives "1일".
	/// </summary>
	public static string GetVeryShortKoreanTimeString(int sec)
	{
		return GetKoreanTimeString(sec, 1);
	}

	/// <summary>
	/// Takes units units from the largest one that is not zero; units that are zero are left out of
	/// the text, and zero seconds or less give an empty string.
	/// </summary>
	private static string GetKoreanTimeString(int sec, int units)
	{
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < UNIT_SECONDS.Length && units > 0; i++)
		{
			int count = sec / UNIT_SECONDS[i];
			sec %= UNIT_SECONDS[i];
			if (count > 0)
			{
				sb.Append(sb.Length > 0 ? " " : string.Empty).Append(count).Append(UNIT_NAMES[i]);
			}
			if (sb.Length > 0)
			{
				units--;
			}
		}
		return sb.ToString();
	}
}
