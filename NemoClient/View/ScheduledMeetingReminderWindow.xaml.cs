using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NemoClient.View
{
    /// <summary>
    /// ScheduledMeetingReminderWindow.xaml 的交互逻辑
    /// The reminder for a scheduled meeting's ring event. AppUIState.OpenScheduledMeetingReminderWindow
    /// makes one, keeps it in mScheduledMeetingReminderWindow and shows it again on the next ring:
    /// centred and modal over the main window, or at the bottom right when that window is away.
    /// </summary>
    public partial class ScheduledMeetingReminderWindow : Window
    {
        private bool mIsBottomRight = false;

        public ScheduledMeetingReminderWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Places the window for the next show. The place is applied again on Loaded, since the
        /// opener sets CenterOwner after the first Reset.
        /// </summary>
        public void Reset(bool isBottomRight)
        {
            mIsBottomRight = isBottomRight;
            Place();
        }

        public void NotifyToClickDetailButton()
        {
            btnDetail.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        private void Place()
        {
            Rect area = SystemParameters.WorkArea;
            Left = mIsBottomRight ? area.Right - Width : area.Left + (area.Width - Width) / 2;
            Top = mIsBottomRight ? area.Bottom - Height : area.Top + (area.Height - Height) / 2;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Place();
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Hidden, not closed, so the opener can show it again; hiding also ends the modal
        /// ShowDialog. The centred form had dimmed the main window.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Hide();
            if (!mIsBottomRight)
            {
                AppUIState.getIntance().SetMainWindowShadow(1);
            }
        }

        /// <summary>
        /// Brings up the main window, where the user's meetings are.
        /// </summary>
        private void btnDetail_Click(object sender, RoutedEventArgs e)
        {
            btnClose_Click(sender, e);
            AppUIState.getIntance().OpenMainControlWindow();
        }

        /// <summary>
        /// It closes with its owner, the main window, at logout; the next ring then makes a new one.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            AppUIState.getIntance().mScheduledMeetingReminderWindow = null;
        }
    }
}
