/*
 * Builds the placeholder a layout cell shows in place of its usual content: a background image
 * behind a centered stack of a round head image, a title and a notice. The controls are created on
 * the first UpdateNotifyInfo call, which then fills in the texts and the head image. Head size and
 * font sizes follow the parent cell's width through its SizeChanged event, which is moved to each
 * new visual parent.
 */
using Microsoft.Win32.SafeHandles;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace UICommons.Base
{
    public class NotifyRenderSource : Grid
    {
        private TextBlock mTitleTB = null;
        private TextBlock mNotifyTB = null;
        private ImageBrush mImgBrush = new ImageBrush();
        private System.Windows.Shapes.Ellipse mRoundImageEllipse = null;

        private OLayoutCell mParentCell = null;
        public NotifyRenderSource(OLayoutCell cell)
        {
            mParentCell = cell;
            this.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.VerticalAlignment = VerticalAlignment.Stretch;
        }

        public void UpdateNotifyInfo(string title, string notify, BitmapImage RoundImge = null)
        {
            // Builds the layout only once, detected by the grid having no children yet.
            if ((this.Children == null) || (this.Children.Count == 0))
            {
                Init();
            }

            mImgBrush.ImageSource = (RoundImge == null) ? CommonLayoutCell.DefaultRoundHeadImage : RoundImge;
            mTitleTB.Text = title;
            // Empty texts are collapsed so they take no space in the stack.
            mTitleTB.Visibility = (string.IsNullOrEmpty(title)) ? Visibility.Collapsed : Visibility.Visible;
            mNotifyTB.Text = notify;
            mNotifyTB.Visibility = (string.IsNullOrEmpty(notify)) ? Visibility.Collapsed : Visibility.Visible;
            // Applies sizes now instead of waiting for the parent's next resize; the handler reads
            // neither argument.
            this.OnParentSizeChanged(this.Parent, null);
        }

        #region Interface implemention

        protected sealed override void OnVisualParentChanged(DependencyObject oldParent)
        {
            // Moves the SizeChanged subscription from the old parent to the new one so only the
            // current cell drives sizing; both casts expect an OLayoutCell.
            if (oldParent != null)
                (oldParent as OLayoutCell).SizeChanged -= OnParentSizeChanged;
            if (this.Parent != null)
                (this.Parent as OLayoutCell).SizeChanged += OnParentSizeChanged;
            base.OnVisualParentChanged(oldParent);
        }

        protected virtual void OnParentSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Uses the parent's width only: up to 420 the head collapses to zero size with fonts
            // 16 and 12, up to 900 the head is 72, and wider cells get a 104 head with fonts 22
            // and 18, so an 800-wide cell gets a 72 head. The controls it sizes exist only after
            // UpdateNotifyInfo has run Init.
            var fe = this.Parent as FrameworkElement;
            if (null != fe)
            {
                double tmpWith = fe.ActualWidth;
                double tmpHeight = fe.ActualHeight;

                // decide the left and top margin of a layout cell.
                // the length and width flow its parent cell's actualwidth and height.
                if (tmpWith <= 420)
                {
                    mRoundImageEllipse.Width = 0.0;
                    mRoundImageEllipse.Height = 0.0;

                    mTitleTB.FontSize = 16;
                    mNotifyTB.FontSize = 12;
                }
                else if (tmpWith <= 900)
                {
                    mRoundImageEllipse.Width = 72;
                    mRoundImageEllipse.Height = 72;

                    mTitleTB.FontSize = 16;
                    mNotifyTB.FontSize = 12;
                }
                else
                {
                    mRoundImageEllipse.Width = 104;
                    mRoundImageEllipse.Height = 104;

                    mTitleTB.FontSize = 22;
                    mNotifyTB.FontSize = 18;
                }
            }
        }
        #endregion

        private void Init()
        {
            // The first brush, holding LayoutCellBgImage, stays as the grid background.
            mImgBrush.ImageSource = CommonLayoutCell.LayoutCellBgImage;
            this.Background = mImgBrush;

            StackPanel panel = new StackPanel();
            panel.Margin = new Thickness(5);
            panel.Orientation = Orientation.Vertical;
            panel.HorizontalAlignment = HorizontalAlignment.Center;
            panel.VerticalAlignment = VerticalAlignment.Center;

            // The field now points at a new brush for the head ellipse, so later UpdateNotifyInfo
            // calls change only the head image, never the background.
            mImgBrush = new ImageBrush();
            mImgBrush.ImageSource = CommonLayoutCell.DefaultRoundHeadImage;


            mRoundImageEllipse = new System.Windows.Shapes.Ellipse();
            // A 1x1 size until OnParentSizeChanged applies the width-based size.
            mRoundImageEllipse.Height = 1;
            mRoundImageEllipse.Width = 1;
            mRoundImageEllipse.Fill = mImgBrush;
            panel.Children.Add(mRoundImageEllipse);

            mTitleTB = new TextBlock();
            mTitleTB.TextTrimming = TextTrimming.CharacterEllipsis;
            mTitleTB.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
            mTitleTB.HorizontalAlignment = HorizontalAlignment.Center;
            mTitleTB.Opacity = 0.9;
            mTitleTB.Text = string.Empty;
            mTitleTB.Margin = new Thickness(10,10,10,0);
            panel.Children.Add(mTitleTB);

            mNotifyTB = new TextBlock();
            mNotifyTB.Margin = new Thickness(10,10,10,0);
            mNotifyTB.TextTrimming = TextTrimming.CharacterEllipsis;
            mNotifyTB.Opacity = 0.7;
            mNotifyTB.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
            mNotifyTB.HorizontalAlignment = HorizontalAlignment.Center;
            mNotifyTB.Text = string.Empty;
            panel.Children.Add(mNotifyTB);

            this.Children.Add(panel);
        }
    }
}
