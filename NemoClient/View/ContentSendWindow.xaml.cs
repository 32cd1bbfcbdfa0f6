/*
 * Keeps a topmost, maximized window over the screen while this client sends content in a call. The
 * window also runs a hidden management bar and lets the user stop sharing. The constructor picks
 * the view model, then starts two 100 ms timers and installs a low-level keyboard hook. One timer
 * slides ManagerBar in while the pointer is over the toolbar or AppUIState.bActiveUCToolBar is
 * set, and out after an idle run. The other pushes the cursor off the top edge of its screen, and
 * the hook pauses on Alt+Tab and resumes on Alt release. Window_Loaded positions the window and
 * subscribes to toolbar callbacks; Window_Closed stops capture and the dual stream, closes
 * companion windows, stops both timers and removes the hook.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using NemoClient.ViewModel;
using NemoClient.Locator;
using NemoFramework.Service;
using System.Windows.Interop;
using WinXYSDK;
using System.Drawing;
using static UICommons.Base.Win32;

using log4net;
using System.Linq.Expressions;
using UICommons.Win32;
using NemoClient.Controls.UserControl;
using System.Timers;
using GalaSoft.MvvmLight.Ioc;
using NemoFramework.Utils.Common;
using System.Security.Policy;

namespace NemoClient.View
{
    /// <summary>
    /// Interaction logic for ContentSendWindow.xaml
    /// </summary>
    public partial class ContentSendWindow : Window
    {
        private static ILog log = LogManager.GetLogger(typeof(ContentSendWindow).Name);
        private static int DEFAULT_CLIENT_ID = 0;
        // 管理栏强制静默
        private System.Timers.Timer managerBarTimer;
        // 鼠标检测强制静默
        private System.Timers.Timer checkMouseTimer;

        //新增UC_toolbar监听
        private uint managerBarTimerCnt = 0;
        /// <summary>
        /// Set by the uc_toolbar MouseEnterCB and MouseLeaveCB handlers, and read on each
        /// manager-bar tick inside Dispatcher.Invoke.
        /// </summary>
        private bool managerBarMouseIn = false;

        //布局相关属性
        private bool IsContentOnly;
        //增加鼠标不动或非激活激活状态判断
        private const int showBartoolTimesCnt = 30;
        /// <summary>
        /// The fully hidden top margin of ManagerBar; the hide step in OnManagerBarEvent clamps to
        /// it and stops there.
        /// </summary>
        private const double toolBarTopMargin = -82;
        /// <summary>
        /// Returning true tells EnumWindows to go on to the next top-level window.
        /// </summary>
        private static bool CaptureEnumWindowsProc(int handle, IntPtr param)
        {
            GCHandle callback_handle = GCHandle.FromIntPtr(param);
            return true;
        }

        /// <summary>
        /// Holds this window for the EnumWindows call in the constructor and is released with Free
        /// in Window_Closed.
        /// </summary>
        private GCHandle gch;

        public ContentSendWindow(bool isContentOnly = false)
        {
            gch = GCHandle.Alloc(this);
            CallBack myCallBack = new CallBack(CaptureEnumWindowsProc);
            EnumWindows(myCallBack, GCHandle.ToIntPtr(gch));

            // Must come before any use of uc_toolbar, which is created from XAML here.
            InitializeComponent();

            IsContentOnly = isContentOnly;

            // A content-only window binds to ContentRecvVM; otherwise it binds to CallSessionVM.
            // The same flag later decides which view model's toolbar is hidden in Show and shown
            // again in Window_Closed.
            if (isContentOnly)
            {
                uc_toolbar.Tag = "1"; // 用于标记窗口类型
                this.DataContext = ViewModelLocator.Instance.ContentRecvVM;
            }
            else
            {
                uc_toolbar.Tag = "0"; // 用于标记窗口类型
                this.DataContext = ViewModelLocator.Instance.CallSessionVM;
            }

            this.Topmost = true;

            // The timer object must exist before startManagerBarTimer, which attaches its handler
            // and starts it.
            managerBarTimer = new System.Timers.Timer();
            startManagerBarTimer();//定时器启动开始运行

            StartMouseCheckTimer();

            //设置标题
            if (!VersionUtil.CustomerizedKey.Equals(VersionUtil.XYLinkCustomizedName))
            {

                // When the customized key matches none of these names, the title set in XAML
                // stays.
                if (VersionUtil.CustomerizedKey.Equals(VersionUtil.YSXCustomizedName))
                {
                    this.Title = Application.Current.FindResource("CUSTOM_YSX_TITLE") as string;

                }
                else if (VersionUtil.CustomerizedKey.Equals(VersionUtil.VmeetingCustomizedName))
                {
                    this.Title = Application.Current.FindResource("CUSTOM_VMEETING_TITLE") as string;

                }
                else if (VersionUtil.CustomerizedKey.Equals(VersionUtil.RFLinkCustomizedName))
                {
                    this.Title = Application.Current.FindResource("CUSTOM_RFLINK_TITLE") as string;

                }
                else if (VersionUtil.CustomerizedKey.Equals(VersionUtil.CASLinkCustomizedName))
                {
                    this.Title = Application.Current.FindResource("CUSTOM_CASLINK_TITLE") as string;
                }
            }

            // The hook is installed from the constructor, so it is active from creation until
            // FreeHook runs in Window_Closed.
            KeyboardHook();
            ResetToolBar();
        }

        #region 操作

        /// <summary>
        /// 监听全局键盘
        /// </summary>
        private const int WH_KEYBOARD_LL = 13;
        /// <summary>
        /// Message ids that the low-level hook receives as wParam.
        /// </summary>
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_SYSKEYUP = 0x0105;
        private const int VK_MENU = 0x12;
        private const int VK_ALT = 0xA4; //左alt键
        private const int VK_ALT2 = 0xA5;//右alt键
        private const int VK_TAB = 0x09;
        //回调
        private HookHandlerDelegate proc;
        //键盘钩子ID
        private IntPtr hookID = IntPtr.Zero;

        /// <summary>
        /// This hides Window.Show rather than overriding it. The main toolbar is hidden only when
        /// Show is called through a ContentSendWindow reference.
        /// </summary>
        public void Show()
        {
            if (IsContentOnly)
            {
                ViewModelLocator.Instance.ContentRecvVM.HideToolBarWithAnimation();
            }
            else
            {
                ViewModelLocator.Instance.CallSessionVM.HideToolBarWithAnimation();
            }
            base.Show();       
        }

        public void StopSending()
        {
            // A CallIndex of -1 means there is no call, so there is no stream to stop.
            if (AppUIState.getIntance().CallIndex != -1)
            {
                NemoServiceFactory.getNemoService().dualStreamStop(AppUIState.getIntance().CallIndex, DualStreamModeManaged.DUALSTREAM_1080P, DualStreamTypeManaged.DUALSTREAM_PROTOCOL_HD_H264);
            }
            else
            {
                log.Info("StopSendingContentExecute invalid call index");
            }
        }



        private void startManagerBarTimer()
        {
            // This adds a handler on each call, so the method must run only once per timer; the
            // constructor calls it once.
            this.managerBarTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnManagerBarEvent);
            this.managerBarTimer.Interval = 100;
            managerBarTimer.AutoReset = true;
            managerBarTimer.Enabled = true;
            managerBarTimer.Start();
        }

        /// <summary>
        /// Elapsed fires on a thread-pool thread, so all margin and toolbar work is marshalled to
        /// the UI thread. Once managerBarTimerCnt reaches 30 idle ticks (about 3 s), the bar moves
        /// up 14 per tick and clamps at -82. From the resting 10 that runs 10, -4, -18, -32, -46,
        /// -60, -74, then -88, which clamps to -82, so hiding takes 7 ticks.
        /// </summary>
        private void OnManagerBarEvent(object source, ElapsedEventArgs e)
        {
            this.Dispatcher.Invoke(
                         new Action(() =>
                         {
                         if (this.managerBarMouseIn || AppUIState.getIntance().bActiveUCToolBar)
                         {
                             Thickness margin = ManagerBar.Margin;
                             // Each tick from a negative top adds 28. Any overshoot past 0 snaps
                             // to the resting margin of 10. For example, -82 → -54 → -26 → 2,
                             // which snaps to 10, so the bar is shown in 3 ticks. Each step restarts
                             // the idle count, so the hide step below does not undo it.
                             if (margin.Top < 0)
                             {
                                 margin.Top += 28;
                                 this.managerBarTimerCnt = 0;
                                 if (margin.Top > 0)
                                 {
                                     margin.Top = 10;
                                 }
                                 ManagerBar.Margin = margin;
                             }
                             else
                             {
                                 // When the bar is fully shown, the toolbar activation request is
                                 // cleared. The counter is reset every tick while the pointer
                                 // stays inside, so the bar does not hide under it.
                                 AppUIState.getIntance().bActiveUCToolBar = false;
                                 this.managerBarTimerCnt = 0;
                             }

                         }

                         if (this.managerBarTimerCnt >= showBartoolTimesCnt)
                         {
                             Thickness margin = ManagerBar.Margin;
                             if (margin.Top > toolBarTopMargin)
                             {
                                 // Pop-ups belonging to the toolbar are closed before the bar
                                 // starts sliding away.
                                 this.uc_toolbar.HidePop();

                                 margin.Top -= 14;
                                 if (margin.Top < toolBarTopMargin)
                                 {
                                     margin.Top = toolBarTopMargin;
                                 }
                                 ManagerBar.Margin = margin;
                             }
                             else
                             {
                                 // Once the bar is fully hidden, the tick ends here without
                                 // incrementing, so the counter stays at its threshold instead of
                                 // growing.
                                 return;

                             }
                         }
                         this.managerBarTimerCnt++;
                         }
                     )
                 );
        }

        private void BtnStopShare_Click(object sender, RoutedEventArgs e)
        {
            log.Info("StopSendingContentExecute");
            // Close then raises Window_Closed, which also stops the dual stream when a call index
            // is set.
            StopSending();
            this.Close();
        }
        private void ManagerBar_MouseEnter(object sender, RoutedEventArgs e)
        {
            managerBarMouseIn = true;
        }
        private void ManagerBar_MouseLeave(object sender, RoutedEventArgs e)
        {
            managerBarMouseIn = false;
        }
        /// <summary>
        /// Runs every teardown step for the window. Both view models get currentShareCategory -1,
        /// and sharing state is set to NONE. Companion windows are closed and capture is stopped
        /// only while a call exists. The toolbar subscriptions made in Window_Loaded are removed,
        /// and the keyboard hook is released last.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // Balances the GCHandle.Alloc in the constructor; freeing it a second time would
            // throw.
            gch.Free();
            ViewModelLocator.Instance.CallSessionVM.currentShareCategory = -1;
            ViewModelLocator.Instance.ContentRecvVM.currentShareCategory = -1;
            if (AppUIState.getIntance().CallIndex != -1)
            {
                AppUIState.getIntance().CloseWhiteboardWindow();
                AppUIState.getIntance().CloseShareCameraWindow();
                AppUIState.getIntance().CloseShareMediaWindow();

                NemoServiceFactory.getNemoService().stopScreenCapture();

                NemoServiceFactory.getNemoService().dualStreamStop(AppUIState.getIntance().CallIndex, DualStreamModeManaged.DUALSTREAM_1080P, DualStreamTypeManaged.DUALSTREAM_PROTOCOL_HD_H264);

            }
            else
            {
                log.Info("StopSendingContentExecute invalid call index");
            }

            AppUIState.getIntance().UIDualStreamSharingType = UIDualStreamSharingType.NONE;
            this.managerBarTimer.Stop();
            // Both timers are stopped here, so neither keeps firing against a closed window.
            this.checkMouseTimer.Stop();
            AppUIState.getIntance().CloseContentSendWindow();
            AppUIState.getIntance().CloseAnnotationWindow();
            //关闭内容窗口时，显示主界面工具栏
            if (IsContentOnly)
            {
                ViewModelLocator.Instance.ContentRecvVM.ShowToolBarWithAnimation();
            }
            else
            {
                ViewModelLocator.Instance.CallSessionVM.ShowToolBarWithAnimation();
            }

            uc_toolbar.MouseEnterCB -= ManagerBar_MouseEnter;
            uc_toolbar.MouseLeaveCB -= ManagerBar_MouseLeave;
            FreeHook();
        }

        private void BtnAnnotationBoard_Click(object sender, RoutedEventArgs e)
        {
            log.Info("BtnAnnotationBoard_Click");
            // The annotation window toggles its toolbar when it is already visible; otherwise
            // annotation is started.
            if (AppUIState.getIntance().AnnotationWindow.Visibility == Visibility.Visible)
            {
                AppUIState.getIntance().AnnotationWindow.SwithToolbar();
            }
            else {
                AppUIState.getIntance().StartAnnotation();
            }

        }


        /// <summary>
        /// The window is minimized, moved to the stored rectangle's corner and then maximized, so
        /// the maximized window fills the screen at that position.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            System.Drawing.Rectangle rect = DataManager.GetInstance().Rect;
            WindowState = WindowState.Minimized;
            Left = rect.Left;
            Top = rect.Top;
            if (WindowState != WindowState.Maximized)
            {
                WindowState = WindowState.Maximized;
            }
            WindowInteropHelper wih = new WindowInteropHelper(this);
            // The native handle exists only once the window is loaded, which is why this call and
            // SetWindowStyle happen here rather than in the constructor.
            NemoServiceFactory.getNemoService().AppSharingIgnoreCoveredWindow(wih.Handle, true);
            // WS_EX_TOOLWINDOW keeps the window off the taskbar and out of the Alt+Tab list.
            SetWindowStyle();
            // These subscriptions are matched by the removals in Window_Closed.
            uc_toolbar.MouseEnterCB += ManagerBar_MouseEnter;
            uc_toolbar.MouseLeaveCB += ManagerBar_MouseLeave;
            

        }

        private void SetWindowStyle()
        {
            WindowInteropHelper wh = new WindowInteropHelper(this);
            // Reads the existing extended style and ORs in the new flag, so other extended styles
            // are kept.
            int currentWindowStyle = (int)GetWindowLong(wh.Handle, WindowOptions.GWL_EXSTYLE);
            currentWindowStyle |= WindowOptions.WS_EX_TOOLWINDOW;
            SetWindowLong(wh.Handle, WindowOptions.GWL_EXSTYLE, (IntPtr)currentWindowStyle);
        }

        /// <summary>
        /// Before loading this does nothing, because Window_Loaded applies the rectangle from
        /// DataManager at that point.
        /// </summary>
        public void SetLocation(System.Drawing.Rectangle rect)
        {
            if (this.IsLoaded)
            {
                WindowState = WindowState.Minimized;
                Left = rect.Left;
                Top = rect.Top;
                if (WindowState != WindowState.Maximized)
                {
                    WindowState = WindowState.Maximized;
                }
            }
        }

        /// <summary>
        /// 鼠标定位
        /// </summary>
        private void StartMouseCheckTimer()
        {
            checkMouseTimer = new System.Timers.Timer();
            checkMouseTimer.Elapsed += new System.Timers.ElapsedEventHandler(onMouselocate);
            checkMouseTimer.Interval = 100;
            checkMouseTimer.AutoReset = true;
            checkMouseTimer.Enabled = true;
            checkMouseTimer.Start();
        }

        /// <summary>
        /// Runs on a timer thread and uses only WinForms cursor and screen calls, so no dispatcher
        /// is needed. If the cursor is within 5 pixels of the top of its own screen, it moves down
        /// 5. For example, on a screen whose top is 0, a cursor at y=3 goes to y=8, and on a screen
        /// whose top is -1080 the trigger is any y below -1075.
        /// </summary>
        private void onMouselocate(object sender, ElapsedEventArgs e)
        {
            System.Drawing.Point pt = System.Windows.Forms.Cursor.Position;
            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromPoint(pt);
            int y = screen.Bounds.Y;
            if (pt.Y < y + 5)
            {
                pt.Y += 5;
                SetCursorPos(pt.X, pt.Y);
            }
        }
        #endregion

        /// <summary>
        /// Categories 0 and 4 show the pause button, and every other category hides it. The toolbar
        /// is then reset so the new layout takes effect. Only a whole-screen share (0) is framed,
        /// in the colour the toolbar gives ContentSendBorderBrush.
        /// </summary>
        public void SetShareCategory(int category)
        {
            // The category is stored on the toolbar before the Reset at the end, so the reset
            // layout uses it.
            uc_toolbar.shareCategory = category;
            bdContentSend.Visibility = category == 0 ? Visibility.Visible : Visibility.Collapsed;
            switch (category)
            {
                //得到当前（category）共享类型布局，与云屏云白板不走右侧退出按钮
                case 0:
                    {
                        ShowPauseButton(true);
                    } break;
                case 4:
                    {
                        ShowPauseButton(true);
                    } break;
                default:
                    {
                        ShowPauseButton(false);
                    } break;
            }

            ResetToolBar();
        }

        public void ResetToolBar()
        {
            uc_toolbar.Reset();
        }

        public void ShowPauseButton(bool isShow = true)
        {
            uc_toolbar.NeedPauseButton(isShow);
        }

        /// <summary>
        /// 添加键盘监控
        /// </summary>
        private void KeyboardHook()
        {
            // Keeping the delegate in a field stops the garbage collector from reclaiming it while
            // the native hook still points to it.
            proc = HookCallback;
            using (Process curProcess = Process.GetCurrentProcess())
            {
                try
                {
                    using (ProcessModule curModule = curProcess.MainModule)
                    {
                        // The last argument of 0 makes this a global low-level hook. A failure is
                        // logged with the Win32 error code and leaves hookID as IntPtr.Zero.
                        hookID = NativeMethods.SetWindowsHookEx(WH_KEYBOARD_LL,
                    proc, NativeMethods.GetModuleHandle(curModule.ModuleName), 0);
                        if (hookID == IntPtr.Zero)
                        {
                            uint errorCode = NativeMethods.GetLastError();
                            log.Error(String.Format("SetWindowsHookEx return error code:{0} ", errorCode));
                        }
                    }
                }
                catch (Exception e)
                {
                    log.Error(String.Format("exception in KeyboardHook is:{0}", e.ToString()));
                    // When reading the main module throws, the hook is installed again with a null
                    // module handle.
                    hookID = NativeMethods.SetWindowsHookEx(WH_KEYBOARD_LL,
                proc, IntPtr.Zero, 0);
                }
                log.Info(String.Format("set hook SetWindowsHookEx,hookID: {0}", hookID));
            }
        }

        /// <summary>
        /// A negative nCode is only passed on. Every event goes on to CallNextHookEx, so no
        /// keystroke is swallowed; key-up events go to the resume check and key-down events to the
        /// pause check.
        /// </summary>
        private int HookCallback(int nCode, int wParam, IntPtr lParam)
        {
            KBDLLHOOKSTRUCT lpHookStruct = (KBDLLHOOKSTRUCT)Marshal.PtrToStructure(lParam, typeof(KBDLLHOOKSTRUCT));
            if (nCode >= 0 && (wParam == WM_KEYUP || wParam == WM_SYSKEYUP))
            {
                CheckModifiersUp(lpHookStruct);
            }
            if (nCode >= 0 && (wParam == WM_KEYDOWN || wParam == WM_SYSKEYDOWN))
            {
                CheckModifiersDown(lpHookStruct);
            }
            return NativeMethods.CallNextHookEx(hookID, nCode, wParam, lParam);
        }

        /// <summary>
        /// 上下文控制中,检测alt键是否按下
        /// </summary>
        /// <param name="hookStruct"></param>
        private void CheckModifiersUp(KBDLLHOOKSTRUCT hookStruct)
        {
            // Releasing either the left or the right Alt key resumes sharing, whether or not Tab
            // was pressed while it was held.
            if (hookStruct.vkCode == VK_ALT || hookStruct.vkCode == VK_ALT2)
            {
                uc_toolbar.btnResume_Click(null, null);
                log.Info("call uc_toolbar.btnResume_Click");
            }

        }

        //上下文控制中,检测alt键是否被按着
        private void CheckModifiersDown(KBDLLHOOKSTRUCT hookStruct)
        {
            // The high bit 0x8000 from GetKeyState means the key is down. The generic Alt code is
            // checked first and the left and right codes after, and Tab with any of them held
            // pauses sharing.
            if ((NativeMethods.GetKeyState(VK_MENU) & 0x8000) != 0)
            {

                if (hookStruct.vkCode == VK_TAB)
                {
                    uc_toolbar.btnPause_Click(null, null);
                    log.Info("call uc_toolbar.btnPause_Click()");
                }
            }
            else if ((NativeMethods.GetKeyState(VK_ALT) & 0x8000) != 0 || (NativeMethods.GetKeyState(VK_ALT2) & 0x8000) != 0)
            {
                if (hookStruct.vkCode == VK_TAB)
                {
                    uc_toolbar.btnPause_Click(null, null);
                    log.Info("call uc_toolbar.btnPause_Click()");
                }
            }
        }

        private void FreeHook()
        {
            // Called from Window_Closed and removes the hook installed in the constructor.
            NativeMethods.UnhookWindowsHookEx(hookID);
            log.Info(String.Format("Free hook hookid: {0}", hookID));
        }
    }
}
