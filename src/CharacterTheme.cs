/// <summary>
/// Character themes. None is -1, so Crystal is 0 and Event is 7.
/// </summary>
public enum CharacterTheme
{
	None = -1,
	Crystal,
	Nature,
	Water,
	Darkness,
	Fire,
	Star,
	Hero,
	Event
}
