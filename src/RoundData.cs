/*
 * Plain data describing a round: mob spawn entries, gimmick spawn entries, and gate and switch
 * lists. GimmickRegenData.Clone returns a copy whose lists and arrays are new instances, so
 * editing the copy leaves the source unchanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MobRegenData
{
	public int level = 1;
	public List<List<int>> regenPoint;
	/// <summary>
	/// The -1 defaults here and on the trigger, gate, switch and master fields mark a value as
	/// unset.
	/// </summary>
	public int mobGroup = -1;
	public int mob;
	public float[] regenDelay;
	public bool firstAttack;
	public float sight;
	public int bossType;
	public bool isKeyMob;
	public int coin;
	public int bonus;
	public float scale = 1f;
	public int trigger = -1;
	public int gateNo = -1;
	public int switchNo = -1;
	public int trigMaster = -1;
	public float[] patrolInterval;
	public float patrolDist;
	public bool hideHP;
}

public class GimmickRegenData : ICloneable
{
	public GimmickType type;
	public bool isRandom;
	public float warningTime = 2f;
	public float distance;
	public Vector3 pos;

	public List<int> startPoint;
	public List<int> endPoint;
	public float[] regenDelay;
	public float[] intervalTime;

	public float[] waveCooltime;

	public int maxCount;
	public int waveCount;
	public bool isLoop;

	public object Clone()
	{
		// Value fields are copied directly. Each non-null list or array is copied into a fresh
		// instance, and a null one stays null in the copy.
		GimmickRegenData data = new GimmickRegenData();
		data.type = type;
		data.isRandom = isRandom;
		data.warningTime = warningTime;
		data.distance = distance;
		data.pos = pos;
		
		if (startPoint != null)
		{
			data.startPoint = new List<int>();
			data.startPoint.AddRange(startPoint);
		}

		if (endPoint != null)
		{
			data.endPoint = new List<int>();
			data.endPoint.AddRange(endPoint);
		}

		if (regenDelay != null)
		{
			data.regenDelay = new float[regenDelay.Length];
			Array.Copy(regenDelay, data.regenDelay, regenDelay.Length);
		}

		if (intervalTime != null)
		{
			data.intervalTime = new float[intervalTime.Length];
			Array.Copy(intervalTime, data.intervalTime, intervalTime.Length);
		}

		if (waveCooltime != null)
		{
			data.waveCooltime = new float[waveCooltime.Length];
			Array.Copy(waveCooltime, data.waveCooltime, waveCooltime.Length);
		}

		data.maxCount = maxCount;
		data.waveCount = waveCount;
		data.isLoop = isLoop;
		return data;
	}
}

/// <summary>
/// Holds one round's spawn tables plus the gate and switch numbers.
/// </summary>
public class RoundData
{
	public MobRegenData[] regenData;
	public GimmickRegenData[] gimmickData;
	public int nonLoopGimmickCount;		// count of all normal gimmicks.
	public List<int> gates;
	public List<int> switchs;
}
