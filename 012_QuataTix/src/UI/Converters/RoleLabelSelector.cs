/*
 * Picks a label string by a bound Role: StudentLabel for Role.Student and TeacherLabel for
 * Role.Teacher. Both labels are dependency properties that markup can bind or set.
 */
using QuataTix.Models.Remote;
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace QuataTix.UI.Converters
{
    public sealed class RoleLabelSelector : DependencyObject, IValueConverter
    {
        /// <summary>
        /// The labels default to null, so an unset label passes null to the target rather than an
        /// empty string.
        /// </summary>
        public static readonly DependencyProperty TeacherLabelProperty
            = DependencyProperty.Register(nameof(TeacherLabel), typeof(string), typeof(RoleLabelSelector), new PropertyMetadata(null));

        public static readonly DependencyProperty StudentLabelProperty
            = DependencyProperty.Register(nameof(StudentLabel), typeof(string), typeof(RoleLabelSelector), new PropertyMetadata(null));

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
            // A null or non-Role value yields an empty string.
            if (value is Role)
            {
                switch ((Role)value)
                {
                    case Role.Student:
                        return StudentLabel;
                    case Role.Teacher:
                        return TeacherLabel;
                    // Any Role value other than Student and Teacher makes Convert throw
                    // ArgumentOutOfRangeException instead of returning a label.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            else
            {
                return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
