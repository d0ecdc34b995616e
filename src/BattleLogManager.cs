/*
 * Builds one battle log string in a shared static StringBuilder, each record a keyword letter
 * followed by comma-separated values, mostly in hexadecimal. Every event method passes through
 * SetLog, which adds the "|" separator, and PvP- or Boss-only events return early in other modes.
 * LogClear empties the buffer and re-arms the random status sampling that KillMob triggers.
 * LogString returns the finished text XOR-encoded through CryptUtil.
 */
using UnityEngine;
using System.Text;

public static class BattleLogManager
{
    static StringBuilder sb = new StringBuilder();
    /// <summary>
    /// Starts at zero, so RandomStatusLog writes nothing until LogClear has set it to
    /// MAX_STATUS_LOG_COUNT.
    /// </summary>
    static private int status_log_count = 0;
    static readonly private int MAX_STATUS_LOG_COUNT = 3;

    public static void LogClear()
    {
        // The budget is reset even when the buffer is already empty, before the early return.
        status_log_count = MAX_STATUS_LOG_COUNT;
        if( sb.Length == 0 )
            return;
        sb.Remove(0, sb.Length);        
    }

    private enum TagCode
    {
        StageStart  = 0
        ,StageEnd   = 1
        ,KillMob    = 2
    }
    /// <summary>
    /// The member name itself is written as the record prefix, so renaming a member changes the log
    /// format; D is written by both DoubleScore and Damage.
    /// </summary>
    private enum TagKeyword
    {
        S   = 0     // 스테이지 정보 start, key, second(0)
        ,K          // 몹 정보 kill 
        ,E          // 스테이지 정보 end, second(0)
        ,D          // Double Score
        ,B          // Bonus Score
        ,R          // Round Start (pvp만), round, second(0)
        ,C          // Bonus Coin
        ,H          // HP (pvp)
        ,A          // Add Buff (pvp)
        ,U          // Remove Buff (pvp)
        ,T          // Status
    }

    private static void SetLog(TagKeyword key, int value1)
    {
        SetLog( key, value1.ToString());
    }
    /// <summary>
    /// The separator goes only before records after the first: StageStart(3) at 12.5s, then
    /// DoubleScore(true), gives "S3,12.5|D1".
    /// </summary>
    private static void SetLog(TagKeyword key, string value1)
    {
        if( sb.Length > 0)
            sb.Append("|");

        sb.AppendFormat("{0}{1}", key.ToString(), value1);
    }

    public static void StageStart(int stage)
    {
        SetLog(TagKeyword.S ,string.Format("{0},{1}", stage, Now()));
    }

    public static void KillMob(int mob, int lv, int bosstype, int damage = 0)
    {
        // Sampling runs first, so a status record lands just before the kill record it was taken
        // at.
        RandomStatusLog();
        if (SharedData.GetGameMode() != GameMode.Survivor)
        {
            // The X format writes each value in hex, e.g. mob 255 becomes "FF".
            SetLog(TagKeyword.K, string.Format("{0:X},{1:X},{2:X},{3:X}", mob, lv, bosstype, damage));
        }
        else
        {
            SetLog(TagKeyword.K, string.Format("{0:X},{1:X},{2:X},{3:X},{4:#0.00}", mob, lv, bosstype, damage, LevelManager.instance.GetPowerUpRate()));
        }
    }

    public static void StageEnd()
    {
        if(SharedData.GetGameMode() == GameMode.Survivor)
        {
            int totalScore = LevelScoreData.instance.baseScore + LevelScoreData.instance.bonusScore;
            // Survivor end records add the summed base and bonus score and the coin count, both in
            // hex, after the time.
            SetLog(TagKeyword.E, string.Format("{0},{1:X},{2:X}", Now(), totalScore, LevelScoreData.instance.coin));
        }
        else
        {
            SetLog(TagKeyword.E, Now());
        }
    }

    public static void DoubleScore(bool isStart)
    {
        SetLog(TagKeyword.D, isStart ? 1 : 0);
    }

    public static void BonusScore(int score)
    {
        SetLog(TagKeyword.B, string.Format("{0:X}",score));
    }

    public static void BonusCoin(int coin)
    {
        SetLog(TagKeyword.C, string.Format("{0:X}", coin));
    }

    public static void RoundStart(int round)
    {
        SetLog(TagKeyword.R, string.Format("{0},{1}", round, Now()));
    }



    /// <summary>
    /// Writes one "/"-separated entry per party slot 0–2 that has an AI; slots without one are
    /// skipped, so each entry's first field keeps its slot index.
    /// </summary>
    public static void Status()
    {
        StringBuilder pb = new StringBuilder();
        for( int i = 0; i < 3; i++ )
        {
            int csn = 0;
            if( i == 0 )
                csn = FriendManager.instance.myData.csn;
            else if( i == 1 )
                csn = FriendManager.instance.myData.slot2csn;
            else 
                csn = FriendManager.instance.myData.slot3csn;

            AI ai = LevelManager.instance.GetPlayerAIByCSN(csn);
            if( null == ai )
                continue;
            if( pb.Length > 0 )
                pb.Append("/");
            pb.Append(string.Format("{0},{1:X},{2:X},{3:X},{4:X},{5:X},{6:#0.00},{7:#0.00},{8:#0.00},{9:#0.00},{10:#0.00},{11:#0.00},{12:#0.00},{13:#0.00}"
                , i, ai.characterId, ai.status.level
                , ai.status.hp
                , ai.status.atk
                , ai.status.def
                , ai.status.atk_speed
                , ai.status.move_speed
                , ai.status.base_move_speed

                , ai.status.critical
                , ai.status.criticalDamage
                , ai.status.dodge
                , ai.status.tenacity
                , ai.status.penetration));
        }
        SetLog(TagKeyword.T, pb.ToString());
    }

    public static void AddBuff(int id, int pid, int skill)
    {
        if (SharedData.GetGameMode() != GameMode.PvP)
            return;

        int value = 0;
        // Three 3-bit fields: id in bits 0–2, pid in 3–5, skill in 6–8, higher bits dropped; id 1,
        // pid 2, skill 3 gives 1+16+192 = 209, written "D1".
        value |= (id & 7);
        value |= (( pid & 7) << 3);
        value |= ((skill & 7) << 6);

        SetLog(TagKeyword.A, string.Format("{0:X}", value));
    }

    static private void RandomStatusLog()
    {
        if( status_log_count <= 0)
            return;
        
        // Range with int bounds returns 0–9999, so 501 of 10000 values pass, about 5% per kill.
        if( Random.Range(0, 10000) <= 500 )
        {
            status_log_count--;
            Status();            
        }
    }

    public static void RemoveBuff(int id, int buffType)
    {
        if (SharedData.GetGameMode() != GameMode.PvP)
            return;
        int value = 0;
        value |= (id & 7);
        // id fills bits 0–2 and a 6-bit buffType fills bits 3–8.
        value |= ((buffType & 0x3f) << 3);

        SetLog(TagKeyword.U, string.Format("{0:X}", value));
    }
    
    public static void Damage(AI targetAI, AI hitterAI, int skill, bool isCritical, int at_buff, int df_buff ,int damage)
    {
        int target = 0;
        int hitter = 0;
        if (SharedData.GetGameMode() == GameMode.PvP)
        {
            target = targetAI.GetPVPPlayerIndex();
            // A missing hitter is logged as index 6.
            hitter = ( null != hitterAI ) ? hitterAI.GetPVPPlayerIndex() : 6;
        }
        else if (SharedData.GetGameMode() == GameMode.Boss)
        {
            // In Boss mode only the local player's hits on the boss are logged, with the boss as
            // index 6 and the hitter as its slot index minus one.
            if (null == hitterAI || false == hitterAI.IsMyPlayer())
                return;
            if (false == targetAI.IsBoss())
                return;
            target = 6;
            hitter = FriendManager.instance.GetSlotIndexByCSN(hitterAI.csn) - 1;
        }
        else
            return;

        // The flag is taken before clamping; the low 16 bits of damage are split into nibbles at
        // bits 3–6, 10–13, 17–20 and 22–25, so 0x1234 puts 4, 3, 2, 1 in those places, and bit 31
        // marks damage above 32767.
        bool is_big_damage = (damage > 32767);
        if (damage < 0)
            damage = 0;
        
        int value = 0;

        value |= (target&7);                    // 0~2
        value |= ((damage & 0x0f) << 3);        // 3~6
        value |= ((hitter&7) << 7);             // 7~9
        value |= (((damage & 0xf0 ) >> 4) << 10); // 10~13
        value |= ((skill & 7) << 14);           // 14~16
        value |= (((damage & 0x0f00) >> 8) << 17); // 17~20
        value |= ((isCritical ? 1 : 0) << 21);      // 21
        value |= (((damage&0xF000) >> 12) << 22);
        value |= ((df_buff & 0x07) << 26);      // 26~28
        value |= ((at_buff & 0x03) << 29);      // 29~30
        value |= ((is_big_damage ? 1 : 0) << 31);

        SetLog(TagKeyword.D, string.Format("{0:X}",value));
        
    }

    public static void HPUpdate(int id, int hp)
    {
        if (SharedData.GetGameMode() != GameMode.PvP)
            return;
        // hp is clamped to 0–65535, then its low byte goes to bits 10–17 and the complement of its
        // high byte to bits 20–27; hp 300 stores 0x2C and 0xFE.
        if (hp < 0) hp = 0;
        if (hp > 65535) hp = 65535;
        int value = 0;
        value |= (id & 7);
        value |= ((hp & 0xff) << 10);
        value |= (((~hp >> 8) & 0xff) << 20);

        SetLog(TagKeyword.H, string.Format("{0:X}", value));
    }

    public static string LogString()
    {
        // The plain text goes to the console through the project's Debug wrapper, which logs only
        // in the editor.
        Debug.Log(LogString2());
        return CryptUtil.XOREncode(sb.ToString());
    }

    public static string LogString2()
    {
        return sb.ToString();
    }

    static string Now()
    {
        // Seconds since startup with one decimal place, e.g. 12.34 becomes "12.3".
        return Time.time.ToString("###.#");
    }
}
