/*
 * Drives one combat unit in a Unity scene: a player character, a PvP enemy, a summoned ally, a
 * mob, a boss or a box. It holds the unit's status, HP, score bonus, overhead widgets and a small
 * state machine of State components created from script names in AIData. Start wires sibling
 * components, builds the states, fills HP and indexes passive skills by trigger condition. Update
 * then decays the bonus, drops dead targets and, under autoplay or PvP, picks a target and fires
 * skills. An attack flows through SendHitMessage and HitRoutine into the victim's GotoHitState,
 * which calls back the attacker's StrikeTarget, and most HP changes pass through UpdateHP.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AI : MonoBehaviour
{
    /// <summary>
    /// Kinds of floating combat text. GetDamageFontString maps each kind to the string that is
    /// shown, and SIZE equals the count of the entries above it.
    /// </summary>
    public enum DAMAGE_FONT
    {
        CRITICAL = 0,
        EVASION = 1,
        MISS = 2,
        REFLECT = 3,

        SIZE = 4,
    }

    /// <summary>
    /// Per-unit tuning that is read throughout: state script names, scale, texture, height, speeds,
    /// ranges, boss type, mob group and bonus. OnBattle and LastBattleTimerRoutine also write
    /// addSpeed into it at runtime.
    /// </summary>
    public AIData data;
    public AnimationData[] aniData;
    /// <summary>
    /// Identifier passed to FriendManager and CharacterDataManager to fetch this character's
    /// equipment and status; it is -1 until assigned.
    /// </summary>
    [HideInInspector]
    public int csn = -1;
    /// <summary>
    /// Party slot. The value 2 marks the summoned ally: IsSummonPlayer checks for it and IsMyPlayer
    /// excludes it. In PvP the slot also selects the HUD row that UpdateHP refreshes.
    /// </summary>
    [HideInInspector]
    public int partyIndex = -1;
    /// <summary>
    /// Key into CharacterDataManager for stats, score, coin, theme and the box check.
    /// </summary>
    [HideInInspector]
    public int characterId = -1;
    
    /// <summary>
    /// Rule that FindTargetForPvP ranks opponents by. When it equals Off, FindTargetForPvP swaps in
    /// staticTargetingType and starts ResetTargetingType, which then alternates between the static
    /// and dynamic rules chosen by SetTargetingType.
    /// </summary>
    protected TargetingType targetingType;
    protected TargetingType staticTargetingType;
    protected TargetingType dynamicTargetingType;

    /// <summary>
    /// Optional state components; each stays null when AIData gives no script for it. SetState
    /// enables the chosen state and disables the rest.
    /// </summary>
    protected State idleState;
    protected State targetedState;
    protected State hitState;
    protected State dieState;
    public GameObject damageTextPrefab;
    public GameObject hpBarPrefab;

    /// <summary>
    /// Floating text for damage, heals, evasion, misses and reflects. InitUI creates it only when
    /// damageTextPrefab is set, and the heal, damage, miss, dodge and reflect paths expect it to
    /// exist.
    /// </summary>
    [HideInInspector]
    public DamageText _damageText;
    protected HPBar _hpBar;
    protected ProfileImage _profileImage;
    protected DamageText _scoreText;
    protected DamageText _coinText;
    /// <summary>
    /// Survivor round captured in Start and fed to GetScore and GetCoin; it keeps its default of 0
    /// in other modes.
    /// </summary>
    int round_;
    /// <summary>
    /// Grace period, in seconds, before bonusScore starts to decay; Start and Reset set it to 3.
    /// </summary>
    protected float elapsedTime_ = 0f;

    /// <summary>
    /// Backing store for bonusScore, held in NMSGSV.CSecureVar and read or written only through its
    /// Get and Set.
    /// </summary>
    private NMSGSV.CSecureVar<float> bonusScore_ = new NMSGSV.CSecureVar<float>(0f);
    public CharacterStatus status = new CharacterStatus();     //캐릭터 스테이터스
    [HideInInspector]
    public float bonusScore
    {
        get
        {
            return bonusScore_.Get();
        }
        set
        {
            bonusScore_.Set(value);
        }
    }

    /// <summary>
    /// Party members of a non-player unit, filled from LevelData.GetLinkData in InitStates. AddHP,
    /// AddAbsoluteHp and SendMessageToParty walk this array and skip null slots.
    /// </summary>
    [HideInInspector]
    public GameObject[] linkedObjects;
    [HideInInspector]
    public GameObject _targetObject;
    [HideInInspector]
    public GameObject _hitterObject;
    [HideInInspector]
    public SkillManager _skillManager;
    [HideInInspector]
    public BuffManager _buffManager;
    [HideInInspector]
    public AnimationController _aniCtrl;
    [HideInInspector]
    public HitData _hitData;
    [HideInInspector]
    public AudioSource _audioSource;
    public NavMeshAgent _navAgent;

    protected State _curState;
    [HideInInspector]
    public bool _bUsedSkill = false;

	/// <summary>
	/// Maps each passive trigger condition to the indices in _skillManager.passiveSkillList that
	/// share it. It is built at the end of Start and read by GotoHitState for Hit and by
	/// StrikeTarget for Strike and IsCritical.
	/// </summary>
	[HideInInspector]
	public Dictionary<PassiveCondition, List<int>> passiveTable = new Dictionary<PassiveCondition, List<int>>();

    /// <summary>
    /// Set by GotoDie; while it is true, AddScore grants nothing.
    /// </summary>
    protected bool _isNoReward = false;
    public bool isNoReward { get { return _isNoReward; } }


    /// <summary>
    /// Seed that SetTargetingType gives Unity's global Random, so the same seed reproduces the same
    /// targeting picks.
    /// </summary>
    [HideInInspector]
    public int randomSeed = 0;
    [HideInInspector]
    public StrategyType strategyType = StrategyType.Attack;

    /// <summary>
    /// Buff types this unit ignores when hit; isImmune scans the array linearly.
    /// </summary>
    public BuffType [] _immuneList = null;

    /// <summary>
    /// When the hitter's character theme matches theme and additianalDamageRate is positive,
    /// GotoHitState raises the damage by that rate.
    /// </summary>
    public OppositeTheme _weekTheme = new OppositeTheme();

    /// <summary>
    /// Parent captured by DefaultSetting. GetRootGameObject and GetPosition prefer it over the live
    /// parent, so they keep pointing at the original root even after this object is reparented.
    /// </summary>
    private Transform cachedParentTransform;

    void Start()
    {
        // AddComponents must run first, because the rest of Start reads _skillManager, _aniCtrl
        // and _navAgent, and InitStates must come before GotoIdleState has a state to enter.
        AddComponents();

        status.setAI(this);
        bonusScore = data.bonus;
        elapsedTime_ = 3f;
        // Mobs, boxes and every unit in PvP start at full HP; a non-PvP player character keeps
        // whatever HP its status already carries.
        if (!IsPlayer() || SharedData.GetGameMode() == GameMode.PvP)
        {
            if (status != null) status.hp = status.maxhp;
        }
        InitStates();
        ResetUI();
        if (SharedData.GetGameMode() == GameMode.Survivor)
        {
            round_ = LevelRoundData.instance.GetCurrentRound();
        }
        // A boss in Boss mode is not put into the idle state here.
        if (!(SharedData.GetGameMode() == GameMode.Boss && IsBoss()))
        {
            GotoIdleState();
        }

        if (SharedData.GetGameMode() != GameMode.PvP && IsPlayingPlayer())
            ChangeSkillIcon();

        // A player character's passive list is extended by its equipment. The weapon and the armor
        // may each add up to two passives, and a shared nonzero set id adds up to two more from
        // the set bonus. Each value is an index into SkillManager.commonPassive_.passiveSkillList.
        if (IsPlayer())
        {
            CharacterData cd;
            bool isEnemy = IsEnemy();
            if (isEnemy)
                cd = FriendManager.instance.GetEnemyCharacterData(csn);
            else
                cd = FriendManager.instance.GetMyCharacterData(csn);
            List<PassiveSkillData> passiveSkillList = new List<PassiveSkillData>(_skillManager.passiveSkillList);
            EquipData ed = EquipDataManager.GetEquipData(cd.weapon_item_id);
            int weapon_setId = EquipDataManager.GetSetId(cd.weapon_item_id);
            if (ed != null)
            {
                if (ed.type1 == EquipAbilityType.PASSIVE)
                {
                    passiveSkillList.Add(SkillManager.commonPassive_.passiveSkillList[ed.value1]);
                }
                if (ed.type2 == EquipAbilityType.PASSIVE)
                {
                    passiveSkillList.Add(SkillManager.commonPassive_.passiveSkillList[ed.value2]);
                }
            }
            ed = EquipDataManager.GetEquipData(cd.armor_item_id);
            int armor_setId = EquipDataManager.GetSetId(cd.armor_item_id);
            if (ed != null)
            {
                if (ed.type1 == EquipAbilityType.PASSIVE)
                {
                    passiveSkillList.Add(SkillManager.commonPassive_.passiveSkillList[ed.value1]);
                }
                if (ed.type2 == EquipAbilityType.PASSIVE)
                {
                    passiveSkillList.Add(SkillManager.commonPassive_.passiveSkillList[ed.value2]);
                }
            }
            // Example: a weapon and armor that both have set 7 look up set 7's bonus, while a set
            // id of 0 never triggers the bonus, even when both pieces carry it.
            if (weapon_setId != 0 && weapon_setId == armor_setId)
            {
                SetAbilData sd = EquipDataManager.GetSetData(weapon_setId);
                if (sd.type1 == EquipAbilityType.PASSIVE)
                {
                    passiveSkillList.Add(SkillManager.commonPassive_.passiveSkillList[sd.value1]);
                }
                if (sd.type2 == EquipAbilityType.PASSIVE)
                {
                    passiveSkillList.Add(SkillManager.commonPassive_.passiveSkillList[sd.value2]);
                }
            }

            // The array is replaced before the grouping loop below, so passiveTable indices also
            // cover the equipment passives.
            _skillManager.passiveSkillList = passiveSkillList.ToArray();
        }

		// Groups passive indices by condition. Example: conditions [Hit, Strike, Hit] give Hit →
		// [0, 2] and Strike → [1].
		for (int i = 0; i < _skillManager.passiveSkillList.Length; i++)
		{
			PassiveSkillData data = _skillManager.passiveSkillList[i];
			if (passiveTable.ContainsKey(data.condition))
			{
				passiveTable[data.condition].Add(i);
			}
			else
			{
				List<int> tmp = new List<int>();
				tmp.Add(i);
				passiveTable.Add(data.condition, tmp);
			}
		}
    }

    /// <summary>
    /// Remembers the current parent as the root. Call it before any reparenting that should not
    /// change what GetRootGameObject and GetPosition return.
    /// </summary>
    public void DefaultSetting()
    {
        cachedParentTransform = transform.parent;
    }

    /// <summary>
    /// Reinitialises the unit for reuse at a new level, and a level below 1 keeps the current
    /// status values. Without a die state the method stops after the log line, leaving states,
    /// bonus, HP and UI untouched.
    /// </summary>
    public void Reset(int level, CharacterType characterType, int bonus)
    {
        if(level>=1)
        {
            CharacterDataManager.GetStatusData(csn, characterId, level, characterType, ref status);
        }

        Debug.LogWarning(string.Format("[STATUS] ctype:{0} atk:{1} def:{2} hp:{3} lv:{4}", characterId, status.atk, status.def, status.hp, level));

        if (null == dieState)
        {
            return;
        }

        if (null != idleState)
        {
            idleState.Init();
        }

        if (null != targetedState)
        {
            targetedState.Init();
        }

        if (null != hitState)
        {
            hitState.Init();
        }

        if (null != dieState)
        {
            dieState.Init();
        }

        // The bonus argument works as a switch: 1 takes the character's score from
        // CharacterDataManager, 0 clears the bonus, and any other value becomes the bonus itself,
        // e.g. 250 → 250.
        if (bonus == 1)
        {
            bonusScore = CharacterDataManager.GetCharacterScore(characterId);
        }
        else if (bonus == 0)
        {
            bonusScore = 0;
        }
        else
        {
            bonusScore = bonus;
        }
        elapsedTime_ = 3f;
                
        // Idle is entered before HP is refilled; UpdateHP then pushes the full HP to the bar and
        // the HUD.
        GotoIdleState();
        status.level = level;
        status.hp = status.maxhp;
        BattleLogManager.HPUpdate(GetPVPPlayerIndex(), status.hp);
        UpdateHP(status.hp);
    }

    /// <summary>
    /// Reloads status for the given level and republishes HP. It does not refill HP, reinitialise
    /// states or touch the bonus, unlike Reset.
    /// </summary>
    public void ResetStatus(int level, CharacterType characterType)
    {
        status.level = level;
        if(level >= 1)
        {
            CharacterDataManager.GetStatusData(csn, characterId, level, characterType, ref status);
        }
        BattleLogManager.HPUpdate(GetPVPPlayerIndex(), status.hp);
        UpdateHP(status.hp);
    }

    /// <summary>
    /// Refills HP only while the unit is alive, so a dead unit shows the effect without being
    /// revived. Nothing happens before AddComponents has set _aniCtrl.
    /// </summary>
    public void LevelUpEffect()
    {
        if (_aniCtrl == null)
            return;

        if (!IsDead())
        {
            status.hp = status.maxhp;
        }
        BattleLogManager.HPUpdate(GetPVPPlayerIndex(), status.hp);
        UpdateHP(status.hp);

        _aniCtrl.SendEffectSignal("levelup");
    }

    /// <summary>
    /// Finds the skill manager, animation controller and nav agent under the root object. A
    /// BuffManager is added only when none is set yet, and the AudioSource is taken from the
    /// animation controller's object.
    /// </summary>
    public void AddComponents()
    {
        _skillManager = GetRootGameObject().GetComponentInChildren<SkillManager>();
        _aniCtrl = GetRootGameObject().GetComponentInChildren<AnimationController>();
        if (null == _buffManager)
        {
            _buffManager = gameObject.AddComponent<BuffManager>();
        }

        _audioSource = _aniCtrl.GetComponent<AudioSource>();
        _navAgent = GetRootGameObject().GetComponent<NavMeshAgent>();
    }

    /// <summary>
    /// Rebuilds the skill buttons from index 1 upward until GetSkillIcon returns null. Skill 0
    /// never gets a button, and the first missing icon ends the row: icons at 1, 2 and 4 produce
    /// buttons 1 and 2 only.
    /// </summary>
    public void ChangeSkillIcon()
    {
        if (null == _skillManager)
        {
            return;
        }

        LevelUIManager.instance.ClearSkillButton();

        int i = 1;
        while (true)
        {
            Texture tex = _skillManager.GetSkillIcon(i);
            if (null == tex)
            {
                break;
            }
            LevelUIManager.instance.AddSkillButton(i++, tex);
        }
    }

    protected virtual void InitStates()
    {
        // A state is created only when its script name is non-empty; the Init calls below then run
        // only for states that exist.
        if (data.idleScript.Length > 0)
        {
            idleState = CreateState("Idle", data.idleScript);
        }

        if (data.targetedScript.Length > 0)
        {
            targetedState = CreateState("Targeted", data.targetedScript);
        }

        if (data.hitScript.Length > 0)
        {
            hitState = CreateState("Hit", data.hitScript);
        }

        if (data.dieScript.Length > 0)
        {
            dieState = CreateState("Die", data.dieScript);
        }

        if (null != idleState)
        {
            idleState.Init();
        }

        if (null != targetedState)
        {
            targetedState.Init();
        }

        if (null != hitState)
        {
            hitState.Init();
        }

        if (null != dieState)
        {
            dieState.Init();
        }

        // Scaling the root also scales the agent and CharacterController dimensions, so dividing
        // them by the scale keeps their world size. Example: scale 2 and radius 0.5 give a local
        // radius of 0.25, which is still 0.5 in world space.
        if (data.scale != 1.0f)
        {
            GetRootGameObject().transform.localScale = new Vector3(data.scale, data.scale, data.scale);
            _navAgent.radius /= data.scale;

            CharacterController cc = GetRootGameObject().GetComponent<CharacterController>();
            cc.radius /= data.scale;
            cc.height /= data.scale;
            cc.center = new Vector3(0.0f, cc.center.y / data.scale, 0.0f);
        }

        // Reading each renderer's material gives that renderer its own material instance, so the
        // texture swap leaves the shared material as it was.
        if (data.texture != null)
        {
            SkinnedMeshRenderer[] rds = GetRootGameObject().GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (SkinnedMeshRenderer rd in rds)
            {
                rd.material.mainTexture = data.texture;
            }
        }

        // Only non-player units receive party links here; player units are left as they are.
        if (!IsPlayer())
        {
            GameObject[] objs = LevelData.GetLinkData(GetRootGameObject());
            if (objs != null)
            {
                linkedObjects = objs;
            }
        }
    }

    /// <summary>
    /// Each state lives on its own child GameObject named after the state. The component is added
    /// by its type name, and the cast yields null when that type is not a State.
    /// </summary>
    protected State CreateState(string stateName, string scriptName)
    {
        GameObject obj = new GameObject(stateName);
        obj.transform.parent = transform;

        State newState = obj.AddComponent(scriptName) as State;

        return newState;
    }

    /// <summary>
    /// Affects non-player units only; player HP bars stay visible.
    /// </summary>
    private void ShowMobHPBar(bool show)
    {
        if (null != _hpBar && !IsPlayer())
        {
            NGUITools.SetActive(_hpBar.uiSlider.gameObject, show);
        }
    }

    /// <summary>
    /// Builds the overhead widgets. A summoned ally gets a profile picture instead of an HP bar,
    /// and a boss in Boss mode gets no bar at all. Any other unit with an hpBarPrefab gets a bar,
    /// which stays hidden on non-players until a hit or heal calls ShowMobHPBar(true).
    /// </summary>
    public void InitUI()
    {
        if (IsSummonPlayer())
        {
            GameObject profileTexturePrefab = AssetBundleLoader.Load("ui/ProfileTexture.prefab", typeof(GameObject)) as GameObject;
            GameObject profilePivotPrefab = AssetBundleLoader.Load("ui/ProfilePivot.prefab", typeof(GameObject)) as GameObject;
            GameObject profileImageGo = Instantiate(profilePivotPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            profileImageGo.transform.parent = GetRootGameObject().transform;
            profileImageGo.transform.localRotation = Quaternion.identity;
            _profileImage = profileImageGo.GetComponentInChildren<ProfileImage>();
            _profileImage.Init(profileTexturePrefab);

            // Uses the chosen friend's data when FriendManager knows it, and otherwise a random
            // friend's.
            UserData userData = FriendManager.instance.FindUserData(SharedData.friendUserId);
            if (userData != null)
            {
                SetProfile(userData);
            }
            else
            {
                SetProfile(FriendManager.instance.RandomFriendData);
            }
        }
        else if (SharedData.GetGameMode() == GameMode.Boss && IsBoss())
        {
            _hpBar = null;
        }
        else if (null != hpBarPrefab)
        {
            // PvP enemies use the monster bar prefab in place of the assigned one.
            if (SharedData.GetGameMode() == GameMode.PvP && IsEnemy())
            {
                hpBarPrefab = AssetBundleLoader.Load("ui/MonsterHPBar.prefab", typeof(GameObject)) as GameObject;
            }
            GameObject hpBarPivotPrefab = AssetBundleLoader.Load("ui/HPBarPivot.prefab", typeof(GameObject)) as GameObject;
            GameObject hpBarGo = Instantiate(hpBarPivotPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            hpBarGo.transform.parent = GetRootGameObject().transform;
            hpBarGo.transform.localRotation = Quaternion.identity;
            _hpBar = hpBarGo.GetComponentInChildren<HPBar>();
            // Init returns the bar to keep, and that bar replaces the component found on the
            // pivot.
            _hpBar = _hpBar.Init(hpBarPrefab);
            ShowMobHPBar(false);
        }

        // Each widget is a pivot instance parented to the root; ResetUI later sets its height
        // above the unit.
        GameObject textPivotPrefab = AssetBundleLoader.Load("ui/TextPivot.prefab", typeof(GameObject)) as GameObject;
        if (null != damageTextPrefab)
        {
            GameObject textGo = Instantiate(textPivotPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            textGo.transform.parent = GetRootGameObject().transform;
            textGo.transform.localRotation = Quaternion.identity;
            _damageText = textGo.GetComponentInChildren<DamageText>();
            _damageText.Init(damageTextPrefab);
        }

        // Only mobs get score and coin pop-ups; AddScore and AddCoin skip them when they are
        // absent.
        if (IsMob())
        {
            GameObject scorePrefab = AssetBundleLoader.Load("ui/ScoreText.prefab", typeof(GameObject)) as GameObject;
            GameObject scoreGo = Instantiate(textPivotPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            scoreGo.transform.parent = GetRootGameObject().transform;
            scoreGo.transform.localRotation = Quaternion.identity;
            _scoreText = scoreGo.GetComponentInChildren<DamageText>();
            _scoreText.Init(scorePrefab);

            GameObject coinPrefab = AssetBundleLoader.Load("ui/CoinText.prefab", typeof(GameObject)) as GameObject;
            GameObject coinGo = Instantiate(textPivotPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            coinGo.transform.parent = GetRootGameObject().transform;
            coinGo.transform.localRotation = Quaternion.identity;
            _coinText = coinGo.GetComponentInChildren<DamageText>();
            _coinText.Init(coinPrefab);
        }
    }

    private void ResetUI()
    {
        // Stacks the widgets above the unit's height: HP bar +0.2, profile +0.35, damage and coin
        // text +0.5, score +0.8. Example: a height of 1.8 puts the score text at 2.6.
        float height = GetHeight();
        if (null != _profileImage)
        {
            _profileImage.transform.localPosition = new Vector3(0.0f, height + 0.35f, 0.0f);
        }

        if (null != _hpBar)
        {
            _hpBar.transform.localPosition = new Vector3(0.0f, height + 0.2f, 0.0f);
        }

        if (null != _damageText)
        {
            _damageText.transform.localPosition = new Vector3(0.0f, height + 0.5f, 0.0f);
        }

        if (null != _scoreText)
        {
            _scoreText.transform.localPosition = new Vector3(0.0f, height + 0.8f, 0.0f);
        }

        if (null != _coinText)
        {
            _coinText.transform.localPosition = new Vector3(0.0f, height + 0.5f, 0.0f);
        }

        // Repairs an unset or overfull HP before publishing it: with maxhp 1000, an hp of 0 or
        // 1200 becomes 1000.
        if(status.hp==0 || status.hp>status.maxhp)
        {
            status.hp = status.maxhp;
        }
        BattleLogManager.HPUpdate(GetPVPPlayerIndex(), status.hp);
        UpdateHP(status.hp);
    }

    /// <summary>
    /// The sprite is set after the image request is made, and both rely on _profileImage having
    /// been created by InitUI.
    /// </summary>
    private void SetProfile(UserData userData)
    {
        if (userData == null)
            return;
        SetProfile(userData.data.pictureUrl, userData.data.openid);
        _profileImage.uiSprite.spriteName = userData.spriteName;
    }

    public void SetProfile(string profile_url, string userid)
    {
        SingletonMono<ImageCacheLoader>.Instance.LoadImage(profile_url, _profileImage.uiTexture, userid, characterId);
    }

    /// <summary>
    /// The grace timer runs out first; after that the bonus drains at 30 per second and stops at 0.
    /// Example: a bonus of 90 holds for 3 s and reaches 0 about 3 s later. Once no bonus is left,
    /// the timer keeps counting below zero.
    /// </summary>
    void UpdateBonusScore()
    {
        if (bonusScore > 0f && elapsedTime_ <= 0f)
        {
            bonusScore -= 30f * Time.deltaTime;
            if (bonusScore <= 0f) bonusScore = 0f;
        }
        else
        {
            elapsedTime_ -= Time.deltaTime;
        }
    }

    void Update()
    {
        UpdateBonusScore();

        // Dead units hide their bar and profile on every frame.
        if (IsDead())
        {
            if (null != _hpBar)
            {
                NGUITools.SetActive(_hpBar.uiSlider.gameObject, false);
            }
            if (null != _profileImage)
            {
                NGUITools.SetActive(_profileImage.uiTexture.gameObject, false);
                NGUITools.SetActive(_profileImage.uiSprite.gameObject, false);
            }
        }

        // Under autoplay, my player tags out below 30% HP, e.g. below 300 of 1000.
        if (IsMyPlayer() && SharedData.autoPlay && (float)status.hp / (float)status.maxhp < 0.3)
        {
            CheckAndTag();
        }

        // Clears a target that has been deactivated or has died, so the next selection starts
        // fresh.
        if (_targetObject != null)
        {
            if (!_targetObject.activeSelf || _targetObject.GetComponentInChildren<AI>().IsDead())
            {
                OnTargetDead();
            }
        }

        if (SharedData.GetGameMode() != GameMode.PvP && IsMyPlayer())
        {
            HUDManager.instance.UpdateLevel(characterId, status.level);
        }

        // Everything below needs a running level with control enabled.
        if (null == LevelManager.instance)
        {
            return;
        }

        if (false == LevelManager.instance.isControlEnabled())
        {
            return;
        }

        // Outside Boss mode, auto targeting and auto skills run for my player under autoplay and
        // for every unit in PvP.
        if (SharedData.GetGameMode() != GameMode.Boss)
        {
            bool pvp = SharedData.GetGameMode() == GameMode.PvP;
            if ((IsMyPlayer() && SharedData.autoPlay) || pvp)
            {
                // First looks for a live target within skill 0's range, then for anything within
                // dash range, where a dead unit that is nearest yields no target. In PvP both
                // results are overwritten by the PvP targeting rule.
                if (_targetObject == null)
                {
                    _targetObject = FindClosestTargetForAutoPlay(_skillManager.skillList[0].range, false);
                }
                if (_targetObject == null)
                {
                    _targetObject = FindClosestTargetForAutoPlay(data.dashRange, true);
                }
                if (pvp)
                {
                    _targetObject = FindTargetForPvP();
                }
                if (_targetObject != null)
                {
                    LevelUIManager.instance.SetMonsterTarget(_targetObject);
                    GotoTargetedState(_targetObject);

                    // Auto skills need the AUTOSKILL item or PvP mode and are never spent on
                    // boxes. Skills are tried in order from index 1, and at most one is used per
                    // frame.
                    if (SharedData.CheckItemInfo(ONESHOT_ITEM_TYPE.AUTOSKILL) || pvp)
                    {
                        AI targetAI = _targetObject.GetComponentInChildren<AI>();
                        if (targetAI != null && !targetAI.IsBox())
                        {
                            for (int i = 1; i < _skillManager.skillList.Length; i++)
                            {
                                if (_skillManager.IsActiveSkill(i) && _skillManager.IsUseable(i) && !_skillManager.IsUsingActiveSkill())
                                {
                                    // Heal skills wait until they are needed. A PvP heal with a
                                    // lasting buff needs a live teammate at or below half HP; any
                                    // other heal needs this unit at or below half, so 500 of 1000
                                    // qualifies and 501 does not.
                                    if (_skillManager.isSkillHasBuff(i, BuffType.Heal))
                                    {
                                        if (pvp && _skillManager.isSkillHasMaintainBuff(i))
                                        {
                                            AI[] aiList = GetPvPTeamAIList();
                                            bool useHealSkill = false;
                                            foreach (AI ai in aiList)
                                            {
                                                if (!ai.IsDead() && (float)ai.status.hp / (float)ai.status.maxhp <= 0.5f)
                                                {
                                                    useHealSkill = true;
                                                    break;
                                                }
                                            }
                                            if (!useHealSkill)
                                                continue;
                                        }
                                        else if ((float)status.hp / (float)status.maxhp > 0.5f)
                                            continue;
                                    }

                                    // An instant cleanse (time 0) is held until there is a debuff
                                    // to remove. For a lasting PvP skill any teammate's debuff
                                    // counts; otherwise only this unit's does.
                                    if (_skillManager.isSkillHasBuff(i, BuffType.Cleanse))
                                    {
                                        BuffData2 cleanseBuff = _skillManager.GetBuffData(i, BuffType.Cleanse);
                                        if (cleanseBuff.time == 0f)
                                        {
                                            bool hasDebuff = false;
                                            if (pvp && _skillManager.isSkillHasMaintainBuff(i))
                                            {
                                                AI[] aiList = GetPvPTeamAIList();
                                                foreach (AI ai in aiList)
                                                {
                                                    if (ai._buffManager.HasDebuff())
                                                    {
                                                        hasDebuff = true;
                                                        break;
                                                    }
                                                }
                                            }
                                            else if (_buffManager.HasDebuff())
                                            {
                                                hasDebuff = true;
                                            }
                                            if (!hasDebuff)
                                                continue;
                                        }
                                    }

                                    UseSkill(i);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
    
    void CheckAndTag()
    {
        // Picks the live, off-cooldown deck member with the highest HP ratio among indices 1 and
        // 0. Because the test is >= and index 0 is checked last, a tie goes to 0: ratios 0.6 and
        // 0.6 → 0. When nobody is eligible, it tries a summon instead.
        int tagWithHP = -1;
        float curRate = 0.0f;

        for (int targetPartyIndex = 1; targetPartyIndex >= 0; targetPartyIndex--)
        {
            if (LevelManager.instance.isTagCooltime(targetPartyIndex))
            {
                continue;
            }

            AI ai = LevelManager.instance.GetDeckPlayerAI(targetPartyIndex);
            if (ai == null)
            {
                continue;
            }

            if (ai.IsDead())
            {
                continue;
            }

            if((float)ai.status.hp / (float)ai.status.maxhp >= curRate)
            {
                tagWithHP = targetPartyIndex;
                curRate = (float)ai.status.hp / (float)ai.status.maxhp;
            }
        }

        if (tagWithHP != -1)
        {
            LevelManager.instance.TagPlayer(tagWithHP);
        }
        else
        {
            CheckAndSummon();
        }
    }

    void CheckAndSummon()
    {
        // Summons only when a summon AI exists and no summon is under way, and plays the summon
        // sound when it does.
        AI ai = LevelManager.instance.GetSummonAI();
        if (ai == null)
        {
            return;
        }

        if (LevelManager.instance.isSummoning())
        {
            return;
        }

        LevelManager.instance.SummonParty();
        AudioManager.PlaySFX("summon_friend", 0.0f);
    }

    /// <summary>
    /// Switches state by enabling the chosen one and disabling all others. Requests for null, for a
    /// state that is already enabled, and any request once the die state is enabled are ignored, so
    /// death cannot be left through here. To replay the current state, a caller disables it first,
    /// as GotoHitState does with hitState.
    /// </summary>
    void SetState(State state)
    {
        if (null == state)
        {
            return;
        }

        if (state.enabled)
        {
            return;
        }

        if (null != dieState && dieState.enabled)
        {
            return;
        }

        if (null != idleState)
        {
            idleState.enabled = (state == idleState);
        }

        if (null != targetedState)
        {
            targetedState.enabled = (state == targetedState);
        }

        if (null != hitState)
        {
            hitState.enabled = (state == hitState);
        }

        if (null != dieState)
        {
            dieState.enabled = (state == dieState);
        }

        _curState = state;
    }

    public void GotoIdleState()
    {
        // OnBattle runs first, so returning to idle also resets the speed ramp.
        OnBattle();
        SetState(idleState);
    }

    public bool IsIdleState()
    {
        // Each Is...State query returns false when that state was never created.
        if (null == idleState)
        {
            return false;
        }
        else
        {
            return idleState.enabled;
        }
    }

    public bool IsTargetedState()
    {
        if (null == targetedState)
        {
            return false;
        }
        else
        {
            return targetedState.enabled;
        }
    }
    public bool IsHitState()
    {
        if (null == hitState)
        {
            return false;
        }
        else
        {
            return hitState.enabled;
        }
    }

    /// <summary>
    /// A non-null target without an AI component aborts the whole call. A null target keeps the
    /// current _targetObject and still enters the targeted state. A new target is forwarded through
    /// SetTargetObject to the current state of each linked party member.
    /// </summary>
    public void GotoTargetedState(GameObject targetObject)
    {
        if (null != targetObject)
        {
            AI ai = targetObject.GetComponentInChildren<AI>();
            if (ai == null)
            {
                return;
            }

            // The caution effect plays only when a non-player unit acquires its first target.
            if(null == _targetObject && !IsPlayer())
            {
                _aniCtrl.SendEffectSignal("caution");
            }

            _targetObject = targetObject;
            SendMessageToParty("SetTargetObject", targetObject);
        }

        SetState(targetedState);
    }

    /// <summary>
    /// Applies one hit to this unit; HitRoutine, HitWaterSpout and ExplodeHumanBomb call it. A
    /// character takes computed damage, buffs and a hit reaction, while a box loses exactly 1 HP
    /// per hit.
    /// </summary>
    public void GotoHitState(GameObject hitterObject, HitData hitData)
    {
        OnBattle();

        AI hitterAI = null;
        if (null != hitterObject)
        {
            hitterAI = hitterObject.GetComponentInChildren<AI>();
        }

        // Invincible absorbs every hit, and Dodge absorbs one with a chance of param1: for 0.25, a
        // roll of 1–100 must be ≤ 25, which is 25%. In both cases a unit without a target first
        // turns toward the attack.
        if (_buffManager.IsExist(BuffType.Invincible) ||
            _buffManager.IsExist(BuffType.Dodge))
        {
            if (null == _targetObject)
            {
                // A player counters only when auto counter-attack is 0 in the config; a non-player
                // picks its closest opponent rather than the hitter.
                if (IsPlayer())
                {
                    if (ConfigUI.autoCounterAttack == 0)
                    {
                        GotoTargetedState(hitterObject);
                        if (IsMyPlayer())
                        {
                            LevelUIManager.instance.SetMonsterTarget(hitterObject);
                        }
                    }
                }
                else
                {
                    GameObject go = FindClosestTarget();
                    GotoTargetedState(go);
                }
            }

            bool bInv = false;
            if (_buffManager.IsExist(BuffType.Invincible))
            {
                bInv = true;
                BattleLogManager.Damage(this, hitterAI, hitData.skillIndex, hitData.isCritical, 0, 4, 0);
            }
            else if (_buffManager.IsExist(BuffType.Dodge))
            {
                bInv = Random.Range(1, 101) <= (_buffManager.GetBuffData(BuffType.Dodge).param1 * 100);
                if (bInv)
                {
                    _damageText.hudText.Add(GetDamageFontString(DAMAGE_FONT.EVASION), Color.white, 0.2f);
                    BattleLogManager.Damage(this, hitterAI, hitData.skillIndex, hitData.isCritical, 0, 5, 0);
                }
            }

            if (bInv)
            {
                return;
            }
        }


        if (!(SharedData.GetGameMode() == GameMode.Boss && IsBoss()))
        {
            ShowMobHPBar(true);
        }
        
        if(null != hitData.hitSound)
        {
            AudioManager.PlaySFX(_audioSource, hitData.hitSound);
        }
        
        int damage = 0;

        if (IsCharacter())
        {
            if (hitterObject != null)
            {
                if (hitterAI != null)
                {
                    damage = CharacterDataManager.GetDamage(hitterAI.status, status, hitData);
                }
                else
                {
                    CharacterStatus cs = new CharacterStatus();
                    damage = CharacterDataManager.GetDamage(cs, status, hitData);
                }
                

                // Adds the weak-theme bonus, e.g. damage 200 at rate 0.5 → 300, with any fraction
                // truncated.
                if (hitterAI != null && _weekTheme.theme == CharacterDataManager.GetCharacterTheme(hitterAI.characterId) && _weekTheme.additianalDamageRate > 0)
                {
                    damage = damage + (int)((float)damage * _weekTheme.additianalDamageRate);
                }

                // A boss in Boss mode loses no HP; the damage becomes score instead, and nothing
                // is scored while the ZeroProfit punishment is active.
                if (SharedData.GetGameMode() == GameMode.Boss && IsBoss())
                {
                    if (FriendManager.instance.CheckPunished(Punish.ZeroProfit))
                    {
                    }
                    else
                    {
                        LevelManager.instance.AddScore(this, damage);
                        BattleLogManager.Damage(this, hitterAI, hitData.skillIndex, hitData.isCritical, 0, 0, damage);
                    }
                }
                else
                {
                    int newHp = status.hp - damage;
                    // atkEffect and defEffect tell the battle log whether attack or defense was
                    // buffed (1) or debuffed (2); a buff is checked first and wins over a debuff.
                    int atkEffect = 0;
                    int defEffect = 0;
                    if(hitterAI!=null)
                    {
                        if(hitterAI._buffManager.GetBuffData(BuffType.Buff_Atk)!=null)
                        {
                            atkEffect = 1;
                        }
                        else if(hitterAI._buffManager.GetBuffData(BuffType.Debuff_Atk)!=null ||
                                hitterAI._buffManager.GetBuffData(BuffType.Debuff_All) != null)
                        {
                            atkEffect = 2;
                        }
                    }
                    if(_buffManager.GetBuffData(BuffType.Buff_Def) != null)
                    {
                        defEffect = 1;
                    }
                    else if(_buffManager.GetBuffData(BuffType.Debuff_Def) != null ||
                            _buffManager.GetBuffData(BuffType.Debuff_All) != null)
                    {
                        defEffect = 2;
                    }
                    BattleLogManager.Damage(this, hitterAI, hitData.skillIndex, hitData.isCritical, atkEffect, defEffect, damage);
                    UpdateHP(newHp);
                }

                // Lets the attacker run its Strike and IsCritical passives and its Vampire heal.
                if (hitterAI != null)
                {
                    hitterAI.StrikeTarget(damage, hitData.isCritical, this);
                }

				// Any Hit passive that is ready fires back at the attacker, which may be null.
				if (passiveTable.ContainsKey(PassiveCondition.Hit))
				{
					foreach (int idx in passiveTable[PassiveCondition.Hit])
					{
						if (_skillManager.IsPassiveUseable(idx))
						{
							_skillManager.UsePassiveSkill(idx, hitterAI);
						}
					}
				}
                // Reflection returns param1 of the damage to the attacker as direct HP loss, e.g.
                // 200 × 0.1 → 20, and kills the attacker if its HP reaches 0.
                if (hitterAI != null && _buffManager.IsExist(BuffType.Reflection))
                {
                    BuffData bd = _buffManager.GetBuffData(BuffType.Reflection);
                    hitterAI.AddAbsoluteHp(Mathf.RoundToInt(-1 * damage * bd.param1));
                    if (hitterAI.status.hp <= 0)
                    {
                        hitterAI.GotoDie();
                    }
                }

                // Outside PvP, numbers appear only for hits on players or hits made by my player:
                // red on players and white otherwise. In PvP every hit shows in white. A critical
                // hit puts its marker on a line above the number.
                if (damage != 0 && null != _damageText)
                {
                    if (SharedData.GetGameMode() != GameMode.PvP)
                    {
                        if (IsPlayer() || LevelManager.instance.GetMyPlayer() == hitterObject)
                        {
                            Color fontColor;
                            if (IsPlayer()) fontColor = Color.red;
                            else fontColor = Color.white;

                            string resultDamage = string.Empty;

                            if(hitData.isCritical)
                            {
                                resultDamage = GetDamageFontString(DAMAGE_FONT.CRITICAL) + "\n";
                            }
                                
                            resultDamage += damage.ToString();
                            _damageText.hudText.Add(resultDamage, fontColor, 0.2f);
                        }
                    }
                    else
                    {
                        string resultDamage = string.Empty;

                        if (hitData.isCritical)
                        {
                            resultDamage = GetDamageFontString(DAMAGE_FONT.CRITICAL) + "\n";
                        }
                        resultDamage += damage.ToString();
                        _damageText.hudText.Add(resultDamage, Color.white, 0.2f);
                    }
                }

                // Rouses the idle members of this mob's group against the hitter.
                SetGroupTarget(hitterObject);
            }

            // Both buff slots are handled the same way. Self buffs are skipped. Reflection may
            // bounce the buff to the attacker with chance param2: the roll is 0–100 and must be ≤
            // param2 × 100, so 0.3 passes on 31 of 101 values. Otherwise the buff lands unless
            // this unit is immune to it.
            if (!BuffManager.IsSelf(hitData.buffData.type))
            {
                bool reflect = false;
                if (_buffManager.IsExist(BuffType.Reflection))
                {
                    BuffData bd = _buffManager.GetBuffData(BuffType.Reflection);
                    int rand = Random.Range(0, 101);
                    if (hitterAI != null && rand <= (bd.param2 * 100) && hitData.buffData.type != BuffType.None)
                    {
                        _damageText.hudText.Add(GetDamageFontString(DAMAGE_FONT.REFLECT), Color.white, 0.2f);
                        hitterAI._buffManager.AddBuff(hitData.buffData, hitData, false);
                        reflect = true;
                    }
                }
                if (!reflect && !isImmune(hitData.buffData.type))
                {
                    // Damage-over-time strength comes from the attacker's attack: param2 = param1
                    // × atk / 100, floored at 1, so param1 50 and atk 300 give 150. The result is
                    // written into hitData itself.
                    if ((hitData.buffData.type == BuffType.Bleed) || (hitData.buffData.type == BuffType.Burn) || (hitData.buffData.type == BuffType.Poison))
                    {
                        hitData.buffData.param2 = (hitData.buffData.param1 * hitterAI.status.atk) / 100;
                        if (hitData.buffData.param2 < 1) hitData.buffData.param2 = 1.0f;
                    }

                    _buffManager.AddBuff(hitData.buffData, hitData, false);
                }
            }
            if (!BuffManager.IsSelf(hitData.buffData2.type))
            {
                bool reflect = false;
                if (_buffManager.IsExist(BuffType.Reflection))
                {
                    BuffData bd = _buffManager.GetBuffData(BuffType.Reflection);
                    int rand = Random.Range(0, 101);
                    if (hitterAI != null && rand <= (bd.param2 * 100) && hitData.buffData2.type != BuffType.None)
                    {
                        _damageText.hudText.Add(GetDamageFontString(DAMAGE_FONT.REFLECT), Color.white, 0.2f);
                        hitterAI._buffManager.AddBuff(hitData.buffData2, hitData, false);
                        reflect = true;
                    }
                }
                if (!reflect && !isImmune(hitData.buffData2.type))
                {
                    if ((hitData.buffData2.type == BuffType.Bleed) || (hitData.buffData2.type == BuffType.Burn) || (hitData.buffData2.type == BuffType.Poison))
                    {
                        hitData.buffData2.param2 = (hitData.buffData2.param1 * hitterAI.status.atk) / 100;
                        if (hitData.buffData2.param2 < 1) hitData.buffData2.param2 = 1.0f;
                    }

                    _buffManager.AddBuff(hitData.buffData2, hitData, false);
                }
            }

            // The hit effect plays here for melee hits and for projectiles without a hit prefab;
            // critical hits use their own effect.
            if (!hitData.projectile || (hitData.projData != null && hitData.projData.hitPrefab == null))
            {
                if (!hitData.isCritical)
                {
                    _aniCtrl.SendEffectSignal("hit");
                }
                else
                {
                    _aniCtrl.SendEffectSignal("hit_critical");
                }
            }
            
            // When the hitter is known and the die state is a Die, that state receives the killer,
            // the skill, the critical flag and the damage.
            if (status.hp <= 0)
            {
                if(hitterAI != null)
                {
                    Die dieState_ = dieState as Die;
                    if (dieState_ != null) dieState_.SetDieDamage(hitterAI, hitData.skillIndex, hitData.isCritical, damage);
                }

                SetState(dieState);
            }
            else
            {
                // Survivors retaliate only against hits with a positive damage multiplier, so a
                // zero-multiplier hit such as the waterspout triggers no targeting.
                if ((null == _targetObject) &&
                     hitData.damageMul > 0.0f)
                {
                    if (IsPlayer())
                    {
                        if (ConfigUI.autoCounterAttack == 0)
                        {
                            GotoTargetedState(hitterObject);
                            if (IsMyPlayer())
                            {
                                LevelUIManager.instance.SetMonsterTarget(hitterObject);
                            }
                        }
                    }
                    else
                    {
                        GameObject go = FindClosestTarget();
                        GotoTargetedState(go);
                    }
                }

                // The hit state reads the hitter and hit data stored here.
                _hitterObject = hitterObject;
                _hitData = hitData;
                // Without a hit state, the reaction is just the hit01 animation. With one, the
                // current state is left alone for hits with HitType.None, for hit-ignore skills
                // (on players, or on anyone against skill 0) and under SuperArmor.
                if (null == hitState)
                {
                    _aniCtrl.Stop();
                    _aniCtrl.Play("hit01", false);
                }
                else
                {
                    if(hitData.hitType == HitType.None)
                    {
                        return;
                    }
                    if (_skillManager.IsHitIgnore())
                    {
                        if(IsPlayer())
                        {
                            return;
                        }
                        if(hitData.skillIndex == 0)
                        {
                            return;
                        }
                    }
                    if (_buffManager.IsExist(BuffType.SuperArmor))
                    {
                        return;
                    }
                    // SetState ignores a state that is already enabled, so disabling it first
                    // makes each new hit restart the hit state.
                    hitState.enabled = false;
                    SetState(hitState);
                }
            }
        }
        else
        {
            // Boxes and other non-characters lose 1 HP per hit, whatever the damage.
            UpdateHP(status.hp - 1);
            
            if (status.hp <= 0)
            {
                SetState(dieState);
            }
            else
            {
                if (!hitData.isCritical)
                {
                    _aniCtrl.SendEffectSignal("hit");
                }
                else
                {
                    _aniCtrl.SendEffectSignal("hit_critical");
                }

                if (null == hitState)
                {
                    _aniCtrl.Stop();
                    _aniCtrl.Play("hit01", false);
                }
                else
                {
                    hitState.enabled = false;
                    SetState(hitState);
                }
            }
        }
    }

    /// <summary>
    /// Called by the victim after a hit lands. Strike passives fire on every hit and IsCritical
    /// passives only on critical hits. Vampire heals param1 of the damage while this unit is alive,
    /// e.g. 200 × 0.2 → 40.
    /// </summary>
    public void StrikeTarget(int damage, bool isCritical, AI targetAI)
    {
		if (passiveTable.ContainsKey(PassiveCondition.Strike))
		{
			foreach (int idx in passiveTable[PassiveCondition.Strike])
			{
				if (_skillManager.IsPassiveUseable(idx))
				{
					_skillManager.UsePassiveSkill(idx, targetAI);
				}
			}
		}
		if (isCritical && passiveTable.ContainsKey(PassiveCondition.IsCritical))
		{
			foreach (int idx in passiveTable[PassiveCondition.IsCritical])
			{
				if (_skillManager.IsPassiveUseable(idx))
				{
					_skillManager.UsePassiveSkill(idx, targetAI);
				}
			}
		}



        if (_buffManager.IsExist(BuffType.Vampire) && !IsDead())
        {
            BuffData bd = _buffManager.GetBuffData(BuffType.Vampire);
            AddAbsoluteHp(Mathf.RoundToInt(damage * bd.param1));
        }
    }

    /// <summary>
    /// Changes HP by a percentage of max HP and returns the amount applied, or 0 when dead. A heal
    /// is capped at the missing HP: with maxhp 1000, hp 900 and addRate 15, the 150 is capped to
    /// 100. Linked members receive the same rate with bParty false, so the spread goes only one
    /// level deep.
    /// </summary>
    public int AddHP(float addRate, bool bParty = true)
    {
        if (IsDead())
        {
            return 0;
        }

        ShowMobHPBar(true);

        int hp = 0;
        if (addRate > 0)
        {
            if (!IsFullHP())
            {
                hp = (int)(status.maxhp * addRate / 100.0f);
                if (status.hp + hp > status.maxhp)
                {
                    hp = status.maxhp - status.hp;
                }
                // Heal numbers show for every unit in PvP; outside PvP they show for non-players
                // and for the playing character.
                if(SharedData.GetGameMode() == GameMode.PvP || !IsPlayer() || IsPlayingPlayer())
                    _damageText.hudText.Add(hp.ToString(), Color.green, 0.2f);
                UpdateHP(status.hp + hp);
                _aniCtrl.SendEffectSignal("heal");
            }

            // Party members are healed even when this unit is already at full HP.
            if (bParty)
            {
                for (int i = 0; i < linkedObjects.Length; i++)
                {
                    if (null == linkedObjects[i])
                    {
                        continue;
                    }
                    AI linkedAI = linkedObjects[i].GetComponentInChildren<AI>();
                    if (null != linkedAI)
                    {
                        linkedAI.AddHP(addRate, false);
                    }
                }
            }
        }
        else // 데미지를 입음
        {
            // A negative rate deals damage that stops at 0 HP: at rate -20 with maxhp 1000 and hp
            // 150, the -200 is clipped to -150.
            hp = (int)(status.maxhp * addRate / 100.0f);
            if (status.hp + hp < 0)
            {
                hp = -status.hp;
            }
            Color fontColor;
            if (IsPlayer()) fontColor = Color.red;
            else fontColor = Color.white;
            _damageText.hudText.Add(hp.ToString(), fontColor, 0.2f);
            UpdateHP(status.hp + hp);
        }

        return hp;
    }

    /// <summary>
    /// Works like AddHP but with a fixed amount. A heal passes the capped amount to party members:
    /// if this unit was missing only 30 of a 100 heal, each linked member gets 30, while at full HP
    /// they get the full 100.
    /// </summary>
    public int AddAbsoluteHp(int _addHP, bool bParty = true)
    {
        if (IsDead())
        {
            return 0;
        }

        ShowMobHPBar(true);

        int hp = _addHP;
        if (hp > 0)
        {
            if (!IsFullHP())
            {
                if (status.hp + hp > status.maxhp)
                {
                    hp = status.maxhp - status.hp;
                }
                _damageText.hudText.Add(hp.ToString(), Color.green, 0.2f);
                UpdateHP(status.hp + hp);
                _aniCtrl.SendEffectSignal("heal");
            }

            if (bParty)
            {
                for (int i = 0; i < linkedObjects.Length; i++)
                {
                    if (null == linkedObjects[i])
                    {
                        continue;
                    }

                    AI linkedAI = linkedObjects[i].GetComponentInChildren<AI>();
                    if (null != linkedAI)
                    {
                        linkedAI.AddAbsoluteHp(hp, false);
                    }
                }
            }
        }
        else
        {
            if (status.hp + hp < 0)
            {
                hp = -status.hp;
            }

            // Damage dealt this way to a non-player counts as score, and in Boss mode it is also
            // logged as bonus score.
            if (!IsPlayer())
            {
                int score = Mathf.Abs(hp);
                LevelManager.instance.AddScore(this, score);
                if (SharedData.GetGameMode() == GameMode.Boss)
                {
                    BattleLogManager.BonusScore(score);
                }
            }

            Color fontColor;
            if (IsPlayer()) fontColor = Color.red;
            else fontColor = Color.white;
            _damageText.hudText.Add(hp.ToString(), fontColor, 0.2f);
            UpdateHP(status.hp + hp);
        }

        return hp;
    }

    void UpdateHPWarning()
    {
        if (!IsMyPlayer())
        {
            return;
        }

        // The warning shows below 30% of max HP, computed in integers: maxhp 1000 → below 300.
        bool showWarning = (status.hp < status.maxhp * 3 / 10);
        if (null != _hpBar)
        {
            _hpBar.ShowWarning(showWarning);
        }

        LevelUIManager.instance.ShowWarning(showWarning);
    }

    public bool IsHPWarning(int percent)
    {
        // Compares HP against maxhp × percent / 10 in integer math; for example, percent 5 and
        // maxhp 1000 give true below 500.
        return (status.hp < status.maxhp * percent / 10);
    }

    public bool IsFullHP()
    {
        return (status.hp >= status.maxhp);
    }

    /// <summary>
    /// Outside PvP, a hit on a mob pulls every idle member of its mob group onto the hitter, while
    /// busy members keep their targets.
    /// </summary>
    private void SetGroupTarget(GameObject hitterObject)
    {
        if (SharedData.GetGameMode() == GameMode.PvP)
        {
            return;
        }
        if (IsMob())
        {
            AI[] aiList = LevelRoundData.instance.GetMobGroupAIList(data.mobGroup);

            foreach (AI ai in aiList)
            {
                if (ai.IsIdleState())
                {
                    ai.GotoTargetedState(hitterObject);
                }
            }
        }
    }

    /// <summary>
    /// Delivers a hit to one target or to an area. Every exit is a yield break, so the routine
    /// finishes within the StartCoroutine call.
    /// </summary>
    IEnumerator HitRoutine(HitData hitData, GameObject targetObject)
    {
        if (null == hitData)
        {
            yield break;
        }

        if (null == targetObject)
        {
            yield break;
        }

        OnBattle();

        GameObject hitterObject = GetRootGameObject();
        if (null == hitterObject)
        {
            yield break;
        }

        // For a single-target hit, the passed object is preferred, with the current target used
        // when that object is inactive; dead units are skipped.
        if (hitData.multiTargetRange <= 0.0f ||
            hitData.multiTargetType == MultiTargetType.None)
        {
            AI targetAI = null;
            if (null != targetObject && targetObject.activeSelf)
            {
                targetAI = targetObject.GetComponentInChildren<AI>();
            }
            else if (_targetObject != null)
            {
                targetAI = _targetObject.GetComponentInChildren<AI>();
            }
            if (targetAI != null && !targetAI.IsDead())
            {
                targetAI.GotoHitState(hitterObject, hitData);
            }

            yield break;
        }

        AI[] aiList;

        // Area hits strike the opposing side: players hit monsters and others hit players, while
        // in PvP each side hits the other side's list.
        if (SharedData.GetGameMode() != GameMode.PvP)
        {
            if (IsPlayer())
            {
                aiList = LevelManager.instance.GetMonsterAIList();
            }
            else
            {
                aiList = LevelManager.instance.GetPlayerAIList();
            }
        }
        else
        {
            if (IsPvPPlayer())
            {
                aiList = LevelManager.instance.GetEnemyAIList();
            }
            else
            {
                aiList = LevelManager.instance.GetPvPAIList();
            }
        }
        // The area is centred on the target for the Target type and for projectiles, and on this
        // unit otherwise.
        Vector3 pos;
        if (!hitData.projectile)
        {
            if (hitData.multiTargetType == MultiTargetType.Target)
            {
                pos = targetObject.transform.position;
            }
            else 
            {
                pos = GetPosition();
            }
        }
        else
        {
            pos = targetObject.transform.position;
        }

        int dest = 0;
        foreach (AI ai in aiList)
        {
            if (!ai.IsDead())
            {
                Vector3 diff = pos - ai.GetPosition();
                // Each victim's agent radius widens the reach: range 3 and radius 0.5 → within
                // 3.5, tested as a squared distance of 12.25.
                float multiTargetRange = hitData.multiTargetRange;
                NavMeshAgent navAgent = ai.GetRootGameObject().GetComponent<NavMeshAgent>();
                if (null != navAgent)
                {
                    multiTargetRange += navAgent.radius;
                }
                if (diff.sqrMagnitude <= multiTargetRange * multiTargetRange)
                {
                    ai.GotoHitState(GetRootGameObject(), hitData);
                    dest++;
                }
            }
        }
    }

    /// <summary>
    /// Entry point for an attack. Blind gives a miss chance of param1, using a 1–100 roll ≤ param1
    /// × 100; a miss is logged and shown, and HitRoutine does not run.
    /// </summary>
    public void SendHitMessage(HitData hitData, GameObject targetObject)
    {
        bool miss = false;
        if (_buffManager.IsExist(BuffType.Blind))
        {
            miss =  Random.Range(1, 101) <= (_buffManager.GetBuffData(BuffType.Blind).param1 * 100);
        }

        if(miss)
        {
            _damageText.hudText.Add(GetDamageFontString(DAMAGE_FONT.MISS), Color.white, 0.2f);
            BattleLogManager.Damage(this, hitData.ai, hitData.skillIndex, hitData.isCritical, 3, 0, 0);
        }
        else
        {
            StartCoroutine(HitRoutine(hitData, targetObject));
        }
    }

    public bool CheckTargetDistance(float distance)
    {
        // An infinite range is always in reach; otherwise the check fails when there is no target.
        // The target's agent radius is added, so 2 + 0.5 is tested as 6.25 squared. Distance is
        // measured from the live parent, not from the cached root.
        if (float.PositiveInfinity == distance)
        {
            return true;
        }

        if (null == _targetObject)
        {
            return false;
        }

        NavMeshAgent navAgent = _targetObject.GetComponent<NavMeshAgent>();
        if(null != navAgent)
        {
            distance += navAgent.radius;
        }

        return ((transform.parent.position - _targetObject.transform.position).sqrMagnitude <= distance * distance);
    }

    public GameObject GetRootGameObject()
    {
        // Prefers the parent cached by DefaultSetting and falls back to the current parent.
        if (cachedParentTransform != null)
        {
            return cachedParentTransform.gameObject;
        }
        return transform.parent.gameObject;
    }

    public Vector3 GetPosition()
    {
        if (cachedParentTransform != null)
        {
            return cachedParentTransform.position;
        }
        return transform.parent.position;
    }

    public bool IsDead()
    {
        // Without a status the unit counts as alive; otherwise it is dead at 0 HP or below.
        if (status == null)
            return false;
        return (status.hp <= 0);
    }

    public void GotoSkillUsableState()
    {
        // Leaves the idle or targeted state as it is and otherwise forces the targeted state,
        // which SetState refuses after death.
        if (IsTargetedState() || IsIdleState())
        {
            // do nothing
        }
        else
        {
            SetState(targetedState);
        }
    }

    public bool IsPlayer()
    {
        // Player means tag Player or Enemy, so PvP enemies count as players too; IsPvPPlayer and
        // IsEnemy split them by tag in PvP only.
        return GetRootGameObject().CompareTag("Player") || GetRootGameObject().CompareTag("Enemy");
    }

    public bool IsPvPPlayer()
    {
        return SharedData.GetGameMode() == GameMode.PvP && GetRootGameObject().CompareTag("Player");
    }

    public bool IsEnemy()
    {
        return SharedData.GetGameMode() == GameMode.PvP && GetRootGameObject().CompareTag("Enemy");
    }

    public bool IsMyPlayer()
    {
        return IsPlayer() && partyIndex != 2;
    }

    public bool IsPlayingPlayer()
    {
        return IsMyPlayer() && (partyIndex == LevelManager.instance.playingIndex);
    }

    public bool IsSummonPlayer()
    {
        // Only Normal and Hell modes have a summoned ally.
        return (SharedData.GetGameMode() == GameMode.Normal || SharedData.GetGameMode() == GameMode.Hell) && IsPlayer() && partyIndex == 2;
    }

    public bool IsCharacter()
    {
        if (CharacterDataManager.IsBox(characterId))
        {
            return false;
        }
        return true;
    }

    public bool IsBox()
    {
        return CharacterDataManager.IsBox(characterId);
    }

    public bool IsMob()
    {
        // A mob is a non-box unit that is not a player; a boss is a mob with a nonzero bossType.
        return IsCharacter() && !IsPlayer();
    }

    public bool IsBoss()
    {
        return IsMob() && data.bossType != 0;
    }

	public int GetBossType()
	{
		if (!IsMob()) return 0;
		return data.bossType;
	}

    public bool IsRecalledByBoss()
    {
        // True for mobs that are not the boss while in Boss mode.
        if (SharedData.GetGameMode() == GameMode.Boss &&
           IsMob() &&
           !IsBoss())
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Broadcasts to each linked member's current state, skipping members without an AI or without
    /// a state; a state lacking the method is ignored.
    /// </summary>
    public void SendMessageToParty(string methodName, object param)
    {
        for (int i = 0; i < linkedObjects.Length; i++)
        {
            if (null == linkedObjects[i])
            {
                continue;
            }

            AI linkedAI = linkedObjects[i].GetComponentInChildren<AI>();
            if (null != linkedAI && null != linkedAI._curState)
            {
                linkedAI._curState.SendMessage(methodName, param, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// Central HP setter. For my player it floors HP at 30% of max during the stage tutorial and at
    /// 1 on stage 10101, and then clamps everything at 0. Example: in the tutorial with maxhp 1000,
    /// a newHp of -50 becomes 300. Only actual changes are logged; the bar and the matching HUD are
    /// updated after.
    /// </summary>
    private void UpdateHP(int newHp)
    {
        if (IsMyPlayer())
        {
            if (FriendManager.instance.IsTutorialPlaying(TUTORIAL_STEP.STAGE))
            {
                newHp = Mathf.Max(newHp, (status.maxhp * 3 / 10));
            }
            else if(SharedData.stageIndex == 10101)
            {
                newHp = Mathf.Max(newHp, 1);
            }
        }
        newHp = Mathf.Max(0, newHp);
        if (status.hp != newHp)
        {
            BattleLogManager.HPUpdate(GetPVPPlayerIndex(), newHp);
        }
        status.hp = newHp;

        if (null != _hpBar && _hpBar.gameObject.activeInHierarchy)
        {
			// The slider has as many steps as max HP, so the bar moves in whole HP points.
			_hpBar.uiSlider.numberOfSteps = status.maxhp;
            _hpBar.uiSlider.sliderValue = (float)status.hp / status.maxhp;
        }
        if (SharedData.GetGameMode() == GameMode.PvP)
        {
            if (IsEnemy())
            {
                HUDManager.instance.UpdateEnemyHP(partyIndex, status.hp, status.maxhp);
            }
            else
            {
                HUDManager.instance.UpdatePvPHP(partyIndex, status.hp, status.maxhp);
            }
        }
        else if (IsPlayingPlayer())
        {
            HUDManager.instance.UpdateHP(status.hp, status.maxhp);
            SharedData.UpdatePlayerHP(status.hp);
            UpdateHPWarning();
        }
    }

    void OnTargetDead()
    {
        _targetObject = null;
    }

    /// <summary>
    /// Returns true only when the skill actually starts. It refuses when the unit is dead or
    /// immobilised, when the skill is unusable or when it is already running. With a finite range
    /// it takes the closest target if none is set and enters the targeted state; when out of range,
    /// it hands the skill to the current state through OnUseSkill and returns false.
    /// </summary>
    public virtual bool UseSkill(int skillIndex)
    {
        if (IsDead())
        {
            return false;
        }

        if (!IsMovable())
        {
            return false;
        }
        
        if (!_skillManager.IsUseable(skillIndex))
        {
            return false;
        }

        // 연계일때
        if (_skillManager.GetUsingSkillIndex() == skillIndex)
        {
            return false;
        }

        float range = _skillManager.GetSkillRange(skillIndex);
        if (float.PositiveInfinity > range)
        {
            if (null == _targetObject)
            {
                _targetObject = FindClosestTarget();
                LevelUIManager.instance.SetMonsterTarget(_targetObject);
            }

            GotoTargetedState(_targetObject);

            if (CheckTargetDistance(range))
            {
                _skillManager.UseSkill(skillIndex, false);
                return true;
            }

            _curState.SendMessage("OnUseSkill", skillIndex, SendMessageOptions.DontRequireReceiver);
            return false;
        }

        _skillManager.UseSkill(skillIndex, false);
        return true;
    }

    /// <summary>
    /// Returns the nearest live non-box opponent, limited to sight when sight is nonzero, using
    /// squared distances (sight 5 → 25). A pick equal to LevelManager's GetMyPlayer is replaced by
    /// the next live candidate, whatever that candidate's distance.
    /// </summary>
    public GameObject FindClosestTarget(float sight = 0.0f)
    {
        AI[] targetObjs;
        if (IsPlayer())
        {
            targetObjs = LevelManager.instance.GetMonsterAIList();
        }
        else
        {
            targetObjs = LevelManager.instance.GetPlayerAIList();
        }

        if (null == targetObjs)
        {
            return null;
        }

        float minDist = float.PositiveInfinity;
        if (0 != sight)
        {
            minDist = sight * sight;
        }
        GameObject closestObj = null;
        
        foreach (AI ai in targetObjs)
        {
            if (!ai.IsDead() && ai.IsCharacter())
            {
                float dist = (GetPosition() - ai.GetPosition()).sqrMagnitude;
                if (closestObj == LevelManager.instance.GetMyPlayer() || dist < minDist)
                {
                    closestObj = ai.GetRootGameObject();
                    minDist = dist;
                }
            }
        }

        return closestObj;
    }

    /// <summary>
    /// Like FindClosestTarget, but boxes are allowed. With isDead false, dead units are skipped.
    /// With isDead true, a dead unit closer than the best so far clears the pick and tightens
    /// minDist, so a dead unit at 2 and a live one at 3 give null in either order.
    /// </summary>
    public GameObject FindClosestTargetForAutoPlay(float sight = 0.0f, bool isDead = true)
    {
        AI[] targetObjs;
        if (IsPlayer())
        {
            targetObjs = LevelManager.instance.GetMonsterAIList();
        }
        else
        {
            targetObjs = LevelManager.instance.GetPlayerAIList();
        }

        if (null == targetObjs)
        {
            return null;
        }

        float minDist = float.PositiveInfinity;
        if (0 != sight)
        {
            minDist = sight * sight;
        }
        GameObject closestObj = null;
        
        foreach (AI ai in targetObjs)
        {
            if(false == isDead && ai.IsDead())
            {
                continue;
            }
            float dist = (GetPosition() - ai.GetPosition()).sqrMagnitude;
            if (closestObj == LevelManager.instance.GetMyPlayer() || dist < minDist)
            {
                if (isDead && ai.IsDead())
                {
                    closestObj = null;
                }
                else
                {
                    closestObj = ai.GetRootGameObject();
                }
                minDist = dist;
            }
        }

        return closestObj;
    }

    /// <summary>
    /// Returns the opponent that best fits the current targeting rule, or null when this unit is on
    /// neither PvP side. On first use, Off is replaced by the static rule and ResetTargetingType
    /// starts alternating the rules.
    /// </summary>
    public GameObject FindTargetForPvP()
    {
        AI[] targetObjs;
        if (IsPvPPlayer())
        {
            targetObjs = LevelManager.instance.GetEnemyAIList();
        }
        else if (IsEnemy())
        {
            targetObjs = LevelManager.instance.GetPvPAIList();
        }
        else
        {
            return null;
        }

        GameObject closestObj = null;

        if (targetingType == TargetingType.Off)
        {
            targetingType = staticTargetingType;
            StartCoroutine("ResetTargetingType");
        }

        float _ref = 0.0f;
        SetTargetRefValue(out _ref);
        // Each live candidate that beats the running best replaces the pick, so the last
        // replacement is the best one.
        foreach (AI ai in targetObjs)
        {
            if (!ai.IsDead() && CheckTargetCondition(ai, ref _ref))
            {
                closestObj = ai.GetRootGameObject();
            }
        }

        return closestObj;
    }
    IEnumerator ResetTargetingType()
    {
        // Every 5–10 s while the unit is alive, picks the static or the dynamic rule with equal
        // odds.
        while (!IsDead())
        {
            float retargetTime = Random.Range(5.0f, 10.0f);
            yield return new WaitForSeconds(retargetTime);
            if (Random.Range(0, 2) == 0)
            {
                targetingType = staticTargetingType;
            }
            else
            {
                targetingType = dynamicTargetingType;
            }
        }
    }
	/// <summary>
	/// Compares one candidate with the best value so far, held in _ref, and updates _ref when the
	/// candidate wins. High rules need a strictly larger value, and Low rules and Closest a
	/// strictly smaller one, so ties keep the earlier pick.
	/// </summary>
	public bool CheckTargetCondition(AI _ai, ref float _ref)
	{
        if (targetingType == TargetingType.Off)
        {
            return false;
        }

		if (targetingType == TargetingType.Closest)
		{
			// Closest compares squared distances.
			float _dis = (GetPosition() - _ai.GetPosition()).sqrMagnitude;
			if (_dis < _ref)
			{
                _ref = _dis;
                return true;
			}
		}
        if (targetingType == TargetingType.HighAtk)
        {
            float _value = _ai.status.atk;
            if (_value > _ref)
            {
                _ref = _value;
                return true;
            }
        }
        if (targetingType == TargetingType.HighDef)
        {
            float _value = _ai.status.def;
            if (_value > _ref)
            {
                _ref = _value;
                return true;
            }
        }
        if (targetingType == TargetingType.HighHP)
        {
            float _value = _ai.status.hp;
            if (_value > _ref)
            {
                _ref = _value;
                return true;
            }
        }
        if (targetingType == TargetingType.HighHPRate)
        {
            float _value = (float)_ai.status.hp / (float)_ai.status.maxhp;
            if (_value > _ref)
            {
                _ref = _value;
                return true;
            }
        }
        if (targetingType == TargetingType.HighMaxHP)
        {
            float _value = _ai.status.maxhp;
            if (_value > _ref)
            {
                _ref = _value;
                return true;
            }
        }
        if (targetingType == TargetingType.LowAtk)
        {
            float _value = _ai.status.atk;
            if (_value < _ref)
            {
                _ref = _value;
                return true;
            }
        }
        if (targetingType == TargetingType.LowDef)
        {
            float _value = _ai.status.def;
            if (_value < _ref)
            {
                _ref = _value;
                return true;
            }
        }
        if (targetingType == TargetingType.LowHP)
        {
            float _value = _ai.status.hp;
            if (_value < _ref)
            {
                _ref = _value;
                return true;
            }
        }
        if (targetingType == TargetingType.LowHPRate)
        {
            float _value = (float)_ai.status.hp / (float)_ai.status.maxhp;
            if (_value < _ref)
            {
                _ref = _value;
                return true;
            }
        }
        if (targetingType == TargetingType.LowMaxHP)
        {
            float _value = _ai.status.maxhp;
            if (_value < _ref)
            {
                _ref = _value;
                return true;
            }
        }
        return false;
	}
	/// <summary>
	/// Seeds the running best: +infinity for Closest and the Low rules, 0 for the High rules, so a
	/// High rule never picks a unit whose value is 0.
	/// </summary>
	public void SetTargetRefValue(out float _ref)
	{
        switch(targetingType)
        {
            case TargetingType.Closest:
            case TargetingType.LowHPRate:
            case TargetingType.LowHP:
            case TargetingType.LowMaxHP:
            case TargetingType.LowAtk:
            case TargetingType.LowDef:
                _ref = float.PositiveInfinity;
                break;
            default:
                _ref = 0.0f;
                break;
        }
	}
	/// <summary>
	/// Picks the static rule by strategy with a coin flip from the seeded Random; a strategy
	/// outside the three cases keeps the previous static rule. dynamicTargetingType is any enum
	/// value from 1 to 5, since the integer upper bound is exclusive. Reseeding also affects
	/// Unity's global Random for every later caller.
	/// </summary>
	public void SetTargetingType()
	{
        Random.seed = randomSeed;

        switch (strategyType)
        {
            case StrategyType.Attack:
                {
                    if (Random.Range(0, 2) == 0)
                    {
                        staticTargetingType = TargetingType.HighDef;
                    }
                    else
                    {
                        staticTargetingType = TargetingType.HighMaxHP;
                    }
                }
                break;
            case StrategyType.Defense:
                {
                    if (Random.Range(0, 2) == 0)
                    {
                        staticTargetingType = TargetingType.HighAtk;
                    }
                    else
                    {
                        staticTargetingType = TargetingType.LowMaxHP;
                    }
                }
                break;
            case StrategyType.Support:
                {
                    if (Random.Range(0, 2) == 0)
                    {
                        staticTargetingType = TargetingType.LowAtk;
                    }
                    else
                    {
                        staticTargetingType = TargetingType.LowDef;
                    }
                }
                break;
        }
        dynamicTargetingType = (TargetingType)Random.Range(1, 6);
	}

    /// <summary>
    /// Death and each of Stun, Freeze, Snare, Fright, Web and Holic block movement, and UseSkill
    /// checks this too.
    /// </summary>
    public bool IsMovable()
    {
        if (IsDead())
        {
            return false;
        }

        if (_buffManager.IsExist(BuffType.Stun))
        {
            return false;
        }

        if (_buffManager.IsExist(BuffType.Freeze))
        {
            return false;
        }

        if (_buffManager.IsExist(BuffType.Snare))
        {
            return false;
        }

        if (_buffManager.IsExist(BuffType.Fright))
        {
            return false;
        }

        if (_buffManager.IsExist(BuffType.Web))
        {
            return false;
        }

        if (_buffManager.IsExist(BuffType.Holic))
        {
            return false;
        }

        return true;
    }

    public float GetHeight()
    {
        // Uses the height from data when positive, then the root agent's height, and otherwise 0.
        if (data.height > 0.0f)
        {
           return data.height;
        }

        NavMeshAgent agent = GetRootGameObject().GetComponent<NavMeshAgent>();
        if (null != agent)
        {
            return agent.height;
        }

        return 0.0f;
    }

    /// <summary>
    /// Mobs and boxes are handed back through LevelRoundData, while other units are just
    /// deactivated.
    /// </summary>
    public void DestroyCharacter()
    {
        if (null != dieState)
        {
            dieState.enabled = false;
        }

        if (IsMob() || IsBox())
        {
            LevelRoundData.instance.DestroyMob(this);
        }
        else
        {
            GetRootGameObject().SetActive(false);
        }
    }

    /// <summary>
    /// Grants kill rewards unless the unit is marked no-reward or a punishment is active. Coin
    /// comes first, and Hell and event stages stop there. Normal mode adds experience; other modes
    /// add score plus the rounded bonus, doubled while my player has DoubleScore. Example: score
    /// 100 and bonus 20.4 → 120, or 240 doubled.
    /// </summary>
    public void AddScore()
    {
        if (_isNoReward || FriendManager.instance.CheckPunished(Punish.ZeroProfit))
        {
            return;
        }

        AddCoin(GetCoin());
        if(SharedData.GetGameMode() == GameMode.Hell)
        {
            return;
        }
        if (SharedData.IsEventStage())
        {
            return;
        }
        if (SharedData.GetGameMode() == GameMode.Normal)
        {
            SharedData.AddExp(GetExp());
            return;
        }

        int score = GetScore();
        int bonus = Mathf.RoundToInt(bonusScore);
        if (LevelManager.instance.GetMyPlayerAI()._buffManager.IsExist(BuffType.DoubleScore))
        {
            score *= 2;
            bonus *= 2;
        }

        if (null != _scoreText)
            _scoreText.hudText.Add(score + bonus, Color.white, 0.4f);
        if (bonus > 0)
        {
            BattleLogManager.BonusScore(bonus);
        }
        LevelScoreData.instance.AddBaseScore(score + bonus);
    }

    public void AddCoin(int addCoin)
    {
        if (null != _coinText)
            _coinText.hudText.Add("G+" + addCoin, Color.white, 0.4f);

        LevelScoreData.instance.AddCoin(addCoin);
    }

    int GetScore()
    {
        int addScore = CharacterDataManager.GetCharacterScore(characterId, round_);
        return addScore;
    }

    int GetCoin()
    {
        return CharacterDataManager.GetCoin(characterId, data.bossType, round_);
    }

    int GetExp()
    {
        // Experience is granted only for a dead unit.
        if (!IsDead())
            return 0;
        int addExp = CharacterDataManager.GetExp(data.level, GetBossType());
        return addExp;
    }

    /// <summary>
    /// Sets HP to 0 directly, so no HP log or bar update happens here, then enters the die state;
    /// bNoReward makes AddScore grant nothing.
    /// </summary>
    public void GotoDie(bool bNoReward = false)
    {
        status.hp = 0;
        _isNoReward = bNoReward;
        SetState(dieState);
    }

    /// <summary>
    /// Builds a 2-second stun knockback with a zero damage multiplier and applies it to this unit
    /// directly. The area fields go unused because HitRoutine is bypassed.
    /// </summary>
    public void HitWaterSpout(Waterspout _waterspout)
    {
        float multiTargetRange = 3.0f;
        float weirdForce = 100.0f;

        HitData hitData = new HitData();
        hitData.buffData = new BuffData();
        hitData.buffData2 = new BuffData();
        hitData.buffData.type = BuffType.Stun;
        hitData.buffData.time = 2;
        hitData.damageMul = 0.0f;
        hitData.hitType = HitType.KnockBack;
        hitData.hitSound = null;
        hitData.isCritical = false;
        hitData.projectile = false;
        hitData.skillIndex = 0;
        hitData.force = weirdForce;
        hitData.multiTargetType = MultiTargetType.Player;
        hitData.multiTargetRange = multiTargetRange;
        hitData.ai = this;

        GotoHitState(_waterspout.gameObject, hitData);
    }

    public void HitMeteor()
    {
        // Meteor damage is MeteorDamage × rate / 100, rounded; for example, 500 and 40 → 200 HP
        // lost.
        AddAbsoluteHp(Mathf.RoundToInt((float)(-1 * LevelBase.instance.MeteorDamage * LevelRoundData.instance.GetMeteorDamageRate() / 100.0)));
        if (status.hp <= 0)
        {
            SetState(dieState);
        }
        else
        {
            _aniCtrl.SendEffectSignal("hit");

            if (null == hitState)
            {
                _aniCtrl.Stop();
                _aniCtrl.Play("hit01", false);
            }
            else
            {
                // Here hit-ignore protects only players; unlike GotoHitState, there is no
                // skill-index case.
                if (_skillManager.IsHitIgnore() && IsPlayer())
                {
                    return;
                }
                if (_buffManager.IsExist(BuffType.SuperArmor))
                {
                    return;
                }
                hitState.enabled = false;
                SetState(hitState);
            }
        }
    }

    /// <summary>
    /// Hits every live monster within 2.5 of this unit with a damage multiplier of -1000; unlike
    /// HitRoutine, no agent radius is added.
    /// </summary>
    public void ExplodeHumanBomb()
    {
        float multiTargetRange = 2.5f;
        HitData hitData = new HitData();
        hitData.buffData = new BuffData();
        hitData.buffData2 = new BuffData();
        hitData.damageMul = -1000.0f;
        hitData.hitType = HitType.Weak;
        hitData.hitSound = null;
        hitData.isCritical = false;
        hitData.projectile = false;
        hitData.skillIndex = -1;
        hitData.force = 0.0f;
        hitData.multiTargetType = MultiTargetType.Player;
        hitData.multiTargetRange = multiTargetRange;
        hitData.ai = this;

        _aniCtrl.SendEffectSignal("humanBomb");

        AI[] aiList = LevelManager.instance.GetMonsterAIList();
        if (null == aiList)
        {
            return;
        }
        Vector3 pos = GetPosition();

        foreach (AI ai in aiList)
        {
            if (null == ai)
            {
                continue;
            }

            if (!ai.IsDead())
            {
                Vector3 diff = pos - ai.GetPosition();
                if (diff.sqrMagnitude <= multiTargetRange * multiTargetRange)
                {
                    ai.GotoHitState(GetRootGameObject(), hitData);
                }
            }
        }
    }
    /// <summary>
    /// When the level's power-up rate is 0 or less, clears the added dash speed and, in Survivor,
    /// restarts the speed ramp.
    /// </summary>
    public void OnBattle()
    {
        if(LevelManager.instance.GetPowerUpRate() <= 0)
        {
            data.addSpeed = 0;
            if(SharedData.GetGameMode() == GameMode.Survivor)
            {
                StopCoroutine("LastBattleTimerRoutine");
                StartCoroutine("LastBattleTimerRoutine");
            }
        }
    }
    /// <summary>
    /// Raises addSpeed by AddSpeed every AddSpeedInterval until dash plus added speed reaches
    /// MaxSpeed, clamping the last step. Example: dash 5, max 8 and step 1 → 1, 2, 3, then stop.
    /// </summary>
    IEnumerator LastBattleTimerRoutine()
    {
        while (true)
        {
            if(data.addSpeed + data.dashSpeed >= LevelBase.instance.MaxSpeed)
            {
                break;
            }
            yield return new WaitForSeconds(LevelBase.instance.AddSpeedInterval);
            data.addSpeed += LevelBase.instance.AddSpeed;
            if (data.addSpeed + data.dashSpeed > LevelBase.instance.MaxSpeed)
            {
                data.addSpeed = LevelBase.instance.MaxSpeed - data.dashSpeed;
            }
        }
    }
    /// <summary>
    /// True when an autoplay player in Normal, Hell or Survivor mode has no target.
    /// </summary>
    public bool isGotoNextAutoPoint()
    {
        return ((SharedData.GetGameMode() == GameMode.Normal || SharedData.GetGameMode() == GameMode.Hell || SharedData.GetGameMode() == GameMode.Survivor) && IsPlayer() && SharedData.autoPlay && _targetObject == null);
    }

    /// <summary>
    /// Stops the agent and clears its path only when the agent and this object are active and the
    /// agent is enabled.
    /// </summary>
    public void StopNavMeshAgent()
    {
        if (null == _navAgent)
        {
            return;
        }

        if (!_navAgent.gameObject.activeSelf || !gameObject.activeSelf)
        {
            return;
        }

        if (null != _navAgent && _navAgent.enabled)
        {
            _navAgent.Stop();
            _navAgent.ResetPath();

            //[WARNING] 강제 포지션 동기화
            Vector3 diff = GetPosition() - _navAgent.nextPosition;
            // Moving the agent by the gap makes its simulated position match the root transform.
            if (!diff.Equals(Vector3.zero))
            {
                _navAgent.Move(diff);
            }
        }
    }

    /// <summary>
    /// Walks toward a random point one walkSpeed away, at walk speed scaled by move_speed.
    /// </summary>
    public void GotoFright()
    {
        if (IsDead())
        {
            return;
        }

        if (!_aniCtrl.IsPlaying("walk"))
        {
            _aniCtrl.Play("walk", false); // default is walk ani
        }
        _navAgent.SetDestination(GetRootGameObject().transform.position + Quaternion.Euler(0, Random.Range(0, 360.0f), 0) * (Vector3.right) * data.walkSpeed);
        _navAgent.speed = data.walkSpeed * status.move_speed;
    }
    /// <summary>
    /// Reapplies the speed after move_speed or addSpeed changes, and does nothing unless dash or
    /// walk is playing.
    /// </summary>
    public void ResetSpeed()
    {
        if(_aniCtrl.IsPlaying("dash"))
        {
            // The dash speed is dashSpeed plus the accumulated addSpeed, times move_speed.
            _navAgent.speed = (data.dashSpeed + data.addSpeed) * status.move_speed;
        }
        else if(_aniCtrl.IsPlaying("walk"))
        {
            _navAgent.speed = data.walkSpeed * status.move_speed;
        }
    }
    /// <summary>
    /// Returns null outside PvP; callers in Update reach it only in PvP.
    /// </summary>
    public AI[] GetPvPTeamAIList()
    {
        if (SharedData.GetGameMode() != GameMode.PvP)
            return null;

        if (IsEnemy())
            return LevelManager.instance.GetEnemyAIList();
        else
            return LevelManager.instance.GetPvPAIList();
    }

    /// <summary>
    /// PvP index: 0–2 for this side, 3–5 for enemies, and -1 when not found or when no level
    /// exists.
    /// </summary>
    public int GetPVPPlayerIndex()
    {
        if (null == LevelManager.instance)
        {
            return -1;
        }

        if (!IsEnemy())
        {
            for (int i = 0; i < 3; i++)
            {
                if (this == LevelManager.instance.GetPvPAI(i))
                {
                    return i;
                }
            }
        }
        else
        {
            for (int i = 0; i < 3; i++)
            {
                if (this == LevelManager.instance.GetEnemyAI(i))
                {
                    return i + 3;
                }
            }
        }

        return -1;
    }

    public bool isImmune(BuffType buffType)
    {
        foreach (BuffType type in _immuneList)
        {
            if (type == buffType)
            {
                return true;
            }
        }
        return false;
    }
    public bool IsStatic()
    {
        return data.isStatic;
    }
    /// <summary>
    /// Maps each text kind to the short string that the HUD text shows; SIZE and any other value
    /// give an empty string.
    /// </summary>
    public string GetDamageFontString(DAMAGE_FONT type)
    {
        switch (type)
        {
            case AI.DAMAGE_FONT.CRITICAL:
                return "c";
            case AI.DAMAGE_FONT.EVASION:
                return "d";
            case AI.DAMAGE_FONT.MISS:
                return "b";
            case AI.DAMAGE_FONT.REFLECT:
                return "r";
            default:
                return string.Empty;
        }
    }
}
