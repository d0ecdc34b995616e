/*
 * Runs the shared death sequence for characters. On entry it clears buffs, plays a die clip, and
 * turns off collision and navigation. In PvP it only updates the dead counts. Otherwise mobs log
 * the kill and start HideRoutine, summons end the summon, and coin drops and trigger groups are
 * handled. HideRoutine adds score, may end the level when the final key boss dies, blinks the
 * renderers, and destroys the character. SetDieDamage packs the killing hit into an int that
 * OnEnable sends with the kill log, so it must be called before this state is enabled for the data
 * to be included.
 */
using UnityEngine;
using System.Collections;

public class Die : State 
{
    private int dieDamageData;

    protected virtual void OnEnable()
    {
        _ai._buffManager.ClearAllBuff();

        if (_aniCtrl.IsExist("die"))
            _aniCtrl.Play("die", false);
        else
            _aniCtrl.Play("die01", false);

        // Disabled so the corpse neither blocks movement nor steers while dying; HideRoutine turns
        // them back on just before destroying the character.
        EnableCollision(false);

        if (SharedData.GetGameMode() == GameMode.PvP)
        {
            if (_ai.IsEnemy())
                LevelManager.instance.AddEnemyDeadCount();
            else
                LevelManager.instance.AddPvPDeadCount();
            // PvP skips kill logs, scoring, drops and triggers entirely.
            return;
        }

        if (_ai.IsMob())
        {
            if (_ai.isNoReward == false)
                BattleLogManager.KillMob(_ai.characterId, _ai.data.level, _ai.data.bossType, dieDamageData);
            // Started by name, so it can be stopped by name as well.
            StartCoroutine("HideRoutine");
        }
        else if (_ai.IsSummonPlayer())
            LevelManager.instance.EndSummon();

        if (SharedData.GetGameMode() == GameMode.Normal || SharedData.GetGameMode() == GameMode.Hell)
        {
            if (FriendManager.instance.lobbyBg == LobbyBg.Christmas)
            {
                if (_ai.characterId == 2011)
                    LevelScoreData.instance.eventMobKillCount++;
                if (_ai.characterId == 2012)
                    LevelScoreData.instance.eventMobKillCount2++;
            }
        }

        if (_ai.data.coin > 0)
            DropManager.DropItems(_ai);

        // The trigger group is disabled only once every master in it is dead.
        if (_ai.data.trigMaster != -1 && LevelRoundData.instance.isAllTrigMasterDead(_ai.data.trigMaster))
        {
            LevelRoundData.instance.DisableTrigger(_ai.data.trigMaster);
        }
    }

    private void EnableCollision(bool bEnable)
    {
        CharacterController cc = _ai.GetRootGameObject().GetComponent<CharacterController>();
        if (null != cc)
            cc.enabled = bEnable;

        if (null != _navAgent)
            _navAgent.enabled = bEnable;
    }

    private IEnumerator HideRoutine()
    {
        // Timing: 0.3 s (skipped in Survivor), score, 0.7 s, then a 0.5 s blink before
        // destruction.
        if (SharedData.GetGameMode() != GameMode.Survivor)
            yield return new WaitForSeconds(0.3f);

        if (_ai.IsRecalledByBoss() == false)
        {
            if (_ai.IsMob())
                _ai.AddScore();
        }

        yield return new WaitForSeconds(0.7f);

        if (SharedData.GetGameMode() == GameMode.Normal || SharedData.GetGameMode() == GameMode.Hell)
        {
            // When the final level's key boss dies with all key monsters dead, every monster is
            // killed, control is locked, and this body is left without the blink or destroy steps.
            if (LevelManager.instance.IsFinalLevel() &&
                _ai.data.isKeyMob &&
                _ai.IsBoss() && 
                LevelRoundData.instance.IsAllKeyMonsterDead())
            {
                LevelManager.instance.GotoDieAllMonster();
                LevelManager.instance.SetControlEnabled(false);
                yield break;
            }
        }

        var startTime = Time.time;
        var skinRenderers = _ai.GetRootGameObject().GetComponentsInChildren<SkinnedMeshRenderer>();
        var renderers = _ai.GetRootGameObject().GetComponentsInChildren<MeshRenderer>();
        foreach (var renderer in renderers)
        {
            // Only the first renderer named "shadow_plane" is removed.
            if (renderer.gameObject.name == "shadow_plane")
            {
                Destroy(renderer.gameObject);
                break;
            }
        }

        while (Time.time - startTime < 0.5f)
        {
            bool _bEnabled = false;
            // n counts 0.1 s steps, and even steps show the model, so it is visible from 0 to 0.1
            // s, hidden from 0.1 to 0.2 s, and so on for 0.5 s.
            int n = Mathf.FloorToInt((Time.time - startTime) / 0.1f);
            if ((n & 1) == 0) _bEnabled = true;
            else _bEnabled = false;

            foreach (SkinnedMeshRenderer skinRenderer in skinRenderers)
            {
                // Null checks cover renderers that get destroyed during the blink.
                if (skinRenderer != null)
                    skinRenderer.enabled = _bEnabled;
            }
            foreach (MeshRenderer renderer in renderers)
            {
                if (renderer != null)
                    renderer.enabled = _bEnabled;
            }
            yield return 0;
        }

        EnableCollision(true);
        _ai.DestroyCharacter();
    }

    public void SetDieDamage(AI hitterAI, int skillIndex, bool isCritical, int damage)
    {
        // Negative skill indexes leave any previously stored data unchanged.
        if (skillIndex < 0)
        {
            return;
        }

        int slotIndex = FriendManager.instance.GetSlotIndexByCSN(hitterAI.csn) - 1;
        if (slotIndex < 0)
            dieDamageData = 0;
        else
        {
            // Layout: slot bits 0–2, skill bits 3–5, critical bit 6, damage bits 7–22, overflow
            // bit 23. Slot 2, skill 1, critical, damage 100 gives 2 + 8 + 64 + 12800 = 12874.
            bool overFlow = damage > 65535;
            // Damage is clamped to 16 bits, and bit 23 records that it was larger.
            damage = Mathf.Clamp(damage, 0, 65535);

            dieDamageData = slotIndex & 7;
            dieDamageData |= (skillIndex & 7) << 3;
            dieDamageData |= (isCritical ? 1 : 0) << 6;
            dieDamageData |= (damage & 65535) << 7;
            dieDamageData |= (overFlow ? 1 : 0) << 23;
        }
    }

}
