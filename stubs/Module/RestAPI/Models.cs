// Stands in for the maker's meeting SDK.
using System.Collections.Generic;

namespace NemoFramework.Module.RestAPI
{
    public class LoginResponse { public UserProfile userProfile; }

    public class UserProfile
    {
        public long id, passwordExpireTime;
        public string displayName, cellPhone, email, profilePicture, roundPicture;
        public bool validate;
    }

    public class UserDevice { public long id; public string displayName; }

    public class CallUrlInfoResponse
    {
        public long deviceId;
        public string number, callNumber, dialNumber, callUrl, displayName, numberType, avatar;
        public string[] alias;
        public bool enablePwd;
    }

    public class CallHistory { public int callType; public string callUrl; }
    public class CloudMeetingRoom { public string displayName, meetingNumber, password, hostPassword; public bool hrRecord; }
    public class CloudMeetingNum { public string number; }
    public class AutonetTestServer { public string netTestServer; }
    public class NetToolServerResponse { public string netTestServer; }
    public class NetTestServer { public string name, ip; public ushort port; }
    public class ServerConfigResponse { public NetTestServer netTestServer; public string clientDownloadUrl; }
    public class SitePath { public string enterpriseid, displayName, locationOfSitecode, nettoolserver; public bool isAdded; }
    public class SiteItem { public string enterpriseId, displayName, locationOfSiteCode; public List<PathItem> pathList; }
    public class PathItem { public string networkType, sitePathId; }
    public class RouteOptionsResponse { public List<SiteItem> siteList; public string currentSitePathId; }
    public class VersionResponse { public string versionName, appUrl; public int minSupportVersion; }
    public class Html5Urls { public string liveInfoUrl = "", conferenceJoinUrl = "", shareCenterUrl = "", hostLiveUrl = "", meetingControlUrl = "", scheduleMeetingUrl = ""; }
    public class CustomConfigs { public string customerServiceNemo, customerServicePhone, officialSite; public bool enableLive, enableShareCenter; }
    public class ClientConfigs { public bool enableAutoAnswer, enableCallRecovery, enableNotDisturbIncall, enableWhiteboard, showCallRecovery; }
    public class DeviceConfigs { public DeviceConfig config; }
    public class DeviceConfig { public bool noDisturbIncall, enableCallRecovery, showCallRecovery, enableWhiteboard; public string autoAnswer, allowNemoNumberCall; }

    public class UICustomizationConfigs
    {
        public bool showLive, showShareCenter, showJoinMeeting, showInviteMeeting, showHostMeeting, showScheduleMeeting, showCalendar,
            showRecordInCall, showInviteCall, showImageShare, showUserName, showPassword, showMailbox, enableChangeName,
            enableChangePassword, enableChangeMail, enableCreateLive, enableCreateMeeting, enableHrRecord, showFaceDetect;
        public string customizedEnterpriseLogo4Desktop, customizedEnterpriseName;
    }

    public class ShareConferenceInfoResponse { public string displayName, inviteUrl, password, invokSchema, linkNumber, number, shareUrl, pstnNumber, voiceNumber; }
    public class AiUserInfoResponse { public int userId; public string userName, userNickName, userIdentifyCard, userTitle, userPhone; public bool needUpdate; }
    public class ScheduledEvent { public int type; }
    public class CaptionNotify { public string action, content, location; public int scroll; }
    public class ConfMgmtVoteSignature { public bool stop; public string conferenceNo; public int voteType; public string url; }
    public class ConfMgmtVoteSignatureUser { public string conferenceNo; public string url; }
    public class ConfMgmtAnswerPublish { public string conferenceNo; public string url; }
    public class RecordAuthor { public bool authorize; public string recordingUrl; }
    public class ChargeStorage { public bool available; }

    public class EntContResponse { public List<EntContact> contacts; }
    public class EntContact { public string displayName, number; }
    public class CustomedFeatures { }
    public class FeatureProvision { }
    public class PortExpire { }
    public class SDKUserResponse { }
    public class SDKConferenceResponse { }
    public class SignResponse { }
    public class VoteShortUrlResponse { }
    public class GaosiAnswerUrlResponse { }
}
