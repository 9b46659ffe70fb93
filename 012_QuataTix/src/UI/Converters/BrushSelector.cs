/*
 * Chooses between two brushes by a bound bool: true gives CheckedBrush and false gives
 * UncheckedBrush.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;

namespace QuataTix.UI.Converters
{
    /// <summary>
    /// 真偽値によって提供する Brush を切り替える
    /// </summary>
    public sealed class BrushSelector : DependencyObject, IValueConverter
    {
        /// <summary>
        /// Both brushes are dependency properties defaulting to null, so markup can bind them or
        /// assign them from resources. If one is left unset, Convert returns null for that state.
        /// </summary>
        public static readonly DependencyProperty CheckedBrushProperty
            = DependencyProperty.Register(nameof(CheckedBrush), typeof(Brush), typeof(BrushSelector), new PropertyMetadata(null));

        public static readonly DependencyProperty UncheckedBrushProperty
            = DependencyProperty.Register(nameof(UncheckedBrush), typeof(Brush), typeof(BrushSelector), new PropertyMetadata(null));

        public Brush CheckedBrush
        {
            get { return (Brush)GetValue(CheckedBrushProperty); }
            set { SetValue(CheckedBrushProperty, value); }
        }

        public Brush UncheckedBrush
        {
            get { return (Brush)GetValue(UncheckedBrushProperty); }
            set { SetValue(UncheckedBrushProperty, value); }
        }

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Null and any non-bool value yield null, so the target gets no brush rather than
            // either configured one.
            if (value is bool)
            {
                return ((bool)value) ? CheckedBrush : UncheckedBrush;
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
