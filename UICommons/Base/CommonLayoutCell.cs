/*
 * Manages a layout cell together with two floating popup windows, a mute icon and a display-name
 * label, that sit over the cell and follow its size and position. Each popup is found by a
 * per-cell name and created on demand, and Dispose closes both through those names.
 * UpdateFrameworkElement and UpdateNotify first store the cell's flags (audio mute, small window,
 * name shown) and then push them into the popups, whose CanShow values are computed from those
 * flags. UpdateNotify replaces the cell's child with a NotifyRenderSource placeholder. Static
 * properties hold the brushes, images and font size shared by every cell.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace UICommons.Base
{
    public class CommonLayoutCell : OLayoutCell
    {
        /// <summary>
        /// Read by UpdateMuteIconPopWin and RefreshMic_Displayname to decide whether the mute popup
        /// may show; both update paths overwrite it from their isAudioMute argument.
        /// </summary>
        public bool ShowMutePic { get; set; } = false;

        /// <summary>
        /// UpdateDisplayNamePopWin reads this property, not its own isinSmall argument, so every
        /// caller stores it before updating the popups.
        /// </summary>
        public bool IsinSmallWindow { get; set; }  = false;


        /// <summary>
        /// Static, so changing it affects every cell at its next update; while it is false,
        /// UpdateActiveSpeakerBorder always gives zero thickness.
        /// </summary>
        public static bool DrawActiveSpeakerBorder { get; set; } = true;

        /// <summary>
        /// Per cell: UpdateNotify sets it to false and UpdateFrameworkElement sets it from its
        /// argument.
        /// </summary>
        public bool ShowDisplayNamePopWin { get; set; } = true;

        /// <summary>
        /// Applied to the name popup on each name update; UpdateFontSize ignores values of zero or
        /// less.
        /// </summary>
        public static double DisplayNameFontSize { get; set; } = 12;
        /// <summary>
        /// Read when a name popup builds its content, so a later change reaches only popups whose
        /// content is built afterwards.
        /// </summary>
        public static Brush DisplayNameBackground { get; set; } = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2a2e33"));

        /// <summary>
        /// Read by MuteIconPopWin.CreatePopWinContent; while it is null, the mute popup's image has
        /// no source.
        /// </summary>
        public static BitmapImage MicMuteImage { get; set; } = null;
        public static BitmapImage MicBaseImage { get; set; } = null;
        public static BitmapImage MicVolumeImage { get; set; } = null;

        public static Brush MicVolumeBrush { get; set; } = null;

        /// <summary>
        /// Background image for NotifyRenderSource placeholders, read once when each placeholder
        /// builds its layout.
        /// </summary>
        public static BitmapImage LayoutCellBgImage { get; set; } = null;

        /// <summary>
        /// Fallback head image that NotifyRenderSource uses whenever UpdateNotify gets no
        /// roundHead.
        /// </summary>
        public static BitmapImage DefaultRoundHeadImage { get; set; } = null;

        private log4net.ILog log = log4net.LogManager.GetLogger(typeof(OLayoutCell).Name);

        /// <summary>
        /// Field initializers for the popup names run before this body, so these hash-based names
        /// replace their empty defaults; the names key the popup lookups and Dispose. The border
        /// brush is fixed here, and only its thickness changes with the active-speaker state.
        /// </summary>
        public CommonLayoutCell()
        {
            mMutePopWinName = "Mute_Popwin_" + this.GetHashCode();
            mDisplayNamePopWinName = "Displayname_Popwin_" + this.GetHashCode();
            this.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.VerticalAlignment = VerticalAlignment.Stretch;
            this.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#53bbff"));
        }

        private string mMutePopWinName = string.Empty;
        private string mDisplayNamePopWinName = string.Empty;

        public override void Dispose()
        {
            // The cell holds no popup references, so closing goes through the names built in the
            // constructor.
            OChildWindow.CloseChildWindowByName(mMutePopWinName);
            OChildWindow.CloseChildWindowByName(mDisplayNamePopWinName);
        }

        private MuteIconPopWin CellMuteIconPopWin
        {
            get
            {
                // Each read of this property repeats the name lookup and constructs a popup only
                // when the lookup finds no MuteIconPopWin.
                MuteIconPopWin ret = OChildWindow.FindChildWindowByName(mMutePopWinName) as MuteIconPopWin;
                if (ret == null)
                {
                    ret = new MuteIconPopWin(mMutePopWinName, this);
                }
                return ret;
            }
        }

        private DisplayNamePopWin CellDisplayNamePopWin
        {
            get
            {
                DisplayNamePopWin ret = OChildWindow.FindChildWindowByName(mDisplayNamePopWinName) as DisplayNamePopWin;
                if (ret == null)
                {
                    ret = new DisplayNamePopWin(mDisplayNamePopWinName, this);
                }
                return ret;
            }
        }

        /// <summary>
        /// Re-runs placement for each popup that is showing; null sender and args are fine because
        /// the size handlers read neither.
        /// </summary>
        public override void ValidatePopWinPostion()
        {
            if (CellMuteIconPopWin.IsShowing)
            {
                CellMuteIconPopWin.OnParentFeSizeChanged(null, null);
            }
            if (CellDisplayNamePopWin.IsShowing)
            {
                CellDisplayNamePopWin.OnParentFeSizeChanged(null, null);
            }
        }

        public virtual void UpdateLocalPreview(FrameworkElement tartget, string displayname, bool isAudioMute, bool isVideoMute, bool showDisplayname = true, bool isinSmall = false)
        {
            // pass
        }

        private bool mIsLocalView = false;
        /// <summary>
        /// notify render
        /// </summary>
        /// <param name="title">e.g.: waiting for joining other participants...</param>
        /// <param name="notify">e.g.: waiting for joining other participants...</param>
        /// <param name="roundHead">the round head, the default round head can be set using CommonLayoutCell.DefaultRoundHeadImage</param>
        public void UpdateNotify(string title,string notify, bool isAudioMute = false, bool isAS = false, BitmapImage roundHead = null, bool localView = false, bool isinSmall = false)
        {
            // Stored so UpdateVolume knows whether this cell shows the local view.
            mIsLocalView = localView;
            // The placeholder is created once and reused across calls for as long as it stays the
            // cell's child.
            if (!(this.Child is NotifyRenderSource))
            {
                this.Child = new NotifyRenderSource(this);
            }
            (this.Child as NotifyRenderSource).UpdateNotifyInfo(title, notify,roundHead);
            // The notify placeholder never shows the name popup.
            ShowDisplayNamePopWin = false;
            ShowMutePic = isAudioMute;
            IsinSmallWindow = isinSmall;
            UpdateActiveSpeakerBorder(isAS);
            // Passing an empty name clears the popup text, and the empty name alone makes CanShow
            // false.
            UpdateDisplayNamePopWin(string.Empty);
            UpdateMuteIconPopWin(isinSmall);
        }

        public override void UpdateLayoutCell(object layoutInfo, bool isinSmall = false)
        {
        }

        // ppt need show round head + name
        // live share need not show name and round head
        protected override void UpdateFrameworkElement(FrameworkElement element, string displayname, string nullLog, bool isAudioMute, bool isAS = false, bool localView = false, bool showDisplayname = true, bool isinSmall = false)
        {
            mIsLocalView = localView;
            
            // The base update runs first; the flags are stored before the popup updates because
            // those compute CanShow from them.
            base.UpdateFrameworkElement(element, displayname, nullLog, isAudioMute, isAS, localView, showDisplayname, isinSmall);
            ShowDisplayNamePopWin = showDisplayname;
            ShowMutePic = isAudioMute;
            IsinSmallWindow = isinSmall;
            UpdateActiveSpeakerBorder(isAS);
            UpdateDisplayNamePopWin(displayname, isinSmall);
            UpdateMuteIconPopWin(isinSmall);
        }

        /// <summary>
        /// Recomputes both popups' CanShow from the stored flags and shows them; unlike
        /// UpdateDisplayNamePopWin it does not check for an empty name.
        /// </summary>
        public void RefreshMic_Displayname(bool isinSmall = false)
        {
            IsinSmallWindow = isinSmall;
            CellDisplayNamePopWin.CanShow = !IsinSmallWindow && ShowDisplayNamePopWin;
            CellDisplayNamePopWin.Show();
            CellMuteIconPopWin.CanShow = !IsinSmallWindow && ShowMutePic;
            CellMuteIconPopWin.Show();
        }

        private void UpdateActiveSpeakerBorder(bool isAS)
        {
            // With the static flag on and isAS true the border is 2 wide in the brush set by the
            // constructor; any other combination removes it.
            this.BorderThickness = (DrawActiveSpeakerBorder && (isAS == true)) ?
                new Thickness(2) : new Thickness(0);
        }

        private void UpdateDisplayNamePopWin(string displayname, bool isinSmall = true)
        {
            // The popup may show only when the cell is not in a small window, names are enabled
            // and the name is non-empty; text and font size are updated either way.
            this.CellDisplayNamePopWin.CanShow = !IsinSmallWindow && ShowDisplayNamePopWin && !string.IsNullOrEmpty(displayname);
            this.CellDisplayNamePopWin.UpdateDisplayName(displayname);
            this.CellDisplayNamePopWin.UpdateFontSize(DisplayNameFontSize);
            this.CellDisplayNamePopWin.Show();
        }

        private void UpdateMuteIconPopWin(bool isinSmall = false)
        {
            // Uses the isinSmall argument rather than IsinSmallWindow; both callers pass the value
            // they have just stored.
            CellMuteIconPopWin.CanShow = ShowMutePic && !isinSmall;
            CellMuteIconPopWin.RefreshPopWinPosition();
            CellMuteIconPopWin.Show();
        }

        public void UpdateVolume(double dVolumePersent)
        {
            // Acts only for a local-view cell, and passes the level on with mute set to false.
            if(mIsLocalView)
            {
                CellMuteIconPopWin.UpdateMuteState(false, dVolumePersent);
            }            
        }

        #region handle popwin visible state

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            // When the cell leaves a parent that is loaded and visible, both popups are shown
            // again before the base handling runs.
            if (oldParent != null && (oldParent as FrameworkElement).IsVisible && (oldParent as FrameworkElement).IsLoaded)
            {
                CellDisplayNamePopWin.Show();
                CellMuteIconPopWin.Show();
            }
            base.OnVisualParentChanged(oldParent);
        }
        #endregion
    }

    /// <summary>
    /// Popup that shows the mute image; CanShow starts false, so it stays hidden until the cell
    /// enables it.
    /// </summary>
    public class MuteIconPopWin : OLayoutCellPopWindow
    {
        private double dIconSize = 28;
        private Image img = new Image();
        public MuteIconPopWin(string name, OLayoutCell cell)
            : base(name, cell, true)
        {
            img.Width = img.Height = dIconSize;
            // Equal margins of 10; with alignments other than Left and Top, ODyncChildWindow
            // measures from the parent's right and bottom edges.
            mMargin2ParentFe = new Thickness(10, 10, 10, 10);
            this.Focusable = false;
            this.IsEnabled = false;
            this.CanShow = false;
        }

        protected sealed override FrameworkElement CreatePopWinContent()
        {
            this.img.Source = CommonLayoutCell.MicMuteImage;
            // These caps last only until ODyncChildWindow's placement sets MaxWidth and MaxHeight
            // to the parent size less the margins.
            this.MaxHeight = 60;
            this.MaxWidth = 60;
            return this.img;
        }

        public override void OnParentFeSizeChanged(object sender, EventArgs e)
        {
            if (mParentFe != null)
            {
                double tmpWith = mParentFe.ActualWidth;
                double tmpHeight = mParentFe.ActualHeight;

                // decide the left and top margin of a layout cell.
                // the length and width flow its parent cell's actualwidth and height.
                double parentCellW = tmpWith > tmpHeight ? tmpHeight : tmpWith;
                // Size steps on the parent's shorter side: a 640x360 parent gives 360, so the icon
                // is 30x30, while a 1920x1080 parent gives 1080 and 37.5.
                if (parentCellW <= 180)
                {
                    Width = 25;
                    Height = 25;
                }
                else if (parentCellW <= 360)
                {
                    Width = 30;
                    Height = 30;
                }                
                else
                {
                    Width = 37.5;
                    Height = 37.5;
                }
                // The base call then clamps and places the window using the size just set.
                base.OnParentFeSizeChanged(sender, e);
            }
        }

        public void UpdateMuteState(bool isAudioMute, double volumePersent = 0.0)
        {
            // Only a muted state touches the content, by reapplying the image; the volume argument
            // is not read.
            if (isAudioMute)
            {
                this.UpdatePopWinContent(img);
            }
        }
    }

    public class DisplayNamePopWin : OLayoutCellPopWindow
    {
        private TextBlock mDisplayNameTb = null;

        public DisplayNamePopWin(string name, OLayoutCell cell)
            : base(name, cell, true)
        {
            // With Left and Bottom alignment only the left 6 and bottom 6 place the window, while
            // all four margins limit its size.
            mMargin2ParentFe = new Thickness(6, 10, 10, 6);
            // The window grows with the text, while the base placement caps its width at the
            // parent width less 16.
            this.SizeToContent = SizeToContent.WidthAndHeight;
            this.HorizontalAlignment = HorizontalAlignment.Left;
            this.VerticalAlignment = VerticalAlignment.Bottom;
            this.Focusable = false;
            this.IsEnabled = false;
            this.CanShow = false;
        }


        protected sealed override FrameworkElement CreatePopWinContent()
        {
            // Builds a rounded, semi-transparent box around a single-line text block that trims
            // with an ellipsis once the width cap is reached.
            Border container = new Border();
            mDisplayNameTb = new TextBlock();
            container.Child = mDisplayNameTb;
            container.Background = CommonLayoutCell.DisplayNameBackground;
            container.Padding = new Thickness(6, 8, 6, 8);
            container.CornerRadius = new CornerRadius(3);
            container.VerticalAlignment = VerticalAlignment.Center;
            container.HorizontalAlignment = HorizontalAlignment.Center;
            container.Opacity = 0.75;

            mDisplayNameTb.Text = "";
            mDisplayNameTb.TextTrimming = TextTrimming.CharacterEllipsis;
            mDisplayNameTb.TextAlignment = TextAlignment.Left;
            mDisplayNameTb.VerticalAlignment = VerticalAlignment.Center;
            mDisplayNameTb.HorizontalAlignment = HorizontalAlignment.Left;
            mDisplayNameTb.Foreground = System.Windows.Media.Brushes.White;
            mDisplayNameTb.Opacity = 0.9;
            mDisplayNameTb.TextWrapping = TextWrapping.NoWrap;
            return container;
        }

        public void UpdateDisplayName(string displayName)
        {
            // Needs mDisplayNameTb from CreatePopWinContent, since it starts null; text is
            // assigned only on change, but the position is refreshed on every call.
            if (mDisplayNameTb.Text != displayName)
            {
                mDisplayNameTb.Text = displayName;
            }
            this.RefreshPopWinPosition();
        }

        public void UpdateFontSize(double fontSize)
        {
            // Zero or negative sizes are ignored, keeping the previous size.
            if ((mDisplayNameTb.FontSize != fontSize) && (fontSize > 0))
            {
                mDisplayNameTb.FontSize = fontSize;
            }
        }
    }
}
