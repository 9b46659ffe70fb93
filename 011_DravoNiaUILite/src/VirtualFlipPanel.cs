/*
 * Lays out its children in one horizontal row, each sized to the owning VirtualFlipView's
 * AvailableSize and placed by its index from IndexFromContainer, so width 400 puts index 3 at x =
 * 1200. Arrange reports item width times ItemCount and measure reports the measured width times
 * ItemCount; with no owner the panel arranges nothing and measures as empty.
 */
using Windows.Foundation;
using Windows.UI.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;

namespace DravoNia.UI.Lite
{
    public sealed class VirtualFlipPanel : Panel
    {
        protected override Windows.Foundation.Size ArrangeOverride(Windows.Foundation.Size finalSize)
        {
            var owner = VirtualFlipView.GetItemsOwner(this);
            if (owner == null)
            {
                return finalSize;
            }
            var itemSize = owner.AvailableSize;
            var count = owner.ItemCount;

            foreach (var child in this.Children)
            {
                // The cast requires every child to be a VirtualFlipViewItem, and a negative index
                // leaves the child unarranged.
                var i = owner.IndexFromContainer((VirtualFlipViewItem)child);
                if (i < 0)
                {
                    continue;
                }

                var region = new Rect(itemSize.Width * i, 0, itemSize.Width, itemSize.Height);
                child.Arrange(region);
            }
            return new Windows.Foundation.Size(itemSize.Width * count, itemSize.Height);
        }

        protected override Windows.Foundation.Size MeasureOverride(Windows.Foundation.Size availableSize)
        {
            var owner = VirtualFlipView.GetItemsOwner(this);
            if (owner == null)
            {
                return new Windows.Foundation.Size(0, 0);
            }
            Windows.Foundation.Size itemSize = owner.AvailableSize;
            // Infinite constraints fall back to the item size so children are always measured with
            // finite bounds.
            var measureSize = new Windows.Foundation.Size(
                double.IsInfinity(availableSize.Width) ? itemSize.Width : availableSize.Width,
                double.IsInfinity(availableSize.Height) ? itemSize.Height : availableSize.Height);

            foreach (var child in this.Children)
            {
                child.Measure(measureSize);
            }

            var count = owner.ItemCount;
            return new Windows.Foundation.Size(measureSize.Width * count, measureSize.Height);
        }
    }
}
