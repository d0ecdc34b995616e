/// <summary>
/// Sets up a non-PvP level scene. Awake registers the static instance and creates the score data.
/// It keeps root objects alive across scene loads and fills SharedData with the player's
/// characters, seeding fixed data when online and the stage tutorial is not cleared. It then
/// attaches one level manager chosen by tutorial state and game mode. Update drives the score data
/// and handles Escape, and OnDestroy restores time scale and clears the instance.
/// </summary>
public class LevelBase : UnityEngine.MonoBehaviour
{
	public UnityEngine.GameObject regenEffectPrefab;

	public int testStageIndex;

	public CharacterDataTool testPlayer;

	public CharacterDataTool testParty1;

	public CharacterDataTool testParty2;

	public UserData testFriend;

	public NormalItemSet normalItem;

	public RandomItemSet ramdomItem;

	public static LevelBase instance;

	private LevelScoreData scoreData;

	public float AddSpeedInterval = 10f;

	public float AddSpeed = 1f;

	public float MaxSpeed = 10f;

	public int MeteorDamage = 30;

	protected void Awake()
	{
		// Set first, because AddComponent at the end of Awake runs the new manager's Awake at
		// once, and that code can then reach this through the static field.
		LevelBase.instance = this;
		this.scoreData = new LevelScoreData();
		ConfigUI.ResetFrameRate();
		TimeoutObject.Install();
		// FindObjectsOfType returns only active objects, so only root objects active at this
		// moment are marked to survive the next scene load; their children go with them.
		UnityEngine.GameObject[] array = UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.GameObject)) as UnityEngine.GameObject[];
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i].transform.parent == null)
			{
				UnityEngine.Object.DontDestroyOnLoad(array[i]);
			}
		}
		int slotIndex = 0;
		bool isConnected = SharedData.isConnected;
		// Seeds a fixed party (characters 2 and 1) and a placeholder friend for the first stage
		// tutorial, only when online and that tutorial is not yet cleared.
		if (isConnected && !FriendManager.instance.CheckTutorialCleared(TUTORIAL_STEP.STAGE))
		{
			CharacterData data = new CharacterData();
			data.csn = 2;
			FriendManager.instance.myData.csn = 2;
			data.character = 2;
			data.level = 1;
			data.enchant_lv = 0;
			data.weapon_item_id = 0;
			data.armor_item_id = 0;
			data.necklace_item_id = 0;
			data.ring_item_id = 0;
			data.exp = 38;
			FriendManager.instance.AddMyCharacter(data);
			data = new CharacterData();
			data.csn = 1;
			FriendManager.instance.myData.slot2csn = 1;
			data.character = 1;
			data.level = 1;
			data.enchant_lv = 0;
			data.weapon_item_id = 0;
			data.armor_item_id = 0;
			// Writes 2 into slot 0; the slot filling below restarts at 0 and writes slot2csn,
			// which is set to 1 above, into that same slot.
			SharedData.slot[slotIndex++].Set(2);
			FriendManager.instance.AddMyCharacter(data);
			UserData userData = new UserData();
			userData.level = 30;
			userData.character = 71;
			userData.userid = "0";
			userData.nick = "Monster";
			FriendManager.instance.RandomFriendData = userData;
			SharedData.friendUserId = userData.userid;
		}
		SharedData.myCsn = FriendManager.instance.myData.csn;
		SharedData.AddCharacter(FriendManager.instance.GetMyCharacterData(-1L));
		// Slots are packed from 0, so if slot2csn is not positive, slot3csn lands in slot 0.
		slotIndex = 0;
		if (FriendManager.instance.myData.slot2csn > 0)
		{
			SharedData.slot[slotIndex++].Set(FriendManager.instance.myData.slot2csn);
			SharedData.AddCharacter(FriendManager.instance.GetMyCharacterData(FriendManager.instance.myData.slot2csn));
		}
		if (FriendManager.instance.myData.slot3csn > 0)
		{
			SharedData.slot[slotIndex].Set(FriendManager.instance.myData.slot3csn);
			SharedData.AddCharacter(FriendManager.instance.GetMyCharacterData(FriendManager.instance.myData.slot3csn));
		}
		// Tutorial state takes priority over game mode, and any mode other than Story, Hell, PvP
		// or Boss falls through to the survivor manager.
		bool isStageTutorialCleared = FriendManager.instance.CheckTutorialCleared(TUTORIAL_STEP.STAGE);
		if (!isStageTutorialCleared && SharedData.isConnected)
		{
			base.gameObject.AddComponent<LevelManager_Tutorial>();
		}
		else if (SharedData.GetGameMode() == GameMode.Story || SharedData.GetGameMode() == GameMode.Hell)
		{
			base.gameObject.AddComponent<LevelManager>();
		}
		else if (SharedData.GetGameMode() == GameMode.PvP)
		{
			base.gameObject.AddComponent<LevelManager_PvP>();
		}
		else if (SharedData.GetGameMode() == GameMode.Boss)
		{
			base.gameObject.AddComponent<LevelManager_Boss>();
		}
		else
		{
			base.gameObject.AddComponent<LevelManager_Survivor>();
		}
	}

	protected void OnDestroy()
	{
		// timeScale is global and outlives the scene, so it is reset in case the level ended
		// paused or slowed.
		UnityEngine.Time.timeScale = 1f;
		this.scoreData.Dispose();
		this.scoreData = null;
		LevelBase.instance = null;
	}

	protected void Start()
	{
		// Invoke finds the method by name, so renaming CheckMissionAlarm stops this one-time check
		// 3 seconds after Start without any error.
		base.Invoke("CheckMissionAlarm", 3f);
	}

	protected void Update()
	{
		CommonUtil.isBackKeyProcessed = false;
		this.scoreData.Update();
		// Escape is ignored while the Chartboost escape flag is set or the chat list is visible.
		if (!Plugins.chartboost.ChartboostEscapeFlag && !ChatUI.IsListVisible() && UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Escape))
		{
			// After a clear, during loading or in a tutorial, Escape opens the exit prompt instead
			// of pausing.
			if (LevelScoreData.instance.isCleared || LoadingMain.IsLoading() || SharedData.IsTutorial())
			{
				Plugins.common.ShowExit();
			}
			else
			{
				LevelUIManager.instance.PauseGame(true);
			}
		}
	}

	private void CheckMissionAlarm()
	{
		MissionManager.CheckAlarm();
	}
}
