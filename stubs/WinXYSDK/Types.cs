// Stands in for the maker's meeting SDK.
using System.Collections.Generic;

namespace WinXYSDK
{
    public class CallInfoManaged
    {
        public CallStateManaged callState;
        public string disconnectReason, vcNumber, meetingId, remoteURI, remoteName, remoteTel, remoteDeviceType, append, peerType;
        public CallModeManaged callMode;
    }

    public class CallInfoPureManaged : CallInfoManaged { }

    public class CallStateChangedInfoManaged
    {
        public int callIndex;
        public CallStateManaged state;
        public string reason, vcnumber, meetingId;
    }

    public class IncomingCallInfoManaged { public int callIndex; public CallInfoManaged callInfo; }
    public class CallReplaceInfoManaged { public int callIndex, oldCallIndex; public string newRemoteUri, vcNmuber, newMeetingId; public CallModeManaged callMode; }
    public class CallEventReportInfoManaged { public int callIndex; public CallEventTypeManaged callEventType; public string eventContent; }
    public class CallExceptionInfoManaged { public int callIndex; public string exception; }
    public class ConfereeStateInfoManaged { public int callIndex; }
    public class ConfMgmtInfoManaged
    {
        public bool isChairmanMode, muteIsDisabled, feccIsDisabled, recordIsDisabled, whiteboardIsDisabled, contentIsDisabled;
        public string chairmanUri, layoutMode, operation;
    }
    public class ContentStateInfoManaged { public ContentStateManaged contentState; }
    public class RosterInfoManaged { public int totalParticipants; }
    public class IMNotificationManaged { public string msg; }
    public class RecordStateNotifyManaged { public bool isStart; public string uri; }
    public class RecordStateChangedManaged { public bool isRecorded; public RecordingStateManaged state; public string reason; }
    public class MicArrayBestMicInfoManaged { public int bestMic; }
    public class VideoExceptionInfoManaged { public bool inException; public MediaSourceManaged dataSource; }
    public class MicConnectionStatusManaged { public int channel, status; }

    public class LayoutChangedInfoManaged
    {
        public SDKLayoutInfoManaged[] layoutInfos;
        public bool hasContent, showContent, hasVideoContent;
        public int participantsCount;
    }

    public class SDKLayoutInfoManaged
    {
        public bool isContent, isActiveSpeaker, isVideoMute;
        public uint participantId, feccOri;
        public string remoteID, remoteName, dataSourceID;
        public DevTypeManaged remoteType;
        public LayoutVideoStateManaged layoutVideoState;
    }

    public class MediaDevEventParamManaged { public MediaDevTypeManaged devType; public MediaDevEventManaged devEvent; public string devInstancePath; }
    public class MediaDevInfoManaged { public string symbolicLink, deviceId, devFriendlyName; public AudioDevInfoManaged audioDevInfo; }
    public class AudioDevInfoManaged { public bool bCommunicationsRole; }
    public class ChooseDevParamManaged { public MediaDevTypeManaged devType; public string symbolicLink; public VideoCaptureOrdinalManaged vidCapOrdinal; }
    public class MediaFileInfoManaged { public int width, height; public MediaFileTypeManaged type; }

    public class AIParamManaged { public uint participantId; public FacePositionInfo[] positionVec; }
    public class FacePositionInfo { public int faceId; public ushort left, top, right, bottom; }
    public class AnnotationStateInfoManaged { public int marksize; public AnnotationModeManaged markmode; }
    public class WhiteboardStateInfoManaged { public string reason; public string data { get; set; } }

    public class ClientParamManaged
    {
        public string serverIp, gwIp;
        public ushort serverPort;
        public ulong userId;
        public int startBitrate, uploadBitrate, uploadPkgSize, downloadBitrate, downloadPkgSize;
        public bool isAutoDetect;
    }
    public class StateInfoManaged { public string endpointId; public bool isSend; }
    public class BwTestResultManaged { public BwTestDetailManaged[] recvDetail, sendDetail; }
    public class BwTestDetailManaged { public int bandwidth, setBandwidth, jitter, lostRate, missorder, pktNum, rtt; }
    public class BwTestExceptionManaged { }
    public class DisplayManaged { }
    public class PingResultManaged { }
    public class PingExceptionManaged { }
    public class TracerouteResultManaged { }

    public class AudioDeviceParamManaged { }
    public class MediaDevErrorParamManaged { }
    public class VideoCaptureDevEventParamManaged { }
    public class SourceIDInfoManaged { }
    public class SigMsgInfoManaged { }
    public class CDREventInfoManaged { }
    public class EventReportInfoManaged { }
    public class ExStreamStateManaged { }
    public class ExStreamVideoInfoManaged { }
    public class InspectionInfoManaged { }
    public class MediaFileEventArgMananged { }
    public class MicVolumeInfoManaged { }
    public class CameraOperateManaged { }
    public class VideoStreamRequestInfoManaged { }
    public class AudioMeterInfoManaged { }
}
