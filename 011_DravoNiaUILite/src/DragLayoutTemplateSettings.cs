/*
 * Holds three translation offsets as Point dependency properties named pending, previous and
 * current; each starts at (0,0), and being dependency properties they can be set, bound or
 * animated through the XAML property system rather than plain fields.
 */
using Windows.Foundation;
using Windows.UI.Xaml;

namespace DravoNia.UI.Lite
{
    public sealed class DragLayoutTemplateSettings : DependencyObject
    {
        /// <summary>
        /// Each registration uses default(Point), so until something sets a value, reading the
        /// property returns (0,0) rather than an unset marker.
        /// </summary>
        public static readonly DependencyProperty PendingTranslationProperty =
            DependencyProperty.Register(nameof(PendingTranslation), typeof(Point), typeof(DragLayoutTemplateSettings), new PropertyMetadata(default(Point)));

        public static readonly DependencyProperty PreviousTranslationProperty =
            DependencyProperty.Register(nameof(PreviousTranslation), typeof(Point), typeof(DragLayoutTemplateSettings), new PropertyMetadata(default(Point)));

        public static readonly DependencyProperty CurrentTranslationProperty =
            DependencyProperty.Register(nameof(CurrentTranslation), typeof(Point), typeof(DragLayoutTemplateSettings), new PropertyMetadata(default(Point)));


        public Point PendingTranslation
        {
            get
            {
                return (Point) GetValue(PendingTranslationProperty);
            }
            set
            {
                SetValue(PendingTranslationProperty, value);
            }
        }

        public Point PreviousTranslation
        {
            get
            {
                return (Point) GetValue(PreviousTranslationProperty);
            }
            set
            {
                SetValue(PreviousTranslationProperty, value);
            }
        }

        public Point CurrentTranslation
        {
            get
            {
                return (Point) GetValue(CurrentTranslationProperty);
            }
            set
            {
                SetValue(CurrentTranslationProperty, value);
            }
        }
    }
}
