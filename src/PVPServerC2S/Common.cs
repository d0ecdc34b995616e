using Nettention.Proud;
using System;

// For refereces to common types: 
// * Basic types in C#, C++, and .NET (e.g. Int32, String, Byte[])
// * Nettention.Proud.Message
// * Nettention.Proud.HostID
// * Nettention.Proud.RmiID


namespace PVPServerC2S
{
    /// <summary>
    /// 자동 생성 코드임. 이 코드를 수정하는 것은 비추천.
    /// Declaring common contants. This is used both by proxy and stub.
    /// </summary>
    public class Common
    {
        //
        // RMI IDs
        //

        public const RmiID Login = (RmiID)3001;
        public const RmiID SendChat = (RmiID)3002;
        public const RmiID JoinChannel = (RmiID)3003;
        public const RmiID CloseMe = (RmiID)3004;
        public const RmiID SendMyPartyInfo = (RmiID)3005;
        public const RmiID SendMyPartyInfo2 = (RmiID)3006;
        public const RmiID SendMyPartyInfo3 = (RmiID)3007;
        public const RmiID SendMyLowRankPartyInfo = (RmiID)3008;
        public const RmiID SendMyPartyInfo4 = (RmiID)3009;
        public const RmiID SendMyLowRankPartyInfo2 = (RmiID)3010;
        public const RmiID JoinGuildChannel = (RmiID)3011;
        public const RmiID SendGuildChat = (RmiID)3012;
        public const RmiID LoginByHash = (RmiID)3013;
        public const RmiID SendMyPartyInfo5 = (RmiID)3014;
        public const RmiID SendMyLowRankPartyInfo3 = (RmiID)3015;
        public const RmiID SendMyPartyInfo6 = (RmiID)3016;
        public const RmiID SendMyLowRankPartyInfo4 = (RmiID)3017;
        public const RmiID SPI_V7 = (RmiID)3018;
        public const RmiID SPI_L_V7 = (RmiID)3019;
        public const RmiID KBLogin = (RmiID)3020;


        /// <summary>
        /// Lists every id above; a new id must be added here too.
        /// </summary>
        public static RmiID[] RmiIDList = { Login, SendChat, JoinChannel, CloseMe, SendMyPartyInfo, SendMyPartyInfo2, SendMyPartyInfo3, SendMyLowRankPartyInfo, SendMyPartyInfo4, SendMyLowRankPartyInfo2, JoinGuildChannel, SendGuildChat, LoginByHash, SendMyPartyInfo5, SendMyLowRankPartyInfo3, SendMyPartyInfo6, SendMyLowRankPartyInfo4, SPI_V7, SPI_L_V7, KBLogin };
    };
}
