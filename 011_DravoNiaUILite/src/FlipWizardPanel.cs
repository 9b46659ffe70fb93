/*
 * Lays out the items of its owning FlipWizardView side by side, as equal-width pages in one
 * horizontal strip. Both layout passes read the owner's AvailableSize, the page size the view
 * records during its own measure, and the owner's item count. Without a FlipWizardView owner, the
 * panel measures to zero and arranges to the size it is given.
 */
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
namespace DravoNia.UI.Lite
{
    public sealed class FlipWizardPanel : Panel
    {
        protected override Size ArrangeOverride(Size finalSize)
        {
            var owner = ItemsControl.GetItemsOwner(this) as FlipWizardView;
            if (owner == null) return finalSize;
            var availableSize = owner.AvailableSize;
            var availableItemCount = owner.Items?.Count ?? 0;

            foreach (var child in this.Children)
            {
                var index = owner.IndexFromContainer(child);
                if (index < 0) continue;
                // Each child is placed by its item index, not by its order in Children. With a
                // page 300 wide, index 2 goes at x = 600.
                var rect = new Rect(availableSize.Width * index, 0.0, availableSize.Width, finalSize.Height);
                child.Arrange(rect);
            }
            // The reported width covers every item, even collapsed ones. For example, 4 items of
            // 300 give 1200.
            return new Size(availableSize.Width * availableItemCount, finalSize.Height);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var owner = ItemsControl.GetItemsOwner(this) as FlipWizardView;
            if (owner == null) return new Size(0, 0);

            var panelSize = owner.AvailableSize;
            // An infinite constraint, such as one from a scrolling parent, is replaced by the
            // owner's page size, so each child is measured with a finite size.
            var childrenSize = new Size(
                double.IsInfinity(availableSize.Width) ? panelSize.Width : availableSize.Width,
                double.IsInfinity(availableSize.Height) ? panelSize.Height : availableSize.Height);
            foreach (var child in this.Children) child.Measure(childrenSize);
            var count = owner.Items?.Count ?? 0;
            return new Size(childrenSize.Width * count, childrenSize.Height);
        }
    }
}
