/// <summary>
/// Serializable data holder for a character number, level, enchant level, four equipped item ids
/// and a strategy.
/// </summary>
[System.Serializable]
public class CharacterDataTool
{
    public int character;
    public int level;
    public int enchant_lv;
    public int weapon_item_id;
    public int armor_item_id;
    public int necklace_item_id;
    public int ring_item_id;

    public StrategyType strategyType;
}
