/*
 * Lays out the pages of a WizardView. Measuring asks the owning WizardView for its active index
 * and hands it, with the children and available size, to ChildrenLayoutHelper. Arranging passes
 * the final size for both size arguments and claims the whole final size.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace DravoNia.UI.Lite
{
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "XAML で利用するため、インスタンスは後から動的に作られます")]
    public class WizardPanel : Panel
    {
        protected override Size ArrangeOverride(Size finalSize)
        {
            ChildrenLayoutHelper.ArrangeChildren(this.Children, finalSize, finalSize);
            return finalSize;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            WizardView owner = ItemsControl.GetItemsOwner(this) as WizardView;
            // The panel works only as the items host of a WizardView; anywhere else measuring
            // throws InvalidOperationException.
            if (owner == null) { throw new InvalidOperationException(); }
            return ChildrenLayoutHelper.MeasureChildren(this.Children, availableSize, owner.ActiveIndex);
        }
    }
}
