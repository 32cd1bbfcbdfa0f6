using System;
using System.Windows;
using System.Windows.Input;
using NemoClient.ViewModel;

namespace NemoClient.View
{
    /// <summary>
    /// IncomingCallWindow.xaml 的交互逻辑
    /// The incoming-call notice shown by AppUIState.OpenIncomingCallWindow while a call is active
    /// or the main window is away. Name and image are DataManager's IncomingDeviceName and
    /// IncomingDeviceImage; answer and reject are its AnswerIncomingCall and DropIncomingCall.
    /// </summary>
    public partial class IncomingCallWindow : Window
    {
        public IncomingCallWindow()
        {
            InitializeComponent();
            DataContext = DataManager.GetInstance();
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Click runs before the button's command, so the notice is closed before the call is
        /// answered or rejected; nothing else closes it after an answer.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().CloseIncomingCallWindow();
        }

        /// <summary>
        /// Also reached by Alt+F4; CloseIncomingCallWindow drops it, so the next invitation is
        /// shown rather than rejected as unhandled.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            AppUIState.getIntance().CloseIncomingCallWindow();
        }
    }
}
