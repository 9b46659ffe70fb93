/*
 * Tests whether a bound Role equals the Expected role. It returns a Visibility when the binding
 * targets Visibility and a bool otherwise.
 */
using QuataTix.Models.Remote;
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace QuataTix.UI.Converters
{
    /// <summary>
    /// The DependencyObject base lets Expected be a dependency property, which defaults to
    /// Role.Student.
    /// </summary>
    public sealed class TestRole : DependencyObject, IValueConverter
    {
        public static readonly DependencyProperty ExpectedProperty = DependencyProperty.Register("Expected", typeof(Role), typeof(TestRole), new PropertyMetadata(Role.Student));

        public Role Expected
        {
            get
            {
                return (Role)GetValue(ExpectedProperty);
            }
            set
            {
                SetValue(ExpectedProperty, value);
            }
        }

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            var result = false;
            // A value that is not a Role counts as no match, giving false or Collapsed.
            if (value is Role)
            {
                result = (Role)value == Expected;
            }
            if (targetType == typeof(Visibility))
            {
                return result ? Visibility.Visible : Visibility.Collapsed;
            }
            return result;
        }
        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
