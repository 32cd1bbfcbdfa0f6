/*
 * Runs a bandwidth test and shows its outcome. Start_Click clears an earlier failure, starts the
 * test and a half-second timer, and Timer_Tick polls the shared NetTestData until it holds a
 * result or an error. It then shows the last upload and download measurement and enables Start
 * again. Closing while the timer still runs stops the test, and every close restores the main
 * window's shadow.
 */
using NemoClient.ViewModel;
using System;
using System.Windows;
using System.Windows.Threading;
using WinXYSDK;

namespace NemoClient.View
{
    /// <summary>
    /// NetTestWindow.xaml 的交互逻辑
    /// Bandwidth test against the current route. AppUIState.NetTestStart runs it and the SDK
    /// callbacks store the outcome in NetTestData, whose values raise no change events, so the
    /// window reads them on a timer.
    /// </summary>
    public partial class NetTestWindow : Window
    {
        /// <summary>
        /// Runs only between Start_Click and the tick that finds an outcome, so IsEnabled tells
        /// Window_Closed whether a test is still in progress.
        /// </summary>
        private DispatcherTimer mTimer = new DispatcherTimer() { Interval = TimeSpan.FromMilliseconds(500) };

        public NetTestWindow()
        {
            InitializeComponent();
            RouteTB.Text = NetTestData.GetInstance().CurrentServerRoute;
            mTimer.Tick += Timer_Tick;
        }

        private void Start_Click(object sender, RoutedEventArgs e)
        {
            StartBtn.IsEnabled = false;
            StateTB.Text = (string)FindResource("netTestRunning");
            UploadTB.Text = DownloadTB.Text = string.Empty;
            // Clears an earlier failure so the first tick does not stop on it at once.
            NetTestData.GetInstance().NetTestException = null;
            AppUIState.getIntance().NetTestStart();
            mTimer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            NetTestData data = NetTestData.GetInstance();
            // When both a result and an exception are set, the result wins.
            if (data.NetTestResult != null)
            {
                StateTB.Text = (string)FindResource("netTestDone");
                UploadTB.Text = FormatDetail("netTestUpload", data.NetTestResult.sendDetail);
                DownloadTB.Text = FormatDetail("netTestDownload", data.NetTestResult.recvDetail);
            }
            else if (data.NetTestException != null)
            {
                StateTB.Text = (string)FindResource("netTestFailed");
            }
            else
            {
                // No outcome yet, so the timer keeps running and Start stays disabled.
                return;
            }
            mTimer.Stop();
            StartBtn.IsEnabled = true;
        }

        /// <summary>
        /// The last detail holds the final measurement of that direction.
        /// </summary>
        private string FormatDetail(string labelKey, BwTestDetailManaged[] details)
        {
            // A direction with no measurements leaves its line empty instead of showing a label
            // alone.
            if (details == null || details.Length == 0)
                return string.Empty;
            BwTestDetailManaged d = details[details.Length - 1];
            return (string)FindResource(labelKey) + string.Format((string)FindResource("netTestDetail"), d.bandwidth, d.lostRate, d.jitter, d.rtt);
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // A running timer means no outcome has arrived yet, so the test itself is stopped too.
            if (mTimer.IsEnabled)
            {
                mTimer.Stop();
                AppUIState.getIntance().NetTestStop();
            }
            AppUIState.getIntance().SetMainWindowShadow(1);
        }
    }
}
