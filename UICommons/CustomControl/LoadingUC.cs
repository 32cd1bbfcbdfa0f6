/*
 * Builds a small fixed-size overlay in code that shows a spinning loading image, a success image
 * or neither, above a wrapped status text. The visual tree is created in the Loaded handler, and
 * its three parts are registered under names in the control's own name scope. Loading, EndLoading
 * and Success find those parts again by name and switch their visibility and text. So those three
 * methods do nothing before the control is loaded, and both image properties must be set before
 * Loaded fires.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace UICommons.CustomControl
{
    public class LoadingUC : Border
    {

        /// <summary>
        /// Read only when Loaded builds the tree, so setting it later changes nothing on screen
        /// until the next Loaded.
        /// </summary>
        private ImageSource mLoadingImage = null;
        public ImageSource LoadingImage
        {
            get { return mLoadingImage; }
            set { mLoadingImage = value; }
        }

        private ImageSource mSuccessImage = null;
        public ImageSource SuccessImage
        {
            get { return mSuccessImage; }
            set { mSuccessImage = value; }
        }

        public LoadingUC()
            : base()
        {
            this.Width = 150;
            this.Height = 130;
            this.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#e53e454c");
            this.CornerRadius = new CornerRadius(5);

            // Loaded can fire again if the control is re-attached to a tree, and each time the
            // whole content is rebuilt.
            this.Loaded += OnLoaded;
        }

		/// <summary>
		/// 描述:开始loading，显示提示的默认文字描述
		/// </summary>
		public void Loading(string defaultNotify)
		{
			Image successImage = this.FindName("SuccessImage") as Image;
			Image loadingImage = this.FindName("LoadingImage") as Image;
			TextBlock notifyText = this.FindName("NotifyText") as TextBlock;
			// Calls made while the control is hidden, collapsed or not yet loaded are dropped
			// rather than queued, and the text is not kept for later.
			if (this.Visibility == System.Windows.Visibility.Visible && this.IsLoaded)
			{
				if (successImage != null)
				{
					successImage.Visibility = System.Windows.Visibility.Collapsed;
				}
				if (loadingImage != null)
				{
					loadingImage.Visibility = System.Windows.Visibility.Visible;
				}
				if (notifyText != null)
				{
					notifyText.Text = defaultNotify;
				}
			}
		}

		/// <summary>
		/// Hides both images and leaves only the text.
		/// </summary>
		public void EndLoading(string notifyText)
        {
            Image successImage = this.FindName("SuccessImage") as Image;
            Image loadingImage = this.FindName("LoadingImage") as Image;
            TextBlock notifyTextBlock = this.FindName("NotifyText") as TextBlock;
            if (this.Visibility == System.Windows.Visibility.Visible && this.IsLoaded)
            {
                if (successImage != null)
                {
                    successImage.Visibility = System.Windows.Visibility.Collapsed;
                }
                if (loadingImage != null)
                {
                    loadingImage.Visibility = System.Windows.Visibility.Collapsed;
                }
                if (notifyTextBlock != null)
                {
                    notifyTextBlock.Text = notifyText;
                }
            }
        }

		/// <summary>
		/// 描述: 加载成功，显示提示的成功文字表述
		/// </summary>
        public void Success(string notifyText)
        {
            Image successImage = this.FindName("SuccessImage") as Image;
            Image loadingImage = this.FindName("LoadingImage") as Image;
            TextBlock notifyTextBlock = this.FindName("NotifyText") as TextBlock;
            if (this.Visibility == System.Windows.Visibility.Visible && this.IsLoaded)
            {
                if (successImage != null)
                {
                    successImage.Visibility = System.Windows.Visibility.Visible;
                }
                if (loadingImage != null)
                {
                    loadingImage.Visibility = System.Windows.Visibility.Collapsed;
                }
                if (notifyTextBlock != null)
                {
                    notifyTextBlock.Text = notifyText;
                }
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Grid mainGrid = new Grid();
            this.Child = mainGrid;
            // A fresh name scope for each rebuild, so FindName finds the elements named below.
            NameScope.SetNameScope(this, new NameScope());

            StackPanel spImage = new StackPanel();

            Image imgLoading = new Image();
            imgLoading.Name = "LoadingImage";
            // RegisterName looks up the nearest name scope starting at this element, so the names
            // land in the scope set just above rather than an enclosing window's. Two instances
            // therefore don't clash over the same names.
            this.RegisterName(imgLoading.Name, imgLoading);
            imgLoading.Width = 20;
            imgLoading.Height = 20;
            imgLoading.Source = this.LoadingImage;
            // These margins center the 20×20 spinner in the 150×130 control: 65 + 20 + 65 = 150
            // across and 55 + 20 + 55 = 130 down.
            imgLoading.Margin = new Thickness(65, 55, 65, 55);

            // The rotation center (10, 10) is the middle of the 20×20 image, so it spins in place.
            // The starting angle of 30 is replaced at once by the animation, which turns 0 to 360
            // degrees every 2 seconds without end.
            RotateTransform rotateTransform = new RotateTransform(30.0, 10.0, 10.0);
            imgLoading.RenderTransform = rotateTransform;
            DoubleAnimation doubleAnimation = new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(2)));
            doubleAnimation.RepeatBehavior = RepeatBehavior.Forever;
            rotateTransform.BeginAnimation(RotateTransform.AngleProperty, doubleAnimation);

            spImage.Children.Add(imgLoading);

            Image imgSuccess = new Image();
            imgSuccess.Name = "SuccessImage";
            this.RegisterName(imgSuccess.Name, imgSuccess);
            imgSuccess.Width = 20;
            imgSuccess.Height = 20;
            imgSuccess.Source = this.SuccessImage;
            // In the vertical StackPanel this image sits below the spinner's 130-pixel slot, so it
            // appears inside the box only once the spinner is collapsed. It then fills the height
            // as 39 + 20 + 71 = 130.
            imgSuccess.Margin = new Thickness(65, 39, 65, 71);
            imgSuccess.RenderTransformOrigin = new Point(.5, .5);
            imgSuccess.Visibility = System.Windows.Visibility.Collapsed;
            spImage.Children.Add(imgSuccess);

            mainGrid.Children.Add(spImage);

            TextBlock notifyText = new TextBlock();
            notifyText.Name = "NotifyText";
            this.RegisterName(notifyText.Name, notifyText);
            notifyText.TextWrapping = TextWrapping.Wrap;
            notifyText.TextAlignment = TextAlignment.Center;
            notifyText.Foreground = new SolidColorBrush(Colors.White);
            // Added to the grid after the images, the text is drawn over them. It starts 80 pixels
            // down, and the negative bottom margin gives it 130 - 80 + 79 = 129 pixels of height,
            // so wrapped lines can run past the bottom edge.
            notifyText.Margin = new Thickness(0, 80, 0, -79);

            mainGrid.Children.Add(notifyText);
        }
    }
}
