/*
 * Maps BgmIndex values to BGM file names and loads them through AudioManager.GetBGMAudioClip.
 */
using UnityEngine;

public class BgmManager {
    public enum BgmIndex : int {
        Nature = 0,
        Swamp,
        Dark,
        Fire,
        Star,
        HeroNature,
        HeroSwamp,
        HeroDark,
        HeroFire,
        HeroStar,
        StageBoss,
        Event,
        Battle,
        PVP,
        VSBoss,
        EventExo,
        EventExoBoss,
        EventDano,
        /// <summary>
        /// The five Boss aliases share StageBoss's value, 10, so all of them load
        /// "stage_bgm_BOSS.ogg".
        /// </summary>
        BossNature = StageBoss, BossSwamp = StageBoss, BossDark = StageBoss, BossFire = StageBoss, BossStar = StageBoss,
    }

    /// <summary>
    /// Indexed by enum value, so the order must match BgmIndex: 18 names for values 0 to 17, with
    /// EventDano = 17 giving "stage_bgm_dano.ogg".
    /// </summary>
    static readonly string[] _bgmPath = {
        "stage_bgm_nature.ogg",
        "stage_bgm_swamp.ogg",
        "stage_bgm_dark.ogg",
        "stage_bgm_fire.ogg",
        "stage_bgm_star.ogg",
        "stage_bgm_hero_01.ogg",
        "stage_bgm_hero_02.ogg",
        "stage_bgm_hero_03.ogg",
        "stage_bgm_hero_04.ogg",
        "stage_bgm_hero_05.ogg",
        "stage_bgm_BOSS.ogg",
        "stage_bgm_christmas.ogg",
        "stage_bgm_battle.ogg",
        "stage_bgm_PVP.ogg",
        "Stage_BGM_VSBoss.ogg",
        "stage_bgm_exo_gen.ogg",
        "stage_bgm_exo_boss.ogg",
        "stage_bgm_dano.ogg"
    };


    public static AudioClip GetBgmClip(BgmIndex bgmIdx) {
        // A cast value outside 0 to 17 throws IndexOutOfRangeException.
        return AudioManager.GetBGMAudioClip(_bgmPath[(int)bgmIdx]);
    }
}
