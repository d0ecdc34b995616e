using UnityEngine;

/// <summary>
/// One entry of a SkillManager's skill list, set up on the character prefab. Index 0 is the basic
/// attack; skills whose aniName contains "skill" are the active skills with buttons and cool times.
/// </summary>
[System.Serializable]
public class SkillData
{
	public string aniName;
	public Texture skillIcon;
	public float range;
	public float coolTime;
	public float damageMul = 1f;
	public MultiTargetType multiTargetType;
	public float multiTargetRange;
	public bool projectile;
	/// <summary>Number of hits; the first lands at once and the next ones hitInterval apart.</summary>
	public int maxHitCount = 1;
	/// <summary>Milliseconds between hits: 500 waits 0.5 s.</summary>
	public int hitInterval;
	public string hitSoundName;
	public BuffData2 buffData = new BuffData2();
	public BuffData2 buffData2 = new BuffData2();
	public HitData normalHit = new HitData();
}
