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
    }
}
