/*
 * Switches the lobby between its screens, each a root object held in one of the public fields, and
 * keeps at most one of them active at a time. When the title scene has not been loaded, Awake
 * sends the player to the title level, and Start and Update stop early. Otherwise Awake loads each
 * screen's level additively, and Start opens the main screen and schedules a mission alarm check.
 * SwitchScene pushes the screen being left onto a back stack, and SwitchToPrevScene pops that
 * stack to go back. Other components reach this class through the static instance to query the
 * current or previous screen, or to register their own root object in a screen field.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LobbySceneBase : MonoBehaviour 
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy. The static queries below return false or None while
	/// it is null.
	/// </summary>
	public static LobbySceneBase instance = null;

	public BlurEffect bgBlurEffect;
	public GameObject bgDim;
	
	public GameObject lobbyMain;
	public GameObject dungeonMain;
	public GameObject gameModeMain;
	public GameObject gamesMain;
	public GameObject readyMain;
	public GameObject shopMain;
	public GameObject enchantMain;
	public GameObject manageMain;
	public GameObject friendMain;
	public GameObject userInfoMain;
	public GameObject userMonsterInfoMain;
	public GameObject historyMain;
	public GameObject settingMain;
	public GameObject missionMain;
	public GameObject messageMain;

	/// <summary>
	/// The screen shown now and the one shown before it. Both are updated on every real switch,
	/// forward or back.
	/// </summary>
	private LobbyScene curScene_;
	private LobbyScene prevScene_;
	/// <summary>
	/// Back stack of screens to return to. The last element is the top.
	/// </summary>
	private List<LobbyScene> listScenes_ = new List<LobbyScene>();
	
	public GameObject _cameraBgEffect = null;

	/// <summary>
	/// Real time of the last back navigation that was accepted. SwitchToPrevScene uses it to
	/// debounce repeated calls.
	/// </summary>
	private float timeStamp_;
	
	private void Awake()
	{
		instance = this;

		ConfigUI.ResetFrameRate();
		
		// The same flag guards Start and Update, so a lobby opened without the title scene does
		// nothing but redirect.
		if (false == SharedData.isLoadTitleScene)
		{
			Application.LoadLevel("title");
		}
		else
		{

			// Each screen lives in its own level. When these levels load, their components can
			// register their root objects in the fields above, as the manage screen does with
			// manageMain.
			Application.LoadLevelAdditive("lobby_dungeon");
			Application.LoadLevelAdditive("lobby_gamemode");
			Application.LoadLevelAdditive("lobby_games");
			Application.LoadLevelAdditive("lobby_ready");
			Application.LoadLevelAdditive("lobby_shop");
			Application.LoadLevelAdditive("lobby_enchant");
			Application.LoadLevelAdditive("lobby_manage");
			Application.LoadLevelAdditive("lobby_friend");
			Application.LoadLevelAdditive("lobby_userinfo");
			Application.LoadLevelAdditive("lobby_userMonsterInfo");
			Application.LoadLevelAdditive("lobby_history");
			Application.LoadLevelAdditive("lobby_setting");
			Application.LoadLevelAdditive("lobby_mission");
			Application.LoadLevelAdditive("lobby_message");
        }
	}

	private void OnDestroy()
	{
		instance = null;
	}
	
	private void Start()
	{
		if (false == SharedData.isLoadTitleScene)
		{
			return;
		}
		
		// Opens the main screen as a forward switch, so no OnBack message is sent.
		SwitchScene(LobbyScene.Main, false);

		// Started by name, so it can also be stopped by name.
		StartCoroutine("CheckMissionAlarm");
    }

    private void Update()
	{
		// The camera background effect is visible only on the main screen. This line runs before
		// the flag check, so it applies even when the title scene was not loaded.
		_cameraBgEffect.gameObject.SetActive(IsCurrentScene(LobbyScene.Main));

		if (false == SharedData.isLoadTitleScene)
		{
			return;
		}

		CommonUtil.CheckQuit();
    }

	private IEnumerator CheckMissionAlarm()
	{
		// Waits two seconds after Start before checking mission alarms.
		yield return new WaitForSeconds(2f);
		
		MissionManager.CheckAlarm();
	}

	public void SwitchToPrevScene()
	{
		int count = listScenes_.Count;
		if(count == 0)
		{
			return;
		}
		float time = Time.realtimeSinceStartup;
		// Ignores a back request that arrives within 0.3 s of the last accepted one. Example: a
		// back accepted at 10.0 makes a call at 10.2 return, while a call at 10.35 goes through
		// and becomes the new stamp. The second condition lets a call through when the clock reads
		// at or before the stamp.
		if(time - timeStamp_ < 0.3f && time > timeStamp_)
		{
			return;
		}
		timeStamp_ = time;
		// The top entry is removed before switching. If it names the current screen, SwitchScene
		// does nothing, but the entry is still used up.
		LobbyScene scene = listScenes_[count - 1];
		listScenes_.RemoveAt(count - 1);
		// isBack is true here, so the screen being left is not pushed again and receives OnBack.
		SwitchScene(scene, true);
	}
		
	public void SwitchScene(LobbyScene scene, bool isBack = false)
	{
        // Switching to the screen already shown changes nothing: the stack, the previous screen
        // and the active objects all stay as they are.
        if (curScene_ == scene)
		{
            return;
		}

        // Only forward moves push the screen being left. Example: going Main→Shop→Enchant leaves
        // the stack as [Main, Shop], and one back pops Shop.
        if (LobbyScene.None != curScene_ && !isBack)
        {
            listScenes_.Add(curScene_);
        }
        prevScene_ = curScene_;
        curScene_ = scene;

		ChatUI.ShowPreview(LobbyScene.Main == scene);
		
        // Every screen is turned off first, so only the target is active afterwards.
        InactiveAllScenes(isBack);

        // A value with no case here, such as None, leaves every screen inactive.
        switch (scene)
        {
            case LobbyScene.Main:
                lobbyMain.gameObject.SetActive(true);
                break;

            case LobbyScene.Dungeon:
                dungeonMain.gameObject.SetActive(true);
                break;

            case LobbyScene.GameMode:
                gameModeMain.gameObject.SetActive(true);
                break;

            case LobbyScene.Games:
                gamesMain.gameObject.SetActive(true);
                break;

            case LobbyScene.Ready:
                readyMain.gameObject.SetActive(true);
                break;

            case LobbyScene.Shop:
                shopMain.gameObject.SetActive(true);
                break;

            case LobbyScene.Enchant:
                enchantMain.gameObject.SetActive(true);
                break;

            case LobbyScene.Manage:
                manageMain.gameObject.SetActive(true);
                break;

            case LobbyScene.Friend:
                friendMain.gameObject.SetActive(true);
                break;

            case LobbyScene.UserInfo:
                userInfoMain.gameObject.SetActive(true);
                break;

            case LobbyScene.UserMonsterInfo:
                userMonsterInfoMain.gameObject.SetActive(true);
                break;

            case LobbyScene.History:
                historyMain.gameObject.SetActive(true);
                break;

            case LobbyScene.Setting:
                settingMain.gameObject.SetActive(true);
                break;

            case LobbyScene.Mission:
                missionMain.gameObject.SetActive(true);
                break;

            case LobbyScene.Message:
                messageMain.gameObject.SetActive(true);
                break;
        }
        TooltipUI.Hide();
        // The dim layer is shown behind every screen except the main one.
        bgDim.SetActive(scene == LobbyScene.Main ? false : true);
    }
	
	/// <summary>
	/// Adds a back target without visiting that screen and without checking for duplicates, so a
	/// later back lands on it.
	/// </summary>
	public void PushToSceneStack(LobbyScene scene)
	{
	    listScenes_.Add(scene);
	}

	private void InactiveAllScenes(bool isBack)
	{
        InactiveScene(lobbyMain, isBack);
        InactiveScene(gameModeMain, isBack);
        InactiveScene(dungeonMain, isBack);
        InactiveScene(gamesMain, isBack);
        InactiveScene(shopMain, isBack);
        InactiveScene(readyMain, isBack);
        InactiveScene(enchantMain, isBack);
        InactiveScene(manageMain, isBack);
        InactiveScene(friendMain, isBack);
        InactiveScene(userInfoMain, isBack);
        InactiveScene(userMonsterInfoMain, isBack);
        InactiveScene(historyMain, isBack);
        InactiveScene(settingMain, isBack);
        InactiveScene(missionMain, isBack);
        InactiveScene(messageMain, isBack);
	}
	
	/// <summary>
	/// A null field is skipped, for example a screen whose level has not registered its root
	/// object. Only a screen that is active receives OnBack, which means only the one being left.
	/// DontRequireReceiver keeps a screen without an OnBack handler from raising an error.
	/// </summary>
	private void InactiveScene(GameObject scene, bool isBack)
    {
        if (null == scene)
        {
            return;
        }

		if (scene.activeSelf)
        {
			if(isBack)
				scene.SendMessage("OnBack", SendMessageOptions.DontRequireReceiver);
            scene.SetActive(false);
        }
    }
	
	public static bool IsCurrentScene(LobbyScene scene)
	{
        if (instance == null)
        {
            return false;
        }
		return instance.curScene_ == scene;
		
	}
	
    public static bool IsPrevScene(LobbyScene scene)
    {
        if (instance == null)
        {
            return false;
        }
        return instance.prevScene_ == scene;
    }
	
	public static LobbyScene GetCurrentScene()
	{
		if(instance == null)
		{
			return LobbyScene.None;
		}
		return instance.curScene_;
	}
}
