using System;
using System.Windows;
using System.Windows.Input;
using NemoClient.Locator;
using NemoClient.ViewModel;

namespace NemoClient.View
{
    /// <summary>
    /// RegisterWindow.xaml 的交互逻辑
    /// Sign-up and forgot password, driven by the LoginViewModel commands. The results come back
    /// to LoginWindow, which moves this window on through ShowResult.
    /// </summary>
    public partial class RegisterWindow : Window
    {
        private LoginViewModel mViewModel = ViewModelLocator.Instance.LoginVM;

        public RegisterWindow(bool isForgot)
        {
            InitializeComponent();
            DataContext = mViewModel;
            SetForgotStatus(isForgot);
        }

        /// <summary>
        /// Starts over at the mobile-number step, in sign-up or forgot-password mode.
        /// </summary>
        public void SetForgotStatus(bool isForgot)
        {
            mViewModel.IsForgotStat = isForgot;
            mViewModel.RegisterInfoClear();
            pbForgotPassword.Clear();
            pbRegisterPassword.Clear();
            title.Text = (string)FindResource(isForgot ? "forgotPassword" : "signUp");
            forgotPanel.Visibility = isForgot ? Visibility.Visible : Visibility.Collapsed;
            ShowResult(true, 1, null);
        }

        /// <summary>
        /// On success shows step 1 (number), 2 (code) or 3 (account details); otherwise the
        /// error text under the current step.
        /// </summary>
        public void ShowResult(bool isOk, int step, string errorKey)
        {
            if (isOk)
            {
                stepPhone.Visibility = step == 1 ? Visibility.Visible : Visibility.Collapsed;
                stepCode.Visibility = step == 2 ? Visibility.Visible : Visibility.Collapsed;
                stepInfo.Visibility = step == 3 ? Visibility.Visible : Visibility.Collapsed;
                errorHint.Text = string.Empty;
            }
            else
            {
                errorHint.Text = (string)FindResource(errorKey);
            }
        }

        private void pbForgotPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            mViewModel.ForgotPassword = pbForgotPassword.Password;
        }

        private void pbRegisterPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            mViewModel.RegisterPassword = pbRegisterPassword.Password;
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().CloseRegisterWindow();
        }

        /// <summary>
        /// Also reached by Alt+F4; CloseRegisterWindow drops it.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            AppUIState.getIntance().CloseRegisterWindow();
        }
    }
}
