/*
 * A ListBox whose item containers take Grid row, column and span values from items that implement
 * IGridListBoxCell, so a Grid used as the items panel can place each item in its cell.
 */
using System.Diagnostics.CodeAnalysis;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    [SuppressMessage("ReSharper", "ArrangeThisQualifier")]
    public sealed class GridListBox : ListBox
    {
        public GridListBox()
        {
            // Looks up the stock ListBox style instead of one keyed to this type.
            this.DefaultStyleKey = typeof (ListBox);
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var fe = element as FrameworkElement;
            var cell = item as IGridListBoxCell;
            // Items without the interface, or containers that are not FrameworkElements, keep
            // their default Grid values.
            if (fe != null && cell != null)
            {
                Grid.SetRow(fe, cell.Row);
                Grid.SetRowSpan(fe, cell.RowSpan);
                Grid.SetColumn(fe, cell.Column);
                Grid.SetColumnSpan(fe, cell.ColumnSpan);
            }
        }
    }
}
