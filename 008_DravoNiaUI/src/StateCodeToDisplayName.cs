using System;
using Windows.ApplicationModel.Resources;
using Windows.UI.Xaml.Data;

namespace DravoNia.UI
{
    /// <summary>
    /// The name of a state or province code: the app's resource string named "State_" and the code; a code with no such string is shown as it is.
    /// </summary>
    public sealed class StateCodeToDisplayName : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            var code = value as string;
            if (string.IsNullOrEmpty(code)) return string.Empty;
            var name = ResourceLoader.GetForCurrentView().GetString("State_" + code);
            return string.IsNullOrEmpty(name) ? code : name;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotSupportedException();
        }
    }
}
