using UnityEngine;

/// <summary>
/// A passive skill: when its condition happens, it fires with rate percent chance once its cool
/// time is over and puts its buff on the character itself (self buffs) or on the other side.
/// </summary>
[System.Serializable]
public class PassiveSkillData
{
	public PassiveCondition condition;
	public int rate = 100;
	public float coolTime;
	public BuffData2 buffData = new BuffData2();
}
