/*
 * Reports whether bound text is a name that the remote file-name rule rejects, so that a warning
 * can be shown. ContainsInvalidChar returns true only when IsEnabled is set, the text is not
 * blank, and RemoteDataHelper.CanUseFileName returns false. Convert maps that flag to Visible or
 * Collapsed for a Visibility target, to 1.0 or 0.0 for a double target such as opacity, and to the
 * bare boolean for any other target.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Interop;
using QuataTix.Services.Remote;

namespace QuataTix.Converters
{
    public sealed class ContainsInvalidRemoteFileNameCharValidator : DependencyObject, IValueConverter
    {
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.Register("IsEnabled", typeof(bool), typeof(ContainsInvalidRemoteFileNameCharValidator), new PropertyMetadata(default(bool)));

        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        /// <summary>
        /// Blank input never counts as invalid, so an empty box shows no warning; with IsEnabled
        /// false the remote check is skipped and every name passes.
        /// </summary>
        private bool ContainsInvalidChar(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return false;
            }

            if (IsEnabled)
            {
                if (RemoteDataHelper.CanUseFileName(name) == false)
                {
                    return true;
                }
            }

            return false;
        }

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            var text = value as string;
            // Here isValid is true when the name is rejected, so Visible and 1.0 mean the text has
            // a problem. A non-string value becomes null and so counts as fine.
            var isValid = this.ContainsInvalidChar(text);

            if (targetType == typeof(Visibility))
            {
                if (isValid)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }

            if (targetType == typeof(double))
            {
                if (isValid)
                {
                    return 1.0;
                }

                return 0.0;
            }

            return isValid;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
