using System;
using System.Windows;
using System.Windows.Input;

namespace NemoClient.View
{
    /// <summary>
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
    }
}
