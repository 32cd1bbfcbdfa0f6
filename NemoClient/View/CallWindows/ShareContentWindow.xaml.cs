/*
 * Code-behind for a picker window where the user chooses an application window to share, shown as
 * a paged grid of live DWM thumbnails with up to 12 cells per page. The constructor sets the
 * DataContext to either the content-only view model or the call-session view model, and most
 * methods then work through their shared CommonViewModel surface (AppList, CurrentPage,
 * ShareAppSelectedItem, Action_SelectAppToShare). A SystemProcessHook reports windows being
 * created and destroyed, and most reports make the view model rebuild its app list before the
 * current page is redrawn. A redraw runs CheckPreNextPage, which fills the static SelectedHandles
 * with the page's visible apps, then HandleRefreshAll, which draws a rectangle and caption per
 * cell and registers a DWM thumbnail into it, then SetSelectRect, which outlines the selected app.
 * DWM thumbnails are unregistered before each rebuild and on closing, which is why every entry
 * keeps its thumbnail handle.
 */
using log4net;
using NemoClient.Locator;
using NemoClient.View.Utils;
using NemoClient.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Timers;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using UICommons.Base;
using WinXYSDK;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using System.ComponentModel;
namespace NemoClient.View.CallWindows
{
    /// <summary>
    /// ShareContentWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ShareContentWindow : Window
    {
        static ILog log = LogManager.GetLogger(typeof(ShareContentWindow).Name);
        private bool IsContentOnly = false;
        /// <summary>
        /// Raises the create and destroy events handled below; it is disposed in Window_Closed so
        /// callbacks stop once the window is gone.
        /// </summary>
        SystemProcessHook systemHook = new SystemProcessHook();

        public ShareContentWindow(bool isContentOnly = false)
        {
            InitializeComponent();
            // The audio checkbox starts from the app-wide setting that cbShareAudio_Click writes,
            // so the last choice carries over to the next time the window opens.
            if (AppUIState.getIntance().EnableContentAudio)
            {
                cbShareAudio.IsChecked = true;
            }
            else
            {
                cbShareAudio.IsChecked = false;
            }
            IsContentOnly = isContentOnly;
            // IsContentOnly also decides which view model UpdataApplist and
            // GiveWindowHandleToViewModel use, so it must match the DataContext chosen here.
            if (IsContentOnly)
            {
                this.DataContext = ViewModelLocator.Instance.ContentRecvVM;
            }
            else
            {
                this.DataContext = ViewModelLocator.Instance.CallSessionVM;
            }
            systemHook.WindowCreated += new SystemProcessHook.WindowCreatedEventHandler(WindowRefeashed);
            systemHook.WindowDistroyed += new SystemProcessHook.WindowDistroyedEventHandler(WindowClosed);

            // Subscribed after the DataContext is first set, so the initial assignment does not
            // call GiveWindowHandleToViewModel; Window_Loaded does that once a window handle
            // exists.
            this.DataContextChanged += ShareContentWindow_DataContextChanged;

            InitThumbnail(); //otherwise first init view is not shown
        }
        public string ParentWin { set; get; }
        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            // Dragging the title bar with the left button held moves the whole window.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        /// <summary>
        /// DWM thumbnail property flags; HandleRefreshAll ORs them into dwFlags to tell
        /// DwmUpdateThumbnailProperties which fields of the properties struct to apply.
        /// </summary>
        public const int DWM_TNP_RECTDESTINATION = 0x1;
        public const int DWM_TNP_RECTSOURCE = 0x2;
        public const int DWM_TNP_OPACITY = 0x4;
        public const int DWM_TNP_VISIBLE = 0x8;
        public const int DWM_TNP_SOURCECLIENTAREAONLY = 0x10;
        public const uint WM_KEYDOWN = 0x100;
        public const int VK_F5 = 0x74;
       
        /// <summary>
        /// HWND of this window, used as the DWM destination for every thumbnail; it is static, so
        /// all instances share it, and it is re-read before drawing because WindowInteropHelper
        /// returns zero until the native window exists.
        /// </summary>
        public static IntPtr Handle = new IntPtr();
        #region close Window

        #region Main append button

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().CloseShareContentWindow();
        }

        /// <summary>
        /// Share button: shares the selected item, as a double click in the list does.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            HandleListBoxItem_MouseDoubleClick(sender, e);
        }
        #endregion
        #region Thumbnail button
        private void cbShareAudio_Click(object sender, RoutedEventArgs e)
        {
            // Stores the checkbox state app-wide; the constructor reads it back on the next open.
            AppUIState.getIntance().EnableContentAudio = cbShareAudio.IsChecked.Value;
        }

        #endregion


        #endregion

        #region App list managment

        #region Enumerate all handle

        /// <summary>
        /// Window style bits and the GetWindowLong index for reading a window's style; TARGETWINDOW
        /// is the combination of bordered and visible.
        /// </summary>
        public const ulong WS_VISIBLE = 0x10000000;
        public const ulong WS_BORDER = 0x00800000;
        public const ulong TARGETWINDOW = WS_BORDER | WS_VISIBLE;
        public static readonly int GWL_STYLE = -16;
        #endregion

        #region List App in List Box handlers

        private void HandleListBoxItem_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            // Both type checks run independently; whichever view model is the DataContext starts
            // sharing its currently selected app.
            if(this.DataContext is CallSessionViewModel)
            {
                (this.DataContext as CallSessionViewModel).Action_SelectAppToShare();
            }
            if (this.DataContext is ContentOnlyViewModel)
            {
                (this.DataContext as ContentOnlyViewModel).Action_SelectAppToShare();
            }
        }
        //Select app
        private void ListBox_Loaded(object sender, RoutedEventArgs e)
        {
            ListBox listBox = sender as ListBox;
            if(listBox != null)
	        {
	            // The ItemsSource can be null when Loaded fires, so the selection and refresh are
	            // skipped in that case.
	            if(listBox.ItemsSource != null)
	            {
                    //watch attention, sometimes listbox.itemsource == null, will error
		            int index = 0;
		            AppInfoManagedWrapped selectapp = AppUIState.getIntance().ShareAppSelectedItem;
		            if (AppUIState.getIntance().mDualStreamState == DualStreamStateManaged.Sending && selectapp != null)
		            {
		                foreach (AppInfoManagedWrapped listitem in listBox.ItemsSource)
		                {
		                    if (listitem.AppName == selectapp.AppName && listitem.ProcessId == selectapp.ProcessId)
		                        break;
		                    index++;
		                }
		            }
		            listBox.SelectedIndex = index;

		            RefreashWindow(listBox.ItemsSource as ObservableCollection<AppInfoManagedWrapped>);
	            }
	        }

            // The cast requires the ItemsSource to raise collection-change notifications; a source
            // that does not would throw here.
            if (ListofApp.ItemsSource != null)
                ((INotifyCollectionChanged)ListofApp.ItemsSource).CollectionChanged += new NotifyCollectionChangedEventHandler(AppListCollectionChanged);
        }
        public void AppListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }
        private void RefreashWindow(ObservableCollection<AppInfoManagedWrapped> box)
        {
        } 
        #endregion

        #region app list refeash

        private void StartUpdataApplistTimer()
        {
        }

        /// <summary>
        /// Has a timer-handler signature but is also called directly with null arguments; it asks
        /// the view model picked by IsContentOnly to rebuild its app list and does nothing if the
        /// locator returns null.
        /// </summary>
        private void UpdataApplist(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (IsContentOnly)
            {
                ContentOnlyViewModel contentOnlyViewModel = ViewModelLocator.Instance.ContentRecvVM;
                if (contentOnlyViewModel != null)
                {
                    contentOnlyViewModel.DetermineApplist();
                }
            }
            else
            {
                CallSessionViewModel callSessionViewModel = ViewModelLocator.Instance.CallSessionVM;
                if (callSessionViewModel != null)
                {
                    callSessionViewModel.DetermineApplist();
                }
            }
        }
        #endregion

        #region des
        private void Window_Closed(object sender, System.EventArgs e)
        {
            // Disposing the hook stops further window create and destroy callbacks into this
            // window.
            systemHook.Dispose();
        }

        #endregion

        #region System window
        /// <summary>
        /// Called by the hook when a top-level window is created; it refreshes the app list and
        /// redraws the current page.
        /// </summary>
        private void WindowRefeashed(object sender, WindowEventArg e)
        {
            log.Info(string.Format("Handle:{0},WindowTitle:{1},ExeName:{2},Operating:Create", e.WindowHandle, e.WindowTitle, e.ExeName));
            // Windows with "word" in the title are listed again after a 2-second wait rather than
            // straight away and the page redrawn then. The timer stops itself on the first tick, so
            // it fires once.
            if (e.WindowTitle.ToLower().Contains("word"))
            {
                DispatcherTimer timer = new DispatcherTimer();
                timer.Interval = TimeSpan.FromSeconds(2);
                timer.Start();
                timer.Tick += (s, args) =>
                {
                    timer.Stop();
                    // Runs on the dispatcher once the timer fires, so the list is rebuilt and the
                    // page redrawn a second time after the delay.
                    UpdataApplist(null, null);
                    CheckPreNextPage();
                };
            }
            else
                UpdataApplist(null, null);

            // Runs in both branches, so the delayed case first redraws with the current list and
            // then again after the timer.
            CheckPreNextPage();
        }
        private void WindowClosed(object sender, WindowEventArg e)
        {
            // Events from TorreRaClient.exe do not change the list.
            if (e.ExeName.Contains("TorreRaClient.exe"))
            {
                return;
            }
            log.Info(string.Format("window handle:{0}, WindowTitle:{1},ExeName:{2},Operating:Close", e.WindowHandle, e.WindowTitle, e.ExeName));
            UpdataApplist(null, null);
            // A closed window can shrink the page count; for example 13 visible apps on page 2
            // dropping to 12 gives PageCount 1, so CurrentPage moves back to 1. With no visible
            // apps both become 0 and CheckPreNextPage returns early.
            if (CurrentPage > PageCount)
            {
                CurrentPage = PageCount;
            }

            CheckPreNextPage();
        }

        #endregion

        #region FilteSomeApp

        /// <summary>
        /// Drops entries from the list box's app list by their main window's class name or title
        /// text.
        /// </summary>
        private void FilteSomeApp()
        {
            if (ListofApp.ItemsSource != null)
            {
                var appList = ListofApp.ItemsSource as ObservableCollection<AppInfoManagedWrapped>;
                // Walks from the end so removing an item does not shift the indexes still to be
                // visited.
                for (int i = appList.Count - 1; i >= 0; i--)
                {
                    //remove some application
                    AppInfoManagedWrapped winapp = appList[i];

                    // Class names are read into a 256-character buffer.
                    StringBuilder builder = new StringBuilder(256);
                    Win32.GetClassName(winapp.HAppMainWnd, builder, builder.Capacity);

                    int iLength = Win32.GetWindowTextLength(winapp.HAppMainWnd);
                    // One extra character leaves room for the terminating null that GetWindowText
                    // writes.
                    StringBuilder sb = new StringBuilder(iLength + 1);

                    Win32.GetWindowText(winapp.HAppMainWnd, sb, sb.Capacity);

                    if (builder.ToString().Contains("ApplicationFrameWindow") || sb.ToString().ToLower().Contains("speedball"))
                    {
                        appList.Remove(appList[i]);
                    }
                }
            }
        }

        #endregion

        #endregion




        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // By Loaded the native window exists, so the view model can now receive a non-zero
            // handle.
            SwitchEnableState(true);
            GiveWindowHandleToViewModel();
             Handle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
        }

        private void ShareContentWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            GiveWindowHandleToViewModel();
        }

        //wpf init windowhandle is null, must init window show then init viewmodel
        private void GiveWindowHandleToViewModel()
        {
            // Returns early while the window has no HWND; the DataContextChanged and Loaded
            // handlers call this again later.
            IntPtr windowHandle = GetWindowHandle();
            if (windowHandle == IntPtr.Zero)
                return;
            CommonViewModel model = null;
            if (IsContentOnly)
            {
                // The cast follows IsContentOnly, so a DataContext of the other type leaves model
                // null and nothing is passed on.
                model = this.DataContext as ContentOnlyViewModel;
            }
            else
            {
                model = this.DataContext as CallSessionViewModel;
            }
            if (model == null)
                return;
            model.OnWindowHandleAvailable(windowHandle);
        }

        private IntPtr GetWindowHandle()
        {
            // For a Window, GetWindow returns the window itself; the interop handle is zero until
            // its native source is created.
            Window window = Window.GetWindow(this);
            if (window == null) return IntPtr.Zero;
            return new System.Windows.Interop.WindowInteropHelper(window).Handle;
        }
        /// <summary>
        /// Switches between the app list with an active Share button and the tip panel with a
        /// disabled one; nothing changes while the window is not visible.
        /// </summary>
        public void SwitchEnableState(bool isEnable)
        {
            if (this.Visibility == Visibility.Visible)
            {
                // Both panels are hidden first so exactly one is shown again by the branch below.
                gridList.Visibility = System.Windows.Visibility.Hidden;
                gridTip.Visibility = System.Windows.Visibility.Hidden;
                if (isEnable)
                {
                    cbShareAudio.IsEnabled = true;
                    btnShareStart.IsEnabled = true;
                    // The border is looked up in the button's template by name; if the template
                    // has none, only the brush change is skipped.
                    Border border = (Border)btnShareStart.Template.FindName("border", btnShareStart);
                    if (border != null)
                    {
                        border.Background = (SolidColorBrush)this.FindResource("loginButtonBG");
                    }
                    tbUseVoiceTip.Opacity = 0.5;

                    gridList.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    cbShareAudio.IsEnabled = false;
                    btnShareStart.IsEnabled = false;
                    Border border = (Border)btnShareStart.Template.FindName("border", btnShareStart);
                    if (border != null)
                    {
                        border.Background = (SolidColorBrush)this.FindResource("disableButtonBG");
                    }
                    tbUseVoiceTip.Opacity = 0.3;

                    gridTip.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }
        #region Thumbnail refresh 

        /// <summary>
        /// Builds the first page of thumbnails once the canvas exists; the cells are sized from
        /// borderThumb, which has its real size only after layout.
        /// </summary>
        private void canvas_Loaded(object sender, RoutedEventArgs e)
        {
            Handle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            gridList.Visibility = System.Windows.Visibility.Hidden;
            if (this.DataContext is CommonViewModel)
            {
                // InitPageItems already redraws through CheckPreNextPage, so HandleRefreshAll and
                // SetSelectRect run a second time here.
                InitPageItems();
                HandleRefreshAll();
                SetSelectRect();
            }
        }

        /// <summary>
        /// Public full refresh: trims the stored cells, rebuilds the current page, redraws it and
        /// re-outlines the selection.
        /// </summary>
        public void RefreashAppPermit()
        {
            if (this.DataContext is CommonViewModel)
            {
                InitThumbnail();
                InitPageItems();
                HandleRefreshAll();
                SetSelectRect();
            }
        }
        /// <summary>
        /// Static list of the cells on the current page, each with its app, cell id and DWM
        /// thumbnail handle; it is shared by every instance and created in ReloadBoxes, which the
        /// constructor reaches through InitThumbnail.
        /// </summary>
        public static ObservableCollection<ListItemTemplate> SelectedHandles { get; set; }

        private void InitThumbnail()
        {
            // In the constructor this is still zero because no native window exists yet; later
            // calls re-read it.
            Handle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            LoadWindows();

            // When the window is created and each time new list of windows is loaded
            // there is a need to refresh selected windows by unregistering them
            // so they can be registered to show thumbnail again

            ReloadBoxes();
            gridList.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Builds the cell rectangles for one page from borderThumb's current size with fixed
        /// margins; the RectUtils helpers are given 4 and 3 as counts, and callers index the result
        /// by cell id 0 to 11.
        /// </summary>
        private List<Win32.RectThumbnail> CreatePreset(int i)
        {
            int top = 28;
            int left = 32;
            int right = (int)borderThumb.ActualWidth - 28;
            int bottom = (int)borderThumb.ActualHeight + 32;

            List<Win32.RectThumbnail> newPreset = new List<Win32.RectThumbnail>();

            Win32.RectThumbnail rThumb = new Win32.RectThumbnail(top, left, right, bottom);

            newPreset = RectUtils.SortRects(RectUtils.SplitVertically(RectUtils.SplitHorizontaly(rThumb.AsList(), 4), 3));

            return newPreset;
        }
        /// <summary>
        /// Static map from window handle to text; LoadWindows only empties it.
        /// </summary>
        public static Dictionary<IntPtr, string> AllHandles = new Dictionary<IntPtr, string>();
        public static void LoadWindows()
        {
            AllHandles.Clear();
        }

        /// <summary>
        /// Keeps at most 12 entries, removing from the end and releasing each removed entry's DWM
        /// thumbnail first; for example 15 entries lose indexes 14, 13 and 12.
        /// </summary>
        private void ReloadBoxes()
        {
            int remain = 12;
            if (SelectedHandles == null)
                SelectedHandles = new ObservableCollection<ListItemTemplate>();

            while (remain < SelectedHandles.Count)
            {
                int num = SelectedHandles.Count - 1;
                IntPtr thumbnailHandle = SelectedHandles?[num].ThumbnailHandle ?? IntPtr.Zero;
                var currentThumbnail = SelectedHandles?[num].ThumbnailHandle;
                // Unregisters only when the stored handle is non-zero; a missing entry would yield
                // true with a zero handle.
                bool needUnregister = (currentThumbnail.HasValue ? currentThumbnail.HasValue ? currentThumbnail.GetValueOrDefault() != IntPtr.Zero : false : true);
                if (needUnregister) Win32.DwmUnregisterThumbnail(thumbnailHandle);

                SelectedHandles.RemoveAt(num);
            }
        }

        //Page indicator
        public int PageCount => (int)Math.Ceiling((double)(this.DataContext as CommonViewModel).AppList.Where(r => r.IsVisible != "hide").ToList().Count / 12);
        /// <summary>
        /// Fallback page value, returned when the DataContext is null; otherwise the view model's
        /// CurrentPage is the source of truth.
        /// </summary>
        private int currentPage = 1;
        public int CurrentPage
        {
            get
            {
                // The direct cast throws for a DataContext that is not a CommonViewModel; only a
                // null DataContext reaches the logging branch.
                CommonViewModel model = (CommonViewModel)this.DataContext;
                if (model == null)
                {
                    log.Info("Thumbnail: The viewmodel is null get CurrentPage");
                }
                else
                {
                    currentPage = model.CurrentPage;
                }
                return currentPage;
            }
            set
            {
                currentPage = value;
                CommonViewModel model = (CommonViewModel)this.DataContext;
                if (model == null)
                {
                    log.Info("Thumbnail: The viewmodel is null set currentPage");
                }
                else
                {
                    model.CurrentPage=currentPage;
                }
            }
        }
        /// <summary>
        /// Updates the paging buttons, releases the thumbnails of the cells currently stored, then
        /// rebuilds and redraws the page.
        /// </summary>
        public void InitPageItems()
        {
            CheckBtnEnable();
            foreach (ListItemTemplate templateSelected in SelectedHandles)
            {
                Win32.DwmUnregisterThumbnail(templateSelected.ThumbnailHandle);
            }
            CheckPreNextPage();
        }
        /// <summary>
        /// The white cell rectangles of the current page in cell-id order, so lstRectangle[id] is
        /// the cell with Tag id; the hover and click handlers and the thumbnail placement rely on
        /// this.
        /// </summary>
        private List<Rectangle> lstRectangle = new List<Rectangle>();
        /// <summary>
        /// Outlines the first canvas rectangle whose app matches the selected app by name, main
        /// window handle and process id. Overlay rectangles from ThumbnailZero carry no DataContext
        /// and are skipped.
        /// </summary>
        private void SetSelectRect()
        {
            CommonViewModel model = (CommonViewModel)this.DataContext;
            if (model != null)
            {
                if (model.ShareAppSelectedItem != null)
                {
                    foreach (var c in canvas.Children)
                    {
                        if (c is Rectangle)
                        {
                            Rectangle r = c as Rectangle;
                            var app = r.DataContext as AppInfoManagedWrapped;
                            if (app != null)
                            {
                                if ((app.AppName == model.ShareAppSelectedItem.AppName) && app.HAppMainWnd == model.ShareAppSelectedItem.HAppMainWnd && app.ProcessId == model.ShareAppSelectedItem.ProcessId)
                                {
                                    r.Stroke = (SolidColorBrush)this.FindResource("ThumbSelect");
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Ratio of the screen's horizontal DPI to the 96 DPI baseline, e.g. 144 DPI gives 1.5;
        /// used to turn canvas units into the pixels DWM expects.
        /// </summary>
        public double GetSystemScale()
        {
            double scale = 1;
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                scale = graphics.DpiX / 96d;
            }
            return scale;
        }
        /// <summary>
        /// Redraws the canvas from SelectedHandles: for each cell a 200x135 white rectangle and a
        /// caption, then either a live DWM thumbnail fitted inside the cell or, when no live
        /// thumbnail can be set up, a static image overlay.
        /// </summary>
        private void HandleRefreshAll()
        {
            Handle = new System.Windows.Interop.WindowInteropHelper(this).Handle;

            List<Win32.RectThumbnail> preset = CreatePreset(12);
            double scale = GetSystemScale();

            List<Win32.RectThumbnail> RectPresets = preset.Select(x => x.Scale(scale).MakeSmaller()).ToList();

            // The canvas and lstRectangle are rebuilt from scratch, so indexes in lstRectangle
            // match the cell ids of the current SelectedHandles.
            canvas.Children.Clear();
            lstRectangle.Clear();
            lstRectangle = new List<Rectangle>();
            foreach (ListItemTemplate win in SelectedHandles)
            {
                Rectangle rect = new Rectangle();
                rect.Width = 200;
                rect.Height = 135;
                rect.Stroke = Brushes.White;

                rect.StrokeThickness = 3;
                // The integer cell id; the mouse handlers compare it against ids parsed from
                // overlay tags.
                rect.Tag = win.Id;
                rect.IsHitTestVisible = true;
                rect.Fill = Brushes.White;
                rect.DataContext = win.selectedAppinfo;
                rect.MouseDown += SelectToShareWindow;
                // Passing true makes these handlers run even when another handler has already
                // marked the event handled.
                rect.AddHandler(MouseEnterEvent, new MouseEventHandler(handleMouseEnter), true);
                rect.AddHandler(MouseLeaveEvent, new MouseEventHandler(handleMouseLeave), true);
                canvas.Children.Add(rect);
                Canvas.SetTop(rect, preset[win.Id].Top);
                Canvas.SetLeft(rect, preset[win.Id].Left);

                lstRectangle.Add(rect);
                //Text
 
                TextBlock txtblk = new TextBlock(); 
                txtblk.Text = win.WindowName;
                txtblk.TextWrapping = TextWrapping.Wrap;
                txtblk.FontSize = 12;
                txtblk.Opacity = 0.8;
                txtblk.Foreground = (SolidColorBrush)this.FindResource("AppnameBrush");
                txtblk.HorizontalAlignment = HorizontalAlignment.Center;
                txtblk.VerticalAlignment = VerticalAlignment.Center;
                txtblk.TextTrimming = TextTrimming.CharacterEllipsis; 
                txtblk.TextAlignment = TextAlignment.Center;
                txtblk.MaxHeight = 18;
                txtblk.Width = 160;

                //add txtblock App name
                double recttop = Canvas.GetTop(rect);
                double rectleft = Canvas.GetLeft(rect);
                double txtblkWidth = txtblk.Width;
                // Centers the 160-wide caption under the 200-wide cell: left + (100 - 80) = left +
                // 20.
                double txtblkLeft = rectleft + (100 - txtblkWidth / 2);
                canvas.Children.Add(txtblk);
                Canvas.SetLeft(txtblk, txtblkLeft);
                // Places the caption just below the cell, 139 units under its top.
                Canvas.SetTop(txtblk, recttop + 125 + 14);
                
                // Any earlier registration is released first, since each DwmRegisterThumbnail call
                // creates a new thumbnail handle.
                if (win.ThumbnailHandle != IntPtr.Zero)
                    Win32.DwmUnregisterThumbnail(win.ThumbnailHandle);

                // With no window handle there is nothing to register, so the stored image is shown
                // with a border and stretched.
                if (win.Handle == IntPtr.Zero)
                {
                    ThumbnailZero(rect, win, preset, false);
                    continue;
                }

                // Registers the app window as a live thumbnail source drawn into this window; hr 0
                // means success.
                int hr = Win32.DwmRegisterThumbnail(Handle, win.Handle, out var pthumb);

                win.ThumbnailHandle = pthumb;

                if (hr == 0)
                {
                    // If the source size cannot be read, the stored image is shown instead,
                    // without a border and unstretched.
                    int check = Win32.DwmQueryThumbnailSourceSize(win.ThumbnailHandle, out var size);
                    if (check != 0)
                    {
                        log.Error($"DwmQueryThumbnailSourceSize return error code:{check}");
                        ThumbnailZero(rect, win, preset, true);
                        continue;
                    }
                    
                    // A zero width or height leaves only the plain cell; skipping here also keeps
                    // the ratios below from dividing by zero.
                    if (size.x ==0 || size.y == 0)
                    {
                        log.Error("After DwmQueryThumbnailSourceSize the value size.x or size.y is zero");
                        continue;
                    }

                    // Destination in pixels, inset 15 on each side: with scale 1 and a cell at top
                    // 28, left 32, this gives top 75, left 47, bottom 180, right 217, a 170x105
                    // box.
                    int top = (int)((preset[win.Id].Top + 32) * scale) + 15;
                    int left = (int)(Canvas.GetLeft(lstRectangle[win.Id]) * scale) + 15;
                    int bottom = (int)((Canvas.GetTop(lstRectangle[win.Id]) + 135 + 32) * scale) - 15;

                    int right = (int)((Canvas.GetLeft(lstRectangle[win.Id]) + 200) * scale) - 15;
                    Win32.RectThumbnail VisibleBound = new Win32.RectThumbnail();
                    VisibleBound.Top = top;
                    VisibleBound.Left = left;
                    VisibleBound.Bottom = bottom;
                    VisibleBound.Right = right;
                    int DwmToNewWidth = VisibleBound.Right - VisibleBound.Left;
                    int DwmToNewHeight = VisibleBound.Bottom - VisibleBound.Top;
                    double DwmRatio = (double)(size.x) / (size.y);
                    double DwmToNewRatio = (double)(DwmToNewWidth) / (DwmToNewHeight);
                    double DwmNewWidth = size.x * ((double)DwmToNewHeight / size.y);
                    double DwmNewHeight = size.y * ((double)DwmToNewWidth / size.x);
                    // Keeps the source's aspect ratio inside the box. A 1920x1080 source (1.78 >
                    // 1.62) gets height 170*1080/1920 = 95 and trims (105-95)/2 = 5 from top and
                    // bottom; a 1000x1000 source gets width 105 and trims 32 from each side.
                    if (DwmRatio > DwmToNewRatio)
                    {
                        int fittedHeight = DwmToNewWidth * size.y / size.x;
                        int verticalTrim = (DwmToNewHeight - fittedHeight) / 2;
                        VisibleBound.Top += verticalTrim;
                        VisibleBound.Bottom -= verticalTrim;
                    }
                    else
                    {
                        int fittedWidth = size.x * DwmToNewHeight / size.y;
                        int horizontalTrim = (DwmToNewWidth - fittedWidth) / 2;
                        VisibleBound.Left += horizontalTrim;
                        VisibleBound.Right -= horizontalTrim;
                    }
                    // Shows the whole source window, not only its client area, fully opaque and
                    // visible, at the fitted destination.
                    Win32.DWM_THUMBNAIL_PROPERTIES dwmthp = new Win32.DWM_THUMBNAIL_PROPERTIES
                    {
                        dwFlags = DWM_TNP_RECTDESTINATION | DWM_TNP_SOURCECLIENTAREAONLY | DWM_TNP_OPACITY | DWM_TNP_VISIBLE,
                        fSourceClientAreaOnly = false,
                        fVisible = true,
                        opacity = 255,

                        rcDestination = VisibleBound
                    };
                    Win32.DwmUpdateThumbnailProperties(win.ThumbnailHandle, ref dwmthp);
                }
            }
        }
        /// <summary>
        /// Draws a 180x105 image of the app's stored thumbnail inset by 10 inside the cell, on top
        /// of the white rectangle. zeroThickness true means no border and no stretching. Its tag is
        /// the cell id plus "Notchange", so the handlers below act on the underlying cell
        /// rectangle.
        /// </summary>
        private void ThumbnailZero(Rectangle rect,ListItemTemplate win, List<Win32.RectThumbnail> preset,bool zeroThickness = false)
        {
            Rectangle newRect = new Rectangle();
            newRect.Width = 180;
            newRect.Height = 105;
            newRect.Stroke = Brushes.White;
            newRect.IsHitTestVisible = true;
            newRect.StrokeThickness = zeroThickness ? 0 : 3;
            newRect.Fill =
                new ImageBrush
                {
                    ImageSource = win.Thumbnail,
                    Stretch = zeroThickness ? Stretch.None : Stretch.Fill,
                };
            rect.DataContext = win.selectedAppinfo;
            newRect.MouseDown += SelectToShareWindow;
            newRect.AddHandler(MouseEnterEvent, new MouseEventHandler(handleMouseEnter), true);
            newRect.AddHandler(MouseLeaveEvent, new MouseEventHandler(handleMouseLeave), true);
            newRect.Tag = win.Id + "Notchange";
            canvas.Children.Add(newRect);
            Canvas.SetTop(newRect, preset[win.Id].Top + 10);
            Canvas.SetLeft(newRect, preset[win.Id].Left + 10);
        }
        /// <summary>
        /// For an overlay, the cell id is read back from the text before "Notchange" (e.g.
        /// "3Notchange" gives 3) and the matching cell rectangle is painted white; otherwise the
        /// sender itself is.
        /// </summary>
        private void handleMouseLeave(object sender, MouseEventArgs e)
        {
            Rectangle rangle = sender as Rectangle;
            string tag = rangle.Tag.ToString();
            if (tag.Contains("Notchange"))
            {
                int index = tag.LastIndexOf("Notchange");
                // Requires at least one character before the marker so there is an id to parse.
                if (index > 0)
                {
                    int id = Convert.ToInt32(tag.Substring(0, index));
                    foreach (var r in lstRectangle)
                    {
                        int curentTag = (int)r.Tag;
                        if (curentTag == id)
                        {
                            r.Fill = new SolidColorBrush(Colors.White);
                        }
                    }
                }
            }
            else
            {
                rangle.Fill = new SolidColorBrush(Colors.White);
            }
        }

        /// <summary>
        /// Same tag lookup as handleMouseLeave, but fills the matching cell with the hover brush.
        /// </summary>
        private void handleMouseEnter(object sender, MouseEventArgs e)
        {
            Rectangle rangle = sender as Rectangle;
            string tag = rangle.Tag.ToString();
            if (tag.Contains("Notchange"))
            {
                int index = tag.LastIndexOf("Notchange");
                if (index > 0)
                {
                    int id = Convert.ToInt32(tag.Substring(0, index));
                    foreach (var r in lstRectangle)
                    {
                        int curentTag = (int)r.Tag;
                        if (curentTag == id)
                        {
                            r.Fill = (SolidColorBrush)this.FindResource("ThumbMouseon");
                        }
                    }
                }
            }
            else
            {
                rangle.Fill = (SolidColorBrush)this.FindResource("ThumbMouseon");
            }
        }
        /// <summary>
        /// Resets every rectangle's border to white, outlines the clicked cell (or the cell under a
        /// clicked overlay) and makes its app the view model's selection; a double click also
        /// starts sharing it. If no app is found, a new empty AppInfoManagedWrapped is selected.
        /// </summary>
        private void SelectToShareWindow(object sender, MouseButtonEventArgs e)
        {
            AppInfoManagedWrapped data = new AppInfoManagedWrapped();
            foreach (var c in canvas.Children)
            {
                if (c is Rectangle)
                {
                    Rectangle r = c as Rectangle;
                    r.Stroke = new SolidColorBrush( Colors.White);
                }
            }
            Rectangle rangle = sender as Rectangle;
            string tag = rangle.Tag.ToString();
            if (tag.Contains("Notchange"))
            {
                int index = tag.LastIndexOf("Notchange");
                if (index > 0)
                {
                    int id = Convert.ToInt32(tag.Substring(0, index));
                    foreach (var r in lstRectangle)
                    {
                        int curentTag = (int)r.Tag;
                        if (curentTag == id)
                        {
                            if (r.DataContext != null)
                            {
                                data = (AppInfoManagedWrapped)r.DataContext;
                            }
                            r.Stroke = new SolidColorBrush(Colors.White);
                            r.Stroke = (SolidColorBrush)this.FindResource("ThumbSelect");
                        }
                    }
                }
            }
            else
            {
                if (rangle.DataContext != null)
                {
                    data = (AppInfoManagedWrapped)rangle.DataContext;
                }
                rangle.Stroke = new SolidColorBrush(Colors.White);
                rangle.Stroke = (SolidColorBrush)this.FindResource("ThumbSelect");
            }
            (this.DataContext as CommonViewModel).ShareAppSelectedItem = data;
            if (e.ClickCount == 2)
            {
                (this.DataContext as CommonViewModel).Action_SelectAppToShare(data);
            }
            // Marking the event handled stops it from bubbling further up the visual tree.
            e.Handled = true;
        }
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Releases every live thumbnail before the window goes away.
            foreach (ListItemTemplate templateSelected in SelectedHandles)
            {
                Win32.DwmUnregisterThumbnail(templateSelected.ThumbnailHandle);
            }
        }

        /// <summary>
        /// Clamps CurrentPage to PageCount, then enables Next only before the last page and
        /// Previous only after the first; with 3 pages, page 2 enables both.
        /// </summary>
        private void CheckBtnEnable()
        {
            if (CurrentPage > PageCount)
            {
                CurrentPage = PageCount;
            }
            if (CurrentPage == PageCount)//last page
            {
                BtnNext.IsEnabled = false;
                if (CurrentPage == 1)//First page
                {
                    BtnPrevious.IsEnabled = false;
                }
                else
                {
                    BtnPrevious.IsEnabled = true;
                }
            }
            else if (CurrentPage < PageCount)//Middle page
            {

                if (CurrentPage == 1)//First page
                {
                    BtnPrevious.IsEnabled = false;
                    BtnNext.IsEnabled = true;
                }
                else
                {
                    BtnPrevious.IsEnabled = true;
                    BtnNext.IsEnabled = true;
                    log.Info($"Thumbnail: The current page is {currentPage},and Pagecount is {PageCount}.");
                }
            }
        }
        /// <summary>
        /// Rebuilds the current page: releases the old thumbnails, refills SelectedHandles with up
        /// to 12 visible apps, then redraws and outlines the selection. A page of 0 or less does
        /// nothing.
        /// </summary>
        private void CheckPreNextPage()
        {
            if (CurrentPage <= 0) { return; }

            CheckBtnEnable();

            foreach (ListItemTemplate templateSelected in SelectedHandles)
            {
                Win32.DwmUnregisterThumbnail(templateSelected.ThumbnailHandle);
            }
            SelectedHandles.Clear();
            int firstPosition = 1;
            // First position of the page, counted from 1 over visible apps only: page 2 starts at
            // 13.
            firstPosition = (CurrentPage - 1) * 12 + 1;
            int position = 0;
            int cellId = 0;
            foreach (AppInfoManagedWrapped view in (this.DataContext as CommonViewModel).AppList)
            {
                position++;
                // Hidden apps take back their position, so they neither count toward the page
                // start nor get a cell.
                if (view.IsVisible.Equals("hide"))
                {
                    position--;
                    continue;
                }
                if (position < firstPosition)
                {
                    continue;
                }
                if (SelectedHandles.Count < 12)
                {
                    // cellId runs 0..11 per page and indexes the 12-cell preset and lstRectangle.
                    SelectedHandles.Add(new ListItemTemplate(cellId, view.HAppMainWnd, view.AppName, view.Thumbnail, view));
                    cellId++;
                }
                else
                {
                    break;
                }
            }
            HandleRefreshAll();
            SetSelectRect();
        }
        private void PreviousClick(object sender, RoutedEventArgs e)
        {
            // Previous is disabled on page 1 by CheckBtnEnable, so a click normally comes from a
            // later page.
            CurrentPage--;
            if (CurrentPage < 0)
            {
                CurrentPage = 1;
            }
            CheckPreNextPage();
        }

        private void NextClick(object sender, RoutedEventArgs e)
        {
            // Next is clamped to the last page before the page is rebuilt.
            CurrentPage++;
            if (CurrentPage > PageCount)
            {
                CurrentPage = PageCount;
            }
            CheckPreNextPage();
        }
        #endregion
    }
}
