/*
 * Returns a brush from an ordered list, picked by an integer value, through the XAML binding
 * converter interface. Brushes written as XAML content are appended to the list the constructor
 * creates. Convert returns null for a null list, for any value that is not a boxed int, and for an
 * index outside the list. ConvertBack always throws, so the converter works in one direction only.
 */
using System;
using System.Collections.Generic;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using DravoNia.Foundation;
using Windows.ApplicationModel.Core;
using Windows.Graphics.Display;
using Windows.UI.Core;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media.Imaging;
using System.Linq;
using Buffer = Windows.Foundation.Size;

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// The ContentProperty attribute lets child elements written in XAML be added to Brushes
    /// without a property element.
    /// </summary>
    [ContentProperty(Name = nameof(Brushes))]
    public sealed class BrushList
        : DependencyObject
        , IValueConverter
    {
        //-----------------------------------------------------------------------
        // Public Properties
        //-----------------------------------------------------------------------
        //===============================================================
        public List<Brush> Brushes { get; set; }

        //-----------------------------------------------------------------------
        // Public Members
        //-----------------------------------------------------------------------
        //===============================================================
        //## Constructor
        public BrushList()
        {
            // The list starts empty, ready for XAML content, but the public setter can still
            // replace it with null, so Convert checks for null first.
            this.Brushes = new List<Brush>();
        }

        //-----------------------------------------------------------------------
        // Private Implementations
        //-----------------------------------------------------------------------
        //===============================================================
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (this.Brushes == null) return null;
            // Other numeric types, such as long or double, fall through to null even when their
            // value is a valid index.
            if (value is int)
            {
                var width = (int)value;
                // Example: with three brushes, 0 to 2 return a brush, while -1 or 3 return null
                // instead of throwing.
                if (width < 0 || this.Brushes.Count <= width) return null;
                return this.Brushes?[width];
            }
            return null;
        }

        //===============================================================
        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotSupportedException();
        }
    }
}
