using System.Windows;
using System.Windows.Input;
using NemoClient.ViewModel;

namespace NemoClient.View
{
    /// <summary>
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
    }
}
