/*
 * A WPF animation timeline that moves a GridLength, such as a grid column width, from From to To;
 * the clock's progress picks the point between them, and the result is always in pixels.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace NemoClient.Controls.Animation
{
    public class GridLengthAnimation : AnimationTimeline
    {
        public static readonly DependencyProperty FromProperty = DependencyProperty.Register("From", typeof(GridLength), typeof(GridLengthAnimation));
        public static readonly DependencyProperty ToProperty = DependencyProperty.Register("To", typeof(GridLength), typeof(GridLengthAnimation));

        public override Type TargetPropertyType
        {
            get { return typeof(GridLength); }
        }

        /// <summary>
        /// Freezable calls this to create copies and clones of the animation as the same type.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new GridLengthAnimation();
        }

        public override object GetCurrentValue(object defaultOriginValue, object defaultDestinationValue, AnimationClock animationClock)
        {
            // Only From and To are read, and the origin and destination values passed in are
            // ignored. Only each length's number is used, so a star or auto unit is dropped.
            var fromValue = ((GridLength)GetValue(FromProperty)).Value;
            var toValue = ((GridLength)GetValue(ToProperty)).Value;
            // Both branches give From plus progress times (To minus From). For From 100, To 40 and
            // progress 0.25, the first branch gives 0.75 × 60 + 40 = 85.
            if (fromValue > toValue)
            {
                return new GridLength((1 - animationClock.CurrentProgress.Value) * (fromValue - toValue) + toValue, GridUnitType.Pixel);
            }
            else
                return new GridLength(animationClock.CurrentProgress.Value * (toValue - fromValue) + fromValue, GridUnitType.Pixel);
        }

        public GridLength From
        {
            set
            {
                SetValue(FromProperty, value);
            }

            get { return (GridLength)GetValue(FromProperty); }
        }

        public GridLength To
        {
            set
            {
                SetValue(ToProperty, value);
            }

            get { return (GridLength)GetValue(ToProperty); }
        }
    }
}
