/*
 * Backs a WPF login window through MVVM Light bindings. It holds the sign-in fields, a history of
 * past accounts, the anonymous display name, the server address, and the fields of a phone-based
 * registration and password-reset flow. Commands and public methods send requests through
 * NemoServiceFactory.getNemoService(). Handlers such as onLoginResult and onGetLoginUserListResult
 * take the results, update bound properties, open dialogs and persist history. State shared with
 * the rest of the client lives in the AppUIState singleton. LoginState drives the UI, and after an
 * unknown failure a one-shot timer returns it to E_LOGIN_INIT after five seconds.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using GalaSoft.MvvmLight.Command;
using log4net;
using NemoClient;
using NemoClient.View;
using NemoClient.View.Utils;
using NemoFramework.Module.RestAPI;
using NemoFramework.Service;
using NemoFramework.Service.Types;
using NemoFramework.Utils.Common;
using System.Web.Script.Serialization;
using System.Web;
using System.Windows.Resources;
using UICommons.Model;
using System.Windows.Threading;
using DateTime = System.DateTime;

namespace NemoClient.ViewModel
{
    public class LoginViewModel : ViewModelBase
    {
        /// <summary>
        /// Logger named after the class and shared by all instances through the static field.
        /// </summary>
        private static ILog log = LogManager.GetLogger(typeof(LoginViewModel).Name);
        /// <summary>
        /// Static, so the last value read by getDisplayName is shared by all instances of this view
        /// model.
        /// </summary>
        private static string mDisplayName = string.Empty;
        /// <summary>
        /// Milliseconds the one-shot failure timer waits before LoginState is set back to
        /// E_LOGIN_INIT.
        /// </summary>
        private const int FAILURE_CLEAN_INTERVAL = 5000;
        // 历史记录最大数目
        private const int MAX_USER_HISTORY_COUNT = 32;

        /// <summary>
        /// Created on the first read of TitleBar_MouseMove and reused on later reads.
        /// </summary>
        private RelayCommand<MouseEventArgs> titleBar_MouseMove;

        public RelayCommand<MouseEventArgs> TitleBar_MouseMove
        {
            get
            {
                return titleBar_MouseMove ?? (titleBar_MouseMove = new RelayCommand<MouseEventArgs>(delegate(MouseEventArgs e)
                {
                    if (e.LeftButton == MouseButtonState.Pressed)
                    {
                        
                    }
                }));
            }
        }
        
        // for log in
        private Regex userNameRex = new Regex("^\\s*(\\+[\\d]+)\\-([\\d]+)\\s*$");
        private string validCodeText = string.Empty;
        private string userName = string.Empty;
        private string password = string.Empty;
        /// <summary>
        /// storePassword and autoLogin are kept consistent by their setters: turning storing off
        /// clears auto-login, and turning auto-login on turns storing on.
        /// </summary>
        private bool storePassword = false;
        private bool autoLogin = false;
        private BitmapImage loginbackimage;
        /// <summary>
        /// Account history bound to the name drop-down, kept newest first by
        /// onGetLoginUserListResult and updateUserList.
        /// </summary>
        private ObservableCollection<UserLoginInfo> usersInfo = new ObservableCollection<UserLoginInfo>();
        /// <summary>
        /// The selected history entry; its setter copies the entry's name, flags and, when stored,
        /// its password into the edit fields.
        /// </summary>
        private UserLoginInfo currentUsersInfo = new UserLoginInfo();

        /// <summary>
        /// Changed through LoginState so that the failure timer is started or stopped along with
        /// the state.
        /// </summary>
        private ELoginState mLoginState = ELoginState.E_LOGIN_INIT;
        private string mLoginErrorText = string.Empty;
        /// <summary>
        /// Default branding read from application resources; initialBusinessLogo may replace these
        /// for a customized build.
        /// </summary>
        private BitmapImage mBusinessLogo = (BitmapImage)Application.Current.FindResource("imgLoginLogo");
        private BitmapImage splashLogo = (BitmapImage)Application.Current.FindResource("imgLoginLogoSplash");
        private string mVendorSeiviceAggment = (String)Application.Current.FindResource("torreraProtol");

        // for anonymous browser
        public string mAnonymousNumber = string.Empty;
        public string mAnonymousName;
        private bool mIsAutoLogin;
        private Thickness mAnoBtnMargin;

        /// <summary>
        /// LoginExecute overwrites this from the database on every run, so an edit not saved
        /// through SaveAddressInfo is replaced before login.
        /// </summary>
        private string mPrivateServerAddress = "";
        /// <summary>
        /// Two top margins for the anonymous button; the constructor picks one by version spec into
        /// mAnoBtnMargin.
        /// </summary>
        private Thickness mPriBtnMargin = new Thickness(0, 42, 0, 0);
        private Thickness mPubBtnMargin = new Thickness(0, 52, 0, 0);
        private bool mServerAddressDisplay = false;

        private ICommand saveAddress;
        // for failure hint
        private System.Timers.Timer failureCleanTimer = null;

        // register
        private ObservableCollection<CountryCode> mCountryCodeList = new ObservableCollection<CountryCode>();
        private CountryCode mSelectedCountryCode = new CountryCode();
        /// <summary>
        /// Ticks once a second during the resend countdown; null when no countdown is running.
        /// </summary>
        private DispatcherTimer mResendVertifyCodeTimer = null;
        /// <summary>
        /// Seconds left before resend is allowed; StartResendTimer resets it to 60 and each tick
        /// decrements it.
        /// </summary>
        private int mCountdown = 60;
        private bool mResendVerificationCodeBtnEnable = false;
        private string mResendVerificationCodeTime = "(60s)";

        private string mRegisterCellphone = string.Empty;
        private string mForgotPassword = string.Empty;

        private string mRegisterName = string.Empty;
        private string mRegisterPassword = string.Empty;
        private string mRegisterAccount = string.Empty;
        private string mRegisterEmail = string.Empty;
        private string mRegisterVerificationCode = string.Empty;
        private string mRegisterVerificationCodeHint = string.Empty;
        private Visibility mRegisterAccountVisible = Visibility.Visible;
        /// <summary>
        /// Read once at construction: sign-up is visible only when AppUtils.s_IsPub is true.
        /// </summary>
        public Visibility SignUpVisible { get; set; } = AppUtils.s_IsPub ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// The constructor replaces this with the enhancement hint when
        /// VersionUtil.PasswordEnhancementMode is set.
        /// </summary>
        private string mRegisterPasswordHint = (String)Application.Current.FindResource("inputPasswordHint");
        private Visibility showServerAddressBorder = Visibility.Visible;
        /// <summary>
        /// When true, Register and VerityCode follow the password-reset path instead of account
        /// registration.
        /// </summary>
        public bool IsForgotStat = false;

        /// <summary>
        /// The country list is filled first so SelectedCountryCode already holds an item before
        /// branding and margins are applied.
        /// </summary>
        public LoginViewModel()
        {
            InitCountryCodeList();
            initialBusinessLogo();          
            // A version spec equal to "private" gives the anonymous button a top margin of 42; any
            // other value gives 52.
            mAnoBtnMargin = AppUtils.getVersionSpec().Equals("private") ? mPriBtnMargin : mPubBtnMargin;
            if (VersionUtil.PasswordEnhancementMode)
            {
                mRegisterPasswordHint = (string)Application.Current.FindResource("inputPasswordEnhancementHint1");
            }
        }
        /// <summary>
        /// Chooses branding by VersionUtil.CustomerizedKey; a key with no matching branch keeps the
        /// logos and protocol text from the field initializers. The background image is set for
        /// every key. Some branches also hide the register-account area or the server-address
        /// border.
        /// </summary>
        private void initialBusinessLogo()
        {
            LoginBackgroungimage = (BitmapImage)Application.Current.FindResource("imgLoginBackgroud");
            if (VersionUtil.CustomerizedKey.Equals(VersionUtil.RENREDEXCustomizedName))
            {
                this.BusinessLogo = (BitmapImage)Application.Current.FindResource("imgRENREDEXLogoBig");
            }
            else if (VersionUtil.CustomerizedKey.Equals(VersionUtil.LorleliaCustomizedName))
            {
                this.BusinessLogo = (BitmapImage)Application.Current.FindResource("imgLorleliaLogoBig");
                this.VendorSeiviceAggment = (String)Application.Current.FindResource("CUSTOM_LORLELIA_PROTOCOL");
            }
            else if (VersionUtil.CustomerizedKey.Equals(VersionUtil.ValsaZaCustomizedName))
            {
                this.BusinessLogo = (BitmapImage)Application.Current.FindResource("imgValsaZaLogoBig");
                this.VendorSeiviceAggment = (String)Application.Current.FindResource("CUSTOM_VALSAZA_PROTOCOL");
            }
            else if (VersionUtil.CustomerizedKey.Equals(VersionUtil.MitaRoCustomizedName))
            {
                this.BusinessLogo = (BitmapImage)Application.Current.FindResource("imgMitaRoLogoBig");
                this.VendorSeiviceAggment = (String)Application.Current.FindResource("CUSTOM_MITARO_PROTOCOL");
            }
            else if (VersionUtil.CustomerizedKey.Equals(VersionUtil.PriteToCustomizedName))
            {
                this.BusinessLogo = (BitmapImage)Application.Current.FindResource("imgPriteToLogoBig");
                this.VendorSeiviceAggment = (String)Application.Current.FindResource("CUSTOM_FENROBEX_PROTOCOL");
                RegisterAccountVisible = Visibility.Collapsed;
            }
            else if (VersionUtil.CustomerizedKey.Equals("renledex"))
            {
                // The three branches keyed by string literals also replace the splash logo; two of
                // them hide the server-address border as well.
                this.BusinessLogo = (BitmapImage)Application.Current.FindResource("imgTorlaTraLogoBusiness");
                SplashBusinessLogo = (BitmapImage)Application.Current.FindResource("imgTorlaTraLogoSplash");
                RegisterAccountVisible = Visibility.Collapsed;
                ShowServerAddressBorder = Visibility.Collapsed;
            }
            else if (VersionUtil.CustomerizedKey.Equals("Welratix"))
            {
                this.BusinessLogo = (BitmapImage)Application.Current.FindResource("imgWelraTixBusinesslogo");
                SplashBusinessLogo = (BitmapImage)Application.Current.FindResource("imgWelraTixSplashLogo");
                RegisterAccountVisible = Visibility.Collapsed;
            }
            else if (VersionUtil.CustomerizedKey.Equals("melmerix"))
            {
                this.BusinessLogo = (BitmapImage)Application.Current.FindResource("imgndrcBusinesslogo");
                SplashBusinessLogo = (BitmapImage)Application.Current.FindResource("imgndrcSplashLogo");
                RegisterAccountVisible = Visibility.Collapsed;
                ShowServerAddressBorder = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// The logo setters ignore null, so a logo once set is never cleared.
        /// </summary>
        public BitmapImage BusinessLogo
        {
            get
            {
                return mBusinessLogo;
            }
            set
            {
                if (value != null)
                {
                    mBusinessLogo = value;
                    RaisePropertyChanged("BusinessLogo");
                }
            }
        }
        public BitmapImage SplashBusinessLogo
        {
            get
            {
                return splashLogo;
            }
            set
            {
                if (value != null)
                {
                    splashLogo = value;
                    RaisePropertyChanged("SplashBusinessLogo");
                }
            }
        }
        /// <summary>
        /// Same null rule as BusinessLogo: a null image leaves the current background in place.
        /// </summary>
        public BitmapImage LoginBackgroungimage
        {
            get
            {
                return loginbackimage;
            }
            set
            {
                if (value != null)
                {
                    loginbackimage = value;
                    RaisePropertyChanged("LoginBackgroungimage");
                }
            }
        }
        /// <summary>
        /// Null is ignored; any other value, even an equal one, raises a change notification.
        /// </summary>
        public string VendorSeiviceAggment
        {
            get
            {
                return mVendorSeiviceAggment;
            }
            set
            {
                if (value != null)
                {

                    mVendorSeiviceAggment = value;
                    RaisePropertyChanged("VendorSeiviceAggment");
                }
            }
        }
        /// <summary>
        /// Starts a login only when the selected history entry has auto-login and stored password
        /// set, with a non-empty password and name. The client must also not be in anonymous login,
        /// have no pending newer-version URL, and not have been started by a scheme call. Otherwise
        /// nothing happens.
        /// </summary>
        public void triggerAutoLogin()
        {
            if (CurrentUsersInfo.AutoLogin
                && CurrentUsersInfo.StorePassword
                && CurrentUsersInfo.Password.Length > 0
                && CurrentUsersInfo.Name.Length > 0){
                if(!AppUIState.getIntance().mAnonymousLogin
                    && AppUIState.getIntance().LatestVersionUrl.Length <= 0
                    && !AppUIState.getIntance().IsSchemeCallAutoLogin)
                {
                    log.Info("auto login for user " + CurrentUsersInfo.Name);
                    LoginExecute();
                }
            }
        }

        /// <summary>
        /// Prefers the proxy display name and falls back to the operating system user name when
        /// that is null or empty; the fallback is returned but not written back to ProxyInfo.
        /// </summary>
        private string getDisplayName()
        {
            mDisplayName = AppUIState.getIntance().ProxyInfo.displayName;
            return string.IsNullOrEmpty(mDisplayName) ? System.Environment.UserName : mDisplayName;
        }

        // anonymous browser
        public string AnonymousNumber
        {
            get
            {
                return mAnonymousNumber;
            }
            set
            {
                mAnonymousNumber = value;
                RaisePropertyChanged("AnonymousNumber");
            }
        }
        /// <summary>
        /// The getter recomputes the name through getDisplayName on every read, so it follows
        /// ProxyInfo. The setter writes a new name into ProxyInfo and persists the whole proxy info
        /// as JSON through dbUpdateProxyInfo. A null or unchanged value skips the update, the write
        /// and the notification.
        /// </summary>
        public string AnonymousName
        {
            get
            {
                mAnonymousName = getDisplayName();
                return mAnonymousName;
            }
            set
            {
                if (value != null && !value.Equals(mAnonymousName))
                {
                    mAnonymousName = value;
                    AppUIState.getIntance().ProxyInfo.displayName = value;
                    NemoServiceFactory.getNemoService().dbUpdateProxyInfo(JsonUtil.toJson(AppUIState.getIntance().ProxyInfo));
                    RaisePropertyChanged("AnonymousName");
                }
            }
        }

        //login
        public string UserName
        {
            get
            {
                return userName;
            }
            // Like most string setters here, null and equal values are ignored, so no change
            // notification is raised for them.
            set
            {
                if (value != null && !value.Equals(userName))
                {
                    userName = value;
                    RaisePropertyChanged("UserName");
                }
            }
        }

        public string ValidCodeText
        {
            get
            {
                return validCodeText;
            }
            set
            {
                if (value != null && !value.Equals(validCodeText))
                {
                    validCodeText = value;
                    RaisePropertyChanged("ValidCodeText");
                }
            }
        }
        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                if (value != null && !value.Equals(password))
                {
                    password = value;
                    RaisePropertyChanged("Password");
                }
            }
        }
        public string PrivateServerAddress
        {
            get
            {
                return mPrivateServerAddress;
            }
            // Unlike most setters here, this raises a change notification on every assignment,
            // including null or an equal value.
            set
            {
                mPrivateServerAddress = value;
                RaisePropertyChanged("PrivateServerAddress");
            }
        }
        public bool StorePassword
        {
            get
            {
                return storePassword;
            }
            // Example: setting false while auto-login is on sets AutoLogin false, and that setter
            // does not touch storing when false. The mutual calls stop because each setter returns
            // when the value is unchanged.
            set
            {
                if (value != storePassword)
                {
                    storePassword = value;
                    RaisePropertyChanged("StorePassword");
                    if (storePassword == false)
                    {
                        AutoLogin = false;
                    }
                }
            }
        }
        public bool IsAutoLogin
        {
            get
            {
                return mIsAutoLogin;
            }
            // Mirrors the value into AutoLogin, which may in turn turn on StorePassword; changes
            // made directly to AutoLogin do not flow back into IsAutoLogin.
            set
            {
                if(value != mIsAutoLogin)
                {
                    mIsAutoLogin = value;
                    RaisePropertyChanged("IsAutoLogin");
                    AutoLogin = value;
                }
            }
        }
        public Thickness AnoBtnMargin
        {
            get
            {
                return mAnoBtnMargin;
            }
            set
            {
                mAnoBtnMargin = value;
                RaisePropertyChanged("AnoBtnMargin");
            }
        }
        public bool ServerAddressDisplay
        {
            get
            {
                return mServerAddressDisplay;
            }
            set
            {
                mServerAddressDisplay = value;
                RaisePropertyChanged("ServerAddressDisplay");
            }
        }
        /// <summary>
        /// Reads through to DataManager each time; this class raises no change notification for it.
        /// </summary>
        public string BusinessName
        {
            get
            {
                return DataManager.GetInstance().BusinessName;
            }
        }

        public string LoginErrorText
        {
            get
            {
                return mLoginErrorText;
            }
            set
            {
                if (value != null && !value.Equals(mLoginErrorText))
                {
                    mLoginErrorText = value;
                    RaisePropertyChanged("LoginErrorText");
                }
            }
        }
        public bool AutoLogin
        {
            get
            {
                return autoLogin;
            }
            // Setting true forces StorePassword to true; setting false leaves storing as it is.
            set
            {
                if (value != autoLogin)
                {
                    autoLogin = value;
                    RaisePropertyChanged("AutoLogin");
                    if (autoLogin == true)
                    {
                        StorePassword = true;
                    }
                }
            }
        }
        public ObservableCollection<UserLoginInfo> UsersInfo
        {
            get
            {
                return usersInfo;
            }
            set
            {
                usersInfo = value;
                RaisePropertyChanged("UsersInfo");
            }
        }
        public UserLoginInfo CurrentUsersInfo
        {
            get
            {
                return currentUsersInfo;
            }
            // Null is ignored. AutoLogin is copied before StorePassword. An entry with AutoLogin
            // true and StorePassword false first turns storing on through AutoLogin, then
            // StorePassword false turns auto-login off again. Both flags end false and Password is
            // cleared.
            set
            {
                if (value != null)
                {
                    currentUsersInfo = value;
                    AppUIState.getIntance().LoginUserInfo = value;
                    RaisePropertyChanged("CurrentUsersInfo");
                    UserName = currentUsersInfo.Name;
                    AutoLogin = currentUsersInfo.AutoLogin;
                    StorePassword = currentUsersInfo.StorePassword;
                    if (StorePassword == true)
                    {
                        Password = currentUsersInfo.Password;
                    }
                    else
                    {
                        Password = "";
                    }
                }
            }
        }

        /// <summary>
        /// Selects the first entry whose name equals username exactly; entries with null or empty
        /// names are skipped, and with no match the selection is unchanged.
        /// </summary>
        public void UpdateCurrentUsersInfo(string username)
        {
            foreach (UserLoginInfo info in UsersInfo)
            {
                if (!string.IsNullOrEmpty(info.Name))
                {
                    if (info.Name.Equals(username))
                    {
                        CurrentUsersInfo = info;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// When the typed name differs from the selected entry, the same entry is assigned again so
        /// its setter puts the entry's name, flags and password back into the fields.
        /// </summary>
        public void onDropClosed()
        {
            //fixed the NOT close issue
            if (!UserName.Equals(CurrentUsersInfo.Name))
            {
                CurrentUsersInfo = CurrentUsersInfo;
            }
        }

        public ELoginState LoginState
        {
            get
            {
                return mLoginState;
            }
            // Only real changes act. E_LOGIN_FAIL_UNKNOWN starts the clean timer, while
            // E_LOGIN_LOGING and E_LOGIN_INIT stop it. Other failure states leave a running timer
            // alone, so it can still reset the state to E_LOGIN_INIT later.
            set
            {
                if (value != mLoginState)
                {
                    mLoginState = value;
                    RaisePropertyChanged("LoginState");
                    if (mLoginState == ELoginState.E_LOGIN_FAIL_UNKNOWN)
                    {
                        startFailureCleanTimer();
                    }
                    else if (mLoginState == ELoginState.E_LOGIN_LOGING
                        || mLoginState == ELoginState.E_LOGIN_INIT)
                    {
                        stopFailureCleanTimer();
                    }
                }
            }
        }

        /// <summary>
        /// Logs in with the account built by RegisterExecute, the selected country code plus "-"
        /// plus the phone number, and the given password. The overload below uses RegisterPassword
        /// instead.
        /// </summary>
        public void LoginByRegister(string passwd)
        {
            UserName = mRegisterAccount;
            Password = passwd;
            LoginExecute();
        }
        public void LoginByRegister()
        {
            UserName = mRegisterAccount;
            Password = mRegisterPassword;
            LoginExecute();
        }

        /// <summary>
        /// The server address comes from the database, not from the bound field, and is applied to
        /// the service before any checks run. The user name and password are checked locally, and
        /// only then is restLogin sent with E_LOGIN_LOGING set.
        /// </summary>
        private void LoginExecute()
        {
            string addr = PrivateServerAddress;
            DBAddressInfo addrInfo = NemoServiceFactory.getNemoService().dbGetServerAddress();

            this.PrivateServerAddress = addrInfo.mServerAddress;
            NemoServiceFactory.getNemoService().setServerAddress(addrInfo);

            // An empty or whitespace address shows a popup on the login window and returns before
            // any state change or LoginPassword update.
            if (string.IsNullOrWhiteSpace(PrivateServerAddress))
            {
                PopupNotify notify = new PopupNotify();
                notify.SetParameter("服务器地址不能为空！",
                    AppUIState.getIntance().LoginWindow,
                    250,
                    6000,
                    null,
                    14,
                    0.8,
                    false);
                return;
            }

            string name = UserName;
            log.Info("Login with " + name);
            // A password longer than 16 characters or an empty user name is rejected locally. The
            // state becomes a user/password failure and a modal error dialog opens; no request is
            // sent.
            if (Password.Length > 16 || UserName.Length <= 0)
            {
                log.Warn("password length is error");
                LoginState = ELoginState.E_LOGIN_FAIL_USER_PASSWORD;
                new UserPasswordErrorWindow().ShowDialog();
            }
            else
            {
                log.Warn("---loginExecute normal---");
                // Moving to E_LOGIN_LOGING also stops a pending failure timer through the
                // LoginState setter.
                LoginState = ELoginState.E_LOGIN_LOGING;
                AppUIState.getIntance().mAnonymousLogin = false;
                NemoServiceFactory.getNemoService().restLogin(
                name,
                Password);
            }
            // Stored after both the local rejection and a sent request, so AppUIState holds the
            // last password typed.
            AppUIState.getIntance().LoginPassword = Password;
        }

        private bool CanLogin()
        {
            return true;
        }

        public ICommand Login
        {
            get
            {
                // A new RelayCommand is built on every read; CanLogin always returns true, so the
                // command is always enabled.
                return new RelayCommand(LoginExecute, CanLogin);
            }
        }


        public ICommand SaveAddressInfo
        {
            get
            {
                // Built once and cached in saveAddress.
                return saveAddress ?? (saveAddress = new RelayCommand(SaveServerAddress));
            }
        }

        /// <summary>
        /// Writes the address into AppUIState, the database and the service only when it differs
        /// from AppUIState.AddressInfo; an equal address writes nothing.
        /// </summary>
        private void SaveServerAddress()
        {
            if (this.PrivateServerAddress != AppUIState.getIntance().AddressInfo.mServerAddress)
            {
                AppUIState.getIntance().AddressInfo.mServerAddress = this.PrivateServerAddress;
                NemoServiceFactory.getNemoService().dbUpdateServerAddress(AppUIState.getIntance().AddressInfo);
                NemoServiceFactory.getNemoService().setServerAddress(AppUIState.getIntance().AddressInfo);
            }
        }
        /// <summary>
        /// Repeats the login with the fields as they currently stand.
        /// </summary>
        public void reLogin()
        {
            LoginExecute();
        }
        public void GetCallRecordInfoList()
        {
            NemoServiceFactory.getNemoService().dbGetCallRecordInfoList(UserName);
        }
        /// <summary>
        /// Maps a RestAPIResults code to a login state and a dialog or error text. Returns true
        /// only for OK.
        /// </summary>
        public bool onLoginResult(RestAPIResults err)
        {
            bool isLoginSuccess = false;
            if (RestAPIResults.OK == err)
            {
                // On success a fresh history entry is built. LoginDate uses DateTime.Now.Ticks,
                // counted in 100-nanosecond units, and onGetLoginUserListResult later sorts by it
                // to put the newest login first.
                LoginState = ELoginState.E_LOGIN_SUCCUSS;
                UserLoginInfo current = new UserLoginInfo();
                current.Name = UserName;
                current.StorePassword = StorePassword;
                current.AutoLogin = AutoLogin;
                current.Password = Password;
                current.LoginDate = DateTime.Now.Ticks;
                AppUIState.getIntance().LoginUserInfo = current;
                updateUserList(current);
                // The bound password is cleared only after the snapshot was taken and persisted;
                // updateUserList already wrote an empty password for a non-stored entry.
                if (current.StorePassword == false)
                {
                    Password = string.Empty;
                }


                GetCallRecordInfoList();
                NemoServiceFactory.getNemoService().dbGetLoginUser(current.Name);
                isLoginSuccess = true;
            }
            else if (RestAPIResults.PwdExpired == err)
            {
                // PwdExpired, PwdError and AuthCodeVldFail all become a user/password failure; the
                // expiry code opens the expiry dialog and the other two open the password error
                // dialog.
                LoginState = ELoginState.E_LOGIN_FAIL_USER_PASSWORD;

                new PasswordExpireWindow().ShowDialog();

            }
            else if (RestAPIResults.PwdError == err)
            {
                LoginState = ELoginState.E_LOGIN_FAIL_USER_PASSWORD;

                new UserPasswordErrorWindow().ShowDialog();
            }

            else if (RestAPIResults.AuthCodeVldFail == err){
                LoginState = ELoginState.E_LOGIN_FAIL_USER_PASSWORD;
                new UserPasswordErrorWindow().ShowDialog();
            }
            else if (RestAPIResults.NEMO_RESULT_LOGIN_FAILURE_BY_UNKNOW == err)
            {
                // Sets the not-enterprise state and builds a hint window with the resource text
                // for this code.
                LoginState = ELoginState.E_LOGIN_FAIL_NOT_ENTERPRISE;

                string error_msg = (String)Application.Current.FindResource("loginFailureBy2018");
                UserLoginErrorHintWindow windows = new UserLoginErrorHintWindow(error_msg);
            }
            else if (RestAPIResults.NEMO_RESULT_LOGIN_FAILURE_BY_SYSTEMID == err)
            {
                // switch according to key
                switch (VersionUtil.CustomerizedKey)
                {
                    case "renledex":
                    case "Welratix":
                    case "melmerix":
                        LoginState = ELoginState.E_LOGIN_FAIL_USER_PASSWORD;
                        new UserPasswordErrorWindow().ShowDialog();
                        break;
                    default:
                        //cur_login_errorcode_info error case
                        LoginState = ELoginState.E_LOGIN_FAIL_NOT_ENTERPRISE;
                        string error_msg = (String)Application.Current.FindResource("loginFailureBy4103");
                        UserLoginErrorHintWindow windows = new UserLoginErrorHintWindow(error_msg);
                        break;
                }
            }
            else if (RestAPIResults.NEMO_RESULT_LOGIN_FAILURE_BY_MODULE == err)
            {
                // Same split as the system-ID case above, with resource "loginFailureBy4104" for
                // keys not listed.
                switch (VersionUtil.CustomerizedKey)
                {
                    case "renledex":
                    case "Welratix":
                    case "melmerix":
                        LoginState = ELoginState.E_LOGIN_FAIL_USER_PASSWORD;
                        new UserPasswordErrorWindow().ShowDialog();
                        break;
                    default:
                        //cur_login_errorcode_info error case
                        LoginState = ELoginState.E_LOGIN_FAIL_NOT_ENTERPRISE;
                        string error_msg = (String)Application.Current.FindResource("loginFailureBy4104");
                        UserLoginErrorHintWindow windows = new UserLoginErrorHintWindow(error_msg);
                        break;
                }
            }
            else if (RestAPIResults.NEMO_RESULT_LOGIN_FAILURE_BY_USERNAME == err)
            {
                LoginState = ELoginState.E_LOGIN_FAIL_NOT_ENTERPRISE;
                string error_msg = (String)Application.Current.FindResource("loginFailureBy2009");
                UserLoginErrorHintWindow windows = new UserLoginErrorHintWindow(error_msg);
            }
            else if (RestAPIResults.VersionTooLow == err)
            {
                // This and the final branch set E_LOGIN_FAIL_UNKNOWN, which starts the five-second
                // timer back to E_LOGIN_INIT; LoginErrorText itself is not cleared by that timer.
                LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                LoginErrorText = (String)Application.Current.FindResource("versionTooLowTip");
            }
            else
            {
                LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                LoginErrorText = (String)Application.Current.FindResource("loginFailureByTimeout");
            }
            return isLoginSuccess;
        }

        /// <summary>
        /// If the state is already E_LOGIN_FAIL_UNKNOWN the setter does nothing, so a running timer
        /// is not restarted and only the text changes.
        /// </summary>
        public void ValidCodeError()
        {
            LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
            LoginErrorText = (String)Application.Current.FindResource("LOGIN_VALID_CODE_ERROR");
        }
        /// <summary>
        /// Same unknown-failure path; isLoginFailed picks the login-failure hint over the
        /// call-failure hint.
        /// </summary>
        public void AnonCallFailed(bool isLoginFailed)
        {
            LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;

            if (isLoginFailed)
                LoginErrorText = (string)Application.Current.FindResource("anonLoginFailHint");
            else
                LoginErrorText = (string)Application.Current.FindResource("anonCallFailHint");
        }

        /// <summary>
        /// The state is reset first, which also stops any failure timer, and then the modal dialog
        /// opens; Activate runs only after the dialog has closed.
        /// </summary>
        public void onKickout()
        {
            LoginState = ELoginState.E_LOGIN_INIT;
            KickoutDialog window = new KickoutDialog();
            window.ShowDialog();
            window.Activate();
        }

        /// <summary>
        /// Resets the code and state, then copies the flags from info. AutoLogin is copied only
        /// when storing is on; when storing is off, the StorePassword setter has already cleared
        /// it. The password is trimmed and kept only when stored and non-empty.
        /// </summary>
        public void InitLogin(UserLoginInfo info)
        {
            ValidCodeText = "";
            LoginState = ELoginState.E_LOGIN_INIT;
            this.StorePassword = info.StorePassword;
            if (this.StorePassword)
                this.AutoLogin = info.AutoLogin;
            if (info.Password.Length > 0 && this.StorePassword)
            {
                this.Password = info.Password.Trim();
            }
            else
            {
                this.Password = "";
            }
        }

        /// <summary>
        /// Moves current to the top of the history, dropping older entries with the same name. It
        /// then persists current as a login record with a protected password when stored, or an
        /// empty one otherwise.
        /// </summary>
        public void updateUserList(UserLoginInfo current)
        {
            // This is the same collection instance, so the removals below change UsersInfo
            // directly; the reassignment later only raises a UsersInfo change notification.
            ObservableCollection<UserLoginInfo> tempUsersInfo = UsersInfo;

            // clean up the already exist item
            for (int i = UsersInfo.Count - 1; i >= 0; --i)
            {
                // Walks from the end so RemoveAt does not shift indices that have not been visited
                // yet.
                if (UsersInfo.ElementAt(i).Name.Equals(current.Name))
                {
                    tempUsersInfo.RemoveAt(i);
                }
		else
		{
		    //+86- format  
		    int pos = UsersInfo.ElementAt(i).Name.IndexOf("-");					          
		    // Also drops a prefixed form of the same number. Example: an existing "+1-12345" has
		    // "-" at index 2, and the text after it, "12345", equals a new name "12345", so the
		    // entry is removed.
		    if( UsersInfo.ElementAt(i).Name.IndexOf("+") != -1 && pos != -1
                     && UsersInfo.ElementAt(i).Name.Substring(pos + 1).Equals(current.Name))
		    {
		        tempUsersInfo.RemoveAt(i);
		    }
		}
            }
            UsersInfo = tempUsersInfo;
            // Inserted at index 0 to keep the newest login first; UserName follows the new entry.
            UsersInfo.Insert(0, current);
            UserName = current.Name;

            DBLoginUserInfo loginUser = new DBLoginUserInfo();

            loginUser.userID = current.Name;
            loginUser.storePassword = current.StorePassword;
            loginUser.autoLogin = current.AutoLogin;

            loginUser.date = current.LoginDate;
            if (current.StorePassword)
            {
                loginUser.password = PasswordProtection.protect(current.Password);
            }
            else
            {
                loginUser.password = string.Empty;
            }
            // Writes a single record; the removed duplicates are not deleted from the database
            // here.
            NemoServiceFactory.getNemoService().dbUpdateLoginUser(loginUser);
        }

        /// <summary>
        /// Rebuilds the history from database records. They are sorted newest first, the "+code-"
        /// prefix is stripped, duplicate names are skipped, and records past the size limit are
        /// deleted. The newest entry is then selected.
        /// </summary>
        public void onGetLoginUserListResult(List<DBLoginUserInfo> userList)
        {
            UsersInfo.Clear();

            // Sorting works on a copy, so the caller's list keeps its order.
            List<DBLoginUserInfo> sortedUserList = new List<DBLoginUserInfo>(userList);
            sortedUserList.Sort(delegate(DBLoginUserInfo x, DBLoginUserInfo y)
            {
                return y.date.CompareTo(x.date);
            });

            // remove duplicate login info
            for (int i = 0; i < sortedUserList.Count; ++i)
            {
                DBLoginUserInfo dbInfo = sortedUserList.ElementAt(i);

                // The index counts every sorted record, including duplicates skipped below. At
                // most 32 records are read, and all later ones are deleted from the database by
                // their raw userID.
                if(i < MAX_USER_HISTORY_COUNT)
                {
                    try
                    {
                        string tempName = dbInfo.userID.Trim();
                        string name = string.Empty;
                        // The regex allows surrounding whitespace and a "+digits-digits" form,
                        // keeping the digits after the dash: "+44-12345" becomes "12345". Any
                        // other name is kept trimmed.
                        Match m = userNameRex.Match(tempName);
                        if (m.Success)
                            name = m.Groups[2].Value;
                        else
                            name = tempName;

                        // A name already added came from a newer record, so the older one is
                        // skipped but left in the database.
                        bool exist = false;
                        foreach (UserLoginInfo info in UsersInfo)
                        {
                            if (info.Name.Equals(name))
                            {
                                exist = true;
                                break;
                            }
                        }
                        if (exist)
                            continue;

                        string passwd = string.Empty;
                        // Only stored passwords are unprotected; others stay empty.
                        if (dbInfo.storePassword)
                        {
                            passwd = PasswordProtection.unprotect(dbInfo.password.Trim());
                        }

                        UserLoginInfo current = new UserLoginInfo(name, passwd, dbInfo.storePassword,
                            dbInfo.autoLogin, "", dbInfo.date);
                        UsersInfo.Add(current);

                    }
                    catch (Exception e)
                    {
                        log.Warn("fail to parser user info " + e.Message);
                    }
               }
                else //exceed MAX_USER_HISTORY_COUNT 
                {
                    log.Info("remove user history for " + dbInfo.userID);
                    NemoServiceFactory.getNemoService().dbDeleteLoginUser(dbInfo.userID);
                }

            }

            // Selects the newest entry, or an empty UserLoginInfo when no records remain, which
            // clears the edit fields through the setter.
            if (UsersInfo.Count > 0)
            {
                CurrentUsersInfo = usersInfo.ElementAt(0);
            }
            else
            {
                CurrentUsersInfo = new UserLoginInfo();
            }

        }

        /// <summary>
        /// Removes one history entry, moves the selection if the removed entry was selected, and
        /// rewrites all login records from what remains. Indices outside the list are logged and
        /// ignored.
        /// </summary>
        public void DeleteHistory(int index)
        {
            log.Warn("DeleteHistory to delete " + index);
            if(index < 0 || index >= usersInfo.Count)
            {
                log.Warn("DeleteHistory index out of size " + index);
                return;
            }

            // Computed before removal, because the indices shift afterwards.
            bool needUpdateCurrentInfo = (index == UsersInfo.IndexOf(CurrentUsersInfo));
            string delName = UsersInfo.ElementAt(index).Name;

            UserLoginInfo info = UsersInfo.ElementAt(index);
            UsersInfo.RemoveAt(index);
            // The selection moves to the entry that slid into the removed slot, or else to the
            // previous one. Example: with three entries and the selected one at index 2 removed,
            // two remain, 2 is not below the count, so index 1 is selected.
            if (needUpdateCurrentInfo)
            {
                if (UsersInfo.Count == 0)
                {
                    CurrentUsersInfo = new UserLoginInfo();
                }
                else if (UsersInfo.Count > index)
                {
                    CurrentUsersInfo = UsersInfo.ElementAt(index);
                }
                else if(index > 0)
                {
                    CurrentUsersInfo = UsersInfo.ElementAt(index - 1);
                }
                else
                {
                    CurrentUsersInfo = UsersInfo.ElementAt(0);
                }
            }

            // The database is cleared and rewritten from the remaining list, each record with its
            // login date, as updateUserList writes them.
            NemoServiceFactory.getNemoService().dbClearAllLoginUser();
            foreach (UserLoginInfo item in UsersInfo)
            {
                DBLoginUserInfo loginUser = new DBLoginUserInfo();
                loginUser.userID = item.Name;
                loginUser.date = item.LoginDate;
                loginUser.autoLogin = item.AutoLogin;
                loginUser.storePassword = item.StorePassword;

                if (item.StorePassword)
                {
                    loginUser.password = PasswordProtection.protect(item.Password);
                }
                else
                {
                    loginUser.password = string.Empty;
                }

                NemoServiceFactory.getNemoService().dbUpdateLoginUser(loginUser);
            }
        }

        private void startFailureCleanTimer()
        {
            // A timer is created only when none exists. AutoReset false makes it fire once, and
            // setting Enabled already starts it.
            if (failureCleanTimer == null)
            {

                failureCleanTimer = new System.Timers.Timer();
                failureCleanTimer.Elapsed += new ElapsedEventHandler(OnTimedFailureCleanEvent);
                failureCleanTimer.Interval = FAILURE_CLEAN_INTERVAL;
                failureCleanTimer.AutoReset = false;
                failureCleanTimer.Enabled = true;
                failureCleanTimer.Start();
            }
        }
        private void OnTimedFailureCleanEvent(Object source, ElapsedEventArgs e)
        {
            // This runs on a System.Timers thread pool thread, not the UI thread, and sets
            // LoginState from there. Setting E_LOGIN_INIT also calls stopFailureCleanTimer, which
            // disposes this timer and sets it to null.
            LoginState = ELoginState.E_LOGIN_INIT;
        }
        /// <summary>
        /// Stop and Close release the timer; setting the field to null lets startFailureCleanTimer
        /// create a new one on the next unknown failure.
        /// </summary>
        private void stopFailureCleanTimer()
        {
            if (failureCleanTimer != null)
            {
                failureCleanTimer.Stop();
                failureCleanTimer.Close();
                failureCleanTimer = null;
            }
        }

        public Visibility RegisterAccountVisible
        {
            get
            {
                return mRegisterAccountVisible;
            }
            // Raises a change notification on every assignment, even when the value is equal.
            set
            {
                mRegisterAccountVisible = value;
                RaisePropertyChanged("RegisterAccountVisible");
            }
        }
        public Visibility ShowServerAddressBorder
        {
            get
            {
                return showServerAddressBorder;
            }
            set
            {
                showServerAddressBorder = value;
                RaisePropertyChanged("ShowServerAddressBorder");
            }
        }
        public string RegisterCellphone
        {
            get
            {
                return mRegisterCellphone;
            }

            set
            {
                if (value != null && !value.Equals(mRegisterCellphone))
                {
                    mRegisterCellphone = value;
                    RaisePropertyChanged("RegisterCellphone");
                }
            }
        }
        public string ForgotPassword
        {
            get
            {
                return mForgotPassword;
            }

            set
            {
                if (value != null && !value.Equals(mForgotPassword))
                {
                    mForgotPassword = value;
                    RaisePropertyChanged("ForgotPassword");
                }
            }
        }

        public string RegisterName
        {
            get
            {
                return mRegisterName;
            }

            set
            {
                if (value != null && !value.Equals(mRegisterName))
                {
                    mRegisterName = value;
                    RaisePropertyChanged("RegisterName");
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
                if (value != null && !value.Equals(mRegisterPassword))
                {
                    mRegisterPassword = value;
                    RaisePropertyChanged("RegisterPassword");
                }
            }
        }
        public string RegisterPasswordHint
        {
            get
            {
                return mRegisterPasswordHint;
            }

            set
            {
                if (value != null && !value.Equals(mRegisterPasswordHint))
                {
                    mRegisterPasswordHint = value;
                    RaisePropertyChanged("RegisterPasswordHint");
                }
            }
        }
        public string RegisterAccount
        {
            get
            {
                return mRegisterAccount;
            }

            // Null and equal values are ignored. A new account rebuilds the verification hint as
            // resource "TextVerifyCodeHint1", then the account, then resource
            // "TextVerifyCodeHint2".
            set
            {
                if (value != null && !value.Equals(mRegisterAccount))
                {
                    mRegisterAccount = value;
                    this.RegisterVerificationCodeHint = (string)Application.Current.FindResource("TextVerifyCodeHint1") + value + (string)Application.Current.FindResource("TextVerifyCodeHint2");
                    RaisePropertyChanged("RegisterAccount");
                }
            }
        }
        public string RegisterEmailInfo
        {
            get
            {
                return mRegisterEmail;
            }

            set
            {
                if (value != null && !value.Equals(mRegisterEmail))
                {
                    mRegisterEmail = value;
                    RaisePropertyChanged("RegisterEmailInfo");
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
                if (value != null && !value.Equals(mRegisterVerificationCode))
                {
                    mRegisterVerificationCode = value;
                    RaisePropertyChanged("RegisterVerificationCode");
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
                if (value != null && !value.Equals(mRegisterVerificationCodeHint))
                {
                    mRegisterVerificationCodeHint = value;
                    RaisePropertyChanged("RegisterVerificationCodeHint");
                }
            }
        }
        public string ResendVerificationCodeTime
        {
            get
            {
                return mResendVerificationCodeTime;
            }
            set
            {
                if (value != null && !value.Equals(mResendVerificationCodeTime))
                {
                    mResendVerificationCodeTime = value;
                    RaisePropertyChanged("ResendVerificationCodeTime");
                }
            }
        }
        public bool ResendVerificationCodeBtnEnable
        {
            get
            {
                return mResendVerificationCodeBtnEnable;
            }
            set
            {
                // The setter compares the booleans directly and raises a notification only on a
                // change.
                if (!value.Equals(mResendVerificationCodeBtnEnable))
                {
                    mResendVerificationCodeBtnEnable = value;
                    RaisePropertyChanged("ResendVerificationCodeBtnEnable");
                }
            }
        }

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
        /// Null is ignored, so one country code always stays selected once InitCountryCodeList has
        /// run.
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
        /// Each string in the "CountryCodes" resource is split on commas, and its first two fields
        /// go to CountryCode. A string with no comma throws IndexOutOfRangeException; an empty
        /// array makes ElementAt(0) throw. The first entry becomes the selection.
        /// </summary>
        private void InitCountryCodeList()
        {
            string[] countryCode = (string[])Application.Current.FindResource("CountryCodes");
            foreach(var item in countryCode)
            {
                var codeItem = item.Split(',');
                CountryCodeList.Add(new CountryCode(codeItem[0], codeItem[1]));
            }

            SelectedCountryCode = CountryCodeList.ElementAt(0);

        }

        /// <summary>
        /// Any running countdown is stopped and dropped, so calling again restarts at 60 seconds.
        /// The resend button stays disabled until the countdown ends. DispatcherTimer ticks on the
        /// dispatcher thread that created it.
        /// </summary>
        public void StartResendTimer()
        {
            if (mResendVertifyCodeTimer != null)
            {
                mResendVertifyCodeTimer.Stop();
                mResendVertifyCodeTimer = null;
            }
            ResendVerificationCodeBtnEnable = false;
            mCountdown = 60;
            ResendVerificationCodeTime = "(60s)";

            mResendVertifyCodeTimer = new DispatcherTimer();
            mResendVertifyCodeTimer.Interval = new TimeSpan(0, 0, 1);
            mResendVertifyCodeTimer.Tick += new EventHandler(ReGetVerificationCodeTimerEvent);
            mResendVertifyCodeTimer.Start();
        }

        private void ReGetVerificationCodeTimerEvent(Object sender, EventArgs e)
        {
            // The text shows the value before decrementing. The first tick shows "(60s)" and
            // leaves 59. The sixtieth tick shows "(1s)" and leaves 0, so the timer stops, the text
            // is cleared and resend is enabled.
            ResendVerificationCodeTime = "(" + (mCountdown--) + "s)";
            if (mCountdown <= 0)
            {
                mResendVertifyCodeTimer.Stop();
                mResendVertifyCodeTimer = null;
                ResendVerificationCodeTime = "";
                ResendVerificationCodeBtnEnable = true;
            }
        }

        /// <summary>
        /// Requests a verification code for the selected country code plus the phone number.
        /// </summary>
        private void RegisterExecute()
        {
            log.Info("===register===: mRegisterCellphone: " + mRegisterCellphone);
            // Only a non-empty, all-digit cellphone proceeds; anything else sends nothing and
            // gives no feedback here.
            if (Regex.IsMatch(mRegisterCellphone, "^[0-9]\\d*$") && mRegisterCellphone.Length > 0)
            {
                // Built as code, "-", phone; assigning RegisterAccount also rebuilds the
                // verification hint.
                RegisterAccount = mSelectedCountryCode.Code + "-" + mRegisterCellphone;
                // The second argument is false in reset mode and true for registration.
                if(IsForgotStat)
                    NemoServiceFactory.getNemoService().restVerficationCode(mRegisterAccount, false);
                else
                    NemoServiceFactory.getNemoService().restVerficationCode(mRegisterAccount, true);
            }
        }

        private bool CanRegister()
        {
            return true;
        }

        public ICommand Register
        {
            get
            {
                return new RelayCommand(RegisterExecute, CanRegister);
            }
        }

        /// <summary>
        /// Sends the entered code for the current flow. In reset mode the code must be non-empty
        /// and the new password 6 to 16 characters long. In registration mode only a non-empty code
        /// is needed. Any other input returns without a request.
        /// </summary>
        private void VerityCodeExecute()
        {
            log.Info("===VerityCodeExecute===: verficationCode:" + mRegisterVerificationCode);
            if (IsForgotStat)
            {
                if ((mRegisterVerificationCode.Length > 0 && mForgotPassword.Length >= 6)
                && mForgotPassword.Length <= 16)
                {
                }
                else
                {
                    return;
                }
            }
            else
            {
                if (mRegisterVerificationCode.Length > 0)
                {
                }
                else
                {
                    return;
                }
            }

            if (IsForgotStat)
            {

                // The first argument is passed as an empty string; the account comes from
                // RegisterExecute.
                NemoServiceFactory.getNemoService().restModifyPassword("", mForgotPassword, mRegisterAccount, mRegisterVerificationCode);
            }
            else
            {
                NemoServiceFactory.getNemoService().restVerifyVerficationCode(mRegisterAccount, mRegisterVerificationCode);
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
        /// <summary>
        /// Sends the registration fields together with the verified code; RegisterAccount must
        /// already hold the account built by RegisterExecute.
        /// </summary>
        public void RegisterAccountFuc(){
             NemoServiceFactory.getNemoService().restRegisterAccountCode(mRegisterAccount,
                mRegisterName,
                mRegisterPassword,
                mRegisterEmail,
                mRegisterVerificationCode);
        }
        
        private void RegisterUserInfoExecute()
        {
            log.Info("===RegisterUserInfoExecute===: mRegisterName: " + mRegisterName + ", Email:" + mRegisterEmail);
            // True when the name contains any of ; : , = - ( ) @ # * \ ] [ } { or a carriage
            // return, newline or tab.
            bool isMatch = Regex.IsMatch(mRegisterName, @"[\;\:\,\=\-\(\)\@\#*\\\r\n\t\]\[\}\{]+");
            // A name, password and email are required and the name must not match the character
            // set above; otherwise nothing is sent.
            if (mRegisterName.Length > 0 && mRegisterPassword.Length > 0 && mRegisterEmail.Length > 0 && !isMatch)
            {
                // Encoding.Default is the system's current code page on .NET Framework, so the
                // Base64 text sent depends on machine settings for non-ASCII email addresses.
                byte[] bytes = Encoding.Default.GetBytes(mRegisterEmail);
                NemoServiceFactory.getNemoService().restCheckRegisterFormat(0, Convert.ToBase64String(bytes));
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
        public void RegisterInfoClear()
        {
            // The hint is cleared after the account because the RegisterAccount setter rebuilds
            // the hint whenever the account changes.
            RegisterAccount = string.Empty;
            RegisterCellphone = string.Empty;
            RegisterName = string.Empty;
            RegisterPassword = string.Empty;
            RegisterEmailInfo = string.Empty;
            RegisterVerificationCode = string.Empty;
            RegisterVerificationCodeHint = string.Empty;
            ForgotPassword = string.Empty;
        }
    }
}
