/*
 * Hosts a window that shows shared call content, either as a live video element from the Nemo
 * service or as an image cell, and lets the user start or stop sharing, enter a meeting password
 * and open meeting management. The constructor links the window to its ContentOnlyViewModel,
 * prepares the elapsed-time timer and asks Windows to keep the system and display awake until
 * Window_Closed clears that request. Maximize and full screen go through SwitchWindowState, which
 * records bFullScreen; a window message hook reads that flag in WmGetMinMaxInfo to pick the
 * maximized size. Sharing state arrives from outside through EnableSharingStatus,
 * DisableSharingStatus and UpdateShareButtonState, while most user actions are forwarded to
 * ContentRecvVM or the AppUIState singleton.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using log4net ;

using NemoClient.Locator;
using NemoClient.ViewModel;
using NemoClient.ViewModel.Enums;

using NemoFramework.Service;

using UICommons.Base;

using WinXYSDK;

using NemoClient.View.Utils;
using System.Collections.ObjectModel;
using NemoFramework.Utils.Common;
using UICommons.CustomControl;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using MediaFileInfo = NemoClient.ViewModel.DataManager.MediaFileInfo;



namespace NemoClient.View
{
    /// <summary>
    /// ContentOnlyWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ContentOnlyWindow : Window
    {
        static private ILog log = LogManager.GetLogger(typeof(CallSessionWindow).Name);
        /// <summary>
        /// Created in the constructor and used only by the resize, cursor and drag mouse handlers
        /// near the end of the class.
        /// </summary>
        private WindowResizer resizer;

        /// <summary>
        /// One-second DispatcherTimer set up by InitTimer; it only starts when StartTimer is called
        /// and is stopped by StopTimer when the window closes.
        /// </summary>
        private DispatcherTimer titleShowTimer;
        /// <summary>
        /// Seconds shown so far in tbTimer; DateAndTimerEvent formats it and then increments it.
        /// </summary>
        private long titleCounter = 0;

        /// <summary>
        /// Set by SwitchWindowState and read by WmGetMinMaxInfo, so a maximize after it is true
        /// fills the whole monitor instead of the work area.
        /// </summary>
        private bool bFullScreen = false;

        /// <summary>
        /// Set true by DisableSharingStatus and false by EnableSharingStatus; root_StateChanged
        /// checks it before reactivating the toolbar when the window returns to Normal.
        /// </summary>
        private bool bIsSharing = false;//是否正在共享，用来标记窗口状态，避免全屏后变回最大化
        /// <summary>
        /// While true, EnableSharingStatus leaves the share buttons disabled.
        /// </summary>
        private bool bLimitSharing = false;

        /// <summary>
        /// Conference management info that dealWithScreenList reads; while it is null that method
        /// changes nothing.
        /// </summary>
        private WinXYSDK.ConfMgmtInfoManaged mConfInfo = null;

        private CustomLayoutMgr mCustomLayoutMgr = new CustomLayoutMgr();

        /// <summary>
        /// Target width-to-height ratio of the video cell, 16/9 or about 1.778, used by
        /// ReCalcVideoGridRatio.
        /// </summary>
        private float mRatioTemplate = 16.0f / 9.0f;

        /// <summary>
        /// The XAML must already supply a ContentOnlyViewModel as DataContext, because the cast
        /// right after InitializeComponent would throw otherwise.
        /// </summary>
        public ContentOnlyWindow()
        {
            InitializeComponent();
            resizer = new WindowResizer(this);
            // Only creates the timer; counting starts later when StartTimer is called.
            InitTimer();
            
            ((ContentOnlyViewModel)this.DataContext).Window = this;

            // Focus is queued at Render priority so it runs after the window's content exists,
            // since the control cannot take focus during construction.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() => this.passwordBox.Focus()));

            // Customized builds other than the first checked one get their title from an
            // application resource; any other key keeps the title set in XAML.
            if (!VersionUtil.CustomerizedKey.Equals(VersionUtil.TorreRaCustomizedName))
            {
                if (VersionUtil.CustomerizedKey.Equals(VersionUtil.RENREDEXCustomizedName))
                    this.Title = (string)Application.Current.FindResource("CUSTOM_RENREDEX_TITLE");
                else if (VersionUtil.CustomerizedKey.Equals(VersionUtil.LorleliaCustomizedName))
                    this.Title = (string)Application.Current.FindResource("CUSTOM_LORLELIA_TITLE");
                else if (VersionUtil.CustomerizedKey.Equals(VersionUtil.ValsaZaCustomizedName))
                    this.Title = (string)Application.Current.FindResource("CUSTOM_VALSAZA_TITLE");
                else if (VersionUtil.CustomerizedKey.Equals(VersionUtil.MitaRoCustomizedName))
                    this.Title = (string)Application.Current.FindResource("CUSTOM_MITARO_TITLE");
                else if (VersionUtil.CustomerizedKey.Equals(VersionUtil.PriteToCustomizedName))
                    this.Title = (string)Application.Current.FindResource("CUSTOM_FENROBEX_TITILE");
            }
            // Keeps the system and display from sleeping while content is shown; Window_Closed
            // passes only Continuous, which clears these requirements again.
            Win32.SetThreadExecutionState(Win32.ExecutionFlag.Continuous | Win32.ExecutionFlag.SystemRequired | Win32.ExecutionFlag.DisplayRequired);
        }

        /// <summary>
        /// Marks which share sources may be used, only in chairman mode, and picks the normal or
        /// forbidden content button. Entries whose IsOriginal is "1" follow contentIsDisabled, and
        /// the entry named 白板 follows whiteboardIsDisabled. For example, content disabled with
        /// whiteboard enabled disables the original screens, enables the whiteboard and still shows
        /// the normal button. With an empty list the buttons are still chosen from the two flags.
        /// </summary>
        public void dealWithScreenList(ObservableCollection<ScreenInfo> screenList)
        {
            // Without conference info, or outside chairman mode, the list and buttons are left
            // exactly as they are.
            if (mConfInfo == null || !mConfInfo.isChairmanMode)
                return;

            bool isCanUseOriginal = false;
            bool isCanUseWhiteboard = false;
            if (mConfInfo.contentIsDisabled)
            {
                foreach (ScreenInfo info in screenList)
                {
                    if (info.IsOriginal.Equals("1"))
                    {
                        info.IsCanUse = false;
                    }
                }
            }
            else
            {
                isCanUseOriginal = true;
                foreach (ScreenInfo info in screenList)
                {
                    if (info.IsOriginal.Equals("1"))
                    {
                        info.IsCanUse = true;
                    }
                }
            }

            if (mConfInfo.whiteboardIsDisabled)
            {
                foreach (ScreenInfo info in screenList)
                {
                    if (info.name.Equals("白板"))
                    {
                        info.IsCanUse = false;
                    }
                }
            }
            else
            {
                isCanUseWhiteboard = true;
                foreach (ScreenInfo info in screenList)
                {
                    if (info.name.Equals("白板"))
                    {
                        info.IsCanUse = true;
                    }
                }
            }
            // Both buttons are collapsed first so that exactly one of them ends up visible.
            ContentNormalBtn.Visibility = Visibility.Collapsed;
            ContentForbiddenBtn.Visibility = Visibility.Collapsed;
            if (isCanUseOriginal || isCanUseWhiteboard)
            {
                ContentNormalBtn.Visibility = Visibility.Visible;
            }
            else
            {
                ContentForbiddenBtn.Visibility = Visibility.Visible;
            }


        }

        /// <summary>
        /// Only forwards the new state to ContentRecvVM; mConfInfo in this window is not updated
        /// here.
        /// </summary>
        public void onConfMgmtStateChanged(WinXYSDK.ConfMgmtInfoManaged info) 
		{
            ViewModelLocator.Instance.ContentRecvVM.onConfMgmtStateChanged(info);
		}
        /// <summary>
        /// InitTimer in the constructor has already created the timer, so this is safe to call at
        /// any time after construction.
        /// </summary>
        public void StartTimer()
        {
            titleShowTimer.Start();
        }

        public void MinimizeWindow()
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        /// <summary>
        /// Restores the 30-pixel top bar that full screen collapses, then leaves maximized or
        /// full-screen state.
        /// </summary>
        public void NormalWindow()
        {
            this.windowTopBar.Height = new GridLength(30);
            this.WindowState = System.Windows.WindowState.Normal;
        }

        public void OnRosterChanged(WinXYSDK.RosterInfoManaged rosterInfo)
        {
            mCustomLayoutMgr.OnRosterChanged(rosterInfo);
        }
 
        /// <summary>
        /// Shrinks the window to a bare content view placed at 100,100, with no toolbar, close
        /// button, timer or background hint. Its height is the minCallSessionWindowHeight resource
        /// minus 56.
        /// </summary>
        public void HideForCallWindow()
        {
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.Left = 100;
            this.Top = 100;
            this.ContentToolBar.Height = new GridLength(0);
            this.BtnMainClose.Visibility = System.Windows.Visibility.Collapsed;
            this.tbTimer.Visibility = System.Windows.Visibility.Collapsed;
            this.contentBGHint.Visibility = System.Windows.Visibility.Collapsed;


            this.Height = (double)Application.Current.FindResource("minCallSessionWindowHeight") - 56;
            this.MinHeight = (double)Application.Current.FindResource("minCallSessionWindowHeight") - 56;
        }

        /// <summary>
        /// isHideToolBar is not read here. NormalWindow runs first so the window always opens in
        /// Normal state with its top bar. Topmost is set and then cleared around Show to bring the
        /// window to the front without keeping it above other windows.
        /// </summary>
        public void Show(bool isHideToolBar)
        {
            NormalWindow(); //解决会场内容开关两种状态切换导致窗口最大化的问题ZHFSDP-1298(设计修改）
            this.Topmost = true;
            this.Focus();
            base.Show();
            this.Topmost = false;
        }

        public void ShowToolBar()
        {
            contentBGHint.Visibility = System.Windows.Visibility.Visible;
            bdContentBottomBar.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Clears any previous video element first. Then, if dataSourceID is non-empty, switches
        /// from the image cell to the video cell and attaches the service's video element once the
        /// layout is received and decoded; otherwise it shows the requesting hint. An empty or null
        /// id changes only the cleared child.
        /// </summary>
        public void SetContentVideoResource(SDKLayoutInfoManaged contentInfo)
        {
            this.videoCell.Child = null;
            
            if (contentInfo.dataSourceID != null && contentInfo.dataSourceID != string.Empty)
            {
                log.Debug("content info layout state: " + contentInfo.layoutVideoState);
                this.contentCell.Visibility = System.Windows.Visibility.Collapsed;
                this.videoCell.Visibility = System.Windows.Visibility.Visible;

                if (contentInfo.layoutVideoState == LayoutVideoStateManaged.SDK_VIDEO_STATE_RECEIVING_AND_DECODED)
                {
                    this.videoCell.Child = NemoServiceFactory.getNemoService().getVideoElement(contentInfo.dataSourceID);
                }
                else
                {
                    ((ContentOnlyViewModel)this.DataContext).HintMessageShow("layoutStateRequesting", MsgIncallShowState.MsgIncallShow);
                }
            }
        }

        /// <summary>
        /// Shows the image cell and removes the video element, so the video source is no longer
        /// shown in this window.
        /// </summary>
        public void SetContentImageResource()
        {
            this.contentCell.Visibility = System.Windows.Visibility.Visible;
            this.videoCell.Visibility = System.Windows.Visibility.Collapsed;

            this.videoCell.Child = null;


        }

        /// <summary>
        /// Re-enables the window and marks it as not sharing; the share buttons are restored only
        /// when bLimitSharing is false.
        /// </summary>
        public void EnableSharingStatus()
        {
            this.IsEnabled = true;
            bIsSharing = false;
            if (!bLimitSharing)
            {
                EnableSharingBtn();
            }
        }

        /// <summary>
        /// Marks the window as sharing, so root_StateChanged no longer reactivates the toolbar, and
        /// disables the share controls.
        /// </summary>
        public void DisableSharingStatus()
        {
            bIsSharing = true;
            DisableSharingBtn();
        }

        /// <summary>
        /// Disables the start button and swaps the normal content button for the forbidden one;
        /// EnableSharingBtn does the reverse.
        /// </summary>
        private void DisableSharingBtn()
        {
            this.shareStartBtn.IsEnabled = false;

            this.ContentNormalBtn.Visibility = System.Windows.Visibility.Collapsed;
            this.ContentForbiddenBtn.Visibility = System.Windows.Visibility.Visible;
        }

        private void EnableSharingBtn()
        {
            this.shareStartBtn.IsEnabled = true;

            this.ContentNormalBtn.Visibility = System.Windows.Visibility.Visible;
            this.ContentForbiddenBtn.Visibility = System.Windows.Visibility.Collapsed;
        }

        #region 辅流状态提示
        /// <summary>
        /// Shows the localized no-bandwidth text as a popup notification anchored to this window.
        /// </summary>
        public void DualStreamNobandwidthHint()
        {
            string text = (string)Application.Current.FindResource("DUAL_STREAM_STATE_NOBANDWIDTH");
            AppUIState.getIntance().popupNotify(text, this, 224, 3000, null, 14, 0.8, false);
        }
        #endregion


        /// <summary>
        /// Fits the video cell to a 16:9 box inside the window width and grid height. For example,
        /// 1920 wide by 900 high gives a ratio of about 2.13, above 1.778, so the width becomes 900
        /// × 1.778 = 1600 and the height stays 900. For 1000 by 900 the ratio is about 1.11, so the
        /// height becomes 1000 / 1.778 ≈ 562.5.
        /// </summary>
        private void ReCalcVideoGridRatio()
        {
            double gridHeight = ContentImageGrid.ActualHeight;
            double windowWidth = this.ActualWidth;

            float ratio = (float)windowWidth / (float)gridHeight;
            float width = (float)windowWidth;
            float height = (float)gridHeight;

            if (ratio > mRatioTemplate)//maximum width
            {
                width = (float)gridHeight * mRatioTemplate;
            }
            else
            {
                height = (float)windowWidth / mRatioTemplate;
            }

            this.videoCell.Width = width;
            this.videoCell.Height = height;
        }

        /// <summary>
        /// Recomputes on every size change so the video cell keeps its 16:9 shape while the window
        /// is resized or maximized.
        /// </summary>
        private void layoutGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ReCalcVideoGridRatio();
        }


        /// <summary>
        /// Resets the counter and creates a one-second timer; it does not start the timer.
        /// </summary>
        private void InitTimer()
        {
            this.titleCounter = 0;
            titleShowTimer = new System.Windows.Threading.DispatcherTimer();
            titleShowTimer.Tick += new EventHandler(DateAndTimerEvent);
            titleShowTimer.Interval = new TimeSpan(0, 0, 0, 1);
        }
        /// <summary>
        /// Resets the displayed text but not titleCounter.
        /// </summary>
        private void StopTimer()
        {
            titleShowTimer.Stop();
            tbTimer.Text = "00:00:00";
        }

        //计时器事件
        void DateAndTimerEvent(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(new Action(delegate
            {
                string timeText = string.Empty;

                DateTime dt = new DateTime(titleCounter * TimeSpan.TicksPerSecond);
                timeText = dt.ToString("HH:mm:ss");

                tbTimer.Text = timeText;
                titleCounter++;
            }));
        }

		/// <summary>
		/// Releases the video element and stops the timer. It ends the call only when the current
		/// call type is ContentOnly, then clears the stay-awake request made in the constructor.
		/// </summary>
		private void Window_Closed(object sender, EventArgs e)
        {



            this.videoCell.Child = null;
            StopTimer();

            if (AppUIState.getIntance().CallType == UIDialType.ContentOnly)
            {
                ((ContentOnlyViewModel)this.DataContext).endCall();
            }

			Win32.SetThreadExecutionState(Win32.ExecutionFlag.Continuous);
        }

        //标题栏鼠标移动
        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        //共享按钮：与窗口加载时一样准备共享内容
        private void BtnShareStart_Click(object sender, RoutedEventArgs e)
        {
            ViewModelLocator.Instance.ContentRecvVM.prepareContentExecute();
        }

        private void BtnShareStop_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().StopShare();
        }

        //会议密码确认按钮
        private void BtnPasswordConfirm_Click(object sender, RoutedEventArgs e)
        {
            ViewModelLocator.Instance.ContentRecvVM.ValidatePassword(pbPassword.Password);
        }

        //会控按钮
        private void MeetingMgrBtn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().SetMeetingRoomNumber(ViewModelLocator.Instance.ContentRecvVM.UserNumber);
            AppUIState.getIntance().OpenMeetingMgrWindow(false);
        }

        //关闭按钮
        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 窗口最小化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnMainMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized ;
        }

        /// <summary>
        /// 窗口最大化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnMainMaximize_Click(object sender, RoutedEventArgs e)
        {
            SwitchWindowState(false);
        }

        #region 切换窗口状态为全屏状态
        /// <summary>
        /// Hides the top bar and shows the quit button as the Cancel button, so Esc leaves full
        /// screen, then asks SwitchWindowState for full screen.
        /// </summary>
        private void BtnContentFullScreen_Click(object sender, RoutedEventArgs e)
        {
            windowTopBar.Height = new GridLength(0);
            quitContentFullBtn.IsCancel = true;
            quitContentFullBtn.Visibility = Visibility.Visible;
            fullContentBtn.Visibility = Visibility.Collapsed;
            SwitchWindowState(true);
        }
        
        /// <summary>
        /// Restores the top bar and buttons. It passes true, which from Maximized with bFullScreen
        /// already set lands in switch2NormalState.
        /// </summary>
        private void BtnQuitContentFullScreen_Click(object sender, RoutedEventArgs e)
        {
            windowTopBar.Height = new GridLength(30);
            quitContentFullBtn.IsCancel = false;
            quitContentFullBtn.Visibility = Visibility.Collapsed;
            fullContentBtn.Visibility = Visibility.Visible;
            SwitchWindowState(true);
        }
        #endregion

        /// <summary>
        /// Rejects a file only when both its width exceeds 1920 and its height exceeds 1080. For
        /// example, 2560×1440 is refused, while 2560×1080 passes. Accepted files set
        /// AppUIState.DualStreamMode from the media type; any type not listed in the switch keeps
        /// the BOTH default.
        /// </summary>
        private bool SetDualStreamMode(string fileName)
        {
            MediaFileInfoManaged mediaInfo = NemoServiceFactory.getNemoService().getMediaFileType(fileName);
            if (mediaInfo.width > 1920 && mediaInfo.height > 1080)
            {
                log.Error("sharing media file resulution large than 1080, height: " + mediaInfo.height + " width: " + mediaInfo.width);
                return false;
            }

            DualStreamModeManaged dualStreammode = DualStreamModeManaged.SDK_DUAL_STREAM_BOTH;

            switch (mediaInfo.type)
            {
                case MediaFileTypeManaged.SDK_M_F_T_AUDIO:
                    dualStreammode = DualStreamModeManaged.SDK_DUAL_STREAM_AUDIO;
                    break;
                case MediaFileTypeManaged.SDK_M_F_T_BOTH:
                    dualStreammode = DualStreamModeManaged.SDK_DUAL_STREAM_BOTH;
                    break;
                case MediaFileTypeManaged.SDK_M_F_T_VEDIO:
                    dualStreammode = DualStreamModeManaged.SDK_DUAL_STREAM_VIDEO;
                    break;
                case MediaFileTypeManaged.SDK_M_F_T_NONE:
                    dualStreammode = DualStreamModeManaged.SDK_DUAL_STREAM_NONE;
                    break;
            }

            AppUIState.getIntance().DualStreamMode = dualStreammode;

            return true;
        }


        /// <summary>
        /// Lets the user pick one or more media files and builds the playlist in selection order,
        /// with only the first item marked "playing". The first file becomes the sharing file. The
        /// dual stream starts only if SetDualStreamMode accepts dialog.FileName, which is the first
        /// selected file; otherwise an out-of-range hint appears. The playlist and sharing file are
        /// stored in both cases.
        /// </summary>
        private void OpenMediaFile()
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();

            dialog.Multiselect = true;
            dialog.Filter = "Media Files(*.wmv,*.mp4,*.mpeg,*.avi,*.mov,*.rmvb,*.mkv,*.3gp,*.mp3,*.wav,*.wma)|*.wmv;*.mp4;*.mpeg;*.avi;*.mov;*.rmvb;*.mkv;*.3gp;*.mp3;*.wav;*.wma|All Files(*.*)|*.*";
            dialog.FilterIndex = 1;

            bool? result = dialog.ShowDialog();
            if (result == true)
            {
                ObservableCollection<MediaFileInfo> pPlayList = new ObservableCollection<MediaFileInfo>();
                // SafeFileNames and FileNames are read with the same index, since both list the
                // selected files in the same order.
                for (int i = 0; i < dialog.SafeFileNames.Length; ++i)
                {
                    MediaFileInfo pInfo = new MediaFileInfo();
                    pInfo.mSafeFileName = dialog.SafeFileNames[i];
                    pInfo.mFilePath = dialog.FileNames[i];
                    pInfo.CurPlaying = "";
                    if (0 == i) pInfo.CurPlaying = "playing";

                    pPlayList.Add(pInfo);
                }
                DataManager.GetInstance().MediaFilePlayList = pPlayList;
                AppUIState.getIntance().MediaSharingFileName = pPlayList[0].mSafeFileName;
                AppUIState.getIntance().MediaSharingFilePath = pPlayList[0].mFilePath;
                AppUIState.getIntance().UIDualStreamSharingType = UIDualStreamSharingType.MediaLocal;

                if (SetDualStreamMode(dialog.FileName))
                {
                    NemoServiceFactory.getNemoService().dualStreamStart(AppUIState.getIntance().CallIndex, AppUIState.getIntance().DualStreamMode, DualStreamTypeManaged.SDK_DUAL_STREAM_LOCAL_FILE);
                    DisableSharingBtn();
                }
                else 
                {
                    ViewModelLocator.Instance.CallSessionVM.HintMessageShow("MEDIA_SHARING_VIDEO_OUTOFRANGE", MsgIncallShowState.MsgIncallShow);
                }
            }
        }

        /// <summary>
        /// Window加载时，加载处理最大化ToolBar遮挡问题的消息事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            IntPtr handle = (new WindowInteropHelper(this)).Handle;
            HwndSource.FromHwnd(handle).AddHook(new HwndSourceHook(WindowProc));
        }

        /// <summary>
        /// 关键方法，判断系统消息，如果为最大化消息，重定义最大化数值
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case Win32.WM_GETMINMAXINFO:// WM_GETMINMAXINFO
                    WmGetMinMaxInfo(hwnd, lParam);
                    break;
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// 获取窗口在当前位置和分辨率下最大化的尺寸
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="lParam"></param>
        private void WmGetMinMaxInfo(System.IntPtr hwnd, System.IntPtr lParam)
        {
            Win32.POINT currentCursorPos;
            Win32.GetCursorPos(out currentCursorPos);
            //获取主显示器信息，存入monitorInfoPrimary
            IntPtr monitorPrimary = Win32.MonitorFromPoint(new Win32.POINT(0, 0), Win32.MonitorOptions.MONITOR_DEFAULTTOPRIMARY);//1 主屏幕
            Win32.MONITORINFO monitorInfoPrimary = new Win32.MONITORINFO();
            if (!Win32.GetMonitorInfo(monitorPrimary, monitorInfoPrimary))
            {
                return;
            }

            //获取当前屏幕信息，存到monitorCurrent 
            IntPtr monitorCurrent = Win32.MonitorFromPoint(currentCursorPos, Win32.MonitorOptions.MONITOR_DEFAULTTONEAREST); //2 鼠标最近的屏幕
            // Reads the structure Windows passed, changes only position and maximum size, then
            // writes it back with StructureToPtr so Windows uses the new values.
            Win32.MINMAXINFO mmi = (Win32.MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(Win32.MINMAXINFO));
            // Adjust the maximized size and position to fit the work area of the correct monitor
            if (monitorPrimary.Equals(monitorCurrent))
            {
                mmi.ptMaxPosition.X = monitorInfoPrimary.rcWork.Left;
                mmi.ptMaxPosition.Y = monitorInfoPrimary.rcWork.Top;
                if (bFullScreen)
                {
                    mmi.ptMaxSize.X = monitorInfoPrimary.rcMonitor.Right - monitorInfoPrimary.rcMonitor.Left;
                    mmi.ptMaxSize.Y = monitorInfoPrimary.rcMonitor.Bottom - monitorInfoPrimary.rcMonitor.Top;
                }
                else
                {
                    mmi.ptMaxSize.X = monitorInfoPrimary.rcWork.Right - monitorInfoPrimary.rcWork.Left;
                    mmi.ptMaxSize.Y = monitorInfoPrimary.rcWork.Bottom - monitorInfoPrimary.rcWork.Top;                    
                }
            }
            else
            {
                mmi.ptMaxPosition.X = monitorInfoPrimary.rcMonitor.Left;     //左上角x 
                mmi.ptMaxPosition.Y = monitorInfoPrimary.rcMonitor.Top;      //左上角y 
                mmi.ptMaxSize.X = monitorInfoPrimary.rcMonitor.Right - monitorInfoPrimary.rcMonitor.Left;//最 大化宽度 
                mmi.ptMaxSize.Y = monitorInfoPrimary.rcMonitor.Bottom - monitorInfoPrimary.rcMonitor.Top;//最 大化高度 
            }
            Marshal.StructureToPtr(mmi, lParam, true);
        }


        /// <summary>
        /// 切换窗口状态
        /// <param name="fullScreen">true:切换为全屏；false:切换为非全屏状态</param>
        /// </summary>
        private void SwitchWindowState(bool fullScreen)
        {
            switch (this.WindowState)
            {
                case System.Windows.WindowState.Normal:
                    bFullScreen = fullScreen;
                    if (fullScreen)
                    {
                        switch2FullScreenState();
                    }
                    else
                    {
                        switch2MaxState();
                    }
                    break;
                case System.Windows.WindowState.Maximized:
                    if (fullScreen && !bFullScreen)
                    {
                        bFullScreen = fullScreen;
                        switch2FullScreenState();
                    }
                    else
                    {
                        switch2NormalState();
                    }
                    break;
            }
        }

        /// <summary>
        /// Going to Normal first makes Windows maximize again even if the window is already
        /// maximized, so WmGetMinMaxInfo runs with the current bFullScreen. The maximize button
        /// images then switch to the restore icons.
        /// </summary>
        private void switch2MaxState()
        {
            this.WindowState = System.Windows.WindowState.Normal;
            this.WindowState = System.Windows.WindowState.Maximized;

            changeButtonImageSource(BtnMainMax, "imageMaxNormal", "imgRestoreNormal");
            changeButtonImageSource(BtnMainMax, "imageMaxOver", "imgRestoreOver");
            changeButtonImageSource(BtnMainMax, "imageMaxClick", "imgRestoreClick");
        }

        /// <summary>
        /// Uses the same Normal-then-Maximized step so the full-screen size from WmGetMinMaxInfo
        /// takes effect, but leaves the button images unchanged.
        /// </summary>
        private void switch2FullScreenState()
        {
            this.WindowState = System.Windows.WindowState.Normal;
            this.WindowState = System.Windows.WindowState.Maximized;
        }

        /// <summary>
        /// Restores Normal state and puts the maximize icons back on the button.
        /// </summary>
        private void switch2NormalState()
        {
            this.WindowState = System.Windows.WindowState.Normal;

            changeButtonImageSource(BtnMainMax, "imageMaxNormal", "imgMaxNormal");
            changeButtonImageSource(BtnMainMax, "imageMaxOver", "imgMaxOver");
            changeButtonImageSource(BtnMainMax, "imageMaxClick", "imgMaxClick");
        }

        /// <summary>
        /// 改变按钮的背景图片
        /// </summary>
        /// <param name="button"></param>
        /// <param name="imageName"></param>
        /// <param name="sourceName"></param>
        private void changeButtonImageSource(Button button, string imageName, string sourceName)
        {
            Image imgBtn = button.Template.FindName(imageName, button) as Image;
            if (imgBtn != null)
            {
                imgBtn.Source = (BitmapImage)Application.Current.FindResource(sourceName);
            }
        }

        /// <summary>
        /// These four handlers pass mouse events to WindowResizer, which performs the actual
        /// resizing, cursor changes and dragging.
        /// </summary>
        private void Resize(object sender, MouseButtonEventArgs e)
        {
            this.resizer.resizeWindow(sender);
        }

        private void DisplayResizeCursor(object sender, MouseEventArgs e)
        {
            this.resizer.displayResizeCursor(sender);
        }

        private void ResetCursor(object sender, MouseEventArgs e)
        {
            this.resizer.resetCursor();
        }

        private void Drag(object sender, MouseButtonEventArgs e)
        {
            this.resizer.dragWindow();
        }

        /// <summary>
        /// Clears the shared ContentRecvVM reference, so code that reads it afterwards gets null.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            ViewModelLocator.Instance.ContentRecvVM = null;
        }

        /// <summary>
        /// Returning to Normal from any state restores the non-full-screen controls, the same ones
        /// BtnQuitContentFullScreen_Click restores. The toolbar is reactivated only while not
        /// sharing.
        /// </summary>
        private void root_StateChanged(object sender, EventArgs e)
        {
            if (this.WindowState.Equals(System.Windows.WindowState.Normal))//items for unfullscreen
            {
                this.windowTopBar.Height = new GridLength(30);
                this.quitContentFullBtn.IsCancel = false;
                this.quitContentFullBtn.Visibility = Visibility.Collapsed;
                this.fullContentBtn.Visibility = Visibility.Visible;
                if (!bIsSharing)
                {
                    AppUIState.getIntance().bActiveUCToolBar = true;//ZHFSDP-499
                }
            }
        }

        /// <summary>
        /// Prepares content as soon as the window loads, using the same call as the share button.
        /// </summary>
        private void root_Loaded(object sender, RoutedEventArgs e)
        {
            ViewModelLocator.Instance.ContentRecvVM.prepareContentExecute();
        }

        /// <summary>
        /// Shows the stop button and hides the share button through ContentRecvVM when sharing
        /// starts, and does the reverse when it stops.
        /// </summary>
        public void UpdateShareButtonState(bool isShareStarted)
        {
            shareStopBtn.Visibility = isShareStarted ? Visibility.Visible : Visibility.Collapsed;
            if (isShareStarted)
            {
                ViewModelLocator.Instance.ContentRecvVM.ContentOnlyShareBtnVisible = Visibility.Collapsed;
            }
            else
            {
                ViewModelLocator.Instance.ContentRecvVM.ContentOnlyShareBtnVisible = Visibility.Visible;
            }
        }

    }
}
