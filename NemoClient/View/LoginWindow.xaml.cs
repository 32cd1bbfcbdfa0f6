using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NemoClient.Locator;
using NemoClient.View.Utils;
using NemoClient.ViewModel;
using NemoFramework.Module.RestAPI;
using NemoFramework.Service;
using UICommons.Model;

namespace NemoClient.View
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// Its DataContext is the LoginViewModel that ViewModelLocator.LoginVM returns, so AppUIState
    /// and the settings page reach the same object.
    /// </summary>
    public partial class LoginWindow : Window
    {
        private LoginViewModel mViewModel = ViewModelLocator.Instance.LoginVM;

        public LoginWindow()
        {
            InitializeComponent();
            DataContext = mViewModel;
            // The password box cannot bind; it follows the view model when a stored account fills
            // or clears the password.
            pbPassword.Password = mViewModel.Password;
            mViewModel.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "Password" && pbPassword.Password != mViewModel.Password)
                {
                    pbPassword.Password = mViewModel.Password;
                }
            };
        }

        /// <summary>
        /// Called by AppUIState.init() and after the settings page saved a server address.
        /// </summary>
        public void InitLoginWindow()
        {
            mViewModel.PrivateServerAddress = NemoServiceFactory.getNemoService().dbGetServerAddress().mServerAddress;
            HideLoading();
        }

        public void onLoginResult()
        {
            HideLoading();
        }

        public void HideLoading()
        {
            loadingHint.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// A link handed over while nobody is logged in: a "code=" in it is the meeting to join as
        /// a guest.
        /// </summary>
        public void AnonymousCallNotify()
        {
            string code = StringHandle.AnalysisCommon(AppUIState.getIntance().mAnonFulllStr, "code=");
            if (code != string.Empty)
            {
                mViewModel.AnonymousNumber = code;
            }
            AnonymousJoin();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            JoinFromLink();
        }

        /// <summary>
        /// A link given at start (App.OnStartup, SchemeCall) or handed over later by a second
        /// launch (AppNamedPipes) leaves the guest join to this window.
        /// </summary>
        public void JoinFromLink()
        {
            AppUIState state = AppUIState.getIntance();
            if (state.StraightJoinAnonMeeting || (state.mAnonymousLogin && state.mAnonFulllStr.Length > 0))
            {
                state.StraightJoinAnonMeeting = false;
                AnonymousCallNotify();
            }
        }

        /// <summary>
        /// The guest login; on success AppUIState places the call to mAnonCodeStr once the server
        /// connection is up (onAccessServerConnChanged_priv).
        /// </summary>
        private void AnonymousJoin()
        {
            if (string.IsNullOrWhiteSpace(mViewModel.AnonymousNumber))
            {
                return;
            }
            AppUIState state = AppUIState.getIntance();
            state.mAnonymousLogin = true;
            state.mAnonymousCall = true;
            state.mAnonCodeStr = mViewModel.AnonymousNumber.Trim();
            loadingHint.Visibility = Visibility.Visible;
            NemoServiceFactory.getNemoService().restAnonymousLogin(mViewModel.AnonymousName);
        }

        private void AnonymousJoin_Click(object sender, RoutedEventArgs e)
        {
            AnonymousJoin();
        }

        #region register and forgot password
        // Results of the requests the register window (modal over this one) sends through the
        // view model; each success runs the view model's next step.
        public void onRestGetVerificationCodeResult(RestAPIResults result)
        {
            if (result == RestAPIResults.OK)
            {
                mViewModel.StartResendTimer();
            }
            OpenedWindow<RegisterWindow>()?.ShowResult(result == RestAPIResults.OK, 2, "DefaultErrorTip");
        }

        public void onRestVerifyVerificationCodeResult(RestAPIResults result)
        {
            OpenedWindow<RegisterWindow>()?.ShowResult(result == RestAPIResults.OK, 3, "LOGIN_VALID_CODE_ERROR");
        }

        public void onRestCheckRegisterFormatResult(RestAPIResults result)
        {
            if (result == RestAPIResults.OK)
            {
                mViewModel.RegisterAccountFuc();
            }
            else
            {
                OpenedWindow<RegisterWindow>()?.ShowResult(false, 3, "TBEmailInputErrorHint");
            }
        }

        public void onRestRegisterResult(RestAPIResults result)
        {
            if (result == RestAPIResults.OK)
            {
                AppUIState.getIntance().CloseRegisterWindow();
                mViewModel.LoginByRegister();
            }
            else
            {
                OpenedWindow<RegisterWindow>()?.ShowResult(false, 3, "DefaultErrorTip");
            }
        }

        /// <summary>
        /// A forgot-password reset logs in with the new password; any other password change
        /// belongs to the change-password window.
        /// </summary>
        public void onRestChangedPasswordResult(RestAPIResults result)
        {
            RegisterWindow window = OpenedWindow<RegisterWindow>();
            if (window == null || !mViewModel.IsForgotStat)
            {
                OpenedWindow<ChangePasswordWindow>()?.onRestChangedPasswordResult(result);
            }
            else if (result == RestAPIResults.OK)
            {
                AppUIState.getIntance().CloseRegisterWindow();
                mViewModel.LoginByRegister(mViewModel.ForgotPassword);
            }
            else
            {
                window.ShowResult(false, 2, "LOGIN_VALID_CODE_ERROR");
            }
        }

        private static T OpenedWindow<T>() where T : Window
        {
            return Application.Current.Windows.OfType<T>().FirstOrDefault();
        }

        private void SignUp_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().OpenRegisterWindow(false);
        }

        private void ForgotPassword_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().OpenRegisterWindow(true);
        }
        #endregion

        #region stored accounts
        private void cbAccount_DropDownClosed(object sender, System.EventArgs e)
        {
            mViewModel.onDropClosed();
        }

        /// <summary>
        /// A typed account that is in the history brings its stored settings and password.
        /// </summary>
        private void cbAccount_LostFocus(object sender, RoutedEventArgs e)
        {
            mViewModel.UpdateCurrentUsersInfo(mViewModel.UserName);
        }

        private void DeleteHistory_Click(object sender, RoutedEventArgs e)
        {
            mViewModel.DeleteHistory(mViewModel.UsersInfo.IndexOf((UserLoginInfo)((Button)sender).DataContext));
        }
        #endregion

        private void pbPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            mViewModel.Password = pbPassword.Password;
        }

        private void Proxy_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().OpenProxySetWindow();
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// AppUIState keeps this window for the whole run, so closing only hides it; the tray
        /// icon brings it back.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        /// <summary>
        /// Alt+F4 hides it as the close button does. While the application shuts down, WPF
        /// ignores the cancel and the window closes.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }
    }
}
