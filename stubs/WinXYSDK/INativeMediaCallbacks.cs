// Stands in for the maker's meeting SDK.

namespace WinXYSDK
{
    public interface INativeMediaCallbacks
    {
        void onAiFaceRecv(AIParamManaged info);
        void OnAppWindowCaptureState(bool isClosed, bool isOccluded);
        void onAudioDeviceReset(AudioDeviceTypeManaged devType, AudioDeviceParamManaged devParam);
        void onAudioVolumeChanged(AudioDeviceTypeManaged devType, bool bySelf);
        void onCameraCardHasContent(bool hasContent);
        void onMediaDeviceChanged(MediaDevEventParamManaged evtParam);
        void onMediaDeviceError(MediaDevErrorParamManaged errParam);
        void onMicConnectionStatusChanged(MicConnectionStatusManaged statusParam);
        void onVideoCaptureEvent(VideoCaptureDevEventManaged evt, VideoCaptureDevEventParamManaged param);
    }
}
