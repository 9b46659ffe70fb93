/*
 * Passes a bound bool through inverted, but only while CurrentRole equals AcceptRole, and
 * otherwise yields DefaultValue. The three settings are dependency properties, so markup can bind
 * or set them on the converter resource, and each Convert call reads their current values.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace QuataTix.UI.Converters
{
    using QuataTix.Models.Remote;

    public sealed class BooleanNegationRoleFilter : DependencyObject, IValueConverter
    {
        /// <summary>
        /// Both role properties default to Role.Student, so an instance left unconfigured treats
        /// the roles as matching and inverts the input.
        /// </summary>
        public static readonly DependencyProperty CurrentRoleProperty
            = DependencyProperty.Register(nameof(CurrentRole), typeof(Role), typeof(BooleanNegationRoleFilter), new PropertyMetadata(Role.Student));
        public static readonly DependencyProperty AcceptRoleProperty
            = DependencyProperty.Register(nameof(AcceptRole), typeof(Role), typeof(BooleanNegationRoleFilter), new PropertyMetadata(Role.Student));

        public static readonly DependencyProperty DefaultValueProperty
             = DependencyProperty.Register(nameof(DefaultValue), typeof(bool), typeof(BooleanNegationRoleFilter), new PropertyMetadata(false));

        public Role CurrentRole
        {
            get { return (Role)GetValue(CurrentRoleProperty); }
            set { SetValue(CurrentRoleProperty, value); }
        }

        public Role AcceptRole
        {
            get { return (Role)GetValue(AcceptRoleProperty); }
            set { SetValue(AcceptRoleProperty, value); }
        }
        public bool DefaultValue
        {
            get { return (bool)GetValue(DefaultValueProperty); }
            set { SetValue(DefaultValueProperty, value); }
        }

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // The role check comes before the type check. With CurrentRole Teacher and AcceptRole
            // Student, even a true input yields DefaultValue.
            if (CurrentRole != AcceptRole)
            {
                return DefaultValue;
            }

            // A null or non-bool value also falls through to DefaultValue, while true maps to
            // false and false to true.
            if (value is bool)
            {
                return !(bool)value;
            }

            return DefaultValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
