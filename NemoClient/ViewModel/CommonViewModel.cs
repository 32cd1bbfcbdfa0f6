using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;
using GalaSoft.MvvmLight;
using log4net;
using NemoFramework.Service;
using WinXYSDK;
using NemoClient.ViewModel.Enums;

namespace NemoClient.ViewModel
{
    /// <summary>
    /// Base of the call window's and the content-only window's view models: the window state,
    /// the in-call hint, and the list of screens and application windows offered for sharing.
    /// </summary>
    public class CommonViewModel : ViewModelBase
    {
        private static ILog log = LogManager.GetLogger(typeof(CommonViewModel).Name);

        /// <summary>
        /// The window this view model drives, and its floating small window.
        /// </summary>
        protected Window srcWin;
        protected Window srcSmallWin;
        protected ConfMgmtInfoManaged mConfInfo = null;
        protected bool mIsSharing = false;
        protected bool isReShareApp = false;

        /// <summary>
        /// Saved size and position of the normal ("N") and small ("S") window.
        /// </summary>
        public Dictionary<string, WindowPositionStatus> windowHistoryStatus = null;

        private WindowState mWindowState = WindowState.Normal;
        private bool mIsEnabled = true;
        private string mMsgString = string.Empty;
        private MsgIncallShowState mMsgIncallState;
        private Brush mContentSendBorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2394dc"));
        private Visibility mContentNormalBtnVisible = Visibility.Visible;
        private Visibility mContentForbiddenBtnVisible = Visibility.Collapsed;

        public ObservableCollection<AppInfoManagedWrapped> AppList { get; } = new ObservableCollection<AppInfoManagedWrapped>();

        /// <summary>
        /// Page of the share picker; pages count from 1.
        /// </summary>
        public int CurrentPage { get; set; } = 1;

        public WindowMode WindowShowMode { get; set; } = WindowMode.NormalWindow;

        /// <summary>
        /// The state before the window was minimized, which NormalWindow restores.
        /// </summary>
        public WindowState LastWindowState { get; set; } = WindowState.Normal;

        /// <summary>
        /// Pause colour of the sharing toolbar.
        /// </summary>
        public Brush Brush_pause { get; } = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#e6a845"));

        /// <summary>
        /// The selected application is kept in AppUIState, where the sharing state machine and the
        /// toolbar read it.
        /// </summary>
        public AppInfoManagedWrapped ShareAppSelectedItem
        {
            get { return AppUIState.getIntance().ShareAppSelectedItem; }
            set { AppUIState.getIntance().ShareAppSelectedItem = value; }
        }

        /// <summary>
        /// Category of the running share, -1 when none; kept in AppUIState like the selected item.
        /// </summary>
        public int currentShareCategory
        {
            get { return AppUIState.getIntance().currentShareCategory; }
            set { AppUIState.getIntance().currentShareCategory = value; }
        }

        public WindowState WindowState
        {
            get { return mWindowState; }
            set
            {
                if (value == WindowState.Minimized && mWindowState != WindowState.Minimized)
                    LastWindowState = mWindowState;
                mWindowState = value;
                RaisePropertyChanged("WindowState");
            }
        }

        public bool IsEnabled
        {
            get { return mIsEnabled; }
            set
            {
                mIsEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }

        public string MsgString
        {
            get { return mMsgString; }
            set
            {
                mMsgString = value;
                RaisePropertyChanged("MsgString");
            }
        }

        /// <summary>
        /// Raised on every set, so the view shows the hint again even when the state is unchanged.
        /// </summary>
        public MsgIncallShowState MsgIncallState
        {
            get { return mMsgIncallState; }
            set
            {
                mMsgIncallState = value;
                RaisePropertyChanged("MsgIncallState");
            }
        }

        public Brush ContentSendBorderBrush
        {
            get { return mContentSendBorderBrush; }
            set
            {
                mContentSendBorderBrush = value;
                RaisePropertyChanged("ContentSendBorderBrush");
            }
        }

        public Visibility ContentNormalBtnVisible
        {
            get { return mContentNormalBtnVisible; }
            set
            {
                mContentNormalBtnVisible = value;
                RaisePropertyChanged("ContentNormalBtnVisible");
            }
        }

        public Visibility ContentForbiddenBtnVisible
        {
            get { return mContentForbiddenBtnVisible; }
            set
            {
                mContentForbiddenBtnVisible = value;
                RaisePropertyChanged("ContentForbiddenBtnVisible");
            }
        }

        public void SetWindowEnableStatus(bool isEnable)
        {
            IsEnabled = isEnable;
        }

        /// <summary>
        /// Shows the string resource named by resourceKey; text that is not a key (a server
        /// message) is shown as it is.
        /// </summary>
        public void HintMessageShow(string resourceKey, MsgIncallShowState state)
        {
            MsgString = Application.Current.TryFindResource(resourceKey) as string ?? resourceKey;
            MsgIncallState = state;
        }

        /// <summary>
        /// Opens the share picker, which has the list built once it has a window handle
        /// (OnWindowHandleAvailable).
        /// </summary>
        public void prepareContentExecute()
        {
            CurrentPage = 1;
            AppUIState.getIntance().OpenShareContentWindow();
        }

        /// <summary>
        /// Lists the whole screen (category 0), the whiteboard where the server enables it (1), a
        /// media file (2), a camera (3) and every top-level window of the other running programs
        /// (category 4).
        /// </summary>
        public void DetermineApplist()
        {
            AppList.Clear();
            AppList.Add(new AppInfoManagedWrapped { AppName = (string)Application.Current.FindResource("workingScreen"), category = 0 });
            if (DataManager.GetInstance().ClientConfigs.enableWhiteboard && DataManager.GetInstance().ShowWhiteboard)
                AppList.Add(new AppInfoManagedWrapped { AppName = (string)Application.Current.FindResource("WHITE_BOARD"), category = 1 });
            AppList.Add(new AppInfoManagedWrapped { AppName = (string)Application.Current.FindResource("MEDIA_SHARING_FILE"), category = 2 });
            AppList.Add(new AppInfoManagedWrapped { AppName = (string)Application.Current.FindResource("OTHER_SHARING_VIDEO"), category = 3 });
            int ownId = Process.GetCurrentProcess().Id;
            foreach (Process process in Process.GetProcesses())
            {
                if (process.Id != ownId && process.MainWindowHandle != IntPtr.Zero && !string.IsNullOrEmpty(process.MainWindowTitle))
                {
                    AppList.Add(new AppInfoManagedWrapped { AppName = process.MainWindowTitle, ProcessId = process.Id, HAppMainWnd = process.MainWindowHandle, category = (int)ShareCategory.ShareAppWindow });
                }
            }
        }

        /// <summary>
        /// The picker can list windows only once it has a handle itself, so the list is read again
        /// then.
        /// </summary>
        public void OnWindowHandleAvailable(IntPtr windowHandle)
        {
            DetermineApplist();
        }

        /// <summary>
        /// Starts sharing the screen or the application window picked in the share picker. A share
        /// of another kind is stopped first and this one restarts when it has stopped; the
        /// application window itself is handed to the capture when the stream reports sending.
        /// </summary>
        public void Action_SelectAppToShare(AppInfoManagedWrapped app)
        {
            int callIndex = AppUIState.getIntance().CallIndex;
            if (app == null || callIndex == -1)
            {
                log.Warn("Action_SelectAppToShare no app selected or no call, callIndex: " + callIndex);
                return;
            }
            currentShareCategory = app.category;
            // The whiteboard, a media file and a camera start as the call window's share menu
            // starts them (CallSessionViewModel.Action_ScreenListBox_selete).
            if (app.category >= 1 && app.category <= 3)
            {
                AppUIState.getIntance().CloseShareContentWindow();
                if (app.category == 1)
                {
                    NemoServiceFactory.getNemoService().startWhiteboard(callIndex, "whiteboard");
                    AppUIState.getIntance().WhiteboardOpenBySelf = true;
                }
                else if (app.category == 2)
                {
                    OpenMediaFile();
                }
                else
                {
                    SetWindowEnableStatus(false);
                    if (AppUIState.getIntance().CallType == UIDialType.ContentOnly)
                        AppUIState.getIntance().OpenSharingCameraSettingWindow_ContentOnly();
                    else
                        AppUIState.getIntance().OpenSharingCameraSettingWindow_CallSession();
                }
                return;
            }
            UIDualStreamSharingType type = app.category == (int)ShareCategory.ShareAppWindow ? UIDualStreamSharingType.App : UIDualStreamSharingType.Screen;
            DualStreamModeManaged mode = AppUIState.getIntance().EnableContentAudio ? DualStreamModeManaged.eDSM_ScreenAudio : DualStreamModeManaged.eDSM_Screen;
            bool canStart = AppUIState.getIntance().PrePlayDualStream(type, mode);

            ShareAppSelectedItem = app;
            mIsSharing = true;
            DataManager.GetInstance().Rect = System.Windows.Forms.Screen.FromHandle(app.HAppMainWnd).Bounds;
            NemoServiceFactory.getNemoService().setSeleteScreenRect(DataManager.GetInstance().Rect);
            AppUIState.getIntance().UIDualStreamSharingType = type;
            AppUIState.getIntance().DualStreamMode = mode;
            AppUIState.getIntance().CloseShareContentWindow();
            if (canStart)
                NemoServiceFactory.getNemoService().dualStreamStart(callIndex, mode, DualStreamTypeManaged.eDST_Meeting_Rate);
        }

        /// <summary>
        /// Shares a local media file picked by the user. A running share of another kind is only
        /// stopped; the file can be shared once it has stopped.
        /// </summary>
        public void OpenMediaFile()
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = "Media Files(*.wmv,*.mp4,*.mpeg,*.avi,*.mov,*.rmvb,*.mkv,*.3gp,*.mp3,*.wav,*.wma)|*.wmv;*.mp4;*.mpeg;*.avi;*.mov;*.rmvb;*.mkv;*.3gp;*.mp3;*.wav;*.wma|All Files(*.*)|*.*";
            if (dialog.ShowDialog() != true)
                return;
            MediaFileInfoManaged info = NemoServiceFactory.getNemoService().getMediaFileType(dialog.FileName);
            if (info.width > 1920 && info.height > 1080)
            {
                HintMessageShow("MEDIA_SHARING_VIDEO_OUTOFRANGE", MsgIncallShowState.MsgIncallShow);
                return;
            }
            if (!AppUIState.getIntance().PrePlayDualStream(UIDualStreamSharingType.MediaLocal))
                return;
            AppUIState.getIntance().MediaSharingFileName = dialog.SafeFileName;
            AppUIState.getIntance().MediaSharingFilePath = dialog.FileName;
            AppUIState.getIntance().UIDualStreamSharingType = UIDualStreamSharingType.MediaLocal;
            // The stream mode follows the file's type, as ContentOnlyWindow.SetDualStreamMode sets
            // it; a type it does not list is shared as audio and video.
            AppUIState.getIntance().DualStreamMode = info.type == MediaFileTypeManaged.SDK_M_F_T_AUDIO ? DualStreamModeManaged.SDK_DUAL_STREAM_AUDIO
                : info.type == MediaFileTypeManaged.SDK_M_F_T_VEDIO ? DualStreamModeManaged.SDK_DUAL_STREAM_VIDEO
                : info.type == MediaFileTypeManaged.SDK_M_F_T_NONE ? DualStreamModeManaged.SDK_DUAL_STREAM_NONE : DualStreamModeManaged.SDK_DUAL_STREAM_BOTH;
            NemoServiceFactory.getNemoService().dualStreamStart(AppUIState.getIntance().CallIndex, AppUIState.getIntance().DualStreamMode, DualStreamTypeManaged.SDK_DUAL_STREAM_LOCAL_FILE);
        }
    }
}
