/*
 * Spawns and tracks hazard gimmicks for a level and applies their effects to the local player.
 * AddGimmickList starts AddGimmickRoutine, which after a random delay either creates one gimmick
 * or, for looping data, runs CreateGimmicks wave after wave while the player lives. CreateGimmick
 * instantiates the prefab for the type, calls Init and lists the gimmick. Gimmicks report back
 * through DestroyGimmick, which counts the non-looping ones. Once LevelRoundData's non-loop count
 * is reached, it clears tracking and asks LevelRoundData for the next set. Every frame, Update
 * checks whether the player stands in a Slow, Poison or Flame gimmick.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GimmickManager : MonoBehaviour
{
    public static GimmickManager instance;

    private List<Gimmick> GimmickList_;

    public GimmickCreateRange gimmickRange_;
    private NavMeshAgent navAgent;

	//소멸 체크를 위한 카운팅 변수
	private int gimmickCnt_ = 0;

    // Use this for initialization
	void Awake () 
    {
        instance = this;
        GimmickList_ = new List<Gimmick>();
        GimmickList_.Clear();

        // Awake overwrites the inspector range with a fixed square from -20 to 20 on x and z,
        // which Gimmick uses for random spawn points and bounds checks.
        gimmickRange_.maxX = 20f;
        gimmickRange_.maxZ = 20f;
        gimmickRange_.minX = -20f;
        gimmickRange_.minZ = -20f;
	}

    void OnDestroy() {
        instance = null;
    }

    public void Reset() {
        gimmickCnt_ = 0;
        GimmickList_.Clear();
    }

    public void DestroyGimmick(Gimmick gimmick) {
        // Only a gimmick still in the list is counted, so a repeat call for the same gimmick, or a
        // call after Reset emptied the list, changes nothing.
        bool ret = GimmickList_.Remove(gimmick);
        if (!ret) {
            return;
        }

        DestroyGimmick(gimmick._data);
    }

    public void DestroyGimmick(GimmickRegenData data) {
        if (!data.isLoop) {
            gimmickCnt_++;
        }

        // Looping data never adds to the count but still runs this check. Example: with a non-loop
        // count of 3, the third non-looping removal resets the manager and calls
        // RegenNonLoopGimmick.
        if (gimmickCnt_ >= LevelRoundData.instance.GetNonLoopGimmickCount()) {
            Reset();
            LevelRoundData.instance.RegenNonLoopGimmick();
        }
    }

    IEnumerator CreateGimmicks(GimmickRegenData data)
    {
        Vector3 playerPos = LevelManager.instance.GetMyPlayerAI().GetPosition();

        if (data.endPoint != null && data.endPoint.Count > 0)
        {
            // target point중에서 랜덤으로 하나 골라서 그 끝점을 갖게한다.
            int index = UnityEngine.Random.Range(0, data.startPoint.Count);
            // Start and end points are paired by index, so one random index picks both ends of the
            // path.
            GameObject startPoint = LevelRoundData.instance.GetGimmickPoint(data.startPoint[index]);
            GameObject endPoint = LevelRoundData.instance.GetGimmickPoint(data.endPoint[index]);
            Vector3 startPos = startPoint.transform.position;
            Vector3 endPos = endPoint.transform.position;

            Vector3 currentPos = startPos;
            Vector3 direction = endPos - startPos;

            // Gimmicks are placed every distance units from the start while still short of the
            // end. For example, a 10-unit path with distance 3 puts them at 0, 3, 6 and 9, with an
            // interval wait after each.
            while (direction.sqrMagnitude > (currentPos - startPos).sqrMagnitude)
            {
                // Each gimmick gets its own clone, so setting its pos leaves the shared data
                // unchanged for the next one.
                GimmickRegenData newData = (GimmickRegenData)data.Clone();
                newData.pos = currentPos;
                newData.pos.y = playerPos.y;
                CreateGimmick(newData);

                currentPos += direction.normalized * newData.distance;
                
                yield return new WaitForSeconds(CommonUtil.GetRandomValue(newData.intervalTime));
            }
        }
        else
        {
            if (data.maxCount >= 1)
            {
                int count = 0;
                GameObject point = LevelRoundData.instance.GetGimmickPoint(data.startPoint);

                while (count < data.maxCount)
                {
                    GimmickRegenData newData = (GimmickRegenData)data.Clone();
                    if (point != null)
                    {
                        newData.pos = point.transform.position;
                        newData.pos.y = playerPos.y;
                        CreateGimmick(newData);
                    }
                    else
                    {
                        CreateGimmick(newData);
                    }
                    count++;

                    // No wait follows the last of the maxCount gimmicks.
                    if (count < data.maxCount)
                        yield return new WaitForSeconds(CommonUtil.GetRandomValue(data.intervalTime));
                }
            }
            else
            {
                GameObject point = LevelRoundData.instance.GetGimmickPoint(data.startPoint);
                if (point != null)
                {
                    data.pos = point.transform.position;
                    data.pos.y = playerPos.y;
                }
                // With maxCount below 1, the original data object is used and its pos is changed
                // in place.
                CreateGimmick(data);
            }
        }
    }

    private void CreateGimmick(GimmickRegenData data)
    {
        // A type with no branch here creates nothing.
        if (data.type == GimmickType.Meteor)
        {
            // prefab 생성
            GameObject prefab = AssetBundleLoader.Load("etc/Meteor.prefab", typeof(GameObject)) as GameObject;

            GameObject obj = Instantiate(prefab) as GameObject;
            Meteor gimmick = obj.GetComponent<Meteor>();
            gimmick.Init(data);
            GimmickList_.Add(gimmick);
        }
        else if (data.type == GimmickType.Waterspout) {
            // prefab 생성
            GameObject prefab = AssetBundleLoader.Load("etc/WaterSpout.prefab", typeof(GameObject)) as GameObject;

            GameObject obj = Instantiate(prefab) as GameObject;
            Waterspout gimmick = obj.GetComponent<Waterspout>();
            gimmick.Init(data);
            GimmickList_.Add(gimmick);
        }
        else if (data.type == GimmickType.Slow) {
            // prefab 생성
            GameObject prefab = AssetBundleLoader.Load("etc/SlowPool.prefab", typeof(GameObject)) as GameObject;
            
            GameObject obj = Instantiate(prefab) as GameObject;
            SlowPool gimmick = obj.GetComponent<SlowPool>();
            gimmick.Init(data);
            GimmickList_.Add(gimmick);
        }
        else if (data.type == GimmickType.Poison) {
            // prefab 생성
            GameObject prefab = AssetBundleLoader.Load("etc/PoisonPool.prefab", typeof(GameObject)) as GameObject;

            GameObject obj = Instantiate(prefab) as GameObject;
            PoisonPool gimmick = obj.GetComponent<PoisonPool>();
            gimmick.Init(data);
            GimmickList_.Add(gimmick);
        }
        else if (data.type == GimmickType.Flame) {
            // prefab 생성
            GameObject prefab = AssetBundleLoader.Load("etc/Flame.prefab", typeof(GameObject)) as GameObject;

            GameObject obj = Instantiate(prefab) as GameObject;
            Flame gimmick = obj.GetComponent<Flame>();
            gimmick.Init(data);
            GimmickList_.Add(gimmick);
        }
        // 획득 가능 기믹 선물상자
        else if (data.type == GimmickType.GiftBox)
        {
            GameObject prefab = AssetBundleLoader.Load("item/DroppedBox2.prefab", typeof(GameObject)) as GameObject;
            GameObject obj = Instantiate(prefab) as GameObject;
            obj.transform.position = data.pos;
            // Start and destination are equal, so the box only drops and bounces in place. It is
            // counted as destroyed at once and never enters GimmickList_.
            obj.SendMessage("SetStartPosition", data.pos);
            obj.SendMessage("SetDestination", data.pos);

            DestroyGimmick(data);
        }
    }

    private IEnumerator AddGimmickRoutine(GimmickRegenData data)
    {
        // 최초 생성 딜레이 체크
        yield return new WaitForSeconds(CommonUtil.GetRandomValue(data.regenDelay));

        // Non-looping data creates exactly one gimmick directly, skipping the path and maxCount
        // handling of CreateGimmicks.
        if (data.isLoop == false)
        {
            if (data.startPoint != null)
            {
                GameObject point = LevelRoundData.instance.GetGimmickPoint(data.startPoint);
                if (point != null)
                {
                    data.pos = point.transform.position;
                }
            }
            CreateGimmick(data);
        }
        else
        {
            int waveCnt = 0;
            while (!LevelManager.instance.GetMyPlayerAI().IsDead())
            {
                // Waiting on the nested coroutine finishes the whole wave before the cooldown
                // starts. Starting it by name lets DestroyAllGimmick stop it by name.
                yield return StartCoroutine("CreateGimmicks", data);

                // A waveCount of zero or less repeats waves with no limit, and the player's death
                // is checked before each new wave.
                if (data.waveCount > 0)
                {
                    if (++waveCnt >= data.waveCount)
                        break;
                }

                yield return new WaitForSeconds(CommonUtil.GetRandomValue(data.waveCooltime));
            }
        }
    }

    public List<Gimmick> GetGimmickList()
    {
        return GimmickList_;
    }

    public void AddGimmickList(GimmickRegenData data)
    {
        StartCoroutine("AddGimmickRoutine", data);
    }

    public void DestroyAllGimmick() {
        // Clears tracking and stops pending spawn routines, but leaves gimmick objects already in
        // the scene in place.
        Reset();
        StopCoroutine("AddGimmickRoutine");
        StopCoroutine("CreateGimmicks");
    }

    // gimmick state를 주기적으로 확인해서 판정을 바꿔준다.
    // instance별로 따로따로 check
    // Update is called once per frame
    void Update()
    {
        bool isInSlow = false;
        bool isInPoison = false;
        bool isInFlame = false;
        AI playerAI = LevelManager.instance.GetMyPlayerAI();
        // With no player, or while invincible, the speed and damage steps below are skipped, so
        // move_speed keeps its last set value.
        if (playerAI == null) return;

        // 무적상태에서는 기믹을 체크하지 않는다.
        if (playerAI._buffManager.IsExist(BuffType.Invincible)) return;

        foreach (Gimmick gimmick in GimmickList_) {
            // Once a type's flag is set, further gimmicks of that type are not checked, so
            // overlapping gimmicks of one type do not stack.
            if (gimmick._data.type == GimmickType.Slow && !isInSlow) {
                if (gimmick.IsInRange()) {
                    isInSlow = true;
                }
            }
            else if (gimmick._data.type == GimmickType.Poison && !isInPoison) {
                if (gimmick.IsInRange()) {
                    isInPoison = true;
                }
            }
            else if (gimmick._data.type == GimmickType.Flame && !isInFlame) {
                if (gimmick.IsInRange()) {
                    isInFlame = true;
                }
            }
        }

        // Slow 처리
        if (isInSlow) {
            // Speed is reapplied every frame, 0.6 inside any slow gimmick and 1 otherwise, before
            // ResetSpeed.
            playerAI.status.move_speed = 0.6f;
        }
        else {
            playerAI.status.move_speed = 1f;
        }
        playerAI.ResetSpeed();

        // Poison 처리
        if (isInPoison)
        {
            // Poison deals 1.5 HP per 0.5 s inside it, or 3 HP per second. The timer is not
            // cleared on leaving, so re-entering after 0.4 s inside deals damage after another 0.1
            // s.
            poisonStayTime += Time.deltaTime;
            if (poisonStayTime >= 0.5f)
            {
                playerAI.AddHP(-1.5f, false);
                poisonStayTime = 0f;
            }
        }

        // Flame 처리
        if (isInFlame) {
            flameStayTime += Time.deltaTime;
            if (flameStayTime >= 0.5f) {
                // Flame deals 2.5 HP per 0.5 s, or 5 HP per second, with the same carried-over
                // timer.
                playerAI.AddHP(-2.5f, false);
                flameStayTime = 0f;
            }
        }
    }

    /// <summary>
    /// Time spent inside poison and flame since each one's last damage tick.
    /// </summary>
    private float poisonStayTime = 0;
    private float flameStayTime = 0;

}
