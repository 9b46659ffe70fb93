/*
 * Lays out item containers side by side in one horizontal row, each the size of the owner's pane.
 * Both passes get the owner from VirtualFlipView.GetItemsOwner and size nothing without it.
 * Measure uses the owner's AvailableSize on any infinite axis. Both passes report width for all
 * ItemCount items, not just the children present. Arrange places each child by its item index, so
 * a child lands in its own slot wherever it sits in Children.
 */
#region Using Directives

using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

#endregion

    

namespace QuataTix.UI.ItemsControls
{
    public sealed class VirtualFlipPanel: Panel
    {
        #region Overrides

        protected sealed override Size ArrangeOverride(Size finalSize)
        {
            var itemsOwner = VirtualFlipView.GetItemsOwner(this);

            if (itemsOwner == null)
            {
                return finalSize;
            }

            var paneSize = itemsOwner.AvailableSize;

            var itemCount = itemsOwner.ItemCount;

            foreach (UIElement child in this.Children)
            {
                // The cast requires every child to be a VirtualFlipViewItem; a negative index
                // leaves the child unarranged.
                var index = itemsOwner.IndexFromContainer((VirtualFlipViewItem)child);

                if (index >= 0)
                {
                    // Item i starts i pane widths along: with a 400-wide pane, index 3 is placed
                    // at x 1200.
                    var childFinalBounds = new Rect(paneSize.Width * index, 0, paneSize.Width, paneSize.Height);


                    child.Arrange(childFinalBounds);

                }
            }

            return new Size(paneSize.Width * itemCount, paneSize.Height);
            
        }

        protected sealed override Size MeasureOverride(Size availableSize)
        {
            
            var itemsOwner = VirtualFlipView.GetItemsOwner(this);

            if (itemsOwner == null)
            {
                return new Size(0, 0);
            }

            var paneSize = itemsOwner.AvailableSize;

            // An infinite axis falls back to the pane size, so children always get a finite size.
            var itemSize = new Size(double.IsInfinity(availableSize.Width) ? paneSize.Width : availableSize.Width, double.IsInfinity(availableSize.Height) ? paneSize.Height : availableSize.Height);


            foreach (UIElement child in this.Children)
            {
                child.Measure(itemSize);
            }

            var itemCount = itemsOwner.ItemCount;

            return new Size(itemSize.Width * itemCount, itemSize.Height);





        }
        #endregion
    }
}
