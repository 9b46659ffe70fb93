/*
 * Gives the annotation canvas size and thumbnail file at an index, following the Try pattern with
 * a bool result.
 */
using Windows.Foundation;
using Windows.Storage;

namespace QuataTix.Logic.Services.Remote
{
    public interface IAnnotationLayerUploadPackage
    {
        bool TryGetAt(int index, out Size canvasSize, out IStorageFile thumbnail);
    }
}
