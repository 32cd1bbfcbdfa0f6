using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace NemoClient.View.Utils
{
    /// <summary>
    /// A transparent overlay window (captions, tile labels) kept at a place relative to its
    /// parent window. Its content is a Grid holding one child.
    /// </summary>
    public class VideoLabel : Window
    {
        private readonly Grid mGrid = new Grid { ClipToBounds = true };
        private Window mParent;
        private int mX, mY, mWidth, mHeight;
        private HorizontalAlignment mHorizontal = HorizontalAlignment.Center;
        private VerticalAlignment mVertical = VerticalAlignment.Center;
        private bool mParentFullScreen = false;

        public VideoLabel(Window owner)
        {
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            Background = Brushes.Transparent;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            ShowActivated = false;
            Focusable = false;
            Owner = owner;
            mParent = owner;
            Content = mGrid;
        }

        public void SetChild(UIElement child)
        {
            mGrid.Children.Clear();
            mGrid.Children.Add(child);
        }

        /// <summary>
        /// Places the label width x height in the parent window with the given alignment, moved
        /// by x and y; for example Bottom with y = -76 puts it 76 px above the parent's bottom.
        /// parent replaces the window the label follows; topmost keeps it above all windows.
        /// </summary>
        public void SetPosition(int x, int y, int width, int height, HorizontalAlignment horizontal, VerticalAlignment vertical,
            Window parent = null, bool topmost = false)
        {
            mX = x;
            mY = y;
            mWidth = width;
            mHeight = height;
            mHorizontal = horizontal;
            mVertical = vertical;
            if (parent != null)
            {
                mParent = parent;
            }
            Topmost = topmost;
            UpdatePosition();
        }

        public void SetParentFullScreenState(bool isFullScreen)
        {
            mParentFullScreen = isFullScreen;
        }

        /// <summary>
        /// Places the label again after the parent moved or changed state. A maximized parent
        /// fills the primary work area, or the whole primary screen in full screen.
        /// </summary>
        public void UpdatePosition()
        {
            Rect area;
            if (mParent.WindowState == WindowState.Maximized)
            {
                area = mParentFullScreen ? new Rect(0, 0, SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight)
                    : SystemParameters.WorkArea;
            }
            else
            {
                area = new Rect(mParent.Left, mParent.Top, mParent.ActualWidth, mParent.ActualHeight);
            }
            Width = mWidth;
            Height = mHeight;
            switch (mHorizontal)
            {
                case HorizontalAlignment.Left: Left = area.Left + mX; break;
                case HorizontalAlignment.Right: Left = area.Right - mWidth + mX; break;
                default: Left = area.Left + (area.Width - mWidth) / 2 + mX; break;
            }
            switch (mVertical)
            {
                case VerticalAlignment.Top: Top = area.Top + mY; break;
                case VerticalAlignment.Bottom: Top = area.Bottom - mHeight + mY; break;
                default: Top = area.Top + (area.Height - mHeight) / 2 + mY; break;
            }
        }

        /// <summary>
        /// Scrolls the content by animating the Grid's margin.
        /// </summary>
        public void RunGridThicknessAnimation(ThicknessAnimation animation)
        {
            mGrid.BeginAnimation(FrameworkElement.MarginProperty, animation);
        }

        public void EndThicknessScroll()
        {
            mGrid.BeginAnimation(FrameworkElement.MarginProperty, null);
            mGrid.Margin = new Thickness(0);
        }
    }
}
