using QuataTix.ViewModels.Cards;
using System;
using Windows.UI.Xaml.Data;

namespace QuataTix.Converters
{
    /// <summary>
    /// The app's XAML type info creates it. true when the value is a map card's view model.
    /// </summary>
    public sealed class IsMapCardViewModel : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            return value is MapCardViewModel;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotSupportedException();
        }
    }
}
