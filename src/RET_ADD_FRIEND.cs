/// <summary>
/// Result code of adding a friend; its only value is SUCCESS, 0.
/// </summary>
public enum RET_ADD_FRIEND
{
	SUCCESS
}
