using System;
using System.Windows;
using NemoFramework.Module.RestAPI;

namespace NemoClient.View.CallWindows
{
    /// <summary>
    /// RegistrationWindow.xaml 的交互逻辑
    /// The sign-in page of a meeting vote, and its result.
    /// </summary>
    public partial class RegistrationWindow : Window
    {
        public RegistrationWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the page of the vote; a stopped vote shows its page too.
        /// </summary>
        public void SetVo(ConfMgmtVoteSignature vo)
        {
            webBrowser.Visibility = Visibility.Visible;
            tbSignInSuccess.Visibility = Visibility.Collapsed;
            if (!string.IsNullOrEmpty(vo.url))
            {
                webBrowser.Navigate(vo.url);
            }
        }

        /// <summary>
        /// The sign-in went through: the page gives way to the success text.
        /// </summary>
        public void CallBackForVoteSuccess(SignResponse rlt)
        {
            webBrowser.Visibility = Visibility.Collapsed;
            tbSignInSuccess.Visibility = Visibility.Visible;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            AppUIState.getIntance().CloseRegistrationWindow();
        }
    }
}
