/*
 * Adds two bindable doubles into Result, with a flag per operand that drops it from the sum. All
 * four inputs share one change callback, so flipping a flag recomputes Result just as changing a
 * value does.
 */
using Windows.UI.Xaml;

namespace DravoNia.UI.Lite
{
    public sealed class DoubleSum : DependencyObject
    {
        public static readonly DependencyProperty Value1Property =
            DependencyProperty.Register(nameof(Value1), typeof(double), typeof(DoubleSum), new PropertyMetadata(0.0, OnOperandPropertyChanged));
        public double Value1
        {
            get { return (double)GetValue(Value1Property); }
            set { SetValue(Value1Property, value); }
        }

        /// <summary>
        /// Defaults to true so both operands count until a flag is cleared; IsValue2Enabled has the
        /// same default.
        /// </summary>
        public static readonly DependencyProperty IsValue1EnabledProperty =
            DependencyProperty.Register(nameof(IsValue1Enabled), typeof(bool), typeof(DoubleSum), new PropertyMetadata(true, OnOperandPropertyChanged));
        public bool IsValue1Enabled
        {
            get { return (bool)GetValue(IsValue1EnabledProperty); }
            set { SetValue(IsValue1EnabledProperty, value); }
        }

        public static readonly DependencyProperty Value2Property =
            DependencyProperty.Register(nameof(Value2), typeof(double), typeof(DoubleSum), new PropertyMetadata(0.0, OnOperandPropertyChanged));
        public double Value2
        {
            get { return (double)GetValue(Value2Property); }
            set { SetValue(Value2Property, value); }
        }

        public static readonly DependencyProperty IsValue2EnabledProperty =
            DependencyProperty.Register(nameof(IsValue2Enabled), typeof(bool), typeof(DoubleSum), new PropertyMetadata(true, OnOperandPropertyChanged));
        public bool IsValue2Enabled
        {
            get { return (bool)GetValue(IsValue2EnabledProperty); }
            set { SetValue(IsValue2EnabledProperty, value); }
        }

        /// <summary>
        /// Has no change callback and starts at 0.0, the sum of the default operands; writing it
        /// directly lasts only until an input changes.
        /// </summary>
        public static readonly DependencyProperty ResultProperty =
            DependencyProperty.Register(nameof(Result), typeof(double), typeof(DoubleSum), new PropertyMetadata(0.0));
        public double Result
        {
            get { return (double)GetValue(ResultProperty); }
            set { SetValue(ResultProperty, value); }
        }

        private static void OnOperandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dis = d as DoubleSum;
            if (dis != null)
            {
                dis.OnOperandChanged(e);
            }
        }

        private void OnOperandChanged(DependencyPropertyChangedEventArgs e)
        {
            // A disabled operand contributes 0.0 instead of its stored value, which is kept for
            // when the flag is set again. Example: Value1 3, Value2 5 and IsValue2Enabled false
            // give 3 + 0 = 3.
            double v1 = (this.IsValue1Enabled ? this.Value1 : 0.0);
            double v2 = (this.IsValue2Enabled ? this.Value2 : 0.0);
            this.Result = v1 + v2;
        }
    }
}
