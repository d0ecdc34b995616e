/*
 * Fixed character ids for the next-day login reward and the tutorial compose, enchant and evolve
 * steps.
 */
using UnityEngine;

public static class CharacterId {
    public static readonly int NextdayLoginReward = 5;
    public static readonly int TutorialComposeTarget = 1007;
    public static readonly int TutorialComposeReward = 1014;
    public static readonly int TutorialEnchant = 1006;
    public static readonly int TutorialEvolve = 1000;
}
