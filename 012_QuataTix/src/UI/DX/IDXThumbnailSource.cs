/*
 * Provides thumbnails at mipmap levels, either derived from a render size and fill mode or given
 * directly. Callers can estimate the level needed, try a cached image synchronously, and otherwise
 * request rendering through an image renderer host with cancellation and progress; update
 * timestamps come from IUpdateTrackable.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Xaml.Media.Imaging;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.UI.Controls;

namespace QuataTix.UI.DX
{
    public interface IDXThumbnailSource : IUpdateTrackable
    {
        bool HasThumbnailImage { get; }
        MipmapLevel EstimateThumbnailMipmapLevel(Size renderSize, bool isFilling);
        /// <summary>
        /// Returns the required level and the level of the returned image as separate outputs,
        /// alongside the image and a success flag.
        /// </summary>
        bool TryGetThumbnailCacheImage(Size renderSize, bool isFilling,
                                        out MipmapLevel requiredLevel, out MipmapLevel dstLevel, out BitmapImage dstImage);
        /// <summary>
        /// Overload that skips the size-based estimate and looks up a cache entry for a level the
        /// caller already knows.
        /// </summary>
        bool TryGetThumbnailCacheImage(MipmapLevel requiredLevel,
                                        out MipmapLevel dstLevel, out BitmapImage dstImage);
        Task GetThumbnailImageAsync(DXImageRendererHost imageRendererHost, Size renderSize, bool isFilling,
                                     CancellationToken cancellationToken,
                                     IProgress<MipmapProgress> progress);
        /// <summary>
        /// Rendering overload taking an explicit mipmap level instead of a render size and fill
        /// mode.
        /// </summary>
        Task GetThumbnailImageAsync(DXImageRendererHost imageRendererHost, MipmapLevel level,
                                     CancellationToken cancellationToken,
                                     IProgress<MipmapProgress> progress);
    }
}
