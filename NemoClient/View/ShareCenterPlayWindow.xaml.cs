using System;
using System.Windows;
using System.Windows.Input;

namespace NemoClient.View
{
    /// <summary>
    /// ShareCenterPlayWindow.xaml 的交互逻辑
    /// Plays a share-centre item: the page at AppUIState.ShareCenterUrl, opened by
    /// AppUIState.OpenShareCenterPlayWindow.
    /// </summary>
    public partial class ShareCenterPlayWindow : Window
    {
        public ShareCenterPlayWindow()
        {
            InitializeComponent();
            string url = AppUIState.getIntance().ShareCenterUrl;
            if (url.Length != 0)
            {
                web.Source = new Uri(url);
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
            AppUIState.getIntance().CloseShareCenterPlayWindow();
        }

        /// <summary>
        /// Also reached by Alt+F4; CloseShareCenterPlayWindow drops it.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            AppUIState.getIntance().CloseShareCenterPlayWindow();
        }
    }
}
