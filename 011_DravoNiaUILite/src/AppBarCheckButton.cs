/*
 * Adds a bindable bool IsChecked property, default false, to AppBarButton and gives the control
 * its own default style key. Nothing in this class reads IsChecked, so setting it only stores the
 * value; any visual effect comes from outside this class.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// チェック状態を指定可能な<see cref="AppBarButton"/>です．
    /// </summary>
    public sealed class AppBarCheckButton
        : AppBarButton
    {
        /// <summary>
        /// <see cref="IsChecked"/> の基底となるビューを公開する識別子です．
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register(
                nameof(IsChecked),
                typeof(bool),
                typeof(AppBarCheckButton),
                new PropertyMetadata(false));

        public AppBarCheckButton()
        {
            // Makes the control look up the style keyed by this type instead of the one for
            // AppBarButton.
            this.DefaultStyleKey = typeof(AppBarCheckButton);
        }

        /// <summary>
        /// チェック状態を取得または設定します．
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return (bool)base.GetValue(IsCheckedProperty);
            }
            set
            {
                base.SetValue(IsCheckedProperty, value);
            }
        }
    }
}
