// Stands in for the maker's meeting SDK.
using System.Collections.Generic;
using WinXYSDK;

namespace NemoFramework.Service.Types
{
    public class DBLoginUserInfo { public string userID, password; public bool storePassword, autoLogin; public long date; }

    public class DBAppSettingsInfo { public string userId, videoInID, audioInID, audioOutID; }

    public class DBAddressInfo { public string mServerAddress; public int mHttpPort = 80, mHttpsPort = 443; }

    public class DBProxyInfo
    {
        public int type, port, udpType, udpPort, socks5Type, socks5Port;
        public string host, udpHost, socks5Host, username, password, displayName;
    }

    public class DBServerRouteConfig { public Dictionary<string, string> mUserSelectedSiteCode = new Dictionary<string, string>(); }

    public class DBCallRecordInfo
    {
        public string id, displayName, dialNumber, portrailUrl;
        public int type, category;
        public bool needPassword;
        public long date;
    }

    public class DBScheduleInfo { }

    public class DBAutoRecallInfo
    {
        public string mCurrentUser, mVcNumber, mDisconnectReason;
        public long mLastIncallTime;
        public bool mRecoveryingCall;
        public CallStateManaged mCallState;
        public int mRetryCount;

        /// <summary>
        /// A call that ended other than normally ("STATUS_OK") may be placed again.
        /// </summary>
        public static bool IsReCallReason(string reason)
        {
            return !string.IsNullOrEmpty(reason) && reason != "STATUS_OK";
        }
    }

    public class MakeCallInfo
    {
        public string callee_uri, append, live_id, hide_id, associated_entity;
        public int call_mode;
        public string[] callee_uri_alias;
    }

    public class AcceptCallInfo { public int call_index, call_mode; public string callee_uri; public bool replace; }

    public class CommonDebugConfig { public bool upgradeEnable = true; }
}
