/// <summary>
/// Message send codes with gaps; FROM_GM is 5, so MAX_LEVEL is 6 and URL is 7.
/// </summary>
public enum MessageSendType
{
    USER_MSG,
    MISSION,
    FROM_GM = 5,
    MAX_LEVEL,
    URL,
    LUCKBOX = 10,
    THEME_CLEAR,
    FORTUNE_EVENT = 13,
    FRIEND_NUM = 22,
    BUY_ACCUMULATE,
    GOOGLEPLAY_QUESTS,
    DANO_EVENT = 26
}
