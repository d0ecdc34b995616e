/*
 * A flame hazard that places its effect at a regen point and enters state 1 after 0.5 s. After 5.5
 * s more it hides, removes itself from GimmickManager, and stays in state 3 for 3 s before its
 * object is destroyed.
 */
using UnityEngine;
using System.Collections;

public class Flame : Gimmick {

    public AudioSource audioSource_;

    GameObject CreateObject(GameObject prefab)
    {
        // Spawned as a child that keeps the prefab's rotation and scale as local values.
        GameObject obj = Spawner.Spawn(prefab, Vector3.zero, Quaternion.identity);
        obj.transform.parent = transform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localRotation = prefab.transform.rotation;
        obj.transform.localScale = prefab.transform.localScale;

        return obj;
    }

    public override void CreateGimmick()
    {
        // 랜덤한 위치 지정 (약간의 위치 조정)
        _data.pos = GetGimmickRegenPoint();

        gimmickObj_.transform.position = _data.pos;

        StartCoroutine("ReadyGimmick");
    }

    IEnumerator ReadyGimmick()
    {
        // 지몀기 등장 대기
        yield return new WaitForSeconds(0.5f);
        state = 1;
        yield return new WaitForSeconds(5.5f);

        // 끝
        StartCoroutine(DestroyGimmick());
    }

    public override bool IsInRange()
    {
        if (state == 3) {
            return false;
        }

        AI playerAI = LevelManager.instance.GetMyPlayerAI();
        // Only state 3 is excluded, so from creation onward the player counts as inside when
        // within sqrt(2), about 1.41 units.
        return (playerAI.GetPosition() - _data.pos).sqrMagnitude < 2;
    }


    // 불꽃 사라지기
    IEnumerator DestroyGimmick()
    {
        gimmickObj_.SetActive(false);
        GimmickManager.instance.DestroyGimmick(this);

        state = 3;
        yield return new WaitForSeconds(3f);

        Destroy(gameObject);
    }
}
