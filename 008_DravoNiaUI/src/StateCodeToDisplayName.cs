using System;
using DravoNia.Foundation;
using Windows.UI.Xaml.Data;

namespace DravoNia.UI
{
    /// <summary>
    /// The name of a state code in the user's language, as StateInfo gives it; an unknown code is shown as it is.
    /// </summary>
    public sealed class StateCodeToDisplayName : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            var code = value as string;
            if (string.IsNullOrEmpty(code)) return string.Empty;
            StateInfo state;
            return StateInfo.TryGetState(code, out state) ? state.DisplayName : code;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotSupportedException();
        }
    }
}
