using System;
using System.Windows;

namespace NemoClient.View
{
    /// <summary>
    /// ContentSendFailHintWindow.xaml 的交互逻辑
    /// Tells that the content could not be sent (dual stream SENDING_FAIL).
    /// </summary>
    public partial class ContentSendFailHintWindow : Window
    {
        public ContentSendFailHintWindow()
        {
            InitializeComponent();
        }

        private void btn_Confirm_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().CloseContentSendFailHintWindow();
        }

        /// <summary>
        /// Also reached by Alt+F4; CloseContentSendFailHintWindow drops it.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            AppUIState.getIntance().CloseContentSendFailHintWindow();
        }
    }
}
