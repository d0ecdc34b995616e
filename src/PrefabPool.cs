/*
 * Keeps a pool of idle instances per prefab so objects are reused instead of instantiated each
 * time. Create must be called for a prefab first; until then Get returns null and Reset, Collect
 * and Clear do nothing. Idle objects are disabled and parented under the pool's singleton object.
 * Get hands out the first idle object in the list or instantiates a new one when none are left, so
 * a pool only grows until Clear destroys it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PrefabPool : SingletonMono_DestoryType<PrefabPool>
{
	class PrefabCache
	{
		GameObject prefab_;
		/// <summary>
		/// Handed-out objects are tracked in activatedPool_ and idle ones in deactivatedPool_;
		/// totalCount adds the two.
		/// </summary>
		List<GameObject> activatedPool_ = new List<GameObject>();
		List<GameObject> deactivatedPool_ = new List<GameObject>();
		
		/// <summary>
		/// Pre-instantiates poolSize objects, all idle. A size of 0 or less gives an empty pool
		/// that grows on demand in Get.
		/// </summary>
		public PrefabCache(GameObject prefab, int poolSize)
		{
			prefab_ = prefab;
			for(int i = 0; i < poolSize; ++i)
			{
				ResetObject(GameObject.Instantiate(prefab_) as GameObject);
			}
		}
		
		public int activeCount { get { return activatedPool_.Count; } }
		public int deactiveCount { get { return deactivatedPool_.Count; } }
		public int totalCount { get { return activeCount + deactiveCount; } }

		/// <summary>
		/// Returns every handed-out object to the idle list, disabled and re-parented, without
		/// destroying any.
		/// </summary>
		public void Reset()
		{
			for(int i = 0; i < activatedPool_.Count; ++i)
			{
				ResetObject(activatedPool_[i]);
			}
			activatedPool_.Clear();
		}
		
		public void Collect(GameObject obj)
		{
			// An object that is already idle is not added to the idle list again.
			if(deactivatedPool_.Contains(obj)) return;
			// Remove does nothing for an object this cache never handed out, so such an object is
			// still disabled and joins the idle list.
			activatedPool_.Remove(obj);
			ResetObject(obj);
		}

		void ResetObject(GameObject obj)
		{
			obj.SetActive(false);
			// Idle instances sit under the pool object. Get does not change the parent back, nor
			// does it re-enable reused objects, so callers must do both.
			obj.transform.parent = SingletonMono_DestoryType<PrefabPool>.Instance.transform;
			deactivatedPool_.Add(obj);
		}
		
		public GameObject Get()
		{
			GameObject retObj = null;
			// With no idle object left, a new instance is made and joins the cache, so the pool
			// grows by one.
			if(deactivatedPool_.Count == 0)
			{
				retObj = GameObject.Instantiate(prefab_) as GameObject;
			}
			else
			{
				retObj = deactivatedPool_[0];
				deactivatedPool_.RemoveAt(0);
			}
			activatedPool_.Add(retObj);
			return retObj;
		}
		
		public void Clear()
		{
            // Handed-out objects are moved into the idle list first, so a single loop destroys
            // everything the cache owns, including objects still in use elsewhere.
            deactivatedPool_.AddRange(activatedPool_);
			for(int i = 0; i < deactivatedPool_.Count; ++i)
			{
				UnityEngine.Object.Destroy(deactivatedPool_[i]);
			}
			deactivatedPool_.Clear();
			activatedPool_.Clear();
		}
	}
	
	Dictionary<int, PrefabCache> cacheTable_ = new Dictionary<int, PrefabCache>();
	
	public static void Create(GameObject prefab, int poolSize)
	{
		Instance.CreatePool(prefab, poolSize);
	}
	
	public static GameObject Get(GameObject prefab)
	{
		return Instance.GetObject(prefab);
	}

	public static void Reset(GameObject prefab)
	{
		Instance.ResetCache(prefab);
	}
	
	public static void Collect(GameObject prefab, GameObject collectedObj)
	{
		Instance.CollectObject(prefab, collectedObj);
	}

	public static void Clear(GameObject prefab)
	{
		Instance.ClearCache(prefab);
	}
	
	void CreatePool(GameObject prefab, int poolSize)
	{
		PrefabCache cache = GetCache(prefab);
		if(cache != null) return;
			
		cache = new PrefabCache(prefab, poolSize);
		// Keyed by the prefab's GetHashCode, so every later call must pass the same prefab object
		// that was used here.
		cacheTable_.Add(prefab.GetHashCode(), cache);
	}
	
	PrefabCache GetCache(GameObject prefab)
	{
		int key = prefab.GetHashCode();
		if(cacheTable_.ContainsKey(key))
		{
			return cacheTable_[key];
		}
		return null;
	}

	GameObject GetObject(GameObject prefab)
	{
		PrefabCache cache = GetCache(prefab);
		if(cache == null) return null;

		return cache.Get();
	}
	
	void ResetCache(GameObject prefab)
	{
		PrefabCache cache = GetCache(prefab);
		if(cache == null) return;
		
		cache.Reset();
	}
	
	void CollectObject(GameObject prefab, GameObject collectedObj)
	{
		PrefabCache cache = GetCache(prefab);
		if(cache == null) return;
		
		cache.Collect(collectedObj);
	}

	void ClearCache(GameObject prefab)
	{
		PrefabCache cache = GetCache(prefab);
		if(cache == null) return;
		
		cache.Clear();
		// Once the entry is removed, Create must run again before Get returns objects for this
		// prefab.
		cacheTable_.Remove(prefab.GetHashCode());
	}
}
