/*
 * Holds the state of a call-session window's view model: bound-property backing fields,
 * DispatcherTimers, control references, command fields, small-window coordinates, and layout and
 * AI bookkeeping. Most public properties store a value and raise PropertyChanged so that WPF
 * bindings refresh. A few setters do more. VolumnValue drives the speaker through the Nemo
 * service, Topmost writes into the "N" entry of windowHistoryStatus, Width clamps to a minimum
 * resource, IsFeccEnable is ANDed with the conference FECC flag, and InviteCallUrlVisible is
 * forced collapsed for some customization keys. The control fields stay null until setSrcWin
 * resolves them from the window, so that call has to come before any code that touches those
 * controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows;
using System.Windows.Threading;
using NemoClient.View;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using GalaSoft.MvvmLight.Command;
using System.Threading;
using System.Windows.Media.Imaging;
using NemoClient.View.Utils;
using System.Timers;
using UICommons.Base;
using NemoFramework.Module.RestAPI;
using NemoFramework.Service;
using NemoFramework.Utils.Common;
using System.Windows.Media;

namespace NemoClient.ViewModel
{
    public partial class CallSessionViewModel : CommonViewModel
    {
        #region Public Fields

        /// <summary>
        ///     Resizer object for the custom chrome.
        /// </summary>
        public WindowResizer mResizer;
        #endregion Public Fields

        #region Private Fields

        /// <summary>
        ///     Timer object used to count incall time and update the display text accordingly.
        /// </summary>
        private DispatcherTimer mIncallTimer = null;

        private DispatcherTimer mRecordTimer = null;
        private DispatcherTimer mRecordIconTimer = null;        //录屏时录屏红点闪烁
        private VideoLabel mCaptionVideoLabel = null;
        /// <summary>
        /// Private auto-property rather than a plain field; it starts false and raises no change
        /// notification, so no binding can observe it.
        /// </summary>
        private Boolean IsRecording { get; set; } = false;
        /// <summary>
        /// Declared as uint. Comparing it with an int count makes C# promote both operands to long,
        /// so a negative int still compares as smaller instead of wrapping around.
        /// </summary>
        private const uint MAX_LAYOUT_CELL = 10;
        private DispatcherTimer mAudioInputTimer = null;
        /// <summary>
        /// Stays null until some code assigns a window, so any use needs a null check.
        /// </summary>
        private Window CallingPopWin = null;
        /// <summary>
        /// The control fields from here down to btn_close_facedetect are filled only by setSrcWin,
        /// through FindName and an "as" cast. Each one stays null before that call, and also stays
        /// null whenever the window has no element of that name or the element is of a different
        /// type.
        /// </summary>
        private Border bdNemoLive;
        private ColumnDefinition toolBarDropCallColumn;
        private ColumnDefinition ColumnNemoLive;
        private Grid gCallingView;
        private Button EndLiveBtn;
        private Button QuitLiveBtn;
        private Button DropCallBtn;
        private TextBlock CallOnlyTitle;
        private TextBlock deviceNo;
        private TextBlock NemoLiveTitle;
        private Button StartRecordForbiddenBtn;
        private Grid CallSessionContent;
        private Border callSessionGToolBar;
        private TextBlock OnholdStateMsgTB;
        private Grid videoGrid;
        private Button StartRecordBtn;
        private Button StopRecordBtn;
        private Button StopRecordForbiddenBtn;
        private Border OnholdGrid;
        private PasswordBox passwordBox;
        private RowDefinition layoutVideoGrid;
        private RowDefinition layoutBootomGrid;
        private Button fullScreenBtn;
        private Popup pop_more;
        private Popup SharingPupup;
        private Button BtnMainMax;
        private Button quitFullScreenBtn;
        private ColumnDefinition GridRecordBtn;
        private ColumnDefinition GridRecordTxt;
        private Button EndSpeakerBtn;
        private Button HandsDownBtn;
        private Button HandsUpBtn;
        private Button Mute;

        private Button UnMute;
        private Grid layoutGrid;
        private RowDefinition windowTopBar;
        private TextBlock tbTimer;
        private TextBlock tbRecordTimer;
        private StackPanel spRecordTimer;
        private ListBox screenListBox;
        private Image recordIcon;
        private TextBlock tb_MeetingMgrPeopleNumber;
        private Border OutgoingCallBd;
        private Button btn_open_facedetect;
        private Button btn_close_facedetect;

        /// <summary>
        /// Starts null and is not created by any member in this document.
        /// </summary>
        private WebBrowserOverlay mWebBrowserOverlay = null;

        /// <summary>
        /// Maps a string key to its VideoLabel. Dictionary.Add throws on a duplicate key while the
        /// indexer silently replaces the existing entry, so the kind of write chosen decides what
        /// happens when the same key arrives twice.
        /// </summary>
        private Dictionary<string, VideoLabel> mVideoLabList = new Dictionary<string, VideoLabel>();

        /// <summary>
        /// Created eagerly, so each view model instance owns its own layout manager from
        /// construction onward.
        /// </summary>
        private CustomLayoutMgr mCustomLayoutMgr = new CustomLayoutMgr();

        /// <summary>
        /// Retry counter that starts at zero for every new view model; nothing here resets it.
        /// </summary>
        private int mPasswordRetryCount = 0;

        /// <summary>
        /// Video and audio mute flags both start false, that is, not muted. They are plain fields,
        /// so changing them raises no PropertyChanged.
        /// </summary>
        private bool mVideoMuteState = false;

        private bool mAudioMuteState = false;

        /// <summary>
        /// A second video mute flag kept apart from mVideoMuteState; both start false.
        /// </summary>
        private bool mVideoMuteStateBak = false;

        /// <summary>
        /// 是否是保持状态
        /// </summary>
        private bool mIsOnholdState = false;

        /// <summary>
        /// Declared long, so even a counter that ticks every second would take far longer than any
        /// call to overflow.
        /// </summary>
        private long mTimerCounter = 0;

        private long mRecordTimerCounter = 0;

        /// <summary>
        /// Starts false; nothing in this document changes it.
        /// </summary>
        private bool mIsOtherUserRecorded = false;

        private string toolBarTitleVar;
        private Visibility startRecordForbiddenBtnVisible;

        /// <summary>
        /// Resolved by FindResource while the field initializers run. FindResource throws when the
        /// key is missing, and a null Application.Current causes a NullReferenceException, so the
        /// view model can only be built after the application resources are loaded. The same
        /// applies to every other field initialized from FindResource.
        /// </summary>
        private string recording = (string)Application.Current.FindResource("recording");

        /// <summary>
        /// Full-screen flag, false at construction; not bound, because it has no notifying
        /// property.
        /// </summary>
        private bool mFullScreenState = false;

        private string mUserDisplayName = string.Empty;

        /// <summary>
        /// 参会者号码加会议号码
        /// </summary>
        private string mUserNumber = string.Empty;

        /// <summary>
        /// 用于存储当前屏幕的title
        /// </summary>
        private string mTitle = string.Empty;

        private bool topmost;
        /// <summary>
        /// Starts as an empty string rather than null, so string operations on it never need a null
        /// check.
        /// </summary>
        private string mDeviceNumber = string.Empty;
        /// <summary>
        /// The meeting-manager button starts visible while its forbidden twin,
        /// MeetingMgrForbiddenBtn, starts collapsed.
        /// </summary>
        private Visibility meetingMgrBtnVisible = Visibility.Visible;
        private string password = string.Empty;

        private Visibility recordIconVisible;
        private string mTb_Timer_Text;
        private string mTb_RecordTimer_Text;
        private Visibility mOpenVolumeBtn_Visibility;
        private Visibility mCloseVolumeBtn_Visibility;
        /// <summary>
        /// Preloaded with the default error tip text, so an error shown before any specific message
        /// is set still has text.
        /// </summary>
        private string mErrorString = (string)Application.Current.FindResource("DefaultErrorTip");
        private string mMsgString = string.Empty;
        /// <summary>
        /// Left at the enum's default value until assigned. The constructor reads the mode from
        /// AppUIState, not from this field.
        /// </summary>
        private UICallSessionMode mCallSessionMode;
        /// <summary>
        /// Holds the participate text by default; the constructor replaces it with the live text
        /// when the app is in NemoLive mode.
        /// </summary>
        private string mHostBtnTxt = (string)Application.Current.FindResource("CtlParticipatefBtnTxt");
        private string mCallUrl = string.Empty;
        /// <summary>
        /// Starts false for every new session.
        /// </summary>
        private bool isRejectCall = false;
        private Visibility closeCameraVisible;

        /// <summary>
        /// 录制URL
        /// </summary>
        private string mRecordingUrl = string.Empty;

        /// <summary>
        /// Starts true; only code that sets it can turn it off.
        /// </summary>
        private bool mShowNow = true;

        /// <summary>
        /// Evaluated once while the field initializers run. A later change to DataManager's
        /// ShowFaceDetect is not picked up unless BtnFaceDetectVisible is assigned again.
        /// </summary>
        private Visibility mBtnFaceDetectVisible = DataManager.GetInstance().ShowFaceDetect ? Visibility.Visible : Visibility.Collapsed;
        #endregion Private Fields

        #region ICommand ...
        /// <summary>
        /// Command backing fields; each starts null until something creates the command object and
        /// assigns it.
        /// </summary>
        private ICommand mHandleCloseFaceDetect;
        private ICommand mHandleOpenFaceDetect;
        private ICommand mHandleInviteCall;
        private ICommand btnFullScreen_Click;
        private ICommand btnQuitFullScreen_Click;
        private ICommand endMeeting;
        private ICommand selectAppToShare;
        private ICommand screenListBox_selete;
        private ICommand settingBtn_Click;
        private ICommand startRecordBtn_Click;
        private ICommand stopRecordBtn_Click;
        private ICommand switchLayoutModeBtn_Click;
        private ICommand dropCall;
        private ICommand rejectCall;
        private ICommand answerCall;
        private ICommand btnMainMinimize_Click;
        private ICommand btnMainMaximize_Click;
        private ICommand btnMainClose_Click;
        private ICommand mLoadedCommand;
        private ICommand mUnLoadedCommand;
        private ICommand prepareContent;
        private ICommand openMeetingMgr;
        private ICommand openCamera;
        private ICommand closeCamera;
        private ICommand openVolumeBtn_Click;
        private ICommand closeVolumeBtn_Click;
        private ICommand unMuteMic;
        private ICommand muteMic;
        private ICommand handsUpCmd;
        private ICommand handsDownCmd;
        private ICommand endSpeakerBtn_Click;
        private ICommand validatePassword;
        private ICommand incallTime_MouseLeftDown;
        private ICommand incallTime_MouseRightDown;
        private ICommand window_Deactivated;
        private ICommand window_Activated;
        private ICommand window_LocationChanged;
        private ICommand window_SizeChanged;
        private ICommand window_Closed;
        private ICommand window_SourceInitialized;
        private ICommand openMediaFileShare;
        private ICommand windowStateChanged;
        /// <summary>
        /// Typed RelayCommand&lt;MouseEventArgs&gt;, so the bound handler receives the mouse event
        /// arguments as its parameter, not an untyped object.
        /// </summary>
        private RelayCommand<MouseEventArgs> titleBar_MouseMove;
        private ICommand layoutGrid_SizeChanged;

        private ICommand resize;
        private ICommand displayResizeCursor;
        private ICommand resetCursor;
        /// <summary>
        /// A default Point, so both coordinates start at (0, 0).
        /// </summary>
        private System.Windows.Point p = new System.Windows.Point();
        private int mPreLayoutNumber;
        /// <summary>
        /// 坐标值
        /// </summary>
        private double left;
        /// <summary>
        /// Starts at 0 together with left, so the window position reads as the origin until
        /// something sets real coordinates.
        /// </summary>
        private double top;

        /// <summary>
        /// These three are public fields rather than properties. Assigning them raises no
        /// PropertyChanged, and bindings cannot track changes to them.
        /// </summary>
        public FrameworkElement SmallWindowElement;
        public UpdateSmallWindow<FrameworkElement> updateSmallVideo;
        public UpdateSmallWindow<WindowPositionStatus> showSmallwindow;

        private ICommand btnSmallwindow_click;
        private RelayCommand<MouseEventArgs> smWindow_MouseMove;
        /// <summary>
        /// 小窗口默认坐标值
        /// </summary>
        private double smallwindowTop;
        /// <summary>
        /// Starts at 0 like smallwindowTop, so the default small-window position is the origin
        /// until it is assigned.
        /// </summary>
        private double smallwindowLeft;
        /// <summary>
        /// Public Action that stays null until a caller assigns it; invoking it before then throws
        /// a NullReferenceException, so callers need removeChild?.Invoke() or a null check.
        /// </summary>
        public Action removeChild;
        private ICommand btnsmallMiniChanged_click;
        private ICommand msmallLoadedCommand;
        #endregion ICommand ...

        #region  Private Fields

        /// <summary>
        /// Connection flag; false until some code marks the call as connected.
        /// </summary>
        private bool mIsConnected = false;
        /// <summary>
        /// Null until call information is stored, so readers have to handle the null case.
        /// </summary>
        private CallUrlInfoResponse mCurrentCallInfo = null;
        /// <summary>
        /// Starts null and must be created before it can be started.
        /// </summary>
        private DispatcherTimer mVideoLableUpdateTimer = null;

        /// <summary>
        ///input sound和output sound状态timer.
        /// </summary>
        private DispatcherTimer notifyTimer = new DispatcherTimer();

        /// <summary>
        /// Starts null; code that reads it has to check for null.
        /// </summary>
        private Border mContentRecvViewBorder = null;

        /// <summary>
        /// Every session view model begins in eCallInit.
        /// </summary>
        private CallSessionState mState = CallSessionState.eCallInit;

        /// <summary>
        /// ScreenList选中的项目
        /// </summary>
        public ScreenInfo ScreenListSelectedItem { get; set; } = null;

        #endregion Private Fields

        /// <summary>
        /// Collapsed at construction. Assignments go through InviteCallUrlVisible, which may
        /// override the value according to the customization key.
        /// </summary>
        private Visibility mInviteCallUrlVisible = Visibility.Collapsed;

        /// <summary>
        /// 是否允许录制
        /// </summary>
        private bool mIsHasPermissionToRecord = false;
        /// <summary>
        /// 是否有权限共享
        /// </summary>
        private bool mLimitSharing = false;

        /// <summary>
        /// The hands-up, hands-down, end-speaker and disabled hands-up buttons all start collapsed,
        /// so none of them shows until a setter makes it visible.
        /// </summary>
        private Visibility handsUpBtnVisible = Visibility.Collapsed;

        private Visibility handsDownBtnVisible = Visibility.Collapsed;

        private Visibility endSpeakerBtnVisible = Visibility.Collapsed;

        private Visibility handsUpDisableBtnVisible = Visibility.Collapsed;

        /// <summary>
        /// The brush is built from a hex string by ColorConverter, whose object result is cast to
        /// Color. It is not frozen, so like any unfrozen Freezable it belongs to the thread that
        /// constructed the view model.
        /// </summary>
        private Brush shareWindowTipBg = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#2394dc"));

        /// <summary>
        /// stop录制按钮的可见性
        /// </summary>
        private Visibility stopRecordForbiddenBtnVisible = Visibility.Collapsed;

        /// <summary>
        /// The mute button starts visible and the unmute button collapsed, so the first state shown
        /// is unmuted.
        /// </summary>
        private Visibility muteMicVisible = Visibility.Visible;

        private Visibility unMuteVisible = Visibility.Collapsed;

        /// <summary>
        /// The record timer panel and both record buttons start collapsed, so no recording control
        /// shows until a setter changes it.
        /// </summary>
        private Visibility spRecordTimerVisible = Visibility.Collapsed;

        private Visibility stopRecordBtnVisible = Visibility.Collapsed;

        private Visibility startRecordBtnVisible = Visibility.Collapsed;

        /// <summary>
        /// Backs the lowercase-named disableCameraVisible property; starts collapsed.
        /// </summary>
        private Visibility _disableCameraVisible = Visibility.Collapsed;

        /// <summary>
        /// The normal layout switch button starts visible and its forbidden counterpart collapsed.
        /// </summary>
        private Visibility switchLayoutModeForbiddenBtnVisible = Visibility.Collapsed;

        private Visibility switchLayoutModeBtnVisible = Visibility.Visible;

        /// <summary>
        /// The unbox to double throws InvalidCastException when the resource holds anything other
        /// than a double. The initial size is the minimum window size, read here without going
        /// through the Width setter.
        /// </summary>
        private double width = (double)Application.Current.FindResource("minCallSessionWindowWidth");

        /// <summary>
        /// Initialized from the minimum height resource. The Height setter applies no such minimum
        /// later.
        /// </summary>
        private double height = (double)Application.Current.FindResource("minCallSessionWindowHeight");

        /// <summary>
        /// The forbidden meeting-manager button starts collapsed.
        /// </summary>
        private Visibility meetingMgrForbiddenBtn = Visibility.Collapsed;

        /// <summary>
        /// Every session starts as EDTNemo. The DeviceType setter raises a notification only when a
        /// different type is assigned.
        /// </summary>
        private EDeviceType mDeviceType = EDeviceType.EDTNemo;

        /// <summary>
        /// Initial network status image taken from a resource; replaced through NetworkStImg.
        /// </summary>
        private BitmapImage mNetworkStImg = (BitmapImage)Application.Current.FindResource("imageNetworkst04");

        /// <summary>
        /// The remote header image and the hold-state icon both start as the same default contact
        /// image resource.
        /// </summary>
        private BitmapImage mRemoteHeaderImage = (BitmapImage)Application.Current.FindResource("imgDefaultContactBig");

        private BitmapImage mholdStateIconImg = (BitmapImage)Application.Current.FindResource("imgDefaultContactBig");

        private System.Windows.Media.Imaging.BitmapSource mContentImage = null;

        /// <summary>
        /// Starts true without passing through the IsFeccEnable setter, so the conference FECC flag
        /// is not applied until that setter first runs.
        /// </summary>
        private bool mIsFeccEnable = true;

        /// <summary>
        /// 显示的接收的屏幕(会议管理)
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<ScreenInfo> mScreenList = new System.Collections.ObjectModel.ObservableCollection<ScreenInfo>();

        /// <summary>
        /// Initial volume of 80, set directly on the field. SetSpeakerVolume is not called for it
        /// until VolumnValue is assigned.
        /// </summary>
        private double mVolumnValue = 80;

        private bool mPasswordError = false;

        /// <summary>
        /// These two back OpenVolumnBtnVisible and CloseVolumeBtnVisible, the properties that the
        /// VolumnValue setter drives. They are separate from the pair behind
        /// OpenVolumeBtn_Visibility and CloseVolumeBtn_Visibility.
        /// </summary>
        private Visibility mOpenVolumnBtnVisible = Visibility.Collapsed;

        private Visibility mCloseVolumeBtnVisible = Visibility.Visible;

        /// <summary>
        /// The open-camera button starts collapsed.
        /// </summary>
        private Visibility openCameraVisible = Visibility.Collapsed;
        /// <summary>
        /// All field initializers, including the FindResource lookups, run before this body. The
        /// only extra step is to switch HostBtnTxt to the live text when the UI mode is NemoLive.
        /// Going through the property raises PropertyChanged only when the text actually differs.
        /// </summary>
        public CallSessionViewModel()
        {
            if (AppUIState.getIntance().CallSessionMode == UICallSessionMode.NemoLive)
                HostBtnTxt = (string)Application.Current.FindResource("CtlLiveBtnTxt");

        }

        #region 公开属性
        /// <summary>
        /// Read from DataManager on every get and never cached. There is no setter and no
        /// notification, so a binding shows the value current when it was evaluated.
        /// </summary>
        public string BusinessName
        {
            get
            {
                return DataManager.GetInstance().BusinessName;
            }
        }

        /// <summary>
        /// Static, so one dictionary is shared by every CallSessionViewModel instance; replacing it
        /// from any instance affects all of them.
        /// </summary>
        public static Dictionary<string, BitmapImage> LatoutCellUserImagelist
        {
            get
            {
                return mLatoutCellUserImagelist;
            }
            set
            {
                mLatoutCellUserImagelist = value;
            }
        }
        public Visibility BtnFaceDetectVisible
        {
            get
            {
                return mBtnFaceDetectVisible;
            }

            set
            {
                mBtnFaceDetectVisible = value;
                RaisePropertyChanged("BtnFaceDetectVisible");
            }
        }
        /// <summary>
        /// Stores the incoming value first and then forces Collapsed when CustomerizedKey matches
        /// any of the three listed keys. string.Equals(string) is ordinal and case-sensitive, so
        /// only an exact match counts. For example, assigning Visible under a matching key stores
        /// Collapsed and still raises the notification.
        /// </summary>
        public Visibility InviteCallUrlVisible
        {
            get
            {
                return mInviteCallUrlVisible;
            }

            set
            {
                mInviteCallUrlVisible = value;
                if (VersionUtil.CustomerizedKey.Equals("renledex"))
                {
                    mInviteCallUrlVisible = Visibility.Collapsed;
                }
                if (VersionUtil.CustomerizedKey.Equals("Welratix") || VersionUtil.CustomerizedKey.Equals("melmerix"))
                {
                    mInviteCallUrlVisible = Visibility.Collapsed;
                }
                RaisePropertyChanged("InviteCallUrlVisible");
            }
        }



        public Visibility HandsUpBtnVisible
        {
            get
            {
                return handsUpBtnVisible;
            }

            set
            {
                handsUpBtnVisible = value;
                RaisePropertyChanged("HandsUpBtnVisible");
            }
        }

        public Visibility HandsDownBtnVisible
        {
            get
            {
                return handsDownBtnVisible;
            }

            set
            {
                handsDownBtnVisible = value;
                RaisePropertyChanged("HandsDownBtnVisible");
            }
        }

        public Visibility EndSpeakerBtnVisible
        {
            get
            {
                return endSpeakerBtnVisible;
            }

            set
            {
                endSpeakerBtnVisible = value;
                RaisePropertyChanged("EndSpeakerBtnVisible");
            }
        }

        public Visibility HandsUpDisableBtnVisible
        {
            get
            {
                return handsUpDisableBtnVisible;
            }

            set
            {
                handsUpDisableBtnVisible = value;
                RaisePropertyChanged("HandsUpDisableBtnVisible");
            }
        }

        public Brush ShareWindowTipBg
        {
            get
            {
                return shareWindowTipBg;
            }

            set
            {
                shareWindowTipBg = value;
                RaisePropertyChanged("ShareWindowTipBg");
            }
        }

        public string ToolBarTitle
        {
            get
            {
                return toolBarTitleVar;
            }
            set
            {
                toolBarTitleVar = value;
                RaisePropertyChanged("ToolBarTitle");
            }
        }

        public Visibility StartRecordForbiddenBtnVisible
        {
            get
            {
                return startRecordForbiddenBtnVisible;
            }
            set
            {
                startRecordForbiddenBtnVisible = value;
                RaisePropertyChanged("StartRecordForbiddenBtnVisible");
            }
        }

        public Visibility StopRecordForbiddenBtnVisible
        {
            get
            {
                return stopRecordForbiddenBtnVisible;
            }

            set
            {
                stopRecordForbiddenBtnVisible = value;
                RaisePropertyChanged("StopRecordForbiddenBtnVisible");
            }
        }

        public Visibility MuteMicVisible
        {
            get
            {
                return muteMicVisible;
            }

            set
            {
                muteMicVisible = value;
                RaisePropertyChanged("MuteMicVisible");
            }
        }

        public Visibility UnMuteVisible
        {
            get
            {
                return unMuteVisible;
            }

            set
            {
                unMuteVisible = value;
                RaisePropertyChanged("UnMuteVisible");
            }
        }

        public Visibility SpRecordTimerVisible
        {
            get
            {
                return spRecordTimerVisible;
            }

            set
            {
                spRecordTimerVisible = value;
                RaisePropertyChanged("SpRecordTimerVisible");
            }
        }

        public Visibility StopRecordBtnVisible
        {
            get
            {
                return stopRecordBtnVisible;
            }

            set
            {
                stopRecordBtnVisible = value;
                RaisePropertyChanged("StopRecordBtnVisible");
            }
        }
        public Visibility StartRecordBtnVisible
        {
            get
            {
                return startRecordBtnVisible;
            }

            set
            {
                startRecordBtnVisible = value;
                RaisePropertyChanged("StartRecordBtnVisible");
            }
        }
        public Visibility disableCameraVisible
        {
            get
            {
                return _disableCameraVisible;
            }

            set
            {
                _disableCameraVisible = value;
                RaisePropertyChanged("disableCameraVisible");
            }
        }

        public Visibility SwitchLayoutModeForbiddenBtnVisible
        {
            get
            {
                return switchLayoutModeForbiddenBtnVisible;
            }

            set
            {
                switchLayoutModeForbiddenBtnVisible = value;
                RaisePropertyChanged("SwitchLayoutModeForbiddenBtnVisible");
            }
        }

        public Visibility SwitchLayoutModeBtnVisible
        {
            get
            {
                return switchLayoutModeBtnVisible;
            }

            set
            {
                switchLayoutModeBtnVisible = value;
                RaisePropertyChanged("SwitchLayoutModeBtnVisible");
            }
        }

        /// <summary>
        /// Clamps to the minimum width resource, which is read again on every set. If that resource
        /// held 640 and 500 were assigned, the stored width would become 640 while 900 would be
        /// stored unchanged. A notification is raised in either case.
        /// </summary>
        public double Width
        {
            get
            {
                return width;
            }
            set
            {
                double minWidth = (double)Application.Current.FindResource("minCallSessionWindowWidth");
                if (value < minWidth)
                {
                    value = minWidth;
                }
                width = value;
                RaisePropertyChanged("Width");
            }
        }

        /// <summary>
        /// Unlike Width, any value is stored here as given. The minimum only shapes the initial
        /// value.
        /// </summary>
        public double Height
        {
            get
            {
                return height;
            }
            set
            {
                height = value;
                RaisePropertyChanged("Height");
            }
        }

        /// <summary>
        /// The field is set and the notification raised before the history update. In NormalWindow
        /// mode the flag is also copied into the "N" entry of windowHistoryStatus. If that entry is
        /// missing, the code logs an error and returns, but the new Topmost value has already been
        /// applied. Writing the entry back keeps the dictionary correct even if
        /// WindowPositionStatus is a struct, because changing only the local copy of a struct would
        /// not reach the stored entry.
        /// </summary>
        public bool Topmost
        {
            get
            {
                return topmost;
            }
            set
            {
                topmost = value;
                RaisePropertyChanged("Topmost");
                if (WindowShowMode == WindowMode.NormalWindow)
                {
                    WindowPositionStatus normalStatus = new WindowPositionStatus();
                    if (windowHistoryStatus.TryGetValue("N", out normalStatus) == false)
                    {
                        log.Error(" get normal key from historyStatus failed");
                        return;
                    }
                    normalStatus.Topmost = Topmost;
                    windowHistoryStatus["N"] = normalStatus;
                }
            }
        }

        public Visibility MeetingMgrBtnVisible
        {
            get
            {
                return meetingMgrBtnVisible;
            }

            set
            {
                meetingMgrBtnVisible = value;
                RaisePropertyChanged("MeetingMgrBtnVisible");
            }
        }

        public Visibility MeetingMgrForbiddenBtn
        {
            get
            {
                return meetingMgrForbiddenBtn;
            }

            set
            {
                meetingMgrForbiddenBtn = value;
                RaisePropertyChanged("MeetingMgrForbiddenBtn");
            }
        }

        /// <summary>
        /// Raises DeviceType only when the value actually changes, so assigning the same type again
        /// does not refresh the bindings.
        /// </summary>
        public EDeviceType DeviceType
        {
            get
            {
                return mDeviceType;
            }

            set
            {
                if (value != mDeviceType)
                {
                    mDeviceType = value;
                    RaisePropertyChanged("DeviceType");
                }
            }
        }
        public Visibility RecordIconVisible
        {
            get
            {
                return recordIconVisible;
            }

            set
            {
                recordIconVisible = value;
                RaisePropertyChanged("RecordIconVisible");
            }
        }



        public BitmapImage NetworkStImg
        {
            get
            {
                return mNetworkStImg;
            }

            set
            {
                mNetworkStImg = value;
                RaisePropertyChanged("NetworkStImg");
            }
        }

        /// <summary>
        /// A null assignment is ignored, so the previous image, initially the default contact
        /// image, stays on screen.
        /// </summary>
        public BitmapImage RemoteHeaderImage
        {
            get
            {
                return mRemoteHeaderImage;
            }

            set
            {
                if (value != null)
                {
                    mRemoteHeaderImage = value;
                    RaisePropertyChanged("RemoteHeaderImage");
                }
            }
        }

        /// <summary>
        /// Same null guard as RemoteHeaderImage: assigning null keeps the current hold-state icon.
        /// </summary>
        public BitmapImage holdStateIconImg
        {
            get
            {
                return mholdStateIconImg;
            }

            set
            {
                if (value != null)
                {
                    mholdStateIconImg = value;
                    RaisePropertyChanged("holdStateIconImg");
                }
            }
        }

        public System.Windows.Media.Imaging.BitmapSource ContentImage
        {
            get
            {
                return mContentImage;
            }

            set
            {
                mContentImage = value;
                RaisePropertyChanged("ContentImage");
            }
        }

        /// <summary>
        /// The stored value is the assigned value ANDed with AppUIState's IsConfMgrEnableFecc. For
        /// example, assigning true while the conference flag is false stores false, so a reader can
        /// see a different value from the one that was assigned.
        /// </summary>
        public bool IsFeccEnable
        {
            get
            {
                return mIsFeccEnable;
            }

            set
            {
                mIsFeccEnable = value && AppUIState.getIntance().IsConfMgrEnableFecc;
                RaisePropertyChanged("IsFeccEnable");
            }
        }


        /// <summary>
        /// Replacing the whole collection raises ScreenList. Adding to or removing from the
        /// existing collection relies on ObservableCollection's own change events.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ScreenInfo> ScreenList
        {
            get
            {
                return mScreenList;
            }

            set
            {
                mScreenList = value;
                RaisePropertyChanged("ScreenList");
            }
        }

        /// <summary>
        /// Only a different string updates the field and raises HostBtnTxt; the comparison is by
        /// string value.
        /// </summary>
        public string HostBtnTxt
        {
            get
            {
                return mHostBtnTxt;
            }

            set
            {
                if (value != mHostBtnTxt)
                {
                    mHostBtnTxt = value;
                    RaisePropertyChanged("HostBtnTxt");
                }
            }
        }


        /// <summary>
        /// Null is ignored and an equal string is skipped, so clearing the password takes
        /// string.Empty, not null.
        /// </summary>
        public string Password
        {
            get
            {
                return password;
            }

            set
            {
                if ((value != null) && !(value.Equals(password)))
                {
                    password = value;
                    RaisePropertyChanged("Password");
                }
            }
        }

        public string Tb_Timer_Text
        {
            get { return mTb_Timer_Text; }
            set
            {
                mTb_Timer_Text = value;
                RaisePropertyChanged("Tb_Timer_Text");
            }
        }
        public string Tb_RecordTimer_Text
        {
            get { return mTb_RecordTimer_Text; }
            set
            {
                mTb_RecordTimer_Text = value;
                RaisePropertyChanged("Tb_RecordTimer_Text");
            }
        }
        /// <summary>
        /// A value of 0 shows the open-volume button, mutes the speaker, and leaves DataManager's
        /// saved VolumeValue untouched. Any other value unmutes the speaker and saves the value.
        /// The volume is then always sent as (int)mVolumnValue, which truncates the value. For
        /// example, 45.6 unmutes the speaker, saves 45.6 and sends 45. A value of 0.3 counts as
        /// non-zero, so it unmutes the speaker yet sends a volume of 0.
        /// </summary>
        public double VolumnValue
        {
            get
            {
                return mVolumnValue;
            }
            set
            {
                mVolumnValue = value;
                if (mVolumnValue == 0)
                {
                    CloseVolumeBtnVisible = Visibility.Collapsed;
                    OpenVolumnBtnVisible = Visibility.Visible;

                    NemoServiceFactory.getNemoService().SetSpeakerMute(true);


                }
                else
                {
                    CloseVolumeBtnVisible = Visibility.Visible;
                    OpenVolumnBtnVisible = Visibility.Collapsed;

                    NemoServiceFactory.getNemoService().SetSpeakerMute(false);
                    DataManager.GetInstance().VolumeValue = value;
                }
                NemoServiceFactory.getNemoService().SetSpeakerVolume((int)mVolumnValue);
                RaisePropertyChanged("VolumnValue");
            }
        }

        /// <summary>
        /// Stores and notifies only. The VolumnValue setter does not touch this pair; it drives
        /// OpenVolumnBtnVisible and CloseVolumeBtnVisible instead.
        /// </summary>
        public Visibility OpenVolumeBtn_Visibility
        {
            get
            {
                return mOpenVolumeBtn_Visibility;
            }

            set
            {
                mOpenVolumeBtn_Visibility = value;
                RaisePropertyChanged("OpenVolumeBtn_Visibility");
            }
        }
        public Visibility CloseVolumeBtn_Visibility
        {
            get
            {
                return mCloseVolumeBtn_Visibility;
            }

            set
            {
                mCloseVolumeBtn_Visibility = value;
                RaisePropertyChanged("CloseVolumeBtn_Visibility");
            }
        }

        /// <summary>
        /// Null and unchanged names are ignored, so the displayed name never becomes null through
        /// this setter.
        /// </summary>
        public string UserDisplayName
        {
            get
            {
                return mUserDisplayName;
            }

            set
            {
                if ((value != null) && !(value.Equals(mUserDisplayName)))
                {
                    mUserDisplayName = value;
                    RaisePropertyChanged("UserDisplayName");
                }
            }
        }

        /// <summary>
        /// Same guard as UserDisplayName: a null or equal number leaves the field and its bindings
        /// as they are.
        /// </summary>
        public string UserNumber
        {
            get
            {
                return mUserNumber;
            }

            set
            {
                if ((value != null) && !(value.Equals(mUserNumber)))
                {
                    mUserNumber = value;
                    RaisePropertyChanged("UserNumber");
                }

            }
        }

        #endregion 公开属性

        /// <summary>
        /// Stores the window, then resolves each named control through FindName. FindName searches
        /// the window's namescope, so elements defined inside a template are not found and their
        /// field stays null. This method has to run before any code that uses these fields.
        /// </summary>
        public void setSrcWin(Window win)
        {
            srcWin = win;
            bdNemoLive = srcWin.FindName("bdNemoLive") as System.Windows.Controls.Border;
            toolBarDropCallColumn = srcWin.FindName("toolBarDropCallColumn") as System.Windows.Controls.ColumnDefinition;
            ColumnNemoLive = srcWin.FindName("ColumnNemoLive") as System.Windows.Controls.ColumnDefinition;
            gCallingView = srcWin.FindName("gCallingView") as System.Windows.Controls.Grid;
            EndLiveBtn = srcWin.FindName("EndLiveBtn") as System.Windows.Controls.Button;
            QuitLiveBtn = srcWin.FindName("QuitLiveBtn") as System.Windows.Controls.Button;
            DropCallBtn = srcWin.FindName("DropCallBtn") as System.Windows.Controls.Button;
            CallOnlyTitle = srcWin.FindName("CallOnlyTitle") as System.Windows.Controls.TextBlock;
            deviceNo = srcWin.FindName("deviceNo") as System.Windows.Controls.TextBlock;
            NemoLiveTitle = srcWin.FindName("NemoLiveTitle") as System.Windows.Controls.TextBlock;
            StartRecordForbiddenBtn = srcWin.FindName("StartRecordForbiddenBtn") as System.Windows.Controls.Button;
            CallSessionContent = srcWin.FindName("CallSessionContent") as System.Windows.Controls.Grid;
            callSessionGToolBar = srcWin.FindName("callSessionGToolBar") as System.Windows.Controls.Border;
            OnholdStateMsgTB = srcWin.FindName("OnholdStateMsgTB") as System.Windows.Controls.TextBlock;
            videoGrid = srcWin.FindName("videoGrid") as System.Windows.Controls.Grid;
            StartRecordBtn = srcWin.FindName("StartRecordBtn") as System.Windows.Controls.Button;
            StopRecordBtn = srcWin.FindName("StopRecordBtn") as System.Windows.Controls.Button;
            StopRecordForbiddenBtn = srcWin.FindName("StopRecordForbiddenBtn") as System.Windows.Controls.Button;
            OnholdGrid = srcWin.FindName("OnholdGrid") as System.Windows.Controls.Border;
            passwordBox = srcWin.FindName("passwordBox") as System.Windows.Controls.PasswordBox;
            layoutVideoGrid = srcWin.FindName("layoutVideoGrid") as System.Windows.Controls.RowDefinition;
            fullScreenBtn = srcWin.FindName("fullScreenBtn") as System.Windows.Controls.Button;
            pop_more = srcWin.FindName("pop_more") as System.Windows.Controls.Primitives.Popup;
            SharingPupup = srcWin.FindName("SharingPupup") as System.Windows.Controls.Primitives.Popup;
            BtnMainMax = srcWin.FindName("BtnMainMax") as System.Windows.Controls.Button;
            quitFullScreenBtn = srcWin.FindName("quitFullScreenBtn") as System.Windows.Controls.Button;
            layoutBootomGrid = srcWin.FindName("layoutBootomGrid") as System.Windows.Controls.RowDefinition;
            GridRecordBtn = srcWin.FindName("GridRecordBtn") as System.Windows.Controls.ColumnDefinition;
            GridRecordTxt = srcWin.FindName("GridRecordTxt") as System.Windows.Controls.ColumnDefinition;
            toolBarDropCallColumn = srcWin.FindName("toolBarDropCallColumn") as System.Windows.Controls.ColumnDefinition;
            EndSpeakerBtn = srcWin.FindName("EndSpeakerBtn") as System.Windows.Controls.Button;
            HandsDownBtn = srcWin.FindName("HandsDownBtn") as System.Windows.Controls.Button;
            HandsUpBtn = srcWin.FindName("HandsUpBtn") as System.Windows.Controls.Button;
            Mute = srcWin.FindName("Mute") as System.Windows.Controls.Button;
            UnMute = srcWin.FindName("UnMute") as System.Windows.Controls.Button;
            layoutGrid = srcWin.FindName("layoutGrid") as System.Windows.Controls.Grid;
            windowTopBar = srcWin.FindName("windowTopBar") as System.Windows.Controls.RowDefinition;
            tbTimer = srcWin.FindName("tbTimer") as System.Windows.Controls.TextBlock;
            tbRecordTimer = srcWin.FindName("tbRecordTimer") as System.Windows.Controls.TextBlock;
            spRecordTimer = srcWin.FindName("spRecordTimer") as System.Windows.Controls.StackPanel;
            screenListBox = srcWin.FindName("screenListBox") as System.Windows.Controls.ListBox;
            recordIcon = srcWin.FindName("recordIcon") as System.Windows.Controls.Image;
            tb_MeetingMgrPeopleNumber = srcWin.FindName("tb_MeetingMgrPeopleNumber") as System.Windows.Controls.TextBlock;
            OutgoingCallBd = srcWin.FindName("OutgoingCallBd") as System.Windows.Controls.Border;
            btn_open_facedetect = srcWin.FindName("btn_open_facedetect") as System.Windows.Controls.Button;
            btn_close_facedetect = srcWin.FindName("btn_close_facedetect") as System.Windows.Controls.Button;
        }
        #region ICommand 成员

        /// <summary>
        /// Public settable Dispatcher that stays null until assigned.
        /// </summary>
        public System.Windows.Threading.Dispatcher MyProperty { get; set; }

        /// <summary>
        /// An IntPtr defaults to IntPtr.Zero, so the shared window handle reads as zero until
        /// something sets it.
        /// </summary>
        public IntPtr ShareAppHwnd { get; set; }

        #endregion ICommand 成员

        #region 业务界面修改
        /// <summary>
        /// AI模式，多画面用camera位置
        /// </summary>
        public bool mCallLayoutAiOn = false;
        /// <summary>
        /// Counter that starts at 0 for each view model.
        /// </summary>
        private int aiWinCnt = 0;
        #endregion

        #region AI功能
        /// <summary>
        /// Both AI popup lists are public, mutable and created eagerly. Callers can add to or
        /// remove from them directly without any notification being raised.
        /// </summary>
        public List<AiDisplayPopWin> mCurHideAiDisplayPop = new List<AiDisplayPopWin>();
        public List<AiDisplayPopWin> mCurShowAiDisplayPopList = new List<AiDisplayPopWin>();
        /// <summary>
        /// Empty string rather than null at construction.
        /// </summary>
        private string mAiMode = "";
        /// <summary>
        /// Starts at -1 rather than 0 until a value is assigned.
        /// </summary>
        private int mLecturePid = -1;
        #endregion

        /// <summary>
        /// GridLength(double) creates a Pixel-unit length, so this starts as a fixed zero size
        /// rather than Auto or Star.
        /// </summary>
        private GridLength mSpeakerValue = new GridLength(0);

        /// <summary>
        /// 是否等待重启双流
        /// </summary>
        private bool mWaitRestartDualStream = false;

        /// <summary>
        /// Starts at -1, apart from the readonly MAX_ELEM_NUM of 9 declared below, so reading one
        /// field in place of the other gives a different bound.
        /// </summary>
        private int mMaxELemNum = -1;
        private List<LayoutElemArea> mlayoutAreaList = new List<LayoutElemArea>();
        /// <summary>
        /// Both layout info fields are null until layout data is stored, so code comparing the
        /// current layout with the previous one has to handle null on the first change.
        /// </summary>
        private WinXYSDK.LayoutChangedInfoManaged mStreamInfo = null;
        private WinXYSDK.LayoutChangedInfoManaged mPrevLayoutInfo = null;
        private bool mBCameraMax = false;
        /// <summary>
        /// The layout count starts at 1 while the layout mode string starts empty.
        /// </summary>
        private int mLayoutNumber = 1;
        private string mLayoutMode = string.Empty;
        private float mRatioTemplate = 1.7777778f;
        /// <summary>
        /// readonly instance fields rather than const, so they are assigned once per instance at
        /// construction.
        /// </summary>
        private readonly int MAX_ELEM_NUM = 9;
        private readonly double DURATION = 1000;
        /// <summary>
        /// The small window starts visible while the mini-window element starts collapsed.
        /// </summary>
        private Visibility smallWindowVisibility = Visibility.Visible;
        private Visibility isminiWindowsViaibility = Visibility.Collapsed;
        /// <summary>
        /// Active speaker name starts as an empty string, not null.
        /// </summary>
        private string activeSpeakername = "";
    }
}
