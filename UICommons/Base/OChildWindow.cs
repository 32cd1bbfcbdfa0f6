using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace UICommons.Base
{
    /// <summary>
    /// Borderless window owned by an OWindow and registered under a name, so that its creator can
    /// find it again or close it by that name. The name leaves the registry when the window closes.
    /// </summary>
    public class OChildWindow : OWindow
    {
        private static Dictionary<string, OChildWindow> mChildWindows = new Dictionary<string, OChildWindow>();

        private string mChildName;

        public bool IsClosed { get; private set; } = false;

        public OChildWindow(string name, OWindow owner)
        {
            mChildName = name;
            mChildWindows[name] = this;
            this.WindowStyle = WindowStyle.None;
            this.AllowsTransparency = true;
            this.Background = Brushes.Transparent;
            this.ResizeMode = ResizeMode.NoResize;
            this.ShowInTaskbar = false;
            this.ShowActivated = false;
            this.Loaded += OnLoaded;
            SetOwnerWin(owner);
        }

        public static OChildWindow FindChildWindowByName(string name)
        {
            OChildWindow win = null;
            mChildWindows.TryGetValue(name, out win);
            return win;
        }

        public static void CloseChildWindowByName(string name)
        {
            OChildWindow win = FindChildWindowByName(name);
            if (win != null)
            {
                mChildWindows.Remove(name);
                win.Close();
            }
        }

        /// <summary>
        /// Moves the owner subscriptions to the new owner. An owner that has never been shown cannot
        /// own a window yet, so the window stays unowned until it is set again.
        /// </summary>
        public void SetOwnerWin(OWindow owner)
        {
            UnSubscribeOwnerEvents();
            this.Owner = (owner != null && new WindowInteropHelper(owner).Handle != IntPtr.Zero) ? owner : null;
            SubscribeOwnerEvents();
        }

        protected virtual void SubscribeOwnerEvents()
        {
        }

        protected virtual void UnSubscribeOwnerEvents()
        {
        }

        protected virtual void OnLoaded(object sender, RoutedEventArgs e)
        {
        }

        public new virtual void Show()
        {
            if (!IsClosed)
            {
                base.Show();
            }
        }

        public new virtual void Hide()
        {
            if (!IsClosed)
            {
                base.Hide();
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            IsClosed = true;
            UnSubscribeOwnerEvents();
            OChildWindow win;
            if (mChildWindows.TryGetValue(mChildName, out win) && win == this)
            {
                mChildWindows.Remove(mChildName);
            }
            base.OnClosed(e);
        }
    }
}
