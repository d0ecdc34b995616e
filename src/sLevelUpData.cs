/// <summary>
/// A struct: LoadLevelData uses a local without new.
/// </summary>
public struct sLevelUpData
{
	public int giveExp;
	public int maxExp;
}
