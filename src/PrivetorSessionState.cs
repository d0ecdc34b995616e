/// <summary>
/// Session states run from OPENING at 0 to CLOSED at 10, with three CLOSED values that differ in
/// how the session ended.
/// </summary>
public enum PrivetorSessionState
{
    OPENING,
    REQUESTING_NAID,
    NAID_SET,
    AUTHORIZING,
    AUTHORIZED,
    SENDING_BI_EVENT,
    BI_EVENT_SEND,
    BI_EVENT_FAILED,
    CLOSED_NO_NAID,
    CLOSED_LOGIN_FAILED,
    CLOSED
}
