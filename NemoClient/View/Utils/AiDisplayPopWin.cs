using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UICommons.Base;
using WinXYSDK;

namespace NemoClient.View.Utils
{
    /// <summary>
    /// AI face label glued over a video tile: a frame round a recognised face and, under it, the
    /// person's name and details. The face box comes in a 0..10000 span of the tile and is scaled
    /// to the tile's ActualWidth/ActualHeight each time the label is placed, so it follows a resize.
    /// DataManager.CheckAiParamExpire hides the label once its face has not been reported for a
    /// few seconds.
    /// </summary>
    public class AiDisplayPopWin : OLayoutCellPopWindow
    {
        /// <summary>
        /// Participant of the tile, -1 or -2 while the label is idle.
        /// </summary>
        public int pid = -1;

        /// <summary>
        /// Expiry checks left; every face update starts the count again.
        /// </summary>
        public int expire = 3;

        public FacePositionInfo FaceAreaPostion = null;

        private Border mFaceBorder;
        private TextBlock mNameTb;
        private TextBlock mDetailTb;

        public AiDisplayPopWin(string name, LayoutCell cell, bool defaultDisplay)
            : base(name, cell, defaultDisplay)
        {
            mMargin2ParentFe = new Thickness(0);
            this.SizeToContent = SizeToContent.WidthAndHeight;
            this.HorizontalAlignment = HorizontalAlignment.Left;
            this.VerticalAlignment = VerticalAlignment.Top;
            this.Focusable = false;
        }

        protected override FrameworkElement CreatePopWinContent()
        {
            mFaceBorder = new Border { BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#53bbff")), BorderThickness = new Thickness(2) };
            mNameTb = new TextBlock { Foreground = Brushes.White, FontWeight = FontWeights.Bold };
            mDetailTb = new TextBlock { Foreground = Brushes.White };
            StackPanel label = new StackPanel { Background = CommonLayoutCell.DisplayNameBackground, HorizontalAlignment = HorizontalAlignment.Left };
            label.Children.Add(mNameTb);
            label.Children.Add(mDetailTb);
            StackPanel content = new StackPanel();
            content.Children.Add(mFaceBorder);
            content.Children.Add(label);
            return content;
        }

        public void UpdateFaceAreaPosition(FacePositionInfo info)
        {
            FaceAreaPostion = info;
            expire = 3;
            RefreshPopWinPosition();
        }

        public override void OnParentFeSizeChanged(object sender, EventArgs e)
        {
            if (FaceAreaPostion != null && mParentFe != null)
            {
                double scaleX = mParentFe.ActualWidth / 10000, scaleY = mParentFe.ActualHeight / 10000;
                mFaceBorder.Width = Math.Max(0, FaceAreaPostion.right - FaceAreaPostion.left) * scaleX;
                mFaceBorder.Height = Math.Max(0, FaceAreaPostion.bottom - FaceAreaPostion.top) * scaleY;
                mMargin2ParentFe = new Thickness(FaceAreaPostion.left * scaleX, FaceAreaPostion.top * scaleY, 0, 0);
            }
            base.OnParentFeSizeChanged(sender, e);
        }

        public void UpdateUserInfo(string name, string details)
        {
            mNameTb.Text = name;
            mDetailTb.Text = details;
            mDetailTb.Visibility = string.IsNullOrEmpty(details) ? Visibility.Collapsed : Visibility.Visible;
            RefreshPopWinPosition();
        }

        /// <summary>
        /// Moves the label to another tile, following that tile's layout and visibility from now on.
        /// </summary>
        public void ResetParentCellLayout(LayoutCell cell)
        {
            if (mParentFe == cell)
            {
                return;
            }
            if (mParentFe != null)
            {
                if (mParentFe.Parent is FrameworkElement oldParent)
                {
                    oldParent.LayoutUpdated -= OnParentFeSizeChanged;
                }
                mParentFe.Unloaded -= OnParentFeUnloaded;
                mParentFe.IsVisibleChanged -= OnParentFeVisibleChanged;
            }
            mParentFe = cell;
            if (cell.Parent is FrameworkElement parent)
            {
                parent.LayoutUpdated += OnParentFeSizeChanged;
            }
            cell.Unloaded += OnParentFeUnloaded;
            cell.IsVisibleChanged += OnParentFeVisibleChanged;
            SetOwnerWin(Window.GetWindow(cell) as OWindow);
            RefreshPopWinPosition();
        }
    }
}
