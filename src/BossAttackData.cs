/*
 * Inspector-serializable records for a boss attack: the animation name and attack type to play,
 * timed attack events that carry an integer value and an optional prop prefab, and the mobs the
 * attack summons.
 */
using UnityEngine;

[System.Serializable]
public class AttackEventData
{
    public BossAttackEventListener.EventType type;
    public float time;
    public int value;
    public UnityEngine.Object propPrefab;
}

[System.Serializable]
public class RecallData
{
    public int   characterIdx;    // 소환몹
    public int   recallPointIdx;  // 소환되는 위치
	public int   characterLevel = 1; // 소환몹 레벨
	public RecalledMobMultifliedStatus multifliedStatus; // 소환몹 스탯(보스의 스탯을 곱해서 결정됨)

	[System.Serializable]
	public class RecalledMobMultifliedStatus
	{
		public float attack;	// 공격력 배수
		public float defence;	// 방어력 배수
		public float HP;		// 체력 배수
	}
}

[System.Serializable]
public class BossAttackData
{
    public string aniName;
    public BossAttackType attackType;
    public RecallData[] recallData;
}
