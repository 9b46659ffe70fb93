using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace DravoNia.UI
{
    public sealed class TextAlignmentToHorizontalAlignmentConverter : IValueConverter
    {
        /// <summary>
        /// Places an element the way its text is aligned; justified text stretches, and anything
        /// else, a non-TextAlignment value included, goes left.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (!(value is TextAlignment)) return HorizontalAlignment.Left;
            switch ((TextAlignment)value)
            {
                case TextAlignment.Center:
                    return HorizontalAlignment.Center;
                case TextAlignment.Right:
                    return HorizontalAlignment.Right;
                case TextAlignment.Justify:
                    return HorizontalAlignment.Stretch;
                default:
                    return HorizontalAlignment.Left;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotSupportedException();
        }
    }
}
