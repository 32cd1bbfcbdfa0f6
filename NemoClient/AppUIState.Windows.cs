/*
 * Opens, positions and closes the client's windows on the single AppUIState instance. Each window
 * kind has a private field that caches one instance. The Open methods reach a window through the
 * capitalized property of matching name, then set its owner, start position or Topmost flag before
 * showing it. The Close methods close the cached window and set the field back to null, since a
 * closed WPF window cannot be shown again. Owners are picked from whichever of the login, main,
 * call-session or content-only windows exists or is visible. ClientWindowStat records whether the
 * user is at login, in the main window, in a video call or in content-only mode.
 */
using NemoClient.Locator;
using NemoFramework.Module.DataCenter;
using NemoFramework.Module.RestAPI;
using NemoFramework.Module.WebSocket;
using NemoFramework.Service;
using NemoFramework.Service.Types;
using NemoClient.View;
using NemoClient.View.CallWindows;
using NemoClient.ViewModel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using WinXYSDK;
using System.Net.Sockets;
using System.Collections.ObjectModel;
using System.Collections.Concurrent;
using System.Windows.Media;
using System.Security.Cryptography;
using System.Web;
using System.Drawing;
using System.Windows.Forms;
using System.Web.Script.Serialization;
using System.Windows.Interop;
using System.Threading;
using Newtonsoft.Json;
using UICommons.Model;
using System.Security;
using log4net;
using NemoFramework.Module.Log;

namespace NemoClient
{
    partial class AppUIState : INemoServiceObserver,
                        INativeMediaCallbacks,
                        ILogUploaderCallbacks,
                        IRestAPICallBacks,
                        IDatabaseMgrCallbacks,
                        IAccessMgrCallbacks,
                        IWinXYSDKCallbacks,
                        IWhiteboardMgrCallbacks,
                        IAnnotationMgrCallbacks,
                        IWinNetToolCallbacks
    {

        #region members

        //window management
        private WindowStatistics mStatistics = null;
        /// <summary>
        /// Each window field holds at most one cached instance. The Close methods null the field
        /// after closing, so a closed window is never handed out again, while the Open methods go
        /// through the matching property rather than the field.
        /// </summary>
        private LoginWindow mLoginWindow = null;
        private ProxySetWindow mProxySetWindow = null;
        private MainWindow mMainCtlWindow = null;
        private MeetingManagerWindow mMeetingManagerWindow = null;
        public CallSessionWindow mCallSessionWindow = null;
        private CallStatisticWindow mCallStatisticWindow = null;
        private ContentSendWindow mContentSendWindow = null;
        public ContentOnlyWindow mContentOnlyWindow = null;
        private UpgradeWindow mUpgradeWindow = null;
        private HostLiveWindow mHostLiveWindow = null;
        private ShareCenterPlayWindow mShareCenterPlayWindow = null;
        private SettingWindow mSettingWindow = null;
        private DTMFWindow mDTMFWindow = null;
        private InviteCallWindow mInviteCallWindow = null;
        private FeccOpWindow mFeccWindow = null;
        private ShareContentWindow mShareContentWindow = null;
        private SharingCameraSettingWindow mSharingCameraSettingWindow = null;
        private MediaFileShareWindow mShareMediaWindow = null;
        private CameraShareWindow mCameraShareWindow = null;
        private ContentSendFailHintWindow mContentSendFailHintWindow = null;
        private ScheduleMeetingWindow mScheduleMeetingWindow = null;
        private WhiteboardWindow mWhiteboardWindow = null;
        private AnnotationWindow mAnnotationWindow = null;
        // The annotation window is the window over the shared content that remote annotation modes switch.
        private AnnotationWindow mSharedContentWindow { get { return mAnnotationWindow; } }
        private ContentRecvAnnotationMenu mAnnotationMenu = null;
        private RegisterWindow mRegisterWindow = null;
        private IncomingCallWindow mIncomingCallWindow = null;
        private PopupNotify mNotify = null;
        #endregion
        #region property
        public bool bActiveUCToolBar = false;

        /// <summary>
        /// The routes start on the conferences page, the add-conference page and the general
        /// settings page until something assigns them.
        /// </summary>
        private MainWindowRoute mMainWindowRoute = MainWindowRoute.ConferencesPage;
        private ConfPageRoute mConfPageRoute = ConfPageRoute.ConfAddPage;
        private SetPageRoute mSetPageRoute = SetPageRoute.SetGereralPage;
        private System.Timers.Timer updateScreenTimer = null;
        private Dictionary<string, System.Drawing.Rectangle> mAllScreenRect = new Dictionary<string, System.Drawing.Rectangle>();
        private string mSharingScreen = string.Empty;
        private string latestVersionUrl = string.Empty;
        private string latestVersionName = string.Empty;
        private bool mandatoryUpgrade = false;
        private Regex verionReg = new Regex("^(\\d+)\\.(\\d+)\\.(\\d+)\\.(\\d+)$");
        private bool mUpgradeCkeckAuto = true;
        private DeviceInfo mSelectDevice = null;
        private int mCallIndex = -1;
        private UIDialType mCallType = UIDialType.AudioVideo;
        public CallStateManaged mCallState = default(CallStateManaged);
        private bool mIsScheduledMeeetingControl = false;
        private UIDualStreamSharingType mUIDualStreamSharingType = UIDualStreamSharingType.NONE;
        public DualStreamStateManaged mDualStreamState = default(DualStreamStateManaged);
        private string mSharingLocalCameraLink = string.Empty;
        private string mContentOnlyConnectNum = string.Empty;
        private string mMediaSharingFile = string.Empty;
        private string mMediaSharingPath = string.Empty;
        private string mLiveConfNo = string.Empty;
        private string mHostLiveQuery = string.Empty;
        private string mLiveId = string.Empty;
        private string mLiveNumber = string.Empty;
        private string mShareCenterUrl = string.Empty;
        private string mMeetingRoomDisplayName = string.Empty;
        private string mMeetingRoomNumber = string.Empty;
        private string mScheduledMeeetingId = string.Empty;
        private string mScheduledMeeetingTitle = string.Empty;
        private string mEditScheduledMeeetingUrl = string.Empty;
        private string mLiveAction = string.Empty;
        private string mLoginPassword = string.Empty;
        private string mSecurityKey = string.Empty;
        private string mDisplayName = string.Empty;
        private DualStreamModeManaged mDualStreamMode = DualStreamModeManaged.Auto;
        private Html5Urls mHtml5Urls = new Html5Urls();
        private UserProfile mUserProfile = new UserProfile();
        private UserDevice mUserDevice = new UserDevice();
        private bool mUserInEnterprise = true;
        private List<UserDevice> mUserDeviceList = new List<UserDevice>();
        private UICallSessionMode mCallSessionMode = UICallSessionMode.CallOnly;
        private UserLoginInfo mLoginUserInfo = new UserLoginInfo();
        private ScheduledEvent mScheduledEvent = new ScheduledEvent();
        private CloudMeetingRoom mCloudMeetingRoom = new CloudMeetingRoom();
        private CommonDebugConfig mCommonDebugConfig = new CommonDebugConfig();
        private DBAppSettingsInfo mAppSettngsInfo = new DBAppSettingsInfo();
        private DBAppSettingsInfo mAppSettinsHistoryInfo = new DBAppSettingsInfo();
        public DBServerRouteConfig mNetTestDBConfig = new DBServerRouteConfig();
        public NetTestServer mNetTestServer = new NetTestServer();
        public NetTestServer mNetTestServer_auto = new NetTestServer();
        private string mTempServerip = string.Empty;
        public ResourceDictionary mLanguageDict = new ResourceDictionary();
        public ResourceDictionary mCountryCode = new ResourceDictionary();
        private ObservableCollection<SitePath> mNetTestList = new ObservableCollection<SitePath>();
        private ObservableCollection<RouteItem> mRouteItemList = new ObservableCollection<RouteItem>();
        private ObservableCollection<SiteItem> mSiteItemList = new ObservableCollection<SiteItem>();
        private ObservableCollection<string> mLanguageList = new ObservableCollection<string>();
        /// <summary>
        /// Read from the application resources when used: the singleton is built (App.SetLanguageDictionary)
        /// before the string dictionaries are merged.
        /// </summary>
        private string mWorkingScreen => (string)System.Windows.Application.Current.FindResource("workingScreen");
        public bool mNoCallFunction = false;
        public bool EnableContentAudio = false;
        public string CallMeetingId = string.Empty;

        /// <summary>
        /// 临时变量,之前的参数保留
        /// </summary>
        public DBProxyInfo ProxyInfo { get; set; } = new DBProxyInfo();

        /// <summary>
        /// 会议标题
        /// </summary>
        public string Topic { get; set; } = string.Empty;
        private bool mAnonNeedCall = false;
        public bool IsSchemeCallAutoLogin { get; set; } = false;
        public bool IsOnlineStartup { get; set; } = false;
        public bool IsMeetingOwner { get; set; } = false;
        public bool IsMeeting { get; set; } = false;
        /// <summary>
        /// 加入匿名会议参数
        /// </summary>
        public bool mAnonymousLogin = false;

        public bool mAnonymousCall = false;

        public string mAnonFulllStr = string.Empty;

        public string mAnonCodeStr = string.Empty;

        public string mAnonAddrStr = string.Empty;

        /// <summary>
        /// 是否有密码匿名会议(外部传入)
        /// </summary>
        public bool StraightJoinAnonMeeting = false;

        public bool SchemeCallHasPwd = false;
        public string SchemeCallPwd = string.Empty;
        public bool mIsLoginSuccessed = false;
        public bool mQuitWhenCallFinish = false;
        public string mSchemeCallURLStr { get; set; } = string.Empty;

        /// <summary>
        /// 是否回到主页面 key
        /// </summary>
        public int IsNeedRestartTag { get; set; } = -1;

        /// <summary>
        /// 会议类型
        /// </summary>
        public int ForceID { get; set; } = -1;
        public uint ForcedCap { get; set; } = 0;

        public bool ForceLayoutIsVideoMute { get; set; } = false;

        public int MaxCell { get; set; } = -1;
        public uint MaxCellOri { get; set; } = 0;

        public bool MaxCellIsVideoMute { get; set; } = false;
        #endregion

        /// <summary>
        /// 窗口栈
        /// </summary>
        public ViewModel.ClientWindowState ClientWindowStat = ViewModel.ClientWindowState.Login;

        /// <summary>
        /// 被叫通知状态切换
        /// </summary>
        public bool IsIncomingCall = false;

        #region members
        /// <summary>
        /// 本端预览包括在多方会议时是否镜像翻转
        /// </summary>
        public bool IsLocalPreviewFlip { get; set; } = false;
        /// <summary>
        /// 会议主持人可以在会议管理中设置 禁用FECC
        /// </summary>
        public bool IsConfMgrEnableFecc { get; set; } = true;

        private bool mIsAnnotationOpenBySelf = false;

        #endregion

        #region SDK properties

        private AppInfoManagedWrapped shareAppSelectedItem = null;

        #endregion

        private bool mSoftCallInvitation = false;
        private bool IsRecvImageContent = false;
        private LayoutChangedInfoManaged mStreamInfo = null;
        public RouteOptionsResponse routeOptions = null;
        private DBAutoRecallInfo mAutoRecallInfo = new DBAutoRecallInfo();
        private System.Timers.Timer mRecallRecordTimer = null;
        private System.Timers.Timer callingTipTimer = null;
        private bool isIncommingCall = false;
        public AudioMeterInfoManaged[] audioMeterInfos = null;
        private System.Timers.Timer mSyncRemoteVolumeTimer = null;
        private bool alreadyShow = false;
        public int currentShareCategory { get; set; } = -1;

        /// <summary>
        /// The constructor is private, so getIntance is the only way to obtain an instance, and
        /// every window field below is shared through that one object.
        /// </summary>
        private AppUIState()
        {
        }
        #region singleton

        // singleton (double check lock)
        public static AppUIState getIntance()
        {
            // The unlocked null test lets every call after creation return without taking the
            // lock.
            if (gInstance == null) // (1)
            { // (2)
                lock (lockObj)
                {
                    // Tested again inside the lock because another thread may have created the
                    // instance between the first test and acquiring lockObj. Without this second
                    // check, two instances could be built and the later assignment would replace
                    // the first.
                    if (gInstance == null) // (3)
                    { // (4)
                        gInstance = new AppUIState(); // (5)
                    }
                }
            }
            return gInstance; // (6)
        }
        #endregion


        #region #window Management

        /// <summary>
        /// Resets ClientWindowStat to Login and gives the login view model the saved LoginUserInfo.
        /// Only then is the window shown, so its fields are filled before it appears.
        /// </summary>
        public void OpenLoginWindow()
        {
            ClientWindowStat = ViewModel.ClientWindowState.Login;
            LoginViewModel Vm = LoginWindow.DataContext as LoginViewModel;
            Vm.InitLogin(LoginUserInfo);
            LoginWindow.Show();
        }

        /// <summary>
        /// The owner follows ClientWindowStat: the login window in the Login state and the main
        /// window in MainwindowShow. In any other state, such as InVideoCall, neither test matches
        /// and the owner keeps whatever value the cached window already had.
        /// </summary>
        public void OpenProxySetWindow()
        {
            try
            {
                if (mLoginWindow != null && ClientWindowStat == ViewModel.ClientWindowState.Login)
                {
                    ProxySetWindow.Owner = mLoginWindow;
                }
                if (mMainCtlWindow != null && ClientWindowStat == ViewModel.ClientWindowState.MainwindowShow)
                {
                    ProxySetWindow.Owner = mMainCtlWindow;
                }
                ProxySetWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // ShowDialog blocks until the proxy dialog closes. Any exception from opening it
                // is logged and not passed to the caller.
                ProxySetWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        public void CloseProxySetWindow()
        {
            if (mProxySetWindow != null)
            {
                mProxySetWindow.Close();
                mProxySetWindow = null;
            }
        }

        /// <summary>
        /// An anonymous login never gets the main window. The method returns before touching
        /// ClientWindowStat, so the recorded state stays as it was.
        /// </summary>
        public void OpenMainControlWindow()
        {
            if (mAnonymousLogin)
            {
                log.Info("anonymous login can not show main window");
                return;
            }
            ClientWindowStat = ViewModel.ClientWindowState.MainwindowShow;
            MainControlWindow.Show();
        }

        public void OpenMeetingManagerWindow()
        {
            MeetingManagerWindow.Show();
        }

        /// <summary>
        /// Sets InVideoCall before showing. OpenProxySetWindow then matches neither of its owner
        /// cases for as long as this state holds.
        /// </summary>
        public void OpenCallSessionWindow()
        {
            ClientWindowStat = ViewModel.ClientWindowState.InVideoCall;
            CallSessionWindow.Show();
        }

        /// <summary>
        /// Both checks run in order. When the call-session and content-only windows are both
        /// visible, the content-only window ends up as owner because it is assigned last.
        /// </summary>
        public void OpenRegistrationWindow()
        {
            if (mCallSessionWindow != null && mCallSessionWindow.IsVisible == true)
            {
                RegistrationWindow.Owner = mCallSessionWindow;
            }
            if (mContentOnlyWindow != null && mContentOnlyWindow.IsVisible == true)
            {
                RegistrationWindow.Owner = mContentOnlyWindow;
            }

            RegistrationWindow.Show();
        }

        /// <summary>
        /// Unlike the registration window, this prefers the call-session window through else-if. It
        /// only tests that the fields are set, not that the windows are visible.
        /// </summary>
        public void OpenQuizTipWindow()
        {
            if (mCallSessionWindow != null)
            {
                QuizTipWindow.Owner = mCallSessionWindow;
            }
            else if (mContentOnlyWindow != null)
            {
                QuizTipWindow.Owner = mContentOnlyWindow;
            }

            if (QuizTipWindow != null)
            {
                QuizTipWindow.Show();
            }
        }

        public void OpenQuizWindow()
        {
            if (mCallSessionWindow != null)
            {
                QuizWindow.Owner = mCallSessionWindow;
            }
            else if (mContentOnlyWindow != null)
            {
                QuizWindow.Owner = mContentOnlyWindow;
            }
            if (QuizWindow != null)
            {
                QuizWindow.Show();
            }
        }

        /// <summary>
        /// A second open does not create another statistics window. An existing one is only
        /// restored from minimized, and the method returns without activating it or changing its
        /// owner.
        /// </summary>
        public void OpenCallStatisticWindow()
        {
            if (mCallStatisticWindow != null)
            {
                if (mCallStatisticWindow.WindowState == WindowState.Minimized)
                {
                    mCallStatisticWindow.WindowState = WindowState.Normal;
                }
                return;

            }

            // The owner is the call-session field. When no call window is cached, Owner is set to
            // null and the statistics window opens unowned.
            CallStatisticWindow.Owner = mCallSessionWindow;
            CallStatisticWindow.Show();
        }

        /// <summary>
        /// 打开发送内容窗口
        /// </summary>
        public void OpenContentSendWindow()
        {
            // A failure to show the capture window is logged together with whether each of the two
            // session windows was cached at that moment. The exception does not reach the caller.
            try
            {
                CaptureContentWindow.Show();

            }
            catch (Exception ex)
            {
                string callSessionWindowState = mCallSessionWindow == null ? "null" : "not null";
                string contentOnlyWindowState = mContentOnlyWindow == null ? " null" : "not null";
                log.Error(String.Format("devuser--> open CaptureContentWindow failed ! mCallSessionWindow : {0}  mContenRecvWindow : {1}", callSessionWindowState, contentOnlyWindowState), ex);
            }
        }

        /// <summary>
        /// 设置双流位置信息
        /// </summary>
        /// <param name="mRect"></param>
        public void SetContentWindowsLocation(System.Drawing.Rectangle mRect)
        {
            // Only moves a content send window that is already cached. It never creates one, so
            // calling it before that window exists does nothing.
            if (mContentSendWindow != null)
                mContentSendWindow.SetLocation(mRect);
        }
        /// <summary>
        /// ClientWindowStat changes to InContentOnly only when the toolbar is hidden. With the
        /// default false, the state keeps its previous value, such as InVideoCall.
        /// </summary>
        public void OpenContentRecvWindow(bool isHideToolBar = false)
        {
            if(isHideToolBar)
                ClientWindowStat = ViewModel.ClientWindowState.InContentOnly;

            ContentOnlyWindow.Show(isHideToolBar);
        }

        /// <summary>
        /// Init runs through the property before the owner is chosen. The owner is the main window
        /// when its mIsShow flag is true, otherwise the login window if one is cached. Errors are
        /// logged with the full exception text.
        /// </summary>
        public void OpenUpgradeWindow()
        {
            try
            {
                UpgradeWindow.Init();
                if (mMainCtlWindow != null && mMainCtlWindow.mIsShow == true)
                {
                    mUpgradeWindow.Owner = mMainCtlWindow;
                }
                else if (mLoginWindow != null) 
                {
                    mUpgradeWindow.Owner = mLoginWindow;
                }                
                if(mUpgradeWindow != null) 
                    mUpgradeWindow.Show();
            }
            catch(Exception ex)
            {
                log.Error(String.Format("UpgradeWindow Show error,reason: {0}", ex.ToString()));
            }
        }

        public void OpenHostLiveWindow()
        {
            // The main window is hidden rather than closed, so mMainCtlWindow keeps its instance
            // and can be shown again later.
            HostLiveWindow.Show();
            MainControlWindow.Hide();
        }

        public void OpenShareCenterPlayWindow()
        {
            ShareCenterPlayWindow.Show();
        }

        /// <summary>
        /// A fresh guide window is created on each call and shown modally over the main window
        /// after SetMainWindowShadow(0.9). This method makes no further SetMainWindowShadow call
        /// after the dialog returns.
        /// </summary>
        public void OpenEnterpriseGuideWindow()
        {
            EnterpriseGuideWindow window = new EnterpriseGuideWindow();
            SetMainWindowShadow(0.9);

            window.Owner = mMainCtlWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ShowDialog();
        }

        /// <summary>
        /// Created anew on each call, with no owner, and shown modelessly. Repeated calls can
        /// therefore leave several instances open at once.
        /// </summary>
        public void OpenPasswordExpiredCountDownWindow()
        {
            PasswordExpiredCountDownWindow window = new PasswordExpiredCountDownWindow();
            window.Show();
        }

        /// <summary>
        /// Topmost is recomputed on every open from the call view model's mCallLayoutAiOn. A cached
        /// settings window therefore follows the current value, not the one it had when first
        /// shown. The DTMF, invite and FECC windows below repeat this pattern.
        /// </summary>
        public void OpenSettingWindow()
        {
            SettingWindow.Owner = mCallSessionWindow;
            if (ViewModelLocator.Instance.CallSessionVM.mCallLayoutAiOn == true)
            {
                SettingWindow.Topmost = true;
            }
            else
            {
                SettingWindow.Topmost = false;
            }
            SettingWindow.Show();
        }

        public void OpenDTMFBoardWindow()
        {
            DTMFWindow.Owner = mCallSessionWindow;
            if (ViewModelLocator.Instance.CallSessionVM.mCallLayoutAiOn == true)
            {
                DTMFWindow.Topmost = true;
            }
            else
            {
                DTMFWindow.Topmost = false;
            }
            DTMFWindow.Show();
        }

        public void OpenInviteCallWindow()
        {
            InviteCallWindow.Owner = mCallSessionWindow;
            if (ViewModelLocator.Instance.CallSessionVM.mCallLayoutAiOn == true)
            {
                InviteCallWindow.Topmost = true;
            }
            else
            {
                InviteCallWindow.Topmost = false;
            }
            InviteCallWindow.Show();
        }
        /// <summary>
        /// The owner is the call-session field. When it is null, the repositioning below is skipped
        /// and the panel keeps its previous Left and Top.
        /// </summary>
        public void OpenFECCWindow()
        {
            FECCWindow.Owner = mCallSessionWindow;
            if (mCallSessionWindow != null)
            {
                CallSessionWindow window = mCallSessionWindow;
                // Places the panel against the right side of the call window, left of the
                // ColumnNemoLive column with a 20-unit gap, and centers it vertically. With Left
                // 100, Width 1280, panel width 200 and column width 300, Left = 100 + 1280 - 20 -
                // 200 - 300 = 860. With Top 50, Height 720 and panel height 400, Top = 50 + (720 -
                // 400) / 2 = 210.
                mFeccWindow.Left = window.Left + window.Width - 20 - getIntance().FECCWindow.Width - window.ColumnNemoLive.Width.Value;
                mFeccWindow.Top = window.Top + (window.Height - getIntance().FECCWindow.Height) / 2;
            }
            if (ViewModelLocator.Instance.CallSessionVM.mCallLayoutAiOn == true)
            {
                FECCWindow.Topmost = true;
            }
            else
            {
                FECCWindow.Topmost = false;
            }
            // Capability state is refreshed before Show on every open, including when the panel is
            // a cached window.
            FECCWindow.updatePidDevCapability();
            FECCWindow.Show();
        }
        /// <summary>
        /// The share picker attaches to whichever session window is cached, preferring the call
        /// window. Owner, DataContext and ParentWin are set together, so a picker over the call
        /// window uses CallSessionVM and "call", while one over the content-only window uses
        /// ContentRecvVM and "content".
        /// </summary>
        public void OpenShareContentWindow()
        {
            try
            {
                if (mCallSessionWindow != null)
                {
                    ShareContenWindow.Owner = mCallSessionWindow;
                    ShareContenWindow.DataContext = ViewModelLocator.Instance.CallSessionVM;
                    ShareContenWindow.ParentWin = "call";
                }
                else if (mContentOnlyWindow != null)
                {
                    ShareContenWindow.Owner = mContentOnlyWindow;
                    ShareContenWindow.DataContext = ViewModelLocator.Instance.ContentRecvVM;
                    ShareContenWindow.ParentWin = "content";
                }
                // Topmost always reads the call-session view model, even when the picker is
                // attached to the content-only window.
                if (ViewModelLocator.Instance.CallSessionVM.mCallLayoutAiOn == true)
                {
                    ShareContenWindow.Topmost = true;
                }
                else
                {
                    ShareContenWindow.Topmost = false;
                }
                ShareContenWindow.Show();

            }
            catch (Exception ex)
            {
                // On failure the cached field is dropped, so the next open does not reuse a window
                // left half-configured.
                mShareContentWindow = null;
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Returns the WPF dialog result: true or false as the window sets it, or null when it
        /// closes without setting one. This variant sets no owner or start location, so the cached
        /// window keeps whatever it already has.
        /// </summary>
        public bool? OpenSharingCameraSettingWindow()
        {
            return SharingCameraSettingWindow.ShowDialog();
        }

        /// <summary>
        /// This variant and the next differ only in owner, content-only or call-session, and both
        /// center the dialog over that owner.
        /// </summary>
        public bool? OpenSharingCameraSettingWindow_ContentOnly()
        {
            SharingCameraSettingWindow.Owner = mContentOnlyWindow;
            SharingCameraSettingWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            return SharingCameraSettingWindow.ShowDialog();
        }

        public bool? OpenSharingCameraSettingWindow_CallSession()
        {
            SharingCameraSettingWindow.Owner = mCallSessionWindow;
            SharingCameraSettingWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            return SharingCameraSettingWindow.ShowDialog();
        }

        public void OpenShareMediaWindow()
        {
            ShareMediaWindow.Show();
        }
        public void OpenShareCameraWindow()
        {
            ShareCameraWindow.Show();
        }
        public void OpenContentSendFailHintWindow()
        {
            ContentSendFailHintWindow.Show();
        }
        /// <summary>
        /// Shown modelessly over the main window after SetMainWindowShadow(0.9). Init runs on every
        /// open, so a cached window is reinitialized each time. CloseScheduleMeetingWindow passes 1
        /// when it closes the window.
        /// </summary>
        public void OpenScheduleMeetingWindow()
        {
            SetMainWindowShadow(0.9);
            ScheduleMeetingWindow.Owner = mMainCtlWindow;
            ScheduleMeetingWindow.Init();
            ScheduleMeetingWindow.Show();
        }
        /// <summary>
        /// A new window is created on each call and shown modally over the main window. The shadow
        /// is applied just before ShowDialog blocks.
        /// </summary>
        public void OpenTimeErrorWindow()
        {
            LocalTimeErrorWindow window = new LocalTimeErrorWindow();
            window.Owner = mMainCtlWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            SetMainWindowShadow(0.9);
            window.ShowDialog();   
        }

        #region password modify
        /// <summary>
        /// Records whether the most recent password change was opened from the main window.
        /// OpenPasswordModifyWindow writes it on every call.
        /// </summary>
        public bool mIsMainwindowOpen = true;
        /// <summary>
        /// Only the main-window case sets an owner and calls SetMainWindowShadow, with 0.7 rather
        /// than the 0.9 used by other main-window dialogs. Otherwise the window opens unowned and
        /// modeless.
        /// </summary>
        public void OpenPasswordModifyWindow(bool isMainwindow)
        {
            mIsMainwindowOpen = isMainwindow;
            ChangePasswordWindow window = new ChangePasswordWindow();
            if (isMainwindow)
            {
                window.Owner = mMainCtlWindow;
                SetMainWindowShadow(0.7);
            }
            
            window.Show();
        }
        #endregion

        /// <summary>
        /// The first call creates the reminder, resets it with IsBottomRight and gives it the main
        /// window as owner. In the centered case it is shown modally, and NotifyToClickDetailButton
        /// runs only after that dialog has closed, because ShowDialog blocks. In the bottom-right
        /// case it is shown modelessly. While the field stays set, later calls Reset and Show it
        /// modelessly whatever IsBottomRight is, and OpenDetail has no effect.
        /// </summary>
        public void OpenScheduledMeetingReminderWindow(bool IsBottomRight = false, bool OpenDetail = false)
        {
            if (mScheduledMeetingReminderWindow == null)
            {
                mScheduledMeetingReminderWindow = new ScheduledMeetingReminderWindow();
                mScheduledMeetingReminderWindow.Reset(IsBottomRight);
                mScheduledMeetingReminderWindow.Owner = mMainCtlWindow;
                mScheduledMeetingReminderWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                if (!IsBottomRight)
                {
                    SetMainWindowShadow(0.9);
                    mScheduledMeetingReminderWindow.ShowDialog();
                    if (OpenDetail)
                    {
                        mScheduledMeetingReminderWindow.NotifyToClickDetailButton();
                    }
                }
                else
                {
                    mScheduledMeetingReminderWindow.Show();
                }
            }
            else
            {
                mScheduledMeetingReminderWindow.Reset(IsBottomRight);
                mScheduledMeetingReminderWindow.Show();
            }
        }
        /// <summary>
        /// A new AEC debug window is created per call and shown modally, centered on the main
        /// window, without any shadow call.
        /// </summary>
        public void OpenAecDebugWindow()
        {
            AecDebugWindow window = new AecDebugWindow();
            window.Owner = mMainCtlWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ShowDialog();
        }
        public void OpenWhiteboardWindow(int width, int height)
        {
            try
            {
                // Reset with the new size comes before Show, so a cached whiteboard is resized on
                // every open. Only InvalidOperationException is caught and logged; any other
                // exception reaches the caller.
                WhiteboardWindow.Reset(width, height);
                WhiteboardWindow.Show();
            }
            catch (InvalidOperationException ex)
            {
                log.Error(ex.Message, ex);
            }
        }
        public void OpenAnnotationWindow(int width, int height, bool isContentSending)
        {
            try
            {
                // As with the whiteboard, Reset runs first and also passes isContentSending. Only
                // InvalidOperationException is caught.
                AnnotationWindow.Reset(width, height, isContentSending);
                AnnotationWindow.Show();
            }
            catch (InvalidOperationException ex)
            {
                log.Error(ex.Message, ex);
            }
        }
        public void OpenContentRecvAnnotationMenu()
        {
            try
            {
                // Keeps the menu out of the taskbar, pins it to the top edge and centers it on the
                // primary screen. With PrimaryScreenWidth 1920 and a menu Width of 400, Left = 960
                // - 200 = 760.
                ContentRecvAnnotationMenu.ShowInTaskbar = false;
                ContentRecvAnnotationMenu.WindowStartupLocation = WindowStartupLocation.Manual;
                ContentRecvAnnotationMenu.Top = 0;
                ContentRecvAnnotationMenu.Left = SystemParameters.PrimaryScreenWidth / 2 - ContentRecvAnnotationMenu.Width / 2;
                ContentRecvAnnotationMenu.Show();
            }
            catch (InvalidOperationException ex)
            {
                log.Error(ex.Message, ex);
            }
        }
        public void OpenRegisterWindow(bool isForgot)
        {
            // SetForgotStatus goes through the property, after which the field is used directly to
            // set the login window as owner and show the window modally.
            RegisterWindow.SetForgotStatus(isForgot);
            mRegisterWindow.Owner = mLoginWindow;
            mRegisterWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            mRegisterWindow.ShowDialog();
        }

        /// <summary>
        /// Either centered on screen or placed near the bottom-right of the work area. With a 1920
        /// x 1040 work area, Top = 1040 - 200 = 840 and Left = 1920 - 380 = 1540.
        /// </summary>
        public void OpenIncomingCallWindow(bool isCenter)
        {
            if (isCenter)
            {
                IncomingCallWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            }
            else
            {
                IncomingCallWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
                IncomingCallWindow.Top = System.Windows.SystemParameters.WorkArea.Height - 200;
                IncomingCallWindow.Left = System.Windows.SystemParameters.WorkArea.Size.Width - 380;
            }

            IncomingCallWindow.Show();
        }

        /// <summary>
        /// 关闭界面
        /// </summary>
        public void CloseMainControlWindow()
        {
            // Each Close method follows this pattern: do nothing when no window is cached,
            // otherwise call Close and then null the field, so the next open cannot reach the
            // closed instance.
            if (mMainCtlWindow != null)
            {
                mMainCtlWindow.Close();
                mMainCtlWindow = null;
            }
        }

        public void CloseMeetingManagerWindow()
        {
            if (mMeetingManagerWindow != null)
            {
                // The embedded web content is shut down before the window itself closes.
                // CloseHostLiveWindow uses the same order.
                mMeetingManagerWindow.CloseMeettingMgrWeb();
                mMeetingManagerWindow.Close();
                mMeetingManagerWindow = null;
            }
        }

        public void CloseShareCenterPlayWindow()
        {
            if (mShareCenterPlayWindow != null)
            {
                mShareCenterPlayWindow.Close();
                mShareCenterPlayWindow = null;
            }
        }

        public void CloseHostLiveWindow()
        {
            if (mHostLiveWindow != null)
            {
                mHostLiveWindow.CloseHostLiveWeb();
                mHostLiveWindow.Close();
                mHostLiveWindow = null;
            }
        }

        public void CloseCallSessionWindow()
        {
            if (mCallSessionWindow != null)
            {
                // InitClearLayout runs first, while the call window is still open.
                mCallSessionWindow.InitClearLayout();
                // Owned windows close with their owner; the share picker is not cleared by its own
                // Closed handler, so it is closed here before a closed one could stay cached.
                CloseShareContentWindow();
                mCallSessionWindow.Close();
                mCallSessionWindow = null;
            }
        }

        public void CloseCallStatisticWindow()
        {
            if (mCallStatisticWindow != null)
            {
                mCallStatisticWindow.Close();
                mCallStatisticWindow = null;
            }
        }

        public void CloseContentSendWindow()
        {
            // The lock keeps two callers from closing and nulling the content send window at the
            // same time.
            lock (ChildwindowlockObj)
            {
                if (mContentSendWindow != null)
                {
                    mContentSendWindow.Close();
                    mContentSendWindow = null;
                    // After closing, focus returns to the session windows. The call window is
                    // activated first and the content-only window second, so when both exist the
                    // content-only window ends up active.
                    if (mCallSessionWindow != null)
                    {
                        mCallSessionWindow.Activate();
                    }
                    if (mContentOnlyWindow != null)
                    {
                        mContentOnlyWindow.Activate();
                    }
                }
            }
        }

        public void CloseContentRecvWindow()
        {
            if (mContentOnlyWindow != null)
            {
                mContentOnlyWindow.Close();
                mContentOnlyWindow = null;
            }
        }

        public void CloseUpgradeWindow()
        {
            if (mUpgradeWindow != null)
            {
                mUpgradeWindow.Close();
                mUpgradeWindow = null;
            }
        }

        public void CloseSettingWindow()
        {
            if (mSettingWindow != null)
            {
                mSettingWindow.Close();
                mSettingWindow = null;
            }
        }

        public void CloseDTMFWindow()
        {
            // Closes only when ShowActivated is true. A DTMF window with ShowActivated false is
            // neither closed nor released by this method.
            if (mDTMFWindow != null && mDTMFWindow.ShowActivated == true)
            {
                mDTMFWindow.Close();
                mDTMFWindow = null;
            }
        }

        public void CloseInviteCallWindow()
        {
            if (mInviteCallWindow != null)
            {
                mInviteCallWindow.Close();
                mInviteCallWindow = null;
            }
        }

        public void CloseShareContentWindow()
        {
            if (mShareContentWindow != null)
            {
                // Both view models' app lists are cleared before the picker closes, whichever of
                // them the picker was bound to.
                ViewModelLocator.Instance.CallSessionVM.AppList.Clear();
                ViewModelLocator.Instance.ContentRecvVM.AppList.Clear();

                mShareContentWindow.Close();
                mShareContentWindow = null;
            }
        }

        public void CloseFECCWindow()
        {
            if (mFeccWindow != null)
            {
                mFeccWindow.Close();
                mFeccWindow = null;
            }
        }

        public void CloseSharingCameraSettingWindow()
        {
            if(mSharingCameraSettingWindow != null)
            {
                mSharingCameraSettingWindow.Close();
                mSharingCameraSettingWindow = null;
            }
        }

        public void CloseShareMediaWindow()
        {
            if (mShareMediaWindow != null)
            {
                mShareMediaWindow.Close();
                mShareMediaWindow = null;
            }
        }

        public void CloseShareCameraWindow()
        {
            if (mCameraShareWindow != null)
            {
                mCameraShareWindow.Close();
                mCameraShareWindow = null;
            }
        }

        public void CloseContentSendFailHintWindow()
        {
            if (mContentSendFailHintWindow != null)
            {
                mContentSendFailHintWindow.Close();
                mContentSendFailHintWindow = null;
            }
        }

        public void CloseScheduleMeetingWindow()
        {
            if (mScheduleMeetingWindow != null)
            {
                // Passes 1 to SetMainWindowShadow before closing, the counterpart of the 0.9 set
                // in OpenScheduleMeetingWindow.
                SetMainWindowShadow(1);
                mScheduleMeetingWindow.Close();
                mScheduleMeetingWindow = null;
            }
        }
        public void CloseWhiteboardWindow()
        {
            if (mWhiteboardWindow != null)
            {
                mWhiteboardWindow.Close();
                mWhiteboardWindow = null;
            }
        }
        public void CloseAnnotationWindow()
        {
            if (mAnnotationWindow != null)
            {
                mAnnotationWindow.Close();
                mAnnotationWindow = null;
            }
        }

        public void CloseContentRecvAnnotationMenu()
        {
            if (mAnnotationMenu != null)
            {
                mAnnotationMenu.Close();
                mAnnotationMenu = null;
            }
        }
        public void CloseRegisterWindow()
        {
            if (mRegisterWindow != null)
            {
                mRegisterWindow.Close();
                mRegisterWindow = null;
            }
        }
        /// <summary>
        /// Handles mRegistrationWindow, the window opened by OpenRegistrationWindow. It is separate
        /// from mRegisterWindow, which CloseRegisterWindow releases.
        /// </summary>
        public void CloseRegistrationWindow()
        {
            if (mRegistrationWindow != null)
            {
                mRegistrationWindow.Close();
                mRegistrationWindow = null;
            }
        }

        public void CloseQuizTipWindow()
        {
            if (mQuizTipWindow != null)
            {
                mQuizTipWindow.Close();
                mQuizTipWindow = null;
            }
        }
        #endregion
    }
}
