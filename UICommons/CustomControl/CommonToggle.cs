/*
 * Extends the standard WPF toggle button with five appearance values (normal, hover and pressed
 * images, plus hover and pressed brushes) and a caption, all stored as dependency properties.
 * Checking and unchecking come entirely from ToggleButton, and this class never reads its own
 * values. Whatever styles or templates the control uses must read them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace UICommons.CustomControl
{
    /// <summary>
    /// The toggle counterpart of CommonButton. It has no disabled image, and its image and brush
    /// properties hold values only.
    /// </summary>
    public class CommonToggle : System.Windows.Controls.Primitives.ToggleButton
    {
        /// <summary>
        /// Each image and brush property is registered under its field's name, not its wrapper's
        /// name such as NormalImage. Its default is null, so an unset image or brush reads as null.
        /// </summary>
        public static readonly DependencyProperty Normal_CommonToggle_Property =
       DependencyProperty.Register("Normal_CommonToggle_Property", typeof(ImageSource), typeof(CommonToggle),
                                   new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty Hover_CommonToggle_Property =
        DependencyProperty.Register("Hover_CommonToggle_Property", typeof(ImageSource), typeof(CommonToggle),
                                    new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty Pressed_CommonToggle_Property =
        DependencyProperty.Register("Pressed_CommonToggle_Property", typeof(ImageSource), typeof(CommonToggle),
                                    new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty PressedTbColor_CommonToggle_Property =
        DependencyProperty.Register("PressedTbColor_CommonToggle_Property", typeof(Brush), typeof(CommonToggle),
                                    new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty HoverTbColor_CommonToggle_Property =
        DependencyProperty.Register("HoverTbColor_CommonToggle_Property", typeof(Brush), typeof(CommonToggle),
                               new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Text defaults to an empty string rather than null, so it is null only when null is set
        /// explicitly.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
        DependencyProperty.Register("Text", typeof(String), typeof(CommonToggle), new PropertyMetadata(""));

        /// <summary>
        /// The wrappers only forward to GetValue and SetValue; bindings and XAML do not go through
        /// them.
        /// </summary>
        public ImageSource NormalImage
        {
            // The registrations fix each value's type, so SetValue rejects a value of the wrong
            // type. These casts therefore only see the registered type or null.
            get { return (ImageSource)GetValue(Normal_CommonToggle_Property); }
            set { SetValue(Normal_CommonToggle_Property, value); }
        }

        public ImageSource HoverImage
        {
            get { return (ImageSource)GetValue(Hover_CommonToggle_Property); }
            set { SetValue(Hover_CommonToggle_Property, value); }
        }

        public ImageSource PressedImage
        {
            get { return (ImageSource)GetValue(Pressed_CommonToggle_Property); }
            set { SetValue(Pressed_CommonToggle_Property, value); }
        }

        public Brush PressedTbColor
        {
            get { return (Brush)GetValue(PressedTbColor_CommonToggle_Property); }
            set { SetValue(PressedTbColor_CommonToggle_Property, value); }
        }

        public Brush HoverTbColor
        {
            get { return (Brush)GetValue(HoverTbColor_CommonToggle_Property); }
            set { SetValue(HoverTbColor_CommonToggle_Property, value); }
        }

        public String Text
        {
            get { return (String)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// No setup happens here. State changes and their events come from ToggleButton.
        /// </summary>
        public CommonToggle() : base() { }
    }
}
