using System.Windows.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// The app's XAML type info creates it. Gives an item that is a command CommandStyle, any other DefaultStyle.
    /// </summary>
    public sealed class ListItemViewStyleSelector : StyleSelector
    {
        public Style DefaultStyle { get; set; }
        public Style CommandStyle { get; set; }

        protected override Style SelectStyleCore(object item, DependencyObject container)
        {
            return item is ICommand ? CommandStyle : DefaultStyle;
        }
    }
}
