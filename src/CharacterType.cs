/// <summary>
/// Indexes the per-type stat arrays, which are sized to the number of members.
/// </summary>
public enum CharacterType
{
	Player,
	Monster
}
