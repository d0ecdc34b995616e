/// <summary>
/// A struct: the loaders add a copy to their table and then reset the same local.
/// </summary>
public struct sStatusRate
{
	public float atk;
	public float def;
	public float hp;
}
