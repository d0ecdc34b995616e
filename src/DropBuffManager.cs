using UnityEngine;

/// <summary>
/// Static buff effects granted by chest pickups. BloodLust, DoubleScore and Invincible each last
/// 10, 30 and 10 seconds.
/// </summary>
public class DropBuffManager {
    DropBuffManager() { }

    // 힐
    public static void Heal() {
        // All of these assume LevelManager and the player AI already exist.
        AI playerAI = LevelManager.instance.GetMyPlayerAI();
        playerAI._aniCtrl.SendEffectSignal("bigHeal");
        playerAI._aniCtrl.SendEffectSignal("bigHeal_txt");
        playerAI.AddHP(30f, false);
    }

    // 인간 폭탄 (순간 폭발로 주위 클린 + 크게 파괴)
    public static void HumanBomb() {
        LevelManager.instance.HumanBomb();
    }

    // 피의 갈망 (일정시간 동안 죽일 때 마다 체력 회복)
    public static void BloodLust() {
        AI playerAI = LevelManager.instance.GetMyPlayerAI();
        BuffData newData = new BuffData();
        newData.type = BuffType.BloodLust;
        newData.time = 10f;
        newData.maintainTag = true;
        playerAI._buffManager.AddBuff(newData, null, false);
    }

    // 강탈(?) (일정시간 동안 획득 코인 2배)
    public static void DoubleScore() {
        AI playerAI = LevelManager.instance.GetMyPlayerAI();
        BuffData newData = new BuffData();
        newData.type = BuffType.DoubleScore;
        newData.time = 30f;
        newData.maintainTag = true;
        playerAI._buffManager.AddBuff(newData, null, false);
    }

    // 무적 (일정시간 동안 체력감소 / 직이스트 등 해로운 상황에 있어도 무적)
    public static void Invincible() {
        AI playerAI = LevelManager.instance.GetMyPlayerAI();
        BuffData newData = new BuffData();
        newData.type = BuffType.Invincible;
        newData.time = 10f;
        newData.maintainTag = true;
        playerAI._buffManager.AddBuff(newData, null, false);
    }
}
