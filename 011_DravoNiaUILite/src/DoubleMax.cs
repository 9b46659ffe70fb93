/*
 * Exposes the larger of two bindable doubles as Result: a change to Value1 or Value2 goes through
 * the static callback to OnOperandChanged, which recomputes Result from both current values.
 */
using System;
using System.Linq;
using Windows.UI.Xaml;

namespace DravoNia.UI.Lite
{
    public sealed class DoubleMax : DependencyObject
    {
        public static readonly DependencyProperty Value1Property =
            DependencyProperty.Register(nameof(Value1), typeof(double), typeof(DoubleMax), new PropertyMetadata(0.0, OnOperandPropertyChanged));
        public double Value1
        {
            get { return (double)GetValue(Value1Property); }
            set { SetValue(Value1Property, value); }
        }

        public static readonly DependencyProperty Value2Property =
            DependencyProperty.Register(nameof(Value2), typeof(double), typeof(DoubleMax), new PropertyMetadata(0.0, OnOperandPropertyChanged));
        public double Value2
        {
            get { return (double)GetValue(Value2Property); }
            set { SetValue(Value2Property, value); }
        }

        /// <summary>
        /// Starts at 0.0, matching Math.Max of the two 0.0 defaults; with no callback of its own it
        /// is refreshed only when an operand changes.
        /// </summary>
        public static readonly DependencyProperty ResultProperty =
            DependencyProperty.Register(nameof(Result), typeof(double), typeof(DoubleMax), new PropertyMetadata(0.0));
        public double Result
        {
            get { return (double)GetValue(ResultProperty); }
            set { SetValue(ResultProperty, value); }
        }

        private static void OnOperandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = d as DoubleMax;
            if (obj != null)
            {
                obj.OnOperandChanged(e);
            }
        }

        private void OnOperandChanged(DependencyPropertyChangedEventArgs e)
        {
            // Math.Max returns NaN if either operand is NaN, so one NaN input makes Result NaN
            // until it is replaced.
            this.Result = Math.Max(this.Value1, this.Value2);
        }
    }
}
