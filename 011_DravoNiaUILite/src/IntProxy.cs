/*
 * A DependencyObject holding one bindable int, Value, which defaults to 0 and has no change
 * callback.
 */
namespace DravoNia.UI.Lite
{
    using Windows.UI.Xaml;

    public sealed class IntProxy : DependencyObject
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(int), typeof(IntProxy), new PropertyMetadata(0));
        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
    }
}
