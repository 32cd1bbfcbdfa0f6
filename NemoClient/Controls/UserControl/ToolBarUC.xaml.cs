/*
 * Code-behind for a sharing toolbar with two layouts chosen by its Tag: "1" gives the narrower
 * content-only layout tied to ContentRecvVM, and any other value gives the call layout tied to
 * CallSessionVM. The control stays hidden from construction until Loaded has applied the layout
 * and read the current title. Pause and resume keep the local flag, the view-model title and tip
 * colours, and the sending state in step, then report the new state through UpdatePauseState.
 * Mouse enter and leave are passed on through the public callbacks, and hovering over the left
 * border is tracked in MouseInLeft.
 */
using log4net;
using NemoClient.Locator;
using NemoClient.ViewModel;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NemoClient.View;
using System.Windows.Media;
using System.Windows.Media.Effects;


namespace NemoClient.Controls.UserControl
{
    /// <summary>
    /// ToolBarUC.xaml 的交互逻辑
    /// </summary>
    public partial class ToolBarUC : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Called after each pause or resume with the new paused state; while null, nobody is told.
        /// </summary>
        public delegate void Delegate_UpdatePauseState(bool isPaused);
        public Delegate_UpdatePauseState UpdatePauseState = null;

        /// <summary>
        /// True while sharing is paused; both click handlers check it, so a repeated pause or
        /// resume does nothing.
        /// </summary>
        private bool isPauseShare = false;

        /// <summary>
        /// Title put back on the toolbar when sharing resumes. Loaded fills it from the view
        /// model's ToolBarTitle, and each pause-state switch refreshes it from UserNumber.
        /// </summary>
        private string currentNumber = "";

        private static ILog log = LogManager.GetLogger(typeof(ContentSendWindow).Name);       
        public delegate void Delegate_MouseEnterCB(object sender, System.Windows.Input.MouseEventArgs e);
        public Delegate_MouseEnterCB MouseEnterCB = null;
        public delegate void Delegate_MouseLeaveCB(object sender, System.Windows.Input.MouseEventArgs e);
        public Delegate_MouseLeaveCB MouseLeaveCB = null;
        /// <summary>
        /// Only 0 makes a pause-state switch also recolour the content-send border; the default -1
        /// leaves that border alone.
        /// </summary>
        public int shareCategory = -1;

        /// <summary>
        /// Updated on the left border's mouse enter and leave, so it is true while the pointer is
        /// over bdLeft.
        /// </summary>
        public bool MouseInLeft
        {
            get; set;
        }

        public ToolBarUC()
        {
            InitializeComponent();
            // Kept hidden until UserControl_Loaded has picked the layout, so the control never
            // shows in the wrong arrangement.
            this.Visibility = Visibility.Hidden;
            if (AppUIState.getIntance().mAnonymousLogin)
            {
                // With an anonymous login, column c4 is collapsed to zero width, so whatever sits
                // in it takes no space.
                this.c4.Width = new GridLength(0);
            }

            // Starts without the pause button, which also rounds the left border's bottom-left
            // corner.
            NeedPauseButton(false);
        }

        private void btn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().StopShare();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            pop_more.IsOpen = false;
            // Disables the call window, if there is one, before opening the keypad window, after
            // closing the popup so it does not stay over the new window.
            AppUIState.getIntance().SetCallWindowEnableStatus(false);
            AppUIState.getIntance().OpenDTMFBoardWindow();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            pop_more.IsOpen = false;
            AppUIState.getIntance().SetCallWindowEnableStatus(false);
            AppUIState.getIntance().OpenSettingWindow();
        }

        private void CommonButton_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Anotation_Click(object sender, RoutedEventArgs e)
        {
            log.Info("BtnAnnotationBoard_Click");

            // The annotation overlay follows whichever monitor holds the shared app's main window;
            // with no app selected (a screen or whiteboard share) the handle is zero and the
            // primary monitor is taken.
            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromHandle(AppUIState.getIntance().ShareAppSelectedItem?.HAppMainWnd ?? IntPtr.Zero);
            System.Drawing.Rectangle rect = screen.Bounds;

            // The rectangle differs when the target monitor changed since the last start. In that
            // case the annotation is stopped and started again and its window is resized to the
            // new monitor's bounds.
            if (rect != DataManager.GetInstance().RectAnotation)
            {
                DataManager.GetInstance().RectAnotation = screen.Bounds;
                AppUIState.getIntance().StopAnnotation();
                // Blocks the UI thread for 200 ms between stopping and restarting the annotation.
                System.Threading.Thread.Sleep(200);
                AppUIState.getIntance().StartAnnotation();

                System.Drawing.Rectangle r1 = DataManager.GetInstance().RectAnotation;
                Rect r = new Rect(r1.Left, r1.Top, r1.Width, r1.Height);

                AppUIState.getIntance().AnnotationWindow.SetWindowSize(r);
            }
            else
            {
                // On the same monitor the button toggles: a visible annotation window switches its
                // toolbar, and a hidden one is started.
                if (AppUIState.getIntance().AnnotationWindow.Visibility == Visibility.Visible)
                {
                    AppUIState.getIntance().AnnotationWindow.SwithToolbar();
                }
                else
                {
                    AppUIState.getIntance().StartAnnotation();
                }
            }
        }

        /// <summary>
        /// Content-only layout, 433 wide with 10-pixel edge columns. Every button moves one column
        /// to the right of its call-layout place, and columns 5 to 7 and both mute buttons are
        /// hidden.
        /// </summary>
        public void SwitchContentOnlyLayout()
        {
            this.Width = 433;
            c0.Width = new GridLength(10, GridUnitType.Pixel);
            c8.Width = new GridLength(10, GridUnitType.Pixel);
            Grid.SetColumn(morebtn, 1);           
            Grid.SetColumn(btn_anotation, 2);
            Grid.SetColumn(Gd_MeetingMgrBtn, 3);  
            // Each normal/forbidden pair, and the record start/stop buttons, are stacked in one
            // shared cell.
            Grid.SetColumn(MeetingMgrForbiddenBtn, 3);
            Grid.SetColumn(gr_peopleNum,3);
            gr_peopleNum.Width = 60;
            Grid.SetColumn(ContentNormalBtn, 4);  
            Grid.SetColumn(ContentForbiddenBtn, 4);
            Grid.SetColumn(StartRecordBtn, 5);    
            Grid.SetColumn(StartRecordForbiddenBtn, 5);
            Grid.SetColumn(StopRecordBtn, 5);     
            Grid.SetColumn(StopRecordForbiddenBtn, 5);

            
            this.c5.Width = new GridLength(0, GridUnitType.Pixel);
            this.c6.Width = new GridLength(0, GridUnitType.Pixel);
            this.c7.Width = new GridLength(0, GridUnitType.Pixel);
            this.UnMute.Visibility = Visibility.Hidden;
            this.Mute.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Call layout, 650 wide: the edge columns and columns 5 to 7 get star widths back, and the
        /// buttons return to columns 0 to 4.
        /// </summary>
        public void SwitchCallLayout()
        {         
            this.Width = 650;           
            this.c0.Width = new GridLength(1, GridUnitType.Star);          
            this.c8.Width = new GridLength(1, GridUnitType.Star);
            this.c5.Width = new GridLength(1, GridUnitType.Star);
            this.c6.Width = new GridLength(1, GridUnitType.Star);
            this.c7.Width = new GridLength(1, GridUnitType.Star);

            Grid.SetColumn(morebtn, 0);           
            Grid.SetColumn(btn_anotation, 1);
            Grid.SetColumn(Gd_MeetingMgrBtn, 2);  
            Grid.SetColumn(MeetingMgrForbiddenBtn, 2);
            Grid.SetColumn(gr_peopleNum,2);
            gr_peopleNum.Width = 40;
            Grid.SetColumn(ContentNormalBtn, 3);  
            Grid.SetColumn(ContentForbiddenBtn, 3);
            Grid.SetColumn(StartRecordBtn, 4);    
            Grid.SetColumn(StartRecordForbiddenBtn, 4);
            Grid.SetColumn(StopRecordBtn, 4);     
            Grid.SetColumn(StopRecordForbiddenBtn, 4);
        }

        public void NeedPauseButton(bool isNeeded)
        {   
            // With the pause button shown the left border has square corners; without it the
            // border's bottom-left corner gets a radius of 5.
            if (isNeeded)
            {
                btnPause.Visibility = Visibility.Visible;
                bdLeft.CornerRadius = new CornerRadius(0,0,0,0);
            }
            else
            {
                btnPause.Visibility = Visibility.Hidden;
                bdLeft.CornerRadius = new CornerRadius(0, 0, 0, 5);
            }
        }

        public void DisplayAnotation(bool show)
        {
            // Collapses the column that holds the annotation button. With Tag "1" that button sits
            // in column 2 (SwitchContentOnlyLayout), so c2 is used; in the call layout it sits in
            // column 1, so c1 is used.
            if (this.Tag.Equals("1"))
            {
                if (show)
                    this.c2.Width = new GridLength(1, GridUnitType.Star);
                else
                    this.c2.Width = new GridLength(0, GridUnitType.Pixel);
                
            }
            else
            {
                if (show)
                    this.c1.Width = new GridLength(1, GridUnitType.Star);
                else
                    this.c1.Width = new GridLength(0, GridUnitType.Pixel);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Tag must be set before loading, because Equals is called on it directly and a null
            // Tag throws here.
            if (this.Tag.Equals("1"))
            {
                SwitchContentOnlyLayout();
                currentNumber = NemoClient.Locator.ViewModelLocator.Instance.ContentRecvVM.ToolBarTitle;
            }
            else
            {
                SwitchCallLayout();
                currentNumber = NemoClient.Locator.ViewModelLocator.Instance.CallSessionVM.ToolBarTitle;
            }
            // Shown only now, after the layout and the title to restore are in place.
            this.Visibility = Visibility.Visible;
        }

        public void HidePop()
        {            
            if (pop_more.IsOpen)
            {
                pop_more.IsOpen = false;
            }
        }

        private void Border_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            checkMouseEnterinBorder();
        }

        private void Border_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            checkMouseEnterinBorder();
        }

        private void checkMouseEnterinBorder()
        {
            // Called on both enter and leave and reads IsMouseOver each time, so the flag follows
            // the real pointer state even if events arrive out of order.
            if(bdLeft.IsMouseOver)
            {
                this.MouseInLeft = true;
            }
            else if (!bdLeft.IsMouseOver)
            {
                this.MouseInLeft = false;
            }
        }

        public void btnPause_Click(object sender, RoutedEventArgs e)
        {
            // The flag guard stops a second click from pausing the sending again or notifying
            // twice.
            if (isPauseShare)
                return;

            btnPause.Content = AppUIState.getIntance().GetStringFromResource("shareResume");
            isPauseShare = true;
            SwitchContentShareState(isPauseShare);

            // The toolbar and view models show the paused state before sending is paused, and the
            // subscriber is told last.
            AppUIState.getIntance().PauseContentShareSending();

            UpdatePauseState?.Invoke(isPauseShare);
        }

        public void btnResume_Click(object sender, RoutedEventArgs e)
        {
            if (!isPauseShare)
                return;

            // Sending is restarted before the toolbar goes back to its unpaused look, the reverse
            // of the pause order.
            AppUIState.getIntance().StartContentShareSending();
            btnPause.Content = AppUIState.getIntance().GetStringFromResource("sharePause");
            isPauseShare = false;
            SwitchContentShareState(isPauseShare);

            UpdatePauseState?.Invoke(isPauseShare);
        }

        /// <summary>
        /// Besides refreshing currentNumber from UserNumber, this re-applies the layout that
        /// matches the Tag.
        /// </summary>
        private void SetDefaultCurrentNumber()
        {
            if (this.Tag.Equals("1"))
            {
                SwitchContentOnlyLayout();
                currentNumber = NemoClient.Locator.ViewModelLocator.Instance.ContentRecvVM.UserNumber;
            }
            else
            {
                SwitchCallLayout();
                currentNumber = NemoClient.Locator.ViewModelLocator.Instance.CallSessionVM.UserNumber;
            }
        }

        private void SwitchContentShareState(bool bPause)
        {
            // Runs first, so a resume restores the title from the current UserNumber rather than
            // the title read at load.
            SetDefaultCurrentNumber();
            if (bPause)
            {
                borderPause.Visibility = Visibility.Hidden;
                borderResume.Visibility = Visibility.Visible;
                if (this.Tag.Equals("1"))
                {
                    NemoClient.Locator.ViewModelLocator.Instance.ContentRecvVM.ToolBarTitle = AppUIState.getIntance().GetStringFromResource("sharePauseTip");
                    NemoClient.Locator.ViewModelLocator.Instance.ContentRecvVM.ShareWindowTipBg = NemoClient.Locator.ViewModelLocator.Instance.ContentRecvVM.Brush_pause;
                    // The border brush follows the tip background only when shareCategory is 0.
                    if(shareCategory == 0)
                        NemoClient.Locator.ViewModelLocator.Instance.ContentRecvVM.ContentSendBorderBrush = NemoClient.Locator.ViewModelLocator.Instance.ContentRecvVM.ShareWindowTipBg;
                }
                else
                {
                    NemoClient.Locator.ViewModelLocator.Instance.CallSessionVM.ToolBarTitle = AppUIState.getIntance().GetStringFromResource("sharePauseTip");
                    NemoClient.Locator.ViewModelLocator.Instance.CallSessionVM.ShareWindowTipBg = NemoClient.Locator.ViewModelLocator.Instance.ContentRecvVM.Brush_pause;
                    if (shareCategory == 0)
                        NemoClient.Locator.ViewModelLocator.Instance.CallSessionVM.ContentSendBorderBrush = NemoClient.Locator.ViewModelLocator.Instance.CallSessionVM.ShareWindowTipBg;
                }

            }
            else
            {
                borderPause.Visibility = Visibility.Visible;
                borderResume.Visibility = Visibility.Hidden;
                if (this.Tag.Equals("1"))
                {
                    // An empty number leaves the pause tip text in place instead of blanking the
                    // title.
                    if (!String.IsNullOrEmpty(currentNumber))
                        NemoClient.Locator.ViewModelLocator.Instance.ContentRecvVM.ToolBarTitle = currentNumber;
                    // On resume the tip background is set to a fixed blue, not restored from an
                    // earlier value.
                    NemoClient.Locator.ViewModelLocator.Instance.ContentRecvVM.ShareWindowTipBg = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#2394dc"));
                    if (shareCategory == 0)
                        NemoClient.Locator.ViewModelLocator.Instance.ContentRecvVM.ContentSendBorderBrush = NemoClient.Locator.ViewModelLocator.Instance.ContentRecvVM.ShareWindowTipBg;
                }
                else
                {
                    if (!String.IsNullOrEmpty(currentNumber))
                        NemoClient.Locator.ViewModelLocator.Instance.CallSessionVM.ToolBarTitle = currentNumber;
                    NemoClient.Locator.ViewModelLocator.Instance.CallSessionVM.ShareWindowTipBg = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#2394dc")); 
                    if (shareCategory == 0)
                        NemoClient.Locator.ViewModelLocator.Instance.CallSessionVM.ContentSendBorderBrush = NemoClient.Locator.ViewModelLocator.Instance.CallSessionVM.ShareWindowTipBg;
                }

            }
        }

        /// <summary>
        /// Forces the unpaused look and flag without restarting sending and without calling
        /// UpdatePauseState.
        /// </summary>
        public void Reset()
        {
            btnPause.Content = AppUIState.getIntance().GetStringFromResource("sharePause");
            isPauseShare = false;
            SwitchContentShareState(isPauseShare);
        }

        private void UserControl_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            MouseEnterCB?.Invoke(sender, e);

            // Clears any Handled flag the callback set, so the event is not marked as handled by
            // this control.
            e.Handled = false;
        }

        private void UserControl_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            MouseLeaveCB?.Invoke(sender, e);

            // Same as on enter: the Handled flag is cleared after the leave callback runs.
            e.Handled = false;
        }
    }
}
