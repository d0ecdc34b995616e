/// <summary>
/// None (0) is the default, then Notify (1) and Reward (2).
/// </summary>
public enum ClearRewardNoticeType
{
	None,
	Notify,
	Reward
}
