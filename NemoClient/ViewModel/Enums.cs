namespace NemoClient.ViewModel.Enums
{
    /// <summary>
    /// How an in-call hint is shown: a short notice or a long information text.
    /// </summary>
    public enum MsgIncallShowState
    {
        MsgIncallShow,
        MsgIncallLongInfoShow
    }
}

namespace NemoClient.ViewModel
{
    /// <summary>
    /// Which kind of window the user is in; AppUIState records it when a window is opened.
    /// </summary>
    public enum ClientWindowState
    {
        Login,
        MainwindowShow,
        MainwindowHide,
        InVideoCall,
        InContentOnly
    }

    public enum MainWindowRoute
    {
        CallPage,
        ConferencesPage,
        FoldersPage,
        SettingsPage
    }

    public enum ConfPageRoute
    {
        ConfAddPage,
        ConfMeetingPage
    }

    public enum SetPageRoute
    {
        SetGereralPage,
        SetVideoPage
    }

    /// <summary>
    /// What a dialled number is for: a video call, a content-only call or the meeting manager.
    /// </summary>
    public enum UIDialType
    {
        AudioVideo,
        ContentOnly,
        MeetingMgr
    }

    public enum UICallSessionMode
    {
        CallOnly,
        NemoLive,
        OnlyNemoLive
    }

    public enum UIDualStreamSharingType
    {
        NONE,
        Screen,
        App,
        MediaLocal,
        MediaUrl,
        Camera
    }

    /// <summary>
    /// Layouts for received content. The layout button steps through them in this order and wraps
    /// from TWO_PIC_SYMMETRIC back to the first. DEFAULT is the content-priority layout, so the
    /// speaker-style branches that test DEFAULT also serve MULTI_PIC_CONTENT_HIGH_PRIORITY.
    /// </summary>
    public enum UILayoutContentRecvMode
    {
        MULTI_PIC_CONTENT_HIGH_PRIORITY,
        DEFAULT = MULTI_PIC_CONTENT_HIGH_PRIORITY,
        MULTI_PIC_ACTIVE_HIGH_PRIORITY,
        TWO_PIC_PIP,
        CONTENT_ONLY,
        TWO_PIC_SYMMETRIC
    }

    /// <summary>
    /// Share categories of AppInfoManagedWrapped; 4 is a single application window.
    /// </summary>
    public enum ShareCategory
    {
        ShareAppWindow = 4
    }

    public enum WindowMode
    {
        NormalWindow,
        SmallWindow,
        MiniWindow
    }

    public enum CallSessionState
    {
        eCallInit,
        eCalling,
        eAudioCalling,
        eIncomingCall,
        eCallConnected,
        eCallFailure,
        eCallLongInfoFailure,
        eCallRequirePassword,
        eDropping
    }

    public enum UserCallState
    {
        CallStateInit,
        CAllStateFailToGetUrl
    }

    public enum ELoginState
    {
        E_LOGIN_INIT,
        E_LOGIN_LOGING,
        E_LOGIN_SUCCUSS,
        E_LOGIN_FAIL_USER_PASSWORD,
        E_LOGIN_FAIL_NOT_ENTERPRISE,
        E_LOGIN_FAIL_UNKNOWN
    }

    public enum EDeviceType
    {
        EDTUnknown,
        EDTNemo,
        EDTCloudMeetingRoom,
        EDTGroup,
        EDTH323,
        EDTBRUCE,
        EDTTVBOX,
        EDTAPP
    }

    /// <summary>
    /// Values of ScreenInfo.Tag in the sharing menu.
    /// </summary>
    public static class MoreOptionTag
    {
        public const int SHARE_DOC = 0;
        public const int SHARE_MEDIA = 1;
        public const int SHARE_WHITEBOARD = 2;
        public const int SHARE_CAMERA = 3;
    }
}
