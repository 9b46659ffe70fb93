/*
 * Dependency objects that compute boolean results in XAML, where plain expressions are not
 * available. Each operator recalculates Result from its two bindable operands whenever either one
 * changes. The proxy only holds a single bindable value.
 */
using Windows.UI.Xaml;

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// Result holds Value1 &amp;&amp; Value2 after any operand change.
    /// </summary>
    public sealed class BooleanAnd : DependencyObject
    {
        public static readonly DependencyProperty Value1Property =
            DependencyProperty.Register("Value1", typeof(bool), typeof(BooleanAnd), 
                new PropertyMetadata(false, OnOperandPropertyChanged));

        public bool Value1
        {
            get { return (bool)GetValue(Value1Property); }
            set { SetValue(Value1Property, value); }
        }

        public static readonly DependencyProperty Value2Property =
            DependencyProperty.Register("Value2", typeof(bool), typeof(BooleanAnd), 
                new PropertyMetadata(false, OnOperandPropertyChanged));

        public bool Value2
        {
            get { return (bool)GetValue(Value2Property); }
            set { SetValue(Value2Property, value); }
        }

        /// <summary>
        /// Shared callback for both operands; it ignores owners of another type.
        /// </summary>
        private static void OnOperandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var notifyMe = d as BooleanAnd;
            if (notifyMe != null)
                notifyMe.OnOperandChanged(e);
        }

        /// <summary>
        /// Reads both current operand values rather than the changed one, so either operand's
        /// change gives the full conjunction.
        /// </summary>
        private void OnOperandChanged(DependencyPropertyChangedEventArgs e)
        {
            Result = Value1 && Value2;
        }

        /// <summary>
        /// Default false matches false &amp;&amp; false, the operands' defaults. A value set
        /// directly lasts only until the next operand change.
        /// </summary>
        public static readonly DependencyProperty ResultProperty =
            DependencyProperty.Register("Result", typeof(bool), typeof(BooleanAnd),
                new PropertyMetadata(false));

        public bool Result
        {
            get { return (bool)GetValue(ResultProperty); }
            set { SetValue(ResultProperty, value); }
        }
    }

    /// <summary>
    /// Same pattern as BooleanAnd, with Result holding Value1 || Value2.
    /// </summary>
    public sealed class BooleanOr : DependencyObject
    {
        public static readonly DependencyProperty Value1Property =
            DependencyProperty.Register("Value1", typeof(bool), typeof(BooleanOr),
                new PropertyMetadata(false, OnOperandPropertyChanged));

        public bool Value1
        {
            get { return (bool)GetValue(Value1Property); }
            set { SetValue(Value1Property, value); }
        }

        public static readonly DependencyProperty Value2Property =
            DependencyProperty.Register("Value2", typeof(bool), typeof(BooleanOr),
                new PropertyMetadata(false, OnOperandPropertyChanged));

        public bool Value2
        {
            get { return (bool)GetValue(Value2Property); }
            set { SetValue(Value2Property, value); }
        }

        private static void OnOperandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var notifyMe = d as BooleanOr;
            if (notifyMe != null)
                notifyMe.OnOperandChanged(e);
        }

        private void OnOperandChanged(DependencyPropertyChangedEventArgs e)
        {
            // Example: Value1 true and Value2 false give true.
            Result = Value1 || Value2;
        }

        public static readonly DependencyProperty ResultProperty =
            DependencyProperty.Register("Result", typeof(bool), typeof(BooleanOr),
                new PropertyMetadata(false));

        public bool Result
        {
            get { return (bool)GetValue(ResultProperty); }
            set { SetValue(ResultProperty, value); }
        }
    }

    /// <summary>
    /// Plain holder of one bool with no callback and no computed result, usable as a binding source
    /// or target.
    /// </summary>
    public sealed class BooleanProxy : DependencyObject
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(bool), typeof(BooleanProxy), new PropertyMetadata(false));

        public bool Value
        {
            get { return (bool)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
    }
}
