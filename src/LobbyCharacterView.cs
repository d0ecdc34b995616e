/*
 * Shows lobby characters in numbered slots. Each CharacterViewData holds one slot's placement, its
 * rotation and the spawned model, and LobbyCharacterView loads, rotates, animates and clears those
 * models through 1-based slot numbers. Loading a character instantiates its prefab from an asset
 * bundle, strips gameplay components, scales the model from its AI data, plays an idle animation
 * and shows grade background effects. A static counter shared by all instances forces an
 * unused-asset unload and a garbage collection on every tenth load.
 */
using UnityEngine;

[System.Serializable]
public class CharacterViewData
{
	public Vector3	localPosition;
	public float	rotateY;
	
	/// <summary>
	/// Captured from rotateY in Start, so OnEnable can restore the inspector rotation after the
	/// user has rotated the model.
	/// </summary>
	[HideInInspector]
	public float	initialRotateY;
	[HideInInspector]
	public GameObject characterObj_;
	[HideInInspector]
	public bool hideShadow;
	/// <summary>
	/// Id of the character in this slot: -1 until the first load and 0 after Unload. LoadCharacter
	/// compares against it to skip reloading the same id.
	/// </summary>
	[HideInInspector]
    public int currentId_ = -1;
}

public class LobbyCharacterView : MonoBehaviour {
	public CharacterViewData[] dataList;
	public Camera	mainCamera;

	public EnchantResultEffects backgroundFx;
	
	public LobbyCharacterBackgroundFX characterBGFx;
	
	float fov_;
	bool isStarted_;
	
	public float scaleFactor = 1.0f;
	public float aspectRatio = 1.0f;
	public int layer = -1;
	
	/// <summary>
	/// Counts loads across all instances; it is reset on the tenth load and whenever any view is
	/// destroyed.
	/// </summary>
	public static int loadCount = 0;
	
	// Use this for initialization
	void Start () {
		isStarted_ = true;
		if (null != mainCamera)
		{
			fov_ = mainCamera.fieldOfView;
			// A camera rendering to a texture uses the stored aspect ratio instead of the
			// screen's, so its field of view is left unchanged.
			if (null != mainCamera.targetTexture)
			{
				mainCamera.aspect = aspectRatio;
			}
			else
			{
				UpdateFOV();
			}
		}
		
		for (int i = 0; i < dataList.Length; ++i)
		{
			CharacterViewData data = dataList[i];
			data.initialRotateY = data.rotateY;
		}
	}
	
	void OnDestroy()
	{
		loadCount = 0;
	}
	
	public void SetAspectRatio(float aspectRatio)
	{
		this.aspectRatio = aspectRatio;
		mainCamera.aspect = aspectRatio;
	}
	
	void UpdateFOV()
	{
		// Widens the field of view on taller screens: 1024x768 gives 0.75, so the fov is
		// multiplied by 1.25, while 1920x1080 gives 0.5625 and keeps the base fov.
		float aspect = (float)Screen.height / (float)Screen.width;
		if (aspect >= 0.6f)
		{
			mainCamera.fieldOfView = fov_ * (aspect / 0.6f);
		}
		else
		{
			mainCamera.fieldOfView = fov_;
		}
	}
	
	void OnEnable () 
	{
		// Unity runs OnEnable before Start on first activation, when initialRotateY is not yet
		// captured, so the reset waits until Start has run.
		if (!isStarted_)
		{
			return;
		}
		
		for (int i = 0; i < dataList.Length; ++i)
		{
			CharacterViewData data = dataList[i];
			PlayAnimation(data);
			data.rotateY = data.initialRotateY;
			if (null != data.characterObj_)
				data.characterObj_.transform.localRotation = Quaternion.AngleAxis(data.rotateY, Vector3.up);
		}
	}
	
	public void LoadCharacter(int slot, int character, bool hideShadow = false)
	{
		CharacterViewData data = dataList[slot - 1];
		if (character == data.currentId_)
		{
			return;
		}
		
		if (null != data.characterObj_ )
		{
			Destroy(data.characterObj_);
		}
		
		data.currentId_ = character;
		data.hideShadow = hideShadow;
		
		// A nonpositive id leaves the slot empty and hides the background effects; since the id
		// was already recorded, repeating the same call returns early.
		if (character <= 0 )
		{
			if (null != backgroundFx)
			{
				backgroundFx.HideAll();
			}
			return;
		}
		
		AssetBundleInfo bundleInfo = SingletonMono<AssetBundleMgr>.Instance.LoadMonsterAssetBundle(CharacterDataManager.GetCharacterPrefabName(character));
		GameObject prefab = CharacterDataManager.GetCharacterPrefab(data.currentId_);	
		
		LoadCharacter(data, prefab);
		
		if( null != bundleInfo )
			bundleInfo.Unload();
		
		int grade = CharacterDataManager.GetCharacterGrade(character);
		if (null != backgroundFx)
		{
			backgroundFx.Show(grade);
		}
		if (null != characterBGFx)
		{
			if ( false == characterBGFx.gameObject.activeSelf )
				characterBGFx.gameObject.SetActive(true);
			characterBGFx.Show(grade); 
		}
	}
	
	public void Unload()
	{
		for (int i = 0; i < dataList.Length; ++i)
		{
			CharacterViewData data = dataList[i];
			// Setting 0 rather than -1 means a later LoadCharacter(slot, 0) returns early without
			// touching the background effects.
			data.currentId_ = 0;
			
			if (null != data.characterObj_ )
			{
				Destroy(data.characterObj_);
			}
		}
	}
	
	void LoadCharacter(CharacterViewData viewData, GameObject prefab)
	{
		if (null != viewData.characterObj_ )
		{
			Destroy(viewData.characterObj_);
		}

		viewData.characterObj_ = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
		viewData.characterObj_.transform.parent = this.transform; 
		
		RemoveComponents(viewData.characterObj_);
		
		string characterName = CharacterDataManager.GetCharacterPrefabName(viewData.currentId_);
		
		// The prefab variable is reused for the character's AI prefab, whose data supplies the
		// height and scale.
		prefab = (GameObject)AssetBundleLoader.Load("ai/ai/" + characterName + "_AI.prefab", typeof(GameObject));
		AI ai = prefab.GetComponent<AI>();
		
		float height = ai.data.height;
		// A nonpositive height in the AI data falls back to measuring the spawned model.
		if (height <= 0) 
		{	
			height = LevelLoader.GetHeight(viewData.characterObj_);
		}
		
		// An AI scale of 2 with a scaleFactor of 1 gives a uniform scale of 1.
		float scale = ai.data.scale * 0.5f * scaleFactor;
		scale *= GetScale(ai.data.scale * height);
		viewData.characterObj_.transform.localScale = new Vector3(scale, scale, scale);
		viewData.characterObj_.transform.localRotation = Quaternion.AngleAxis(viewData.rotateY, Vector3.up);
		viewData.characterObj_.transform.localPosition = viewData.localPosition;
		
		if (layer != -1)
		{
			CommonUtil.ChangeLayer(viewData.characterObj_, layer);
		}
		
		PlayAnimation(viewData);
		
		if (viewData.hideShadow) 
		{	
			HideShadow(viewData.characterObj_);
		}
		
		// On every tenth load, across all views, unused assets are freed and a generation-0
		// collection is forced, then pending finalizers are awaited before the count restarts.
		if( ++loadCount >= 10)
		{
			Resources.UnloadUnusedAssets();
			System.GC.Collect(0, System.GCCollectionMode.Forced);
			System.GC.WaitForPendingFinalizers();
			loadCount = 0;
		}
	}
	
	public Animation GetAnimation( int slot )
	{
		CharacterViewData viewData = dataList[slot - 1];
		if (null == viewData.characterObj_)
		{
			return null;
		}
		
		Animation anim = viewData.characterObj_.GetComponentInChildren<Animation>();
		
		return anim;
	}
	
	public void PlayAnimation(int slot, string name)
	{
		Animation anim = GetAnimation(slot);
		if (null != anim )
			anim.Play(name);
	}
	
	void PlayAnimation(CharacterViewData viewData)
	{
		PlayAnimation(viewData.characterObj_);
	}
	
	public void PlayAnimation(GameObject obj)
	{
		if (null == obj)
		{
			return;
		}
		
		Animation anim = obj.GetComponentInChildren<Animation>();
		if (null != anim )
		{
			// Prefers a clip named idle and falls back to wait when the model has none.
			if (null != anim["idle"])
				anim.Play("idle");
			else
				anim.Play("wait");
		}
	}
	
	float GetScale(float height)
	{
		return 1.0f;
	}
	
	void HideShadow(GameObject obj)
	{
		MeshRenderer[] renderers = obj.GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer renderer in renderers)
		{
			if(renderer.gameObject.name == "shadow_plane")
			{
				Destroy(renderer.gameObject);
				break;
			}
		}
	}
	
	public void RotateDelta(int slot, float delta)
	{
		CharacterViewData data = dataList[slot - 1];
		if (null == data.characterObj_)
		{
			return;
		}
		
		// The delta is negated and halved: a drag delta of 20 turns the model by -10 degrees
		// around Y.
		data.rotateY += (-delta * 0.5f);
		data.characterObj_.transform.localRotation = Quaternion.AngleAxis(data.rotateY, Vector3.up);
	}
	
	void RemoveComponents(GameObject obj)
	{
		EffectController effect = obj.GetComponentInChildren<EffectController>();
		if (null != effect)
		{
			Destroy(effect);
		}
		
		ProjectileManager projectMgr = obj.GetComponentInChildren<ProjectileManager>();
		if (null != projectMgr)
		{
			Destroy(projectMgr);
		}
		
		SkillManager skill = obj.GetComponentInChildren<SkillManager>();
		if (null != skill)
		{
			Destroy(skill);
		}
	}
	
	public int GetCharacter( int slot )
	{
		CharacterViewData viewData = dataList[slot-1];
		// An empty slot reports 0 even if currentId_ holds another value.
		if( null == viewData.characterObj_ )
			return 0;
		
		return viewData.currentId_;
	}
}
