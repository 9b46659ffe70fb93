/*
 * A thumbnail provider that also extends IUpdateTrackable. Its image call takes a render Size and
 * a filling flag, returns a non-null BitmapImage, and accepts a null progress reporter.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using Windows.Foundation;
using Windows.UI.Xaml.Media.Imaging;

namespace QuataTix.UI.Controls
{
    public interface IThumbnailSource : IUpdateTrackable
    {
        Task<BitmapImage> GetThumbnailImageAsync(Size renderSize, bool isFilling, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred>? progress);

        bool HasThumbnailImage { get; }
    }
}
