/*
 * Code-behind for the in-call window. Most public methods forward SDK callbacks and layout
 * commands to the call-session view model, looked up from ViewModelLocator on each call. UI events
 * are turned into that view model's commands. The window also keeps an annotation overlay aligned
 * with the content-receive border and hosts a small floating window. Order matters: the
 * constructor seeds the view model's window history, OnSourceInitialized hands the view model this
 * window and its handle, Loaded subscribes to it, and Unloaded runs its unload command and then
 * clears it from the locator.
 */
using log4net;
using NemoClient.Locator;
using NemoClient.ViewModel;
using NemoClient.ViewModel.Enums;
using NemoFramework.Module.RestAPI;
using NemoFramework.Service;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using UICommons.Base;
using WinXYSDK;

namespace NemoClient.View
{
    /// <summary>
    /// CallSessionWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CallSessionWindow : OWindow
    {
        /// <summary>
        /// The element whose on-screen rectangle GetContentWindowRect measures for the annotation
        /// overlay; while it is null, that method returns the zero rectangle.
        /// </summary>
        private Border mContentRecvViewBorder = null;
        /// <summary>
        /// The floating window is created along with this window. CreateSmallwindow shows it, a
        /// minimize hides it through ExitSmallWindow, and root_Closing closes it.
        /// </summary>
        public SmallWindow.SmallWindow smWindow = new SmallWindow.SmallWindow();
        public CallSessionWindow()
        {
            InitializeComponent();
            // The history must exist before the first Topmost, Left or Top change reaches the view
            // model; an incoming call sets Topmost right after Show, before Loaded.
            ViewModelLocator.Instance.CallSessionVM.InitWindowsHistory();
            // The participant-count text block binds to the DataManager singleton rather than to
            // the window's DataContext.
            tb_MeetingMgrPeopleNumber.DataContext = DataManager.GetInstance();
        }

        /// <summary>
        /// 初始化清除Layout
        /// </summary>
        public void InitClearLayout()
        {
            ViewModelLocator.Instance.CallSessionVM.InitClearLayout();
        }

        /// <summary>
        /// 显示ToolBar
        /// </summary>
        public void ShowToolBar()
        {
            ViewModelLocator.Instance.CallSessionVM.ShowToolBar();
        }

        /// <summary>
        /// 开始计时器
        /// </summary>
        public void StartTimer() {

            ViewModelLocator.Instance.CallSessionVM.StartTimer();
        }

        public void NormalWindow() {
            // Only a minimized window is restored; a maximized or normal window is left as it is.
            // Restoring also sets the top bar row back to 30 units.
            if (WindowState == System.Windows.WindowState.Minimized)
            {
                windowTopBar.Height = new GridLength(30);
                WindowState = System.Windows.WindowState.Normal;
            }
        }


        /// <summary>
        /// 启用分享状态
        /// </summary>
        public void EnableSharingStatus() {
            ViewModelLocator.Instance.CallSessionVM.EnableSharingStatus();
        }

        public void SetWindowEnableStatus(bool isEnable) {
            ViewModelLocator.Instance.CallSessionVM.SetWindowEnableStatus(isEnable);
        }

        /// <summary>
        /// 布局模式改变
        /// </summary>
        public void LayoutModeChanged() {
            ViewModelLocator.Instance.CallSessionVM.LayoutModeChanged();
        }

        public Boolean GetCameraStatus() {
            // Reports whether the view model shows its close-camera control, with Visible mapped
            // to true.
            return ViewModelLocator.Instance.CallSessionVM.CloseCameraVisible == System.Windows.Visibility.Visible ? true : false;
        }

        #region

        /// <summary>
        /// The methods from here to the end of the region forward straight to the view model.
        /// Because the locator is read on each call, they reach whichever view model it holds at
        /// that moment.
        /// </summary>
        public void RecordControl(bool isStart) {
            ViewModelLocator.Instance.CallSessionVM.RecordControl(isStart);
        }

        public void SetContentSendLayout(bool isContentSend)
        {
            ViewModelLocator.Instance.CallSessionVM.SetContentSendLayout(isContentSend);
        }

        public void MinimizeWindow()
        {
            ViewModelLocator.Instance.CallSessionVM.MinimizeWindow();
        }

        public void DisableSharingStatus()
        {
            ViewModelLocator.Instance.CallSessionVM.DisableSharingStatus();
        }

        public void onHoldMedia(int callIndex, bool onHold)
        {
            ViewModelLocator.Instance.CallSessionVM.onHoldMedia(callIndex, onHold);
        }

        public void OnRosterChanged(RosterInfoManaged rosterInfo)
        {
            ViewModelLocator.Instance.CallSessionVM.OnRosterChanged(rosterInfo);
        }

        public void onIMNotification(IMNotificationManaged info)
        {
            ViewModelLocator.Instance.CallSessionVM.onIMNotification(info);
        }

        public void OnCaptionNotify(CaptionNotify caption)
        {
            ViewModelLocator.Instance.CallSessionVM.OnCaptionNotify(caption);
        }

        public void onRestRecordAuthResult(RecordAuthor recordAuthor, RestAPIResults result)
        {
            ViewModelLocator.Instance.CallSessionVM.onRestRecordAuthResult(recordAuthor, result);
        }

        public void onRestChargeStorageResult(ChargeStorage chargeStorage, RestAPIResults result)
        {
            ViewModelLocator.Instance.CallSessionVM.onRestChargeStorageResult(chargeStorage, result);
        }

        public void onRecordingStateChanged(RecordStateChangedManaged info)
        {
            ViewModelLocator.Instance.CallSessionVM.onRecordingStateChanged(info);
        }

        public void onRecordingStateNotification(RecordStateNotifyManaged info)
        {
            ViewModelLocator.Instance.CallSessionVM.onRecordingStateNotification(info);
        }


        public void onIncomingCallUrlInfo(CallUrlInfoResponse urlInfo,
                                    RestAPIResults result)
        {
            ViewModelLocator.Instance.CallSessionVM.onIncomingCallUrlInfo(urlInfo, result);
        }





        public void onCalling(int callIndex,
                                      DeviceInfo target)
        {
            ViewModelLocator.Instance.CallSessionVM.onCalling(callIndex, target);
        }



        public void onCallConnected(int callIndex,
                                            string vcNumber,
                                            DeviceInfo target)
        {
            ViewModelLocator.Instance.CallSessionVM.onCallConnected(callIndex,vcNumber, target);
        }

        public void onCallUrlInfo(CallUrlInfoResponse info,
                                                RestAPIResults err)
        {
            ViewModelLocator.Instance.CallSessionVM.onCallUrlInfo(info, err);
        }



        public void onCallEventReport(CallEventReportInfoManaged info)
        {
            ViewModelLocator.Instance.CallSessionVM.onCallEventReport(info);
        }



        public void onConfMgmtStateChanged(ConfMgmtInfoManaged info)
        {
            ViewModelLocator.Instance.CallSessionVM.onConfMgmtStateChanged(info);
        }

        public void onVideoLayoutChanged(LayoutChangedInfoManaged info)
        {
            ViewModelLocator.Instance.CallSessionVM.onVideoLayoutChanged(info);
        }

        public void UpdateLayoutAudioValume()
        {
            ViewModelLocator.Instance.CallSessionVM.UpdateLayoutAudioVolume();
        }

        #endregion
        private static readonly ILog log = LogManager.GetLogger(typeof(CallSessionWindow).Name);

        private void IncallTime_MouseRightDown(object sender, MouseButtonEventArgs e)
        {
            // A double right-click opens the statistics window; a single click does nothing.
            if (e.ClickCount == 2)
            {
                AppUIState.getIntance().ShowStatisticsWindow()  ;
            }
        }
        private void IncallTitle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                AppUIState.getIntance().OpenCallStatisticWindow();
                // Marking the event handled stops the double-click from bubbling on to parent
                // elements.
                e.Handled = true;
            }
        }

        private void openBoard(object sender, RoutedEventArgs e)
        {
            // The "more" popup is closed first so it does not stay open over the window being
            // opened.
            pop_more.IsOpen = false;
            AppUIState.getIntance().OpenDTMFBoardWindow();
        }

        private void IncallTime_MouseLeftDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                // A double left-click on the call time sets the dump flag, asks the service to
                // mark the dump, and shows the resource string "AEDumperMark" as a notice. The
                // notice gets 6000 in the slot where CallSessionVM_PropertyChanged passes its
                // timeout.
                DataManager.GetInstance().IsAEDump = true;
				NemoServiceFactory.getNemoService().markAEDumper();
                string aEDumperMarkString = (string)Application.Current.FindResource("AEDumperMark");

                AppUIState.getIntance().popupNotify(aEDumperMarkString, this, 250, 6000, null, 14, 0.8, false);

                e.Handled = true;
            }
        }

        private void openFeccOp(object sender, RoutedEventArgs e)
        {
            // Closes the "more" popup before opening the far-end camera control window, as
            // openBoard does.
            pop_more.IsOpen = false;
            AppUIState.getIntance().OpenFECCWindow();
        }

        #region 通过内容接收视频屏幕BORDER UI控件的变化，控制剪贴功能的窗口进行位移
        private void OnContentRecvViewChanged()
        {
            // The overlay is realigned only while the annotation window is visible. Moves and
            // resizes of a hidden overlay are ignored.
            if (AppUIState.getIntance().AnnotationWindow.Visibility == System.Windows.Visibility.Visible)
            {
                Rect rect = GetContentWindowRect();
                AppUIState.getIntance().AnnotationWindow.SetWindowSize(rect);
            }
        }

		/// <summary>
		/// 获取content window的尺寸
		/// </summary>
		/// <returns>rect尺寸</returns>
        public Rect GetContentWindowRect()
        {
            // The rectangle starts at zero and stays zero if the border is unset or measuring
            // throws.
            Rect rect = new Rect(0, 0, 0, 0);

            try
            {
                if (mContentRecvViewBorder != null)
                {
                    // PointToScreen returns device pixels, and TransformFromDevice turns them into
                    // device-independent units. For example, at 150% scaling a screen point of
                    // (300, 150) becomes (200, 100). ActualWidth and ActualHeight are already in
                    // device-independent units.
                    Point p = mContentRecvViewBorder.PointToScreen(new Point(0, 0));
                    PresentationSource source = PresentationSource.FromVisual(this);
                    Point m = source.CompositionTarget.TransformFromDevice.Transform(p);
                    rect.X = m.X;
                    rect.Y = m.Y;
                    rect.Width = mContentRecvViewBorder.ActualWidth;
                    rect.Height = mContentRecvViewBorder.ActualHeight;
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged with its stack trace and not rethrown, so callers get the
                // zero rectangle.
                log.Error(ex.Message);
                log.Error(ex.StackTrace);
            }

            return rect;
        }
        #endregion


        /// <summary>
        /// 页面unLoaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            var vmLoca = ViewModelLocator.Instance;
            // The unload command runs first, while the locator still holds the view model.
            // Clearing it afterwards makes root_Loaded return early until the locator holds a view
            // model again.
            vmLoca.CallSessionVM.UnLoadedCommand.Execute(null);
            vmLoca.CallSessionVM = null;
        }

        //去掉移动导致clenup剪贴错位的问题
        private void CallSessionWindow_LocationChanged(object sender, EventArgs e)
        {
            // Moving the window moves the content border on screen, so the overlay is realigned.
            OnContentRecvViewChanged();
        }

        private void ContentBdVideoCell_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            OnContentRecvViewChanged();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            CallSessionViewModel vm = ViewModelLocator.Instance.CallSessionVM;
            // A resizer is created only once per view model and is kept if this window's source is
            // initialized again.
            if (vm.mResizer == null)
            {
                vm.mResizer = new WindowResizer(this);
            }
            // The view model's window handlers use the named controls and the handle (its
            // WM_GETMINMAXINFO hook sizes maximize and full screen), so they join from here on.
            vm.setSrcWin(this);
            vm.Window_SourceInitialized.Execute(null);
            // These lambdas capture the view model present at this point, so size and move events
            // keep going to it even if the locator later holds a different one.
            SizeChanged += (s, args) => vm.Window_SizeChanged.Execute(args);
            LocationChanged += (s, args) => vm.Window_LocationChanged.Execute(args);
            // The view model's source-initialized command runs before the base class handles the
            // event.
            base.OnSourceInitialized(e);
        }

        private void VolumeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        /// <summary>
        /// A close by the user ends the call; a close from AppUIState enters endCallExecute again,
        /// where every window is already gone or closing.
        /// </summary>
        private void root_Closed(object sender, EventArgs e)
        {
            // Closing is handed to the view model's Window_Closed command, which receives the
            // event arguments.
            ViewModelLocator.Instance.CallSessionVM.Window_Closed.Execute(e);
        }

        private void root_StateChanged(object sender, EventArgs e)
        {
            // The window-state bookkeeping runs before the view model's state-change command.
            WindowStateUpdated();
            ViewModelLocator.Instance.CallSessionVM.window_StateChangeed.Execute(null);
        }

        private void root_Activated(object sender, EventArgs e)
        {
            // Activation also refreshes the toolbar flag, because a window can become active
            // without a state change.
            WindowStateUpdated();
        }

        private void WindowStateUpdated()
        {
            // A normal state re-enables the toolbar flag. A minimized state closes the floating
            // window only if it is visible. A maximized state changes nothing here.
            if (WindowState == System.Windows.WindowState.Normal)
            {
                AppUIState.getIntance().bActiveUCToolBar = true;
            }
            else if (WindowState == System.Windows.WindowState.Minimized)
            {
                if (this.smWindow.Visibility == System.Windows.Visibility.Visible)
                    smWindow.ExitSmallWindow();
            }
        }

        #region Pip小窗口
        private void root_Loaded(object sender, RoutedEventArgs e)
        {
            // With no view model in the locator, nothing is subscribed and LoadedCommand is not
            // run.
            if (ViewModelLocator.Instance.CallSessionVM == null)
            { return; }
            // The view model raises showSmallwindow to show the floating window. It passes the
            // position and topmost flag, and CreateSmallwindow copies them onto smWindow.
            ViewModelLocator.Instance.CallSessionVM.showSmallwindow += new CallSessionViewModel.UpdateSmallWindow<WindowPositionStatus>(CreateSmallwindow);
            ViewModelLocator.Instance.CallSessionVM.PropertyChanged += CallSessionVM_PropertyChanged;
            // The window passes itself as the command parameter, so the view model gets the live
            // window.
            ViewModelLocator.Instance.CallSessionVM.LoadedCommand.Execute(this);
        }

        /// <summary>
        /// The in-call hint (HintMessageShow) shows as a toast; a long hint stays twice as long.
        /// </summary>
        private void CallSessionVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CallSessionViewModel vm = sender as CallSessionViewModel;
            // The toast is shown only while this window is visible, so hints raised while it is
            // hidden are dropped.
            if (e.PropertyName == "MsgIncallState" && IsVisible)
            {
                int timeout = vm.MsgIncallState == MsgIncallShowState.MsgIncallLongInfoShow ? 6000 : 3000;
                AppUIState.getIntance().popupNotify(vm.MsgString, this, 300, timeout);
            }
        }

        private void CreateSmallwindow(WindowPositionStatus wps, bool defaultHolding = false)
        {
            // The floating window takes its place and topmost flag from the view model, stays out
            // of the taskbar, and starts with Holding off unless told otherwise.
            smWindow.Top = wps.Top;
            smWindow.Left = wps.Left;
            smWindow.Topmost = wps.Topmost;
            smWindow.ShowInTaskbar = false;
            smWindow.Holding = defaultHolding;
            smWindow.Show();
        }

        private void root_Closing(object sender, CancelEventArgs e)
        {
            // Closing this window also closes the floating window, so it does not outlive the call
            // window.
            smWindow.Close();
        }
        #endregion

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                // The view model is taken from DataContext here, unlike the other handlers, which
                // use the locator. The maximize command runs only if its CanExecute allows it.
                CallSessionViewModel vm = DataContext as CallSessionViewModel;

                if (vm.BtnMainMaximize_Click.CanExecute(null))
                {
                    vm.BtnMainMaximize_Click.Execute(null);
                }
            }
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            // The raw mouse arguments are handed to the view model so it can handle dragging from
            // the title bar.
            ViewModelLocator.Instance.CallSessionVM.TitleBar_MouseMove.Execute(e);
        }

        private void layoutGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A change in layout grid size makes the view model recompute the video layout; no
            // size data is passed.
            ViewModelLocator.Instance.CallSessionVM.LayoutGrid_SizeChanged.Execute(null);
        }

        private void screenListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selection event arguments are passed whole, so the view model reads the added
            // and removed items itself.
            ViewModelLocator.Instance.CallSessionVM.ScreenListBox_selete.Execute(e);
        }

        /// <summary>
        /// A PasswordBox cannot be bound, so the typed meeting password is handed on here.
        /// </summary>
        private void passwordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ViewModelLocator.Instance.CallSessionVM.Password = passwordBox.Password;
        }

        private void DisplayResizeCursor(object sender, MouseEventArgs e)
        {
            // The view model picks the resize cursor from the mouse arguments; ResetCursor
            // restores it and Resize starts the resize.
            ViewModelLocator.Instance.CallSessionVM.DisplayResizeCursor.Execute(e);
        }

        private void ResetCursor(object sender, MouseEventArgs e)
        {
            ViewModelLocator.Instance.CallSessionVM.ResetCursor.Execute(e);
        }

        private void Resize(object sender, MouseButtonEventArgs e)
        {
            ViewModelLocator.Instance.CallSessionVM.Resize.Execute(e);
        }

    }
}
