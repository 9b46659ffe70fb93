/*
 * A UserControl that adds three dependency properties, a header template, a footer template and a
 * page background brush, for the markup that uses it to set and its own layout to bind. All three
 * default to null, and the class has no logic of its own.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// The app's XAML type info creates it. The material box list, with a header, a footer and a page background set by its host.
    /// </summary>
    public sealed class MaterialBox : UserControl
    {
        /// <summary>
        /// Each name string passed to Register must match its CLR wrapper's name, so that XAML
        /// setters and bindings find the property.
        /// </summary>
        public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(MaterialBox), new PropertyMetadata(null));
        public static readonly DependencyProperty FooterTemplateProperty = DependencyProperty.Register("FooterTemplate", typeof(DataTemplate), typeof(MaterialBox), new PropertyMetadata(null));
        public static readonly DependencyProperty PageBackgroundProperty = DependencyProperty.Register("PageBackground", typeof(Brush), typeof(MaterialBox), new PropertyMetadata(null));

        /// <summary>
        /// The wrappers only forward to GetValue and SetValue. Bindings and styles set the
        /// dependency property directly, so any logic added to a setter here would be skipped.
        /// </summary>
        public DataTemplate HeaderTemplate
        {
            get { return (DataTemplate)GetValue(HeaderTemplateProperty); }
            set { SetValue(HeaderTemplateProperty, value); }
        }

        public DataTemplate FooterTemplate
        {
            get { return (DataTemplate)GetValue(FooterTemplateProperty); }
            set { SetValue(FooterTemplateProperty, value); }
        }

        public Brush PageBackground
        {
            get { return (Brush)GetValue(PageBackgroundProperty); }
            set { SetValue(PageBackgroundProperty, value); }
        }
    }
}
