using System;
using System.Windows;
using NemoClient.Locator;
using NemoClient.ViewModel;
using NemoFramework.Module.RestAPI;
using NemoFramework.Service;

namespace NemoClient.View
{
    /// <summary>
    /// ChangePasswordWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ChangePasswordWindow : Window
    {
        public ChangePasswordWindow()
        {
            InitializeComponent();
            DataContext = DataManager.GetInstance();
        }

        /// <summary>
        /// The new password follows the reset rule (6 to 16 characters) and must be typed twice
        /// alike; the request carries the current password and no verification code. Opened from
        /// the login side (an expired password), it is for the account typed in the login window.
        /// </summary>
        private void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
            DataManager dm = DataManager.GetInstance();
            dm.CurrentPassword = pbCurrent.Password;
            dm.NewPassword = pbNew.Password;
            dm.NewPasswordEnsure = pbEnsure.Password;
            if (dm.NewPassword.Length < 6 || dm.NewPassword.Length > 16)
            {
                errorHint.Text = dm.PasswordFormatErrorHint;
            }
            else if (!dm.NewPassword.Equals(dm.NewPasswordEnsure))
            {
                errorHint.Text = (string)FindResource("passwordNotSameHint");
            }
            else
            {
                errorHint.Text = string.Empty;
                string account = AppUIState.getIntance().mIsMainwindowOpen ? AppUIState.getIntance().LoginUserInfo.Name : ViewModelLocator.Instance.LoginVM.UserName;
                NemoServiceFactory.getNemoService().restModifyPassword(dm.CurrentPassword, dm.NewPassword, account, string.Empty);
            }
        }

        /// <summary>
        /// Reached from onRestChangedPasswordResult of the login or main window.
        /// </summary>
        public void onRestChangedPasswordResult(RestAPIResults result)
        {
            if (result == RestAPIResults.OK)
            {
                this.Close();
            }
            else
            {
                errorHint.Text = (string)FindResource("modifyPasswordFailed");
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Opened from the main window, which OpenPasswordModifyWindow dimmed; from the login side
        /// nothing was dimmed.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (AppUIState.getIntance().mIsMainwindowOpen)
            {
                AppUIState.getIntance().SetMainWindowShadow(1);
            }
        }
    }
}
