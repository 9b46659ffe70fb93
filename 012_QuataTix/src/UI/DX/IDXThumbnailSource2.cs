/*
 * Extends the thumbnail source with a view size.
 */
using Windows.Foundation;
using QuataTix.UI.Controls;

namespace QuataTix.UI.DX
{
    public interface IDXThumbnailSource2 : IDXThumbnailSource, IUpdateTrackable
    {
        Size ViewSize { get; }
    }
}
