/*
 * Hosts content and marks every Tapped event as handled after the base handling, so the tap stops
 * bubbling to ancestors.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;

namespace DravoNia.UI.Lite
{
    public sealed class TouchDrainContainer
        : ContentControl
    {
        public TouchDrainContainer()
        {
            DefaultStyleKey = typeof(TouchDrainContainer);
        }

        protected override void OnTapped(TappedRoutedEventArgs e)
        {
            base.OnTapped(e);
            e.Handled = true;
        }
    }
}
