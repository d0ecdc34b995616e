/*
 * Holds seven independent on/off flags in one serializable object; the constructor sets each flag
 * to false, which is already the default for bool fields.
 */
using System;

/// <summary>
/// The Serializable attribute lets serializers that check for it save and restore these public
/// fields.
/// </summary>
[Serializable]
public class NormalItemSet
{
    public NormalItemSet()
    {
        DEF_5 = false;
        ATK_5 = false;
        HEAL_10 = false;
        SUMMON = false;
        SKIP = false;
        AUTOPLAY = false;
        AUTOSKILL = false;
    }

    public bool DEF_5;
    public bool ATK_5;
    public bool HEAL_10;
    public bool SUMMON;
    public bool SKIP;
    public bool AUTOPLAY;
    public bool AUTOSKILL;
}
