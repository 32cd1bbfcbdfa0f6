using System;
using System.Windows;
using System.Windows.Input;
using NemoClient.ViewModel;

namespace NemoClient.View
{
    /// <summary>
    /// InviteCallWindow.xaml 的交互逻辑
    /// The meeting's invitation details: DataManager.SharedConfInfo, which onRestShareConferenceInfo
    /// fills before AppUIState.OpenInviteCallWindow shows this window over the call window.
    /// </summary>
    public partial class InviteCallWindow : Window
    {
        public InviteCallWindow()
        {
            InitializeComponent();
            DataContext = DataManager.GetInstance().SharedConfInfo;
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
        /// Also reached when it closes with its owner, the call window; CloseInviteCallWindow drops it.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            AppUIState.getIntance().CloseInviteCallWindow();
        }
    }
}
