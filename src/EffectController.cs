/*
 * Plays a character's visual effects and sounds when signals arrive carrying comma-separated ids.
 * The first time an id is played, InitTable gathers matching EffectData from the shared
 * common_effect prefab and from effectList, filtered by the parent's AI type. It creates an object
 * for each and stores objects and clips under that id. Later signals reuse these entries to play
 * or stop. The common asset is shared by all instances through a static reference count, and
 * re-enabling clears the tables so effects are rebuilt.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectController : MonoBehaviour
{
	private static CommonEffect commonEffect_;

	/// <summary>
	/// Counts live instances; the last OnDestroy drops the shared commonEffect_, so a later
	/// instance in game loads it again.
	/// </summary>
	private static int refCount_ = 0;
	public EffectData[] effectList;

	private AI ai_ = null;
	private MultiMap<string, sEffectPair> effectTable_;
	private MultiMap<string, AudioClip> audioTable_;
	private AudioSource audioSource_;

	void Awake()
	{
		// Loads only in game; otherwise commonEffect_ stays null and only effectList is used.
		if (null == commonEffect_ && CommonUtil.IsInGame())
		{
			var t = Resources.Load("ai/common_effect", typeof(GameObject)) as GameObject;
			commonEffect_ = t.GetComponent<CommonEffect>();
		}

		refCount_++;
	}

	private void OnDestroy()
	{
		if ((--refCount_) == 0)
		{
			commonEffect_ = null;
		}

		if(effectTable_ == null)
		{
			return;
		}

		foreach (List<sEffectPair> pairList in effectTable_.Values)
		{
			foreach (sEffectPair pair in pairList)
			{
				Destroy(pair.obj);
			}
		}
	}

	void OnDisable()
	{
		if(effectTable_ == null)
		{
			return;
		}

		foreach (List<sEffectPair> pairList in effectTable_.Values)
		{
			foreach (sEffectPair pair in pairList)
			{
				// Destroys the objects but keeps the entries; OnEnable then clears the tables so
				// the next signal builds new objects.
				Destroy(pair.obj);
			}
		}
	}

	void OnEnable()
	{
		if(effectTable_ == null)
		{
			effectTable_ = new MultiMap<string, sEffectPair>();
		}
		else {
			effectTable_.Clear();
		}

		if(audioTable_ == null)
		{
			audioTable_ = new MultiMap<string, AudioClip>();
		}
		else {
			audioTable_.Clear();
		}
	}

	/// <summary>
	/// Calls Load on each common and own EffectData in advance; the effect tables are not touched
	/// here.
	/// </summary>
	public void Cache()
	{
		if (null != commonEffect_)
		{
			foreach (EffectData effect in commonEffect_.effectList)
			{
				effect.Load();
			}
		}

		foreach (EffectData effect in effectList)
		{
			effect.Load();
		}
	}

	void Start()
	{
		// Start runs after the first OnEnable and replaces its tables with new empty ones.
		effectTable_ = new MultiMap<string, sEffectPair>();
		audioTable_ = new MultiMap<string, AudioClip>();
		audioSource_ = this.gameObject.GetComponent<AudioSource>();
	}

	public void OnSignal(string signalParam, bool play)
	{
		string[] split = { "," };
		// For example, "hit,,dust" gives "hit" and "dust"; empty entries are dropped.
		string[] ids = signalParam.Split(split, System.StringSplitOptions.RemoveEmptyEntries);

		for (int idIndex = 0; idIndex < ids.Length; ++idIndex)
		{
			// An id not yet in the table is built only when playing; a stop signal for an unknown
			// id returns from the whole method, so later ids in the same signal are not handled.
			if (effectTable_.ContainsKey(ids[idIndex]) == false)
			{
				if (play == false)
				{
					return;
				}

				InitTable(ids[idIndex]);
			}

			PlayEffectList(ids[idIndex], play);

			// Sounds play for every known id, on stop signals as well as play signals.
			PlayAudioList(ids[idIndex]);
		}
	}

	private void InitTable(string id)
	{
		if (null != commonEffect_)
		{
		// common_effect
		foreach (EffectData effect in commonEffect_.effectList)
		{
			if (effect.id == id)
			{
				// The player or mob filter is checked once, when the table entry is built, not on
				// each play.
				if (CheckPlayType(effect.playType))
				{
					if (effect.prefab != null)
					{
						sEffectPair pair;
						pair.data = effect;
						pair.obj = CreateEffectObject(effect);
						effectTable_.Add(effect.id, pair);
					}

					// Clips are stored apart from objects, so an effect can have a sound without a
					// prefab.
					if(!string.IsNullOrEmpty(effect.audioName))
					{
						AudioClip clip = AudioClipCache.GetAudioClip(effect.audioName);
						if(null != clip)
						{
							audioTable_.Add(effect.id, clip);
						}
					}				
				}
			}
		}
		}

		// 개별 이펙트
		foreach (EffectData effect in effectList)
		{
			if (effect.id == id)
			{
				if (CheckPlayType(effect.playType))
				{
					if (effect.prefab != null)
					{
						sEffectPair pair;
						pair.data = effect;
						pair.obj = CreateEffectObject(effect);
						effectTable_.Add(effect.id, pair);
					}

					if(!string.IsNullOrEmpty(effect.audioName))
					{
						AudioClip clip = AudioClipCache.GetAudioClip(effect.audioName);
						if(null != clip)
						{
							audioTable_.Add(effect.id, clip);
						}
					}
				}
			}
		}
	}

	private void PlayEffectList(string id, bool play)
	{
		List<sEffectPair> pairList = effectTable_[id];
		
		foreach (sEffectPair pair in pairList)
		{
			if (play == true)
			{
				PlayEffect(pair);
			}
			else
			{
				StopEffect(pair.obj);
			}
		}
	}

	private void PlayAudioList(string id)
	{
		List<AudioClip> audioList = audioTable_[id];
		
		foreach (AudioClip audioClip in audioList)
		{
			AudioManager.PlaySFX(audioSource_, audioClip);
		}
	}

	private bool CheckPlayType(EffectPlayType playType)
	{
		if (null == ai_)
		{
			// The AI is found once among the parent's children and cached; GetPosition uses the
			// same field.
			ai_ = transform.parent.gameObject.GetComponentInChildren<AI>();
		}

		switch (playType)
		{
		// Any other play type passes the filter.
		default:
			return true;

		case EffectPlayType.Player:
			return ai_.IsPlayer();

		case EffectPlayType.Mob:
			return ai_.IsMob();

		case EffectPlayType.PlayerAndMob:
			return ai_.IsCharacter();
		}
	}

	private GameObject CreateEffectObject(EffectData effect)
	{
		GameObject obj;

		// Prefabs that are not legacy are wrapped in a new "effectInstance" object with a
		// CustomEffectComponent and a 0.1 delay. Legacy prefabs, meaning those with a particle
		// system or an animation and no NcCurveAnimation, are spawned directly.
		if (!IsLegacyEffect(effect.prefab))
		{
			CustomEffectComponent effectComponent = new GameObject("effectInstance").AddComponent<CustomEffectComponent>();
			effectComponent.prefab = effect.prefab;
			effectComponent.delay = 0.1f;
			obj = effectComponent.gameObject;
			
			if (effect.follow)
			{
				obj.transform.parent = GetParentTransform(effect);
			}
			else
			{
				// Effects that do not follow go under the shared effect root, and PlayEffect
				// recomputes their position from the character on each play.
				obj.transform.parent = SingletonMono_DestoryType<EffectRootObject>.Instance.transform;
			}

			Vector3 pos = GetPosition(effect);		
			obj.transform.localPosition = pos;
			obj.transform.localRotation = Quaternion.Euler(effect.rot);
			obj.transform.localScale = effect.prefab.transform.localScale;				
		}
		else
		{
			obj = Spawner.Spawn(effect.prefab, Vector3.zero, Quaternion.identity);

			obj.transform.parent = GetParentTransform(effect);

			Vector3 pos = GetPosition(effect);
			// Particle objects take the offset alone; other objects add the prefab's own position
			// and copy its scale.
			if (obj.particleSystem != null)
			{
				obj.transform.localPosition = pos;
			}
			else
			{
				obj.transform.localPosition = effect.prefab.transform.position + pos;
				obj.transform.localScale = effect.prefab.transform.localScale;				
			}
			
			// The offset rotation is applied on top of the prefab's own rotation.
			obj.transform.localRotation = Quaternion.Euler(effect.rot) * effect.prefab.transform.rotation;			
		}

		return obj;
	}

	/// <summary>
	/// parentNode names a transform searched under the parent; when it is empty or not found, the
	/// parent itself is used.
	/// </summary>
	Transform GetParentTransform(EffectData effect)
	{
		if (string.IsNullOrEmpty(effect.parentNode))
		{
			return this.transform.parent;
		}

		Transform parent = FindTransformByName(this.transform.parent, effect.parentNode);
		if (parent != null)
		{
			return parent;
		}

		return this.transform.parent;
	}

	/// <summary>
	/// Checks all direct children first, then recurses into each child in turn, and returns the
	/// first match; t itself is never compared.
	/// </summary>
	Transform FindTransformByName(Transform t, string name)
	{
		int childCount = t.childCount;
		if (childCount == 0)
		{
			return null;
		}

		for (int i = 0; i < childCount; ++i)
		{
			if (t.GetChild(i).name == name)
			{
				return t.GetChild(i);
			}
		}

		for (int i = 0; i < childCount; ++i)
		{
			Transform foundTransform = FindTransformByName(t.GetChild(i), name);
			if (foundTransform != null)
			{
				return foundTransform;
			}
		}

		return null;
	}

	bool IsLegacyEffect(GameObject prefab)
	{
		return (prefab.particleSystem != null || prefab.animation != null)
			&& prefab.GetComponent<NcCurveAnimation>() == null;
	}

	private Vector3 GetPosition(EffectData effect)
	{
		if (null == ai_) 
		{
			ai_ = transform.parent.gameObject.GetComponentInChildren<AI>();
		}

		// Example: pos (0,1,0) on a character of height 2 gives y = 2 for Center and y = 3 for
		// Top.
		switch (effect.baseY)
		{
		default:
			return effect.pos;

		case EffectBaseY.Center:
			{
				return new Vector3(effect.pos.x, (effect.pos.y + (ai_.GetHeight() * 0.5f)), effect.pos.z);
			}

		case EffectBaseY.Top:
			{
				return new Vector3(effect.pos.x, (effect.pos.y + ai_.GetHeight()), effect.pos.z);
			}
		}
	}

	private void PlayEffect(sEffectPair pair)
	{
		if(null == pair.obj)
		{
			return;
		}

		// At quality setting 1, only effects whose prefab name contains "caution" or whose id
		// contains "_txt" are played.
		if(ConfigUI.quality == 1)
		{
			if(!pair.data.prefab.name.Contains("caution") && !pair.data.id.Contains("_txt"))
			{
				return;
			}
		}

		CustomEffectComponent effectComponent = pair.obj.GetComponent<CustomEffectComponent>();
		if (null != effectComponent)
		{
			if (pair.data.follow == false)
			{
				// The offset is rotated by the character root's rotation and added to its
				// position; since the object sits under the effect root, this becomes its local
				// position.
				Vector3 pos = (ai_.GetRootGameObject().transform.rotation * GetPosition(pair.data)) + ai_.GetRootGameObject().transform.position;

				effectComponent.gameObject.transform.localPosition = pos;
				effectComponent.gameObject.transform.localRotation = Quaternion.Euler(pair.data.rot) * pair.data.prefab.transform.rotation * ai_.GetRootGameObject().transform.rotation;
			}

			effectComponent.Play();
		}
		else if (null != pair.obj.particleSystem)
		{
			pair.obj.particleSystem.Play();
			SwapTexture(pair.obj);
		}
		else if (null != pair.obj.animation)
		{
			pair.obj.animation.Rewind();
			pair.obj.animation.Play();
			SwapTexture(pair.obj);
		}
	}

	public static void SwapTexture(GameObject obj)
	{
		// For languages other than the base one, main textures named with "buff_text_" or "img_"
		// are replaced from "effect_lo/", and the "_alpha.png" texture is set only once a
		// replacement is found.
		if(!LocalizationModule.IsBaseLanguage())
		{
			Renderer[] rs = obj.GetComponentsInChildren<Renderer>(true);
			foreach(Renderer r in rs)
			{
				string name = r.material.GetTexture("_MainTex").name;
				if(!string.IsNullOrEmpty(name))
				{
					if(name.Contains("buff_text_") || name.Contains("img_"))
					{
						Texture tex = AssetBundleLoader.Load("effect_lo/" + name + ".png", typeof(Texture)) as Texture;
						if(tex)
						{
							r.material.SetTexture("_MainTex", tex);
							tex = AssetBundleLoader.Load("effect_lo/" + name + "_alpha.png", typeof(Texture)) as Texture;
							r.material.SetTexture("_AlphaTex", tex);
						}
					}
				}
			}
		}
	}

	private void StopEffect(GameObject effectObject)
	{
		if(null == effectObject)
		{
			return;
		}

		CustomEffectComponent effectComponent = effectObject.GetComponent<CustomEffectComponent>();
		if (null != effectComponent)
		{
			effectComponent.Stop();
		}
		else if (null != effectObject.particleSystem)
		{
			effectObject.particleSystem.Stop();
			// Clear also removes particles already emitted, so the effect disappears at once.
			effectObject.particleSystem.Clear();
		}
		else if (null != effectObject.animation)
		{
			effectObject.animation.Stop();
		}
	}

	public void StopAllEffects()
	{
		foreach (List<sEffectPair> pairList in effectTable_.Values)
		{
			foreach (sEffectPair pair in pairList)
			{
				StopEffect(pair.obj);
			}
		}
	}

	/// <summary>
	/// Pairs a spawned object with its source data, which PlayEffect needs for follow, rotation and
	/// the quality filter.
	/// </summary>
	public struct sEffectPair
	{
		public GameObject obj;
		public EffectData data;
	}
}

// soundData
[System.Serializable]
public class SoundData
{
	public string id;
	public string audioName;
	public EffectPlayType playType;

	[HideInInspector]
	public AudioClip audioClip_;
}
