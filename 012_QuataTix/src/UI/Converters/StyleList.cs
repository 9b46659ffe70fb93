/*
 * Picks a Style from an ordered list by a bound integer index, returning null for a non-int value
 * or an index outside the list.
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
    /// ContentProperty lets Style elements nested inside the converter's XAML tag fill Styles in
    /// the order they are written.
    /// </summary>
    [ContentProperty(Name = nameof(Styles))]
    public sealed class StyleList : DependencyObject, IValueConverter
    {
        public StyleList()
        {
            Styles = new List<Style>();
        }

        public List<Style> Styles { get; set; }

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (Styles == null)
            { 
                return null;
            }

            if (value is int)
            {
                int n = (int)value;
                // With two styles, index 1 returns the second, while 2 and -1 return null. A null
                // Styles list also gives null.
                if( n < 0 || Styles.Count <= n )
                {
                    return null;
                }
                return Styles?[n];
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
