/*
 * Keeps the main camera following a target object. It takes a base pose blended between the main
 * and sub camera poses and adds how far the target has moved since it was assigned. Assigning a
 * target while none is set snapshots both poses and the optional CameraRange bounds. ZoomIn and
 * ZoomOut animate the blend factor that LateUpdate reads each frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerTargetCamera : MonoBehaviour
{
    public GameObject _mainCamera;
    public GameObject _subCamera;

    GameObject targetObject_ = null;

    Vector3 mainPos_;
    Vector3 subPos_;

    Quaternion mainRot_;
    Quaternion subRot_;

    Vector3 initialTargetPos_;

    // camera bounds
    bool isBoundsExist_;
    Vector4 bounds_;

    public static PlayerTargetCamera instance = null;

    float camDelta_ = 0;

    void Awake()
    {
        instance = this;
        // Only the sub camera's transform is used, as the zoomed pose, so the sub camera itself
        // stays inactive.
        _subCamera.gameObject.SetActive(false);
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
            // Snapshots are taken only when no target is set, so moving from one target to another
            // keeps the original poses and start point.
            if (null == targetObject_)
            {
                mainPos_ = _mainCamera.transform.position;
                subPos_ = _subCamera.transform.position;

                mainRot_ = _mainCamera.transform.rotation;
                subRot_ = _subCamera.transform.rotation;

                if (value != null)
                    initialTargetPos_ = value.transform.position;

                isBoundsExist_ = false;
                GameObject go = GameObject.Find("CameraRange");
                if (null != go)
                {
                    MeshRenderer mesh = go.GetComponent<MeshRenderer>();
                    Bounds bd = mesh.bounds;

                    // Packed as (minX, maxX, minZ, maxZ) from the mesh's world bounds. The
                    // CameraRange object is destroyed afterwards, so later lookups do not find it.
                    bounds_ = new Vector4(bd.center.x - bd.extents.x, bd.center.x + bd.extents.x, bd.center.z - bd.extents.z, bd.center.z + bd.extents.z);
                    Destroy(go);
                    isBoundsExist_ = true;
                }
            }
            targetObject_ = value;
        }
    }

    void LateUpdate()
    {
        if (null == targetObject)
            return;

        // The camera takes the base pose plus the clamped target's offset from its start point; if
        // the target moved 3 units along x, the camera shifts 3 units along x.
        _mainCamera.transform.position = Vector3.Lerp(mainPos_, subPos_, camDelta_) + (GetTargetPosition() - initialTargetPos_);
        _mainCamera.transform.rotation = Quaternion.Slerp(mainRot_, subRot_, camDelta_);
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

    public void ZoomIn()
    {
        StopCoroutine("UpdateDelta");
        // Stopping first keeps a single UpdateDelta running, so zoom in and zoom out cannot fight
        // over camDelta_.
        StartCoroutine("UpdateDelta", 1f);
    }

    public void ZoomOut()
    {
        StopCoroutine("UpdateDelta");
        StartCoroutine("UpdateDelta", 0f);
    }

    // y = ax + b (a는 항상 양수라고 가정)
    System.Collections.IEnumerator UpdateDelta(float to)
    {
        if (to > camDelta_)     // 줌인
        {
            while (to > camDelta_)
            {
                // At 4 per second, a full 0 to 1 sweep takes about 0.25 s.
                camDelta_ += Time.deltaTime * 4f;
                yield return 0;
            }
        }
        else                    // 줌아웃
        {
            while (to < camDelta_)
            {
                camDelta_ -= Time.deltaTime * 4f;
                yield return 0;
            }
        }
        // The final assignment removes any overshoot from the last step.
        camDelta_ = to;
    }

    public void ShakeCamera()
    {
        ShakeCamera shakeCam = _mainCamera.GetComponentInChildren<ShakeCamera>();
        if (shakeCam)
            shakeCam.DoShake();
    }
}
