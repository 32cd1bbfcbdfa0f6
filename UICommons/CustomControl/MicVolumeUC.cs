/*
 * Draws a level meter in code: a base image over a colored fill whose height follows a percentage,
 * with the fill shaped by a second image used as an opacity mask. The tree is built in the Loaded
 * handler from the three image and brush properties, so they must be set before Loaded fires.
 * After that, UpdateVolumeValue only resizes one grid row, and it is ignored until the tree
 * exists.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace UICommons.CustomControl
{
    public sealed class MicVolumeUC : UserControl
    {
        private Image mMicBaseImage = null;
        private Image mMicVolumeImage = null;
        /// <summary>
        /// Bottom row of the volume grid; its pixel height is the visible fill level.
        /// </summary>
        private RowDefinition mVolumnRowDef = null;
        private Border mVolBorder = null;
        private Grid mVolumeGrid = null;

        private ImageSource mBaseImage = null;
        public ImageSource BaseImage
        {
            get { return mBaseImage; }
            set { mBaseImage = value; }
        }

        private ImageSource mVolumeImage = null;
        public ImageSource VolumeImage
        {
            get { return mVolumeImage; }
            set { mVolumeImage = value; }
        }

        private Brush mVolumeBrush = null;
        public Brush VolumeBrush
        {
            get { return mVolumeBrush; }
            set { mVolumeBrush = value; }
        }

        public MicVolumeUC()
            : base()
        {
            this.Loaded += OnLoaded;
        }

        private void InitVolumeGridLayout(Grid volGrid)
        {
            // The star row takes whatever height the fill row leaves, which keeps the fill at the
            // bottom of the grid.
            RowDefinition rowDefinition = new RowDefinition();
            rowDefinition.Height = new GridLength(1, GridUnitType.Star);
            volGrid.RowDefinitions.Add(rowDefinition);

            mVolumnRowDef = new RowDefinition();
            mVolumnRowDef.Name = "VolumnValueGrid";
            mVolumnRowDef.Height = new GridLength(0, GridUnitType.Pixel);
            volGrid.RowDefinitions.Add(mVolumnRowDef);

            mMicVolumeImage = new Image();
            mMicVolumeImage.Name = "MicVolumeImg";
            mMicVolumeImage.VerticalAlignment = VerticalAlignment.Stretch;
            mMicVolumeImage.Source = this.VolumeImage;
            volGrid.Children.Add(mMicVolumeImage);
            Grid.SetRow(mMicVolumeImage, 0);
            Grid.SetRowSpan(mMicVolumeImage, 2);

            // The volume image spans both rows and is also the opacity mask of the whole volume
            // grid, so the border below shows only where that image is opaque.
            VisualBrush maskBrush = new VisualBrush();
            maskBrush.Visual = mMicVolumeImage;
            volGrid.SetValue(Grid.OpacityMaskProperty, maskBrush);

            mVolBorder = new Border();
            mVolBorder.Name = "VolBorder";
            mVolBorder.Background = this.VolumeBrush;
            mVolBorder.VerticalAlignment = VerticalAlignment.Stretch;
            Grid.SetRow(mVolBorder, 1);
            volGrid.Children.Add(mVolBorder);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.Margin = new Thickness(-1, -2.5, 0, 0);
            Grid mainGrid = new Grid();
            this.Content = mainGrid;

            // Six equal rows and three equal columns. The volume grid sits in the middle column
            // across rows 1 to 3, which is the middle third across and the span from one sixth to
            // four sixths down.
            for (int i = 0; i < 6; i++)
            {
                RowDefinition rowDefinition = new RowDefinition();
                rowDefinition.Height = new GridLength(1, GridUnitType.Star);
                mainGrid.RowDefinitions.Add(rowDefinition);
            }

            for (int i = 0; i < 3; i++)
            {
                ColumnDefinition colDefinition = new ColumnDefinition();
                colDefinition.Width = new GridLength(1, GridUnitType.Star);
                mainGrid.ColumnDefinitions.Add(colDefinition);
            }

            mVolumeGrid = new Grid();
            mVolumeGrid.VerticalAlignment = VerticalAlignment.Stretch;
            mVolumeGrid.HorizontalAlignment = HorizontalAlignment.Stretch;
            mVolumeGrid.Margin = new Thickness(0, -3, 0, 1);
            mainGrid.Children.Add(mVolumeGrid);
            Grid.SetRow(mVolumeGrid, 1);
            Grid.SetRowSpan(mVolumeGrid, 3);
            Grid.SetColumn(mVolumeGrid, 1);
            this.InitVolumeGridLayout(mVolumeGrid);

            mMicBaseImage = new Image();
            mMicBaseImage.Name = "img_micBase";
            mMicBaseImage.Source = this.BaseImage;
            mMicBaseImage.Stretch = Stretch.Fill;
            mMicBaseImage.Margin = new Thickness(-0.5, 0, -0.5, 3);
            // Added after the volume grid and spanning every cell, the base image is drawn on top
            // of it.
            mainGrid.Children.Add(mMicBaseImage);
            Grid.SetRow(mMicBaseImage, 0);
            Grid.SetRowSpan(mMicBaseImage, 6);
            Grid.SetColumn(mMicBaseImage, 0);
            Grid.SetColumnSpan(mMicBaseImage, 3);
        }

        /// <summary>
        /// dPersent is a percentage of the volume grid's current ActualHeight: 25 with a height of
        /// 40 gives a 10-pixel fill. A negative value makes the GridLength constructor throw, and
        /// before the first layout ActualHeight is 0, so the fill stays at 0.
        /// </summary>
        public void UpdateVolumeValue(double dPersent)
        {
            if (mVolumeGrid != null)
                mVolumnRowDef.Height = new GridLength((dPersent * mVolumeGrid.ActualHeight / 100), GridUnitType.Pixel);
        }
    }
}
