/*
 * Each refresh builds three new collections and assigns them to the view model, so the tables are
 * replaced whole rather than edited in place. The content and participant rows come from the
 * layout info AppUIState holds. The network rows come from NetTestData's last test result, with
 * one row for each receive or send detail.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;
using NemoClient.ViewModel;
using WinXYSDK;

namespace NemoClient.View.CallWindows
{
    /// <summary>
    /// CallStatisticWindow.xaml 的交互逻辑
    /// The statistics tables of the call, read again every second while the window is shown: the
    /// streams of the current layout (content and participants) and the result of the last network
    /// test.
    /// </summary>
    public partial class CallStatisticWindow : Window
    {
        private CallStatisticViewModel mStatistics = new CallStatisticViewModel();
        private DispatcherTimer mTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };

        public CallStatisticWindow()
        {
            InitializeComponent();
            DataContext = mStatistics;
            mTimer.Tick += (s, e) => UpdateStatistics();
            // The timer runs only while the window is visible, so a hidden window stops polling
            // and showing it again resumes the ticks.
            IsVisibleChanged += (s, e) => mTimer.IsEnabled = IsVisible;
            // The tables are filled once here, since the first tick comes only a second after the
            // window opens.
            UpdateStatistics();
        }

        private void UpdateStatistics()
        {
            ObservableCollection<CallStatictisLineItems> content = new ObservableCollection<CallStatictisLineItems>();
            ObservableCollection<CallStatictisLineItems> participants = new ObservableCollection<CallStatictisLineItems>();
            LayoutChangedInfoManaged layout = AppUIState.getIntance().LayoutInfo;
            // With no layout info yet, both stream tables come out empty.
            if (layout != null && layout.layoutInfos != null)
            {
                foreach (SDKLayoutInfoManaged info in layout.layoutInfos)
                {
                    // Remote names arrive Base64-encoded, and each stream goes to the content
                    // table or the participant table by its isContent flag.
                    CallStatictisLineItems line = new CallStatictisLineItems { Name = UICommons.Base.Utils.DecodeBase64String(info.remoteName), Value = info.layoutVideoState.ToString() };
                    (info.isContent ? content : participants).Add(line);
                }
            }
            ObservableCollection<CallStatictisLineItems> network = new ObservableCollection<CallStatictisLineItems>();
            BwTestResultManaged netTest = NetTestData.GetInstance().NetTestResult;
            // A missing test result, or a null detail array, gives no network rows; receive rows
            // come before send rows, each named by its localised resource text.
            AddNetworkLines(network, "statisticsRecv", netTest?.recvDetail);
            AddNetworkLines(network, "statisticsSend", netTest?.sendDetail);
            mStatistics.ContentStatictis = content;
            mStatistics.ParticipantStatictis = participants;
            mStatistics.NetworkDetectStatictis = network;
        }

        private void AddNetworkLines(ObservableCollection<CallStatictisLineItems> lines, string nameKey, BwTestDetailManaged[] details)
        {
            foreach (BwTestDetailManaged detail in details ?? new BwTestDetailManaged[0])
            {
                lines.Add(new CallStatictisLineItems
                {
                    Name = (string)FindResource(nameKey),
                    Value = string.Format("{0} kbps, rtt {1} ms, jitter {2} ms, lost {3}%", detail.bandwidth, detail.rtt, detail.jitter, detail.lostRate)
                });
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Stopping the timer keeps further ticks from rebuilding the tables of a closed
            // window.
            mTimer.Stop();
            AppUIState.getIntance().CloseCallStatisticWindow();
        }
    }
}
