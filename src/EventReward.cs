/// <summary>
/// Server event-reward ids (FriendManager.IsEventRewarded); no id is named in the client.
/// </summary>
public enum EventReward
{
}
