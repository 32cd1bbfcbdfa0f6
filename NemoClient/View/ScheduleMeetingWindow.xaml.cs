using System;
using System.Windows;
using System.Windows.Input;
using NemoClient.View.Utils;

namespace NemoClient.View
{
    /// <summary>
    /// ScheduleMeetingWindow.xaml 的交互逻辑
    /// The server's schedule-meeting page (Html5Urls.scheduleMeetingUrl plus the locale), shown by
    /// AppUIState.OpenScheduleMeetingWindow over the dimmed main window.
    /// </summary>
    public partial class ScheduleMeetingWindow : Window
    {
        public ScheduleMeetingWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Called by OpenScheduleMeetingWindow before each show.
        /// </summary>
        public void Init()
        {
            string url = AppUIState.getIntance().Html5Urls.scheduleMeetingUrl;
            if (!string.IsNullOrEmpty(url))
            {
                web.Source = new Uri(url + "&locale=" + AppUtils.sH5Locale);
            }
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
        /// Also reached when it closes with its owner, the main window; CloseScheduleMeetingWindow
        /// drops it and lifts the main window's dim.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            AppUIState.getIntance().CloseScheduleMeetingWindow();
        }
    }
}
