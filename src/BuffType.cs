/// <summary>
/// Status effects a unit can carry, numbered from None at 0. Boss_ProjReduceDamage is pinned to 31,
/// which equals its position after Vampire at 30, so the members after it run from 32 to 36.
/// </summary>
public enum BuffType
{
    None,
    Stun,
    Fright,
    Debuff_All,
    Debuff_AtkSpeed,
    Debuff_Atk,
    Debuff_Def,
    Buff_AtkSpeed,
    Buff_Atk,
    Buff_Def,
    Bleed,
    Heal,
    Reflection,
    Invincible,
    KnockUp,
    DoubleScore,
    BloodLust,
    Freeze,
    Snare,
    Web,
    Debuff_MoveSpeed,
    Buff_MoveSpeed,
    Burn,
    Poison,
    Holic,
    Dodge,
    Blind,
    Cleanse,
    Cancel,
    SuperArmor,
    Vampire,
    Boss_ProjReduceDamage = 31,
    Boss_Fury,
    Buff_Speed,
    Debuff_Speed,
    Silence,
    Buff_Critical
}
