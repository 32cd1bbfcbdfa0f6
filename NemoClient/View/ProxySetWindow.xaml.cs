/*
 * Edits the stored proxy settings. The constructor copies AppUIState.ProxyInfo into the HTTP and
 * UDP fields and puts the SOCKS5 values into the shared DataManager, which is also the binding
 * context. Yes_Click writes the fields back, turning a blank or non-numeric port into 0 and
 * keeping the user name and password only while SOCKS5 authentication is on. It then saves the
 * settings as JSON and checks the proxy configuration again. Every close, by button or by the
 * window's own close, goes through Quit.
 */
using NemoClient.View.SmallWindow;
using NemoClient.View.Utils;
using NemoClient.ViewModel;
using NemoFramework.Service;
using NemoFramework.Utils.Common;
using System;
using System.ComponentModel;
using System.Windows;

namespace NemoClient.View
{
    /// <summary>
    /// ProxySetWindow.xaml 的交互逻辑
    /// HTTP, UDP media and SOCKS5 proxy settings. The SOCKS5 fields are DataManager's, whose test
    /// command reports back through BeginLoading, TestSuccess, OpenTestFeedbackWindow and
    /// EndLoading. Saving stores the proxy, applies it and raises YesClicked.
    /// </summary>
    public partial class ProxySetWindow : Window
    {
        public delegate void delYesClicked();
        public event delYesClicked YesClicked;
        /// <summary>
        /// Set just before AppUIState closes the window, so Window_Closing lets that close through.
        /// </summary>
        private bool mClosedByState = false;

        public ProxySetWindow()
        {
            InitializeComponent();
            var info = AppUIState.getIntance().ProxyInfo;
            HttpCheck.IsChecked = info.type == 1;
            HttpHostTB.Text = info.host;
            // A port of 0 or less shows as an empty box rather than as 0.
            HttpPortTB.Text = info.port > 0 ? info.port.ToString() : "";
            UdpCheck.IsChecked = info.udpType == 1;
            UdpHostTB.Text = info.udpHost;
            UdpPortTB.Text = info.udpPort > 0 ? info.udpPort.ToString() : "";
            Socks5Check.IsChecked = info.socks5Type == 1;
            DataManager dm = DataManager.GetInstance();
            dm.Socks5Host = info.socks5Host;
            dm.Socks5Port = info.socks5Port > 0 ? info.socks5Port.ToString() : "";
            // Authentication counts as on exactly when a user name is stored.
            dm.Socks5AuthConnec = !string.IsNullOrEmpty(info.username);
            dm.Socks5Username = info.username;
            dm.Socks5Password = info.password;
            // A PasswordBox cannot be bound, so its text is set here and copied back in
            // Socks5PasswordPB_PasswordChanged.
            Socks5PasswordPB.Password = info.password ?? "";
            DataContext = dm;
        }

        public void BeginLoading()
        {
            TestBtn.Visibility = Visibility.Hidden;
            TestStateTB.Text = (string)FindResource("proxyTesting");
        }

        public void EndLoading()
        {
            TestBtn.Visibility = Visibility.Visible;
            TestStateTB.Text = string.Empty;
        }

        public void TestSuccess()
        {
            TestStateTB.Text = (string)FindResource("proxySettingSuccces");
        }

        public void OpenTestFeedbackWindow(string msg)
        {
            EndLoading();
            NotifyWindow feedback = new NotifyWindow((string)FindResource("proxyTest"), msg);
            // A test that ends after the window closed reaches a new one that was never shown and
            // cannot own the feedback.
            if (IsVisible)
                feedback.Owner = this;
            feedback.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            feedback.ShowDialog();
        }

        private void Socks5PasswordPB_PasswordChanged(object sender, RoutedEventArgs e)
        {
            DataManager.GetInstance().Socks5Password = Socks5PasswordPB.Password;
        }

        private void Yes_Click(object sender, RoutedEventArgs e)
        {
            var info = AppUIState.getIntance().ProxyInfo;
            DataManager dm = DataManager.GetInstance();
            int port;
            info.type = HttpCheck.IsChecked == true ? 1 : 0;
            info.host = HttpHostTB.Text.Trim();
            // For example, an HTTP port box holding "abc" or nothing stores 0.
            info.port = int.TryParse(HttpPortTB.Text, out port) ? port : 0;
            info.udpType = UdpCheck.IsChecked == true ? 1 : 0;
            info.udpHost = UdpHostTB.Text.Trim();
            info.udpPort = int.TryParse(UdpPortTB.Text, out port) ? port : 0;
            info.socks5Type = Socks5Check.IsChecked == true ? 1 : 0;
            info.socks5Host = dm.Socks5Host == null ? "" : dm.Socks5Host.Trim();
            info.socks5Port = int.TryParse(dm.Socks5Port, out port) ? port : 0;
            // With authentication off, empty credentials are saved even if the fields still hold
            // text.
            info.username = dm.Socks5AuthConnec ? dm.Socks5Username : "";
            info.password = dm.Socks5AuthConnec ? dm.Socks5Password : "";
            NemoServiceFactory.getNemoService().dbUpdateProxyInfo(JsonUtil.toJson(info));
            if (info.type != 1)
                AppUtils.ClearWebbrowserProxy();
            AppUIState.getIntance().CheckProxyConfig();
            // Quit runs before YesClicked, so handlers find the window already closed.
            Quit();
            if (YesClicked != null)
                YesClicked();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Quit();
        }

        /// <summary>
        /// Every close goes through CloseProxySetWindow, so AppUIState drops this window and its
        /// getter makes a fresh one next time.
        /// </summary>
        private void Quit()
        {
            mClosedByState = true;
            AppUIState.getIntance().CloseProxySetWindow();
            // Restores the main window's normal shadow on every exit.
            AppUIState.getIntance().SetMainWindowShadow(1);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!mClosedByState)
            {
                // A close from the title bar or Alt+F4 is cancelled, and Quit is posted to run
                // after this handler returns. Quit sets mClosedByState, so the close it triggers
                // passes.
                e.Cancel = true;
                Dispatcher.BeginInvoke(new Action(Quit));
            }
        }
    }
}
