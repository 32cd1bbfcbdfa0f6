using System;
using System.Windows;
using System.Windows.Input;
using NemoClient.View.Utils;

namespace NemoClient.View
{
    /// <summary>
    /// HostLiveWindow.xaml 的交互逻辑
    /// The server's host-live page, opened by AppUIState.OpenHostLiveWindow, which hides the main
    /// window meanwhile. Like the in-call live page (liveInfoUrl with LiveInfoQuery), its address
    /// is Html5Urls.hostLiveUrl formatted with HostLiveQuery, plus the locale.
    /// </summary>
    public partial class HostLiveWindow : Window
    {
        public HostLiveWindow()
        {
            InitializeComponent();
            AppUIState state = AppUIState.getIntance();
            if (!string.IsNullOrEmpty(state.Html5Urls.hostLiveUrl))
            {
                web.Source = new Uri(string.Format(state.Html5Urls.hostLiveUrl, state.HostLiveQuery) + "&locale=" + AppUtils.sH5Locale);
            }
        }

        /// <summary>
        /// Releases the page before AppUIState closes the window.
        /// </summary>
        public void CloseHostLiveWeb()
        {
            web.Dispose();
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
            Close();
        }

        /// <summary>
        /// Also reached by Alt+F4 and by the kick-out's CloseHostLiveWindow; CloseHostLiveWindow
        /// drops it. The main window that OpenHostLiveWindow hid comes back afterwards as from the
        /// tray icon, which shows the login window instead once a kick-out has closed it.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            AppUIState.getIntance().CloseHostLiveWindow();
            AppUIState.getIntance().ResponseDoubleClickIcon();
        }
    }
}
