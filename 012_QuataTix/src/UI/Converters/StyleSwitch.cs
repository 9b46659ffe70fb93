/*
 * Selects CheckedStyle for a bound true and UncheckedStyle for false, so one bool can swap a
 * control's whole Style.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace QuataTix.UI.Converters
{
    public sealed class StyleSwitch : DependencyObject, IValueConverter
    {
        /// <summary>
        /// Both styles are dependency properties defaulting to null, so they can be bound or
        /// assigned from resources. An unset style gives null for its state.
        /// </summary>
        public static readonly DependencyProperty CheckedStyleProperty
            = DependencyProperty.Register(nameof(CheckedStyle), typeof(Style), typeof(StyleSwitch), new PropertyMetadata(null));

        public static readonly DependencyProperty UncheckedStyleProperty
            = DependencyProperty.Register(nameof(UncheckedStyle), typeof(Style), typeof(StyleSwitch), new PropertyMetadata(null));

        public Style CheckedStyle
        {
            get { return (Style)GetValue(CheckedStyleProperty); }
            set { SetValue(CheckedStyleProperty, value); }
        }

        public Style UncheckedStyle
        {
            get { return (Style)GetValue(UncheckedStyleProperty); }
            set { SetValue(UncheckedStyleProperty, value); }
        }

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Null and non-bool values return null instead of either style.
            if (value is bool)
            {
                return ((bool)value) ? CheckedStyle : UncheckedStyle;
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }

}
