/*
 * A Button subclass that adds a bindable IsChecked flag, false by default; nothing in the class
 * changes the flag, so it moves only when set or bound from outside.
 */
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;

namespace DravoNia.UI.Lite
{
    public sealed class CheckButton : Button
    {
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register(nameof(IsChecked), typeof(bool), typeof(CheckButton), new PropertyMetadata(false));
        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public CheckButton()
        {
            // Makes the control resolve its own default style keyed by CheckButton instead of the
            // Button style.
            DefaultStyleKey = typeof(CheckButton);
        }
    }
}
