/*
 * A templated Control that holds the current position and the clip bounds in seconds as dependency
 * properties, all defaulting to 0. From them it derives PassRatio for its template. PassRatio is
 * worked out on each read and raises no change notification of its own.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// The app's XAML type info creates it. A templated mask over a seek bar; PassRatio is the part of the clip from InSeconds to OutSeconds already passed.
    /// </summary>
    public sealed class SeekPositionMaskView : Control
    {
        public static readonly DependencyProperty CurrentSecondsProperty = DependencyProperty.Register("CurrentSeconds", typeof(double), typeof(SeekPositionMaskView), new PropertyMetadata(0d));
        public static readonly DependencyProperty InSecondsProperty = DependencyProperty.Register("InSeconds", typeof(double), typeof(SeekPositionMaskView), new PropertyMetadata(0d));
        public static readonly DependencyProperty OutSecondsProperty = DependencyProperty.Register("OutSeconds", typeof(double), typeof(SeekPositionMaskView), new PropertyMetadata(0d));

        public double CurrentSeconds
        {
            get { return (double)GetValue(CurrentSecondsProperty); }
            set { SetValue(CurrentSecondsProperty, value); }
        }

        public double InSeconds
        {
            get { return (double)GetValue(InSecondsProperty); }
            set { SetValue(InSecondsProperty, value); }
        }

        public double OutSeconds
        {
            get { return (double)GetValue(OutSecondsProperty); }
            set { SetValue(OutSecondsProperty, value); }
        }

        /// <summary>
        /// For example, In 10, Out 50 and Current 30 give 20/40 = 0.5. Current 5 gives -0.125,
        /// which is clamped to 0, and Current 60 gives 1.25, which is clamped to 1. When Out is not
        /// greater than In, as with the default 0 and 0, the result is 0, which avoids dividing by
        /// zero or by a negative span.
        /// </summary>
        public double PassRatio => OutSeconds > InSeconds ? Math.Max(0d, Math.Min(1d, (CurrentSeconds - InSeconds) / (OutSeconds - InSeconds))) : 0d;
    }
}
