using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace NemoClient.View.CallWindows
{
    /// <summary>
    /// QuizWindow.xaml 的交互逻辑
    /// The page of a quiz, opened from the quiz tip.
    /// </summary>
    public partial class QuizWindow : Window
    {
        private const int INTERNET_OPTION_END_BROWSER_SESSION = 42;

        [DllImport("wininet.dll", SetLastError = true)]
        private static extern bool InternetSetOption(IntPtr hInternet, int dwOption, IntPtr lpBuffer, int dwBufferLength);

        public QuizWindow()
        {
            InitializeComponent();
        }

        public void ShowUrl(string url)
        {
            if (!string.IsNullOrEmpty(url))
            {
                webBrowser.Navigate(url);
            }
        }

        /// <summary>
        /// Ends the browser session, so the next quiz page starts without this one's cookies and
        /// session cache.
        /// </summary>
        public void CleanWebCache()
        {
            InternetSetOption(IntPtr.Zero, INTERNET_OPTION_END_BROWSER_SESSION, IntPtr.Zero, 0);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            AppUIState.getIntance().CloseQuizWindow();
        }
    }
}
