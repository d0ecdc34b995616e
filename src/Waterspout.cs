/*
 * A water column that erupts at a spawn point after a warning delay and tests the local player
 * once, at the moment of eruption. CreateGimmick places the warning effect and starts the timer.
 * ExplodeWater shows the column, plays its sound, clears the warning effect and runs the hit test.
 * It then calls GimmickManager.DestroyGimmick, and the object is destroyed 3 seconds later.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 자식객체 - Waterspout
/// </summary>
public class Waterspout : Gimmick
{
    public GameObject warningEffect_;
    public AudioSource audioSource_;

    //////////////////////////////////////////
    // 함수
    //////////////////////////////////////////
    // Pool에 있는 객체를 생성한다.
    private GameObject CreateObject(GameObject prefab)
    {
        GameObject instance = Spawner.Spawn(prefab, Vector3.zero, Quaternion.identity);
        instance.transform.parent = transform;
        instance.transform.localPosition = Vector3.zero;
        instance.transform.localRotation = prefab.transform.rotation;
        instance.transform.localScale = prefab.transform.localScale;
        return instance;
    }

    public override void CreateGimmick()
    {
        _data.pos = GetGimmickRegenPoint();
        warningEffect_.transform.position = _data.pos;
        StartCoroutine("ReadyGimmick");
    }

    System.Collections.IEnumerator ReadyGimmick()
    {
        yield return new WaitForSeconds(_data.warningTime);
        ExplodeWater();
    }

    // 물기둥 폭파
    void ExplodeWater()
    {
        gimmickObj_.SetActive(true);
        AudioManager.PlaySFX(audioSource_);
        Vector3 pos = _data.pos;
        gimmickObj_.transform.position = pos;
        state = 1;

        warningEffect_.SetActive(false);
        NgObject.RemoveAllChildObject(warningEffect_, true);
        // The hit test runs only here, so a player who walks in afterwards is not affected.
        CheckHitAndStun();
        StartCoroutine("DestroyGimmick");
    }

    System.Collections.IEnumerator DestroyGimmick()
    {
        GimmickManager.instance.DestroyGimmick(this);
        state = 3;
        yield return new WaitForSeconds(3);
        Destroy(gameObject);
    }

    void CheckHitAndStun()
    {
        AI player = LevelManager.instance.GetMyPlayerAI();
        // Invincible players are skipped before any distance check.
        if (player._buffManager.IsExist(BuffType.Invincible))
            return;

        // 데미지/스턴
        if ((player.GetPosition() - _data.pos).sqrMagnitude < 2)
        {
            // A squared 3D distance under 2 means within about 1.41 units of the eruption point.
            player.HitWaterSpout(this);
        }
    }
}
