/*
 * Holds client-wide view-model state in one shared instance reached through GetInstance. It covers
 * sign-up and password-reset input, branding chosen by the customer key, profile and logo images,
 * proxy settings, feedback upload, call-state tracking, incoming-call data and AI face overlays.
 * Views bind to its properties, and setters that call RaisePropertyChanged push changes to those
 * bindings. REST and SDK callbacks such as onCallUrlInfo, onIncomingCallUrlInfo,
 * onCloudMeetingListChanged and UpdateAiParam write results here and then drive AppUIState or the
 * call-session view model to open windows, place calls or update overlays. Construction reads WPF
 * resources, so the application and its resource dictionaries must exist before the first
 * GetInstance call.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using log4net;
using NemoClient.Common;
using NemoClient.Locator;
using NemoClient.View;
using NemoClient.View.Utils;
using NemoFramework.Module.RestAPI;
using NemoFramework.Module.WebSocket;
using NemoFramework.Service;
using NemoFramework.Utils.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WinXYSDK;

namespace NemoClient.ViewModel
{
    /// <summary>
    /// Deriving from ObservableObject supplies RaisePropertyChanged, both the string overload and
    /// the expression overload used below. The constructor is private, so the one instance comes
    /// from GetInstance.
    /// </summary>
    public class DataManager : ObservableObject
    {
        /// <summary>
        /// Starts at 0 and is only written through PasswordExpiredDays, which raises a notification
        /// on every write, even when the value is the same.
        /// </summary>
        private long mPasswordExpiredDays = 0;

        /// <summary>
        /// Filled once by InitCountryCodeList during construction. The CountryCodeList setter can
        /// swap in a whole new collection, but only a non-null one.
        /// </summary>
        private ObservableCollection<CountryCode> mCountryCodeList = new ObservableCollection<CountryCode>();

        /// <summary>
        /// Its Code becomes the prefix before '-' in the account that RegisterExecute builds. It is
        /// set to the first list entry at construction and never goes back to null, because the
        /// setter ignores null.
        /// </summary>
        private CountryCode mSelectedCountryCode;
        private bool mResendVerificationCodeBtnEnable;
        /// <summary>
        /// Non-null only while a resend countdown is running. StartResendTimer and the final tick
        /// both stop it and set it back to null.
        /// </summary>
        private DispatcherTimer mResendVertifyCodeTimer = null;
        /// <summary>
        /// Seconds left in the resend countdown. StartResendTimer resets it to 60 and each tick
        /// takes one off.
        /// </summary>
        private int mCountdown = 60;
        /// <summary>
        /// Label text beside the resend button. It matches the 60-second start value and is emptied
        /// when the countdown ends.
        /// </summary>
        private string mResendVerificationCodeTime = "(60s)";
        private int mCanBeCalledIndex;
        private string mMeetingPeopleNumber;
        private string mCloudMeetingNum;

        #region register

        /// <summary>
        /// Sign-up and reset input. These fields start empty rather than null, and their setters
        /// ignore null, so the Length checks in the command handlers never meet a null string.
        /// </summary>
        private string mRegisterCellphone = string.Empty;
        private string mForgotPassword = string.Empty;
        private string mRegisterName = string.Empty;
        private string mRegisterPassword = string.Empty;
        private string mRegisterAccount = string.Empty;
        private string mRegisterEmail = string.Empty;
        private string mRegisterVerificationCode = string.Empty;
        private string mRegisterVerificationCodeHint = string.Empty;

        /// <summary>
        /// Picks between sign-up and password reset. RegisterExecute passes its negation as the
        /// second argument of restVerficationCode, and VerityCodeExecute calls restModifyPassword
        /// instead of restVerifyVerficationCode when it is true.
        /// </summary>
        public bool IsForgotStat = false;
        #endregion
        /// <summary>
        /// Starts as an empty object, so the CustomConfigs getter has a value before any config
        /// arrives. The setter replaces it and copies the contact fields out.
        /// </summary>
        private NemoFramework.Module.RestAPI.CustomConfigs mCustomConfigs = new NemoFramework.Module.RestAPI.CustomConfigs();
        private string mCustomServiceNemo = string.Empty;
        private string mOfficialSite = string.Empty;
        private string mCustomerServicePhone = string.Empty;
        /// <summary>
        /// Default true until the CustomConfigs setter copies enableLive into it through
        /// EnableNemoLive.
        /// </summary>
        private bool mEnableNemoLive = true;

        private bool mEnableShareCenter = true;
        /// <summary>
        /// These three contact-row visibilities start Visible. Only the CustomConfigs setter
        /// changes them, and only to Collapsed, for one customer key, when the matching text is
        /// empty.
        /// </summary>
        private Visibility mCustomServiceNemoSP = Visibility.Visible;
        private Visibility mOfficialSiteSP = Visibility.Visible;
        private Visibility mCustomerServicePhoneSP = Visibility.Visible;
        /// <summary>
        /// GetBusunessName collapses this and the mail setting for some customer keys. Nothing in
        /// this class sets them back to Visible.
        /// </summary>
        private Visibility mQRCodeVisible = Visibility.Visible;
        private Visibility mSettingMailVisible = Visibility.Visible;
        private string mUserDisplayName = string.Empty;
        private string mUserNumber = string.Empty;
        private string customizedEnterpriseLogo4Desktop = string.Empty;
        /// <summary>
        /// Instance initializers like this run before the constructor body. They need
        /// Application.Current and its resources: FindResource throws when a key is missing, and
        /// the cast throws when the resource is not a string. GetBusunessName overwrites this value
        /// during construction.
        /// </summary>
        private string mBusinessName = (string)System.Windows.Application.Current.FindResource("UserWindowTitle");

        /// <summary>
        /// Default portrait shown until onUserProfileChanged or its download callback supplies a
        /// real image.
        /// </summary>
        private BitmapImage mRoundImage = (BitmapImage)System.Windows.Application.Current.FindResource("imgDefaultCloudBig");

        /// <summary>
        /// Default title logo. GetBusunessName can replace it for a branded key, and so can
        /// CustomizedEnterpriseLogoUrl.
        /// </summary>
        private BitmapImage mBusinessLogoSmall = (BitmapImage)System.Windows.Application.Current.FindResource("imgTitleLogo");


        // current call number
        public string callNumber = string.Empty;
        /// <summary>
        /// Plain public fields: writing them raises no change notification.
        /// </summary>
        public bool InCallVideoMute = false;
        public bool InCallMicMute = false;
        public bool NoCameraAvailable = false;
        public double VolumeValue = 100;
        public bool IsLayoutIsGalleryMode = false;
        //是否双路内容
        public bool IsContentRecv { get; set; } = false;
        /// <summary>
        /// Both content flags are cleared together by ResetCallSessionSta when call state is reset.
        /// </summary>
        public bool IsContentSnd { get; set; } = false;


        //並行對象是否新建來電界面標識
        public bool IsLocalParallelSession = false;

        #region 音頻質量檢測

        /// <summary>
        /// Neither audio-dump flag raises a change notification. Their properties are plain get and
        /// set wrappers.
        /// </summary>
        private bool enabledAEDumper = true;
        private bool isAEDump = false;
        #endregion
        #region 入會主持人 
        public string ChairmanUri = string.Empty;
        #endregion
        #region Layout

        /// <summary>
        /// Default layout for receiving content. ContentRecvLayoutMode stores later changes without
        /// notifying any binding.
        /// </summary>
        UILayoutContentRecvMode mContentRecvLayoutMode = UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY;
        #endregion

        #region 共享辅流
        //是否是发送辅流方
        public bool SharingLocalContent = false;

        /// <summary>
        /// Written through ActiveLayoutInfo, whose setter also asks the FECCWindow to refresh
        /// device capability.
        /// </summary>
        WinXYSDK.SDKLayoutInfoManaged mActiveLayoutInfo = null;
        /// <summary>
        /// Created up front, so bindings to its members have a non-null object from the start.
        /// ShareConfInfo raises its own per-member notifications.
        /// </summary>
        public ShareConfInfo SharedConfInfo { get; set; } = new ShareConfInfo();

        #endregion

        #region media , Playlist

        private ObservableCollection<MediaFileInfo> mMediaFilePlayList = new ObservableCollection<MediaFileInfo>();

        /// <summary>
        /// Default media volume of 50, read and written through MeidaVolumeValue, which notifies on
        /// every write.
        /// </summary>
        private float mMediaVolumeValue = 50F;
        #endregion

        #region Setting Password
        private string mCurrentPassword = string.Empty;
        private string mNewPassword = string.Empty;
        private string mNewPasswordEnsure = string.Empty;
        /// <summary>
        /// The source of the hint depends on AppUtils.s_IsPub: a resource when it is true, a fixed
        /// literal otherwise. GetBusunessName replaces it for one customer key.
        /// </summary>
        private string mPasswordInputBoxHint = AppUtils.s_IsPub ? (string)System.Windows.Application.Current.FindResource("newPasswordBitHint") : "请输入当前密码";
        /// <summary>
        /// Read from resources at construction. GetBusunessName swaps it for the enhanced-format
        /// resource for one customer key.
        /// </summary>
        private string mPasswordFormatErrorHint = (string)System.Windows.Application.Current.FindResource("newPasswordHint");
        #endregion
        #region server 可呼叫数据
        /// <summary>
        /// HaveNewConf and HaveNewLive both also write HaveNewSchedule, so that flag tracks
        /// whichever of the two was set last.
        /// </summary>
        private bool mHaveNewConf = false;
        private bool mHaveNewLive = false;
        private bool mHaveNewSchedule = false;
        #endregion
        #region 会议管理
        private string mCloudMeetingCallPassword = string.Empty;
        private string mCloudMeetingHostPassword = string.Empty;
        #endregion
        #region 代理设置
        /// <summary>
        /// Null until ProxySocks5TestBtnCmd is first read. That getter builds the command once and
        /// returns the same object afterwards.
        /// </summary>
        private ICommand mProxySocks5TestBtnCmd;
        private string mSocks5Host;
        private string mSocks5Port;
        /// <summary>
        /// Recomputed by CheckTestBtnEnable on every host or port write. It stays false until both
        /// are non-empty.
        /// </summary>
        private bool mProxyTestEnabled = false;
        private bool mSocks5AuthConnec = false;
        private string mSocks5Username;
        private string mSocks5Password;
        /// <summary>
        /// Matches the height that Socks5AuthConnec picks when authentication is off. With
        /// authentication on it becomes 645.
        /// </summary>
        private Double mProxySettingWindowHeight = 487;

        #endregion

        #region FeedBack

        /// <summary>
        /// Starts empty and the Feedback setter ignores null, so UploadLog can read Length
        /// directly.
        /// </summary>
        private string mFeedback = string.Empty;
        /// <summary>
        /// Default feedback hint. GetBusunessName replaces it with the custom hint resource for
        /// every key except the one that returns early.
        /// </summary>
        private string mCustomNemoNumberHint = (string)System.Windows.Application.Current.FindResource("feedbackNemoNumber");
        /// <summary>
        /// UploadLog sets this to the preparing-zip message before it starts the upload request.
        /// </summary>
        private string mLogUploadProgress = string.Empty;
        #endregion


        #region call state
        /// <summary>
        /// Starts at Init. Changes through the CallState setter start or stop the failure cleanup
        /// timer.
        /// </summary>
        UserCallState mCallState = UserCallState.CallStateInit;
        /// <summary>
        /// Starts true, so a first write of true to ServerConnected logs nothing and raises
        /// nothing.
        /// </summary>
        private bool mServerConnected = true;
        #endregion

        #region CloudMeeting
        private string mMyCloudMeetingName = string.Empty;
        /// <summary>
        /// Compared with the dialled number in onCallUrlInfo to recognise the user's own cloud
        /// meeting. reset clears it at logout.
        /// </summary>
        private string mMyCloudMeetingNumber = string.Empty;
        /// <summary>
        /// Has no property. onCloudMeetingListChanged fills it from the first room, and
        /// onCallUrlInfo only checks whether it is non-empty.
        /// </summary>
        private string mMyCloudMeetingPassword = string.Empty;
        #endregion

        /// <summary>
        /// Non-null only while a failure cleanup is pending. startFailureCleanTimer creates it, and
        /// stopFailureCleanTimer closes it and sets it back to null.
        /// </summary>
        private System.Timers.Timer failureCleanTimer = null;
        #region Incoming Call

        /// <summary>
        /// Default incoming-call picture. SetDefaultIncomingImage replaces it according to the
        /// caller's number type.
        /// </summary>
        private BitmapImage mIncomingDeviceImage = (BitmapImage)System.Windows.Application.Current.FindResource("imageDefaulContact");
        private String mIncomingDeviceName = string.Empty;
        #endregion
        /// <summary>
        /// Milliseconds, the unit System.Timers.Timer.Interval expects, so the cleanup fires five
        /// seconds after the failure.
        /// </summary>
        private const Int32 FAILURE_CLEAN_INTERVAL = 5000;

        /// <summary>
        /// Never null within this class: it starts as a new object and the ClientConfigs setter
        /// ignores null. That setter raises no notification.
        /// </summary>
        private ClientConfigs mClientConfigs = new ClientConfigs();
        private bool mRecordSettingVisible = true;

        /// <summary>
        /// Defaults to false. The ShowLive setter can override the value passed in, depending on
        /// the customer key.
        /// </summary>
        private bool mShowLive;
        private Visibility showServerAddressBorder = Visibility.Visible;
        private bool mShowFeedbackServiceitem = true;
        /// <summary>
        /// Not initialized, so it holds the Visibility enum default, Visible. mShow400Number below
        /// starts the same way.
        /// </summary>
        private Visibility mShowServerAddress;
        private Visibility validateEmail = Visibility.Visible;
        private Visibility mShow400Number;
        /// <summary>
        /// Matches the width that ShowValidateEmail sets while the validate control is visible.
        /// With the control collapsed the width is 647.
        /// </summary>
        private double eMailtextWidth = 537;

        /// <summary>
        /// ShowRecordInCall and ShowWhiteboard store their values without raising PropertyChanged,
        /// so bindings are not told when they change.
        /// </summary>
        private bool mShowRecordInCall = false;

        //白板() 或|和 共享中心，加入会议，邀请会议
        private bool mShowWhiteboard = false;
        private Visibility mShowRecordTip = Visibility.Visible;
        /// <summary>
        /// These feature flags start false until they are set. ShowInviteMeeting and
        /// ShowScheduleMeeting ignore writes for one customer key, so for that key those two flags
        /// stay false.
        /// </summary>
        private bool mShowShareCenter;
        private bool mShowJoinMeeting;
        private bool mShowInviteMeeting;
        private bool mShowHostMeeting;
        private bool mShowScheduleMeeting;
        private bool mShowCalendar;
        private bool mShowInviteCall;
        private bool mShowImageShare;
        private bool mShowUserName;
        private bool mShowPassword;
        private bool mShowMailbox;

        /// <summary>
        /// These start true. Their setters store the negation of what is assigned, so the first
        /// write of true turns the action off.
        /// </summary>
        private bool mEnableChangeName = true;
        private bool mEnableChangePassword = true;
        private bool mEnableChangeMail = true;
        private bool mEnableCreateLive;
        private bool mEnableCreateMeeting;
        private bool mEnableHrRecord = false;

        /// <summary>
        /// The high-resolution recording option starts hidden and unchecked. EnableHrRecord shows
        /// it, or hides and unchecks it.
        /// </summary>
        private Visibility mHRECORD_Visible = Visibility.Collapsed;
        private bool mHRECORD_Checked = false;
        /// <summary>
        /// Null until registerCloudMeetingSettingPage runs. EnableHrRecord calls
        /// SetCloudMeetingConfig on it when the feature is turned off.
        /// </summary>
        private SettingsCloudMeetingPage page = null;

        /// <summary>
        /// Replaces any earlier reference, so only the most recently registered settings page gets
        /// the SetCloudMeetingConfig call.
        /// </summary>
        public void registerCloudMeetingSettingPage(SettingsCloudMeetingPage p)
        {
            page = p;
        }

        public bool MediaListIsExpand { get; set; } = true;
        /// <summary>
        /// Compared in ShowFaceDetect's setter, so writing the same value again does not touch the
        /// call-session view model.
        /// </summary>
        private bool showFaceDetect = false;

        /// <summary>
        /// The active session is checked by onIncomingCallUrlInfo to decide whether the incoming
        /// window opens in busy mode.
        /// </summary>
        public CallSession ActiveCallSession = null;
        /// <summary>
        /// Read by the answer and drop commands. When it is null, both commands log a warning and
        /// do nothing.
        /// </summary>
        public CallSession IncomingCallSession = null;

        private String softwareCloudVersion = string.Empty;
        #region AI人臉識圖
        /// <summary>
        /// Cache of face user info keyed by userId. Within this class, entries are only added or
        /// replaced, by UpdateAiUserInfo, and FindAiUserInfo reports a miss as null.
        /// </summary>
        public Dictionary<int, AiUserInfoResponse> mAiUserInfo = new Dictionary<int, AiUserInfoResponse>();
        /// <summary>
        /// Latest AI parameters per participant id. UpdateAiParam replaces the entry with each new
        /// frame for that participant.
        /// </summary>
        public Dictionary<uint, WinXYSDK.AIParamManaged> mAiParam = new Dictionary<uint, WinXYSDK.AIParamManaged>();

        private List<View.Utils.AiDisplayPopWin> expiredAiPopups = new List<View.Utils.AiDisplayPopWin>();
        #endregion
        #region WB

        /// <summary>
        /// Starts empty. WhiteBoardownerName notifies only when the owner name actually changes.
        /// </summary>
        private string wbOweruser = string.Empty;

        #endregion

        /// <summary>
        /// Runs through GetInstance only. The country list and the branding for the current
        /// customer key are ready before first use.
        /// </summary>
        private DataManager()
        {
            // The list is filled first. It ends by selecting element 0, so an empty resource
            // throws here and construction fails.
            InitCountryCodeList();
            // No caller holds the instance yet, because mInstance is assigned only after this
            // constructor returns. The notifications raised here therefore reach no subscriber,
            // and bindings read the branded values when they first bind.
            GetBusunessName();
        }
        /// <summary>
        /// Branding resolution. It starts from the default title. The TorreRa key stops there,
        /// before the feedback hint is replaced. Every other key loads the custom hint and then, by
        /// key, its own title, logo and hidden features.
        /// </summary>
        public string GetBusunessName()
        {
            
            // Reset to the default title first, so a key that matches no branch below ends with
            // that title. The logo is not reset here.
            BusinessName = Application.Current.FindResource("UserWindowTitle").ToString();
            // The key comparisons use string.Equals, which is case-sensitive and ordinal, so a key
            // that differs only in case takes the default path.
            if (VersionUtil.CustomerizedKey.Equals(VersionUtil.TorreRaCustomizedName))
                return BusinessName;
            // The custom hint resource is kept even when empty, so every language uses the same
            // key.
            CustomNemoNumberHint = (string)Application.Current.FindResource("CUSTOM_HINT_FEEDBACK_NUMBER");//考虑多语言，xy是空，需要保留
            // The branches are tested in order and at most one runs. A key that matches none keeps
            // the default title set above and whatever logo is current.
            if (VersionUtil.CustomerizedKey.Equals(VersionUtil.YSXCustomizedName))
            {
                // A missing resource key or a resource of the wrong type throws out of
                // GetBusunessName. The branch then stops partway, and the construction or
                // BusinessName write that called it fails with it.
                BusinessName = (string)Application.Current.FindResource("CUSTOM_YSX_TITLE");
                ImgBusinessLogoSmall = (BitmapImage)Application.Current.FindResource("imgYSXLogoSmall");
                // Only this key swaps both password hints for their enhanced-format versions.
                // Other keys keep the hints chosen at field initialization.
                PasswordInputBoxHint = (string)Application.Current.FindResource("newPasswordEnhancementBitHint");
                PasswordFormatErrorHint = (string)Application.Current.FindResource("newPasswordEnhancementHint");
            }
            else if (VersionUtil.CustomerizedKey.Equals(VersionUtil.VmeetingCustomizedName))
            {
                BusinessName = (string)Application.Current.FindResource("CUSTOM_VMEETING_TITLE");
                ImgBusinessLogoSmall = (BitmapImage)Application.Current.FindResource("imgVmeetingLogoSmall");
            }
            else if (VersionUtil.CustomerizedKey.Equals(VersionUtil.RFLinkCustomizedName))
            {
                BusinessName = (string)Application.Current.FindResource("CUSTOM_RFLINK_TITLE");
                ImgBusinessLogoSmall = (BitmapImage)Application.Current.FindResource("imgRFLinkLogoSmall");
            }
            else if (VersionUtil.CustomerizedKey.Equals(VersionUtil.CASLinkCustomizedName))
            {
                BusinessName = (string)Application.Current.FindResource("CUSTOM_CASLINK_TITLE");
                ImgBusinessLogoSmall = (BitmapImage)Application.Current.FindResource("imgCASLinkLogoSmall");
            }
            else if (VersionUtil.CustomerizedKey.Equals(VersionUtil.RYTLinkCustomizedName))
            {
                BusinessName = (string)Application.Current.FindResource("CUSTOM_RONGYUNTONG_TITILE");
                ImgBusinessLogoSmall = (BitmapImage)Application.Current.FindResource("imgRYTLinkLogoSmall");
                // This branch hides the QR code and the mail setting. ShowLive ignores writes for
                // this key, so the false below leaves the stored flag as it was.
                QRCodeVisible = Visibility.Collapsed;
                SettingMailVisible = Visibility.Collapsed;
                ShowLive = false;
            }
            else if (VersionUtil.CustomerizedKey.Equals("renledex"))
            {
                BusinessName = (string)Application.Current.FindResource("custom_ChinaMobileOnline_titile");
                ImgBusinessLogoSmall = (BitmapImage)Application.Current.FindResource("imgCmoLinkLogoSmall");
                // ShowScheduleMeeting accepts this write for this key. ShowLive's setter forces
                // false for this key whatever is passed.
                ShowScheduleMeeting = false;
                ShowLive = false;
                ShowServerAddress = Visibility.Collapsed;
                ShowFeedbackServiceItem = false;
                // Setting this to Collapsed also widens the email box to 647 through the
                // ShowValidateEmail setter.
                ShowValidateEmail = Visibility.Collapsed;
            }
            else if (VersionUtil.CustomerizedKey.Equals("Welratix"))
            {
                BusinessName = (string)Application.Current.FindResource("custom_WelraTix_hlj_titile");
                ImgBusinessLogoSmall = (BitmapImage)Application.Current.FindResource("imgWelraTixTitlelogo");
            }
            else if (VersionUtil.CustomerizedKey.Equals("melmerix"))
            {
                BusinessName = (string)Application.Current.FindResource("custom_melmerix");
                ImgBusinessLogoSmall = (BitmapImage)Application.Current.FindResource("imgndrcTitlelogo");
                // Same hidden set as the branch above, plus the mail setting, minus the feedback
                // item. ShowFeedbackServiceItem's getter forces that item off for this key anyway.
                ShowScheduleMeeting = false;
                ShowLive = false;
                ShowServerAddress = Visibility.Collapsed;
                ShowValidateEmail = Visibility.Collapsed;
                SettingMailVisible = Visibility.Collapsed;
                // The setter of ShowServerAddressBorder forces Collapsed for this key anyway;
                // setting it here keeps the order the same as the other flags.
                ShowServerAddressBorder= Visibility.Collapsed;
            }
            // Returns the title that BusinessName now holds, which may have passed through
            // BusinessName's empty-value handling.
            return BusinessName;
        }
        /// <summary>
        /// Named after the class, so every entry written from here shares one logger.
        /// </summary>
        private static ILog log = LogManager.GetLogger(typeof(DataManager).Name);
        /// <summary>
        /// Assigned once, inside the lock in GetInstance, and never cleared in this class.
        /// </summary>
        private static DataManager mInstance = null;
        private static volatile object instanceLock = new object();
        /// <summary>
        /// Double-checked lock: the outer null test avoids taking the lock once the instance
        /// exists, and the inner test stops two threads that both passed the outer test from each
        /// creating one.
        /// </summary>
        public static DataManager GetInstance()
        {
            if (mInstance == null)
            {
                //双if + lock 保证线程安全的同时提高效率
                lock (instanceLock)
                {
                    if (mInstance == null)
                    {
                        mInstance = new DataManager();
                    }
                }
            }
            return mInstance;
        }


        /// <summary>
        /// Notifies on every write, even when the value is unchanged.
        /// </summary>
        public long PasswordExpiredDays
        {
            set
            {
                mPasswordExpiredDays = value;
                RaisePropertyChanged("PasswordExpiredDays");
            }
            get
            {
                return mPasswordExpiredDays;
            }
        }

        #region register
        /// <summary>
        /// Like the other register properties, this setter ignores null and notifies only when the
        /// text really changes, so writing the same text again raises nothing.
        /// </summary>
        public string RegisterCellphone
        {
            get
            {
                return mRegisterCellphone;
            }
            set
            {
                if (value != null)
                {
                    if (!value.Equals(mRegisterCellphone))
                    {
                        mRegisterCellphone = value;
                        RaisePropertyChanged("RegisterCellphone");
                    }
                }
            }
        }


        /// <summary>
        /// New password for reset mode. VerityCodeExecute sends it only when it is 6 to 16
        /// characters long.
        /// </summary>
        public string ForgotPassword
        {
            get
            {
                return mForgotPassword;
            }
            set
            {
                if (value != null)
                {
                    if (!value.Equals(mForgotPassword))
                    {
                        mForgotPassword = value;
                        RaisePropertyChanged("ForgotPassword");
                    }
                }
            }
        }

        /// <summary>
        /// Checked by RegisterUserInfoExecute against a set of forbidden characters before the
        /// sign-up request.
        /// </summary>
        public string RegisterName
        {
            get
            {
                return mRegisterName;
            }
            set
            {
                if (value != null)
                {
                    if (!value.Equals(mRegisterName))
                    {
                        mRegisterName = value;
                        RaisePropertyChanged("RegisterName");
                    }
                }
            }
        }


        public string RegisterPassword
        {
            get
            {
                return mRegisterPassword;
            }
            set
            {
                if (value != null)
                {
                    if (!value.Equals(mRegisterPassword))
                    {
                        mRegisterPassword = value;
                        RaisePropertyChanged("RegisterPassword");
                    }
                }
            }
        }

        /// <summary>
        /// Written by RegisterExecute as country code, '-' and the number. The verify, reset and
        /// sign-up requests then reuse it as their account argument.
        /// </summary>
        public string RegisterAccount
        {
            get
            {
                return mRegisterAccount;
            }
            set
            {
                if (value != null)
                {
                    if (!value.Equals(mRegisterAccount))
                    {
                        mRegisterAccount = value;
                        // The verification hint is rebuilt from the two resource halves around the
                        // new account each time the account changes.
                        RegisterVerificationCodeHint = (string)Application.Current.FindResource("TextVerifyCodeHint1") + value + (string)Application.Current.FindResource("TextVerifyCodeHint2");
                        RaisePropertyChanged("RegisterAccount");
                    }
                }
            }
        }

        /// <summary>
        /// Passed as the email argument of restRegisterAccountCode. An empty value is sent as it
        /// is.
        /// </summary>
        public string RegisterEmailInfo
        {
            get
            {
                return mRegisterEmail;
            }
            set
            {
                if (value != null)
                {
                    if (!value.Equals(mRegisterEmail))
                    {
                        mRegisterEmail = value;
                        RaisePropertyChanged("RegisterEmailInfo");
                    }
                }
            }
        }

        public string RegisterVerificationCode
        {
            get
            {
                return mRegisterVerificationCode;
            }
            set
            {
                if (value != null)
                {
                    if (!value.Equals(mRegisterVerificationCode))
                    {
                        mRegisterVerificationCode = value;
                        RaisePropertyChanged("RegisterVerificationCode");
                    }
                }
            }
        }

        public string RegisterVerificationCodeHint
        {
            get
            {
                return mRegisterVerificationCodeHint;
            }
            set
            {
                if (value != null)
                {
                    if (!value.Equals(mRegisterVerificationCodeHint))
                    {
                        mRegisterVerificationCodeHint = value;
                        RaisePropertyChanged("RegisterVerificationCodeHint");
                    }
                }
            }
        }

        /// <summary>
        /// Holds "(60s)" at the start, then one value per tick, and an empty string once the
        /// countdown ends.
        /// </summary>
        public string ResendVerificationCodeTime
        {
            get
            {
                return mResendVerificationCodeTime;
            }
            set
            {
                if (value != null)
                {
                    if (!value.Equals(mResendVerificationCodeTime))
                    {
                        mResendVerificationCodeTime = value;
                        RaisePropertyChanged("ResendVerificationCodeTime");
                    }
                }
            }
        }

        /// <summary>
        /// Starts false and is only changed in this class by StartResendTimer, which disables it,
        /// and by the last tick, which enables it again.
        /// </summary>
        public bool ResendVerificationCodeBtnEnable
        {
            get
            {
                return mResendVerificationCodeBtnEnable;
            }
            set
            {
                if (!value.Equals(mResendVerificationCodeBtnEnable))
                {
                    mResendVerificationCodeBtnEnable = value;
                    RaisePropertyChanged("ResendVerificationCodeBtnEnable");
                }
            }
        }

        /// <summary>
        /// Replacing the collection leaves SelectedCountryCode alone, so the selection can refer to
        /// an item from the previous list.
        /// </summary>
        public ObservableCollection<CountryCode> CountryCodeList
        {
            get
            {
                return mCountryCodeList;
            }
            set
            {
                if (value != null)
                {
                    mCountryCodeList = value;
                    RaisePropertyChanged("CountryCodeList");
                }
            }
        }

        /// <summary>
        /// Null is ignored, so once it is set at construction the selection never becomes null, and
        /// RegisterExecute can read its Code safely. Writing the same code again still notifies.
        /// </summary>
        public CountryCode SelectedCountryCode
        {
            get
            {
                return mSelectedCountryCode;
            }
            set
            {
                if (value != null)
                {
                    mSelectedCountryCode = value;
                    RaisePropertyChanged("SelectedCountryCode");
                }
            }
        }

        /// <summary>
        /// Each resource entry is split on ','. The first part becomes the code and the second the
        /// name passed to CountryCode. An entry with no comma throws. The first entry becomes the
        /// selected code, so the resource must not be empty.
        /// </summary>
        private void InitCountryCodeList()
        {
            // The cast throws if the resource is not a string array.
            string[] countryCodes = (string[])Application.Current.FindResource("CountryCodes");
            foreach (var item in countryCodes)
            {
                // Only parts 0 and 1 are used, so extra commas are ignored. For example, "86,Name"
                // gives code "86" and name "Name".
                string[] parts = item.Split(',');
                CountryCodeList.Add(new CountryCode(parts[0], parts[1]));
            }
            SelectedCountryCode = CountryCodeList.ElementAt(0);
        }

        /// <summary>
        /// Any running countdown is stopped first, so calling this again restarts at 60 s instead
        /// of running two timers.
        /// </summary>
        public void StartResendTimer()
        {
            if (mResendVertifyCodeTimer != null)
            {
                mResendVertifyCodeTimer.Stop();
                mResendVertifyCodeTimer = null;
            }
            // The button is disabled and the label reset before the timer starts, so a restart
            // immediately shows the full 60 seconds again.
            ResendVerificationCodeBtnEnable = false;
            mCountdown = 60;
            ResendVerificationCodeTime = "(60s)";
            // A DispatcherTimer created without an explicit dispatcher ticks on the dispatcher of
            // the creating thread. Calling this from the UI thread therefore keeps the label
            // updates on that thread.
            mResendVertifyCodeTimer = new DispatcherTimer();
            mResendVertifyCodeTimer.Interval = TimeSpan.FromSeconds(1);
            // Each new timer gets its own handler. The previous timer was stopped and dropped
            // above, so it raises no more ticks.
            mResendVertifyCodeTimer.Tick += ReGetVerificationCodeTimerEvent;
            mResendVertifyCodeTimer.Start();
        }

        private void ReGetVerificationCodeTimerEvent(object sender, EventArgs e)
        {
            // The shown value is taken before decrementing, so the first tick shows 60 again, and
            // the button comes back on the tick that shows "(1s)". That is about 60 seconds after
            // start.
            ResendVerificationCodeTime = "(" + mCountdown-- + "s)";
            if (mCountdown <= 0)
            {
                mResendVertifyCodeTimer.Stop();
                mResendVertifyCodeTimer = null;
                // The label is cleared in the same tick that wrote "(1s)", so that value never
                // stays on screen.
                ResendVerificationCodeTime = "";
                ResendVerificationCodeBtnEnable = true;
            }
        }

        private void RegisterExecute()
        {
            log.Info("===register===: mRegisterCellphone: " + mRegisterCellphone);
            // Only a valid mobile number is sent. The account is the country code, '-' and the
            // number, as in "86-13800000000". The second argument is true for sign-up and false in
            // forgot-password mode.
            if (AppUtils.IsMobNum(mRegisterCellphone))
            {
                if (mRegisterCellphone.Length > 0)
                {
                    // Setting RegisterAccount here also rebuilds the verification hint with the
                    // full account text before the request is sent.
                    RegisterAccount = mSelectedCountryCode.Code + "-" + mRegisterCellphone;
                    //注册的时候要判断用户有没有注册过                    
                    if (IsForgotStat)
                        NemoServiceFactory.getNemoService().restVerficationCode(mRegisterAccount, false);
                    else
                        NemoServiceFactory.getNemoService().restVerficationCode(mRegisterAccount, true);
                }
            }
        }

        /// <summary>
        /// Always true, so the command is always enabled. The real checks happen inside
        /// RegisterExecute, which silently does nothing on bad input. The other Can methods below
        /// do the same.
        /// </summary>
        private bool CanRegister()
        {
            return true;
        }

        /// <summary>
        /// Each read builds a new RelayCommand. It is not cached the way the proxy test command is.
        /// </summary>
        public ICommand Register
        {
            get
            {
                return new RelayCommand(RegisterExecute, CanRegister);
            }
        }

        private void VerityCodeExecute()
        {
            log.Info("===VerityCodeExecute===: verficationCode:" + mRegisterVerificationCode);
            if (IsForgotStat)
            {
                // Password reset needs a code and a new password of 6 to 16 characters. Otherwise
                // nothing is sent.
                if (mRegisterVerificationCode.Length > 0 && mForgotPassword.Length >= 6 && mForgotPassword.Length <= 16)
                {
                    // The old-password argument is empty. The account and verification code travel
                    // with the new password instead.
                    NemoServiceFactory.getNemoService().restModifyPassword("", mForgotPassword, mRegisterAccount, mRegisterVerificationCode);
                }
            }
            else
            {
                if (mRegisterVerificationCode.Length > 0)//验证码不能为空
                {
                    // Sign-up checks only that a code was entered. The account is the one stored
                    // by the earlier RegisterExecute.
                    NemoServiceFactory.getNemoService().restVerifyVerficationCode(mRegisterAccount, mRegisterVerificationCode);
                }
            }
        }

        private bool CanVerityCode()
        {
            return true;
        }

        public ICommand VerityCode
        {
            get
            {
                return new RelayCommand(VerityCodeExecute, CanVerityCode);
            }
        }

        private void RegisterUserInfoExecute()
        {
            log.Info("===RegisterUserInfoExecute===: mRegisterName: " + mRegisterName);
            // Names containing any of ; : , = - ( ) @ # * \ [ ] { } or CR, LF or tab are rejected
            // without a request.
            bool isSpecial = Regex.IsMatch(mRegisterName, @"[\;\:\,\=\-\(\)\@\#*\\\r\n\t\]\[\}\{]+");
            // For example, "ab-cd" contains '-' and is rejected, while "ab cd" passes as long as a
            // password is set, because a space is not in the forbidden set.
            if (mRegisterName.Length > 0 && mRegisterPassword.Length > 0 && !isSpecial)
            {
                // The verification code is sent again with the account details, so it must still
                // hold the value that was verified earlier.
                NemoServiceFactory.getNemoService().restRegisterAccountCode(mRegisterAccount, mRegisterName, mRegisterPassword, mRegisterEmail, mRegisterVerificationCode);
            }
        }

        private bool CanRegisterUserInfo()
        {
            return true;
        }

        public ICommand RegisterUserInfo
        {
            get
            {
                return new RelayCommand(RegisterUserInfoExecute, CanRegisterUserInfo);
            }
        }

        private void RegisterEmailExecute()
        {
            log.Info("===RegisterEmailExecute===: account: " + mRegisterEmail);
        }

        private bool CanRegisterEmail()
        {
            return true;
        }

        public ICommand RegisterEmail
        {
            get
            {
                return new RelayCommand(RegisterEmailExecute, CanRegisterEmail);
            }
        }
        #endregion
        public NemoFramework.Module.RestAPI.CustomConfigs CustomConfigs
        {
            set
            {
                // Reference comparison: assigning the same object again does nothing. Visibility
                // of the contact rows is only collapsed for the RYT key, and never restored to
                // Visible here.
                if (value != mCustomConfigs && value != null)
                {
                    mCustomConfigs = value;
                    // These copies go through the property setters, so each non-empty value
                    // notifies its binding, and empty ones are skipped.
                    CustomServiceNemo = mCustomConfigs.customerServiceNemo;
                    CustomerServicePhone = mCustomConfigs.customerServicePhone;
                    OfficialSite = mCustomConfigs.officialSite;
                    EnableNemoLive = mCustomConfigs.enableLive;
                    // The share-center flag is written to the field directly, so no change
                    // notification is raised for EnableShareCenter.
                    mEnableShareCenter = mCustomConfigs.enableShareCenter;
                    if (VersionUtil.CustomerizedKey.Equals(VersionUtil.RYTLinkCustomizedName))
                    {
                        // These tests read the properties, which keep values from earlier configs.
                        // A row is collapsed only when no non-empty value has ever been set for
                        // it.
                        if (string.IsNullOrEmpty(CustomServiceNemo))
                        {
                            CustomServiceNemoSP = Visibility.Collapsed;
                        }
                        if (string.IsNullOrEmpty(OfficialSite))
                        {
                            OfficialSiteSP = Visibility.Collapsed;
                        }
                        if (string.IsNullOrEmpty(CustomerServicePhone))
                        {
                            CustomerServicePhoneSP = Visibility.Collapsed;
                        }
                    }
                }
            }
            get
            {
                return mCustomConfigs;
            }
        }
        public string CustomServiceNemo
        {
            set
            {
                // Null and empty values are ignored, so a config with an empty entry leaves the
                // previous value in place.
                if (value != string.Empty && value != null)
                {
                    mCustomServiceNemo = value;
                    RaisePropertyChanged("CustomServiceNemo");
                }
            }
            get
            {
                return mCustomServiceNemo;
            }
        }
        /// <summary>
        /// Notifies on every write, through the expression overload, which takes the property name
        /// from the lambda.
        /// </summary>
        public Visibility CustomServiceNemoSP
        {
            set
            {
                mCustomServiceNemoSP = value;
                RaisePropertyChanged(() => CustomServiceNemoSP);
            }
            get
            {
                return mCustomServiceNemoSP;
            }
        }
        public string OfficialSite
        {
            set
            {
                if (value != string.Empty && value != null)
                {
                    mOfficialSite = value;
                    RaisePropertyChanged("OfficialSite");
                }
            }
            get
            {
                return mOfficialSite;
            }
        }
        public Visibility OfficialSiteSP
        {
            set
            {
                mOfficialSiteSP = value;
                RaisePropertyChanged(() => OfficialSiteSP);
            }
            get
            {
                return mOfficialSiteSP;
            }
        }
        public string CustomerServicePhone
        {
            set
            {
                if (value != string.Empty && value != null)
                {
                    mCustomerServicePhone = value;
                    RaisePropertyChanged("CustomerServicePhone");
                }
            }
            get
            {
                return mCustomerServicePhone;
            }
        }
        public Visibility CustomerServicePhoneSP
        {
            set
            {
                mCustomerServicePhoneSP = value;
                RaisePropertyChanged("CustomerServicePhoneSP");
            }
            get
            {
                return mCustomerServicePhoneSP;
            }
        }
        public Visibility QRCodeVisible
        {
            set
            {
                mQRCodeVisible = value;
                RaisePropertyChanged("QRCodeVisible");
            }
            get
            {
                return mQRCodeVisible;
            }
        }
        public Visibility SettingMailVisible
        {
            set
            {
                mSettingMailVisible = value;
                RaisePropertyChanged(()=>SettingMailVisible);
            }
            get
            {
                return mSettingMailVisible;
            }
        }
        /// <summary>
        /// Notifies on every write. The CustomConfigs setter writes it from the config's
        /// enableLive.
        /// </summary>
        public bool EnableNemoLive
        {
            set
            {
                mEnableNemoLive = value;
                RaisePropertyChanged("EnableNemoLive");
            }
            get
            {
                return mEnableNemoLive;
            }
        }
        public bool EnableShareCenter
        {
            set
            {
                mEnableShareCenter = value;
                RaisePropertyChanged("EnableShareCenter");
            }
            get
            {
                return mEnableShareCenter;
            }
        }

        #region Appreance
        /// <summary>
        /// Null is ignored, so the portrait is only ever replaced by a real image. decodeImage
        /// falls back to the default contact picture instead of returning null.
        /// </summary>
        public BitmapImage RoundImage
        {
            set
            {
                if (value != null)
                {
                    mRoundImage = value;
                    RaisePropertyChanged("RoundImage");
                }
            }
            get
            {
                return mRoundImage;
            }
        }

        /// <summary>
        /// Null is ignored, so the branded or downloaded logo is only replaced by a real image.
        /// </summary>
        public BitmapImage ImgBusinessLogoSmall
        {
            set
            {
                if(value != null)
                {
                    mBusinessLogoSmall = value;
                    RaisePropertyChanged("ImgBusinessLogoSmall");
                }
            }
            get
            {
                return mBusinessLogoSmall;
            }
        }
        public string BusinessName
        {
            // A null name is ignored. An empty name is replaced by the default title for the
            // default key, or by calling GetBusunessName for other keys. That call sets
            // BusinessName again with a non-empty value, so the recursion ends after one step.
            set
            {
                if (value != null)
                {
                    mBusinessName = value;
                    if(string.IsNullOrEmpty(value))
                    {
                        if(VersionUtil.CustomerizedKey.Equals(VersionUtil.TorreRaDefauleName))
                        {
                            mBusinessName = (string)System.Windows.Application.Current.FindResource("UserWindowTitle");
                        }
                        else
                        {
                            GetBusunessName();
                        }
                    }
                    RaisePropertyChanged("BusinessName");
                }
            }
            get
            {
                return mBusinessName;
            }
        }
        /// <summary>
        /// Filled from the profile's displayName by onUserProfileChanged. Null is ignored and
        /// unchanged text raises nothing.
        /// </summary>
        public string UserDisplayName
        {
            set
            {
                if (value != null)
                {
                    if (!value.Equals(mUserDisplayName))
                    {
                        mUserDisplayName = value;
                        RaisePropertyChanged("UserDisplayName");
                    }
                }
            }
            get
            {
                return mUserDisplayName;
            }
        }
        /// <summary>
        /// Holds the number without its country prefix. logout decides from it whether to call the
        /// server.
        /// </summary>
        public string UserNumber
        {
            set
            {
                if (value != null)
                {
                    if (!value.Equals(mUserNumber))
                    {
                        mUserNumber = value;
                        RaisePropertyChanged("UserNumber");
                    }
                }
            }
            get
            {
                return mUserNumber;
            }
        }
        public string CustomizedEnterpriseLogoUrl
        {
            set
            {
                if (value != null)
                {
                    // The logo is requested only when the URL changes. The call returns an image
                    // at once, and the completion callback may replace it later.
                    if (customizedEnterpriseLogo4Desktop != value)
                    {
                        customizedEnterpriseLogo4Desktop = value;
                        BitmapImage image = PortraitMgr.getInstance().getPortaitCustomization(customizedEnterpriseLogo4Desktop, onCustomizedLogoDownloadCompleted, false);
                        // setLogo writes through ImgBusinessLogoSmall, which ignores null, so a
                        // null return leaves the current logo in place.
                        setLogo(image);
                    }
                }
            }
            get
            {
                return customizedEnterpriseLogo4Desktop;
            }
        }

        private void onCustomizedLogoDownloadCompleted(string url, string localFileName)
        {
            // The download callback may arrive off the UI thread. The BitmapImage is built and
            // assigned on the app dispatcher, where bound images are used.
            AppUIState.getIntance().AppDispatcher.Invoke(delegate
            {
                // decodeImage does not return null, so a file that fails to decode shows the
                // default contact image as the logo.
                setLogo(decodeImage(localFileName));
            });
        }

        /// <summary>
        /// Exceptions from the setter or from handlers it notifies are logged as warnings instead
        /// of reaching the caller.
        /// </summary>
        private void setLogo(BitmapImage image)
        {
            try
            {
                ImgBusinessLogoSmall = image;
            }
            catch (Exception e)
            {
                log.Warn("bad portrait image " + e.ToString());
            }
        }

        /// <summary>
        /// Copies name, number and portrait from a profile. A null profile changes nothing.
        /// </summary>
        public void onUserProfileChanged(UserProfile userProfile)
        {
            if (userProfile != null)
            {
                UserDisplayName = userProfile.displayName;
                // The profile must carry a non-null cellPhone, because IndexOf is called on it
                // directly.
                string number = userProfile.cellPhone;
                // The stored cellphone may carry a country-code prefix like "86-13800000000". Only
                // the part after the first '-' is kept as the user number. A phone with no '-' is
                // kept whole.
                int pos = number.IndexOf('-');
                if (-1 != pos)
                {
                    number = number.Substring(pos + 1);
                }
                UserNumber = number;
                //从Rest获取图片时候是一个图片的Url  
                BitmapImage image = PortraitMgr.getInstance().getPortait(userProfile.profilePicture, onUserIamgeDownloadCompleted, true);
                // The returned image is shown at once. onUserIamgeDownloadCompleted can replace it
                // once the download finishes.
                setUserPortrait(image);
            }
        }

        public void logout()
        {
            // Logout only calls the server when a user number is known. Local state is reset
            // either way.
            if (!mUserNumber.Equals(string.Empty))
            {
                log.Info("logout for " + mUserNumber);
                NemoServiceFactory.getNemoService().restLogout(mUserNumber);
            }
            else
            {
                log.Warn("logout error due to empty user name");
            }
            // reset runs whether or not the server request was made, directly after the request is
            // issued.
            reset();
        }

        //我的头像下载
        private void onUserIamgeDownloadCompleted(string url, string localFileName)
        {
            // Same dispatcher hand-off as the logo callback, for the user's portrait.
            AppUIState.getIntance().AppDispatcher.Invoke(delegate
            {
                setUserPortrait(decodeImage(localFileName));
            });
        }

        /// <summary>
        /// A file that fails to decode yields the default contact image instead of null, so the
        /// portrait setter, which ignores null, still updates.
        /// </summary>
        private BitmapImage decodeImage(string fileName)
        {
            BitmapImage image = null;
            try
            {
                image = new BitmapImage();
                image.BeginInit();
                // UriKind.Absolute needs a full path. A relative fileName throws
                // UriFormatException, which lands in the catch and yields the default image.
                image.UriSource = new Uri(fileName, UriKind.Absolute);
                image.EndInit();
            }
            catch (Exception e)
            {
                log.Warn("fail to decode image after download " + fileName, e);
                image = (BitmapImage)System.Windows.Application.Current.FindResource("imageDefaulContact");
            }
            return image;
        }


        /// <summary>
        /// Same guard as setLogo: exceptions raised while setting RoundImage are logged and not
        /// thrown on.
        /// </summary>
        private void setUserPortrait(BitmapImage image)
        {
            try
            {
                RoundImage = image;
            }
            catch (Exception e)
            {
                log.Warn("bad portrait image " + e.ToString());
            }
        }
        #endregion

        #region video参数直接相关模块管理
        public System.Drawing.Rectangle Rect { get; set; }
        public System.Drawing.Rectangle RectAnotation { get; set; }
        /// <summary>
        /// Clears per-call sharing state. It stops the Back2 capture source, sets dual-stream
        /// sharing to NONE, closes the registration window and clears the content and
        /// parallel-session flags, so the next call starts without them.
        /// </summary>
        public void ResetCallSessionSta()
        {
            NemoServiceFactory.getNemoService().StopCamera(VideoCaptureOrdinalManaged.VideoCaptureOrdinalManaged_Back2);
            AppUIState.getIntance().UIDualStreamSharingType = UIDualStreamSharingType.NONE;
            AppUIState.getIntance().CloseRegistrationWindow();
            IsContentRecv = IsContentSnd = false;
            IsLocalParallelSession = false;
        }
        #endregion
        public int CanBeCalledIndex
        {
            get
            {
                return mCanBeCalledIndex;
            }
            set
            {
                mCanBeCalledIndex = value;
                RaisePropertyChanged(() => CanBeCalledIndex);
            }
        }
        public string MeetingPeopleNumber
        {
            get
            {
                return mMeetingPeopleNumber;
            }
            set
            {
                mMeetingPeopleNumber = value;
                RaisePropertyChanged("MeetingPeopleNumber");
            }
        }


        #region audio quality checking
        public bool EnabledAEDumper
        {
            get
            {
                return enabledAEDumper;
            }
            set
            {
                enabledAEDumper = value;
            }
        }
        public bool IsAEDump
        {
            get
            {
                return isAEDump;
            }
            set
            {
                isAEDump = value;
            }
        }

        /// <summary>
        /// Built from the app data path on every read, so a change to that path is picked up at
        /// once.
        /// </summary>
        public string AEDumperPath
        {
            get
            {
                return AppPathUtils.GetAppDataPath() + "\\AEDumper";
            }
        }
        public string AEDumperUploadPath
        {
            get
            {
                return AppPathUtils.GetAppDataPath() + "\\AEDumperUpload";
            }
        }
        /// <summary>
        /// Nested under AEDumperPath and, unlike the other two paths, ends with a backslash. For
        /// example, a data path of C:\Data gives C:\Data\AEDumper\audiodump.save\.
        /// </summary>
        public string AEDumperSavePath
        {
            get
            {
                return (AEDumperPath + "\\audiodump.save\\");
            }
        }
        #endregion

        #region Layout Related
        public UILayoutContentRecvMode ContentRecvLayoutMode
        {
            get
            {
                return mContentRecvLayoutMode;
            }
            set
            {
                mContentRecvLayoutMode = value;
            }
        }

        public WinXYSDK.SDKLayoutInfoManaged ActiveLayoutInfo
        {
            get
            {
                return mActiveLayoutInfo;
            }
            // Each new layout makes the FECC window refresh device capability; FECCWindow must
            // exist when this is set.
            set
            {
                mActiveLayoutInfo = value;
                AppUIState.getIntance().FECCWindow.updatePidDevCapability();
            }
        }
        #endregion

        #region
        public ObservableCollection<MediaFileInfo> MediaFilePlayList
        {
            get
            {
                return mMediaFilePlayList;
            }
            set
            {
                mMediaFilePlayList = value;
                RaisePropertyChanged("MediaFilePlayList");
            }
        }

        public void UpdateMediaFilePlayList()
        {
        }

        public float MeidaVolumeValue
        {
            get
            {
                return mMediaVolumeValue;
            }
            set
            {
                mMediaVolumeValue = value;
                RaisePropertyChanged("MeidaVolumeValue");
            }
        }
        #endregion


        #region setting
        public string PasswordInputBoxHint
        {
            get
            {
                return mPasswordInputBoxHint;
            }
            set
            {
                mPasswordInputBoxHint = value;
                RaisePropertyChanged("PasswordInputBoxHint");
            }
        }
        public string PasswordFormatErrorHint
        {
            get
            {
                return mPasswordFormatErrorHint;
            }
            set
            {
                mPasswordFormatErrorHint = value;
                RaisePropertyChanged("PasswordFormatErrorHint");
            }
        }


        /// <summary>
        /// These three password fields notify on every write and accept null, unlike the register
        /// fields.
        /// </summary>
        public string CurrentPassword
        {
            get
            {
                return mCurrentPassword;
            }
            set
            {
                mCurrentPassword = value;
                RaisePropertyChanged("CurrentPassword");
            }
        }
        public string NewPassword
        {
            get
            {
                return mNewPassword;
            }
            set
            {
                mNewPassword = value;
                RaisePropertyChanged("NewPassword");
            }
        }
        public string NewPasswordEnsure
        {
            get
            {
                return mNewPasswordEnsure;
            }
            set
            {
                mNewPasswordEnsure = value;
                RaisePropertyChanged("NewPasswordEnsure");
            }
        }

        public bool HaveNewConf
        {
            get
            {
                return mHaveNewConf;
            }
            set
            {
                mHaveNewConf = value;
                // Either a new conference or a new live sets HaveNewSchedule to that same value;
                // whichever setter runs last decides it.
                HaveNewSchedule = value;
                RaisePropertyChanged("HaveNewConf");
            }
        }
        public bool HaveNewLive
        {
            get
            {
                return mHaveNewLive;
            }
            set
            {
                mHaveNewLive = value;
                HaveNewSchedule = value;
                RaisePropertyChanged("HaveNewLive");
            }
        }
        public bool HaveNewSchedule
        {
            get
            {
                return mHaveNewSchedule;
            }
            set
            {
                mHaveNewSchedule = value;
                RaisePropertyChanged("HaveNewSchedule");
            }
        }
        #endregion

        #region cloud meeting 
        public string CloudMeetingNum
        {
            set
            {
                mCloudMeetingNum = value;
                RaisePropertyChanged("CloudMeetingNum");
            }
            get
            {
                return mCloudMeetingNum;
            }
        }

        NemoFramework.Module.RestAPI.CloudMeetingNum mCloudMeetingNumVO;
        /// <summary>
        /// Stored without notification, so bindings are not told when it is replaced.
        /// </summary>
        public NemoFramework.Module.RestAPI.CloudMeetingNum CloudMeetingNumVO
        {
            set
            {
                mCloudMeetingNumVO = value;
            }
            get
            {
                return mCloudMeetingNumVO;
            }
        }
        public string CloudMeetingCallPassword
        {
            set
            {
                if (value != null)
                {
                    if (!value.Equals(mCloudMeetingCallPassword))
                    {
                        mCloudMeetingCallPassword = value;
                        RaisePropertyChanged("CloudMeetingCallPassword");
                    }
                }
            }
            get
            {
                return mCloudMeetingCallPassword;
            }
        }
        public string CloudMeetingHostPassword
        {
            set
            {
                if (value != null)
                {
                    if (!value.Equals(mCloudMeetingHostPassword))
                    {
                        mCloudMeetingHostPassword = value;
                        RaisePropertyChanged("CloudMeetingHostPassword");
                    }
                }
            }
            get
            {
                return mCloudMeetingHostPassword;
            }
        }
        #endregion

        #region Proxy
        public ICommand ProxySocks5TestBtnCmd
        {
            get
            {
                // Created once and cached. A port that is not an integer is tested as 0, as the
                // proxy window stores it, so the test reports a failure.
                return mProxySocks5TestBtnCmd ?? (mProxySocks5TestBtnCmd = new RelayCommand(() =>
                {
                    int port;
                    // Loading is shown before the request, so ProxySetWindow must exist when the
                    // command runs.
                    AppUIState.getIntance().ProxySetWindow.BeginLoading();
                    // Trim needs a non-null host, and the button is enabled only once host and
                    // port are non-empty. For example, port "1080" is sent as 1080, and "abc" is
                    // sent as 0.
                    NemoServiceFactory.getNemoService().validateSocksProxy(Socks5Host.Trim(), int.TryParse(Socks5Port, out port) ? port : 0, Socks5Username, Socks5Password);
                }));
            }
        }

        /// <summary>
        /// The host and port setters raise no notification of their own. They only recompute
        /// ProxyTestEnabled, which does notify.
        /// </summary>
        public string Socks5Host
        {
            set
            {
                mSocks5Host = value;
                CheckTestBtnEnable();
            }
            get
            {
                return mSocks5Host;
            }
        }
        public string Socks5Port
        {
            set
            {
                mSocks5Port = value;
                CheckTestBtnEnable();
            }
            get
            {
                return mSocks5Port;
            }
        }
        private void CheckTestBtnEnable()
        {

            // Testing is enabled only when both host and port are non-empty.
            if (!String.IsNullOrEmpty(Socks5Port) && !String.IsNullOrEmpty(Socks5Host))
            {
                ProxyTestEnabled = true;
            }
            else
            {
                ProxyTestEnabled = false;
            }
        }
        public bool ProxyTestEnabled
        {
            set
            {
                mProxyTestEnabled = value;
                RaisePropertyChanged("ProxyTestEnabled");
            }
            get
            {
                return mProxyTestEnabled;
            }
        }
        public bool Socks5AuthConnec
        {
            set
            {
                mSocks5AuthConnec = value;

                // The settings window grows from 487 to 645 to show the username and password
                // fields when authentication is on.
                if (mSocks5AuthConnec)
                {
                    ProxySettingWindowHeight = 645;
                }
                else
                {
                    ProxySettingWindowHeight = 487;
                }
                RaisePropertyChanged("Socks5AuthConnec");
            }
            get
            {
                return mSocks5AuthConnec;
            }
        }
        public string Socks5Username
        {
            set
            {
                mSocks5Username = value;
                RaisePropertyChanged("Socks5Username");
            }
            get
            {
                return mSocks5Username;
            }
        }
        public string Socks5Password
        {
            set
            {
                mSocks5Password = value;
                RaisePropertyChanged("Socks5Password");
            }
            get
            {
                return mSocks5Password;
            }
        }

        public Double ProxySettingWindowHeight
        {
            set
            {
                mProxySettingWindowHeight = value;
                RaisePropertyChanged("ProxySettingWindowHeight");
            }
            get
            {
                return mProxySettingWindowHeight;
            }
        }
        #endregion


        #region recording related
        private ICommand cb_record_sub1_checked;
        private ICommand cb_record_sub1_unchecked;
        private ICommand cb_record_sub2_checked;
        private ICommand cb_record_sub2_unchecked;
        private ICommand cb_record_sub3_checked;
        private ICommand cb_record_sub3_unchecked;
        private ICommand cb_record_sub4_checked;
        private ICommand cb_record_sub4_unchecked;

        public ICommand Cb_record_sub1_checked
        {
            get
            {
                return cb_record_sub1_checked ?? (cb_record_sub1_checked = new RelayCommand(() =>
                {
                }));
            }
        }

        public ICommand Cb_record_sub1_unchecked
        {
            get
            {
                return cb_record_sub1_unchecked ?? (cb_record_sub1_unchecked = new RelayCommand(() =>
                {
                }));
            }
        }

        public ICommand Cb_record_sub2_checked
        {
            get
            {
                return cb_record_sub2_checked ?? (cb_record_sub2_checked = new RelayCommand(() =>
                {
                }));
            }
        }

        public ICommand Cb_record_sub2_unchecked
        {
            get
            {
                return cb_record_sub2_unchecked ?? (cb_record_sub2_unchecked = new RelayCommand(() =>
                {
                }));
            }
        }

        public ICommand Cb_record_sub3_checked
        {
            get
            {
                return cb_record_sub3_checked ?? (cb_record_sub3_checked = new RelayCommand(() =>
                {
                }));
            }
        }

        public ICommand Cb_record_sub3_unchecked
        {
            get
            {
                return cb_record_sub3_unchecked ?? (cb_record_sub3_unchecked = new RelayCommand(() =>
                {
                }));
            }
        }

        public ICommand Cb_record_sub4_checked
        {
            get
            {
                return cb_record_sub4_checked ?? (cb_record_sub4_checked = new RelayCommand(() =>
                {
                }));
            }
        }

        public ICommand Cb_record_sub4_unchecked
        {
            get
            {
                return cb_record_sub4_unchecked ?? (cb_record_sub4_unchecked = new RelayCommand(() =>
                {
                }));
            }
        }
        #endregion
        #region FeedBack
        public string Feedback
        {
            get
            {
                return mFeedback;
            }
            set
            {
                if (value != null)
                {
                    if (!value.Equals(mFeedback))
                    {
                        mFeedback = value;
                        RaisePropertyChanged("Feedback");
                    }
                }
            }
        }
        
        public string CustomNemoNumberHint
        {
            get
            {
                return mCustomNemoNumberHint;
            }
            set
            {
                if (value != null)
                {
                    if (!value.Equals(mCustomNemoNumberHint))
                    {
                        mCustomNemoNumberHint = value;
                        RaisePropertyChanged("CustomNemoNumberHint");
                    }
                }
            }
        }
        /// <summary>
        /// Notifies on every write. UploadLog sets the first step before it asks the service to
        /// upload.
        /// </summary>
        public string LogUploadProgress
        {
            get
            {
                return mLogUploadProgress;
            }
            set
            {
                mLogUploadProgress = value;
                RaisePropertyChanged("LogUploadProgress");
            }
        }



        public void UploadLog()
        {
            // Empty feedback uploads nothing. Longer text is cut to its first 1024 characters, and
            // every '#' is removed after cutting, so the sent comment can be shorter than 1024.
            if (Feedback.Length > 0)
            {
                string comment = Feedback;

                if (Feedback.Length > 1024)
                {
                    comment = Feedback.Substring(0, 1024);
                }

                // For example, 1030 characters with two '#' in the first 1024 are sent as 1022
                // characters.
                comment = comment.Replace("#", "");

                log.Info("send feedback with comment " + comment);
                // The progress text is set before the request, so the view shows the preparing
                // step while the upload begins.
                LogUploadProgress = (string)Application.Current.FindResource("PrepareZipLog");
                NemoServiceFactory.getNemoService().restUploadLog(comment);
            }
        }
        #endregion


        #region CloudMeeting
        public string MyCloudMeetingName
        {
            set
            {
                if (value != null)
                {
                    if (!value.Equals(mMyCloudMeetingName))
                    {
                        mMyCloudMeetingName = value;
                        RaisePropertyChanged("MyCloudMeetingName");
                    }
                }
            }
            get
            {
                return mMyCloudMeetingName;
            }
        }

        public string MyCloudMeetingNumber
        {
            set
            {
                if (value != null)
                {
                    if (!value.Equals(mMyCloudMeetingNumber))
                    {
                        mMyCloudMeetingNumber = value;
                        RaisePropertyChanged("MyCloudMeetingNumber");
                    }
                }
            }
            get
            {
                return mMyCloudMeetingNumber;
            }
        }

        #endregion


        #region User Call State
        public UserCallState CallState
        {
            set
            {
                // Only a real change is handled, so repeating CAllStateFailToGetUrl does not
                // restart the timer or log out twice.
                if (value != mCallState)
                {
                    mCallState = value;
                    // PropertyChanged is raised before the timer and logout steps, so listeners
                    // see the failure state before anonymous logout runs.
                    RaisePropertyChanged("CallState");
                    // time to open the call window by caller
                    if (mCallState == UserCallState.CAllStateFailToGetUrl)
                    {
                        startFailureCleanTimer();
                        // In anonymous mode a failed URL lookup also ends the anonymous session
                        // and shows the call error hint.
                        if (AppUIState.getIntance().mAnonymousLogin)
                        {
                            AppUIState.getIntance().Logout();
                            AppUIState.getIntance().SetAnonymousCallErrorHint(false);
                        }
                    }
                    else
                    {
                        // Any change to a state other than the failure stops a pending cleanup, so
                        // a new call attempt cancels the scheduled reset to Init.
                        stopFailureCleanTimer();
                    }
                }
            }
            get
            {
                return mCallState;
            }
        }

        private void startFailureCleanTimer()
        {
            // The null check keeps a second failure from stacking another timer while one is
            // already pending.
            if (failureCleanTimer == null)
            {
                failureCleanTimer = new System.Timers.Timer();
                // Elapsed is attached once per new timer, because the timer is created only when
                // the field is null.
                failureCleanTimer.Elapsed += new ElapsedEventHandler(OnTimedFailureCleanEvent);
                failureCleanTimer.Interval = FAILURE_CLEAN_INTERVAL;
                // AutoReset false makes the timer fire once: five seconds (5000 ms) after the
                // failure, the state returns to Init.
                failureCleanTimer.AutoReset = false;
                failureCleanTimer.Enabled = true;
                failureCleanTimer.Start();
            }
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread. This
        /// setter therefore runs off the dispatcher and raises PropertyChanged from there.
        /// </summary>
        private void OnTimedFailureCleanEvent(Object source, ElapsedEventArgs e)
        {
            // Setting Init goes through the CallState setter, which calls stopFailureCleanTimer
            // and sets the field back to null, so the next failure can create a fresh timer.
            CallState = UserCallState.CallStateInit;
        }

        private void stopFailureCleanTimer()
        {
            if (failureCleanTimer != null)
            {
                failureCleanTimer.Stop();
                // Close releases the timer. Clearing the field lets startFailureCleanTimer create
                // a fresh one next time.
                failureCleanTimer.Close();
                failureCleanTimer = null;
            }
        }

        /// <summary>
        /// Logs and notifies only on a real change. reset sets it back to true at logout.
        /// </summary>
        public bool ServerConnected
        {
            set
            {
                if(value != mServerConnected)
                {
                    mServerConnected = value;
                    log.Info("ServerConnected " + ServerConnected.ToString());
                    RaisePropertyChanged("ServerConnected");
                }
            }
            get
            {
                return mServerConnected;
            }
        }
        #endregion

        #region Cloud Meeting Rooms
        /// <summary>
        /// Takes the account's cloud meeting from the room list. A null list is logged together
        /// with the error and leaves the earlier values. An empty list or an all-null list also
        /// leaves them.
        /// </summary>
        public void onCloudMeetingListChanged(List<NemoFramework.Module.RestAPI.CloudMeetingRoom> rooms, NemoFramework.Module.RestAPI.RestAPIResults err)
        {
            if (rooms == null)
            {
                log.Error("onCloudMeetingListChanged rooms is nul, error: " + err);
                return;
            }
            // Only the first non-null room is used; null entries before it are skipped.
            foreach (NemoFramework.Module.RestAPI.CloudMeetingRoom cmr in rooms)
            {
                if (cmr == null)
                {
                    continue;
                }
                else
                {
                    // Name and number notify only when they change, because their setters compare
                    // with the stored text.
                    MyCloudMeetingName = cmr.displayName;
                    MyCloudMeetingNumber = cmr.meetingNumber;
                    // The password is written to the field with no notification; onCallUrlInfo
                    // reads it to skip the password prompt.
                    mMyCloudMeetingPassword = cmr.password;
                    // only one meeting per account by default design
                    break;
                }
            }
        }
        #endregion

        #region Call out/in
        public NemoFramework.Module.RestAPI.CallUrlInfoResponse CallUrlInfo { get; set; }

        /// <summary>
        /// Handles the lookup for a dialled number. On success it resolves the device, then opens
        /// meeting management, dials directly or asks for a password. Each of the three failure
        /// paths sets CAllStateFailToGetUrl, which starts the cleanup timer.
        /// </summary>
        public void onCallUrlInfo(NemoFramework.Module.RestAPI.CallUrlInfoResponse info, UIDialType dialType, NemoFramework.Module.RestAPI.RestAPIResults err)
        {
            // MakeCall sends the aliases of the number looked up last.
            CallUrlInfo = info;
            if (info == null)
            {
                log.Error("onCallUrlInfo info is null, err: " + err);
                // In live mode the main control window is reopened after a failed lookup, so the
                // user is not left without a window.
                CallState = UserCallState.CAllStateFailToGetUrl;
                if (AppUIState.getIntance().CallSessionMode == UICallSessionMode.NemoLive)
                {
                    AppUIState.getIntance().OpenMainControlWindow();
                }
                return;
            }

            // A null or "UNKNOWN" numberType is treated as an unresolvable number and ends in the
            // failure state.
            if (info.numberType != null && !"UNKNOWN".Equals(info.numberType))
            {
                // The dialled number is the part of callUrl before '@'. For example, "123456@host"
                // gives "123456". analysisDeviceType may then rewrite this number and fill in the
                // device type.
                string newCallNumber = info.callUrl.Substring(0, info.callUrl.IndexOf('@'));
                // callUrl must contain '@': otherwise IndexOf returns -1 and the Substring above
                // throws. The device type starts as Unknown, and if analysisDeviceType leaves it
                // so, an anonymous user is refused below.
                EDeviceType edt = EDeviceType.EDTUnknown;
                AppUtils.analysisDeviceType(info, ref newCallNumber, ref edt);

                // Anonymous users may only call devices whose type is known and not an app.
                // Unknown types are refused along with apps.
                if (AppUIState.getIntance().mAnonymousLogin
                    && (edt == EDeviceType.EDTAPP || edt == EDeviceType.EDTUnknown))
                {
                    CallState = UserCallState.CAllStateFailToGetUrl;
                    log.Warn("anonymous login mode can not call app !");
                    return;
                }

                // A meeting-management dial only opens the management window; no call is placed.
                if (dialType == UIDialType.MeetingMgr)
                {
                    AppUIState.getIntance().SetMeetingMgrDisplayName(info.displayName);
                    AppUIState.getIntance().SetMeetingRoomNumber(info.callNumber);
                    AppUIState.getIntance().OpenMeetingMgrWindow(false, true);
                    return;
                }
                // The device id is formatted to a string. The shown number prefers info.number and
                // falls back to callNumber when number is null or empty.
                AppUIState.getIntance().SelectedDevice = new DeviceInfo(string.Format("{0}", info.deviceId), info.displayName, string.IsNullOrEmpty(info.number) ? info.callNumber : info.number, info.avatar, edt, "", info.enablePwd);
                // This starting value is overwritten by the if/else below, which assigns the mode
                // in both branches.
                CallModeManaged callMode = CallModeManaged.CallModeManaged_Meeting;
                // Anything other than AudioVideo is dialled as an audio-only call.
                if (dialType == UIDialType.AudioVideo)
                    callMode = CallModeManaged.CallModeManaged_Meeting;
                else
                    callMode = CallModeManaged.CallModeManaged_Audio;
                string nemoLiveId = string.Empty;
                // A live id is passed only when the session is in live mode and the live action is
                // "start" or "join"; otherwise it stays empty.
                if ((AppUIState.getIntance().CallSessionMode == UICallSessionMode.NemoLive)
                    && ((AppUIState.getIntance().LiveAction.Equals("start")
                    || AppUIState.getIntance().LiveAction.Equals("join"))))
                    nemoLiveId = AppUIState.getIntance().NemoLiveId;
                // Password handling, in order: no password is needed; the number is our own cloud
                // meeting and a password is stored; a scheduled-meeting control call; otherwise
                // the user is asked for the password before dialling.
                if (!info.enablePwd)
                {
                    // No password is needed, so the call is dialled at once with the chosen mode
                    // and any live id.
                    AppUIState.getIntance().MakeCall(info.callUrl, callMode, "", nemoLiveId, "", "", "");
                }
                else if (mMyCloudMeetingNumber.Equals(newCallNumber) && mMyCloudMeetingPassword.Length > 0)
                {
                    // This is the user's own meeting with a stored password. The call uses the
                    // same arguments, and no password is passed here.
                    AppUIState.getIntance().MakeCall(info.callUrl, callMode, "", nemoLiveId, "", "", "");
                }
                else if (AppUIState.getIntance().IsScheduledMeeetingControl)
                {
                    // Scheduled-meeting control always dials in meeting mode with no live id,
                    // whatever the dial type.
                    AppUIState.getIntance().MakeCall(info.callUrl, CallModeManaged.CallModeManaged_Meeting, "", "", "", "", "");
                }
                else
                {
                    // The password prompt receives the SelectedDevice set above and the call URL.
                    // No call is placed at this point.
                    AppUIState.getIntance().onValidatePassword(AppUIState.getIntance().SelectedDevice, info.callUrl);
                }
            }
            else
            {
                // Logged with the raw type, which may be null. CallState then starts the failure
                // cleanup.
                log.Error("onCallUrlInfo numberType: " + info.numberType + " is error");
                CallState = UserCallState.CAllStateFailToGetUrl;
                return;
            }
        }
        public BitmapImage IncomingDeviceImage
        {
            set
            {
                if (value != null)
                {
                    mIncomingDeviceImage = value;
                    RaisePropertyChanged("IncomingDeviceImage");
                }
            }
            get
            {
                return mIncomingDeviceImage;
            }
        }

        public String IncomingDeviceName
        {
            set
            {
                if (value != null)
                {
                    mIncomingDeviceName = value;
                    RaisePropertyChanged("IncomingDeviceName");
                }
            }
            get
            {
                return mIncomingDeviceName;
            }
        }

        /// <summary>
        /// Null is ignored and no notification is raised, so bindings to ClientConfigs are not told
        /// when it is replaced.
        /// </summary>
        public ClientConfigs ClientConfigs
        {
            set
            {
                if (value != null)
                {
                    mClientConfigs = value;
                }
            }
            get
            {
                return mClientConfigs;
            }
        }

        public bool RecordSettingVisible
        {
            set
            {
                mRecordSettingVisible = value;
                RaisePropertyChanged("RecordSettingVisible");
            }
            get
            {
                return mRecordSettingVisible;
            }
        }

        public bool ShowLive
        {
            set
            {
                // For the RYT key, writes are ignored entirely, so the value set before that key's
                // branding stays. Three other keys always store false whatever is passed.
                if (VersionUtil.CustomerizedKey.Equals(VersionUtil.RYTLinkCustomizedName))
                {
                    return;
                }
                if (VersionUtil.CustomerizedKey.Equals("renledex"))
                {
                    mShowLive = false;
                }
                else if (VersionUtil.CustomerizedKey.Equals("Welratix")|| VersionUtil.CustomerizedKey.Equals("melmerix"))
                { 
                    mShowLive = false; 
                }
                else
                {
                    mShowLive = value;
                }
                RaisePropertyChanged("ShowLive");
            }
            get
            {
                return mShowLive;
            }
        }

        public Visibility ShowServerAddressBorder
        {
            set
            {
                // These two keys always collapse the border whatever value is passed.
                if (VersionUtil.CustomerizedKey.Equals("Welratix")|| VersionUtil.CustomerizedKey.Equals("melmerix"))
                {
                    showServerAddressBorder = Visibility.Collapsed;
                }
                else
                {
                    showServerAddressBorder = value;
                }
                RaisePropertyChanged("ShowServerAddressBorder");
            }
            get
            {
                return showServerAddressBorder;
            }
        }

        /// <summary>
        /// The setter stores and notifies. The forced false for three keys happens only when the
        /// getter runs.
        /// </summary>
        public bool ShowFeedbackServiceItem
        {
            set
            {
                mShowFeedbackServiceitem = value;
                RaisePropertyChanged("ShowFeedbackServiceItem");
            }
            get
            {
                // The getter forces the flag off for three keys, so a true assigned earlier is
                // overwritten on read.
                if (VersionUtil.CustomerizedKey.Equals("renledex"))
                {
                    mShowFeedbackServiceitem = false;
                }
                else if (VersionUtil.CustomerizedKey.Equals("Welratix")|| VersionUtil.CustomerizedKey.Equals("melmerix"))
                {
                    mShowFeedbackServiceitem = false;
                }
                return mShowFeedbackServiceitem;
            }
        }

        public Visibility ShowServerAddress
        {
            set
            {
                mShowServerAddress = value;
                RaisePropertyChanged("ShowServerAddress");
            }
            get
            {
                return mShowServerAddress;
            }
        }

        public Visibility ShowValidateEmail
        {
            set
            {
                validateEmail = value;
                RaisePropertyChanged("ShowValidateEmail");
                // Hiding the validate control widens the email box from 537 to 647 to use the
                // freed space.
                if (validateEmail == Visibility.Collapsed)
                {
                    EMailInputtextWidth = 647;
                }
                else
                {
                    EMailInputtextWidth = 537;
                }
            }
            get
            {
                return validateEmail;
            }
        }

        public double EMailInputtextWidth
        {
            set
            {
                eMailtextWidth = value;
                RaisePropertyChanged("EMailInputtextWidth");
            }
            get
            {
                return eMailtextWidth;
            }
        }

        /// <summary>
        /// The setter stores and notifies. For three keys the getter overwrites the stored value
        /// with Collapsed whenever it is read.
        /// </summary>
        public Visibility Show400number
        {
            set
            {
                mShow400Number = value;
                RaisePropertyChanged("Show400number");
            }
            get
            {
                // Forced to Collapsed on read for the same three keys, whatever was set.
                if (VersionUtil.CustomerizedKey.Equals("renledex"))
                {
                    mShow400Number = Visibility.Collapsed;
                }
                else if (VersionUtil.CustomerizedKey.Equals("Welratix")|| VersionUtil.CustomerizedKey.Equals("melmerix"))
                {
                    mShow400Number = Visibility.Collapsed;
                }
                return mShow400Number;
            }
        }

        public bool ShowShareCenter
        {
            set
            {
                mShowShareCenter = value;
                RaisePropertyChanged("ShowShareCenter");
            }
            get
            {
                return mShowShareCenter;
            }
        }

        public bool ShowJoinMeeting
        {
            set
            {
                mShowJoinMeeting = value;
                RaisePropertyChanged("ShowJoinMeeting");
            }
            get
            {
                return mShowJoinMeeting;
            }
        }

        public bool ShowInviteMeeting
        {
            set
            {
                // The RYT key ignores writes here, so the value from before stays.
                if (VersionUtil.CustomerizedKey.Equals(VersionUtil.RYTLinkCustomizedName))
                {
                    return;
                }
                mShowInviteMeeting = value;
                RaisePropertyChanged("ShowInviteMeeting");
            }
            get
            {
                return mShowInviteMeeting;
            }
        }

        public bool ShowHostMeeting
        {
            set
            {
                mShowHostMeeting = value;
                RaisePropertyChanged("ShowHostMeeting");
            }
            get
            {
                return mShowHostMeeting;
            }
        }

        /// <summary>
        /// Same early return as ShowInviteMeeting for one key. The false that GetBusunessName
        /// writes for two other keys goes through.
        /// </summary>
        public bool ShowScheduleMeeting
        {
            set
            {
                if (VersionUtil.CustomerizedKey.Equals(VersionUtil.RYTLinkCustomizedName))
                {
                    return;
                }
                mShowScheduleMeeting = value;
                RaisePropertyChanged("ShowScheduleMeeting");
            }
            get
            {
                return mShowScheduleMeeting;
            }
        }

        public bool ShowCalendar
        {
            set
            {
                mShowCalendar = value;
                RaisePropertyChanged("ShowCalendar");
            }
            get
            {
                return mShowCalendar;
            }
        }

        /// <summary>
        /// Stores the value without raising PropertyChanged.
        /// </summary>
        public bool ShowRecordInCall
        {
            set
            {
                mShowRecordInCall = value;
            }
            get
            {
                return mShowRecordInCall;
            }
        }

        public bool ShowInviteCall
        {
            set
            {
                mShowInviteCall = value;
                RaisePropertyChanged("ShowInviteCall");
            }
            get
            {
                return mShowInviteCall;
            }
        }
        public bool ShowWhiteboard
        {
            set
            {
                mShowWhiteboard = value;
            }
            get
            {
                return mShowWhiteboard;
            }
        }

        public Visibility ShowRecordTip
        {
            set
            {
            }
            get
            {
                return mShowRecordTip;
            }
        }

        public bool ShowImageShare
        {
            set
            {
                mShowImageShare = value;
                RaisePropertyChanged("ShowImageShare");
            }
            get
            {
                return mShowImageShare;
            }
        }

        public bool ShowUserName
        {
            set
            {
                mShowUserName = value;
                RaisePropertyChanged("ShowUserName");
            }
            get
            {
                return mShowUserName;
            }
        }

        public bool ShowPassword
        {
            set
            {
                mShowPassword = value;
                RaisePropertyChanged("ShowPassword");
            }
            get
            {
                return mShowPassword;
            }
        }

        public bool ShowMailbox
        {
            set
            {
                mShowMailbox = value;
                RaisePropertyChanged("ShowMailbox");
            }
            get
            {
                return mShowMailbox;
            }
        }


        public bool EnableChangeName
        {
            set
            {
                // The stored flag is the negation of the value assigned. Assigning true disables
                // the action, and the getter returns false.
                mEnableChangeName = !value;
                RaisePropertyChanged("EnableChangeName");
            }
            get
            {
                return mEnableChangeName;
            }
        }

        /// <summary>
        /// Same inversion as EnableChangeName: assigning true stores false.
        /// </summary>
        public bool EnableChangePassword
        {
            set
            {
                mEnableChangePassword = !value;
                RaisePropertyChanged("EnableChangePassword");
            }
            get
            {
                return mEnableChangePassword;
            }
        }

        /// <summary>
        /// Same inversion again: the mail action is enabled only after a write of false.
        /// </summary>
        public bool EnableChangeMail
        {
            set
            {
                mEnableChangeMail = !value;
                RaisePropertyChanged("EnableChangeMail");
            }
            get
            {
                return mEnableChangeMail;
            }
        }
        
        public bool EnableCreateLive
        {
            set
            {
                mEnableCreateLive = value;
                RaisePropertyChanged("EnableCreateLive");
            }
            get
            {
                return mEnableCreateLive;
            }
        }

        /// <summary>
        /// 用户是否有创建会议权限
        /// </summary>
        public bool EnableCreateMeeting
        {
            set
            {
                mEnableCreateMeeting = value;
                RaisePropertyChanged("EnableCreateMeeting");
            }
            get
            {
                return mEnableCreateMeeting;
            }
        }
        public bool EnableHrRecord
        {
            set
            {
                mEnableHrRecord = value;
                // Turning the feature off also clears the check and calls
                // page.SetCloudMeetingConfig. registerCloudMeetingSettingPage must have been
                // called before this, or page is null.
                HRECORD_Visible = Visibility.Visible;
                if (!value)
                {
                    HRECORD_Visible = Visibility.Collapsed;
                    HRECORD_Checked = false;
                    page.SetCloudMeetingConfig();
                }
                RaisePropertyChanged("EnableHrRecord");
            }
            get
            {
                return mEnableHrRecord;
            }
        }
        public Visibility HRECORD_Visible
        {
            set
            {
                mHRECORD_Visible = value;
                RaisePropertyChanged("HRECORD_Visible");
            }
            get
            {
                return mHRECORD_Visible;
            }
        }
        public bool HRECORD_Checked
        {
            set
            {
                mHRECORD_Checked = value;
                RaisePropertyChanged("HRECORD_Checked");
            }
            get
            {
                return mHRECORD_Checked;
            }
        }
        #endregion


        /// <summary>
        /// numberType defaults to "APP". Any type not listed here falls back to the contact image.
        /// </summary>
        public void SetDefaultIncomingImage(string numberType = "APP")
        {
            if ("NEMO".Equals(numberType))
            {
                IncomingDeviceImage = (BitmapImage)System.Windows.Application.Current.FindResource("imageNemoBG");
            }
            else if ("CONFERENCE".Equals(numberType))
            {
                IncomingDeviceImage = (BitmapImage)System.Windows.Application.Current.FindResource("imageDefaulConference");
            }
            else if ("H323".Equals(numberType))
            {
                IncomingDeviceImage = (BitmapImage)System.Windows.Application.Current.FindResource("imageH323BG");
            }
            else if ("BRUCE".Equals(numberType))
            {
                IncomingDeviceImage = (BitmapImage)System.Windows.Application.Current.FindResource("imageBruceBG");
            }
            else if ("TVBOX".Equals(numberType))
            {
                IncomingDeviceImage = (BitmapImage)System.Windows.Application.Current.FindResource("imageTvboxBG");
            }
            else if ("APP".Equals(numberType))
            {
                IncomingDeviceImage = (BitmapImage)System.Windows.Application.Current.FindResource("imageDefaulContact");
            }
            else
            {
                IncomingDeviceImage = (BitmapImage)System.Windows.Application.Current.FindResource("imageDefaulContact");
            }
        }

        /// <summary>
        /// Fills the incoming-call window from the looked-up caller. A failed result or a null info
        /// is logged and opens nothing.
        /// </summary>
        public void onIncomingCallUrlInfo(CallUrlInfoResponse urlInfo, NemoFramework.Module.RestAPI.RestAPIResults result)
        {
            //防止满呼叫路数后无法选择会议室进行语音拨号
            if (result != RestAPIResults.RestAPIResults_OK || urlInfo == null)
            {
                log.Info("onIncomingCallUrlInfo urlInfo is null or restApiResult is error : " + result.ToString());
                return;
            }
            // check if I am in a call
            if (DataManager.GetInstance().ActiveCallSession != null)
            {
                // send busy
                AppUIState.getIntance().OpenIncomingCallWindow(true);
            }
            else
            {
                // With no active session the window opens in normal mode, and the user can answer.
                AppUIState.getIntance().OpenIncomingCallWindow(false);
            }
            // The name and default image are set after the window is opened. Bindings update the
            // window in place.
            IncomingDeviceName = urlInfo.displayName;
            // The default image is chosen by number type; unknown types get the contact image, the
            // same as "APP".
            SetDefaultIncomingImage(urlInfo.numberType);
            // The avatar from the lookup goes to AppUIState separately from the default image set
            // just above.
            AppUIState.getIntance().SetRemoteHeaderImage(urlInfo.avatar);
            return;
        }
        private void AnswerIncomingCallExecute()
        {
            log.Info("AnswerIncomingCallExecute");
            CallSession session = IncomingCallSession;
            // A callIndex of -1 marks a session that cannot be answered. Call info must also be
            // present before AnswerCall.
            if (session != null && session.mCallInfoManaged != null && session.mCallIndex != -1)
            {
                AppUIState.getIntance().AnswerCall(session);
            }
            else
            {
                log.Warn("AnswerIncomingCallExecute invalid callIndex ");
            }
        }

        private bool CanAnswerIncomingCall()
        {
            return true;
        }

        public ICommand AnswerIncomingCall
        {
            get
            {
                return new RelayCommand(AnswerIncomingCallExecute, CanAnswerIncomingCall);
            }
        }

        /// <summary>
        /// Public, unlike the answer handler, so it can be called directly as well as through
        /// DropIncomingCall.
        /// </summary>
        public void DropIncomingCallExecute()
        {
            log.Info("DropIncomingCallExecute");
            CallSession session = IncomingCallSession;
            // Unlike answering, this checks only the session and its index; without call info the
            // call is rejected with no remote URI, so no call record is sent.
            if (session != null && session.mCallIndex != -1)
            {
                AppUIState.getIntance().RejectCall(session.mCallIndex, session.mCallInfoManaged?.remoteURI ?? string.Empty);
            }
            else
            {
                log.Warn("DropIncomingCallExecute invalid callIndex ");
            }
        }

        private bool CanDropIncomingCall()
        {
            return true;
        }

        public ICommand DropIncomingCall
        {
            get
            {
                return new RelayCommand(DropIncomingCallExecute, CanDropIncomingCall);
            }
        }

        #region   人脸识别模块
        public bool ShowFaceDetect
        {
            set
            {
                // Same value returns early. Otherwise the call-session button visibility follows
                // the flag; no PropertyChanged is raised for this property.
                if (showFaceDetect == value)
                {
                    return;
                }
                showFaceDetect = value;
                if (showFaceDetect == true)
                {
                    // ViewModelLocator.Instance must already hold CallSessionVM when this flag
                    // changes.
                    ViewModelLocator.Instance.CallSessionVM.BtnFaceDetectVisible = Visibility.Visible;
                }
                else
                {
                    ViewModelLocator.Instance.CallSessionVM.BtnFaceDetectVisible = Visibility.Collapsed;
                }
            }
            get
            {
                return showFaceDetect;
            }
        }
        #endregion

        #region
        /// <summary>
        /// Backed by softwareCloudVersion. Notifies on every write.
        /// </summary>
        public String SoftWareVersion
        {
            set
            {
                softwareCloudVersion = value;
                RaisePropertyChanged("SoftWareVersion");
            }
            get
            {
                return softwareCloudVersion;
            }
        }
        #endregion

        private void reset()
        {
            // Logout clears the call state, marks the server connected and drops the cloud meeting
            // number. The Init assignment also stops any pending failure timer.
            CallState = UserCallState.CallStateInit;
            ServerConnected = true;
            MyCloudMeetingNumber = string.Empty;
        }

        #region AI Param manage

        public void CheckAiParamExpire()
        {
            // expiredAiPopups is reused on every call and only used to collect the popups to remove. The
            // removal happens after the loop because removing from mCurShowAiDisplayPopList while
            // indexing it would shift later items and skip them.
            expiredAiPopups.Clear();
            // Count is read on each pass. Nothing is removed inside this loop, so the indexes stay
            // valid.
            for (int i = 0; i < ViewModelLocator.Instance.CallSessionVM.mCurShowAiDisplayPopList.Count; i++)
            {
                View.Utils.AiDisplayPopWin w = ViewModelLocator.Instance.CallSessionVM.mCurShowAiDisplayPopList[i];
                // Post-decrement: the test sees the old value, then the counter drops by one. A
                // popup whose expire is 0 is caught on this pass, and left at -1 until it is reset
                // to 3 just below. A popup starting at 3 survives three calls and is hidden on the
                // fourth.
                if (w.expire-- <= 0)
                {
                    // A hidden popup is reset (expire back to 3, pid -1, no face area) before it
                    // joins the hidden pool, so it can be handed out again as if new.
                    w.expire = 3;
                    w.pid = -1;
                    w.FaceAreaPostion = null;
                    w.Hide();
                    expiredAiPopups.Add(w);
                    // The popup joins the hidden pool at once but stays in the shown list until
                    // the loop below removes it.
                    ViewModelLocator.Instance.CallSessionVM.mCurHideAiDisplayPop.Add(w);
                }
            }
            foreach (View.Utils.AiDisplayPopWin w in expiredAiPopups)
            {
                ViewModelLocator.Instance.CallSessionVM.mCurShowAiDisplayPopList.Remove(w);
            }
        }

        /// <summary>
        /// process the incoming aiparam
        /// 1. Check the faceID appearance
        /// 2. if not exist, require faceID info from server
        /// </summary>
        /// <param name="info"></param>
        public void UpdateAiParam(WinXYSDK.AIParamManaged info)
        {
            // A null frame is ignored before the dictionary is touched.
            if (info == null)
            {
                return;
            }
            // The latest parameters for a participant replace the earlier ones, so FindAiParam
            // always returns the most recent frame for that pid.
            mAiParam[info.participantId] = info;
            foreach (FacePositionInfo f in info.positionVec)
            {
                // A faceId of -1 has no user to look up, so no request is sent for it.
                if (f.faceId != -1)
                {
                    AiUserInfoResponse aiUserInfo = FindAiUserInfo(f.faceId);
                    // Unknown or stale face ids trigger a server request. The overlay update below
                    // still runs with whatever user info is already cached; the reply is expected
                    // to arrive through UpdateAiUserInfo.
                    if (aiUserInfo == null || aiUserInfo.needUpdate)
                    {
                        NemoServiceFactory.getNemoService().restGetAiUserInfo(f.faceId);
                        continue;
                    }
                }
            }

            // Runs once per AI parameter update, after every unknown face has been requested, not
            // once per face.
            ViewModelLocator.Instance.CallSessionVM.UpdateAllAiUserInfo(info);
        }

        /// <summary>
        /// find the AiUserInfoResponse by userid
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public AiUserInfoResponse FindAiUserInfo(int userId)
        {
            // Returns null for an unknown id. UpdateAiParam treats null as "must fetch from the
            // server".
            if (mAiUserInfo.ContainsKey(userId))
            {
                return mAiUserInfo[userId];
            }
            return null;
        }

        /// <summary>
        /// get Ai position from dictionary
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        public WinXYSDK.AIParamManaged FindAiParam(uint pid)
        {
            // Returns null when no parameters have been stored for this participant yet.
            if (mAiParam.ContainsKey(pid))
            {
                return mAiParam[pid];
            }
            return null;
        }

        /// <summary>
        /// update ai user info to dictionary
        /// </summary>
        /// <param name="info"></param>
        public void UpdateAiUserInfo(AiUserInfoResponse info)
        {
            if (info == null)
            {
                return;
            }
            // Keyed by userId, so a second response for the same user overwrites the first.
            mAiUserInfo[info.userId] = info;
        }
        #endregion

        #region WB
        public string WhiteBoardownerName
        {
            set
            {
                if (value != null)
                {
                    if (!value.Equals(wbOweruser))
                    {
                        wbOweruser = value;
                        RaisePropertyChanged("WhiteBoardownerName");
                    }
                }
            }
            get
            {
                return wbOweruser;
            }
        }

        /// <summary>
        /// Parses the whiteboard state JSON and shows its owner name. Any exception inside, such as
        /// from a null info, is logged and does not reach the caller.
        /// </summary>
        internal void onWhiteboardStateChanged(WhiteboardStateInfoManaged info)
        {
            try
            {
                string json;
                //Ensure decode console print formart encoding to utf8
                Encoding code = StringEncoding.DetectStringEncoding(info.data, out json, 1000);
                log.Info("onWhiteboardStateChanged  WhiteboardStateInfoManaged data json data : " + json);
                // info.data is overwritten with the converted text before parsing, so later
                // readers of info see the converted form.
                info.data = json;
                // The as cast gives null when the result is not WhiteboardUrlData, and then the
                // owner name is left unchanged.
                WhiteboardUrlData wbinfo = JsonUtil.toObject(info.data, typeof(WhiteboardUrlData)) as WhiteboardUrlData;
                if (wbinfo != null)
                {
                    if (!string.IsNullOrEmpty(wbinfo.ownerName))
                    {
                        string tempString;
                        var encoding = StringEncoding.DetectStringEncoding(wbinfo.ownerName, out tempString, 1000);
                        // The owner name is replaced only when its detected encoding differs from
                        // the system default. An empty owner name leaves the previous one shown.
                        if (encoding != Encoding.Default) //Ensure decode console print formart encoding to utf8
                        {
                            wbinfo.ownerName = tempString;
                        }
                        WhiteBoardownerName = wbinfo.ownerName;
                    }                   
                }
            }
            catch (Exception e)
            {
                log.Error("onWhiteboardStateChanged error,reason:" + e);
            }
        }
        #endregion
        #region 共享中心辅流===================
        //公共状态（有会议即true,没有即false）
        public class ShareConfInfo : GalaSoft.MvvmLight.ObservableObject
        {
            string _number = null;
            string _password = null;            
            /// <summary>
            /// Like the other simple members here, the setter notifies on every write, even when
            /// the value is unchanged.
            /// </summary>
            public string number { get { return _number; } set { _number = value; RaisePropertyChanged("number"); } }
            public string password {
                get { return _password; }
                set {
                    //check 因為旧版本會議號待定
                    HWPassword = value;
                    if (!string.IsNullOrEmpty(value) && AppUtils.IsBase64Formatted(value))
                    {
                        HWPassword = value;
                        _password = AppUtils.Base64ToString(value);
                        RaisePropertyChanged("password");
                    }
                }
            }
            string mHWPassword;
            public string HWPassword
            {
                get { return mHWPassword; }
                set
                {
                    mHWPassword = value;
                    // For Base64 input the stored text is the decoded password with a prefix.
                    // Other values are kept as given.
                    if (!string.IsNullOrEmpty(value) && AppUtils.IsBase64Formatted(value))
                    {
                        mHWPassword = "入会密码:"+AppUtils.Base64ToString(value);
                    }
                    RaisePropertyChanged("HWPassword");
                }
            }
            public string shareUrl { get { return _shareUrl;        }
                set { _shareUrl = value; RaisePropertyChanged("shareUrl"); } }
            
            string _shareUrl = null;

            public string inviteUrl { get { return _inviteUrl; } set { _inviteUrl = value; RaisePropertyChanged("inviteUrl"); } }
            string _inviteUrl = null;

            public string invokSchema { get { return _invokSchema; } set { _invokSchema = value; RaisePropertyChanged("invokSchema"); } }
            string _invokSchema = null;

            /// <summary>
            /// Values that look like Base64 are decoded before they are stored. Null, empty and
            /// other values are stored as given, and every write notifies.
            /// </summary>
            public string displayName { get { return _displayName; }
                set {
                    //check 因为旧版本会议主题待定是否需要解密显示
                    if (!string.IsNullOrEmpty(value) && AppUtils.IsBase64Formatted(value))
                    {
                        _displayName = AppUtils.Base64ToString(value);
                    }
                    else
                    {
                        _displayName = value;
                    }
                    RaisePropertyChanged("displayName"); } }
            string _displayName = null;

            public string linkNumber { get { return _linkNumber; } set { _linkNumber = value; RaisePropertyChanged("linkNumber"); } }
            string _linkNumber = null;
            public string pstnNumber { get { return _pstnNumber; } set { _pstnNumber = value; RaisePropertyChanged("pstnNumber"); } }
            string _pstnNumber = null;
            public string voiceNumber { get { return _voiceNumber; } set { _voiceNumber = value; RaisePropertyChanged("voiceNumber"); } }
            string _voiceNumber = null;
        }
        #endregion

        #region MediaPlayFileInfo
        /// <summary>
        /// A playlist entry. Only CurPlaying raises a change notification; the name and path are
        /// plain auto-properties.
        /// </summary>
        public class MediaFileInfo : ObservableObject
        {
            /// <summary>
            /// safe filename
            /// </summary>
            public string mSafeFileName { get; set; }
            /// <summary>
            /// absolute path
            /// or uri
            /// </summary>
            public string mFilePath { get; set; }
            private string mCurPlaying;
            /// <summary>
            /// my playing file ?
            /// </summary>
            public string CurPlaying
            {
                set
                {
                    mCurPlaying = value;
                    RaisePropertyChanged("CurPlaying");
                }
                get
                {
                    return mCurPlaying;
                }
            }
        }
        #endregion
    }
}
