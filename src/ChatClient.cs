/*
 * Keeps the player connected to one of several chat servers through a Proud NetClient, logs in
 * with a hash fetched over HTTP, joins a numbered channel and shows incoming messages in a chat
 * list and a preview. Start wires the client callbacks and stub handlers, then calls TryConnect,
 * which picks a server and records its channel range in min_ch and max_ch. A successful
 * OnJoinServer leads to SendLogin, then ProcessLoginResult calls SendJoinChannel, and
 * ProcessJoinChannel shows the joined channel. Asking for a channel outside the current range
 * disconnects and stores it in try_channel_, so Update reconnects to the matching server after 2
 * seconds. Other drops reconnect to a random server after 10 seconds, unless m_retry_connect is
 * false. Update also calls FrameMove every frame it does not return early, and the client delivers
 * its callbacks there.
 */
using UnityEngine;
using Nettention.Proud;
using LitJson;

public class ChatClient : MonoBehaviour
{
    /// <summary>
    /// ProudNetClient
    /// </summary>
    NetClient m_client = new NetClient();

    /// <summary>
    /// Passed as protocolVersion on every Connect call, so it has to match the server's protocol
    /// version for the connection to be accepted.
    /// </summary>
    System.Guid protocol_version = new System.Guid("{0x5f090c82,0x22ca,0x4bf0,{0xa2,0x2d,0xb7,0xe1,0xbb,0x8,0xac,0xdb}}");

    /// <summary>
    /// RMI Proxy
    /// </summary>
    PVPServerC2S.Proxy m_proxy = new PVPServerC2S.Proxy();
    /// <summary>
    /// RMI Stub
    /// </summary>
    PVPServerS2C.Stub m_stub = new PVPServerS2C.Stub();

    /// <summary>
    /// Starts as DontConnect, a state Update never retries from, so the first connection comes only
    /// from the explicit TryConnect in Start.
    /// </summary>
    private State m_state = State.DontConnect;

    /// <summary>
    /// Set from the ErrorInfo by OnJoinServer failures and OnError, and reset to ErrorType_Ok only
    /// when TryConnect finds server info.
    /// </summary>
    private ErrorType m_last_error;

    public ChatList chatList;
    public ChatPreview chatPreview;

    public UILabel channelLabel;

    /// <summary>
    /// Update measures the 2- or 10-second reconnect wait from this time. Each disconnect, warning
    /// and exception resets it, so repeated warnings push the retry back.
    /// </summary>
    private System.DateTime m_last_disconnected_time; // 마지막으로 종료된 시간을 기억해 둔다.
    /// <summary>
    /// OnFailLoginHash clears this, and nothing in this class sets it back to true, so once it is
    /// cleared Update stops reconnecting.
    /// </summary>
    public bool m_retry_connect = true;

    /// <summary>
    /// Only NotConnected makes Update reconnect by itself. The other values record how far the
    /// connect, login and join sequence has got.
    /// </summary>
    public enum State
    {
        NotConnected = 0, // 미접속
        TryConnect,       // 서버에 접속 시도 SendLogin()으로 접속후 로그인 시도.
        Connected,        // 접속되었음. - 아직채널 미접속시. 접속만되고 채널 미접속시 SendJoinChannel()를 호출. 
        TryJoinChannel,   // 채널에 입장시도.
        JoinChannel,      // 채널에 입장중.
        TryDisConnect,    // 강제종료
        DontConnect,      // 로그아웃등의 이유로 접속을 재시도하지 않고 종료를 유지.
    }

    public enum Filter
    {
        All = 0, 
        Guild = 1, 
    }



    /// <summary>
    /// Last channel the user asked for. Server-recommended joins do not change it. 0 means nothing
    /// has been requested yet, and ProcessJoinChannel then skips the channel-move message.
    /// </summary>
    private int channel_idx_ = 0;

    /// <summary>
    /// Changes only after a successful join (result 1).
    /// </summary>
    private int cur_channel_idx_ = 0;
    public int CurChannelIndex
    {
        get { return cur_channel_idx_; }
    }

    /// <summary>
    /// Inclusive channel range of the server that TryConnect chose. While both are -1, every
    /// channel except -1 counts as out of range in SendJoinChannel.
    /// </summary>
    private int min_ch = -1;
    private int max_ch = -1;
    private int server_idx_ = -1;
    /// <summary>
    /// Channel to join once the client has reconnected to another server. -1 means none.
    /// SendJoinChannel sets it, and ProcessLoginResult reads and clears it.
    /// </summary>
    private int try_channel_ = -1;

    // Server Information
    private string server_ip_;
    private int server_port_ = 0;

    // for debug
    private bool _showDebugLog = false;

    //
    // Common
    //

    void Start()
    {
        m_client.JoinServerCompleteHandler = OnJoinServer;
        m_client.LeaveServerHandler = OnLeaveServer;
        m_client.ErrorHandler = OnError;
        m_client.ExceptionHandler = OnException;
        m_client.NoRmiProcessedHandler = OnNoRMI;
        m_client.P2PMemberJoinHandler = OnP2PMemberJoin;
        m_client.P2PMemberLeaveHandler = OnP2PMemberLeave;
        m_client.WarningHandler = OnWarning;
        m_client.AttachProxy(m_proxy);
        m_client.AttachStub(m_stub);

        // These stub delegates are set before TryConnect so the first server replies reach their
        // handlers.
        m_stub.LoginResult = ProcessLoginResult;
        m_stub.JoinChannelResult = ProcessJoinChannel;
        m_stub.Chat = ProcessChatMessage;
        m_last_disconnected_time = System.DateTime.Now;
        TryConnect();
    }

    /// <summary>
    /// Does nothing without a sid. With a valid cached hash it sends KBLogin with the hash, user
    /// id, URI-escaped nick and hash timestamp. Otherwise it drops the hash and requests a new one
    /// over HTTP. OnLoginHash stores the result and calls back here, so the login goes out on the
    /// second pass.
    /// </summary>
    public void SendLogin()
    {
        if (string.IsNullOrEmpty(FriendManager.instance.myData.sid) == true)
        {
            return;
        }

        if (ServerInfo.IsLoginHashValid())
        {
            m_proxy.KBLogin(HostID.HostID_Server, RmiContext.SecureReliableSend,
                            ServerInfo.hash,
                            0,
                            FriendManager.instance.myData.userid,
                            CommonUtil.EscapeUriString(FriendManager.instance.myData.nick),
                            ServerInfo.hash_timestamp);
        }
        else
        {
            ServerInfo.InvalidateLoginHash();

            string query_string = "getchatloginhash?sid=" + FriendManager.instance.myData.sid;
            // The success and failure handlers are passed by name as strings, so renaming
            // OnLoginHash or OnFailLoginHash means changing this call as well.
            WWWUtil.instance.GetWithoutLock(query_string, gameObject, "OnLoginHash", "OnFailLoginHash");
        }
    }

    private void OnLoginHash(string text)
    {
        ServerInfo.OnLoginHash(text);
        SendLogin();
    }

    /// <summary>
    /// ProcessLoginResult also calls this when the hash cannot be renewed. Clearing the retry flag
    /// first keeps DisConnect from starting a reconnect.
    /// </summary>
    private void OnFailLoginHash(string error)
    {
        m_retry_connect = false;  // 재시도 하지 않는다.
        DisConnect();
    }

    /// <summary>
    /// recommanded is true when the server chose the channel, and only a user's choice is stored.
    /// Example: if the current server covers 1 to 50 and 73 is requested, the client stores 73 and
    /// disconnects. Update then calls TryConnect(73), and after login ProcessLoginResult joins 73.
    /// </summary>
    public void SendJoinChannel(int channel_idx, bool recommanded)
    {
        if (recommanded == false)
        {
            this.channel_idx_ = channel_idx; // 요청한 채널 번호를 저장해 둔다.
        }

        if (channel_idx < min_ch || channel_idx > max_ch)
        {
            try_channel_ = channel_idx;
            DisConnect(); // 다른 서버로 이동해서 가입한다.
        }
        else
        {
            m_proxy.JoinChannel(HostID.HostID_Server, RmiContext.ReliableSend, channel_idx);
        }
    }

    //
    // 클라 ---> 서버
    //

    public void SendChat(string msg)
    {
        if (Debug.isDebugBuild && _showDebugLog)
        {
            Debug.Log(">>>>> SendChat:" + msg); // Client Log
        }
        // "CO" is the plain-chat type that ProcessChatMessage shows with the sender's nick. The
        // text is URI-escaped here and unescaped on receipt.
        m_proxy.SendChat(HostID.HostID_Server, RmiContext.ReliableSend, "CO", CommonUtil.EscapeUriString(msg));
    }

    // 시스템 메시지 보내기.
    public void SendChat(string msg_type, string msg)
    {
        if (Debug.isDebugBuild && _showDebugLog)
        {
            Debug.Log(">>>>> SendChat:" + msg + " type:" + msg_type); // Client Log
        }
        // msg_type goes out as given. Receivers display only the types handled in
        // ProcessChatMessage's switch.
        m_proxy.SendChat(HostID.HostID_Server, RmiContext.ReliableSend, msg_type, CommonUtil.EscapeUriString(msg));
    }
    public void SendCloseMe()
    {
        m_proxy.CloseMe(HostID.HostID_Server, RmiContext.ReliableSend);
    }
    public ErrorType GetLastError()
    {
        return m_last_error;
    }

    /// <summary>
    /// A channel of -1 picks a random server, and any other value picks the server that hosts that
    /// channel. If no server info is found, Connect is not called and the state stays TryConnect.
    /// </summary>
    public void TryConnect(int channel = -1)
    {
        if (m_state == State.Connected)
        {
            m_client.Disconnect();
        }

        m_state = State.TryConnect;

        NetConnectionParam param = new NetConnectionParam();
        sChatServerInfo info;
        if (channel == -1)
        {
            info = ServerInfo.GetRandomChatServer();
        }
        else
        {
            info = ServerInfo.GetChatServerByChannel(channel);
        }


        if (info != null)
        {
            param.serverIP = info.server_ip;
            param.serverPort = (ushort)info.server_port;
            min_ch = info.min_channel;
            max_ch = info.max_channel;

            param.protocolVersion = protocol_version;
            m_client.Connect(param);
            m_last_error = ErrorType.ErrorType_Ok;
        }
    }

    /// <summary>
    /// Setting NotConnected and the timestamp makes Update reconnect after its delay. To stop for
    /// good, clear m_retry_connect first, as OnFailLoginHash does.
    /// </summary>
    public void DisConnect()
    {
        if (Debug.isDebugBuild && _showDebugLog)
        {
            Debug.Log(">>>>> DisConnected!!"); // Client Log
        }
        m_state = State.NotConnected;
        m_last_disconnected_time = System.DateTime.Now;
        m_client.Disconnect();
    }

    public State GetConnectionStatus()
    {
        return m_state;
    }

    //
    // 서버 ---> 클라
    //

    private bool ProcessLoginResult(HostID remote,
            RmiContext context,
            int result,
            int recommand_channel_idx,
            string message)
    {
        if (Debug.isDebugBuild && _showDebugLog)
        {
            Debug.Log("<<<<< ProcessLoginResult result:" + result + " msg:" + message);
        }

        // A renewable hash is invalidated and SendLogin fetches a fresh one. Otherwise the client
        // stops and does not retry.
        if ("hash-check-fail" == message)
        {
            if (ServerInfo.IsLoginHashRenewable())
            {
                ServerInfo.InvalidateLoginHash();
                SendLogin();
            }
            else
            {
                OnFailLoginHash(string.Empty);
            }
        }
        else
        {
            // Every other message moves on to joining a channel, whatever the result is. The
            // pending channel is copied and cleared first, so SendJoinChannel can store a new
            // out-of-range target. A pending channel is joined as a user request, so it becomes
            // channel_idx_.
            int pending_channel = try_channel_;
            try_channel_ = -1;
            m_state = State.TryJoinChannel;
            // Check for try channel to join
            if (pending_channel != -1 && pending_channel >= min_ch && pending_channel <= max_ch)
            {
                SendJoinChannel(pending_channel, false);
            }
            else
            {
                SendJoinChannel(recommand_channel_idx, true);
            }
        }
        return true;
    }

    // Join Channel에대한 결과값을 전달받는다.
    private bool ProcessJoinChannel(HostID remote,
        RmiContext context,
        int result,
        int channel_idx)
    {
        if (Debug.isDebugBuild && _showDebugLog)
        {
            Debug.Log("<<<<< ProcessJoinChannel result:" + result); // Client Log
        }
        // 1 means joined. -1 shows the CHAT20 notice and keeps the connection. Any other value
        // disconnects, and Update then reconnects.
        if (result == 1)
        {
            string system_msg;

            // 최초 로그인이 아닐 때 채널 이동 로그를 추가
            if (this.channel_idx_ != 0 && this.channel_idx_ != channel_idx)
            {
                // Uses the previous channel number. Example: with channel_idx_ 5 and a join of 7,
                // the message shows 5 and channel_idx_ becomes 7. A user's request already set
                // channel_idx_, so this mostly fires when the server puts the client on a channel
                // other than the one last asked for.
                system_msg = string.Format(Localization.Localize("CHAT18"), this.channel_idx_);
                chatList.AppendSystem(string.Empty, system_msg);

                this.channel_idx_ = channel_idx; // 채널이 변경되었다.
            }

            m_state = State.JoinChannel;
            system_msg = string.Format(Localization.Localize("CHAT1"), channel_idx);
            chatList.AppendSystem(string.Empty, system_msg);
            channelLabel.text = string.Format(Localization.Localize("CHAT7"), channel_idx);

            this.cur_channel_idx_ = channel_idx;
        }
        else if (result == -1)
        {
            // E-3
            chatList.AppendSystem(string.Empty, Localization.Localize("CHAT20"));
        }
        else
        {
            DisConnect();
        }

        return true;
    }

    // Chat메시지를 전달받는다.
    private bool ProcessChatMessage(HostID remote,
        RmiContext context,
        string message)
    {
        if (Debug.isDebugBuild && _showDebugLog)
        {
            Debug.Log("<<<<< ProcessChatMessage host:" + remote + " msg:" + message); // Client Log
        }

        // Reads every token. Unknown fields are ignored, missing fields stay empty, and openid
        // stays null.
        JsonReader reader = new JsonReader(message);

        string nick = string.Empty;
        string msg = string.Empty;
        string msg_type = string.Empty;
        string openid = null;

        while (reader.Read())
        {
            if (JsonUtil.IsPropertyName(reader, "nick"))
            {
                nick = CommonUtil.UnEscapeUriString(JsonUtil.GetValue(reader));
            }
            else if (JsonUtil.IsPropertyName(reader, "msg"))
            {
                msg = CommonUtil.UnEscapeUriString(JsonUtil.GetValue(reader));
            }
            else if (JsonUtil.IsPropertyName(reader, "msg_type"))
            {
                // Unlike nick and msg, msg_type and openid are used without unescaping.
                msg_type = JsonUtil.GetValue(reader);
            }
            else if (JsonUtil.IsPropertyName(reader, "openid"))
            {
                openid = JsonUtil.GetValue(reader);
            }
        }

        switch (msg_type)
        {
            case "CO":
                {
                    string chat = string.Format("[#id:{0}] {1}", nick, msg);
                    chatList.Append(openid, chat);
                    chatPreview.SetMessage(openid, chat);
                }
                break;
            case "GACHA":
            case "GACHATKT":
            case "COM":
                {
                    // GetChatString supplies the localized template, with {0} as the nick and {1}
                    // as the message.
                    string system_msg = string.Format(GetChatString(msg_type), nick, msg);
                    chatList.AppendSystem(openid, system_msg);
                    chatPreview.SetSystemMessage(openid, system_msg);
                }
                break;
            case "LEVELUP":
                {
                    string system_msg = string.Format(GetChatString(msg_type), nick, msg);
                    chatList.AppendSystem(openid, system_msg);
                    chatPreview.SetSystemMessage(openid, system_msg);
                }
                break;
            case "EQU":
            case "EQUTKT":
            case "EQURWD":
                {
                    // msg must hold an integer equipment id, or int.Parse throws. An unknown id
                    // shows nothing. Here the template gets the nick, grade and name as {0}, {1}
                    // and {2}.
                    EquipData edata = EquipDataManager.GetEquipData(int.Parse(msg));
                    if (edata != null)
                    {
                        string system_msg = string.Format(GetChatString(msg_type), nick, edata.grade, edata.name);
                        chatList.AppendSystem(openid, system_msg);
                        chatPreview.SetSystemMessage(openid, system_msg);
                    }
                }
                break;
            // Announcements and unknown types are received but not displayed.
            case "ANNO":
            default:
                break;
        }

        return true;
    }

    // system message string 가져오기 
    private string GetChatString(string msg_type)
    {
        // Maps each system message type to its localization key. Any other type gives an empty
        // template.
        switch (msg_type)
        {
            case "GACHA":
                // 가챠류
                return Localization.Localize("CHAT11");
            case "GACHATKT":
                // D-14
                return Localization.Localize("CHAT15");
            case "COM":
                // 코인팩 획득 
                return Localization.Localize("CHAT12");
            case "LEVELUP":
                // 레벨 달성 
                return Localization.Localize("CHAT13");
            case "EQU":
                return Localization.Localize("CHAT14");
            case "EQUTKT":
                // D-15
                return Localization.Localize("CHAT16");
            case "EQURWD":
                // D-16
                return Localization.Localize("CHAT17");
            default:
                return string.Empty;
        }
    }

    //
    // 내부 이벤트 핸들러들
    //

    void Update()
    {
        // Example: after a drop with no pending channel, the first frame more than 10 seconds
        // later calls TryConnect, which leaves NotConnected, so it fires once. While in game the
        // method returns early, and FrameMove is skipped for that frame too.
        if (this.m_state == State.NotConnected && m_retry_connect == true)
        {
            if (CommonUtil.IsInGame())
            {
                return;
            }
            System.TimeSpan span = System.DateTime.Now - m_last_disconnected_time;
            if (this.try_channel_ != -1)
            {
                if (span.TotalSeconds > 2)
                {
                    TryConnect(this.try_channel_);
                }
            }
            else
            {
                if (span.TotalSeconds > 10)
                {
                    TryConnect();
                }
            }
        }

        m_client.FrameMove();
    }

    //
    // ProudNet 이벤트 핸들러들
    //

    /// <summary>
    /// 서버에 접속을 시도하고 응답이 온 뒤 호출된다.
    /// </summary>
    void OnJoinServer(ErrorInfo info, ByteArray replyFromServer)
    {
        // On failure the client records the error and the time, and Update retries after its
        // delay.
        if (info.errorType == ErrorType.ErrorType_Ok)
        {
            this.m_state = State.Connected;
            SendLogin();
        }
        else
        {
            if (Debug.isDebugBuild && _showDebugLog)
            {
                Debug.Log(">>>>> Fail : " + info.errorType.ToString()); // Client Log
            }
            this.m_state = State.NotConnected;
            m_last_error = info.errorType;
            m_last_disconnected_time = System.DateTime.Now;
            m_client.Disconnect();
        }
    }

    /// <summary>
    /// 서버 접속이 종료되면 호출된다.
    /// </summary>
    void OnLeaveServer(ErrorInfo info)
    {
        if (Debug.isDebugBuild && _showDebugLog)
        {
            Debug.Log(">>>>> OnLeaveServer!!"); // Client Log
        }
        // Marks the drop for Update's reconnect and posts the CHAT3 notice in the chat list.
        this.m_state = State.NotConnected;
        m_last_disconnected_time = System.DateTime.Now;
        m_client.Disconnect();

        chatList.AppendSystem(string.Empty, Localization.Localize("CHAT3"));
    }

    /// <summary>
    /// Any reported error drops the connection and leaves the reconnect to Update.
    /// </summary>
    void OnError(ErrorInfo info)
    {
        this.m_state = State.NotConnected;
        this.m_client.Disconnect();

        m_last_error = info.errorType;
        m_last_disconnected_time = System.DateTime.Now;
    }

    void OnWarning(ErrorInfo info)
    {
        if (Debug.isDebugBuild)
        {
            Debug.Log(info.ToString());
        }
        // Resets the reconnect timer without changing the state.
        m_last_disconnected_time = System.DateTime.Now;
    }

    void OnNoRMI(RmiID rmiid)
    {
        if (Debug.isDebugBuild && _showDebugLog)
        {
            Debug.Log(">>>>> [E] No RMI" + rmiid.ToString()); // Client Log
        }
    }

    void OnException(HostID host_id, System.Exception e)
    {
        if (Debug.isDebugBuild && _showDebugLog)
        {
            Debug.Log(">>>>> [E] Exception hostid " + host_id.ToString() + " exception " + e.ToString()); // Client Log
        }
        // Resets the reconnect timer without changing the state.
        m_last_disconnected_time = System.DateTime.Now;
    }

    void OnP2PMemberJoin(HostID memberHostID, HostID groupHostID, int memberCount, ByteArray customField)
    {
    }
    void OnP2PMemberLeave(HostID memberHostID, HostID groupHostID, int memberCount)
    {
    }

    /// <summary>
    /// Pausing disconnects. m_retry_connect is left alone, so Update reconnects after the app
    /// resumes.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            DisConnect();
        }
    }

    // 어플 내에서 종료시 실행.
    void OnApplicationQuit()
    {
        // Disconnects through DisConnect, which sets the state to NotConnected.
        DisConnect();
    }
}
