/*
 * Turns a bound grade string into display text through GradeFormatter.Format, passing the app
 * resource loader and the IsShortString flag, which picks between the formatter's short and full
 * forms. Non-string values and null give an empty string without calling the formatter.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using QuataTix.Formatting;

namespace QuataTix.Converters
{
    public sealed class GradeStringConverter : DependencyObject, IValueConverter
    {
        public static readonly DependencyProperty IsShortStringProperty =
            DependencyProperty.Register("IsShortString", typeof(bool), typeof(GradeStringConverter), new PropertyMetadata(default(bool)));

        public bool IsShortString
        {
            get { return (bool)GetValue(IsShortStringProperty); }
            set { SetValue(IsShortStringProperty, value); }
        }

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            var gradeText = value as string;

            // Only null and non-string values are caught here; an empty string still goes to
            // GradeFormatter.
            if (gradeText == null)
            {
                return string.Empty;
            }

            return GradeFormatter.Format(App.ResourceLoader, gradeText, IsShortString);
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
