/*
 * Keeps Result equal to TrueValue while Condition is true, and to FalseValue otherwise. A change
 * to any of the three operands runs one shared static callback, which recomputes Result from the
 * current values, so the order in which bindings set them does not matter. Result has no callback
 * and a private setter, so XAML can only read it.
 */
namespace DravoNia.UI.Lite
{
using Windows.UI.Xaml;

/// <summary>
/// The app's XAML type info creates it. The int counterpart of DoubleSelect:
/// chooses TrueValue or FalseValue by Condition and exposes the choice as Result, for binding in
/// XAML.
/// </summary>
public sealed class IntSelect : DependencyObject
{
    public static readonly DependencyProperty ConditionProperty =
        DependencyProperty.Register("Condition",
                                    typeof(bool),
                                    typeof(IntSelect),
                                    new PropertyMetadata(false, OnOperandPropertyChanged));
    public bool Condition
    {
        get { return (bool)this.GetValue(ConditionProperty); }
        set { this.SetValue(ConditionProperty, value); }
    }

    public static readonly DependencyProperty TrueValueProperty =
        DependencyProperty.Register("TrueValue",
                                    typeof(int),
                                    typeof(IntSelect),
                                    new PropertyMetadata(0, OnOperandPropertyChanged));
    public int TrueValue
    {
        get { return (int)this.GetValue(TrueValueProperty); }
        set { this.SetValue(TrueValueProperty, value); }
    }

    public static readonly DependencyProperty FalseValueProperty =
        DependencyProperty.Register("FalseValue",
                                    typeof(int),
                                    typeof(IntSelect),
                                    new PropertyMetadata(0, OnOperandPropertyChanged));
    public int FalseValue
    {
        get { return (int)this.GetValue(FalseValueProperty); }
        set { this.SetValue(FalseValueProperty, value); }
    }

    /// <summary>
    /// Its default 0 matches FalseValue's default under Condition's default false, so Result agrees
    /// with the operands even before any callback runs.
    /// </summary>
    public static readonly DependencyProperty ResultProperty =
        DependencyProperty.Register("Result",
                                    typeof(int),
                                    typeof(IntSelect),
                                    new PropertyMetadata(0));
    public int Result
    {
        get { return (int)this.GetValue(ResultProperty); }
        private set { this.SetValue(ResultProperty, value); }
    }


    private static void OnOperandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Only an IntSelect reaches the instance handler; any other object is skipped.
        var c = d as IntSelect;
        if (c != null) { c.OnOperandChanged(e); }
    }
    private void OnOperandChanged(DependencyPropertyChangedEventArgs e)
    {
        // With TrueValue 5 and FalseValue 2, setting Condition to true gives Result 5, and setting
        // it back to false gives 2.
        this.Result = this.Condition ? this.TrueValue : this.FalseValue;
    }
}
}
