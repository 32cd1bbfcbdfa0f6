// Stands in for the maker's meeting SDK.
using NemoFramework.Module.RestAPI;

namespace NemoFramework.Module.WebSocket
{
    public interface IAccessMgrCallbacks
    {
        void onAccessServerCallMsgReceived(string callMsg, bool isSurv);
        void onAccessServerUserDeviceChanged(DeviceUpdateOp type, UserDevice device);
        void onAccessServerConnChanged(WSConnectionStatus status);
        void onAccessServerScheduleMeetingNotify(ScheduleMeetingContent smContent, ScheduledMeetingMsgType type);
        void onAccessServerScheduleEventNotify(ScheduledEvent scheduleEvent, ScheduledEventType type);
        void onAccessServerDeviceConfigChangedNotify(DeviceConfigs devConfig);
        void onAccessServerFeatureProvisionChangedNotify(FeatureProvision provision);
        void onAccessServerCustomedFeaturesChangedNotify(CustomedFeatures features);
        void onAccessServerInviteCallNotify(CallUrlInfoResponse callInfo);
        void onAccessServerRebootNotify();
        void onAccessServerRecoveryNotify();
        void onAccessServerUpgradeNotify();
        void onAccessServerRecordControlNotify(bool isStart);
        void onAccessServerContentControlNotify(bool isStart);
        void onAccessServerCaptionNotify(CaptionNotify caption);
        void onAccessServerInDRCNotify(InDRCNotify inDRC);
        void onAccessServerDeltaTimeNotify(long deltaTime);
        void onAccessServerVoteSignature(ConfMgmtVoteSignature votesig);
        void onAccessServerVoteSignatureUser(ConfMgmtVoteSignatureUser user);
        void onAccessServerAnswerPublish(ConfMgmtAnswerPublish result);
        void onAccessServerHandDownNotify();
        void onAccessServerValidateMailSuccessed();
        void onAccessServerExpDateInfoUpdate(string expDate, int effectiveDays);
        void onAccessServerUIStateNotify(string uiStateInfo);
        void onAccessServerPortExpireNotify();
        void onAccessServerInspection(bool start, string inspectionid);
        void onAccessServerHangUp();
    }
}
