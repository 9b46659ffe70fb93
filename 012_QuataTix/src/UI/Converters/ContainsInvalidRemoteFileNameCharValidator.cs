/*
 * Reports whether a bound file name would be rejected by RemoteDataHelper.CanUseFileName, and
 * shapes that answer to suit the binding's target type.
 */
using QuataTix.Services.Remote;
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace QuataTix.UI.Converters
{
    public sealed class ContainsInvalidRemoteFileNameCharValidator : DependencyObject, IValueConverter
    {
        /// <summary>
        /// IsEnabled defaults to false, and while it is false every name is reported as valid.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty
            = DependencyProperty.Register(nameof(IsEnabled), typeof(bool), typeof(ContainsInvalidRemoteFileNameCharValidator), new PropertyMetadata(false));

        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        private bool ContainsInvalidChar(string name)
        {
            // Null, empty and whitespace-only names count as valid, so an empty box shows no
            // error. A non-string value also arrives here as null.
            if (string.IsNullOrWhiteSpace(name))
            {
                return false;
            }

            if (IsEnabled && !RemoteDataHelper.CanUseFileName(name))
            {
                return true;
            }

            return false;
        }

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            string name = value as string;
            var result = ContainsInvalidChar(name);

            // A Visibility target gets Visible for a rejected name, a double target such as
            // Opacity gets 1.0 or 0.0, and any other target receives the bool.
            if (targetType == typeof(Visibility))
            {
                return result ? Visibility.Visible : Visibility.Collapsed;
            }

            if (targetType == typeof(double))
            {
                return result ? 1.0 : 0.0;
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
