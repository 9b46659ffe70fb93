/*
 * Computes whether a double is near zero as a bindable Result. Changing Value or Epsilon runs the
 * shared change callback, which sets Result to |Value| < Epsilon; a direct write to Result holds
 * only until the next operand change.
 */
using System;
using Windows.UI.Xaml;

namespace DravoNia.UI.Lite
{
    public sealed class DoubleIsZero : DependencyObject
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(double), typeof(DoubleIsZero), new PropertyMetadata(0.0, OnOperandPropertyChanged));
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Defaults to double.Epsilon, the smallest positive double, so by default only an exact 0
        /// or -0 counts as zero; the comparison is strict, so an Epsilon of 0 or less makes Result
        /// false for every Value.
        /// </summary>
        public static readonly DependencyProperty EpsilonProperty =
            DependencyProperty.Register(nameof(Epsilon), typeof(double), typeof(DoubleIsZero), new PropertyMetadata(double.Epsilon, OnOperandPropertyChanged));
        public double Epsilon
        {
            get { return (double)GetValue(EpsilonProperty); }
            set { SetValue(EpsilonProperty, value); }
        }

        /// <summary>
        /// Starts true, matching the default operands, and is recomputed only by the change callback.
        /// </summary>
        public static readonly DependencyProperty ResultProperty =
            DependencyProperty.Register(nameof(Result), typeof(bool), typeof(DoubleIsZero), new PropertyMetadata(true));
        public bool Result
        {
            get { return (bool)GetValue(ResultProperty); }
            set { SetValue(ResultProperty, value); }
        }

        private static void OnOperandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dic = d as DoubleIsZero;
            if (dic != null)
            {
                dic.OnOperandChanged(e);
            }
        }
        private void OnOperandChanged(DependencyPropertyChangedEventArgs e)
        {
            // Example: Value -0.004 with Epsilon 0.01 gives 0.004 < 0.01, so true; a NaN Value or
            // Epsilon always yields false.
            this.Result = (Math.Abs(this.Value) < this.Epsilon);
        }
    }
}
