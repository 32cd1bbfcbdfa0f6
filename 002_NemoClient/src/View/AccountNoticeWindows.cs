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

        protected static string Res(string key)
        {
            return (string)Application.Current.FindResource(key);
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
        public UserPasswordErrorWindow() : base(Res("userPasswordErrorHint")) { }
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

    public class PasswordExpireWindow : AccountNoticeWindow
    {
        public PasswordExpireWindow() : base(Res("passwordExpiredHint")) { }
    }

    public class PasswordExpiredCountDownWindow : AccountNoticeWindow
    {
        public PasswordExpiredCountDownWindow()
            : base(string.Format(Res("passwordExpireCountDownHint"), DataManager.GetInstance().PasswordExpiredDays)) { }
    }

    public class KickoutDialog : AccountNoticeWindow
    {
        public KickoutDialog() : base(Res("kickoutHint")) { }
    }

    public class LocalTimeErrorWindow : AccountNoticeWindow
    {
        public LocalTimeErrorWindow() : base(Res("localTimeErrorHint"), true) { }
    }

    public class EnterpriseGuideWindow : AccountNoticeWindow
    {
        public EnterpriseGuideWindow() : base(Res("enterpriseGuideHint"), true) { }
    }

    /// <summary>
    /// Opened after the server accepted the address to bind: the verification mail is on its way.
    /// </summary>
    public class EmailVerifyWindow : AccountNoticeWindow
    {
        public EmailVerifyWindow(bool isModify)
            : base(Res(isModify ? "emailModifySentHint" : "emailVerifySentHint") + " " + AppUIState.getIntance().UserProfile.email, true) { }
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
