using UnityEngine;

/// <summary>
/// A span in seconds taken from two server timestamps, held against the local real-time clock.
/// remainTime is the span as of timeStamp (Time.realtimeSinceStartup at Setup or Elapse). A value:
/// a field of this type needs no construction and each assignment copies it.
/// </summary>
public struct TimerData
{
	public float remainTime;
	public float timeStamp;

	public TimerData(long from, long to)
	{
		Setup(from, to);
	}

	/// <summary>
	/// remainTime becomes to - from: a countdown passes now and its end time, an elapsed-time timer
	/// the past timestamp and now.
	/// </summary>
	public void Setup(long from, long to)
	{
		remainTime = to - from;
		timeStamp = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Counts the real time passed since timeStamp off a countdown; it goes below zero once over.
	/// </summary>
	public void Elapse()
	{
		float now = Time.realtimeSinceStartup;
		remainTime -= now - timeStamp;
		timeStamp = now;
	}

	/// <summary>
	/// True once the countdown has run out, false while time remains.
	/// </summary>
	public bool CheckRemainTime()
	{
		Elapse();
		return remainTime <= 0f;
	}
}
