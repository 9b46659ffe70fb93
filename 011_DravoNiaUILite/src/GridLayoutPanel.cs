using Windows.Foundation;
using Windows.UI.Xaml.Controls;

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// Items panel of a GridLayoutView. Each container is measured and arranged at the size of
    /// its item's content rect, at the origin: its place comes from its layout transform
    /// (GridLayoutViewItem.CurrentContentRect), not from this arrangement.
    /// </summary>
    public sealed class GridLayoutPanel : Panel
    {
        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (var child in Children)
            {
                child.Measure(ContentSize(child as GridLayoutViewItem));
            }

            var owner = GridLayoutView.GetItemsOwner(this);
            return owner == null ? new Size(0, 0) : owner.AvailableSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (var child in Children)
            {
                child.Arrange(new Rect(new Point(0, 0), ContentSize(child as GridLayoutViewItem)));
            }

            return finalSize;
        }

        private static Size ContentSize(GridLayoutViewItem container)
        {
            var item = container?.Item;
            return item == null ? new Size(0, 0) : new Size(item.ContentRect.Width, item.ContentRect.Height);
        }
    }
}
