/*
 * Maps a VerticalAlignment value to one of four templates set from markup, with UnknownTemplate
 * for anything else.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// The app's XAML type info creates it. Picks the template of a VerticalAlignment item.
    /// </summary>
    public sealed class VerticalAlignmentTemplateSelector : DataTemplateSelector
    {
        public DataTemplate TopTemplate { get; set; }
        public DataTemplate CenterTemplate { get; set; }
        public DataTemplate BottomTemplate { get; set; }
        public DataTemplate UnknownTemplate { get; set; }
        public DataTemplate StretchTemplate { get; set; }

        protected override DataTemplate SelectTemplateCore(object item, DependencyObject container)
        {
            // Null, or an item of any other type, returns UnknownTemplate here, before the
            // unboxing cast, which throws on null.
            if (!(item is VerticalAlignment)) return UnknownTemplate;
            switch ((VerticalAlignment)item)
            {
                case VerticalAlignment.Top: return TopTemplate;
                case VerticalAlignment.Center: return CenterTemplate;
                case VerticalAlignment.Bottom: return BottomTemplate;
                case VerticalAlignment.Stretch: return StretchTemplate;
                // A value outside the four named members, such as (VerticalAlignment)7, also gets
                // UnknownTemplate.
                default: return UnknownTemplate;
            }
        }
    }
}
