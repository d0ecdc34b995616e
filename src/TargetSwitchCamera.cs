/*
 * Drives Camera.main between a close view of a target, a pan toward a second object, and a
 * zoomed-out view over all living PvP and enemy AIs. InitTarget must run first: it snapshots the
 * main and sub camera poses, the CameraRange bounds, the target's start point and the AI center.
 * LateUpdate combines three factors: switchDelta_ pans toward switchObject, camDelta_ weights the
 * zoomed-out point, and zoomDelta_ follows how far apart the AIs are. SwitchTarget and ResetTarget
 * start the coroutines that move the first two.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TargetSwitchCamera : MonoBehaviour
{
    public Camera mainCamera;
    public Camera subCamera;

    GameObject targetObject_ = null;
    GameObject switchObject_ = null;

    Vector3 mainPos_;
    Vector3 subPos_;

    Quaternion mainRot_;
    Quaternion subRot_;

    Vector3 initialTargetPos_;
    Vector3 centerPos_;

    // camera bounds
    bool isBoundsExist_;
    Vector4 bounds_;

    /// <summary>
    /// GetZoomOutPosition keeps this within 0 to 1.
    /// </summary>
    float zoomDelta_ = 1f;

    public static TargetSwitchCamera instance = null;

    float camDelta_ = 0;
    float switchDelta_ = 0;

    void Awake()
    {
        instance = this;
        subCamera.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        instance = null;
    }

    public GameObject targetObject
    {
        get
        {
            return targetObject_;
        }
        set
        {
            targetObject_ = value;
        }
    }

    public GameObject switchObject
    {
        get
        {
            return switchObject_;
        }
        set
        {
            switchObject_ = value;
        }
    }

    void LateUpdate()
    {
        if (null == targetObject)
            return;

        // The focus point blends the target toward the switch object by switchDelta_, then toward
        // the zoom-out point by camDelta_, then further by zoomDelta_ * camDelta_. Its offset from
        // the target's start point is added to the blended pose. GetZoomOutPosition runs twice
        // here and changes zoomDelta_ and centerPos_ each time; the pose blend reads zoomDelta_
        // before those calls and the rotation reads it after.
        Camera.main.transform.position = Vector3.Lerp(mainPos_, subPos_, (zoomDelta_ * camDelta_)) + (Vector3.Lerp(Vector3.Lerp(Vector3.Lerp(GetTargetPosition(), GetSwitchPosition(), switchDelta_), GetZoomOutPosition(), camDelta_), GetZoomOutPosition(), zoomDelta_ * camDelta_) - initialTargetPos_);
        // targetPos - initialTargetPos
        Camera.main.transform.rotation = Quaternion.Slerp(mainRot_, subRot_, zoomDelta_ * camDelta_);
    }

    public void InitTarget(GameObject target)
    {
        initialTargetPos_ = target.transform.position;

        mainPos_ = mainCamera.transform.position;
        subPos_ = subCamera.transform.position;

        mainRot_ = mainCamera.transform.rotation;
        subRot_ = subCamera.transform.rotation;

        isBoundsExist_ = false;
        GameObject go = GameObject.Find("CameraRange");
        if (null != go)
        {
            MeshRenderer mesh = go.GetComponent<MeshRenderer>();
            Bounds bd = mesh.bounds;

            // Packed as (minX, maxX, minZ, maxZ); the CameraRange object is destroyed after it is
            // read.
            bounds_ = new Vector4(bd.center.x - bd.extents.x, bd.center.x + bd.extents.x, bd.center.z - bd.extents.z, bd.center.z + bd.extents.z);
            Destroy(go);
            isBoundsExist_ = true;
        }

        targetObject = target;

        centerPos_ = GetCenterPosition();
        switchObject = null;        // 미리 1회 카라우니 인덱스 부여식으로 되어있어서 switchObject에 값이 있으면 안된다
        // The main camera starts at the sub pose, and with camDelta_ at 1 the focus starts on the
        // zoom-out point.
        mainCamera.transform.position = subPos_;


        camDelta_ = 1;      // 타겟1턴일때는 확대되어 있다가 서서히 줄어드는 형식으로 바뀜
        switchDelta_ = 1;      
    }

    // 카메라 이동 제한 bound를 고려하여 타겟의 좌표를 반환한다.
    Vector3 GetTargetPosition()
    {
        Vector3 pos = targetObject.transform.position;

        if (isBoundsExist_)
        {
            pos.x = Mathf.Clamp(pos.x, bounds_.x, bounds_.y);
            pos.z = Mathf.Clamp(pos.z, bounds_.z, bounds_.w);
        }

        return pos;
    }

    // mob sort를 처리할 수 없으니 직접 구해주는 형태로 수정
    Vector3 GetSwitchPosition()
    {
        Vector3 pos;
        if (switchObject == null)
        {
            // Without a switch object the pan point equals the target, so switchDelta_ has no
            // effect.
            pos = targetObject.transform.position;
        }
        else
            pos = switchObject.transform.position;

        if (isBoundsExist_)
        {
            pos.x = Mathf.Clamp(pos.x, bounds_.x, bounds_.y);
            pos.z = Mathf.Clamp(pos.z, bounds_.z, bounds_.w);
        }

        return pos;
    }

    Vector3 GetCenterPosition()
    {
        AI[] pvp = LevelManager.instance.GetPvPAIList();
        AI[] enemy = LevelManager.instance.GetEnemyAIList();
        AI[] aiList = new AI[pvp.Length + enemy.Length];
        pvp.CopyTo(aiList, 0);
        enemy.CopyTo(aiList, pvp.Length);

        // The sentinels start at plus and minus 100, so with no living AI the center comes out at
        // x 0, z 0.
        float maxX = -100, minX = 100, maxZ = -100, minZ = 100;
        foreach (AI ai in aiList)
        {
            if (ai.IsDead())
                continue;

            maxX = Mathf.Max(maxX, ai.GetPosition().x);
            minX = Mathf.Min(minX, ai.GetPosition().x);
            maxZ = Mathf.Max(maxZ, ai.GetPosition().z);
            minZ = Mathf.Min(minZ, ai.GetPosition().z);
        }
        // pvp[0] supplies the height, so the PvP list must not be empty.
        Vector3 centerPos = pvp[0].GetPosition();
        centerPos.x = (maxX + minX) * 0.5f;
        centerPos.z = (maxZ + minZ) * 0.5f;
        return centerPos;
    }

    Vector3 GetZoomOutPosition()
    {
        AI[] pvp = LevelManager.instance.GetPvPAIList();
        AI[] enemy = LevelManager.instance.GetEnemyAIList();
        AI[] aiList = new AI[pvp.Length + enemy.Length];
        pvp.CopyTo(aiList, 0);
        enemy.CopyTo(aiList, pvp.Length);

        float maxX = -100, minX = 100, maxZ = -100, minZ = 100;
        foreach (AI ai in aiList)
        {
            if (ai.IsDead())
                continue;

            maxX = Mathf.Max(maxX, ai.GetPosition().x);
            minX = Mathf.Min(minX, ai.GetPosition().x);
            maxZ = Mathf.Max(maxZ, ai.GetPosition().z);
            minZ = Mathf.Min(minZ, ai.GetPosition().z);
        }
        float deltaX = maxX - minX;
        float deltaZ = maxZ - minZ;
        // This is the diagonal of the rectangle around the living AIs on the xz plane.
        float distance = Mathf.Sqrt(deltaX * deltaX + deltaZ * deltaZ);
        // The aim is (distance - 10) / 5, approached at 0.5 per second and clamped to 0..1: a
        // diagonal of 10 or less aims at 0, 12.5 aims at 0.5, and 15 or more aims at 1.
        zoomDelta_ = Mathf.MoveTowards(zoomDelta_, (distance - 10)/5, Time.deltaTime * 0.5f);
        zoomDelta_ = Mathf.Clamp(zoomDelta_, 0, 1);
        // The center follows the AIs' midpoint at 2 units per second instead of jumping to it.
        centerPos_.x = Mathf.MoveTowards(centerPos_.x, (maxX + minX) * 0.5f, Time.deltaTime * 2f);
        centerPos_.z = Mathf.MoveTowards(centerPos_.z, (maxZ + minZ) * 0.5f, Time.deltaTime * 2f);

        if(isBoundsExist_)
        {
            centerPos_.x = Mathf.Clamp(centerPos_.x, bounds_.x, bounds_.y);
            centerPos_.z = Mathf.Clamp(centerPos_.z, bounds_.z, bounds_.w);
        }

        // With camDelta_ and zoomDelta_ both 1, this returns the start point, so the LateUpdate
        // offset is zero and the camera sits exactly at the sub pose.
        return Vector3.Lerp(centerPos_, initialTargetPos_, zoomDelta_);
    }

    public void SwitchTarget(GameObject switchObj_)
    {
        // A new switch is ignored until the previous pan has finished and left switchDelta_ at 1.
        if (switchDelta_ != 1)
            return;

        switchObject = switchObj_;

        StopCoroutine("UpdateSwitchDelta");
        StartCoroutine("UpdateSwitchDelta", 1f);
        StopCoroutine("UpdateDelta");
        // Lowering camDelta_ to 0 removes the zoom-out point, so the pan ends on the switch object
        // itself.
        StartCoroutine("UpdateDelta", 0f);
    }

    public void ResetTarget()
    {
        if (switchObject == null)
            return;

        switchObject = null;
        StopCoroutine("UpdateDelta");
        // Clearing switchObject makes the pan point equal the target again, and camDelta_ climbs
        // back toward the zoom-out view.
        StartCoroutine("UpdateDelta", 1f);
    }

    // y = ax + b (a는 항상 양수라고 가정)
    System.Collections.IEnumerator UpdateDelta(float to)
    {
        if (to > camDelta_)     // 줌인
        {
            while (to > camDelta_)
            {
                // At 2 per second a full sweep takes about 0.5 s; the last assignment removes any
                // overshoot.
                camDelta_ += Time.deltaTime * 2f;
                yield return 0;
            }
        }
        else                    // 줌아웃
        {
            while (to < camDelta_)
            {
                camDelta_ -= Time.deltaTime * 2f;
                yield return 0;
            }
        }
        camDelta_ = to;
    }

    System.Collections.IEnumerator UpdateSwitchDelta(float to)
    {
        // The pan always restarts from 0, so each switch pans the whole way.
        switchDelta_ = 0;

        if (to > switchDelta_)     // 줌인
        {
            while (to > switchDelta_)
            {
                switchDelta_ += Time.deltaTime * 2f;
                yield return 0;
            }
        }
        else                    // 줌아웃
        {
            while (to < switchDelta_)
            {
                switchDelta_ -= Time.deltaTime * 2f;
                yield return 0;
            }
        }

        switchDelta_ = to;

        // When the pan completes, the switch object becomes the target. switchObject stays set, so
        // both points coincide until ResetTarget.
        if (switchObject != null)
            targetObject = switchObject;        // 타겟 스위칭 확정
    }
}
