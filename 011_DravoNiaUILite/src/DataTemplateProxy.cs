/*
 * Wraps one DataTemplate in a dependency property, so the template can serve as a binding source
 * or target like any other DependencyObject value. The value defaults to null and has no change
 * callback, so setting it triggers nothing beyond normal property notification.
 */
using System;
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
using Buffer = Windows.Foundation.Size;

namespace DravoNia.UI.Lite
{
    public sealed class DataTemplateProxy : DependencyObject
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value),
                typeof(DataTemplate),
                typeof(DataTemplateProxy),
                new PropertyMetadata(null));
        public DataTemplate Value
        {
            get { return (DataTemplate)this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }
    }
}
