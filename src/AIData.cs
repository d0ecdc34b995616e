/*
 * Holds one enemy's AI settings as a serializable class, so Unity saves them with their owner;
 * fields marked HideInInspector are still public and serialized but do not appear in the
 * Inspector.
 */
using UnityEngine;

[System.Serializable]
public class AIData {
	public AIData()
	{
	}

	public float dashRange = 8;
	public	float	height;
	public	int[]	skillUseRate;
	public	float walkSpeed = 6.0f;
	public float dashSpeed = 12.0f;
	public float mass = 3.0f;
						public	int		level;

	public		float		scale = 1;
						public	float		atkDelay;
						public	float		criRate;

	[HideInInspector]	public	float		addSpeed;
	[HideInInspector]	public	bool		firstAttack = true;
	[HideInInspector]	public	float		sight;
	[HideInInspector]	public	bool		isKeyMob;
						public	bool		isStatic;
	[HideInInspector]	public	int			mobGroup = -1;
	
	/// <summary>
	/// The bonus property reads and writes only through this wrapper's Get and Set, starting from
	/// 0.
	/// </summary>
	NMSGSV.CSecureVar<int> bonus_ = new NMSGSV.CSecureVar<int>(0);
	[HideInInspector]	public	int bonus
	{
		get
		{
			return bonus_.Get();
		}
		set
		{
			bonus_.Set(value);
		}
	}
	
	[HideInInspector]	public	int			bossType;
	[HideInInspector]	public	int			coin;
	[HideInInspector]	public	bool		hideHP;
						public	Texture		texture;
	[HideInInspector]	public int			gateNo = -1;
	[HideInInspector]	public int			switchNo = -1;
	[HideInInspector]	public int			trigMaster = -1;
						/// <summary>
						/// hitScript and dieScript have default names, while idleScript and
						/// targetedScript have no initializer here.
						/// </summary>
						public	string		hitScript = "Hit";
						public	string		dieScript = "Die";
						public	string		idleScript;
						public	string		targetedScript;
	[HideInInspector]	public float patrolDist;
	[HideInInspector]	public float[] patrolInterval;
	[HideInInspector]	public int[] patrolPoints;
};
