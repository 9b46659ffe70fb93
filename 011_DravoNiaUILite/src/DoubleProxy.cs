/*
 * Holds a single double, Value, which defaults to 0.0, as a dependency property on a
 * DependencyObject so that XAML bindings can set or read it.
 */
namespace DravoNia.UI.Lite
{
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

public sealed class DoubleProxy : DependencyObject
{
    public static readonly DependencyProperty ValueProperty =
        DependencyProperty.Register("Value",
                                    typeof(double),
                                    typeof(DoubleProxy),
                                    new PropertyMetadata(0.0));
    public double Value
    {
        get { return (double)this.GetValue(ValueProperty); }
        set { this.SetValue(ValueProperty, value); }
    }
}
}
