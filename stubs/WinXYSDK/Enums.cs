// Stands in for the maker's meeting SDK.
namespace WinXYSDK
{
    public enum WinDeviceType { DEVICE_TYPE_PC_WIN }

    public enum CallStateManaged { CALL_STATE_DISCONNECTED, CALL_STATE_CONNECTING, CALL_STATE_RINGING, CALL_STATE_CONNECTED, Connected = CALL_STATE_CONNECTED, CALL_STATE_CANCELLED, CALL_STATE_RELEASED = CALL_STATE_DISCONNECTED }

    public enum CallModeManaged { SIP, CALL_MODE_VIDEO, CallModeManaged_Audio, CallModeManaged_Meeting }

    public enum CallEventTypeManaged { AVC_CALL_EVENT_MEETING_ROOM_HOLD }

    public enum DualStreamStateManaged { DUAL_STREAM_STOPPED, DUAL_STREAM_STARTING, DUAL_STREAM_SENDING, Sending = DUAL_STREAM_SENDING, DUAL_STREAM_SENDING_FAIL, DUAL_STREAM_STOPPING, DUAL_STREAM_RECVING }

    public enum DualStreamModeManaged
    {
        Auto, SEARCH = Auto, DUAL_STREAM_MODE_AA, DUAL_STREAM_MODE_CONTENT_ONLY, eDSM_Screen = DUAL_STREAM_MODE_CONTENT_ONLY,
        DUAL_STREAM_MODE_BOTH, eDSM_ScreenAudio = DUAL_STREAM_MODE_BOTH, DUALSTREAM_1080P,
        SDK_DUAL_STREAM_NONE, SDK_DUAL_STREAM_AUDIO, DSMODE_AUDIO = SDK_DUAL_STREAM_AUDIO, SDK_DUAL_STREAM_VIDEO, DSMODE_SMALLFILE_H264 = SDK_DUAL_STREAM_VIDEO,
        SDK_DUAL_STREAM_BOTH, DSMODE_MIX = SDK_DUAL_STREAM_BOTH, DSMODE_PPTH264_PPTH264, DSMODE_MAX
    }

    public enum DualStreamTypeManaged { DST_NONE, SCREEN, DUAL_STREAM_SEND, FILE, SDK_DUAL_STREAM_LOCAL_FILE = FILE, REMOTE_VIDEO, eDST_Meeting_Rate, DUALSTREAM_PROTOCOL_HD_H264 }

    public enum DualStreamReasonManaged { }

    public enum ContentStateManaged { CONTENT_SENDING, CONTENT_RECVING }

    public enum MediaSourceManaged { MEDIA_SOURCE_CAM_MAIN, MEDIA_SOURCE_CAM_AUX }

    public enum MediaDevTypeManaged { MDT_VIDEO_CAPTURE, eVideoCapture = MDT_VIDEO_CAPTURE, INPUT, MEDIA_DEV_MIC = INPUT, OUTPUT }

    public enum MediaDevEventManaged { SELECTED, DESELECTED, REMOVED, DEFAULT_DEVICE_CHANGED }

    public enum MediaFileTypeManaged { SDK_M_F_T_NONE, SDK_M_F_T_AUDIO, MFT_AUDIOFILE = SDK_M_F_T_AUDIO, SDK_M_F_T_VEDIO, MFT_VIDEOFILE = SDK_M_F_T_VEDIO, SDK_M_F_T_BOTH, MFT_CMP_VIDEOFILE }

    public enum VideoCaptureOrdinalManaged
    {
        VID_CAP_TYPE_LOCAL, MAIN_CAPTURE_INDEX = VID_CAP_TYPE_LOCAL, eCameraMain = VID_CAP_TYPE_LOCAL, LocalPreview = VID_CAP_TYPE_LOCAL,
        eVCM_Direct_Show = VID_CAP_TYPE_LOCAL, CAMERA_OUTSIDE = VID_CAP_TYPE_LOCAL, MEDIADEVIDX_REALCAPTURE = VID_CAP_TYPE_LOCAL,
        VideoCaptureOrdinalManaged_LOCAL_CAMERA_CONTENT1 = VID_CAP_TYPE_LOCAL, VideoCaptureOrdinal_SecondaryPrimary = VID_CAP_TYPE_LOCAL,
        VID_CAP_TYPE_CONTENT, VICE_CAPTURE_INDEX = VID_CAP_TYPE_CONTENT, VideoCaptureOrdinalManaged_Back2 = VID_CAP_TYPE_CONTENT
    }

    public enum AudioEndpointOrdinalManaged { AUDIO_DEVICE_CONSOLE }

    public enum AudioDeviceTypeManaged { }

    public enum VideoCaptureDevEventManaged { }

    public enum LayoutVideoStateManaged { LARGE, SDK_VIDEO_STATE_RECEIVING_AND_DECODED, REMOTE_CONTENT_RECEIVING }

    public enum DevTypeManaged { DEV_TYPE_UNKNOWN, DEV_TYPE_PSTN }

    public enum RecordingStateManaged { AV_STREAM_RECORD_STOP, AV_STREAM_RECORD_START }

    public enum NetworkTypeManaged { IPV4, IPV6 }

    public enum AnnotationModeManaged { ANNOT_MODE_NOT_SUPPORT, ANNOT_MODE_MARK, ANNOT_MODE_FIXEDMARK, ANNOT_MODE_DRAW, ANNOT_MODE_POLYGON }

    public enum EVoteType { eVT_normal, eVT_register, eVT_enroll, eVT_answer }
}
