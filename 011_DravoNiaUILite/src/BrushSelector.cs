/*
 * Picks one of two brushes from a bound boolean, as a one-way value converter whose brushes are
 * themselves bindable dependency properties.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;

namespace DravoNia.UI.Lite
{
    public sealed class BrushSelector : DependencyObject, IValueConverter
    {
        public static readonly DependencyProperty CheckedBrushProperty =
            DependencyProperty.Register("CheckedBrush", typeof(Brush), typeof(BrushSelector),
                new PropertyMetadata(null));

        public Brush CheckedBrush
        {
            get { return (Brush)GetValue(CheckedBrushProperty); }
            set { SetValue(CheckedBrushProperty, value); }
        }

        public static readonly DependencyProperty UncheckedBrushProperty =
            DependencyProperty.Register("UncheckedBrush", typeof(Brush), typeof(BrushSelector),
                new PropertyMetadata(null));

        public Brush UncheckedBrush
        {
            get { return (Brush)GetValue(UncheckedBrushProperty); }
            set { SetValue(UncheckedBrushProperty, value); }
        }

        /// <summary>
        /// Returns CheckedBrush for true and UncheckedBrush for false. Any non-bool value,
        /// including null, yields null, and targetType, parameter and language are ignored.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (value is bool)
            {
                if ((bool)value)
                    return CheckedBrush;
                else
                    return UncheckedBrush;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Throws on any call, so bindings that use this converter must be one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
