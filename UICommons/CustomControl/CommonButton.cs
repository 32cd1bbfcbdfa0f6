/*
 * Extends the WPF Button with eight dependency properties (four images, two brushes, a flag and an
 * opacity), each read and written through a CLR wrapper that only calls GetValue or SetValue. The
 * class draws nothing itself and has no logic beyond the constructor. The values therefore take
 * effect only where a style or control template binds to them, and any change raises the usual
 * dependency-property change notification to those bindings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace UICommons.CustomControl
{
    public class CommonButton : Button
    {
        public CommonButton() : base() { }

        /// <summary>
        /// Each registration gives the property system the string passed here as the property's
        /// name, not the name of its CLR wrapper below, so anything that resolves the property by
        /// name sees this string. The image properties default to null, so their getters return
        /// null until a value is set or bound.
        /// </summary>
        public static readonly DependencyProperty Normal_CommonButton_Property =
       DependencyProperty.Register("Normal_CommonButton_Property", typeof(ImageSource), typeof(CommonButton),
                                   new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty Disable_CommonButton_Property =
        DependencyProperty.Register("Disable_CommonButton_Property", typeof(ImageSource), typeof(CommonButton),
                                    new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty Hover_CommonButton_Property =
        DependencyProperty.Register("Hover_CommonButton_Property", typeof(ImageSource), typeof(CommonButton),
                                    new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty Pressed_CommonButton_Property =
        DependencyProperty.Register("Pressed_CommonButton_Property", typeof(ImageSource), typeof(CommonButton),
                                    new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty PressedTbColor_CommonButton_Property =
        DependencyProperty.Register("PressedTbColor_CommonButton_Property", typeof(Brush), typeof(CommonButton),
                                    new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty HoverTbColor_CommonButton_Property =
        DependencyProperty.Register("HoverTbColor_CommonButton_Property", typeof(Brush), typeof(CommonButton),
                               new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty HoverHand_CommonButton_Property =
        DependencyProperty.Register("HoverHand_CommonButton_Property", typeof(Boolean), typeof(CommonButton),
                                   new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty FontOpacity_CommonButton_Property =
        DependencyProperty.Register("FontOpacity_CommonButton_Property", typeof(Double), typeof(CommonButton),
                              new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Each getter casts whatever GetValue returns to the wrapper's type. Each setter stores
        /// the value with no check of its own beyond the property system's check against the
        /// registered type.
        /// </summary>
        public ImageSource NormalImage
        {
            get { return (ImageSource)GetValue(Normal_CommonButton_Property); }
            set { SetValue(Normal_CommonButton_Property, value); }
        }

        public ImageSource DisableImage
        {
            get { return (ImageSource)GetValue(Disable_CommonButton_Property); }
            set { SetValue(Disable_CommonButton_Property, value); }
        }

        public ImageSource HoverImage
        {
            get { return (ImageSource)GetValue(Hover_CommonButton_Property); }
            set { SetValue(Hover_CommonButton_Property, value); }
        }

        public ImageSource PressedImage
        {
            get { return (ImageSource)GetValue(Pressed_CommonButton_Property); }
            set { SetValue(Pressed_CommonButton_Property, value); }
        }

        /// <summary>
        /// Like the images, the two brushes start as null, so anything bound to them receives null
        /// until a brush is set.
        /// </summary>
        public Brush PressedTbColor
        {
            get { return (Brush)GetValue(PressedTbColor_CommonButton_Property); }
            set { SetValue(PressedTbColor_CommonButton_Property, value); }
        }

        public Brush HoverTbColor
        {
            get { return (Brush)GetValue(HoverTbColor_CommonButton_Property); }
            set { SetValue(HoverTbColor_CommonButton_Property, value); }
        }

        public Boolean HoverHand
        {
            get { return (Boolean)GetValue(HoverHand_CommonButton_Property); }
            set { SetValue(HoverHand_CommonButton_Property, value); }
        }

        public Double FontOpacity
        {
            get { return (Double)GetValue(FontOpacity_CommonButton_Property); }
            set { SetValue(FontOpacity_CommonButton_Property, value); }
        }
    }
}
