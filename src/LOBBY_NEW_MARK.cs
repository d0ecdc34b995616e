/// <summary>
/// Kinds of lobby new-mark, from NEW_FRIEND at 0 to NEW_ALL at 4.
/// </summary>
public enum LOBBY_NEW_MARK
{
    NEW_FRIEND,
    NEW_MESSAGE,
    NEW_MISSION,
    NEW_HISTORY,
    NEW_ALL
}
