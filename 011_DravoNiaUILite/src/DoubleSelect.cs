/*
 * Chooses between two doubles by a boolean. Whenever Condition, TrueValue or FalseValue changes,
 * Result is recomputed as TrueValue when Condition is true and as FalseValue otherwise. Result has
 * a private setter, so only that recomputation writes it, and outside code can read it or bind to
 * it.
 */
namespace DravoNia.UI.Lite
{
using Windows.UI.Xaml;

public sealed class DoubleSelect : DependencyObject
{
    public static readonly DependencyProperty ConditionProperty =
        DependencyProperty.Register("Condition",
                                    typeof(bool),
                                    typeof(DoubleSelect),
                                    new PropertyMetadata(false, OnOperandPropertyChanged));
    public bool Condition
    {
        get { return (bool)this.GetValue(ConditionProperty); }
        set { this.SetValue(ConditionProperty, value); }
    }

    public static readonly DependencyProperty TrueValueProperty =
        DependencyProperty.Register("TrueValue",
                                    typeof(double),
                                    typeof(DoubleSelect),
                                    new PropertyMetadata(0.0, OnOperandPropertyChanged));
    public double TrueValue
    {
        get { return (double)this.GetValue(TrueValueProperty); }
        set { this.SetValue(TrueValueProperty, value); }
    }

    public static readonly DependencyProperty FalseValueProperty =
        DependencyProperty.Register("FalseValue",
                                    typeof(double),
                                    typeof(DoubleSelect),
                                    new PropertyMetadata(0.0, OnOperandPropertyChanged));
    public double FalseValue
    {
        get { return (double)this.GetValue(FalseValueProperty); }
        set { this.SetValue(FalseValueProperty, value); }
    }

    /// <summary>
    /// Starts at 0.0 and is recomputed only when an operand's value changes. Example: setting
    /// TrueValue to 5 while Condition stays false leaves Result equal to FalseValue.
    /// </summary>
    public static readonly DependencyProperty ResultProperty =
        DependencyProperty.Register("Result",
                                    typeof(double),
                                    typeof(DoubleSelect),
                                    new PropertyMetadata(0.0));
    public double Result
    {
        get { return (double)this.GetValue(ResultProperty); }
        private set { this.SetValue(ResultProperty, value); }
    }


    private static void OnOperandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var c = d as DoubleSelect;
        if (c != null) { c.OnOperandChanged(e); }
    }
    private void OnOperandChanged(DependencyPropertyChangedEventArgs e)
    {
        // Reads all three operands afresh instead of e.NewValue, so one callback serves every
        // operand. Example: Condition true, TrueValue 2 and FalseValue 7 give Result 2; switching
        // Condition to false gives 7.
        this.Result = this.Condition ? this.TrueValue : this.FalseValue;
    }
}
}
