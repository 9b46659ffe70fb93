using QuataTix.ViewModels.Cards;
using System;
using Windows.UI.Xaml.Data;

namespace QuataTix.Converters
{
    /// <summary>
    /// The app's XAML type info creates it. true when the value is a web page card's view model.
    /// </summary>
    public sealed class IsWebPageCardViewModel : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            return value is WebPageCardViewModel;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotSupportedException();
        }
    }
}
