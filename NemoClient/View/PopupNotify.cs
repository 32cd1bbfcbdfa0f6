/*
 * Builds a borderless, transparent toast in code: a black rounded border around a wrapping white
 * text block, as tall as its text. SetParameter fills it in, picks an owner or the screen to
 * centre on, can disable the parent, and starts a timer before showing it. The first tick closes
 * the window and then runs the callback. OnClosed stops the timer, sets IsClosed and gives the
 * parent back the enabled state it had, whether the close came from the timer or from elsewhere.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

namespace NemoClient.View
{
    /// <summary>
    /// A small toast centred over its parent window. It closes itself after its time-out and then
    /// calls the time-out callback; while it shows, the parent may be disabled.
    /// </summary>
    public class PopupNotify : Window
    {
        public delegate void OnTimeOutCallBack();

        protected TextBlock mText = new TextBlock
        {
            Foreground = Brushes.White,
            TextWrapping = TextWrapping.Wrap,
            TextAlignment = TextAlignment.Center,
            Margin = new Thickness(12, 10, 12, 10)
        };
        protected DispatcherTimer mTimer = new DispatcherTimer();
        protected string mContent = string.Empty;
        private OnTimeOutCallBack mCallBack;
        private Window mDisabledParent;
        private bool mParentWasEnabled;

        public bool IsClosed { get; private set; }

        public PopupNotify()
        {
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            Background = Brushes.Transparent;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            // Keeps the toast from taking focus from the window it sits over.
            ShowActivated = false;
            SizeToContent = SizeToContent.Height;
            Content = new Border { Background = Brushes.Black, CornerRadius = new CornerRadius(4), Child = mText };
            mTimer.Tick += (s, e) =>
            {
                // Close runs OnClosed, which stops the timer, so the callback runs once, after the
                // parent is enabled again.
                Close();
                mCallBack?.Invoke();
            };
        }

        /// <summary>
        /// Shows content for timeout ms over parentWin, winWidth wide.
        /// </summary>
        public void SetParameter(string content, Window parentWin, int winWidth, int timeout, OnTimeOutCallBack cb,
            int fontSize, double opacity, bool disableParentWin = false)
        {
            mContent = content;
            mText.Text = content;
            mText.FontSize = fontSize;
            Width = winWidth;
            Opacity = opacity;
            mCallBack = cb;
            // Only a window that has been shown can own another one.
            if (new WindowInteropHelper(parentWin).Handle != IntPtr.Zero)
            {
                Owner = parentWin;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            if (disableParentWin)
            {
                mDisabledParent = parentWin;
                // Remembers the parent's own state, so a parent that was already disabled stays
                // disabled after the toast.
                mParentWasEnabled = parentWin.IsEnabled;
                parentWin.IsEnabled = false;
            }
            // For example, a timeout of 3000 closes the toast about three seconds after Show.
            mTimer.Interval = TimeSpan.FromMilliseconds(timeout);
            mTimer.Start();
            Show();
        }

        protected override void OnClosed(EventArgs e)
        {
            mTimer.Stop();
            IsClosed = true;
            if (mDisabledParent != null)
            {
                mDisabledParent.IsEnabled = mParentWasEnabled;
            }
            base.OnClosed(e);
        }
    }
}
