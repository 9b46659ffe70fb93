/*
 * Exposes item template, minimum and available sizes to layout code, plus a layout-changed
 * notification hook.
 */
using Windows.Foundation;

namespace QuataTix.UI.ItemsControls
{
    public interface ILayoutView
    {
        Size ItemTemplateSize { get; }
        Size MinimumItemSize { get; }
        Size AvailableSize { get; }
        void OnNotifyLayoutChanged();
    }
}
