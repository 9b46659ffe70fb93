/*
 * Menu flyout with a bindable IsOpened flag, false by default, and handlers that set it true on
 * opening and false on closing, matching LiteFlyout.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace DravoNia.UI.Lite
{
    public sealed class LiteMenuFlyout : MenuFlyout
    {
        public static readonly DependencyProperty IsOpenedProperty = DependencyProperty.Register(
            "IsOpened",
            typeof(bool),
            typeof(LiteMenuFlyout),
            new PropertyMetadata(false)
        );

        public bool IsOpened
        {
            get { return (bool)GetValue(IsOpenedProperty); }
            set { SetValue(IsOpenedProperty, value); }
        }

        void LiteFlyout_Closed(object sender, object e)
        {
            this.IsOpened = false;
        }

        void LiteFlyout_Opening(object sender, object e)
        {
            this.IsOpened = true;
        }
    }
}
