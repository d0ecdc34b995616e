/*
 * A slowing area that grows from radius 0.6 to about 2 over 3 seconds, then holds and removes
 * itself after 6 seconds. IsInRange ignores the player for the first 0.3 s and afterwards checks
 * them against the current radius.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// 자식객체 - SlowPool
/// </summary>
public class SlowPool : Gimmick
{
    public AudioSource audioSource_;

    float remainTime = 0;
    float radius = 0.6f;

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
        gimmickObj_.transform.position = _data.pos;
        remainTime = 0;
    }

    void Update()
    {
        remainTime += Time.deltaTime;

        if (state == 0)
        {
            if (remainTime >= 3)
            {
                state = 1;
            }
            // With the same linear growth, the area is 1.3 at 1.5 s and is scaled on x and z only.
            radius = 0.6f + (remainTime / 3) * (2 - 0.6f);        // 2배 넓어진다
            gimmickObj_.transform.localScale = new Vector3(radius, 1, radius);
        }

        // Because state becomes 3 inside DestroyGimmick before it yields, this starts only once.
        if (state != 3 && remainTime > 6)
        {
            StartCoroutine("DestroyGimmick");
        }
    }

    public override bool IsInRange()
    {
        if (state == 3)
            return false;

        AI player = LevelManager.instance.GetMyPlayerAI();
        // The 0.3 s grace applies from spawn; after it, the squared 3D distance is compared with
        // the squared radius.
        return remainTime > 0.3f && (player.GetPosition() - _data.pos).sqrMagnitude < radius * radius;
    }

    System.Collections.IEnumerator DestroyGimmick()
    {
        remainTime = 0;
        GimmickManager.instance.DestroyGimmick(this);
        state = 3;
        yield return new WaitForSeconds(3);
        Destroy(gameObject);
    }
}
