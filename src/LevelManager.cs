/*
 * Runs one stage of play. Awake registers the manager as the static instance, adds the round,
 * gimmick and cooltime components, and parses the stage JSON into levelList; the "detail" property
 * is handed to LevelRoundData. Start passes level 0 and this GameObject to LevelLoader, and
 * OnLoadLevelStart and OnLoadLevelComplete set up the camera, lights, pools, monster regen and
 * music before they turn updates on. Each enabled Update asks LevelRoundData whether to end the
 * game, open the exit door, clear the stage, or open gates and switches whose keepers have all
 * died. NextLevel fades out, and OnFadeOutComplete then loads the next level or leaves for the
 * lobby. Tagging between the controlled character and two reserve deck characters, party summons
 * and the audio listener are also handled here, while the empty virtual hooks are left for
 * subclasses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using LitJson;

/// <summary>
/// Only one manager is expected at a time: each Awake overwrites the static instance and OnDestroy
/// clears it.
/// </summary>
public class LevelManager : MonoBehaviour {
    /// <summary>
    /// Backing field of instance. It is null before the first Awake and after OnDestroy, so static
    /// callers such as LevelUpPlayer need a live manager.
    /// </summary>
    public static LevelManager instance_ = null;
    
    #region [LevelManager Variable]
    /// <summary>
    /// Index into levelList of the loaded level. EnableLevel sets it, and it is compared with
    /// levelList.Length - 1 to detect the final level.
    /// </summary>
    [HideInInspector]
    public int currentLevel = 0;
    /// <summary>
    /// One entry per level in JSON order. LoadStage replaces the whole array on each call.
    /// </summary>
    public  LevelListData[] levelList = null;
    
    /// <summary>
    /// Refreshed from LevelRoundData on every enabled Update and by resetMobAIList. NextLevel sets
    /// it to null until the next refresh.
    /// </summary>
    protected AI[]      _monsterAIList = null;
    /// <summary>
    /// The character the local player controls. OnLoadLevelComplete assigns it and every TagPlayer
    /// replaces it.
    /// </summary>
    private AI          _myPlayerAI = null;
    /// <summary>
    /// Buffer reused by GetPlayerAIList and cleared on each call.
    /// </summary>
    private List<AI>    _playerAIList = new List<AI>();
    /// <summary>
    /// Two reserve slots that TagPlayer swaps with the controlled character. Slots may be null, and
    /// GetDeckPlayerAI returns null for indexes outside 0..1.
    /// </summary>
    private AI[]        _deckPlayerAI = new AI[2];
    /// <summary>
    /// Registered from outside through SetSummonAI and cleared by EndSummon. _isSummon is raised by
    /// SummonParty and lowered by EndSummon.
    /// </summary>
    private AI          _summonAI = null;
    private bool        _isSummon = false;
    
    /// <summary>
    /// Gates the body of Update. EnableLevel clears it and OnLoadLevelComplete sets it, so level
    /// logic only runs on a loaded level.
    /// </summary>
    protected bool      updateEnabled_ = false;
    /// <summary>
    /// Only read through isControlEnabled. Inside this class it is only ever set to false (level
    /// switch, death, final clear); turning it on is left to callers of SetControlEnabled.
    /// </summary>
    protected bool      controlEnabled_ = false;
    /// <summary>
    /// Latch that lets the exit door or clear sequence start once per level. OnLoadLevelComplete
    /// resets it.
    /// </summary>
    protected bool      isOpenDoor = false;

    /// <summary>
    /// Decides in OnFadeOutComplete whether to advance or exit to the lobby. Death, the final clear
    /// and ExitGame() set it.
    /// </summary>
    protected bool isGameOver_ = false;
    /// <summary>
    /// Gate numbers already opened in this level. EnableLevel rebuilds the list empty so Update
    /// starts each gate's coroutine only once.
    /// </summary>
    protected List<int> openGates;
    protected List<int> openSwitchs;

    /// <summary>
    /// Cached by EnableLevel using forced lookups, and returned by GetStartPoint and GetEndPoint
    /// when no refresh is asked for.
    /// </summary>
    private GameObject startPointObj_;
    private GameObject endPointObj_;

    /// <summary>
    /// Number-to-object maps built by EnableLevel from the gate and switch numbers LevelRoundData
    /// reports. Numbers with no matching scene object are absent.
    /// </summary>
    private Dictionary<int, GameObject> gates_;
    private Dictionary<int, GameObject> switchs_;
    
    public AudioClip portalAudioClip;
    public AudioClip doorAudioClip;
    
    public static LevelManager instance {
        get {
            return instance_;
        }
        set {
            instance_ = value;
        }
    }
    
    /// <summary>
    /// partyIndex of the character currently controlled, updated by TagPlayer.
    /// </summary>
    [HideInInspector]
    public int playingIndex;
    
    private bool isTLogSent_ = false;
    #endregion
    
    /// <summary>
    /// Players the level up.
    /// </summary>
    /// <param name='mycsn'>
    /// Mycsn.
    /// </param>
    /// <param name='ctype'>
    /// Ctype.
    /// </param>
    /// <param name='level'>
    /// Level.
    /// </param>    
    public static void LevelUpPlayer(int mycsn, int ctype, int level)
    {        
        // The local player is matched by csn. Anyone else is matched against the two deck slots by
        // character type, and only the first matching slot is updated; with no match nothing
        // happens.
        if(SharedData.myCsn == mycsn) // My player
        {
            // Dead character level up..
            if(instance._myPlayerAI.IsDead())
            {
                // A dead character still gets the new level's stats, but hp is forced back to 0
                // afterwards so it stays at zero after the reset.
                instance._myPlayerAI.ResetStatus(level, CharacterType.Player);

                // Initialize hp
                instance._myPlayerAI.status.hp = 0;
            }
            else
            {
                instance._myPlayerAI.ResetStatus(level, CharacterType.Player);
            }
            
            // The effect plays for the local player whether it was dead or alive.
            instance._myPlayerAI.LevelUpEffect();
            
            if(SharedData.IsTutorial())
            {
                NMLog.TutorialFlow(5);
            }
        }
        else
        {
            for(int i = 0; i < 2; i++)
            {
                AI deckAI = instance.GetDeckPlayerAI(i);
                
                if(deckAI != null && deckAI.characterId == ctype) // in deck
                {
                    deckAI.ResetStatus(level, CharacterType.Player);

                    // The reserve's tag HP bar is shown at a full 1.0 ratio and its party HP
                    // record is set to maxhp, so a levelled reserve counts as fully healed.
                    LevelUIManager.instance.UpdateTagHPbar(i, 1.0f);
                    SharedData.UpdatePartyHP(i, deckAI.status.maxhp);
                    return;
                }
            }
        }
    }

    #region [LevelManager Method]

    // 사람 폭탄 터짐
    public virtual void HumanBomb()
    {        
    }
    
    public virtual void SetCameraAI(AI _ai)
    {
    }
    
    /// <summary>
    /// This and the other base hooks return null, 0 or 0.0f or do nothing, so callers going through
    /// the base class must allow for those values.
    /// </summary>
    public virtual AI[] GetPvPAIList()
    {
        return null;
    }
    
    public virtual AI[] GetEnemyAIList()
    {
        return null;
    }
    
    public virtual AI GetPvPAI(int index)
    {
        return null;
    }
    
    public virtual AI GetEnemyAI(int index)
    {
        return null;
    }
    
    public virtual void AddMyPvPAI(AI _ai)
    {
    }
    
    public virtual void AddEnemyPvPAI(AI _ai)
    {
    }
    
    public virtual void AddEnemyDeadCount()
    {        
    }
    
    public virtual void AddPvPDeadCount()
    {        
    }
    
    public virtual int GetResult()
    {
        return 0;
    }

    public virtual float GetPowerUpRate()
    {
        return 0.0f;
    }
    
    public void SetUpdateEnabled(bool _enabled)
    {
        updateEnabled_ = _enabled;
    }
    
    public bool isControlEnabled()
    {
        return controlEnabled_;
    }

    public void SetControlEnabled(bool _enabled)
    {
        controlEnabled_ = _enabled;
    }

    public virtual void AddBossDamage(int damage)
    {
    }
    
    public virtual int GetTotalBossDamage()
    {
        return 0;
    }

    //! 점수를 추가 시킨다.
    public virtual void AddScore(AI ai, int score)
    {
	}

    #endregion

    #region [Unity Method]

    // Use this for initialization
    protected virtual void Awake()
    {
        // The instance is published before the components are added and the stage is parsed.
        LevelManager.instance = this;

        // LevelRoundData must exist before LoadStage, because parsing the "detail" property calls
        // LevelRoundData.instance.LoadJson.
        this.gameObject.AddComponent<LevelRoundData>();
        this.gameObject.AddComponent<GimmickManager>();
        this.gameObject.AddComponent<CooltimeManager>();
        
        //Load stage data		
        int stageIndex = SharedData.stageIndex; // 210001
        LoadStage(stageIndex);
    }

    /// <summary>
    /// Clearing instance_ lets later code see that no level is active, and the shared level data is
    /// reset along with it.
    /// </summary>
    private void OnDestroy()
    {
        instance_ = null;
        SharedData.ResetLevelData();
    }

    private void LoadStage(int stageIndex)
    {
        // Looks up the stage's JSON text by index and parses it into levelList.
        string stageData = StageDataManager.GetStageData(stageIndex);
        LoadStage(stageData);
    }

    private void LoadStage(string stageData)
    {
        // Walks the LitJson tokens one at a time. Each ObjectStart begins a new LevelListData,
        // each ObjectEnd appends the current one, and property names fill it in. For example,
        // [{"level":"a","startpoint":1,"endpoint":2}] yields one entry with startPoint 1 and
        // endPoint 2.
        List<LevelListData> jsonList = new List<LevelListData>();
        LevelListData levelData = null;

        JsonReader reader = new JsonReader(stageData);

        while (reader.Read())
        {
            if ("ObjectStart" == reader.Token.ToString()) 
            {
                levelData = new LevelListData();
            }

            else if ("ObjectEnd" == reader.Token.ToString())
            {
                jsonList.Add(levelData);
            }
            else if ("PropertyName" == reader.Token.ToString())
            {
                if (JsonUtil.IsPropertyName(reader, "level"))
                {
                    levelData.level = JsonUtil.GetValue(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "startpoint"))
                {
                    levelData.startPoint = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "endpoint"))
                {
                    levelData.endPoint = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "detail"))
                {
                    // The same reader is handed over for the detail value, so whatever LoadJson
                    // reads is consumed before this loop continues.
                    LevelRoundData.instance.LoadJson(reader);
                }
            }
        }

        // Replaces levelList wholesale, so a reload discards earlier entries.
        levelList = jsonList.ToArray();
    }

    // Use this for initialization
    protected virtual void Start()
    {
        // Awake has already parsed levelList by the time level 0 is enabled here.
        BattleLogManager.StageStart(SharedData.stageIndex);
        LevelUIManager.instance.FadeInNow();
        EnableLevel(0);
    }

    public void resetMobAIList()
    {
        _monsterAIList = LevelRoundData.instance.GetMobAIList();
    }

    // Update is called once per frame
    protected virtual void Update()
    {
        // Nothing below runs while updates are disabled or the UI is fading, so the checks cannot
        // fire during transitions.
        if (!updateEnabled_)
            return;

        if(LevelUIManager.IsFading())
            return;

        // The monster list is refreshed before any check so that other callers see this frame's
        // monsters.
        _monsterAIList = LevelRoundData.instance.GetMobAIList();

        // 아군 죽음
        if (GetMyPlayerAI().IsDead())
        {
            // 내 캐릭터가 죽으면 졌다는 통보
            // 파티가 생존해 있어도 결과화면 출력

            isGameOver_ = true;
            // Death of the controlled character ends the game even if reserves are alive. Every
            // flag is dropped so this branch runs only once.
            updateEnabled_ = false;
            controlEnabled_ = false;

            LevelUIManager.instance.SendMessage("OnGameOver");

            LevelScoreData.instance.OnEndRound();
        }
        else if (LevelRoundData.instance.IsAllKeyMonsterDead())
        {
            // In PvE and Hell the exit opens as soon as all key monsters are dead. Other modes
            // also wait for monster regen to end.
            if( SharedData.GetGameMode() == GameMode.PvE 
                || SharedData.GetGameMode() == GameMode.Hell
               || LevelRoundData.instance.IsMobRegenEnded())
            {
                if (isOpenDoor)
                    return;

                isOpenDoor = true;

                // Updates stop only if every monster is dead. With stragglers left, Update keeps
                // polling but isOpenDoor blocks re-entry.
                if (LevelRoundData.instance.IsAllMonsterDead())
                {
                    updateEnabled_ = false;
                }

                // A level that is not the final one opens its exit door; the final level runs the
                // clear sequence instead.
                if(!IsFinalLevel())
                {
                    StartCoroutine("OpenDoor");
                }
                else
                {
                    // While time is paused the clear is skipped and retried next frame, so the
                    // flags set above are put back first.
                    if(Time.timeScale <= 0f)
                    {
                        isOpenDoor = false;
                        updateEnabled_ = true;
                        return;
                    }
                    if(null == PlayerTargetCamera.instance)
                    {
                        isOpenDoor = false;
                        updateEnabled_ = true;
                        return;
                    }
                    // The clear sequence freezes play and targeting, zooms the camera, slows time
                    // to half speed and tells the UI. isGameOver_ makes the later fade-out exit to
                    // the lobby.
                    updateEnabled_ = false;
                    controlEnabled_ = false;
                    LevelUIManager.instance.SetMoveTarget(null);
                    LevelUIManager.instance.SetMonsterTarget(null);
                    AudioManager.PlaySFX("Stage_Clear_start");
                    PlayerTargetCamera.instance.ZoomIn();
                    isGameOver_ = true;
                    // Stays at half speed until ExitGame() restores 1.
                    Time.timeScale = 0.5f;
                    LevelUIManager.instance.SendMessage("OnLevelClear");
                }
            }
        }
        else
        { 
            // Each gate whose keepers are all dead is recorded before its coroutine starts. For
            // example, with gates {3, 5} and the keepers of 3 dead, openGates becomes [3] and
            // OpenGate(3) starts; on the next frame 3 is skipped.
            int[] gates = LevelRoundData.instance.GetGates();
            if (gates != null)
            {
                for (int i = 0; i < gates.Length; i++)
                {
                    if (openGates.Contains(gates[i]))
                        continue;

                    if (LevelRoundData.instance.IsAllGateKeeperDead(gates[i]))
                    {
                        openGates.Add(gates[i]);
                        StartCoroutine("OpenGate", gates[i]);
                    }
                }
            }

            // Switches follow the same once-only pattern as gates, using openSwitchs.
            int[] switchs = LevelRoundData.instance.GetSwitchs();
            if (switchs != null)
            {
                for (int i = 0; i < switchs.Length; i++)
                {
                    if (openSwitchs.Contains(switchs[i]))
                        continue;

                    if (LevelRoundData.instance.IsAllSwitchKeeperDead(switchs[i]))
                    {
                        openSwitchs.Add(switchs[i]);
                        StartCoroutine("OpenSwitch", switchs[i]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Looks up the end point when it starts, waits half a second of scaled time, then sends
    /// OpenDoor. A level without an end point ends the coroutine at once.
    /// </summary>
    private IEnumerator OpenDoor()
    {
        GameObject door = GetEndPoint();

        if (null == door)
            yield break;

        yield return new WaitForSeconds(0.5f);
        
        door.SendMessage("OpenDoor");
    }

    /// <summary>
    /// Same pattern as OpenDoor, for the gate with this number.
    /// </summary>
    private IEnumerator OpenGate(int gateNo)
    {
        GameObject gate = GetGate(gateNo);

        if (null == gate)
            yield break;

        yield return new WaitForSeconds(0.5f);

        gate.SendMessage("OpenGate");
    }

    /// <summary>
    /// Same pattern as OpenDoor, for the switch with this number.
    /// </summary>
    private IEnumerator OpenSwitch(int switchNo)
    {
        GameObject switch_ = GetSwitch(switchNo);

        if (null == switch_)
            yield break;

        yield return new WaitForSeconds(0.5f);

        switch_.SendMessage("OpenSwitch");
    }

    /// <summary>
    /// Switches to the level with this index: input and updates are turned off, and the audio
    /// listener is moved back under this manager before the load.
    /// </summary>
    public void EnableLevel(int level)
    {
        updateEnabled_ = false;
        controlEnabled_ = false;

        AttachAudioListener(false);

        // A null levelList loads with no level name and start point -1.
        if (levelList != null)
        {
            LevelLoader.instance.LoadLevel(levelList[level].level, levelList[level].startPoint, this.gameObject);
        }
        else
        {
            LevelLoader.instance.LoadLevel(null, -1, this.gameObject);
        }

        currentLevel = level;

        // Passing true forces fresh scene lookups for the new level instead of reusing the cached
        // objects.
        startPointObj_ = GetStartPoint(true);
        endPointObj_ = GetEndPoint(true);

        gates_ = GetGates(LevelRoundData.instance.GetGates());
        switchs_ = GetSwitchs(LevelRoundData.instance.GetSwitchs());

        // Fresh lists let every gate and switch of the new level open again.
        openGates = new List<int>();
        openSwitchs = new List<int>();
    }

    /// <summary>
    /// -100 marks the height as not yet measured. Once a raycast hits, the height is cached for
    /// every later position.
    /// </summary>
    public float terrainY_ = -100;
    public Vector3 GetGroundPosition(Vector3 pos_)
    {
        Vector3 pos = pos_;

        if (terrainY_ == -100)
        {
            // Casts down from y = 100 with layer mask 512, which is layer 9 only. For example, (4,
            // 0, 7) casts from (4, 100, 7); a hit at y 2.5 stores 2.5 and returns (4, 2.5, 7).
            // With no hit the returned y is -100 and the next call tries again.
            pos.y = 100;

            RaycastHit hit;

            if (Physics.Raycast(pos, Vector3.down, out hit, float.PositiveInfinity, 512))
            {
                terrainY_ = hit.point.y;
            }
        }

        pos.y = terrainY_;

        return pos;
    }

    /// <summary>
    /// A start point of -1 means the object named StartPoint; any other number names a DoorN
    /// object, so 2 gives "Door2". Unless bUpdate is set, the cached object is returned. The fresh
    /// result is not stored here; EnableLevel stores it.
    /// </summary>
    public GameObject GetStartPoint(bool bUpdate = false)
    {
        if (bUpdate || null == startPointObj_)
        {
            int no = levelList[currentLevel].startPoint;
            GameObject obj = null;

            if (no != -1)
            {
                obj = GameObject.Find("Door" + no);
            }
            else
            {
                obj = GameObject.Find("StartPoint");
            }

            return obj;
        }
        else
        {
            return startPointObj_;
        }
    }

    public Vector3 GetStartPointPosition()
    {
        // The spawn spot is 1.5 units ahead along the start point's facing. With no start point,
        // (0, 0, 1.5) is returned as a world position.
        Vector3 forwardVec = new Vector3(0, 0, 1.5f);
        GameObject startPoint = GetStartPoint();

        if (null == startPoint)
            return forwardVec;

        // Rotation..
        forwardVec = startPoint.transform.rotation * forwardVec;

        return startPoint.transform.position + forwardVec;
    }

    public GameObject GetEndPoint(bool bUpdate = false)
    {
        // A fresh lookup happens when bUpdate is set or no start point is cached; otherwise
        // endPointObj_ is returned. An end point of -1 means the level has no exit and gives null.
        if (bUpdate || null == startPointObj_)
        {
            int no = levelList[currentLevel].endPoint;

            if (no == -1)
                return null;

            GameObject obj = null;

            if (no != -1)
            {
                obj = GameObject.Find("Door" + no);
            }

            return obj;
        }
        else
        {
            return endPointObj_;
        }
    }

    /// <summary>
    /// Numbers with no GateN object are left out. A repeated number would make Dictionary.Add
    /// throw.
    /// </summary>
    public Dictionary<int, GameObject> GetGates(int[] gateNos)
    {
        Dictionary<int, GameObject> gates = new Dictionary<int, GameObject>();

        if (gateNos != null)
        {
            for (int i = 0; i < gateNos.Length; i++)
            {
                GameObject gate = GameObject.Find("Gate" + gateNos[i]);

                if (gate != null)
                {
                    gates.Add(gateNos[i], gate);
                }
            }
        }

        return gates;
    }

    /// <summary>
    /// Falls back to a live scene search for numbers EnableLevel did not cache, and gives null when
    /// neither finds the gate.
    /// </summary>
    public GameObject GetGate(int gateNo, bool bUpdate = false)
    {
        if (gates_.ContainsKey(gateNo))
            return gates_[gateNo];

        return GameObject.Find("Gate" + gateNo);
    }

    /// <summary>
    /// Same as GetGates, using SwitchN objects.
    /// </summary>
    public Dictionary<int, GameObject> GetSwitchs(int[] switchNos)
    {
        Dictionary<int, GameObject> switchs = new Dictionary<int, GameObject>();

        if (switchNos != null)
        {
            for (int i = 0; i < switchNos.Length; i++)
            {
                GameObject switch_ = GameObject.Find("Switch" + switchNos[i]);

                if (switch_ != null)
                {
                    switchs.Add(switchNos[i], switch_);
                }
            }
        }

        return switchs;
    }

    /// <summary>
    /// Same lookup order as GetGate, for switches.
    /// </summary>
    public GameObject GetSwitch(int switchNo, bool bUpdate = false)
    {
        if (switchs_.ContainsKey(switchNo))
            return switchs_[switchNo];

        return GameObject.Find("Switch" + switchNo);
    }

    
    protected virtual void OnLoadLevelStart()
    {
        GameObject go;

        // Create camera
        PlayerTargetCamera cam = FindObjectOfType(typeof(PlayerTargetCamera)) as PlayerTargetCamera;
        // The zoom camera is built from the asset bundle only if none exists. The prefab's own
        // position is offset by the start point spawn spot; an existing camera is left where it
        // is.
        if (null == cam)
        {
            go = AssetBundleLoader.Load("etc/CameraZoom.prefab", typeof(GameObject)) as GameObject;
            go = Instantiate(go) as GameObject;

            // Set camera pos
            go.transform.position = go.transform.position + GetStartPointPosition();

            cam = go.GetComponent<PlayerTargetCamera>();
        }
    }
    
    protected virtual void OnLoadLevelComplete()
    {
        // Set my player
        GameObject myPlayer = LevelLoader.instance.myPlayer;
        // The controlled character is taken from the player object LevelLoader reports.
        _myPlayerAI = myPlayer.GetComponentInChildren<AI>();
        
        // Set target for camera        
        PlayerTargetCamera cam = FindObjectOfType(typeof(PlayerTargetCamera)) as PlayerTargetCamera;
        // Outside PvP the camera follows my player. In PvP it gets no target here.
        if (SharedData.GetGameMode() != GameMode.PvP)
        {
            cam.targetObject = GetMyPlayer();
        }
        else // PvP
        {
            cam.targetObject = null;
        }
        
        // Attach audio listener
        AttachAudioListener(true);

        // Startpoint
        GameObject startPoint = GetStartPoint();

        // DontRequireReceiver avoids an error when the start point has no SetAsEntrance handler.
        if (null != startPoint)
            startPoint.SendMessage("SetAsEntrance", SendMessageOptions.DontRequireReceiver);

        // Disable lights
        DisableLights();

        // The object pool is built only outside PvP, and monster regen starts only in PvE and
        // Hell.
        if (SharedData.GetGameMode() != GameMode.PvP)
        {        
            // Create object pool
            LevelRoundData.instance.CreateCache();
        }

        // Start monster regen
        if (SharedData.GetGameMode() == GameMode.PvE 
            || SharedData.GetGameMode() == GameMode.Hell)
        {
            LevelRoundData.instance.StartMobRegen();
        }

        // Play BGM
        PlayBGM();
        
        // Fade in
        LevelUIManager.instance.FadeIn();

        // Update is turned on only here, after music and fade-in have started. isOpenDoor is reset
        // so the new level can open its exit.
        updateEnabled_ = true;

        // Flags
        isOpenDoor = false;

        LoadingMain.OnLoadLevelComplete();
        
        // Battle Log
        BattleLogManager.Status();
    }

    /// <summary>
    /// Scans every GameObject. Only the first directional light in FindObjectsOfType order
    /// survives; for every other light the whole GameObject is destroyed. Objects without a Light
    /// lose their Animator and stop casting and receiving shadows.
    /// </summary>
    protected void DisableLights()
    {
        // Disable lights...
        int lightCount = 0;
        GameObject[] obj_list = FindObjectsOfType(typeof(GameObject)) as GameObject[];

        foreach (GameObject obj in obj_list)
        {
            Light light = obj.GetComponent<Light>();

            if (null != light)
            {
                if (light.type != LightType.Directional)
                {
                    Destroy(obj);                    
                }
                else
                {
                    // The counter is bumped before the comparison, so the first directional light
                    // gives 1 and survives while the second gives 2 and is destroyed.
                    if((++lightCount) > 1)
                    {
                        Destroy(obj);
                    }
                }
            }
            else
            {
                Animator anim = obj.GetComponent<Animator>();

                if (null != anim)
                {
                    Destroy(anim);
                }

                Renderer ren = obj.GetComponent<Renderer>();

                if (null != ren)
                {
                    ren.castShadows = ren.receiveShadows = false;
                }
            }
        }
        
        Debug.Log(lightCount);
    }

    #endregion

    #region Summon

    Vector3 GetSummonPosition(int partyIndex)
    {
        // Slot 0 uses the local offset (-1, 0, -1) and slot 1 mirrors x to (1, 0, -1); any other
        // index keeps slot 0's offset. The offset is rotated by the inverse of the player's
        // rotation and then added to the player's position.
        Vector3 pos = new Vector3(-1f, 0f, -1f);

        if (partyIndex == 1)
        {
            pos.x = -pos.x;
        }

        Transform tr = _myPlayerAI.GetRootGameObject().transform;

        // Rotation..
        pos = Quaternion.Inverse(tr.rotation) * pos;
        pos += tr.position;

        return pos;
    }

    public void SetMyPlayerAI(AI myPlayerAI)
    {
        _myPlayerAI = myPlayerAI;
    }
    
    // 파티 소환
    public void SummonParty()
    {
        // A summon lasts 20 seconds, or 30 seconds when the SUMMON one-shot item is held.
        float summonTime = 20f;

        if(SharedData.CheckItemInfo(ONESHOT_ITEM_TYPE.SUMMON))
            summonTime = 30f;

        // Nothing happens during a fade or when the controlled character is dead.
        if(LevelUIManager.IsFading())
            return;

        if(GetMyPlayerAI().IsDead())
            return;

        // Active party
        int partyIndex = 0;
        // Each linked party object is activated, warped through its NavMeshAgent, has its
        // transform moved to its summon spot, and is reset. partyIndex counts 0, 1, ... in link
        // order.
        foreach(GameObject party in _myPlayerAI.linkedObjects)
        {
            party.SetActive(true);

            Vector3 pos = GetSummonPosition(partyIndex++);
            AI ai = party.GetComponentInChildren<AI>();
            ai._navAgent.Warp(pos);
            party.transform.position = pos;
            LevelUIManager.instance.ShowDustEffect(party.transform.position);
            ai.Reset(0, CharacterType.Player, 0);
            
            _isSummon = true;
        }
        
        // 몬스터가 소환된 파티원을 타게팅하지 않도록
        AI[] monsterList = GetMonsterAIList();
        foreach(AI monster in monsterList)
        {
            // Monsters without an OnTargetDead handler are skipped without error.
            monster.SendMessage("OnTargetDead", SendMessageOptions.DontRequireReceiver);
        }
        
        LevelUIManager.instance.SendSummonStart(summonTime);
        AudioManager.PlaySFX("summon_friend");

        // The end is scheduled by name so that EndSummon can cancel it with
        // StopCoroutine("SummonEndRoutine").
        StartCoroutine("SummonEndRoutine", summonTime);
    }
    
    IEnumerator SummonEndRoutine(float timer_)
    {
        // WaitForSeconds uses scaled time, so a slowed timeScale stretches the summon.
        yield return new WaitForSeconds(timer_);
        
        EndSummon();
    }
    
    public void EndSummon()
    {        
        // Any pending timer is stopped first, so ending a summon by hand cancels the scheduled
        // end. The rest only runs if an AI was registered through SetSummonAI.
        StopCoroutine("SummonEndRoutine");
        
        if(null == _summonAI)
            return;
        
        _summonAI.GetRootGameObject().SetActive(false);
        
        LevelUIManager.instance.SendSummonEnd();
        LevelUIManager.instance.ShowDustEffect(_summonAI.GetRootGameObject().transform.position);
        
        _summonAI = null;
        _isSummon = false;
    }
    
    public void TagExplosion(GameObject party)
    {
        AI playerAI = GetMyPlayerAI();
        AI[] monsterAIList = GetMonsterAIList();
        // Every living monster within 3 units of the controlled player gets a knockback with force
        // 100 and a damage multiplier of 0. Distances are compared squared: a monster 2.5 away
        // gives 6.25 ≤ 9 and is hit, while one 3.2 away gives 10.24 and is skipped.
        float tagMulti = 3f;
        float tagForce = 100f;
        
        HitData data = new HitData();
        
        data.buffData = new BuffData();
        data.buffData2 = new BuffData();
        data.damageMul = 0;
        data.hitType = HitType.KnockBack;
        data.hitSound = null;
        data.isCritical = false;
        data.projectile = false;
        data.skillIndex = 0;
        data.force = tagForce;
        data.multiTargetType = MultiTargetType.Player;
        data.multiTargetRange = tagMulti;
        data.ai = playerAI;

        Vector3 centerPos = playerAI.GetPosition();

        foreach(AI monsterAI in monsterAIList)
        {
            if(monsterAI.IsDead())
                continue;

            if((centerPos - monsterAI.GetPosition()).sqrMagnitude > (tagMulti * tagMulti))
                continue;

            // The incoming party object is passed as the source of the hit.
            monsterAI.GotoHitState(party, data);
        }

        LevelUIManager.instance.ShowDustEffect(playerAI.GetPosition());
    }

    public void TagPlayer(int index)
    {
        // A tag is ignored during a fade, when the controlled character is dead, or when the deck
        // slot is empty.
        if(LevelUIManager.IsFading())
            return;

        if(GetMyPlayerAI().IsDead())
            return;

        LevelScoreData Level = LevelScoreData.instance;

        AI _deckAI = GetDeckPlayerAI(index);


        if (_deckAI == null)
            return;

        AI _ai = GetMyPlayerAI();
        
        GameObject _newPlayer_ = _deckAI.GetRootGameObject();
        
        // The listener is taken off the outgoing player here and attached to the new one at the
        // end.
        AttachAudioListener(false);
        
        // The reserve appears where the current player stands.
        _newPlayer_.transform.position = _ai.GetPosition(); 
        _newPlayer_.SetActive(true);

        // Outside PvP the bonus is +0.1 for HEAL_10, plus 0.10 or 0.15 for randomitemid 3 or 103.
        // With HEAL_10 and 103 together the total is 1.25, so the outgoing character gains 30 ×
        // 1.25 = 37.5 HP.
        float healMulti = 1.0f; // [캐릭터바꾸기] 10% 증가된 HP 회복
        if (SharedData.GetGameMode() != GameMode.PvP)
        {
            if (SharedData.CheckItemInfo(ONESHOT_ITEM_TYPE.HEAL_10))
                healMulti += 0.1f;

            if (FriendManager.instance.myData.randomitemid == 3)
                healMulti += 0.10f;
            else if (FriendManager.instance.myData.randomitemid == 103)
				healMulti += 0.15f;
        }

        // The UI receives the outgoing character's hp ratio from before its heal.
        LevelUIManager.instance.ChangeTextureAndHeal(index, _ai.characterId, ((float)_ai.status.hp / (float)_ai.status.maxhp));
        _ai.AddHP(30f * healMulti, false);

        // The outgoing character's healed hp is stored for the slot it is about to occupy, and the
        // incoming character's hp becomes the player hp.
        SharedData.UpdatePartyHP(index, _ai.status.hp);
        SharedData.UpdatePlayerHP(_deckAI.status.hp);
        
        HUDManager.instance.SetMyPlayerImage(_deckAI.characterId);
        HUDManager.instance.UpdateHP(_deckAI.status.hp, _deckAI.status.maxhp);
		
        TagExplosion(_newPlayer_);

        LevelLoader.instance.myPlayer = _newPlayer_;
        
        // The outgoing AI takes the vacated deck slot before _myPlayerAI is replaced, so the two
        // characters trade places.
        SetDeckPlayerAI(index, _myPlayerAI);

        // 메인테인 버프 복제
        BuffData[] buffList = _myPlayerAI._buffManager.GetMainTainBuff();
        // Maintained buffs from the outgoing character are applied to the incoming one at the end
        // of the frame.
        StartCoroutine(SetBuffDataRoutine(buffList, _deckAI));

        // The outgoing character's skills, buffs and effects are cleared before it is deactivated.
        _ai._skillManager.ResetSkill();
        _ai._buffManager.ClearAllBuff();
        _ai._aniCtrl.StopAllEffects();
        _ai.GetRootGameObject().SetActive(false);

        SetMyPlayerAI(_deckAI);
        playingIndex = _deckAI.partyIndex;

        _deckAI.ChangeSkillIcon();
        SharedData.swapMyCsn(index);

        
        PlayerTargetCamera cam = FindObjectOfType(typeof(PlayerTargetCamera)) as PlayerTargetCamera;
        cam.targetObject = _newPlayer_;
        
        AttachAudioListener(true);
        AudioManager.PlaySFX("summon_friend");

        // firsttaground records the round of the first tag only, while it is still 0.
        if (LevelScoreData.instance.firsttaground == 0)
            LevelScoreData.instance.firsttaground = LevelRoundData.instance.GetCurrentRound();

        LevelScoreData.instance.tagCount++;
    }

    IEnumerator SetBuffDataRoutine(BuffData[] buffList, AI _ai)
    {
        // Defers adding the buffs until the end of the current frame.
        yield return new WaitForEndOfFrame();
        _ai._buffManager.AddBuff(buffList, true);
    }

    /// <summary>
    /// One flag per deck slot. Indexes outside 0..1 throw.
    /// </summary>
    private bool[] tagCooltime = new bool[2];
    
    public bool isTagCooltime(int tagIndex)
    {
        return tagCooltime[tagIndex];
    }
    
    public void SetTagCooltime(int tagIndex, bool isCooltime)
    {
        tagCooltime[tagIndex] = isCooltime;
    }

    #endregion

    #region [Get Method]
    public bool isSummoning()
    {
        return _isSummon;
    }

    public bool IsAllPartyDead()
    {
        // A null or empty party counts as not all dead. Otherwise any active living member gives
        // false, and inactive members count as dead.
        if(null == _myPlayerAI.linkedObjects)
            return false;

        if(_myPlayerAI.linkedObjects.Length == 0)
            return false;

        foreach(GameObject party in _myPlayerAI.linkedObjects)
        {
            if(party.activeSelf == true &&
                !party.GetComponentInChildren<AI>().IsDead())
                return false;
        }
        
        return true;
    }
    
    protected void PlayBGM()
    {
        AudioClip clip = null;

        // True for the last index or beyond. With three levels, currentLevel 2 is final.
        bool finalLevel = (currentLevel >= levelList.Length - 1);

        // In PvE music starts only on the first and the final level, with the boss track on the
        // final one. Theme None uses the Nature tracks, and Event ignores finalLevel.
        if (SharedData.GetGameMode() == GameMode.PvE)
        {
            if (!finalLevel && currentLevel > 0)
                return;

            switch(CommonUtil.GetStageTheme(SharedData.stageIndex))
            {
                case StageTheme.None:
                case StageTheme.Nature: clip = BgmManager.GetBgmClip((finalLevel ? BgmManager.BgmIndex.BossNature : BgmManager.BgmIndex.Nature)); break;
                case StageTheme.Swamp: clip = BgmManager.GetBgmClip(finalLevel ? BgmManager.BgmIndex.BossSwamp : BgmManager.BgmIndex.Swamp); break;
                case StageTheme.Darkness: clip = BgmManager.GetBgmClip(finalLevel ? BgmManager.BgmIndex.BossDark : BgmManager.BgmIndex.Dark); break;
                case StageTheme.Fire: clip = BgmManager.GetBgmClip(finalLevel ? BgmManager.BgmIndex.BossFire : BgmManager.BgmIndex.Fire); break;
                case StageTheme.Star: clip = BgmManager.GetBgmClip(finalLevel ? BgmManager.BgmIndex.BossStar : BgmManager.BgmIndex.Star); break;
                case StageTheme.Event: clip = BgmManager.GetBgmClip(BgmManager.BgmIndex.Event); break;
            }
        }
        else if (SharedData.GetGameMode() == GameMode.Hell)
        {
            // Hell plays only at level 0, and themes with no case fall to HeroNature through
            // default. PvP and Boss set their track on every level, and other modes play Battle
            // only at level 0.
            if (currentLevel > 0)
                return;

            switch (CommonUtil.GetHeroStageDungeonTheme(SharedData.stageIndex))
            {
                default:
                case StageTheme.Nature: clip = BgmManager.GetBgmClip(BgmManager.BgmIndex.HeroNature); break;
                case StageTheme.Swamp: clip = BgmManager.GetBgmClip(BgmManager.BgmIndex.HeroSwamp); break;
                case StageTheme.Darkness: clip = BgmManager.GetBgmClip(BgmManager.BgmIndex.HeroDark); break;
                case StageTheme.Fire: clip = BgmManager.GetBgmClip(BgmManager.BgmIndex.HeroFire); break;
                case StageTheme.Star: clip = BgmManager.GetBgmClip(BgmManager.BgmIndex.HeroStar); break;
            }
        }
        else if (SharedData.GetGameMode() == GameMode.PvP)
        {
            clip = BgmManager.GetBgmClip(BgmManager.BgmIndex.PVP);
        }
        else if (SharedData.GetGameMode() == GameMode.Boss)
        {
            clip = BgmManager.GetBgmClip(BgmManager.BgmIndex.VSBoss);
        }
        else
        {
            if (currentLevel > 0)
                return;

            clip = BgmManager.GetBgmClip(BgmManager.BgmIndex.Battle);
        }

        // The clip loops. Unused assets are then unloaded.
        AudioManager.PlayBGM(clip, true);

        Resources.UnloadUnusedAssets();
    }

    // 다음 레벨로 진행한다.
    public virtual void NextLevel()
    {
        // In PvE and Hell nothing happens on the final level; other modes always proceed. Only the
        // fade and buff save happen here, and the level change follows in OnFadeOutComplete.
        if (SharedData.GetGameMode() == GameMode.PvE 
            || SharedData.GetGameMode() == GameMode.Hell)
        {
            if (currentLevel >= levelList.Length - 1)
                return;
        }
        
        LevelUIManager.instance.FadeOut();

        // The controlled character's buffs are kept in SharedData across the load.
        SharedData.myPlayerBuffList = _myPlayerAI._buffManager.GetBuffList();
        
        _monsterAIList = null;
        LevelRoundData.instance.ClearMobAIList();
    }

    private void OnFadeOutComplete()
    {
        // While the game is not over, PvE and Hell advance to currentLevel + 1, and other modes
        // re-parse the stage and restart at level 0. Once the game is over, it leaves for
        // lobby_main.
        if (!isGameOver_)
        {
            if (SharedData.GetGameMode() == GameMode.PvE 
                || SharedData.GetGameMode() == GameMode.Hell)
            {
                EnableLevel(currentLevel + 1);
            }
            else
            {
                LoadStage(SharedData.stageIndex);
                EnableLevel(0);
            }
        }
        else
        {
            ExitGame("lobby_main");
        }
    }

    public void ExitGame()
    {
        // Marks the game over and starts loading the lobby, then sets timeScale back to 1, which
        // may still be 0.5 after a stage clear.
        isGameOver_ = true;

        ExitGame("lobby_main");
        
        // Restore
        Time.timeScale = 1;
    }
    
    public bool IsAllMonsterDead()
    {
        // A null list gives false and null entries are skipped, so an empty list gives true.
        if (_monsterAIList == null)
            return false;

        foreach (AI ai in _monsterAIList)
        {
            if (null == ai)
                continue;

            if (!ai.IsDead())
                return false;
        }
        return true;
    }

    public bool IsFinalLevel()
    {
        // Without levelList every level counts as final. Otherwise only the last index counts,
        // unlike PlayBGM's >= test.
        if (levelList == null)
            return true;

        return (currentLevel == levelList.Length - 1);
    }
    
    public void GotoDieAllMonster()
    {
        // Kills only the living entries for which IsCharacter is true, and does nothing on a null
        // list.
        if(_monsterAIList == null)
            return;
        
        foreach (AI ai in _monsterAIList)
        {
            if (null == ai)
                continue;

            if (!ai.IsDead() && ai.IsCharacter())
            {
                ai.GotoDie(true);   
            }
        }
    }


    #region [Get Method]

    /// <summary>
    /// Gets my player.
    /// </summary>
    /// <returns>
    /// The my player.
    /// </returns>
    public GameObject GetMyPlayer()
    {
        if (null == _myPlayerAI) 
            return null;

        return _myPlayerAI.GetRootGameObject();
    }
    
    /// <summary>
    /// Gets my player ai.
    /// </summary>
    /// <returns>
    /// The my player ai.
    /// </returns>
    public AI GetMyPlayerAI()
    {
        return _myPlayerAI;
    }
    
    /// <summary>
    /// Gets the party list.
    /// </summary>
    /// <returns>
    /// The party list.
    /// </returns>
    public GameObject[] GetPartyList()
    {
        // Returns the controlled character's linkedObjects array itself, not a copy.
        return _myPlayerAI.linkedObjects;
    }
    
    /// <summary>
    /// Gets the deck player ai.
    /// </summary>
    /// <returns>
    /// The deck player ai.
    /// </returns>
    public AI GetDeckPlayerAI(int i)
    {
        if(i < 0 || i >= _deckPlayerAI.Length)
        {
            return null;
        }
        
        return _deckPlayerAI[i];
    }
    
    /// <summary>
    /// Gets my player ai or a deck player ai by csn.
    /// </summary>
    /// <returns>
    /// The player ai with the given csn.
    /// </returns>
    /// <param name='csn'>
    /// Csn.
    /// </param>
    public AI GetPlayerAIByCSN(int csn)
    {
        // Checks the controlled character first, then the first non-null deck slot with that csn.
        // Gives null when there is no match.
        if(_myPlayerAI.csn == csn)
        {
            return _myPlayerAI;
        }
        
        return System.Array.Find(_deckPlayerAI, (deckAI) => (null != deckAI && deckAI.csn == csn));
    }
    
    /// <summary>
    /// Gets the deck player ai list.
    /// </summary>
    /// <returns>
    /// The deck player ai list.
    /// </returns>
    public AI[] GetDeckPlayerAIList()
    {
        // Returns the live slot array, so callers see later swaps and can change the slots.
        return _deckPlayerAI;
    }
    
    /// <summary>
    /// Sets the deck player ai.
    /// </summary>
    /// <param name='i'>
    /// I.
    /// </param>
    /// <param name='_deckAI'>
    /// _deck AI.
    /// </param>
    public void SetDeckPlayerAI(int i, AI _deckAI)
    {
        // i must be 0 or 1; any other value throws.
        _deckPlayerAI[i] = _deckAI;
    }
    
    /// <summary>
    /// Sets the summon player ai.
    /// </summary>
    /// <param name='_ai'>
    /// _ai.
    /// </param>
    public void SetSummonAI(AI _ai)
    {
        _summonAI = _ai;
    }
    
    /// <summary>
    /// Gets the summon player ai.
    /// </summary>
    /// <returns>
    /// The summon player ai.
    /// </returns>
    public AI GetSummonAI()
    {
        return _summonAI;
    }

    /// <summary>
    /// Gets the player AI List
    /// </summary>
    /// <returns></returns>
    public AI[] GetPlayerAIList()
    {
        // The controlled character comes first, then the AI of each active linked object in link
        // order. The result is a new array copied from the reused list.
        _playerAIList.Clear();

        _playerAIList.Add(_myPlayerAI);

        if (_myPlayerAI.linkedObjects != null)
        {
            for (int i = 0; i < _myPlayerAI.linkedObjects.Length; i++)
            {
                if (_myPlayerAI.linkedObjects[i].activeSelf == true)
                {
                    _playerAIList.Add(_myPlayerAI.linkedObjects[i].GetComponentInChildren<AI>());
                }
            }
        }

        return _playerAIList.ToArray();
    }
    
    /// <summary>
    /// Gets the monster AI list.
    /// </summary>
    /// <returns>
    /// The monster AI list.
    /// </returns>
    public AI[] GetMonsterAIList()
    {
        // May be null after NextLevel until Update or resetMobAIList refreshes it.
        return _monsterAIList;
    }
    #endregion


    #endregion
    
    
    
    private void ExitGame(string nextLevel)
    {
		// Clears the random item id of the current mode (PvP, Boss, or any other mode) before
		// loading nextLevel.
		if( SharedData.GetGameMode() == GameMode.PvP )
		{
			FriendManager.instance.myData.pvprandomitemid = 0;
		}
		else if( SharedData.GetGameMode() == GameMode.Boss )
		{
			FriendManager.instance.myData.bossrandomitemid = 0;
		}
		else
		{
			FriendManager.instance.myData.randomitemid = 0;
		}
		LoadingMain.LoadLevel(nextLevel);
    }

    public void AttachAudioListener(bool bAttach)
    {
        GameObject player = GetMyPlayer();
        
        if(null == player)
            return;

        // With true, the listener under this manager is moved onto the player at zero local offset
        // and rotation. With false, the one under the player goes back under this manager. Nothing
        // happens without a player or without a listener in the expected place.
        if (bAttach)
        {
            AudioListener listener = GetComponentInChildren<AudioListener>();

            if(null == listener) return;

            listener.transform.parent = player.transform;
            listener.transform.localPosition = Vector3.zero;
            listener.transform.localRotation = Quaternion.identity;
        }
        else
        {
            AudioListener listener = player.GetComponentInChildren<AudioListener>();

            if(null == listener) return;

            listener.transform.parent = this.gameObject.transform;
        }
    }

    public virtual bool IsUpdateEnabled()
    {
        return updateEnabled_;
    }

    public bool IsGameOver()
    {
        return isGameOver_;
    }
}
