/*
 * Switches the call session between its normal window, a floating small video window and a
 * collapsed mini window, and remembers where each window sat. InitWindowsHistory seeds a
 * dictionary keyed "N" and "S" with position records; the SmallwindowTop and SmallwindowLeft
 * setters keep the "S" record current, and the mode toggles read from it. Action_SmallWindow moves
 * between normal and small mode, and when leaving mini mode it calls Action_SmallMiniWindowChange
 * first. Action_SmallMiniWindowChange resizes the small window between its two sizes.
 * SmallWindowElementChanged picks which video element the small window shows. The small window's
 * Loaded command must run before dragging, hiding or resizing, since it stores the window those
 * steps act on.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using NemoClient.View;
using NemoClient.View.Utils;
using NemoFramework;
using NemoFramework.Service;
using UICommons.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Shell;
using System.Windows.Threading;
using WinXYSDK;
using System.Windows.Input;
using UICommons;
using log4net;

namespace NemoClient.ViewModel
{
    public partial class CallSessionViewModel : CommonViewModel
    {
        /// <summary>
        /// Top edge of the small window. Each set also copies the value into the "S" history
        /// record, so a later switch back to small mode reopens at the last position; before
        /// InitWindowsHistory has run, only the notification is raised.
        /// </summary>
        public double SmallwindowTop
        {
            get => smallwindowTop;
            set
            {
                smallwindowTop = value;
                RaisePropertyChanged(nameof(SmallwindowTop));
                if (windowHistoryStatus == null)
                    return;

                if (!windowHistoryStatus.TryGetValue("S", out var status))
                {
                    log.Error("Action_SmallWindow get small key from historyStatus failed");
                    return;
                }

                status.Top = smallwindowTop;
                // The record is written back under "S" so the stored entry holds the new Top even
                // if the lookup returned a copy.
                windowHistoryStatus["S"] = status;
            }
        }

        /// <summary>
        /// Works like SmallwindowTop, but for the left edge.
        /// </summary>
        public double SmallwindowLeft
        {
            get => smallwindowLeft;
            set
            {
                smallwindowLeft = value;
                RaisePropertyChanged(nameof(SmallwindowLeft));
                if (windowHistoryStatus == null)
                    return;

                if (!windowHistoryStatus.TryGetValue("S", out var status))
                {
                    log.Error("Action_SmallWindow get small key from historyStatus failed");
                    return;
                }

                status.Left = smallwindowLeft;
                windowHistoryStatus["S"] = status;
            }
        }


        /// <summary>
        /// Replaces any earlier history, so saved small-window positions are lost on each call. The
        /// "N" record takes the current size, position, Topmost flag and state only when the normal
        /// window is showing.
        /// </summary>
        public void InitWindowsHistory()
        {
            windowHistoryStatus = new Dictionary<string, WindowPositionStatus>();

            var normalWinStatus = new WindowPositionStatus();
            if (WindowShowMode == WindowMode.NormalWindow)
            {
                normalWinStatus.window = "N";
                normalWinStatus.Width = Width;
                normalWinStatus.Height = Height;
                normalWinStatus.Left = Left;
                normalWinStatus.Top = top;
                normalWinStatus.Topmost = Topmost;
                normalWinStatus.WindowState = WindowState.ToString();
            }
            windowHistoryStatus.Add(normalWinStatus.window, normalWinStatus);


            // The small window starts at 240 by 135 and sits 100 units in from the work area's
            // right and bottom edges; on a 1920 by 1040 work area at the origin, that gives Left
            // 1580 and Top 805.
            var smallWinStatus = new WindowPositionStatus();
            var workArea = SystemParameters.WorkArea;
            smallWinStatus.window = "S";
            smallWinStatus.Width = 240;
            smallWinStatus.Height = 135;
            smallWinStatus.Left = workArea.Right - 240 - 100;
            smallWinStatus.Top = workArea.Bottom - 135 - 100;
            smallWinStatus.Topmost = true;
            smallWinStatus.WindowState = ""; //init
            windowHistoryStatus.Add(smallWinStatus.window, smallWinStatus);
        }



        #region 小窗窗口

        /// <summary>
        /// Created once and cached in the field, so bindings get the same command instance each
        /// time.
        /// </summary>
        public ICommand BtnSmallwindow_Click => btnSmallwindow_click ??
            (btnSmallwindow_click = new RelayCommand(Action_SmallWindow));

        public RelayCommand<MouseEventArgs> Smallwindow_MouseMove
        {
            get
            {
                return smWindow_MouseMove ?? (smWindow_MouseMove = new RelayCommand<MouseEventArgs>(e =>
                {
                    // WPF's DragMove works only while the left button is down and throws
                    // otherwise; it returns once the button is released. The window it moves is
                    // stored by SmallwindowLoadedCommand.
                    if (e.LeftButton == MouseButtonState.Pressed)
                    {
                        srcSmallWin.DragMove();
                        e.Handled = false;
                    }
                }));
            }
        }

        /// <summary>
        /// Toggles between normal mode and small or mini mode, based on WindowShowMode; any other
        /// mode does nothing.
        /// </summary>
        public void Action_SmallWindow()
        {
            WindowPositionStatus status = new WindowPositionStatus();
            //switch to small window
            if (WindowShowMode == WindowMode.NormalWindow)
            {
                // 进入小窗模式
                WindowShowMode = WindowMode.SmallWindow;
                SmallwindowVisibility = Visibility.Visible;
                // Layout cells redraw their mic and name labels for the small layout before the
                // small window appears.
                UpdateMic_Displayname(true);
                if (!windowHistoryStatus.TryGetValue("S", out status))
                {
                    log.Error("Action_SmallWindow get small key from historyStatus failed");
                    return;
                }
                srcWin.ResizeMode = ResizeMode.NoResize;
                // The call window is minimized before the small window shows (its StateChanged
                // exits a visible small window), so only the small window stays on screen.
                WindowState = WindowState.Minimized;
                // The saved small-window position and the current hold state are passed on, so the
                // small window opens where it was left.
                showSmallwindow(status, mIsOnholdState);
            }
            else if (WindowShowMode == WindowMode.SmallWindow || WindowShowMode == WindowMode.MiniWindow)
            {
                if (!windowHistoryStatus.TryGetValue("N", out status))
                {
                    log.Error("Action_SmallWindow get normal key from historyStatus failed");
                    return;
                }
                // Mini mode is first turned back into small mode, so its size and the 93-unit Top
                // shift are undone before the small window is hidden.
                if (WindowShowMode == WindowMode.MiniWindow)
                {
                    Action_SmallMiniWindowChange();
                }
                // The Topmost flag saved for the normal window is restored, because the small
                // window forces Topmost to true. The resizing switched off for small mode comes back.
                srcWin.Topmost = status.Topmost;
                srcWin.ResizeMode = ResizeMode.CanResize;

                // 退出小窗模式
                WindowShowMode = WindowMode.NormalWindow;
                SmallwindowVisibility = Visibility.Collapsed;
                srcSmallWin.Hide();   //close window
                // After the small window is hidden, the call window's video layout is rebuilt and
                // the labels are switched back to the normal layout.
                removeChild();
                RedrawVideoLayoutInSmallWindow();
                UpdateMic_Displayname();
            }
        }

        /// <summary>
        /// Rebuilds the call window's layout. With more than one layout area, the current
        /// conference layout from AppUIState is applied again; otherwise only the camera layout is
        /// drawn.
        /// </summary>
        private void RedrawVideoLayoutInSmallWindow()
        {
            if (mlayoutAreaList.Count > 1)
            {
                onVideoLayoutChanged(AppUIState.getIntance().LayoutInfo);
            }
            else
            {
                DrawCameraVideoLayout(false);
            }
        }
        /// <summary>
        /// Shape of the callback that hands the small window a new video element together with the
        /// hold state.
        /// </summary>
        public delegate void UpdateSmallWindow<T>(T element, bool isholding = false);

        /// <summary>
        /// Chooses the video shown in the small and mini windows: the first active speaker in the
        /// stream layout, the first layout entry when none is marked active, or the local camera
        /// when the layout is empty.
        /// </summary>
        public void SmallWindowElementChanged()
        {

            if (mStreamInfo.layoutInfos.Length != 0)
            {
                var activeSpeaker = mStreamInfo.layoutInfos.Where(r => r.isActiveSpeaker).FirstOrDefault();
                if (null == activeSpeaker)
                {
                    activeSpeaker = mStreamInfo.layoutInfos[0];
                }

                FrameworkElement element = NemoServiceFactory.getNemoService().getVideoElement(activeSpeaker.dataSourceID);

                // In small or mini mode, the callback fires when the element changes or the call
                // is not on hold; while on hold with an unchanged element, the push is skipped.
                if (WindowShowMode != WindowMode.NormalWindow && (SmallWindowElement != element ||
                                                                 !mIsOnholdState))
                {
                    updateSmallVideo?.Invoke(element, mIsOnholdState);
                }
                SmallWindowElement = element;
                // The speaker name arrives Base64-encoded and is decoded for display.
                MiniWindowActiveSpeakername = UICommons.Base.Utils.DecodeBase64String(activeSpeaker.remoteName);
            }
            else
            {
                // With no remote layout, the secondary-primary camera capture is shown; only
                // outside normal mode is it pushed to the small window, along with the user's own
                // display name.
                FrameworkElement _element = NemoServiceFactory.getNemoService().getVideoElement4Camera(VideoCaptureOrdinalManaged.VideoCaptureOrdinal_SecondaryPrimary);
                SmallWindowElement = _element;
                if (WindowShowMode != WindowMode.NormalWindow)
                {
                    updateSmallVideo?.Invoke(_element, mIsOnholdState);
                    MiniWindowActiveSpeakername = AppUIState.getIntance().DisplayName;
                }
            }
        }

        /// <summary>
        /// Grid placement of a layout cell: its row and column, and the number of rows and columns
        /// it spans.
        /// </summary>
        public class LayoutElemArea
        {
            public LayoutElemArea(int r, int c, int rs, int cs)
            {
                row = r;
                column = c;
                rSpan = rs;
                cSpan = cs;
            }
            public int row { get; set; }
            public int column { get; set; }
            public int rSpan { get; set; }
            public int cSpan { get; set; }
        }

        /// <summary>
        /// Applies to every cell in the static layout-cell dictionary, which all instances share.
        /// </summary>
        private void UpdateMic_Displayname(bool isinSmall = false)
        {
            foreach (KeyValuePair<string, LayoutCell> item in mLayoutCellList)
            {
                item.Value.RefreshMic_Displayname(isinSmall);
            }
        }


        #endregion

        #region 小窗口迷你化

        public ICommand SmallMiniChanged_click => btnsmallMiniChanged_click ??
            (btnsmallMiniChanged_click = new RelayCommand(Action_SmallMiniWindowChange));

        /// <summary>
        /// Toggles the small window between its small and mini sizes, read from application
        /// resources. Each resource must exist and hold a double, or the unboxing cast throws. The
        /// "S" record and srcSmallWin must both be set.
        /// </summary>
        public void Action_SmallMiniWindowChange()
        {
            WindowPositionStatus status = new WindowPositionStatus();

            if (!windowHistoryStatus.TryGetValue("S", out status))
            {
                log.Error("Action_SmallWindow get small key from historyStatus failed");
                return;
            }
            if (WindowShowMode == WindowMode.SmallWindow)
            {                                   
                srcSmallWin.Width = (double)Application.Current.TryFindResource("miniwindowWidth");
                srcSmallWin.Height = (double)Application.Current.TryFindResource("miniwindowwHeight");

                // The Top moves 93 units down on entering mini mode and back up on leaving it, and
                // the setter stores each new value in "S". For example, a Top of 805 becomes 898
                // in mini mode and returns to 805.
                SmallwindowTop = status.Top + 93;   
                WindowShowMode = WindowMode.MiniWindow;
                SmallwindowVisibility = Visibility.Collapsed; 
                MiniWindowVisibility = Visibility.Visible;
            }
            else if (WindowShowMode == WindowMode.MiniWindow)
            {
                srcSmallWin.Width = (double)Application.Current.TryFindResource("smallWindowWidth");
                srcSmallWin.Height = (double)Application.Current.TryFindResource("smallWindowHeight");

                SmallwindowTop = status.Top - 93;
                // The "S" record's Left is applied again, restoring the stored horizontal position
                // along with the vertical one.
                SmallwindowLeft = status.Left;
                WindowShowMode = WindowMode.SmallWindow;
                SmallwindowVisibility = Visibility.Visible;
                MiniWindowVisibility = Visibility.Collapsed;
            }
        }



        #endregion

        #region 小窗的显示隐藏
        /// <summary>
        /// Bindable visibility of the small video view. The setter raises change notification even
        /// when the value is unchanged.
        /// </summary>
        public Visibility SmallwindowVisibility
        {
            get { return smallWindowVisibility; }
            set
            {
                smallWindowVisibility = value;
                RaisePropertyChanged(nameof(SmallwindowVisibility));
            }
        }

        #endregion

        #region 小窗迷你展示
        /// <summary>
        /// Visibility of the mini view, which is shown in place of the small view while in mini
        /// mode.
        /// </summary>
        public Visibility MiniWindowVisibility
        {
            get { return isminiWindowsViaibility; }
            set
            {
                isminiWindowsViaibility = value;
                RaisePropertyChanged(nameof(MiniWindowVisibility));
            }
        }

        /// <summary>
        /// Name shown in mini mode, set by SmallWindowElementChanged.
        /// </summary>
        public string MiniWindowActiveSpeakername
        {
            get { return activeSpeakername; }
            set
            {
                activeSpeakername = value;
                RaisePropertyChanged(nameof(MiniWindowActiveSpeakername));
            }
        }
        #endregion

        #region 小窗加载时将总窗口前置

        /// <summary>
        /// Runs with a window as its parameter: it brings that window to the top of the Z order and
        /// stores it as srcSmallWin, which the drag, hide and resize steps all use.
        /// </summary>
        public ICommand SmallwindowLoadedCommand
        {
            get
            {
                return msmallLoadedCommand ?? (msmallLoadedCommand = new RelayCommand<Window>(e =>
                {
                    Win32.BringWindowToTop(new WindowInteropHelper(e).Handle);
                    setSmallwindowSrcWin(e);
                }));
            }
        }

        public void setSmallwindowSrcWin(Window win)
        {
            srcSmallWin = win;
        }
        #endregion

        /// <summary>
        /// Logger named after the CallSessionWindow type.
        /// </summary>
        private static ILog log = LogManager.GetLogger(typeof(CallSessionWindow).Name);
        private static ILog mConfMgrLog = LogManager.GetLogger("ConfMgrLog");
        /// <summary>
        /// Static, so the layout-cell and user-image dictionaries are shared by every
        /// CallSessionViewModel.
        /// </summary>
        private static Dictionary<string, LayoutCell> mLayoutCellList = new Dictionary<string, LayoutCell>();
        private static Dictionary<string, BitmapImage> mLatoutCellUserImagelist = new Dictionary<string, BitmapImage>();
        private static readonly int FAILURE_CLEAN_INTERVAL = 5000;

        /// <summary>
        /// Routes the call window's Win32 messages to WindowProc. srcWin must already have a native
        /// handle, since HwndSource.FromHwnd returns null for a window without one.
        /// </summary>
        private void AddWindowProcHook()
        {
            IntPtr handle = new WindowInteropHelper(srcWin).Handle;
            HwndSource.FromHwnd(handle).AddHook(WindowProc);
        }
    }
}
