// Stands in for the maker's meeting SDK.

namespace WinXYSDK
{
    public interface IWinXYSDKCallbacks
    {
        void onAudioSinkReleased(SourceIDInfoManaged info);
        void onAudioSinkRequested(SourceIDInfoManaged info);
        void onAudioSourceReleased(SourceIDInfoManaged info);
        void onAudioSourceRequested(SourceIDInfoManaged info);
        void onBroadcastRecv(string info);
        void onCallEventReport(CallEventReportInfoManaged info);
        void onCallException(CallExceptionInfoManaged info);
        void onCallInvitation(IncomingCallInfoManaged info);
        void onCallMsgSendRequest(SigMsgInfoManaged info, bool isSurv);
        void onCallReplace(CallReplaceInfoManaged info);
        void onCallStateUpdated(CallStateChangedInfoManaged info);
        void onCDRReport(CDREventInfoManaged info);
        void onConfCall(IncomingCallInfoManaged info);
        void onConfereeStateChanged(ConfereeStateInfoManaged info);
        void onConfMgmtStateChanged(ConfMgmtInfoManaged info);
        void onDualStreamStateChanged(int callIndex, DualStreamStateManaged state, DualStreamModeManaged mode, DualStreamReasonManaged reason);
        void onDummyKeyFrameRequest();
        void onEVBiasChange();
        void onEVBiasReset();
        void onEventReport(EventReportInfoManaged info);
        void onExStreamStateChanged(ExStreamStateManaged info);
        void onExStreamVideoReceived(ExStreamVideoInfoManaged info);
        void onExStreamVideoRemoved(ExStreamVideoInfoManaged info);
        void onFaceDetected();
        void onFileReady();
        void onHoldMedia(int callIndex, bool onHold);
        void onHowlingDetected();
        void onIMNotification(IMNotificationManaged info);
        void onInspectionInfoChange(InspectionInfoManaged info);
        void onLiveStatusNotification(int callIndex, bool isStart, string uri);
        void onMediaException();
        void onMediaFileEvent(MediaFileEventArgMananged arg);
        void onMicArrayBestMicChanged(MicArrayBestMicInfoManaged info);
        void onMicClippingDetected();
        void onMotionDetected();
        void onNetworkIndicatorLevel(int level);
        void onPictureSharingStateChanged(ContentStateInfoManaged contentStateInfo);
        void onRecordExpired();
        void onRecordingStateChanged(RecordStateChangedManaged info);
        void onRecordingStateNotification(RecordStateNotifyManaged info);
        void onRelayInfoChanged();
        void onRosterChanged(RosterInfoManaged rosterInfo);
        void onSetMicVolumeRequest(MicVolumeInfoManaged info);
        void onSocksProxyValidateCompleted(string errorCode);
        void onStartMotor(CameraOperateManaged info);
        void onStopMotor();
        void onStopTiltCamera();
        void onStopZoom();
        void onSurveillanceLayoutInfoChanged(string layoutStr);
        void onUdpBlockReport();
        void onUploadFile();
        void onVideoInputAbnormalDetected(bool bFrozen, bool bPureColor);
        void onVideoInputException(VideoExceptionInfoManaged info);
        void onVideoSourceReleased(SourceIDInfoManaged info);
        void onVideoSourceRequested(VideoStreamRequestInfoManaged info);
        void onVideoStatusChange();
        void onVideoStreamChanged(LayoutChangedInfoManaged info);
        void onContentSendLargeDelayDetected(long sendDelay);
    }
}
