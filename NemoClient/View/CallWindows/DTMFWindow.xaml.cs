using System;
using System.Windows;
using System.Windows.Controls;
using NemoFramework.Service;

namespace NemoClient.View.CallWindows
{
    /// <summary>
    /// DTMFWindow.xaml 的交互逻辑
    /// A keypad that sends each key pressed as a DTMF tone in the call.
    /// </summary>
    public partial class DTMFWindow : Window
    {
        public DTMFWindow()
        {
            InitializeComponent();
        }

        private void Key_Click(object sender, RoutedEventArgs e)
        {
            string key = (string)((Button)e.OriginalSource).Content;
            tbKeys.AppendText(key);
            NemoServiceFactory.getNemoService().sendDTMF(AppUIState.getIntance().CallIndex, key);
        }

        /// <summary>
        /// The keypad opened from the sharing toolbar disabled the call window.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            AppUIState.getIntance().SetCallWindowEnableStatus(true);
            AppUIState.getIntance().CloseDTMFWindow();
        }
    }
}
