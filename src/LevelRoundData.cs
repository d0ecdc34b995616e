/*
 * Reads per-level round definitions from JSON, then spawns each round's mobs and gimmicks and
 * reports whether the mobs that gate progress are dead. LoadJson appends one RoundData array per
 * level to roundDataList, which is indexed through LevelManager's currentLevel. CreateCache runs
 * after loading: it resets state, pre-creates inactive mobs and preloads round 0's immediate mobs.
 * StartMobRegen advances currentRound_, moves the preloaded mobs into the round list and starts
 * MobRegenRoutine, which enables play and calls RegenMob and RegenGimmick. RegenMob raises wait
 * counters for pending spawns, and each RegenRoutine lowers them, so the death checks stay false
 * until every pending spawn has resolved and every listed AI is dead.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// Reached as a single scene component through the static instance. Reset clears the caches, lookup
/// tables and round lists, but it does not touch accumulatedRound_, the wait counters or bRegenMob,
/// so these carry over from one CreateCache call to the next.
/// </summary>
public class LevelRoundData : MonoBehaviour
{
    /// <summary>
    /// Inactive, pre-created mob GameObjects keyed by mob id. CreateMob takes from the front of a
    /// list and removes the entry, so each cached object is handed out at most once.
    /// </summary>
    private MultiMap<int, GameObject> mobCache_;
    /// <summary>
    /// Respawn-tagged scene objects keyed by the string form of the number taken from each object's
    /// name. It is built lazily on the first lookup after Reset.
    /// </summary>
    private Dictionary<string, GameObject> regenTable_ = new Dictionary<string, GameObject>();
    /// <summary>
    /// Regen entries keyed by trigger number. They wait here until RegenTrigger starts their
    /// routines.
    /// </summary>
    private Dictionary<int, List<MobRegenData>> trigTable_ = new Dictionary<int, List<MobRegenData>>();
    private Dictionary<string, GameObject> gimmickTable_ = new Dictionary<string, GameObject>();
    /// <summary>
    /// Trigger number to state: -1 means armed and not yet fired, 0 means fired, and 1 means
    /// disabled after firing. RegenTrigger only moves -1 to 0, and DisableTrigger only moves 0 to
    /// 1.
    /// </summary>
    private Dictionary<int, int> trigStateTable_ = new Dictionary<int, int>();

    /// <summary>
    /// Total rounds from earlier levels, added in NextThemeRoutine. It is combined with
    /// currentRound_ for the round number shown and scored.
    /// </summary>
    private NMSGSV.CSecureVar<int> accumulatedRound_ = new NMSGSV.CSecureVar<int>(0); //不正値の暗号化

    /// <summary>
    /// Index into the current level's RoundData array. It is -1 before the first StartMobRegen, and
    /// it equals the array length once the final round has passed (IsFinalRound).
    /// </summary>
    private NMSGSV.CSecureVar<int> currentRound_ = new NMSGSV.CSecureVar<int>(-1); //不正値の暗号化

    /// <summary>
    /// Every AI the current round's checks look at: preloaded mobs, spawned mobs and anything
    /// registered through AddMob.
    /// </summary>
    private List<AI> roundMobList_;
    /// <summary>
    /// Round 0 mobs created by PreloadMobs during CreateCache. StartMobRegen moves them into
    /// roundMobList_.
    /// </summary>
    private List<AI> preloadedMobList_;
    /// <summary>
    /// Scratch list reused by GetMobGroupAIList. It is cleared on each call, and callers receive an
    /// array copy.
    /// </summary>
    private List<AI> roundMobGroupList;
    /// <summary>
    /// Mobs present or spawned this round. It starts at the preloaded count and goes up once per
    /// non-gift-box spawn in RegenRoutine.
    /// </summary>
    private int roundMobCount_;
    /// <summary>
    /// Number of gimmick entries of every type in the current round, not only meteors.
    /// </summary>
    private int roundMeteorCount_;
    /// <summary>
    /// Regen entry count for the round, set by StartMobRegen and lowered by one for each box entry
    /// in RegenMob. IsMobRegenEnded compares roundMobCount_ against it.
    /// </summary>
    private int roundMobTotalCount_;

    /// <summary>
    /// Spawns still pending per trigMaster number. The gate and switch dictionaries below do the
    /// same per gate and switch number, and waitKeyMonsterCount_ counts pending key mobs.
    /// </summary>
    private Dictionary<int, int> waitTrigMasterCount_ = new Dictionary<int, int>();
    private int waitKeyMonsterCount_;
    private Dictionary<int, int> waitGateKeeperCount_ = new Dictionary<int, int>();
    private Dictionary<int, int> waitSwitchKeeperCount_ = new Dictionary<int, int>();

    /// <summary>
    /// One RoundData array per loaded level, in load order. In Survivor mode LoadJson clears it
    /// first, so it holds only the latest level.
    /// </summary>
    private List<RoundData[]> roundDataList = new List<RoundData[]>();
    /// <summary>
    /// Set by RegenMob. Until then, every Is...Dead check returns false, so nothing counts as
    /// cleared before spawning has begun.
    /// </summary>
    private bool bRegenMob = false;

    /// <summary>
    /// Assigned in Awake and cleared in OnDestroy.
    /// </summary>
    public static LevelRoundData instance;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        // mobCache_ stays null if Reset never ran, that is, if CreateCache was never called.
        if (mobCache_ != null)
        {
            // Only objects still in the cache are destroyed here. Mobs already handed out by
            // CreateMob were removed from these lists.
            foreach (List<GameObject> list in mobCache_.Values)
            {
                foreach (GameObject gameObject in list)
                {
                    Destroy(gameObject);
                }
            }
        }
        instance = null;
    }

    /// <summary>
    /// Unity also sends a private Reset message to a component in the editor when it is added or
    /// reset, so this body can run there as well as from CreateCache.
    /// </summary>
    private void Reset()
    {
        if (mobCache_ == null)
        {
            mobCache_ = new MultiMap<int, GameObject>();
        }
        else
        {
            mobCache_.Clear();
        }

        roundMobList_ = new List<AI>();
        roundMobGroupList = new List<AI>();
        preloadedMobList_ = new List<AI>();
        regenTable_.Clear();
        trigTable_.Clear();
        trigStateTable_.Clear();
        gimmickTable_.Clear();
        // Set to -1 so that the increment in the next StartMobRegen lands on round 0.
        currentRound_.Set(-1);
        roundMobCount_ = 0;
        roundMobTotalCount_ = 0;

        GimmickManager.instance.Reset();
    }

    // LevelLoader.cs の Start() にてよばれる.
    public void CreateCache()
    {
        // 全ラウンドに渡って作る、必要な mob の list.
        Dictionary<int, int> roundsMobList = new Dictionary<int, int>();

        // 1ラウンドのみに使う、必要な mob の list.、
        Dictionary<int, int> oneRoundMobList = new Dictionary<int, int>();

        // Reset runs first so the cache, tables and lists are empty before they are refilled for
        // this level.
        Reset();

        // Each mob id is counted within one round, and the highest count across rounds is kept.
        // The cache therefore covers the busiest round rather than the sum. Example: if round A
        // has mob 3 twice and round B has mob 3 once and mob 5 three times, the cache gets two of
        // mob 3 and three of mob 5.
        foreach (RoundData stageRoundData in roundDataList[currentLevel])
        {
            foreach (MobRegenData regenData in stageRoundData.regenData)
            {
                if (!oneRoundMobList.ContainsKey(regenData.mob))
                {
                    // そのmobをロードしていなかったら
                    oneRoundMobList.Add(regenData.mob, 1);
                }
                else
                {
                    int count = oneRoundMobList[regenData.mob];
                    oneRoundMobList[regenData.mob] = count + 1;
                }
            }

            // Merges this round's counts into the running per-id maximum.
            foreach (int mobId in oneRoundMobList.Keys)
            {
                int val = oneRoundMobList[mobId];
                if (!roundsMobList.ContainsKey(mobId))
                {
                    roundsMobList.Add(mobId, val);
                }
                else if (val > roundsMobList[mobId])
                {
                    roundsMobList[mobId] = val;
                }
            }
            // Cleared so the next round is counted on its own.
            oneRoundMobList.Clear();
        }

        // Cached mobs are created at StartPoint and deactivated. CreateMob moves them to their
        // real regen point later.
        GameObject regenPoint = GameObject.Find("StartPoint");
        foreach (int mobId in roundsMobList.Keys)
        {
            int maxCount = roundsMobList[mobId];
            // Gift box ids never enter the cache. RegenRoutine creates gift boxes through
            // CreateBox instead.
            for (int i = 0; i < maxCount; i++)
            {
                //GiftBoxだけはCacheしない
                if (CharacterDataManager.IsGiftBox(mobId))
                    continue;

                // Created at level 1. When CreateMob hands out a cached mob, it calls ai.Reset
                // with the regen entry's level.
                GameObject gameObject = LevelLoader.instance.CreateMob(mobId, 1, regenPoint);
                gameObject.SetActive(false);

                mobCache_.Add(mobId, gameObject);
            }
        }

        // Save preloading mobs to load.
        PreloadMobs();
    }

    /// <summary>
    /// Returns a mob for one regen entry. If the id has no cache list, a new mob is created with no
    /// grounding or nav-agent step. If the list exists but is empty, a fresh mob is created, then a
    /// box is dropped to the ground and any non-static AI gets a NavMeshAgent. If a spare exists,
    /// it is reactivated, moved, grounded or given an agent the same way, and its AI is reset.
    /// </summary>
    private GameObject CreateMob(   MobRegenData regenData,
                                    GameObject regenPoint)
    {
        GameObject newOne;
        if (!mobCache_.ContainsKey(regenData.mob))
        {
            newOne = LevelLoader.instance.CreateMob(   regenData.mob,
                                                regenData.level,
                                                regenPoint);
        }
        else
        {
            List<GameObject> mobList = mobCache_[regenData.mob];
            if (mobList.Count == 0)
            {
                newOne = LevelLoader.instance.CreateMob(   regenData.mob,
                                                regenData.level,
                                                regenPoint);
                if (CharacterDataManager.IsBox(regenData.mob))
                {
                    var position = regenPoint.transform.position;
                    // The ray starts at height 100 above the regen point and casts down with layer
                    // mask 512. The box is placed at the first hit.
                    position.y = 100.0f;
                    RaycastHit hit;
                    if (Physics.Raycast(position, Vector3.down, out hit, Mathf.Infinity, 512))
                    {
                        newOne.transform.position = hit.point;
                    }
                    // Records the ground height that was hit for LevelManager. This is done only
                    // on this fresh-box path.
                    LevelManager.instance.terrainY_ = hit.point.y;
                }
                else
                {
                    // あるPrefabに、AI が組み込まれていたら、そこにAIの挙動を
                    // 任せるために、その他の参照と同様に AttachNavMeshAgent まで飛ばす。
                    AI ai = newOne.GetComponentInChildren<AI>();
                    if(ai != null && ! ai.IsStatic())
                    {
                        LevelLoader.AttachNavMeshAgent(newOne);
                    }
                }
            }
            else
            {
                // Use cache if there is a spare thing.
                newOne = mobList[0];
                // The cached object was left inactive by CreateCache, so it is activated before it
                // is positioned at the regen point.
                newOne.SetActive(true);
                newOne.transform.position = regenPoint.transform.position;
                newOne.transform.rotation = regenPoint.transform.rotation;
                // The instance is removed from the cache list so it is never handed out twice and
                // is no longer destroyed by OnDestroy.
                mobList.RemoveAt(0);

                if (CharacterDataManager.IsBox(regenData.mob))
                {
                    var position = regenPoint.transform.position;
                    position.y = 100.0f;
                    RaycastHit hit;
                    if (Physics.Raycast(position, Vector3.down, out hit, Mathf.Infinity, 512))
                    {
                        newOne.transform.position = hit.point;
                    }
                }
                else
                {
                    // 同様。まだ、AIが必要なPrefabの可能性がある。(nav mesh 設定)
                    AI ai = newOne.GetComponentInChildren<AI>();
                    if(ai != null && ! ai.IsStatic())
                    {
                        LevelLoader.AttachNavMeshAgent(newOne);
                    }
                }

                // Cached mobs carry the level-1 stats from CreateCache. This reset applies the
                // entry's level and bonus as a Monster.
                if (!CharacterDataManager.IsGiftBox(regenData.mob))
                {
                    AI ai = newOne.GetComponentInChildren<AI>();
                    ai.Reset(regenData.level, CharacterType.Monster, regenData.bonus);
                }
            }
        }
        return newOne;
    }

    /// <summary>
    /// データバフ箱
    /// </summary>
    /// <param name="regenPoint">Regen point.</param>
    public GameObject CreateBox(GameObject regenPoint)
    {
        // Gift boxes bypass the mob cache and are created directly by LevelLoader.
        return LevelLoader.instance.CreateBox(regenPoint);
    }

    /// <summary>
    /// Adds the AI to the death checks without changing roundMobCount_.
    /// </summary>
    public void AddMob(AI ai)
    {
        roundMobList_.Add(ai);
    }

    /// <summary>
    /// Removes the AI from the round list by reference if it is present, has LevelManager rebuild
    /// its own AI list, then destroys the root object. The object is destroyed even if the AI was
    /// not in the list.
    /// </summary>
    public void DestroyMob(AI ai)
    {
        int index = roundMobList_.FindIndex((AI v) => ai == v);
        if (index >= 0)
        {
            roundMobList_.RemoveAt(index);
        }
        LevelManager.instance.resetMobAIList();
        Destroy(ai.GetRootGameObject());
    }

    /// <summary>
    /// Creates round 0's entries that have neither a delay nor a trigger. These are exactly the
    /// entries RegenMob skips in round 0, so those mobs already exist before the round starts. Gift
    /// boxes are excluded here.
    /// </summary>
    private void PreloadMobs()
    {
        foreach (MobRegenData regenData in roundDataList[currentLevel][0].regenData)
        {
            if (regenData.regenDelay == null || regenData.regenDelay.Length == 0)
            {
                if (regenData.trigger == -1)
                {
                    //GiftBox だけは CreateMob 拒否。
                    if (CharacterDataManager.IsGiftBox(regenData.mob))
                        continue;

                    // One alternative patrol list is picked at random. Its first number is the
                    // spawn point, and the whole list becomes the AI's patrol route.
                    int[] patrolPoints = GetPatrolPoints(regenData.regenPoint);
                    GameObject regenPoint = GetRegenPoint(patrolPoints[0]);

                    GameObject newMob = CreateMob(regenData, regenPoint);
                    AI ai = newMob.GetComponentInChildren<AI>();
                    ai.data.level = regenData.level;
                    ai.data.firstAttack = regenData.firstAttack;
                    ai.data.sight = regenData.sight;
                    ai.data.mobGroup = regenData.mobGroup;
                    ai.data.isKeyMob = regenData.isKeyMob;
                    ai.data.bossType = regenData.bossType;
                    ai.data.coin = regenData.coin;
                    ai.data.bonus = regenData.bonus;
                    // Scale is multiplied rather than assigned, so the prefab's own scale is kept
                    // as the base.
                    ai.data.scale *= regenData.scale;
                    ai.data.patrolDist = regenData.patrolDist;
                    ai.data.patrolInterval = regenData.patrolInterval;
                    ai.data.patrolPoints = patrolPoints;
                    ai.data.gateNo = regenData.gateNo;
                    ai.data.switchNo = regenData.switchNo;
                    ai.data.trigMaster = regenData.trigMaster;
                    ai.data.hideHP = regenData.hideHP;

                    preloadedMobList_.Add(ai);
                }
            }
        }
    }

    // For regen with delay.

    private IEnumerator RegenRoutine(MobRegenData regenData)
    {
        if (regenData.regenDelay != null &&
            regenData.regenDelay.Length != 0)
        {
            yield return new WaitForSeconds(CommonUtil.GetRandomValue(regenData.regenDelay));
        }

        // Waits one more frame after any delay before the trigger state and update flag are
        // checked.
        yield return null;
        // 活性化されたトラップであっても、発動されない場合は必要ない
        MobRegenData mobregenData = regenData;
        // A triggered entry whose trigger is no longer in the fired state (0), for example after
        // DisableTrigger set it to 1, is dropped. Its counters are still released so the death
        // checks are not left waiting.
        if( mobregenData.trigger != -1 &&
            trigStateTable_.ContainsKey(mobregenData.trigger) &&
            trigStateTable_[mobregenData.trigger] != 0)
        {
            ReleaseWaitCounts(regenData);
            yield break;
        }

        // Spawns are dropped while updates are disabled. In that case the wait counters are still
        // decremented.
        if (LevelManager.instance.IsUpdateEnabled())
        {
            int[] patrolPoints = GetPatrolPoints(regenData.regenPoint);
            GameObject regenPoint = GetRegenPoint(patrolPoints[0]);

            // Gift boxes are neither added to roundMobList_ nor counted in roundMobCount_.
            if (CharacterDataManager.IsGiftBox(regenData.mob))
            {
                CreateBox(regenPoint);
            }
            else
            {
                GameObject newMob = CreateMob(regenData, regenPoint);
                AI ai = newMob.GetComponentInChildren<AI>();
               
                ai.data.level = regenData.level;
                ai.data.firstAttack = regenData.firstAttack;
                ai.data.sight = regenData.sight;
                ai.data.mobGroup = regenData.mobGroup;
                ai.data.isKeyMob = regenData.isKeyMob;
                ai.data.bossType = regenData.bossType;
                ai.data.coin = regenData.coin;
                ai.data.bonus = regenData.bonus;
                ai.data.scale *= regenData.scale;
                ai.data.patrolDist = regenData.patrolDist;
                ai.data.patrolInterval = regenData.patrolInterval;
                ai.data.patrolPoints = patrolPoints;
                ai.data.gateNo = regenData.gateNo;
                ai.data.switchNo = regenData.switchNo;
                ai.data.trigMaster = regenData.trigMaster;
                ai.data.hideHP = regenData.hideHP;
               
                // Keep mob ref and increase counter.
                roundMobList_.Add(ai);
                roundMobCount_++;
            }

            // Released after the AI is in roundMobList_. From then on the death checks look at the
            // live AI instead of the pending count.
            ReleaseWaitCounts(regenData);

            // A spawn effect component is added to the regen point on first use and reused after
            // that. Its prefab comes from LevelBase.
            CustomEffectComponent effect = regenPoint.GetComponentInChildren<CustomEffectComponent>();
            if (null == effect)
            {
                effect = regenPoint.AddComponent<CustomEffectComponent>();
                effect.prefab = LevelBase.instance.regenEffectPrefab;
            }
            if (null != effect)
            {
                effect.Play();
            }
        }
        else
        {
            ReleaseWaitCounts(regenData);
        }
    }

    // Each decrement matches an increment made in RegenMob. A count reaches zero once every pending
    // spawn of that kind has appeared or been dropped.
    private void ReleaseWaitCounts(MobRegenData regenData)
    {
        if (regenData.trigMaster != -1)
        {
            waitTrigMasterCount_[regenData.trigMaster]--;
        }
        if (regenData.isKeyMob)
        {
            waitKeyMonsterCount_--;
        }
        if (regenData.gateNo != -1)
        {
            waitGateKeeperCount_[regenData.gateNo]--;
        }
        if (regenData.switchNo != -1)
        {
            waitSwitchKeeperCount_[regenData.switchNo]--;
        }
    }

    /// <summary>
    /// The lookup table is built on the first call. A Respawn-tagged object whose name yields 12 is
    /// stored under "12", and a later object yielding the same number overwrites an earlier one.
    /// Returns null for a number with no matching object.
    /// </summary>
    public GameObject GetRegenPoint(int regenPoint)
    {
        if (regenTable_.Count == 0 )
        {
            GameObject[] regenPoints = GameObject.FindGameObjectsWithTag("Respawn");
            for (int i = 0; i < regenPoints.Length; i++)
            {
                int tmpStr = CommonUtil.GetNumberFromString(regenPoints[i].name);
                regenTable_[tmpStr.ToString()] = regenPoints[i];
            }
        }

        if (regenTable_.ContainsKey(regenPoint.ToString()))
        {
            return regenTable_[regenPoint.ToString()];
        }

        return null;
    }

    private GameObject GetRegenPoint(List<int> regenPoints)
    {
        int index = UnityEngine.Random.Range(0, regenPoints.Count);
        return GetRegenPoint(regenPoints[index]);
    }

    /// <summary>
    /// Picks one alternative list at random and uses its first number as the point.
    /// </summary>
    private GameObject GetRegenPoint(List<List<int>> regenPoints)
    {
        int index = UnityEngine.Random.Range(0, regenPoints.Count);
        return GetRegenPoint(regenPoints[index][0]);
    }

    /// <summary>
    /// The point data is a list of alternative lists. For example, "3-7-9,5" was parsed into
    /// [[3,7,9],[5]], and this returns one of the two as an array.
    /// </summary>
    private int[] GetPatrolPoints(List<List<int>> regenPointArrs)
    {
        int index = UnityEngine.Random.Range(0, regenPointArrs.Count);
        return regenPointArrs[index].ToArray();
    }

    /// <summary>
    /// ギミック生成ポイント
    /// </summary>
    /// <returns>The gimmick point.</returns>
    /// <param name="gimmickPoint">Gimmick point.</param>
    public GameObject GetGimmickPoint(int gimmickPoint)
    {
        if( gimmickTable_.Count == 0 )
        {
            GameObject[] gimmickPoints = GameObject.FindGameObjectsWithTag("Gimmick");
            for(int i = 0; i < gimmickPoints.Length; i++ )
            {
                int tmpStr = CommonUtil.GetNumberFromString( gimmickPoints[i].name );
                gimmickTable_[tmpStr.ToString()] = gimmickPoints[i];
            }
        }

        if( gimmickTable_.ContainsKey( gimmickPoint.ToString()))
        {
            return gimmickTable_[gimmickPoint.ToString()];
        }

        return null;
    }

    public GameObject GetGimmickPoint(List<int> gimmickPoints)
    {
        // Map定義ファイルのVer.9以前対応
        //
        if (gimmickPoints == null ||
            gimmickPoints.Count == 0 )
        {
            // 固定座標から生成
            return null;
        }

        // ランダム生成
        int index = UnityEngine.Random.Range(0, gimmickPoints.Count);
        // One of the listed gimmick points is chosen at random on each call.
        return GetGimmickPoint(gimmickPoints[index]);
    }

    /// <summary>
    /// Returns a copy, so callers can iterate it while the list changes.
    /// </summary>
    public AI[] GetMobAIList()
    {
        return roundMobList_.ToArray();
    }

    public void ClearMobAIList()
    {
        roundMobList_.Clear();
    }

    /// <summary>
    /// A group of -1 means no group and yields an empty array. Otherwise the array holds every
    /// round AI whose mobGroup matches.
    /// </summary>
    public AI[] GetMobGroupAIList(int mobGroup)
    {
        roundMobGroupList.Clear();
        if (mobGroup != -1)
        {
            foreach (AI ai in roundMobList_)
            {
                if (ai.data.mobGroup == mobGroup)
                {
                    roundMobGroupList.Add(ai);
                }
            }
        }
        return roundMobGroupList.ToArray();
    }

    /// <summary>
    /// With more than one round in the level, the round panel is shown with accumulatedRound_ +
    /// currentRound_ + 1; for example, accumulated 5 and current 0 shows 6. Every round after the
    /// first adds a 1 s pause. A single-round level 0 shows the start panel instead.
    /// </summary>
    private IEnumerator MobRegenRoutine()
    {
        // Show round UI text and wait.
        if (GetTotalRound() > 1)
        {
            yield return new WaitForSeconds(0.5f);
            LevelUIManager.instance.ShowRoundPanel(accumulatedRound_.Get() + currentRound_.Get() + 1);
            if (currentRound_.Get() != 0)
            {
                yield return new WaitForSeconds(1.0f);
            }
            LevelScoreData.instance.OnStartRound();
        }
        else if (currentLevel == 0)
        {
            // One round theme in first level.
            yield return new WaitForSeconds(0.5f);
            LevelUIManager.instance.ShowStartPanel();
            yield return new WaitForSeconds(1.5f);
        }

        LevelManager.instance.SetControlEnabled(true);
        // Update is enabled before RegenMob, because RegenRoutine drops spawns while update is
        // disabled.
        LevelManager.instance.SetUpdateEnabled(true);

        RegenMob();
        RegenGimmick();
    }

    /// <summary>
    /// Sorts the current round's entries. Round 0 immediate untriggered entries are skipped, since
    /// PreloadMobs already made them. Every other entry raises its wait counters. Triggered entries
    /// are filed in trigTable_, and untriggered delayed entries (or entries in later rounds) get a
    /// RegenRoutine.
    /// </summary>
    public void RegenMob()
    {
        foreach (MobRegenData regenData in roundDataList[currentLevel][currentRound_.Get()].regenData)
        {
            if (CharacterDataManager.IsBox(regenData.mob))
            {
                // Boxes are taken out of the total that IsMobRegenEnded compares against.
                roundMobTotalCount_--;
            }
            // Skipped because PreloadMobs created these and StartMobRegen already counted them in
            // roundMobCount_. Raising their counters here would leave them pending forever.
            if ((regenData.trigger == -1) && (currentRound_.Get() == 0) && (regenData.regenDelay == null || regenData.regenDelay.Length == 0))
            {
                continue;
            }
            else
            {
                // ゲームオーバー条件リストを作る。ラウンド値のプログラム
                if (regenData.trigMaster != -1)
                {
                    // The key is created at 0 so the increment, and the later decrement in
                    // ReleaseWaitCounts, have an entry to work on.
                    if (!waitTrigMasterCount_.ContainsKey(regenData.trigMaster))
                    {
                        waitTrigMasterCount_.Add(regenData.trigMaster, 0);
                    }
                    waitTrigMasterCount_[regenData.trigMaster]++;
                }

                // ゲームクリア条件リストを作る。ラウンド値のプログラム
                if(regenData.isKeyMob)
                {
                    waitKeyMonsterCount_++;
                }

                // ゲート
                if(regenData.gateNo != -1 )
                {
                    if(!waitGateKeeperCount_.ContainsKey(regenData.gateNo))
                    {
                        waitGateKeeperCount_.Add(regenData.gateNo, 0);
                    }
                    waitGateKeeperCount_[regenData.gateNo]++;
                }

                // スイッチ
                if(regenData.switchNo != -1 )
                {
                    if(!waitSwitchKeeperCount_.ContainsKey(regenData.switchNo))
                    {
                        waitSwitchKeeperCount_.Add(regenData.switchNo, 0);
                    }
                    waitSwitchKeeperCount_[regenData.switchNo]++;
                }
            }

            // トリガーが設定されていたら、発動まで待機させるためにそのリストを作る
            if (regenData.trigger != -1)
            {
                List<MobRegenData> mobList;
                // Entries for the same trigger number accumulate in one list, including entries
                // from earlier rounds, since only Reset clears trigTable_.
                if (trigTable_.ContainsKey(regenData.trigger))
                {
                    mobList = trigTable_[regenData.trigger];
                }
                else
                {
                    mobList= new List<MobRegenData>();
                }
                mobList.Add(regenData);
                trigTable_[regenData.trigger] = mobList;

                // An existing state is kept, so a trigger number that has already fired (0) or
                // been disabled (1) is not re-armed here.
                if (!trigStateTable_.ContainsKey(regenData.trigger))
                {
                    trigStateTable_.Add(regenData.trigger, -1);
                }
            }
            else
            {
                if ((currentRound_.Get() == 0) && (regenData.regenDelay == null || regenData.regenDelay.Length == 0))
                {
                    // nothing to do
                }
                else
                {
                    // Started by name so that StopCoroutine("RegenRoutine") in StartMobRegen can
                    // stop these routines.
                    StartCoroutine("RegenRoutine", regenData);
                }
            }
        }
        // From here on, the Is...Dead checks can return true.
        bRegenMob = true;
    }

    /// <summary>
    /// Fires a trigger once. Unknown triggers, and triggers not in the armed state -1, are ignored.
    /// Example: trigger 2 with three entries starts three routines, and a second call does nothing
    /// because the state is already 0.
    /// </summary>
    public void RegenTrigger(int trigNo)
    {
        if(!trigTable_.ContainsKey(trigNo))
        {
           return;
        }

        if(!trigStateTable_.ContainsKey(trigNo))
        {
            return;
        }

        if(trigStateTable_[trigNo] != -1)
        {
            return;
        }

        List<MobRegenData> regenList = trigTable_[trigNo];
        // Marked as fired before the routines start, so each RegenRoutine sees state 0 and spawns
        // unless it is disabled in the meantime.
        trigStateTable_[trigNo] = 0;

        foreach (MobRegenData regenData in regenList)
        {
            StartCoroutine("RegenRoutine", regenData);
        }
    }

    /// <summary>
    /// 無効化したトリガーは発動できなくする
    /// </summary>
    /// <param name="trigNo">Trig no.</param>
    public void DisableTrigger(int trigNo)
    {
        if(!trigTable_.ContainsKey(trigNo))
        {
            return;
        }

        if(!trigStateTable_.ContainsKey(trigNo))
        {
            return;
        }

        if(trigStateTable_[trigNo] != 0)
        {
            return;
        }
        
        trigStateTable_[trigNo] = 1;
    }

    /// <summary>
    /// Hands every gimmick entry of the current round, looping or not, to GimmickManager.
    /// </summary>
    public void RegenGimmick()
    {
        if( roundDataList [currentLevel][currentRound_.Get()].gimmickData != null)
        {
            foreach( GimmickRegenData gimmickData in roundDataList[currentLevel][currentRound_.Get()].gimmickData)
            {
                GimmickManager.instance.AddGimmickList( gimmickData );
            }
        }
    }

    /// <summary>
    /// Like RegenGimmick, but passes only entries with isLoop false.
    /// </summary>
    public void RegenNonLoopGimmick()
    {
        if( roundDataList [currentLevel][currentRound_.Get()].gimmickData != null)
        {
            foreach( GimmickRegenData gimmickData in roundDataList[currentLevel][currentRound_.Get()].gimmickData)
            {
                if( gimmickData.isLoop == false )
                {
                    GimmickManager.instance.AddGimmickList(gimmickData);
                }
            }
        }
    }

    /// <summary>
    /// The round index is increased before the final-round check. After the last round,
    /// currentRound_ equals the round count and nothing starts.
    /// </summary>
    public void StartMobRegen()
    {
        // Count round up.
        currentRound_.Set(currentRound_.Get() + 1);
        if (IsFinalRound())
        {
            return;
        }

        roundMobTotalCount_ = roundDataList[currentLevel][currentRound_.Get()].regenData.Length;
        // Reads gimmickData.Length. LoadJsonRound always fills gimmickData with an array.
        roundMeteorCount_ = roundDataList[currentLevel][currentRound_.Get()].gimmickData.Length;
        // A round with no regen entries returns here without starting MobRegenRoutine, so control
        // and update are not enabled by this call.
        if (roundMobTotalCount_ == 0)
        {
            return;
        }

        // Set mob life cycle controllings.
        roundMobList_.Clear();
        // Preloaded mobs become part of this round, and roundMobCount_ starts at their number.
        roundMobList_.AddRange( preloadedMobList_);
        preloadedMobList_.Clear();
        roundMobCount_ = roundMobList_.Count;

        // Start routine.
        StopCoroutine("RegenRoutine");
        StartCoroutine("MobRegenRoutine");
    }

    public void NextTheme()
    {
        NextThemeRoutine();
    }

    private void NextThemeRoutine()
    {
        // After the final StartMobRegen, currentRound_ equals the level's round count. Example: a
        // 5-round level adds 5 to accumulatedRound_.
        accumulatedRound_.Set(accumulatedRound_.Get() + currentRound_.Get());

        LevelManager.instance.NextLevel();
    }

    /// <summary>
    /// True once the spawned and preloaded count reaches the total left after box entries are
    /// removed.
    /// </summary>
    public bool IsMobRegenEnded()
    {
        return roundMobCount_ >= roundMobTotalCount_;
    }

    public int GetTotalMeteorCount()
    {
        return roundMeteorCount_;
    }

    public bool IsFirstRound()
    {
        // True only before the first StartMobRegen of the first level.
        return accumulatedRound_.Get() == 0 && currentRound_.Get() == -1;
    }

    public bool IsFinalRound()
    {
        return currentRound_.Get() >= roundDataList[currentLevel].Length;
    }

    public void SkipRound(int skipRound)
    {
        // Integer arithmetic. Example: from currentRound_ -1 with skipRound 7, the current round
        // becomes (−1+7+1)%5−1 = 1 and accumulatedRound_ becomes (7/5)*5 = 5. The next
        // StartMobRegen then moves to round 2, shown as 8.
        currentRound_.Set((currentRound_.Get() + skipRound + 1) % 5 - 1);
        accumulatedRound_.Set((((skipRound) / 5) * 5));
    }

    public int GetNonLoopGimmickCount()
    {
        return roundDataList[currentLevel][currentRound_.Get()].nonLoopGimmickCount;
    }

    /// <summary>
    /// False until RegenMob has run and no key-mob spawn is pending. Then true when every key-mob
    /// AI in the round list is dead. In Survivor mode, parsing marks every entry as a key mob by
    /// default.
    /// </summary>
    public bool IsAllKeyMonsterDead()
    {
        if( bRegenMob == false )
        {
            return false;
        }

        if (waitKeyMonsterCount_ > 0)
        {
            return false;
        }

        foreach (AI ai in roundMobList_)
        {
            if (ai.data.isKeyMob && !ai.IsDead())
            {
                return false;
            }
        }
        return true;
    }

    public bool IsAllGateKeeperDead(int gateNo)
    {
        if( bRegenMob == false )
        {
            return false;
        }

        // A gate with no counter entry has no pending spawns, so only the AI list decides the
        // result.
        if (waitGateKeeperCount_.ContainsKey(gateNo) &&
            waitGateKeeperCount_[gateNo] > 0)
        {
            return false;
        }

        foreach (AI ai in roundMobList_)
        {
            if (ai.data.gateNo == gateNo && !ai.IsDead())
            {
                return false;
            }
        }
        return true;
    }

    public bool IsAllSwitchKeeperDead(int switchNo)
    {
        if( bRegenMob == false )
        {
            return false;
        }

        if (waitSwitchKeeperCount_.ContainsKey(switchNo) &&
            waitSwitchKeeperCount_[switchNo] > 0)
        {
            return false;
        }

        foreach (AI ai in roundMobList_)
        {
            if (ai.data.switchNo == switchNo && !ai.IsDead())
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Does not look at any wait counter, so pending delayed or triggered spawns do not keep it
    /// false. Only the AI already in roundMobList_ count.
    /// </summary>
    public bool IsAllMonsterDead()
    {
        if( bRegenMob == false )
        {
            return false;
        }

        foreach (AI ai in roundMobList_)
        {
            if (!ai.IsDead())
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Same shape as the gate and switch checks, keyed by trigMaster number.
    /// </summary>
    public bool isAllTrigMasterDead(int trigNo)
    {
        if( bRegenMob == false )
        {
            return false;
        }

        if (waitTrigMasterCount_.ContainsKey(trigNo) &&
            waitTrigMasterCount_[trigNo] > 0)
        {
            return false;
        }

        foreach (AI ai in roundMobList_)
        {
            if (ai.data.trigMaster == trigNo && !ai.IsDead())
            {
                return false;
            }
        }
        return true;
    }

    public int GetCurrentRound()
    {
        // The min keeps the value within the level after the final round. Example: accumulated 5
        // in a 5-round level gives 8 at currentRound_ 2, and 10 (not 11) at currentRound_ 5.
        return accumulatedRound_.Get() + Mathf.Min(currentRound_.Get() + 1, roundDataList[currentLevel].Length);
    }

    public double GetMeteorDamageRate()
    {
        int currentRound = GetCurrentRound();

        // 10 + 20 * 10ラウンド毎  + 5 * 3ラウンド毎

        double rate = 10 +
                      20 * (currentRound / 10) +
                      5  * ((currentRound % 10 - 1) / 3);
        return rate;
    }

    public int GetTotalRound()
    {
        return roundDataList[currentLevel].Length;
    }

    public int GetTotalMap()
    {
        // Number of level arrays loaded so far.
        return roundDataList.Count;
    }

    /// <summary>
    /// Null in Survivor mode or before the first round. Otherwise, a copy of the gate numbers that
    /// parsing collected from "keeper" values.
    /// </summary>
    public int[] GetGates()
    {
        if (SharedData.GetGameMode() == GameMode.Survivor)
        {
            return null;
        }

        if (currentRound_.Get() == -1)
        {
            return null;
        }

        return roundDataList[currentLevel][currentRound_.Get()].gates.ToArray();
    }

    public int[] GetSwitchs()
    {
        if (SharedData.GetGameMode() == GameMode.Survivor)
        {
            return null;
        }

        if (currentRound_.Get() == -1)
        {
            return null;
        }

        return roundDataList[currentLevel][currentRound_.Get()].switchs.ToArray();
    }

    /// <summary>
    /// Every roundDataList index in this class goes through this property, so the level choice is
    /// owned by LevelManager.
    /// </summary>
    public int currentLevel
    {
        get
        {
            return LevelManager.instance.currentLevel;
        }
    }

    /// <summary>
    /// Parses the token stream after a "round" property into one RoundData. nest tracks array depth
    /// and ends the parse when the outer array closes. A section name such as "mobs" or "meteors"
    /// sets mode to 1 and chooses the gimmick type and loop flag. Objects at that depth become
    /// entries of that kind. Closing an object above entry depth ends one alternative mob list, and
    /// one alternative is chosen at random at the end.
    /// </summary>
    private RoundData LoadJsonRound(JsonReader reader)
    {
        RoundData roundData = new RoundData();
        roundData.gates = new List<int>();
        roundData.switchs = new List<int>();

        List<List<MobRegenData>> mobRegenDatasList = new List<List<MobRegenData>>();
        List<MobRegenData> mobRegenDataList = new List<MobRegenData>();
        List<GimmickRegenData> gimmickRegenDataList = new List<GimmickRegenData>();

        int nest = 0;
        int regenDataNest = 0;
        int mode = 0;
        GimmickType gimmickType = GimmickType.None;
        bool isLoop = false;
        int nonLoopGimmickCount = 0;

        MobRegenData mobRegenData = null;
        GimmickRegenData gimmickRegenData = null;

        while (reader.Read())
        {
            if ("ArrayStart" == reader.Token.ToString())
            {
                nest++;
            }
            else if ("ArrayEnd" == reader.Token.ToString())
            {
                nest--;
                if (nest == 0)
                {
                    break;
                }
            }
            else if ("ObjectStart" == reader.Token.ToString())
            {
                // Compares before incrementing. With mode 1, an entry's ObjectStart sees 1 and
                // leaves 2, and its ObjectEnd decrements back to 1 and matches.
                if (mode == regenDataNest++)
                {
                    if (gimmickType == GimmickType.None)
                    {
                        mobRegenData = new MobRegenData();
                        // Survivor defaults. A later "firstattack" or "keymob" property in the
                        // same object still overrides them.
                        if (SharedData.GetGameMode() == GameMode.Survivor)
                        {
                            mobRegenData.firstAttack = true;
                            mobRegenData.isKeyMob = true;
                        }
                    }
                    else
                    {
                        gimmickRegenData = new GimmickRegenData();
                        // Counted when the object opens, so it equals the number of non-looping
                        // gimmick entries in the round.
                        if (isLoop == false)
                        {
                            nonLoopGimmickCount++;
                        }
                    }
                }
            }
            else if ("ObjectEnd" == reader.Token.ToString())
            {
                if (mode == (regenDataNest = regenDataNest - 1))
                {
                    if (gimmickType == GimmickType.None)
                    {
                        mobRegenDataList.Add(mobRegenData);
                    }
                    else
                    {
                        gimmickRegenDataList.Add(gimmickRegenData);
                    }
                }
                else
                {
                    // Closing an object above entry depth finishes the current mob list as one
                    // alternative, if it holds anything.
                    if (mobRegenDataList.Count > 0)
                    {
                        mobRegenDatasList.Add(mobRegenDataList);
                        mobRegenDataList = new List<MobRegenData>();
                    }
                }
            }
            else if ("PropertyName" == reader.Token.ToString())
            {
                // Map
                if (JsonUtil.IsPropertyName(reader, "mobs"))
                {
                    // A new "mobs" section also closes off the previous list as its own
                    // alternative.
                    if (mobRegenDataList.Count > 0)
                    {
                        mobRegenDatasList.Add(mobRegenDataList);
                        mobRegenDataList = new List<MobRegenData>();
                    }
                    mode = 1;
                    gimmickType = GimmickType.None;
                }
                else if (JsonUtil.IsPropertyName(reader, "meteors"))
                {
                    mode = 1;
                    gimmickType = GimmickType.Meteor;
                    isLoop = false;
                }
                else if (JsonUtil.IsPropertyName(reader, "meteors_loop"))
                {
                    mode = 1;
                    gimmickType = GimmickType.Meteor;
                    isLoop = true;
                }
                else if (JsonUtil.IsPropertyName(reader, "slow"))
                {
                    mode = 1;
                    gimmickType = GimmickType.Slow;
                    isLoop = false;
                }
                else if (JsonUtil.IsPropertyName(reader, "poison"))
                {
                    mode = 1;
                    gimmickType = GimmickType.Poison;
                    isLoop = false;
                }
                else if (JsonUtil.IsPropertyName(reader, "flame"))
                {
                    mode = 1;
                    gimmickType = GimmickType.Flame;
                    isLoop = false;
                }
                else if (JsonUtil.IsPropertyName(reader, "flame_loop"))
                {
                    mode = 1;
                    gimmickType = GimmickType.Flame;
                    isLoop = true;
                }
                else if (JsonUtil.IsPropertyName(reader, "waterspout"))
                {
                    mode = 1;
                    gimmickType = GimmickType.Waterspout;
                    isLoop = false;
                }
                else if (JsonUtil.IsPropertyName(reader, "waterspout_loop"))
                {
                    mode = 1;
                    gimmickType = GimmickType.Waterspout;
                    isLoop = true;
                }
                else if (JsonUtil.IsPropertyName(reader, "giftbox"))
                {
                    mode = 1;
                    gimmickType = GimmickType.GiftBox;
                    isLoop = false;
                }
                else if (JsonUtil.IsPropertyName(reader, "giftbox_loop"))
                {
                    mode = 1;
                    gimmickType = GimmickType.GiftBox;
                    isLoop = true;
                }
                else if (gimmickType == GimmickType.None)
                {
                    // Regen data
                    if (JsonUtil.IsPropertyName(reader, "point"))
                    {
                        // Comma-separated alternatives, each a dash-separated list. For example,
                        // "3-7-9,5" becomes [[3,7,9],[5]].
                        string[] points = JsonUtil.GetValue(reader).Split(new[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
                        List<List<int>> regenPoints = new List<List<int>>();
                        foreach (string point in points)
                        {
                            string[] regions = point.Split(new[] { "-" }, System.StringSplitOptions.RemoveEmptyEntries);
                            List<int> regenRegions = new List<int>();
                            foreach (string region in regions)
                            {
                                regenRegions.Add(System.Convert.ToInt32(region));
                            }
                            regenPoints.Add(regenRegions);
                        }
                        mobRegenData.regenPoint = regenPoints;
                    }
                    else if (JsonUtil.IsPropertyName(reader, "mob"))
                    {
                        List<int> mobList = CommonUtil.ParseStrToIntList(",", JsonUtil.GetValue(reader));
                        // One id is chosen at random from the comma list at load time, so it stays
                        // fixed for this loaded level.
                        mobRegenData.mob = CommonUtil.GetRandomValue(mobList);
                    }
                    else if (JsonUtil.IsPropertyName(reader, "level"))
                    {
                        mobRegenData.level = JsonUtil.GetValueInt(reader);
                    }
                    else if (JsonUtil.IsPropertyName(reader, "delay"))
                    {
                        // A dash-separated value such as "1-3" becomes a float array, later passed
                        // to CommonUtil.GetRandomValue for the wait.
                        mobRegenData.regenDelay = CommonUtil.ParseStrToFloatArray("-", JsonUtil.GetValue(reader));
                    }
                    else if (JsonUtil.IsPropertyName(reader, "boss"))
                    {
                        mobRegenData.bossType = JsonUtil.GetValueInt(reader);
                    }
                    else if (JsonUtil.IsPropertyName(reader, "keymob"))
                    {
                        mobRegenData.isKeyMob = JsonUtil.GetValueBoolean(reader);
                    }
                    else if (JsonUtil.IsPropertyName(reader, "group"))
                    {
                        mobRegenData.mobGroup = JsonUtil.GetValueInt(reader);
                    }
                    else if (JsonUtil.IsPropertyName(reader, "firstattack"))
                    {
                        mobRegenData.firstAttack = JsonUtil.GetValueBoolean(reader);
                    }
                    else if (JsonUtil.IsPropertyName(reader, "sight"))
                    {
                        mobRegenData.sight = JsonUtil.GetValueFloat(reader);
                    }
                    else if (JsonUtil.IsPropertyName(reader, "coin"))
                    {
                        mobRegenData.coin = JsonUtil.GetValueInt(reader);
                    }
                    else if (JsonUtil.IsPropertyName(reader, "bonus"))
                    {
                        mobRegenData.bonus = JsonUtil.GetValueInt(reader);
                    }
                    else if (JsonUtil.IsPropertyName(reader, "scale"))
                    {
                        mobRegenData.scale = JsonUtil.GetValueFloat(reader);
                    }
                    else if (JsonUtil.IsPropertyName(reader, "trigger"))
                    {
                        mobRegenData.trigger = JsonUtil.GetValueInt(reader);
                    }
                    else if (JsonUtil.IsPropertyName(reader, "patroltime"))
                    {
                        mobRegenData.patrolInterval = CommonUtil.ParseStrToFloatArray("-", JsonUtil.GetValue(reader));
                    }
                    else if (JsonUtil.IsPropertyName(reader, "patroldist"))
                    {
                        mobRegenData.patrolDist = JsonUtil.GetValueFloat(reader);
                    }
                    else if (JsonUtil.IsPropertyName(reader, "keeper"))
                    {
                        // Also records the gate in the round's gate list, keeping each number
                        // once. GetGates returns that list.
                        mobRegenData.gateNo = JsonUtil.GetValueInt(reader);
                        if (!roundData.gates.Contains(mobRegenData.gateNo))
                        {
                            roundData.gates.Add(mobRegenData.gateNo);
                        }
                    }
                    else if (JsonUtil.IsPropertyName(reader, "switch"))
                    {
                        mobRegenData.switchNo = JsonUtil.GetValueInt(reader);
                        if (!roundData.switchs.Contains(mobRegenData.switchNo))
                        {
                            roundData.switchs.Add(mobRegenData.switchNo);
                        }
                    }
                    else if (JsonUtil.IsPropertyName(reader, "trigmaster"))
                    {
                        mobRegenData.trigMaster = JsonUtil.GetValueInt(reader);
                    }
                    else if (JsonUtil.IsPropertyName(reader, "hidehp"))
                    {
                        mobRegenData.hideHP = JsonUtil.GetValueBoolean(reader);
                    }
                }
                else
                {
                    // Gimmick data
                    gimmickRegenData.type = gimmickType;
                    gimmickRegenData.isLoop = isLoop;

                    if (JsonUtil.IsPropertyName(reader, "random"))
                    {
                        gimmickRegenData.isRandom = JsonUtil.GetValueBoolean(reader);
                    }
                    else if (JsonUtil.IsPropertyName(reader, "warning"))
                    {
                        gimmickRegenData.warningTime = JsonUtil.GetValueFloat(reader);
                    }
                    else if (JsonUtil.IsPropertyName(reader, "dist"))
                    {
                        gimmickRegenData.distance = JsonUtil.GetValueFloat(reader);
                    }
                    else if (JsonUtil.IsPropertyName(reader, "delay"))
                    {
                        gimmickRegenData.regenDelay = CommonUtil.ParseStrToFloatArray("-", JsonUtil.GetValue(reader));
                    }
                    else if (JsonUtil.IsPropertyName(reader, "point"))
                    {
                        // "a-b,c" gives start [a,c] and end [b]. An end point is added only when a
                        // dash is present, so endPoint can be shorter than startPoint.
                        gimmickRegenData.startPoint = new List<int>();
                        gimmickRegenData.endPoint = new List<int>();

                        string stringValue = JsonUtil.GetValue(reader);
                        string[] points = stringValue.Split(new[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
                        foreach (string point in points)
                        {
                            string[] regions = point.Split(new[] { "-" }, System.StringSplitOptions.RemoveEmptyEntries);
                            int ptIndex;
                            ptIndex = System.Convert.ToInt32(regions[0]);
                            gimmickRegenData.startPoint.Add(ptIndex);
                            if (regions.Length > 1)
                            {
                                ptIndex = System.Convert.ToInt32(regions[1]);
                                gimmickRegenData.endPoint.Add(ptIndex);
                            }
                        }
                    }
                    else if (JsonUtil.IsPropertyName(reader, "interval"))
                    {
                        gimmickRegenData.intervalTime = CommonUtil.ParseStrToFloatArray("-", JsonUtil.GetValue(reader));
                    }
                    else if (JsonUtil.IsPropertyName(reader, "wave"))
                    {
                        gimmickRegenData.waveCooltime = CommonUtil.ParseStrToFloatArray("-", JsonUtil.GetValue(reader));
                    }
                    else if (JsonUtil.IsPropertyName(reader, "count"))
                    {
                        gimmickRegenData.maxCount = JsonUtil.GetValueInt(reader);
                    }
                    else if (JsonUtil.IsPropertyName(reader, "wavecount"))
                    {
                        gimmickRegenData.waveCount = JsonUtil.GetValueInt(reader);
                    }
                }
            }
        }

        // For now, just random one.
        List<MobRegenData> entireRegenDataList;
        // Picks one finished alternative at random. If none was closed off, the list still being
        // built is used.
        if (mobRegenDatasList.Count > 0)
        {
            entireRegenDataList = mobRegenDatasList[Random.Range(0, mobRegenDatasList.Count)];
        }
        else
        {
            entireRegenDataList = mobRegenDataList;
        }

        roundData.regenData = entireRegenDataList.ToArray();
        roundData.gimmickData = gimmickRegenDataList.ToArray();
        roundData.nonLoopGimmickCount = nonLoopGimmickCount;

        return roundData;
    }

    /// <summary>
    /// Each "round" property becomes one RoundData. Inner arrays are consumed by LoadJsonRound, so
    /// the first ArrayEnd seen here ends this level. The result is appended as the next level
    /// index.
    /// </summary>
    public void LoadJson(JsonReader reader)
    {
        List<RoundData> map = new List<RoundData>();

        while (reader.Read())
        {
            if ("ArrayEnd" == reader.Token.ToString())
            {
                break;
            }
            else if ("PropertyName" == reader.Token.ToString())
            {
                if (JsonUtil.IsPropertyName(reader, "round"))
                {
                   map.Add(LoadJsonRound(reader));
                }
            }
        }

        if (SharedData.GetGameMode() == GameMode.Survivor) {

            roundDataList.Clear();
        }

        roundDataList.Add(map.ToArray());
    }

    /// <summary>
    /// 全ラウンド中に登場する敵リストを返す
    /// </summary>
    /// <returns>The mob list.</returns>
    public HashSet<int> GetMobList()
    {
        HashSet<int> mobList = new HashSet<int>();
        foreach (RoundData roundData in roundDataList[currentLevel])
        {
            foreach (MobRegenData mobRegenData in roundData.regenData)
            {
                mobList.Add(mobRegenData.mob);
            }
        }
        return mobList;
    }
}
