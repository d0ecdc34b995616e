/// <summary>
/// Plain record pairing a friend count with a reward type and amount.
/// </summary>
public class FriendRewardData : object
{
	public int friendCount;
	public REWARD_TYPE rewardType;
	public int rewardCount;
}
