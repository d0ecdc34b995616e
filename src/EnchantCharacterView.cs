/*
 * Shows 3D character models for the enchant screen in configured slots, each described by an
 * EnchantCharacterViewData entry. LoadCharacter loads a model from its asset bundle, strips battle
 * components and scales the model from the character's AI prefab data. It then places the model at
 * the slot's position and rotation and starts its idle animation. RotateDelta turns a slot's model
 * from input deltas, and the camera's field of view widens on screens with a height-to-width ratio
 * above 0.6. Re-enabling the object restarts the animations and restores each slot's stored
 * rotation.
 */
using UnityEngine;

[System.Serializable]
public class EnchantCharacterViewData
{
	/// <summary>
	/// Unity serializes only the public fields localPosition and rotateY from this class; the
	/// properties backed by private fields hold runtime state that is not saved.
	/// </summary>
	private float _initialRotateY;	
	public float initialRotateY { get { return _initialRotateY; } set { _initialRotateY = value; } }
	
	public Vector3 localPosition;
	public float rotateY;
	
	private int _currentId = -1;
	public int currentId { get { return _currentId; } set { _currentId = value; } }
	
	private GameObject _characterObj;
	public GameObject characterObj { get { return _characterObj; } set { _characterObj = value; } }
	
	private bool _hideShadow;
	public bool hideShadow { get { return _hideShadow; } set { _hideShadow = value; } }
	
	private int _loadCount;
	public int loadCount { get { return _loadCount; } set { _loadCount = value; } }
}

public class EnchantCharacterView : MonoBehaviour
{
	public float scaleFactor = 1f;
	public float aspectRatio = 1f;
	public int layer = -1;
	public EnchantCharacterViewData[] dataList;
	public Camera mainCamera;

	private float fov_;
	private bool isStarted_;
	
	private void Start()
	{
		isStarted_ = true;
		
		if(null != mainCamera)
		{
			fov_ = mainCamera.fov;
			
			// When the camera renders to a texture, its aspect is forced to aspectRatio; otherwise
			// the FOV is fitted to the screen.
			if(null != mainCamera.targetTexture)
			{
				mainCamera.aspect = aspectRatio;
			} 
			else
			{
				UpdateFOV();				
			}
		}
	}
	
	private void OnEnable()
	{
		if(isStarted_ == false)
		{
			return;
		}
		
		foreach(EnchantCharacterViewData viewData in dataList)
		{			
			PlayAnimation(viewData);
			
			if(null != viewData.characterObj)
			{
				viewData.characterObj.transform.localRotation = Quaternion.AngleAxis(viewData.rotateY, Vector3.up);
			}
		}
		
		UpdateFOV();
	}
	
	public void SetAspectRatio(float aspectRatio)
	{
		this.aspectRatio = aspectRatio;
		mainCamera.aspect = aspectRatio;
	}
		
	public void PlayAnimation(GameObject obj)
	{
		if(null == obj)
		{
			return;
		}
		
		Animation anim = obj.GetComponentInChildren<Animation>();
		if(null != anim)
		{
			// The Animation indexer returns null for a missing clip, so a model without "idle"
			// plays "wait" instead.
			if(null != anim["idle"])
			{
				anim.Play("idle");
			}
			else
			{
				anim.Play("wait");
			}
		}
	}
	
	public void RotateDelta(int slot, float delta)
	{
		EnchantCharacterViewData viewData = dataList[slot];
		
		if(null == viewData.characterObj)
		{
			return;
		}
		
		// Rotates half a degree per delta unit in the opposite direction, so a delta of 10 turns
		// the model by -5 degrees.
		viewData.rotateY += -delta * 0.5f;
		viewData.characterObj.transform.localRotation = Quaternion.AngleAxis(viewData.rotateY, Vector3.up);
	}
	
	public void LoadCharacter(int slot, int character, bool hideShadow)
	{
		EnchantCharacterViewData viewData = dataList[slot];
		
		if(null != viewData.characterObj)
		{
			GameObject.Destroy(viewData.characterObj);
			viewData.characterObj = null;
		}
		
		// The id and the shadow flag are stored before the early return, so a character of 0 or
		// less leaves the slot empty but records that id.
		viewData.currentId = character;
		viewData.hideShadow = hideShadow;
		
		if(character <= 0)
		{
			return;
		}
		
		AssetBundleInfo info = SingletonMono<AssetBundleMgr>.Instance.LoadMonsterAssetBundle(CharacterDataManager.GetCharacterPrefabName(character));
		GameObject prefab = CharacterDataManager.GetCharacterPrefab(character);
		LoadCharacter(viewData, prefab);
		
		// The bundle is unloaded only after the model has been instantiated from its prefab.
		if(null != info)
		{
			info.Unload();
		}
	}
	
	// 캐릭터 생성
	private void LoadCharacter(EnchantCharacterViewData viewData, GameObject prefab)
	{
		viewData.characterObj = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
		viewData.characterObj.transform.parent = this.transform;
		
		RemoveComponents(viewData.characterObj);
		
		string charName = CharacterDataManager.GetCharacterPrefabName(viewData.currentId);
		// Loads the character's AI prefab by path to read its height and scale.
		UnityEngine.Object aiPrefab = (GameObject)AssetBundleLoader.Load("ai/ai/" + charName  + "_AI.prefab", typeof(GameObject)); //AI/AI/부동명왕격_AI.prefab
		AI ai = ((GameObject)aiPrefab).GetComponent<AI>();
		float height = ai.data.height;
		// If the configured height is zero or negative, LevelLoader measures one from the model
		// instead.
		if(height <= 0)
		{
			height = LevelLoader.GetHeight(viewData.characterObj);
		}
		// GetScale returns 1, so the scale is ai.data.scale × 0.5 × scaleFactor; for example, 2 ×
		// 0.5 × 1 gives 1.
		float scale = ai.data.scale * 0.5f * scaleFactor * GetScale(ai.data.scale * height); // 0.5f
		viewData.characterObj.transform.localScale = new Vector3(scale, scale, scale);
		viewData.characterObj.transform.localRotation = Quaternion.AngleAxis(viewData.rotateY, Vector3.up);
		viewData.characterObj.transform.localPosition = viewData.localPosition;
		
		if(-1 != layer)
		{
			CommonUtil.ChangeLayer(viewData.characterObj, layer);
		}
		
		PlayAnimation(viewData);
		
		if(viewData.hideShadow == true)
		{
			HideShadow(viewData.characterObj);
		}
		
		// The counter is a static on LobbyCharacterView, shared with any other code that
		// increments it. Each time it reaches 10, unused assets are unloaded, a generation-0
		// collection runs and the counter resets to 0.
		if(++LobbyCharacterView.loadCount >= 10)
		{
			Resources.UnloadUnusedAssets();
			System.GC.Collect(0, System.GCCollectionMode.Optimized);
			System.GC.WaitForPendingFinalizers();
			LobbyCharacterView.loadCount = 0;
		}
	}
	
	public Animation GetAnimation(int slot)
	{
		EnchantCharacterViewData viewData = dataList[slot];
		
		if(null == viewData.characterObj)
		{
			return null;
		}
		
		return viewData.characterObj.GetComponentInChildren<Animation>();
	}
	
	public void PlayAnimation(int slot, string name)
	{
		Animation anim = GetAnimation(slot);
		if(null != anim)
		{
			anim.Play(name);
		}
	}
	
	public void RemoveCharacter(int slot)
	{
		if(dataList[slot].characterObj != null)
		{
			Destroy(dataList[slot].characterObj);
			dataList[slot].characterObj = null;
		}
	}
	
	public void RemoveAllCharacter()
	{
		foreach(EnchantCharacterViewData viewData in dataList)
		{
			if(null != viewData.characterObj)
			{
				Destroy(viewData.characterObj);
				viewData.characterObj = null;
			}
		}
	}
	
	private void UpdateFOV()
	{
		// Uses height over width. A 1024×768 screen gives 0.75, so the FOV becomes fov_ × 0.75 /
		// 0.6 = 1.25 × fov_, while 1920×1080 gives 0.5625 and keeps fov_.
		float aspect = (float)Screen.height / (float)Screen.width;
		
		if(aspect >= 0.6f)
		{
			mainCamera.fov = fov_ * aspect / 0.6f;
		}
		else
		{
			mainCamera.fov = fov_;
		}
	}
	
	private void PlayAnimation(EnchantCharacterViewData viewData)
	{
		PlayAnimation(viewData.characterObj);
	}
	
	// 몬스터 생성될 때 그림자가 있다면 지운다 (LobbyTeamView)
	private void HideShadow(GameObject obj)
	{
		var render = obj.GetComponentsInChildren<MeshRenderer>();
		
		foreach(var ele in render)
		{
			// Only the first renderer named shadow_plane is destroyed.
			if(ele.gameObject.name == "shadow_plane")
			{
				Destroy(ele.gameObject);
				break;
			}
		}
	}
	
	private void RemoveComponents(GameObject obj)
	{
		// Each lookup removes at most one component, the first one found in the hierarchy.
		EffectController effectController = obj.GetComponentInChildren<EffectController>();
		if(null != effectController)
		{
			Destroy(effectController);			
		}
		
		ProjectileManager projectileManager = obj.GetComponentInChildren<ProjectileManager>();
		if(null != projectileManager)
		{
			Destroy(projectileManager);
		}
		
		SkillManager skillManager = obj.GetComponentInChildren<SkillManager>();
		if(null != skillManager)
		{
			Destroy(skillManager);
		}
	}
	
	private float GetScale(float height)
	{
		return 1.0f;
	}
}
