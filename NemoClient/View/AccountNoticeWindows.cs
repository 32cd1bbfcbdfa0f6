using System;
using System.Windows;
using NemoClient.ViewModel;

namespace NemoClient.View
{
    /// <summary>
    /// The account notices: a NotifyWindow with the product name as title, centred on the
    /// screen unless the caller places it. Those opened over a dimmed main window restore it
    /// when they close.
    /// </summary>
    public class AccountNoticeWindow : SmallWindow.NotifyWindow
    {
        private bool mRestoreMainWindow;

        public AccountNoticeWindow(string content, bool restoreMainWindow = false)
            : base(DataManager.GetInstance().BusinessName, content)
        {
            mRestoreMainWindow = restoreMainWindow;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (mRestoreMainWindow)
            {
                AppUIState.getIntance().SetMainWindowShadow(1);
            }
        }
    }

    public class UserPasswordErrorWindow : AccountNoticeWindow
    {
        public UserPasswordErrorWindow() : base(AppUIState.getIntance().GetStringFromResource("userPasswordErrorHint")) { }
    }

    /// <summary>
    /// LoginViewModel.onLoginResult only creates it, so it shows itself.
    /// </summary>
    public class UserLoginErrorHintWindow : AccountNoticeWindow
    {
        public UserLoginErrorHintWindow(string message) : base(message)
        {
            Show();
        }
    }

    /// <summary>
    /// Shown by LoginViewModel.onLoginResult; its confirm opens the change-password window for the
    /// account typed in the login window.
    /// </summary>
    public class PasswordExpireWindow : AccountNoticeWindow
    {
        public PasswordExpireWindow() : base(AppUIState.getIntance().GetStringFromResource("passwordExpiredHint"))
        {
            btn_Confirm.Click += (sender, e) => AppUIState.getIntance().OpenPasswordModifyWindow(false);
        }
    }

    public class PasswordExpiredCountDownWindow : AccountNoticeWindow
    {
        public PasswordExpiredCountDownWindow()
            : base(string.Format(AppUIState.getIntance().GetStringFromResource("passwordExpireCountDownHint"), DataManager.GetInstance().PasswordExpiredDays)) { }
    }

    public class KickoutDialog : AccountNoticeWindow
    {
        public KickoutDialog() : base(AppUIState.getIntance().GetStringFromResource("kickoutHint")) { }
    }

    public class LocalTimeErrorWindow : AccountNoticeWindow
    {
        public LocalTimeErrorWindow() : base(AppUIState.getIntance().GetStringFromResource("localTimeErrorHint"), true) { }
    }

    public class EnterpriseGuideWindow : AccountNoticeWindow
    {
        public EnterpriseGuideWindow() : base(AppUIState.getIntance().GetStringFromResource("enterpriseGuideHint"), true) { }
    }

    /// <summary>
    /// Opened after the server accepted the address to bind: the verification mail is on its way.
    /// </summary>
    public class EmailVerifyWindow : AccountNoticeWindow
    {
        public EmailVerifyWindow(bool isModify)
            : base(AppUIState.getIntance().GetStringFromResource(isModify ? "emailModifySentHint" : "emailVerifySentHint") + " " + AppUIState.getIntance().UserProfile.email, true) { }
    }

    /// <summary>
    /// Asks before switching account. The settings page dims the main window to open it, so
    /// closing restores the main window first; a confirm then raises YesClicked.
    /// </summary>
    public class LogoutWindow : TipWindow
    {
        public delegate void delYesClicked();
        public event delYesClicked YesClicked;

        public LogoutWindow()
            : base(DataManager.GetInstance().BusinessName, (string)Application.Current.FindResource("switchAccountHint"))
        {
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            AppUIState.getIntance().SetMainWindowShadow(1);
            if (tipWindowResult == TipWindowResult.RET_CONFIRM && YesClicked != null)
            {
                YesClicked();
            }
        }
    }
}
