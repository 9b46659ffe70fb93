/*
 * Holds one translation as a dependency property that a template can bind to;
 * RealTimeLayoutViewItem uses it for its caption content and button offsets.
 */
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace DravoNia.UI.Lite
{
    public sealed class TranslationLayoutTemplateSettings : DependencyObject
    {
        public static readonly DependencyProperty TranslationProperty =
            DependencyProperty.Register(
            "Translation",
            typeof(Point),
            typeof(TranslationLayoutTemplateSettings),
            new PropertyMetadata(default(Point)));

        public Point Translation
        {
            get { return (Point)this.GetValue(TranslationProperty); }
            set { this.SetValue(TranslationProperty, value); }
        }
    }
}
