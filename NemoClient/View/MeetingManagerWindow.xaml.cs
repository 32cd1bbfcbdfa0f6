using System;
using System.Windows;
using System.Windows.Input;
using NemoClient.View.Utils;

namespace NemoClient.View
{
    /// <summary>
    /// MeetingManagerWindow.xaml 的交互逻辑
    /// The server's meeting-control page for the room that SetMeetingRoomNumber and
    /// SetMeetingMgrDisplayName chose, opened by AppUIState.OpenMeetingMgrWindow from the call
    /// window or from a meeting-manager dial.
    /// </summary>
    public partial class MeetingManagerWindow : Window
    {
        public MeetingManagerWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The page address is Html5Urls.meetingControlUrl, a format that takes the meeting number
        /// as {0}, live control as {1} and hosting one's own meeting as {2}; the locale is appended
        /// as for the live page. No address from the server leaves the page empty.
        /// </summary>
        public void OpenMeetingMgrWebBrowser(bool isLiveControl, bool isHostMyMeeting)
        {
            AppUIState state = AppUIState.getIntance();
            tbTitle.Text = state.MeetingRoomDisplayName;
            string format = state.Html5Urls.meetingControlUrl;
            if (!string.IsNullOrEmpty(format))
            {
                web.Source = new Uri(string.Format(format, state.MeetingRoomNumber, isLiveControl, isHostMyMeeting) + "&locale=" + AppUtils.sH5Locale);
            }
        }

        /// <summary>
        /// Releases the page before AppUIState closes the window.
        /// </summary>
        public void CloseMeettingMgrWeb()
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
            AppUIState.getIntance().CloseMeetingManagerWindow();
        }

        /// <summary>
        /// Also reached by Alt+F4; CloseMeetingManagerWindow drops it.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            AppUIState.getIntance().CloseMeetingManagerWindow();
        }
    }
}
