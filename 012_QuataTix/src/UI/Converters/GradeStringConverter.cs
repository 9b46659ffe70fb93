/*
 * Turns a bound grade string into display text through GradeFormatter, which receives the app's
 * resource loader and the IsShortString flag.
 */
using QuataTix.Formatting;
using QuataTix.UI;
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace QuataTix.UI.Converters
{
    public sealed class GradeStringConverter : DependencyObject, IValueConverter
    {
        /// <summary>
        /// IsShortString, false by default, is passed straight to GradeFormatter.Format to select
        /// its shorter form.
        /// </summary>
        public static readonly DependencyProperty IsShortStringProperty
            = DependencyProperty.Register(nameof(IsShortString), typeof(bool), typeof(GradeStringConverter), new PropertyMetadata(false));        

        public bool IsShortString
        {
            get { return (bool)GetValue(IsShortStringProperty); }
            set { SetValue(IsShortStringProperty, value); }
        }

        public object Convert(object value, Type targetType, object parameter, string language)
        {           
            var grade = value as string;
            // Null and non-string values return an empty string without calling the formatter,
            // whereas an empty string still goes to GradeFormatter.
            if (grade == null)
            {
                return string.Empty;
            }

            return GradeFormatter.Format(App.ResourceLoader, grade, IsShortString);
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
