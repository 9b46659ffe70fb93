/*
 * Picks a Brush from an ordered list by a bound integer index, giving null for anything that is
 * not a valid index.
 */
using System;
using System.Collections.Generic;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;

namespace QuataTix.UI.Converters
{
    /// <summary>
    /// ContentProperty makes Brush elements written inside the converter's XAML tag fill Brushes in
    /// order, so index 0 is the first brush listed.
    /// </summary>
    [ContentProperty(Name = nameof(Brushes))]
    public sealed class BrushList : DependencyObject, IValueConverter
    {
        public BrushList()
        {
            Brushes = new List<Brush>();
        }

        public List<Brush> Brushes { get; set; }

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (Brushes == null)
            { 
                return null;
            }

            if (value is int)
            {
                int n = (int)value;
                // Negative or too-large indexes return null instead of throwing. With three
                // brushes, both 3 and -1 yield null.
                if( n < 0 || Brushes.Count <= n )
                {
                    return null;
                }
                return Brushes?[n];
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
