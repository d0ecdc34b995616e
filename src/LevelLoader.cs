/*
 * Loads a level scene and fills it with characters. LoadLevel picks one of three routes: a
 * tutorial loads the scene at once, other named levels first request dynamic asset bundles and go
 * on in onAssetBundleLoaded, and a null name skips scene loading and spawns into the current
 * scene. After a scene loads, LoadNextBundle fills prefabCache_ from bundleTable_, spawns the
 * party (or both PvP teams) and the mobs, then sends OnLoadLevelComplete to the listener. Player
 * and PvP actors are built the same way under the shared mobBase_ parent: character object,
 * CharacterController sized by GetHeight, an AI prefab child, status data and a NavMeshAgent.
 * LoadLevel must run first, because it stores levelName_ and eventListener_, which the callbacks
 * and coroutines read later.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class LevelLoader : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it points at the most recently awakened loader, or
	/// null once that one is destroyed.
	/// </summary>
	public static LevelLoader instance;

	/// <summary>
	/// Assigned by CreatePlayers; SetBuffList reads it a frame later.
	/// </summary>
	public GameObject myPlayer;
	/// <summary>
	/// When non-null, it is destroyed before a new scene starts loading.
	/// </summary>
	GameObject currentScene_ = null;
	GameObject eventListener_;
	/// <summary>
	/// Created lazily by the first Create* call that needs it; every spawned character is parented
	/// under it.
	/// </summary>
	GameObject mobBase_;
	string levelName_;
	/// <summary>
	/// Maps a bundle name to character ids; LoadNextBundle uses it once and then sets it to null.
	/// </summary>
	Dictionary<string, List<int>> bundleTable_;
	/// <summary>
	/// Rebuilt for each scene load, so GetPrefab throws if it is called before the first
	/// LoadMonsterAssetBundles has run.
	/// </summary>
	Dictionary<string, GameObject> prefabCache_;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		instance = null;
	}

	/// <summary>
	/// With a null level name the spawn coroutines are started without waiting. CreatePlayers runs
	/// up to its first yield, so myPlayer exists, but the friend and party members are created
	/// after OnLoadLevelComplete has been sent.
	/// </summary>
	public void LoadLevel(string levelName, int startPoint, GameObject eventListener)
	{
		eventListener_ = eventListener;
		levelName_ = levelName;

		if (null != levelName)
		{
			if (SharedData.IsTutorial())
			{
				StartCoroutine("LoadLevelAsync", levelName);
			}
			else
			{
				// The bundle manager reports back by message name on this gameObject, so renaming
				// onAssetBundleLoaded breaks the callback.
				SingletonMono<AssetBundleMgr>.Instance.LoadDynamicAssetBundles(levelName, gameObject, "onAssetBundleLoaded");
			}
		}
		else
		{
			if (SharedData.GetGameMode() != GameMode.PvP)
			{
				StartCoroutine(CreatePlayers());
				StartCoroutine(CreateMobs());
			}
			else
			{
				StartCoroutine(CreatePlayersForPvP());
			}

			ConfigUI.ResetOptions();
			eventListener_.SendMessage("OnLoadLevelComplete");
		}
	}

	/// <summary>
	/// A null or empty error means success; otherwise a popup shows the localized message with the
	/// error code, and its OK is routed to LoadTitle on this gameObject.
	/// </summary>
	void onAssetBundleLoaded(string error)
	{
		if (String.IsNullOrEmpty(error))
		{
			StartCoroutine("LoadLevelAsync", levelName_);
		}
		else
		{
			PopupUI.instance.ShowOk(string.Format(Localization.Localize("ERROR4"), Error.StringToCode(error)), gameObject, "LoadTitle");
		}
	}

	/// <summary>
	/// The dynamic bundles are unloaded only after the scene has finished loading; the coroutine
	/// then waits for monster caching and spawning to finish.
	/// </summary>
	IEnumerator LoadLevelAsync(string levelName)
	{
		if (null != currentScene_)
		{
			Destroy(currentScene_);
			currentScene_ = null;
		}

		AsyncOperation async = Application.LoadLevelAsync(levelName);
		yield return async;

		SingletonMono<AssetBundleMgr>.Instance.UnloadDynamicAssetBundles();
		eventListener_.SendMessage("OnLoadLevelStart");

		yield return StartCoroutine(LoadMonsterAssetBundles());
	}

	IEnumerator LoadMonsterAssetBundles()
	{
		// A new cache drops the prefabs of the previous level.
		prefabCache_ = new Dictionary<string, GameObject>();
		yield return StartCoroutine(LoadNextBundle());
	}

	IEnumerator LoadNextBundle()
	{
		string prefabName = string.Empty;
		string prefabPath = string.Empty;
		// A null or empty table skips bundle work and goes straight to spawning.
		if ((null != bundleTable_) && (bundleTable_.Count != 0))
		{
			foreach (string bundleName in bundleTable_.Keys)
			{
				// The bundle is found through the first id only, so every id in the list must live
				// in that bundle, and an empty list throws on mobList[0].
				List<int> mobList = bundleTable_[bundleName];

				// AssetBundle load 
				AssetBundleInfo info = SingletonMono<AssetBundleMgr>.
					Instance.LoadMonsterAssetBundle(CharacterDataManager.GetCharacterPrefabName(mobList[0]));

				foreach (int mob in mobList)
				{
					prefabName = CharacterDataManager.GetCharacterPrefabName(mob);
					prefabPath = "monster/" + prefabName + ".prefab";

					// A missing prefab is reported and skipped, and the rest of the list still
					// loads.
					GameObject prefab = AssetBundleLoader.Load(prefabPath, typeof(GameObject)) as GameObject;
					if (null == prefab)
					{
						CommonUtil.DebugErrorPopup("[ERROR] prefab(" + prefabPath + ") is NOT EXIST!");
					}
					else
					{
						// Dictionary.Add throws if two ids resolve to the same prefab name.
						prefabCache_.Add(prefabName, prefab);
					}
				}

				if (null != info)
				{
					// The bundle is released only after all its prefabs are cached; a null info
					// means there is nothing to release.
					info.Unload();
				}
			}
			// Cleared so a later load does not load the same bundles again.
			bundleTable_ = null;
		}

		// Here spawning is awaited, so OnLoadLevelComplete follows character creation, unlike the
		// null-name route in LoadLevel.
		if (SharedData.GetGameMode() != GameMode.PvP)
		{
			yield return StartCoroutine(CreatePlayers());
			yield return StartCoroutine(CreateMobs());
		}
		else
		{
			yield return StartCoroutine(CreatePlayersForPvP());
		}

		ConfigUI.ResetOptions();

		eventListener_.SendMessage("OnLoadLevelComplete");
	}

	/// <summary>
	/// On a miss it loads "monster/&lt;name&gt;.prefab" and caches it. Failures are not cached, so
	/// a missing prefab is looked up and reported again on every call.
	/// </summary>
	public GameObject GetPrefab(string prefabName)
	{
		if (!prefabCache_.ContainsKey(prefabName))
		{
			string prefabPath = "monster/" + prefabName + ".prefab";
			GameObject prefab = AssetBundleLoader.Load(prefabPath, typeof(GameObject)) as GameObject;
			if (null == prefab)
			{
				CommonUtil.DebugErrorPopup("[ERROR] prefab(" + prefabPath + ") is NOT EXIST!");
				return null;
			}

			prefabCache_.Add(prefabName, prefab);
			return prefab;
		}
		return prefabCache_[prefabName];
	}

	/// <summary>
	/// Returns null for characterId -1, a missing start point or a missing AI prefab; otherwise
	/// returns a fully set-up player or party actor.
	/// </summary>
	public GameObject CreatePlayer(int csn, int characterId, int level, GameObject startPoint, int partyIndex)
	{
		if (-1 == characterId)
		{
			return null;
		}

		if (null == mobBase_)
		{
			mobBase_ = new GameObject("mobBase");
		}

		string modelName = "ai/" + CharacterDataManager.GetCharacterPrefabName(characterId);
		Vector3 position = Vector3.zero;

		// Party members and the main player use LevelManager's start position. A summoned friend
		// is offset by (-1,0,-1) rotated by the inverse of startPoint's rotation: with identity
		// rotation and a start at (10,0,5), it spawns at (9,0,4).
		if (partyIndex != (int)PartyIndex.SummonFriend)
		{
			position = LevelManager.instance.GetStartPointPosition();
		}
		else
		{
			position = new Vector3(-1, 0, -1);
			position = Quaternion.Inverse(startPoint.transform.rotation) * position;
			position += startPoint.transform.position;
		}
		if (null == startPoint)
		{
			CommonUtil.DebugErrorPopup("[ERROR] stage startPoint is NOT EXIST in level(" + levelName_ + ")");
			return null;
		}

		GameObject actor = CharacterDataManager.GetCharacterObject(characterId, position, startPoint.transform.rotation);
		actor.tag = "Player";
		actor.layer = LayerMask.NameToLayer("Character");
		actor.transform.parent = mobBase_.transform;

		CharacterController characterController = actor.GetComponent<CharacterController>();
		if (null == characterController)
		{
			characterController = actor.AddComponent<CharacterController>();
		}

		// GetHeight runs before the AI child is attached, so it usually comes from mesh bounds. A
		// height of 2 gives height 1, radius 1 and center (0,1,0).
		characterController.height = characterController.radius = GetHeight(actor) * 0.5f;
		characterController.center = new Vector3(0, characterController.height, 0);

		string prefabPath = string.Empty;
		// modelName already starts with "ai/", so the path becomes "ai/ai/<prefab>_AI.prefab", or
		// "_PartyAI.prefab" for a summoned friend.
		if (partyIndex != (int)PartyIndex.SummonFriend)
		{
			prefabPath = "ai/" + modelName + "_AI.prefab";
		}
		else
		{
			// 소환 KEY
			prefabPath = "ai/" + modelName + "_PartyAI.prefab";
		}

		GameObject prefab = AssetBundleLoader.Load(prefabPath, typeof(GameObject)) as GameObject;
		if (null == prefab)
		{
			CommonUtil.DebugErrorPopup("[ERROR] prefab(" + prefabPath + ") is NOT EXIST!");
			return null;
		}
		GameObject aiObject = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
		aiObject.transform.parent = actor.transform;

		AI ai = aiObject.GetComponentInChildren<AI>();
		ai.partyIndex = partyIndex;
		ai.characterId = characterId;
		ai.csn = csn;
		ai.InitUI();

		ai.status = AttachStatusData(ai, csn, characterId, level, CharacterType.Player);
		ai.DefaultSetting();

		// This GetHeight call runs with the AI attached, so a positive ai.data.height can differ
		// from the controller's value. The huge acceleration and angular speed make the agent
		// reach speed and turn almost at once.
		NavMeshAgent agent = actor.AddComponent<NavMeshAgent>();
		agent.height = LevelLoader.GetHeight(actor);
		agent.acceleration = 10000000f;
		agent.angularSpeed = 10000000f;
		agent.avoidancePriority = 50;

		// A stored HP of 0 is replaced by full health: a saved 0 with maxhp 500 starts at 500.
		if (partyIndex == (int)PartyIndex.None)
		{
			int hp = SharedData.GetPlayerHP();
			if (hp == 0)
			{
				hp = ai.status.maxhp;
			}

			ai.status.hp = hp;
		}
		else
		{
			int hp = SharedData.GetPartyHP(partyIndex);
			if (hp == 0)
			{
				hp = ai.status.maxhp;
			}

			ai.status.hp = hp;
		}

		// A one-slot array is allocated under the same condition CreatePlayers uses to create the
		// friend, and CreatePlayers later writes the friend into slot 0.
		if (!string.IsNullOrEmpty(SharedData.friendUserId))
		{
			ai.linkedObjects = new GameObject[1];
		}

		AttachAnimationEventListener(actor);

		return actor;
	}

	/// <summary>
	/// Same build as CreatePlayer, but placed exactly at startPoint, always using the _AI prefab,
	/// and without HP restore or linked objects.
	/// </summary>
	public GameObject CreatePvPPlayer(int csn, int characterId, int level, GameObject startPoint, int partyIndex)
	{
		if (-1 == characterId)
		{
			return null;
		}

		if (null == mobBase_)
		{
			mobBase_ = new GameObject("mobBase");
		}

		string modelName = "ai/" + CharacterDataManager.GetCharacterPrefabName(characterId);
		Vector3 position = Vector3.zero;
		position = startPoint.transform.position;

		GameObject actor = CharacterDataManager.GetCharacterObject(characterId, position, startPoint.transform.rotation);
		actor.tag = "Player";
		actor.layer = LayerMask.NameToLayer("Character");
		actor.transform.parent = mobBase_.transform;

		CharacterController characterController = actor.GetComponent<CharacterController>();
		if (null == characterController)
		{
			characterController = actor.AddComponent<CharacterController>();
		}

		characterController.height = characterController.radius = GetHeight(actor) * 0.5f;
		characterController.center = new Vector3(0, characterController.height, 0);

		string prefabPath = "ai/" + modelName + "_AI.prefab";
		GameObject prefab = AssetBundleLoader.Load(prefabPath, typeof(GameObject)) as GameObject;
		if (null == prefab)
		{
			CommonUtil.DebugErrorPopup("[ERROR] prefab(" + prefabPath + ") is NOT EXIST!");
			return null;
		}
		GameObject aiObject = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
		aiObject.transform.parent = actor.transform;

		AI ai = aiObject.GetComponentInChildren<AI>();
		ai.partyIndex = partyIndex;
		ai.characterId = characterId;
		ai.csn = csn;
		ai.InitUI();

		ai.status = AttachStatusData(ai, csn, characterId, level, CharacterType.Player);
		ai.DefaultSetting();

		NavMeshAgent agent = actor.AddComponent<NavMeshAgent>();
		agent.height = LevelLoader.GetHeight(actor);
		agent.acceleration = 10000000f;
		agent.angularSpeed = 10000000f;
		agent.avoidancePriority = 50;


		AttachAnimationEventListener(actor);


		return actor;
	}

	/// <summary>
	/// Differs from CreatePvPPlayer in the "Enemy" tag and in passing isEnemy to the status lookup.
	/// </summary>
	public GameObject CreatePvPEnemy(int csn, int characterId, int level, GameObject startPoint, int partyIndex)
	{
		if (-1 == characterId)
		{
			return null;
		}

		if (null == mobBase_)
		{
			mobBase_ = new GameObject("mobBase");
		}

		string modelName = "ai/" + CharacterDataManager.GetCharacterPrefabName(characterId);
		Vector3 position = Vector3.zero;
		position = startPoint.transform.position;



		GameObject actor = CharacterDataManager.GetCharacterObject(characterId, position, startPoint.transform.rotation);
		actor.tag = "Enemy";
		actor.layer = LayerMask.NameToLayer("Character");
		actor.transform.parent = mobBase_.transform;

		CharacterController characterController = actor.GetComponent<CharacterController>();
		if (null == characterController)
		{
			characterController = actor.AddComponent<CharacterController>();
		}

		characterController.height = characterController.radius = GetHeight(actor) * 0.5f;
		characterController.center = new Vector3(0, characterController.height, 0);

		string prefabPath = "ai/" + modelName + "_AI.prefab";
		GameObject prefab = AssetBundleLoader.Load(prefabPath, typeof(GameObject)) as GameObject;
		if (null == prefab)
		{
			CommonUtil.DebugErrorPopup("[ERROR] prefab(" + prefabPath + ") is NOT EXIST!");
			return null;
		}
		GameObject aiObject = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
		aiObject.transform.parent = actor.transform;

		AI ai = aiObject.GetComponentInChildren<AI>();
		ai.partyIndex = partyIndex;
		ai.characterId = characterId;
		ai.csn = csn;
		ai.InitUI();

		ai.status = AttachStatusData(ai, csn, characterId, level, CharacterType.Player, isEnemy: true);
		ai.DefaultSetting();

		NavMeshAgent agent = actor.AddComponent<NavMeshAgent>();
		agent.height = LevelLoader.GetHeight(actor);
		agent.acceleration = 10000000f;
		agent.angularSpeed = 10000000f;
		agent.avoidancePriority = 50;

		AttachAnimationEventListener(actor);


		return actor;
	}

	/// <summary>
	/// Spawns the main player, then an optional summoned friend, then the party slots, yielding a
	/// frame after each creation.
	/// </summary>
	IEnumerator CreatePlayers()
	{
		GameObject startPointObj = LevelManager.instance.GetStartPoint(false);

		CharacterData data = SharedData.GetInGameCharacter(SharedData.myCsn);
		myPlayer = CreatePlayer(data.csn, data.character, data.level, startPointObj, (int)PartyIndex.None);

		AI ai = myPlayer.GetComponentInChildren<AI>();
		ai.AddComponents();
		LevelManager.instance.playingIndex = (int)PartyIndex.None;

		StartCoroutine("SetBuffList");

		yield return 0;

		GameObject friend = null;
		if (!string.IsNullOrEmpty(SharedData.friendUserId))
		{
			// An unknown friend id falls back to a random friend; the friend gets csn -1.
			UserData userData = FriendManager.instance.FindUserData(SharedData.friendUserId);
			if (userData == null)
			{
				userData = FriendManager.instance.RandomFriendData;
			}
			friend = CreatePlayer(-1, userData.character, userData.level, startPointObj, (int)PartyIndex.SummonFriend);
			AI summonAi = friend.GetComponentInChildren<AI>();
			summonAi.AddComponents();
			LevelManager.instance.SetSummonAI(summonAi);
			yield return 0;
		}

		// The friend stays hidden unless a summon is already active.
		if ((null != friend) && (!LevelManager.instance.isSummoning()))
		{
			friend.SetActive(false);
		}

		if (null != friend)
		{
			ai.linkedObjects[0] = friend;
		}

		// Covers the slot indices below SummonFriend's value. A slot value above 0 is the member's
		// csn, and each created member is deactivated, so only the main player starts active.
		for (int i = 0; i < (int)PartyIndex.SummonFriend; i++)
		{
			GameObject party = null;

			if (SharedData.slot[i].Get() > 0)
			{
				data = SharedData.GetInGameCharacter(SharedData.slot[i].Get());
				party = CreatePlayer(data.csn, data.character, data.level, startPointObj, i);

				AI partyAi = party.GetComponentInChildren<AI>();
				if (null != friend)
				{
					partyAi.linkedObjects[0] = friend;
				}

				LevelManager.instance.SetDeckPlayerAI(i, partyAi);
				partyAi.AddComponents();

				yield return 0;
			}

			if (null != party)
			{
				party.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Waits one frame, applies the stored buffs to the main player, then clears the shared list so
	/// they are applied only once.
	/// </summary>
	IEnumerator SetBuffList()
	{
		AI ai = myPlayer.GetComponentInChildren<AI>();
		yield return 0;
		ai._buffManager.AddBuff(SharedData.myPlayerBuffList.ToArray(), true);
		SharedData.myPlayerBuffList.Clear();
	}

	/// <summary>
	/// Three slots per side. Own members use regen points 1–3 and enemies use 4–6; for example,
	/// enemy slot 2 uses point 1+3+2 = 6.
	/// </summary>
	IEnumerator CreatePlayersForPvP()
	{
		for (int i = 0; i < 3; ++i)
		{
			GameObject party = null;

			if (SharedData.pvpSlot[i].Get() > 0)
			{
				GameObject myPointObj = LevelRoundData.instance.GetRegenPoint(1 + i);

				CharacterData data = SharedData.GetInGameCharacter(SharedData.pvpSlot[i].Get());
				party = CreatePvPPlayer(data.csn, data.character, data.level, myPointObj, i);

				AI ai = party.GetComponentInChildren<AI>();

				ai.strategyType = data.strategyType;
				ai.SetTargetingType();
				LevelManager.instance.AddMyPvPAI(ai);

				yield return 0;
			}
		}

		for (int i = 0; i < 3; ++i)
		{
			GameObject enemy = null;


			if (SharedData.enemySlot[i].Get() > 0)
			{
				GameObject enemyPointObj = LevelRoundData.instance.GetRegenPoint(1 + 3 + i);

				CharacterData data = SharedData.GetInGameEnemy(SharedData.enemySlot[i].Get());
				enemy = CreatePvPEnemy(data.csn, data.character, data.level, enemyPointObj, i);

				AI ai = enemy.GetComponentInChildren<AI>();

				ai.strategyType = data.strategyType;
				ai.SetTargetingType();
				LevelManager.instance.AddEnemyPvPAI(ai);

				yield return 0;
			}
		}
	}

	/// <summary>
	/// Keeps an AI the character object already carries; otherwise it attaches the _MobAI prefab
	/// with zero local offset. Mobs get csn -1, Monster status and no NavMeshAgent here. Returns
	/// null for id -1 or a missing prefab.
	/// </summary>
	public GameObject CreateMob(int characterId, int level, GameObject startPoint)
	{
		if (-1 == characterId)
		{
			return null;
		}

		if (null == mobBase_)
		{
			mobBase_ = new GameObject("mobBase");
		}

		GameObject actor = null;
		if (null != startPoint)
		{
			actor = CharacterDataManager.GetCharacterObject(characterId, startPoint.transform.position, startPoint.transform.rotation);
		}
		else
		{
			actor = CharacterDataManager.GetCharacterObject(characterId, Vector3.zero, Quaternion.identity);
		}

		actor.tag = "Monster";
		actor.layer = LayerMask.NameToLayer("Monster");
		actor.transform.parent = mobBase_.transform;

		if (null == actor.GetComponent<CharacterController>())
		{
			actor.AddComponent("CharacterController");
		}

		AttachAnimationEventListener(actor);

		AI ai = actor.GetComponentInChildren<AI>();
		if (null == ai)
		{
			string prefabPath = "ai/ai/" + CharacterDataManager.GetCharacterPrefabName(characterId) + "_MobAI.prefab";
			GameObject prefab = AssetBundleLoader.Load(prefabPath, typeof(GameObject)) as GameObject;
			if (null == prefab)
			{
				CommonUtil.DebugErrorPopup("[ERROR] prefab(" + prefabPath + ") is NOT EXIST!");
				return null;
			}

			GameObject aiObject = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
			aiObject.transform.parent = actor.transform;
			aiObject.transform.localPosition = Vector3.zero;
			aiObject.transform.localRotation = Quaternion.identity;
		}

		ai = actor.GetComponentInChildren<AI>();
		ai.characterId = characterId;
		ai.InitUI();

		ai.status = AttachStatusData(ai, -1, characterId, level, CharacterType.Monster);
		ai.DefaultSetting();

		return actor;
	}

	/// <summary>
	/// Places a dropped box at the regen point and gives it that same point as both its start and
	/// its destination.
	/// </summary>
	public GameObject CreateBox(GameObject regenPoint)
	{
		GameObject boxPrefab = AssetBundleLoader.Load("item/DroppedBox2.prefab", typeof(GameObject)) as GameObject;
		GameObject box = Instantiate(boxPrefab) as GameObject;

		box.transform.position = regenPoint.transform.position;
		box.SendMessage("SetStartPosition", regenPoint.transform.position);
		box.SendMessage("SetDestination", regenPoint.transform.position);

		return box;
	}

	/// <summary>
	/// Radius 0.5 and low-quality avoidance. DetachNavMeshAgent uses DestroyImmediate, so the agent
	/// is gone within the same frame.
	/// </summary>
	public static void AttachNavMeshAgent(GameObject mob)
	{
		NavMeshAgent agent = mob.AddComponent<NavMeshAgent>();
		agent.radius = 0.5f;
		agent.height = GetHeight(mob);
		agent.obstacleAvoidanceType = ObstacleAvoidanceType.LowQualityObstacleAvoidance;
	}

	public static void DetachNavMeshAgent(GameObject mob)
	{
		NavMeshAgent agent = mob.GetComponent<NavMeshAgent>();
		if (null != agent)
		{
			DestroyImmediate(agent);
		}
	}

	/// <summary>
	/// Prepares monsters already placed in the scene. Those that carry an AI only get the animation
	/// listener; the rest get the _MobAI prefab named after their GameObject name as it stands,
	/// plus a NavMeshAgent, yielding a frame after each.
	/// </summary>
	IEnumerator CreateMobs()
	{
		GameObject[] mobs = GameObject.FindGameObjectsWithTag("Monster");

		string prefabPath = string.Empty;
		foreach (GameObject mob in mobs)
		{
			AttachAnimationEventListener(mob);

			AI ai = mob.GetComponentInChildren<AI>();

			if (null != ai)
			{
				continue;
			}
			prefabPath = "ai/ai/" + mob.name + "_MobAI.prefab";

			GameObject prefab = AssetBundleLoader.Load(prefabPath, typeof(GameObject)) as GameObject;
			if (null == prefab)
			{
				CommonUtil.DebugErrorPopup("[ERROR] prefab(" + prefabPath + ") is NOT EXIST!");
			}
			else
			{
				GameObject child = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
				child.transform.parent = mob.transform;
				child.transform.localPosition = Vector3.zero;
				child.transform.localRotation = Quaternion.identity;

				ai = mob.GetComponentInChildren<AI>();
				ai.DefaultSetting();

				NavMeshAgent agent = mob.AddComponent<NavMeshAgent>();
				agent.height = GetHeight(mob);

				yield return 0;
			}
		}
	}

	/// <summary>
	/// Adds the listener to the object holding the first Animation found. Without an Animation it
	/// returns early, and shadows are left unchanged as well.
	/// </summary>
	void AttachAnimationEventListener(GameObject obj)
	{
		Animation anim = obj.GetComponentInChildren<Animation>();
		if (null == anim)
		{
			return;
		}

		anim.gameObject.AddComponent("AnimationEventListener");

		SkinnedMeshRenderer renderer = obj.GetComponentInChildren<SkinnedMeshRenderer>();
		if (null != renderer)
		{
			renderer.castShadows = renderer.receiveShadows = false;
		}
	}

	/// <summary>
	/// Item boxes get a random max HP of 1–4, because the int Range excludes the upper bound, and
	/// start at full health. Other characters are filled in by GetStatusData through ref.
	/// </summary>
	CharacterStatus AttachStatusData(AI ai, int csn, int character, int level, CharacterType characterType, bool isEnemy = false)
	{
		CharacterStatus status = new CharacterStatus();
		status.setAI(ai);

		if (!CharacterDataManager.IsItemBox(character))
		{
			CharacterDataManager.GetStatusData(csn, character, level, characterType, ref status, isEnemy);
		}
		else
		{
			status.maxhp = UnityEngine.Random.Range(1, 5);
			status.hp = status.maxhp;
		}

		Debug.LogWarning(String.Format("[STATUS] ctype:{0} atk:{1} def:{2} hp:{3} lv:{4}", character, status.atk, status.def, status.hp, level));

		return status;
	}

	/// <summary>
	/// Uses the AI data height when it is positive; otherwise the tallest skinned mesh, since
	/// extents.y*2 is the full height. Extents of 0.8 and 1.1 give 2.2, and no renderers give 1.
	/// </summary>
	public static float GetHeight(GameObject obj)
	{
		AI ai = obj.GetComponentInChildren<AI>();
		if (null != ai && ai.data.height > 0.0f)
		{
			return ai.data.height;
		}

		float height = 0;
		SkinnedMeshRenderer[] renderers = obj.GetComponentsInChildren<SkinnedMeshRenderer>();
		for (int i = 0; i < renderers.Length; ++i)
		{
			height = Mathf.Max(height, renderers[i].bounds.extents.y * 2.0f);
		}

		if (height <= 0)
		{
			return 1.0f;
		}

		return height;
	}
}

public class LevelListData
{
	public string level;
	public int startPoint = -1;
	public int endPoint = -1;
}
