/*
 * A ToggleButton that carries a Flyout property and attaches any assigned flyout to itself, so
 * FlyoutBase.ShowAttachedFlyout(this) can show it. It overrides OnToggle with an empty body.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;

namespace QuataTix.UI.Controls
{
    /// <summary>
    ///     Manual way to toggle a AppBarToggleButton
    /// </summary>
    public class ManualToggleButton : ToggleButton
    {
        public FlyoutBase Flyout
        {
            get { return (FlyoutBase)GetValue(FlyoutProperty); }
            set { SetValue(FlyoutProperty, value); }
        }

        public static readonly DependencyProperty FlyoutProperty = DependencyProperty.Register(
            "Flyout",
            typeof (FlyoutBase),
            typeof (ManualToggleButton),
            new PropertyMetadata(default(FlyoutBase), FlyoutPropertyChangedCallback));

        /// <summary>
        /// Attaches e.NewValue to the button; a null value, or one that is not a FlyoutBase,
        /// attaches null.
        /// </summary>
        private static void FlyoutPropertyChangedCallback(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            var button = (dependencyObject as ManualToggleButton);
            if (button == null) return;

            var flyoutBase = e.NewValue as FlyoutBase;
            FlyoutBase.SetAttachedFlyout(button, flyoutBase);
        }

        private void OnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            if (Flyout != null)
                FlyoutBase.ShowAttachedFlyout(this);
        }

        /// <summary>
        /// Because the body is empty, clicking leaves IsChecked unchanged, although IsChecked can
        /// still be set directly or through a binding.
        /// </summary>
        protected override void OnToggle()
        {
            // ボタンのステートを IsChecked=true に変更せず、Flyout だけを表示する
        }
    }
}
