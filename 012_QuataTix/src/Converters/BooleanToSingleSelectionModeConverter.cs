using System;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;

namespace QuataTix.Converters
{
    /// <summary>
    /// The app's XAML type info creates it. true allows choosing one item (Single), false none.
    /// </summary>
    public sealed class BooleanToSingleSelectionModeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            return value is bool && (bool)value ? ListViewSelectionMode.Single : ListViewSelectionMode.None;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            return value is ListViewSelectionMode && (ListViewSelectionMode)value == ListViewSelectionMode.Single;
        }
    }
}
