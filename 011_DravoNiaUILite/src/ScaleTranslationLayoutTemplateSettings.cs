/*
 * Stores one translation and separate X and Y scale factors as dependency properties a template
 * can bind to. RealTimeLayoutViewItem writes them as the starting offsets for its background,
 * content and caption background.
 */
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace DravoNia.UI.Lite
{
    public sealed class ScaleTranslationLayoutTemplateSettings : DependencyObject
    {
        public static readonly DependencyProperty TranslationProperty =
            DependencyProperty.Register(
            "Translation",
            typeof(Point),
            typeof(ScaleTranslationLayoutTemplateSettings),
            new PropertyMetadata(default(Point)));

        public Point Translation
        {
            get { return (Point)this.GetValue(TranslationProperty); }
            set { this.SetValue(TranslationProperty, value); }
        }
        
        /// <summary>
        /// Both scales default to 0.0, not 1.0, so until a value is written they read as zero.
        /// </summary>
        public static readonly DependencyProperty ScaleXProperty =
            DependencyProperty.Register(
            "ScaleX",
            typeof(double),
            typeof(ScaleTranslationLayoutTemplateSettings),
            new PropertyMetadata(0.0));

        public double ScaleX
        {
            get { return (double)this.GetValue(ScaleXProperty); }
            set { this.SetValue(ScaleXProperty, value); }
        }

        public static readonly DependencyProperty ScaleYProperty =
            DependencyProperty.Register(
            "ScaleY",
            typeof(double),
            typeof(ScaleTranslationLayoutTemplateSettings),
            new PropertyMetadata(0.0));

        public double ScaleY
        {
            get { return (double)this.GetValue(ScaleYProperty); }
            set { this.SetValue(ScaleYProperty, value); }
        }
    }
}
