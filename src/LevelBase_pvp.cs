/// <summary>
/// Sets up a PvP scene and always attaches LevelManager_PvP. Awake registers the instance, creates
/// the score data and keeps root objects alive across loads. It copies the player's three slot
/// characters into SharedData.pvpSlot and the opponent's into SharedData.enemySlot. Update and
/// OnDestroy follow LevelBase, except that Escape is also ignored while a tutorial is playing.
/// </summary>
public class LevelBase_pvp : UnityEngine.MonoBehaviour
{
	public UnityEngine.GameObject regenEffectPrefab;

	public int testStageIndex = 100;

	public CharacterDataTool testPlayer1;

	public CharacterDataTool testPlayer2;

	public CharacterDataTool testPlayer3;

	public CharacterDataTool testEnemy1;

	public CharacterDataTool testEnemy2;

	public CharacterDataTool testEnemy3;

	public NormalItemSet normalItem;

	public RandomItemSet ramdomItem;

	public static LevelBase_pvp instance;

	private LevelScoreData scoreData;

	protected void Awake()
	{
		// Index into enemySlot. Like playerSlotIndex, it only advances past filled slots, so empty
		// slots leave no gaps.
		int enemySlotIndex = 0;
		LevelBase_pvp.instance = this;
		this.scoreData = new LevelScoreData();
		ConfigUI.ResetFrameRate();
		TimeoutObject.Install();
		UnityEngine.GameObject[] array = UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.GameObject)) as UnityEngine.GameObject[];
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i].transform.parent == null)
			{
				UnityEngine.Object.DontDestroyOnLoad(array[i]);
			}
		}
		int playerSlotIndex = 0;
		SharedData.myCsn = FriendManager.instance.myData.csn;
		// The main character is added only when its csn is positive, and it is fetched by that
		// csn.
		if (FriendManager.instance.myData.csn > 0)
		{
			SharedData.pvpSlot[playerSlotIndex++].Set(FriendManager.instance.myData.csn);
			SharedData.AddCharacter(FriendManager.instance.GetMyCharacterData(FriendManager.instance.myData.csn));
		}
		if (FriendManager.instance.myData.slot2csn > 0)
		{
			SharedData.pvpSlot[playerSlotIndex++].Set(FriendManager.instance.myData.slot2csn);
			SharedData.AddCharacter(FriendManager.instance.GetMyCharacterData(FriendManager.instance.myData.slot2csn));
		}
		if (FriendManager.instance.myData.slot3csn > 0)
		{
			SharedData.pvpSlot[playerSlotIndex].Set(FriendManager.instance.myData.slot3csn);
			SharedData.AddCharacter(FriendManager.instance.GetMyCharacterData(FriendManager.instance.myData.slot3csn));
		}
		// Opponent slots are packed the same way: with csn 5, slot2csn 0 and slot3csn 7,
		// enemySlot[0] gets 5 and enemySlot[1] gets 7.
		if (FriendManager.instance.enemyData.csn > 0)
		{
			SharedData.enemySlot[enemySlotIndex++].Set(FriendManager.instance.enemyData.csn);
			SharedData.AddEnemy(FriendManager.instance.GetEnemyCharacterData(FriendManager.instance.enemyData.csn));
		}
		if (FriendManager.instance.enemyData.slot2csn > 0)
		{
			SharedData.enemySlot[enemySlotIndex++].Set(FriendManager.instance.enemyData.slot2csn);
			SharedData.AddEnemy(FriendManager.instance.GetEnemyCharacterData(FriendManager.instance.enemyData.slot2csn));
		}
		if (FriendManager.instance.enemyData.slot3csn > 0)
		{
			SharedData.enemySlot[enemySlotIndex].Set(FriendManager.instance.enemyData.slot3csn);
			SharedData.AddEnemy(FriendManager.instance.GetEnemyCharacterData(FriendManager.instance.enemyData.slot3csn));
		}
		// This scene has no mode check and is PvP only.
		base.gameObject.AddComponent<LevelManager_PvP>();
	}

	protected void OnDestroy()
	{
		// timeScale is global, so it is set back to 1 before the scene goes.
		UnityEngine.Time.timeScale = 1f;
		this.scoreData.Dispose();
		this.scoreData = null;
		LevelBase_pvp.instance = null;
	}

	protected void Start()
	{
		base.Invoke("CheckMissionAlarm", 3f);
	}

	protected void Update()
	{
		CommonUtil.isBackKeyProcessed = false;
		this.scoreData.Update();
		if (!Plugins.chartboost.ChartboostEscapeFlag && !TutorialUI.IsPlaying() && !ChatUI.IsListVisible() && UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Escape))
		{
			// Here only a clear sends Escape to the exit prompt; loading and tutorial state are
			// not consulted.
			if (LevelScoreData.instance.isCleared)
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
