using System;
using Windows.UI.Xaml.Data;

namespace DravoNia.UI
{
    /// <summary>
    /// 1 for true, 0 for anything else, such as an opacity.
    /// </summary>
    public sealed class OneOrZero : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            return value is bool && (bool)value ? 1d : 0d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            return value is double && (double)value != 0d;
        }
    }
}
