/*
 * Converts a ListViewSelectionMode into a bool that is true for any mode other than None. A null
 * or non-mode input gives false. ConvertBack throws NotSupportedException, so the converter only
 * works in one direction.
 */
using System;
using Windows.UI.Xaml.Controls;

namespace DravoNia.UI.Lite
{
    public sealed class ListViewSelectionModeIsActive : Windows.UI.Xaml.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (value is ListViewSelectionMode)
            {
                var mode = (ListViewSelectionMode)value;
                return mode != ListViewSelectionMode.None;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotSupportedException();
        }
    }
}
