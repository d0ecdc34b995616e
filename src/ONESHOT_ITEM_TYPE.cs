/// <summary>
/// NUM_MAX_NORMAL_ITEM is 8, the count of members before it; DEF_10 jumps to 101, then ATK_10 is
/// 102 and HEAL_15 is 103.
/// </summary>
public enum ONESHOT_ITEM_TYPE
{
    NONE,
    DEF_5,
    ATK_5,
    HEAL_10,
    SUMMON,
    SKIP,
    AUTOPLAY,
    AUTOSKILL,
    NUM_MAX_NORMAL_ITEM,
    DEF_10 = 101,
    ATK_10,
    HEAL_15
}
