/*
 * Shows an element when a bound bool is false, but only while CurrentRole equals AcceptRole; in
 * every other case it returns DefaultValue. Both roles default to Role.Student, so the role check
 * passes until one of them is set differently. DefaultValue starts as Collapsed.
 */
using QuataTix.Models.Remote;
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace QuataTix.UI.Converters
{
    public class VisibilityNegationRoleFilter : DependencyObject, IValueConverter
    {
        public static readonly DependencyProperty CurrentRoleProperty = DependencyProperty.Register("CurrentRole", typeof(Role), typeof(VisibilityNegationRoleFilter), new PropertyMetadata(Role.Student));

        public static readonly DependencyProperty AcceptRoleProperty = DependencyProperty.Register("AcceptRole", typeof(Role), typeof(VisibilityNegationRoleFilter), new PropertyMetadata(Role.Student));

        public static readonly DependencyProperty DefaultValueProperty = DependencyProperty.Register("DefaultValue", typeof(Visibility), typeof(VisibilityNegationRoleFilter), new PropertyMetadata(Visibility.Collapsed));

        public Role CurrentRole
        {
            get
            {
                return (Role)GetValue(CurrentRoleProperty);
            }
            set
            {
                SetValue(CurrentRoleProperty, value);
            }
        }

        public Role AcceptRole
        {
            get
            {
                return (Role)GetValue(AcceptRoleProperty);
            }
            set
            {
                SetValue(AcceptRoleProperty, value);
            }
        }

        public Visibility DefaultValue
        {
            get
            {
                return (Visibility)GetValue(DefaultValueProperty);
            }
            set
            {
                SetValue(DefaultValueProperty, value);
            }
        }

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // The role check comes first, and when the roles differ the bound value is ignored
            // entirely.
            if (CurrentRole != AcceptRole)
            {
                return DefaultValue;
            }
            if (value is bool)
            {
                // The result is inverted: false gives Visible and true gives Collapsed.
                return !(bool)value ? Visibility.Visible : Visibility.Collapsed;
            }
            // Non-bool values, including null, give DefaultValue.
            return DefaultValue;
        }
        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
