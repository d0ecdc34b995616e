using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The server's bans: an end time per Punish kind, and the notice message sent with them.
/// </summary>
public class PunishData
{
	public string notice;

	private Dictionary<Punish, TimerData> timers_ = new Dictionary<Punish, TimerData>();

	public void Clear()
	{
		timers_.Clear();
		notice = null;
	}

	/// <summary>
	/// The ban lasts from the server's now until endTime; an end time in the past means none.
	/// </summary>
	public void SetTimer(Punish punish, long now, long endTime)
	{
		timers_[punish] = new TimerData(now, endTime);
	}

	public bool Check(Punish punish)
	{
		return GetRemainTime(punish) > 0f;
	}

	public string GetText(Punish punish)
	{
		return string.Format(Localization.Localize("PUNISH1"), GetRemainTimeString(punish));
	}

	public string GetRemainTimeString(Punish punish)
	{
		return TimerManager.GetKoreanTimeString(Mathf.CeilToInt(GetRemainTime(punish)));
	}

	private float GetRemainTime(Punish punish)
	{
		TimerData timer;
		if (!timers_.TryGetValue(punish, out timer))
			return 0f;

		timer.Elapse();
		return timer.remainTime;
	}
}
