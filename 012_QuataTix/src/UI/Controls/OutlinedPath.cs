/*
 * Templated control that exposes one string dependency property, Data, and has no logic of its
 * own.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace QuataTix.UI.Controls
{
    public class OutlinedPath : Control
    {
        /// <summary>
        /// No change callback; the template decides how the string is used.
        /// </summary>
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register(
            "Data", typeof (string), typeof (OutlinedPath), new PropertyMetadata(null));

        public string Data
        {
            get { return (string) GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }
    }
}
