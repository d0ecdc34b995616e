/*
 * Base for hazard objects placed by GimmickManager. Init stores the regen data and lets the
 * subclass's CreateGimmick place itself, then sets state to 0, so any state a subclass sets must
 * come later, as from a coroutine. GetGimmickRegenPoint picks a spawn point near a configured
 * point or the player, and can randomize it within the map bounds kept on GimmickManager.
 */
using UnityEngine;

public class Gimmick : MonoBehaviour
{
    public GimmickRegenData _data;
    protected int state = 0; 
    /*
     * 0 : 생성
     * 1 : red점 주의
     * 2 : 본격 진행
     * 3 : 종료
     */


    public GameObject gimmickObj_;    // 발현 이펙트

    protected bool isAudioPlayed_ = false;

    public virtual void Init(GimmickRegenData data) {
        _data = data;
        CreateGimmick();

        state = 0;
    }

    public virtual void CreateGimmick() {
    }

    protected Vector3 GetGimmickRegenPoint() {
        GameObject playerObj = LevelManager.instance.GetMyPlayer();
        Vector3 playerPos = playerObj.transform.position;
        Vector3 pos;
        if (_data.startPoint != null) {
            pos = _data.pos;
            pos.y = playerPos.y;
        }
        else {
            pos = playerPos;
        }

        // 위치 조정
        Vector3 dest;
        if (_data.isRandom) {
            NavMeshHit hit;
            int cnt = 0;
            float range = 1.5f;
            if (_data.type == GimmickType.Slow || _data.type == GimmickType.Poison) { range = 3f; }
            bool nearFlag = true;
            do {
                if (_data.distance == 0) {
                    dest = GetRandomPosition();
                }
                else {
                    dest = GetRandomPosition(pos, _data.distance);
                }
                dest.y = playerPos.y;
                // If FindClosestEdge finds no edge, nearFlag keeps its last value, which starts as
                // true and forces another try.
                cnt++;

                // 맵 밖으로 나갔는지 체크
                if (NavMesh.FindClosestEdge(dest, out hit, -1)) {
                    if ((dest - hit.position).sqrMagnitude > range * range) {
                        nearFlag = false;
                    }
                    else {
                        nearFlag = true;
                    }
                }
                // Each try shrinks range by 0.1 from 1.5 (3 for Slow and Poison), allowing about
                // 15 or 30 tries. A try is kept only when it is inside the map bounds, exactly on
                // NavMesh area 1, and farther than range from the nearest NavMesh edge.
                range -= 0.1f;
            } while (range > 0f && (!IsInMapSize(dest) || !NavMesh.SamplePosition(dest, out hit, 0, 1) || nearFlag));
            // Running out of tries falls back to the unrandomized base point.
            if (range <= 0f) {
                dest = pos;
            }
        }
        else {
            dest = pos;
        }

        return dest;
    }

    private Vector3 GetRandomPosition() {
        return new Vector3(
                    UnityEngine.Random.Range(GimmickManager.instance.gimmickRange_.minX, GimmickManager.instance.gimmickRange_.maxX),
                    0, 
                    UnityEngine.Random.Range(GimmickManager.instance.gimmickRange_.minZ, GimmickManager.instance.gimmickRange_.maxZ)
                );
    }

    private Vector3 GetRandomPosition(Vector3 pos_, float dist_) {
        Vector2 randomCircle = UnityEngine.Random.insideUnitCircle;
        Vector3 randomVec = new Vector3(randomCircle.x, 0, randomCircle.y);
        return pos_ + randomVec * dist_;
    }

    private bool IsInMapSize(Vector3 pos) {
        return pos.x >= GimmickManager.instance.gimmickRange_.minX && pos.x <= GimmickManager.instance.gimmickRange_.maxX &&
               pos.z >= GimmickManager.instance.gimmickRange_.minZ && pos.z <= GimmickManager.instance.gimmickRange_.maxZ;
    }

    public virtual bool IsInRange() {
        return true;
    }
}
