/*
 * Places a child window over a framework element of its owner window and keeps it at fixed margins
 * from the element's edges as the element moves, resizes, loads, unloads or changes visibility.
 * The constructor hooks the element's Loaded, Unloaded and visibility events plus LayoutUpdated of
 * the element's parent, which lead to Show, Hide or OnParentFeSizeChanged. OnParentFeSizeChanged
 * turns the element's offset inside its window into screen coordinates, fits the window's size
 * inside the element and sets Left and Top. Owner moves and state changes are tracked separately,
 * to keep a stored offset to the owner and to hide while the owner is minimized.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;

namespace UICommons.Base
{
    public class ODyncChildWindow : OChildWindow
    {
        /// <summary>
        /// Element the window follows; OnClosed sets it to null, which stops OnParentFeSizeChanged
        /// from doing anything.
        /// </summary>
        public FrameworkElement mParentFe { get; protected set; } = null;

        /// <summary>
        /// Whether the window shows itself once the element has loaded.
        /// </summary>
        private bool mDefaultDisplay;

        //the map from child to owner.
        private Thickness mMargin2Owner = new Thickness();
        /// <summary>
        /// While this is null OnParentFeSizeChanged does nothing, so a subclass sets it to get
        /// element-relative placement.
        /// </summary>
        protected Thickness? mMargin2ParentFe = null;
        /// <summary>
        /// Offset of the element within its window at the last pass, compared with the new one to
        /// detect unchanged layout.
        /// </summary>
        private Point mParentFe2Owner = new Point(0, 0);

        /// <summary>
        /// Element size at the last pass, used in the same comparison.
        /// </summary>
        private double mParentFeWidth = 0;
        private double mParentFeHeight = 0;

        // do the LayoutUpdate when style type was changed without location change
        protected uint mUnChangedUpdate = 3;

        public ODyncChildWindow(string name, OWindow owner, FrameworkElement parentFe = null, bool defaultDisplay = true)
            : base(name, owner)
        {

            mParentFe = parentFe;
            mDefaultDisplay = defaultDisplay;
            if (null != mParentFe)
            {
                // Removing before adding keeps a second subscription from adding a duplicate
                // handler.
                if (mParentFe.Parent != null)
                {
                    (mParentFe.Parent as FrameworkElement).LayoutUpdated -= OnParentFeSizeChanged;
                    (mParentFe.Parent as FrameworkElement).LayoutUpdated += OnParentFeSizeChanged;
                }

                mParentFe.Loaded += OnParentFeLoaded;
                mParentFe.Unloaded += OnParentFeUnloaded;
                mParentFe.IsVisibleChanged += OnParentFeVisibleChanged;
            }
        }

        private System.Windows.Forms.Screen getMainScreen()
        {
            System.Windows.Forms.Screen[] array = System.Windows.Forms.Screen.AllScreens;
            foreach (System.Windows.Forms.Screen mysc in array)
            {
                if (mysc.Primary == true)
                {
                    return mysc;
                }
            }
            return null;
        }

        public virtual void OnParentFeSizeChanged(object sender, EventArgs e)
        {
            // LayoutUpdated calls this often, so geometry identical to the last pass is handled
            // only while mUnChangedUpdate counts down to zero and returns early after that;
            // changed geometry is always handled.
            if (mParentFe != null && mMargin2ParentFe != null && mParentFe.IsLoaded && mParentFe.IsVisible && IsShowing)// relative to parentfe with margin
            {
                Point WAPos = new Point(0, 0);
                try
                {
                    PresentationSource ps = PresentationSource.FromVisual(System.Windows.Window.GetWindow(mParentFe));
                    // Scale from logical units to device pixels, used only for the maximized case;
                    // at 150 percent M11 is 1.5.
                    double dpix = ps.CompositionTarget.TransformToDevice.M11;
                    double dpiy = ps.CompositionTarget.TransformToDevice.M22;
                    Window orialWndow = System.Windows.Window.GetWindow(mParentFe);
                    WAPos = mParentFe.TransformToAncestor(orialWndow).Transform(new Point(0, 0));
                    if (WAPos.X == mParentFe2Owner.X
                        && WAPos.Y == mParentFe2Owner.Y
                        && mParentFeWidth == mParentFe.ActualWidth
                        && mParentFeHeight == mParentFe.ActualHeight)
                    {
                        if (mUnChangedUpdate == 0)
                        {
                            return;
                        }
                        if (mUnChangedUpdate != 0)
                        {
                            mUnChangedUpdate--;
                        }
                    }
                    mParentFe2Owner = WAPos;
                    mParentFeWidth = mParentFe.ActualWidth;
                    mParentFeHeight = mParentFe.ActualHeight;

                    var orginalHwd = new System.Windows.Interop.WindowInteropHelper(orialWndow).Handle;
                    // For a maximized window the screen origin comes from GetWindowRect in device
                    // pixels divided by the scale: a rect left of 300 at 1.5 gives 200, plus the
                    // element offset. Otherwise the window's Left and Top are added.
                    if (System.Windows.Window.GetWindow(mParentFe).WindowState == WindowState.Maximized)
                    {
                        Win32.RECT rc;
                        if (!Win32.GetWindowRect(orginalHwd, out rc))
                            return;
                        WAPos.X = rc.Left / dpix + WAPos.X;
                        WAPos.Y = rc.Top / dpiy + WAPos.Y;
                    }
                    else
                    {
                        WAPos.X = orialWndow.Left + WAPos.X;
                        WAPos.Y = orialWndow.Top + WAPos.Y;
                    }
                }
                catch (Exception)
                {
                    // Any exception while reading positions leaves the window's size and position
                    // unchanged.
                    return;
                }

                // Left or Top alignment measures from the near edge with a positive margin; any
                // other alignment uses the negated right or bottom margin from the far edge.
                double leftMargin = (this.HorizontalAlignment == HorizontalAlignment.Left) ? mMargin2ParentFe.Value.Left : -mMargin2ParentFe.Value.Right;
                double topMargin = (this.VerticalAlignment == VerticalAlignment.Top) ? mMargin2ParentFe.Value.Top : -mMargin2ParentFe.Value.Bottom;
                // decide the width and height of popwindow
                double dTempWidth = double.IsNaN(this.Width) ? this.ActualWidth : this.Width;
                // An explicit Width or Height wins over the measured size; positive Min and Max
                // limits apply next, then the result is cut so that size plus both margins fits
                // inside the element.
                double dTempHeight = double.IsNaN(this.Height) ? this.ActualHeight : this.Height;

                if (!double.IsNaN(this.MinWidth) && (this.MinWidth > 0) && (dTempWidth < this.MinWidth))
                {
                    dTempWidth = this.MinWidth;
                }

                if (!double.IsNaN(this.MaxWidth) && (this.MaxWidth > 0) && (dTempWidth > this.MaxWidth))
                {
                    dTempWidth = this.MaxWidth;
                }

                if (!double.IsNaN(this.MinHeight) && (this.MinHeight > 0) && (dTempHeight < this.MinHeight))
                {
                    dTempHeight = this.MinHeight;
                }

                if (!double.IsNaN(this.MaxHeight) && (this.MaxHeight > 0) && (dTempHeight > this.MaxHeight))
                {
                    dTempHeight = this.MaxHeight;
                }

                if ((dTempWidth + mMargin2ParentFe.Value.Left + mMargin2ParentFe.Value.Right) > mParentFe.ActualWidth)
                {
                    dTempWidth = mParentFe.ActualWidth - mMargin2ParentFe.Value.Left - mMargin2ParentFe.Value.Right;
                }
                if ((dTempHeight + mMargin2ParentFe.Value.Top + mMargin2ParentFe.Value.Bottom) > mParentFe.ActualHeight)
                {
                    dTempHeight = mParentFe.ActualHeight - mMargin2ParentFe.Value.Top - mMargin2ParentFe.Value.Bottom;
                }

                // A non-positive result, from an element smaller than its margins, falls back to a
                // 1x1 window.
                if ((dTempWidth <= 0) || (dTempHeight <= 0))
                {
                    dTempWidth = 1;
                    dTempHeight = 1;
                    log.Warn(string.Format("mParentFe, ActualWidth: {0}, ActualHeight: {1}, this, w: {2}, h: {3}, mMargin2ParentFe: {4}", mParentFe.ActualWidth, mParentFe.ActualHeight, dTempWidth, dTempHeight, mMargin2ParentFe.ToString()));
                }

                if (this.Width != dTempWidth)
                {
                    this.Width = dTempWidth;
                }
                if (this.Height != dTempHeight)
                {
                    this.Height = dTempHeight;
                }
                // Bottom placement subtracts this fixed 28 instead of the window height. Example:
                // an element at screen (100,200) sized 640x360 gives the name popup Left 106 and
                // Top 200+360-6-28 = 526, and gives a 30-wide mute icon Left 100+640-10-30 = 700.
                int paddingFoot = 28;
                Left = (this.HorizontalAlignment == HorizontalAlignment.Left) ? WAPos.X + leftMargin : (WAPos.X + mParentFe.ActualWidth + leftMargin - dTempWidth);
                Top = (this.VerticalAlignment == VerticalAlignment.Top) ? WAPos.Y + topMargin : (WAPos.Y + mParentFe.ActualHeight + topMargin - paddingFoot);

                // These caps feed the Max clamp on the next pass; a 640-wide element with side
                // margins 6 and 10 gives MaxWidth 624.
                if ((mParentFe.ActualWidth - mMargin2ParentFe.Value.Left - mMargin2ParentFe.Value.Right) >= 0)
                {
                    this.MaxWidth = mParentFe.ActualWidth - mMargin2ParentFe.Value.Left - mMargin2ParentFe.Value.Right;
                }

                if ((mParentFe.ActualHeight - mMargin2ParentFe.Value.Top - mMargin2ParentFe.Value.Bottom) >= 0)
                {
                    this.MaxHeight = mParentFe.ActualHeight - mMargin2ParentFe.Value.Top - mMargin2ParentFe.Value.Bottom;
                }
            }
        }

        private void OnParentFeLoaded(object sender, RoutedEventArgs args)
        {
            if (mParentFe == null)
            {
                return;
            }
            // Hooks LayoutUpdated again on the element's current parent, which may differ from the
            // one seen at construction.
            if (mParentFe.Parent != null)
            {
                (mParentFe.Parent as FrameworkElement).LayoutUpdated -= OnParentFeSizeChanged;
                (mParentFe.Parent as FrameworkElement).LayoutUpdated += OnParentFeSizeChanged;
            }
            // Takes the element's window as owner when the element now sits in a different window.
            if (Owner != System.Windows.Window.GetWindow(mParentFe))
            {
                this.SetOwnerWin(System.Windows.Window.GetWindow(mParentFe) as OWindow);
            }
            // Showing is queued on the dispatcher instead of done inside the Loaded handler.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (mDefaultDisplay)
                    {
                        this.Show();
                    }
                }));
        }

        protected virtual void OnParentFeUnloaded(object sender, RoutedEventArgs args)
        {
            // A later Loaded shows the window again only when mDefaultDisplay is set.
            this.Hide();
        }

        protected virtual void OnParentFeVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Follows the element's visibility directly, showing even when mDefaultDisplay is
            // false.
            if ((bool)e.NewValue)
            {
                this.Show();
            }
            else
            {
                this.Hide();
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // Detaches every element handler and clears mParentFe; LayoutUpdated is removed only
            // from the element's current parent.
            if (mParentFe != null)
            {
                if (mParentFe.Parent != null)
                {
                    (mParentFe.Parent as FrameworkElement).LayoutUpdated -= OnParentFeSizeChanged;
                }
                mParentFe.Loaded -= OnParentFeLoaded;
                mParentFe.Unloaded -= OnParentFeUnloaded;
                mParentFe.IsVisibleChanged -= OnParentFeVisibleChanged;
            }
            mParentFe = null;
            base.OnClosed(e);
        }

        protected override void SubscribeOwnerEvents()
        {
            // Owner moves drive UpdatePosition2Owner and state changes drive OwnerStateChanged;
            // UnSubscribeOwnerEvents removes the same pair.
            if (Owner != null)
            {
                Owner.LocationChanged += UpdatePosition2Owner;
                Owner.StateChanged += OwnerStateChanged;
            }
            base.SubscribeOwnerEvents();
        }

        protected override void UnSubscribeOwnerEvents()
        {
            if (Owner != null)
            {
                Owner.LocationChanged -= UpdatePosition2Owner;
                Owner.StateChanged -= OwnerStateChanged;
            }
            base.UnSubscribeOwnerEvents();
        }

        private void OwnerStateChanged(object sender, EventArgs e)
        {
            var wnd = (sender as Window);
            // Hidden with a minimized owner or a host that is not visible; shown otherwise.
            if (wnd.WindowState == WindowState.Minimized)
            {
                this.Hide();
            }
            else
            {
                // A visible element shows the window only when it has a non-empty Name; a visible
                // unnamed element, or no element, reaches the final branch, which also shows it.
                if ((mParentFe != null) && (mParentFe.Visibility == Visibility.Visible) && (!mParentFe.Name.Equals("")))
                {
                    this.Show();
                }
                else if ((mParentFe != null) && (mParentFe.Visibility != Visibility.Visible))
                {
                    this.Hide();
                }
                else
                {
                    this.Show();
                }
            }
        }

        private void UpdatePosition2Owner(object sender, EventArgs e)
        {
            // Reapplies the offset recorded by OnLocationChanged: with the owner at (100,100) and
            // the window at (150,400) the offset is (50,300), so moving the owner to (200,100)
            // moves the window to (250,400).
            if ((Owner != null) && (!this.IsClosed))
            {
                Left = Owner.Left + mMargin2Owner.Left;
                Top = Owner.Top + mMargin2Owner.Top;
            }
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            if ((Owner != null) && (!this.IsClosed))
            {
                // The offset is recorded in a queued callback that reads Left, Top and Owner when
                // it runs; a move made by UpdatePosition2Owner records the same offset again.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (Owner != null)
                    {
                        mMargin2Owner.Left = Left - Owner.Left;
                        mMargin2Owner.Top = Top - Owner.Top;
                    }
                })
                );
            }
            base.OnLocationChanged(e);
        }

        protected override void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Places the window against the element before the base load handling runs.
            OnParentFeSizeChanged(null, null);
            base.OnLoaded(sender, e);
        }

        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(ODyncChildWindow).Name);
    }
}
