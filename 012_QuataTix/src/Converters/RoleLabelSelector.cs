/*
 * Picks one of two configurable labels, StudentLabel or TeacherLabel, for a bound Role value. Both
 * labels are dependency properties, so XAML can set or bind them. A value that is not a Role, such
 * as null, gives an empty string.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Interop;
using QuataTix.Models.Remote;

namespace QuataTix.Converters
{
    public sealed class RoleLabelSelector : DependencyObject, IValueConverter
    {
        public static readonly DependencyProperty TeacherLabelProperty =
            DependencyProperty.Register("TeacherLabel", typeof(string), typeof(RoleLabelSelector), new PropertyMetadata(default(string)));

        public static readonly DependencyProperty StudentLabelProperty =
            DependencyProperty.Register("StudentLabel", typeof(string), typeof(RoleLabelSelector), new PropertyMetadata(default(string)));

        public string TeacherLabel
        {
            get { return (string)GetValue(TeacherLabelProperty); }
            set { SetValue(TeacherLabelProperty, value); }
        }

        public string StudentLabel
        {
            get { return (string)GetValue(StudentLabelProperty); }
            set { SetValue(StudentLabelProperty, value); }
        }

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (value is Role)
            {
                switch ((Role)value)
                {
                    // A label that was never set returns null, the property's default.
                    case Role.Student: return this.StudentLabel;
                    case Role.Teacher: return this.TeacherLabel;
                    // Any Role value other than Student or Teacher, such as an integer cast to
                    // Role, throws ArgumentOutOfRangeException instead of returning text, and the
                    // exception surfaces while the binding is evaluated.
                    default: throw new ArgumentOutOfRangeException();
                }
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
