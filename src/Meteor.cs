/*
 * Drops a meteor on the point returned by GetGimmickRegenPoint after a warning delay, and checks
 * its impact against the local player. CreateGimmick places the warning effect and starts the
 * timer. When the timer ends, the meteor appears ten units above the point and Update acts on a
 * state value: 1 moves it down each frame and 2 shows the hit effect. DestroyGimmick then sets 3,
 * so later frames do nothing. The impact test runs once, on the frame the meteor reaches the
 * player's height.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 자식객체 - Meteor
/// </summary>
public class Meteor : Gimmick
{
    public GameObject hitObj_;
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
        StartCoroutine("ReadyMeteor");
    }

    System.Collections.IEnumerator ReadyMeteor()
    {
        // The warning effect stays alone on screen for _data.warningTime seconds before the meteor
        // shows.
        yield return new WaitForSeconds(_data.warningTime);
        FallingMeteor();
    }

    // 운석 떨어짐
    void FallingMeteor()
    {
        gimmickObj_.SetActive(true);
        Vector3 pos = _data.pos;
        pos.y += 10;
        gimmickObj_.transform.position = pos;
        state = 1;
    }

    void Update()
    {
        switch (state)
        {
            case 0:
                break;
            case 1:     // 운석 떨어짐
                UpdatePosition();
                break;
            case 2:     // 운석 폭파
                UpdateHit();
                break;
        }
    }

    void UpdatePosition()
    {
        GameObject player = LevelManager.instance.GetMyPlayer();
        Vector3 pos = gimmickObj_.transform.position;
        // This is the height above the player, not above the ground: the meteor lands once it is
        // at or below the player's current y.
        float deltaY = gimmickObj_.transform.position.y - player.transform.position.y;
        if (deltaY <= 0)
        {
            // This is the squared 3D distance at the moment of landing, so the hit radius is about
            // 1.70 units; an offset of (1,0,1) gives 2, which counts as a hit.
            if((gimmickObj_.transform.position - player.transform.position).sqrMagnitude < 2.9f)
            {
                OnHitPlayer();
            }
            else
            {
                OnHitTerrain();
            }
        }
        else
        {
            // The sound plays once, on the first frame the meteor is within 7.5 units above the
            // player.
            if(!isAudioPlayed_ && deltaY <= 7.5f)
            {
                isAudioPlayed_ = true;
                AudioManager.PlaySFX(audioSource_);
            }
            // The fall is frame-rate independent at 15 units per second (0.25 per 1/60 s), so the
            // 10-unit drop takes about 0.67 s.
            pos.y -= 0.25f * Time.deltaTime * 60;
            gimmickObj_.transform.position = pos;
            gimmickObj_.transform.rotation = Quaternion.LookRotation(new Vector3(0, 0.2f, 0));
        }
    }

    void UpdateHit()
    {
        gimmickObj_.SetActive(false);
        NgObject.RemoveAllChildObject(warningEffect_, true);
        hitObj_.SetActive(true);
        Vector3 pos = _data.pos;
        hitObj_.transform.position = pos;
        // DestroyGimmick sets state 3 before its first yield, so this hit step runs for a single
        // frame.
        StartCoroutine("DestroyGimmick");
    }
    System.Collections.IEnumerator DestroyGimmick()
    {
        GimmickManager.instance.DestroyGimmick(this);
        state = 3;
        yield return new WaitForSeconds(3);
        Destroy(gameObject);
    }

    void OnHitPlayer()
    {
        // State is set before the invincibility check, so an invincible player still sees the
        // explosion but takes no hit.
        state = 2;
        AI player = LevelManager.instance.GetMyPlayerAI();
        if (player._buffManager.IsExist(BuffType.Invincible))
            return;

        player.HitMeteor();
    }

    void OnHitTerrain()
    {
        state = 2;
    }
}
