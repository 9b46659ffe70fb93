/*
 * Picks a DataTemplate for each item by its HorizontalAlignment value, choosing from five template
 * properties; any other item gets UnknownTemplate.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// The app's XAML type info creates it. Picks the template of a HorizontalAlignment item.
    /// </summary>
    public sealed class HorizontalAlignmentTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// An unset property is null, and SelectTemplateCore then returns null for that alignment.
        /// </summary>
        public DataTemplate LeftTemplate { get; set; }
        public DataTemplate CenterTemplate { get; set; }
        public DataTemplate RightTemplate { get; set; }
        public DataTemplate UnknownTemplate { get; set; }
        public DataTemplate StretchTemplate { get; set; }

        protected override DataTemplate SelectTemplateCore(object item, DependencyObject container)
        {
            // A null item or an item of another type fails this check and gets UnknownTemplate.
            if (!(item is HorizontalAlignment)) return UnknownTemplate;
            switch ((HorizontalAlignment)item)
            {
                case HorizontalAlignment.Left: return LeftTemplate;
                case HorizontalAlignment.Center: return CenterTemplate;
                case HorizontalAlignment.Right: return RightTemplate;
                case HorizontalAlignment.Stretch: return StretchTemplate;
                // An undefined value, such as (HorizontalAlignment)7, lands here and also gets
                // UnknownTemplate.
                default: return UnknownTemplate;
            }
        }
    }
}
