using System;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;

namespace QuataTix.Converters
{
    /// <summary>
    /// The app's XAML type info creates it. true allows choosing several items (Multiple), false none.
    /// </summary>
    public sealed class BooleanToMultipleSelectionModeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            return value is bool && (bool)value ? ListViewSelectionMode.Multiple : ListViewSelectionMode.None;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            return value is ListViewSelectionMode && (ListViewSelectionMode)value == ListViewSelectionMode.Multiple;
        }
    }
}
