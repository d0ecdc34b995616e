using UnityEngine;

/// <summary>
/// One hit as the target's AI.GotoHitState takes it. A skill's normalHit holds the reaction
/// (hitType, force, projData); the rest is filled from the skill and the hitter for each hit.
/// </summary>
[System.Serializable]
public class HitData
{
	public HitType hitType;
	public float force;
	public ProjectileManager.ProjectileData projData;
	public AI ai;
	public int skillIndex;
	public bool isCritical;
	public float damageMul;
	public MultiTargetType multiTargetType;
	public float multiTargetRange;
	public bool projectile;
	public int hitInterval;
	public AudioClip hitSound;
	public BuffData buffData;
	public BuffData buffData2;
}
