using QuataTix.ViewModels.ScreenSharing;
using System;
using System.Collections;
using System.Linq;
using Windows.UI.Xaml.Data;

namespace QuataTix.Converters
{
    /// <summary>
    /// The app's XAML type info creates it. The number of screen-sharing clients, of those given, whose status is not Readied.
    /// </summary>
    public sealed class ScreenSharingNotReadiedCountConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            var clients = value as IEnumerable;
            return clients == null ? 0 : clients.OfType<ScreenSharingClientStatusViewModel>().Count(c => c.Status != ScreenSharingClientStatus.Readied);
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotSupportedException();
        }
    }
}
