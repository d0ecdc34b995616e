/// <summary>
/// 0 links the mob one way only.
/// </summary>
public enum MobLinkType
{
	All = 1
}
