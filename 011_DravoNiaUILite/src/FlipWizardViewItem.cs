/*
 * Serves as the container for each page of FlipWizardView and is styled by its own default style.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
namespace DravoNia.UI.Lite
{
    public sealed class FlipWizardViewItem : ContentControl
    {
        public FlipWizardViewItem()
        {
            this.DefaultStyleKey = typeof(FlipWizardViewItem);
        }
    }
}
