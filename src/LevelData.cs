/// <summary>
/// Holds per-level mob setup assigned in the scene: patrol routes, link groups and key monsters.
/// LevelData registers a private static instance on Awake and clears it on OnDestroy. The static
/// lookups read that instance, and the patrol and link lookups return null when none exists.
/// </summary>
[System.Serializable]
public class MobPatrolData
{
	public UnityEngine.GameObject mob;

	/// <summary>
	/// Patrol waypoints for mob, returned unchanged by GetPatrolData.
	/// </summary>
	public UnityEngine.Transform[] positions;
}

[System.Serializable]
public class MobLinkData
{
	public UnityEngine.GameObject mob;

	public UnityEngine.GameObject[] linkedMobs;

	/// <summary>
	/// Controls how members of linkedMobs see the owner and each other in GetLinkData.
	/// </summary>
	public MobLinkType linkType = MobLinkType.All;
}

public class LevelData : UnityEngine.MonoBehaviour
{
	public MobPatrolData[] mobPatrolList;

	public MobLinkData[] mobLinkList;

	public UnityEngine.GameObject[] keyMonsterList;

	private static LevelData instance;

	protected void Awake()
	{
		LevelData.instance = this;
	}

	protected void OnDestroy()
	{
		LevelData.instance = null;
	}

	public static UnityEngine.Transform[] GetPatrolData(UnityEngine.GameObject mob)
	{
		if (null == LevelData.instance)
		{
			return null;
		}
		// The first matching entry wins, and a mob with no entry gets null.
		for (int i = 0; i < LevelData.instance.mobPatrolList.Length; i++)
		{
			if (LevelData.instance.mobPatrolList[i].mob == mob)
			{
				return LevelData.instance.mobPatrolList[i].positions;
			}
		}
		return null;
	}

	public static UnityEngine.GameObject[] GetLinkData(UnityEngine.GameObject mob)
	{
		if (null == LevelData.instance)
		{
			return null;
		}
		System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
		// Links go both ways: as an owner, mob gets all its linkedMobs. As a member of an entry
		// whose type is not the enum's zero value, it gets the owner, plus the other members with
		// All. Example: entry A with [B, C] and All gives B the list [A, C].
		for (int i = 0; i < LevelData.instance.mobLinkList.Length; i++)
		{
			if (LevelData.instance.mobLinkList[i].mob == mob)
			{
				arrayList.AddRange(LevelData.instance.mobLinkList[i].linkedMobs);
			}
			else if (LevelData.instance.mobLinkList[i].linkType != 0)
			{
				int num = System.Array.IndexOf<UnityEngine.GameObject>(LevelData.instance.mobLinkList[i].linkedMobs, mob);
				if (num != -1)
				{
					arrayList.Add(LevelData.instance.mobLinkList[i].mob);
					if (LevelData.instance.mobLinkList[i].linkType == MobLinkType.All)
					{
						UnityEngine.GameObject[] linkedMobs = LevelData.instance.mobLinkList[i].linkedMobs;
						foreach (UnityEngine.GameObject gameObject in linkedMobs)
						{
							if (gameObject != mob)
							{
								arrayList.Add(gameObject);
							}
						}
					}
				}
			}
		}
		return arrayList.ToArray(typeof(UnityEngine.GameObject)) as UnityEngine.GameObject[];
	}

	public static UnityEngine.GameObject[] GetKeyMonsterList()
	{
		// Reads instance without a null check, so a LevelData must be awake when this is called.
		return LevelData.instance.keyMonsterList;
	}
}
