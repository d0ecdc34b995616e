/*
 * Scatters a defeated mob's coins. DropItems asks for 10 to 20 candidate landing spots around the
 * mob and keeps those that lie on the NavMesh and are spaced apart. It then spawns one coin prefab
 * per kept spot and splits the mob's coin total evenly, rounding up per coin. Kept spots collect
 * in the shared static posList_, which each GenerateDropPositions call clears first.
 */
using UnityEngine;
using System.Collections.Generic;

public class DropManager {
    public DropManager() { }

	private static List<Vector3> posList_ = new List<Vector3>();
	
	private static void GenerateDropPositions(Vector3 basePos, int count)
	{
		posList_.Clear();
		while (count-- > 0)
		{
			Vector3 pos = GeneratePosition(basePos);
			if (pos.Equals(Vector3.zero)) continue;
			
			posList_.Add(pos);
		}
	}
	
	private static Vector3 GeneratePosition(Vector3 basePos)
	{
		const float RANGE = 6f;
		const float NAV_RANGE = 1f;
		int retryCount = 10;
		while (retryCount-- > 0)
		{
			Vector3 pos;
			Vector2 dir = Random.insideUnitCircle * RANGE;
			pos.x = dir.x + NAV_RANGE + basePos.x;
			pos.y = basePos.y;
			pos.z = dir.y + NAV_RANGE + basePos.z;
			NavMeshHit hit;
			if (!NavMesh.SamplePosition(pos, out hit, NAV_RANGE, 1))
                continue;   // out of navmesh

			// Squared distances are compared, so with range 1.5 a spot closer than 1.5 units
			// (squared 2.25) to an already kept spot is rejected.
			if (CheckOverlap(pos, NAV_RANGE * 1.5f))
                continue;   // overlapped

            return pos;
		}

		return Vector3.zero;
	}

    private static bool CheckOverlap(Vector3 pos, float range)
    {
        range *= range;
        foreach (Vector3 p in posList_)
        {
            Vector3 d = p - pos;
            if (d.sqrMagnitude < range)
                return true;
        }

        return false;
    }
	
	public static void DropItems(AI mobAI)
	{
		GameObject prefab = AssetBundleLoader.Load("item/DroppedCoin.prefab", typeof(GameObject)) as GameObject;
        int count = Random.Range(10, 21);
		GenerateDropPositions(mobAI.GetPosition(), count);
		Vector3 pos = mobAI.GetPosition();
		pos.y += mobAI.GetHeight() * 0.5f;
		
		count = posList_.Count;
		for (int i=0; i<posList_.Count; i++)
		{
			GameObject go = Object.Instantiate(prefab) as GameObject;
			// Example: 100 coins over 15 spots gives CeilToInt(6.67) = 7 per coin, 105 in total.
			// SetStartPosition must arrive before SetDestination because the flight time is
			// computed from the start height.
			go.SendMessage("SetCoin", Mathf.CeilToInt((float)mobAI.data.coin/(float)count));
			go.transform.position = pos;
			go.SendMessage("SetStartPosition", pos);
            go.SendMessage("SetDestination", posList_[i]);
		}		
	}
}
