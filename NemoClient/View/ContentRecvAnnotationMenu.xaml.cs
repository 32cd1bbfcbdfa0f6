/*
 * Code-behind for an always-on-top menu window over received content. Its ManagerBar hides after a
 * period without hover and slides back when the mouse enters it. A 100 ms timer drives the
 * animation on the UI dispatcher, using a tick count that hovering resets; the mouse handlers only
 * set a flag the timer reads. The annotation button toggles the toolbar or starts annotation, and
 * closing the window stops the timer and hands back to AppUIState.
 */
using log4net;
using System;
using System.Windows;
using System.Windows.Controls;
using UICommons.Base;
using WinXYSDK;

namespace NemoClient.View
{
    /// <summary>
    /// ContentRecvAnnotationMenu.xaml 的交互逻辑
    /// </summary>
    public partial class ContentRecvAnnotationMenu : Window
    {
        private static ILog log = LogManager.GetLogger(typeof(ContentRecvAnnotationMenu).Name);

        System.Timers.Timer managerBarTimer;
        /// <summary>
        /// Ticks since the bar was last hovered; 100 ticks at 100 ms is about ten seconds before
        /// hiding starts.
        /// </summary>
        uint managerBarTimerCnt = 0;
        bool managerBarMouseIn = false;

        public ContentRecvAnnotationMenu()
        {
            InitializeComponent();
            this.Topmost = true;

            managerBarTimer = new System.Timers.Timer();
            startManagerBarTimer();
        }

        private void startManagerBarTimer()
        {
            managerBarTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnManagerBarEvent);
            managerBarTimer.Interval = 100;
            managerBarTimer.AutoReset = true;
            managerBarTimer.Enabled = true;
            managerBarTimer.Start();
        }

        private void OnManagerBarEvent(Object source, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // Invoke blocks the timer thread until the UI thread has moved the bar, and
                // exceptions thrown there reach the catch below and are logged.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (managerBarMouseIn)
                    {
                        // While hovered, the bar slides down 28 per tick, restarting the idle count;
                        // on reaching 0 it snaps to 10.
                        Thickness margin = this.ManagerBar.Margin;
                        if (margin.Top < 0)
                        {
                            margin.Top = margin.Top + 28;
                            managerBarTimerCnt = 0;
                            if (margin.Top >= 0)
                            {
                                margin.Top = 10;
                            }
                            this.ManagerBar.Margin = margin;
                        }
                        else
                        {
                            managerBarTimerCnt = 0;
                        }
                    }

                    // Hiding moves up 14 per tick and clamps at -56: from 10 it goes to -4, -18,
                    // -32, -46, then -60 clamped to -56, five ticks in all. At -56 the return
                    // skips the increment, so the count stops growing.
                    if (managerBarTimerCnt >= 100)
                    {
                        Thickness margin = this.ManagerBar.Margin;
                        if (margin.Top > -56)
                        {
                            margin.Top = margin.Top - 14;
                            if (margin.Top < -56)
                            {
                                margin.Top = -56;
                            }
                            this.ManagerBar.Margin = margin;
                        }
                        else
                        {
                            return;
                        }
                        
                    }
                    managerBarTimerCnt++;
                }));
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                log.Error(ex.StackTrace);
            }

        }

        private void ManagerBar_MouseEnter(object sender, RoutedEventArgs e)
        {
            managerBarMouseIn = true;
        }

        private void ManagerBar_MouseLeave(object sender, RoutedEventArgs e)
        {
            managerBarMouseIn = false;
        }

        private void BtnAnnotationBoard_Click(object sender, RoutedEventArgs e)
        {
            log.Info("BtnAnnotationBoard_Click");

            // If the annotation window is already visible, only its toolbar is switched; otherwise
            // annotation is started.
            if (AppUIState.getIntance().AnnotationWindow.Visibility == Visibility.Visible)
            {
                AppUIState.getIntance().AnnotationWindow.SwithToolbar();
            }
            else
            {
                AppUIState.getIntance().StartAnnotation();
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Stops the timer, then resumes the parent window and closes the annotation window
            // through AppUIState.
            managerBarTimer.Stop();
            AppUIState.getIntance().ParentWindowResume();
            AppUIState.getIntance().CloseAnnotationWindow();
        }

    }
}
