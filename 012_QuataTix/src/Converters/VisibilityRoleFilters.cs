/*
 * Holds converters that gate bound values on a user role or on text content. TestRole compares the
 * bound Role with Expected, and HasAnyCharacter checks for non-blank text. The three filters
 * compare two configured roles, CurrentRole and AcceptRole, and only when those match do they pass
 * the bound boolean through, as a boolean, as Visibility, or as inverted Visibility; otherwise
 * they return DefaultValue. ConvertBack throws in every class, so all of them are one-way.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Interop;
using QuataTix.Models.Remote;

namespace QuataTix.Converters
{
    /// <summary>
    /// Returns whether the bound Role equals Expected, as Visible or Collapsed for a Visibility
    /// target and as a boolean otherwise. Expected starts at default(Role), so an unset Expected
    /// matches a bound value of zero.
    /// </summary>
    public sealed class TestRole : DependencyObject, IValueConverter
    {
        public static readonly DependencyProperty ExpectedProperty =
            DependencyProperty.Register("Expected", typeof(Role), typeof(TestRole), new PropertyMetadata(default(Role)));

        public Role Expected
        {
            get { return (Role)GetValue(ExpectedProperty); }
            set { SetValue(ExpectedProperty, value); }
        }

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // A value that is not a Role leaves result false, so null gives Collapsed.
            var result = false;

            if (value is Role)
            {
                result = (Role)value == this.Expected;
            }           

            if (targetType == typeof(Visibility))
            {
                if (result)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// The opposite of HasNoCharacter: true for text with at least one non-whitespace character,
    /// and false for null, non-strings, empty text or whitespace.
    /// </summary>
    public sealed class HasAnyCharacter : IValueConverter
    {
        private static bool IsValid(string text)
        {
            return !string.IsNullOrWhiteSpace(text);
        }

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            var text = value as string;
            var isValid = IsValid(text);

            if (targetType == typeof(Visibility))
            {
                if (isValid)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }

            return isValid;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Here the bound value is not a role. The role check uses only the two dependency properties,
    /// and the bound value must be a boolean to pass through. Both roles start at default(Role), so
    /// when neither is set they are equal and the boolean passes through unchanged.
    /// </summary>
    public sealed class BooleanRoleFilter : DependencyObject, IValueConverter
    {
        public static readonly DependencyProperty CurrentRoleProperty =
            DependencyProperty.Register("CurrentRole", typeof(Role), typeof(BooleanRoleFilter), new PropertyMetadata(default(Role)));

        public static readonly DependencyProperty AcceptRoleProperty =
            DependencyProperty.Register("AcceptRole", typeof(Role), typeof(BooleanRoleFilter), new PropertyMetadata(default(Role)));

        public static readonly DependencyProperty DefaultValueProperty =
            DependencyProperty.Register("DefaultValue", typeof(bool), typeof(BooleanRoleFilter), new PropertyMetadata(default(bool)));

        public bool DefaultValue
        {
            get { return (bool)GetValue(DefaultValueProperty); }
            set { SetValue(DefaultValueProperty, value); }
        }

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

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // When the roles differ the bound value is ignored. Example: CurrentRole Student,
            // AcceptRole Teacher and DefaultValue false give false even for a bound true.
            // CurrentRole is read only when Convert runs, so changing it does not by itself
            // refresh targets that were already converted.
            if (this.CurrentRole != this.AcceptRole)
            {
                return this.DefaultValue;
            }

            // A matching role with a non-boolean value, such as null, also falls back to
            // DefaultValue.
            if (value is bool)
            {
                return (bool)value;
            }

            return this.DefaultValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Uses the same role gating as BooleanRoleFilter, but a passed-through true becomes Visible
    /// and false becomes Collapsed. DefaultValue starts as Collapsed, so a role mismatch hides the
    /// element unless DefaultValue is set.
    /// </summary>
    public sealed class VisibilityRoleFilter : DependencyObject, IValueConverter
    {
        public static readonly DependencyProperty CurrentRoleProperty =
            DependencyProperty.Register("CurrentRole", typeof(Role), typeof(VisibilityRoleFilter), new PropertyMetadata(default(Role)));

        public static readonly DependencyProperty AcceptRoleProperty =
            DependencyProperty.Register("AcceptRole", typeof(Role), typeof(VisibilityRoleFilter), new PropertyMetadata(default(Role)));

        public static readonly DependencyProperty DefaultValueProperty =
            DependencyProperty.Register("DefaultValue", typeof(Visibility), typeof(VisibilityRoleFilter), new PropertyMetadata(Visibility.Collapsed));

        public Visibility DefaultValue
        {
            get { return (Visibility)GetValue(DefaultValueProperty); }
            set { SetValue(DefaultValueProperty, value); }
        }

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

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (this.CurrentRole != this.AcceptRole)
            {
                return this.DefaultValue;
            }

            if (value is bool)
            {
                return (bool)value ? Visibility.Visible : Visibility.Collapsed;
            }

            return this.DefaultValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Uses the same role gating with the bound boolean inverted, so false gives Visible and true
    /// gives Collapsed. DefaultValue, also Collapsed at first, is returned as it is and is not
    /// inverted.
    /// </summary>
    public class VisibilityNegationRoleFilter : DependencyObject, IValueConverter
    {
        public static readonly DependencyProperty CurrentRoleProperty =
            DependencyProperty.Register("CurrentRole", typeof(Role), typeof(VisibilityNegationRoleFilter), new PropertyMetadata(default(Role)));

        public static readonly DependencyProperty AcceptRoleProperty =
            DependencyProperty.Register("AcceptRole", typeof(Role), typeof(VisibilityNegationRoleFilter), new PropertyMetadata(default(Role)));

        public static readonly DependencyProperty DefaultValueProperty =
            DependencyProperty.Register("DefaultValue", typeof(Visibility), typeof(VisibilityNegationRoleFilter), new PropertyMetadata(Visibility.Collapsed));

        public Visibility DefaultValue
        {
            get { return (Visibility)GetValue(DefaultValueProperty); }
            set { SetValue(DefaultValueProperty, value); }
        }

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

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (this.CurrentRole != this.AcceptRole)
            {
                return this.DefaultValue;
            }

            if (value is bool)
            {
                // Example: when the roles match, a bound true gives Collapsed; on a mismatch
                // DefaultValue is returned whatever the value is.
                return ((bool) value) == false ? Visibility.Visible : Visibility.Collapsed;
            }

            return this.DefaultValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
