/*
 * Gives access to thumbnails stored at mipmap levels. A caller can estimate the level that a
 * render size and fill mode need, try a synchronous cache lookup, and fall back to an asynchronous
 * render through a DXImageRendererHost that reports mipmap progress. The lookup and the render
 * each come in two overloads: one takes a render size and fill flag, the other takes a level
 * directly. Update tracking comes from IUpdateTrackable.
 */
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using DravoNia.UI.Lite;
using DravoNiaDX;
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
namespace DravoNia.UI.DX
{
    public interface IDXThumbnailSource : IUpdateTrackable
    {
        bool HasThumbnailImage { get; }

        /// <summary>
        /// Maps a render size and fill flag to a mipmap level, which can then be passed to the
        /// level-based overloads.
        /// </summary>
        MipmapLevel EstimateThumbnailMipmapLevel(Size renderSize, bool isFilling);

        /// <summary>
        /// Returns the level the size requires separately from the level of the image it found.
        /// </summary>
        bool TryGetThumbnailCacheImage(Size renderSize, bool isFilling, out MipmapLevel requiredLevel, out MipmapLevel dstLevel, out Windows.UI.Xaml.Media.Imaging.BitmapImage dstImage);

        bool TryGetThumbnailCacheImage(MipmapLevel requiredLevel, out MipmapLevel dstLevel, out Windows.UI.Xaml.Media.Imaging.BitmapImage dstImage);

        /// <summary>
        /// Fills the thumbnail asynchronously rather than returning an image; progress arrives as
        /// MipmapProgress and the work can be cancelled.
        /// </summary>
        Task GetThumbnailImageAsync(DXImageRendererHost imageRendererHost, Size renderSize, bool isFilling, CancellationToken cancellationToken, IProgress<MipmapProgress> progress);

        Task GetThumbnailImageAsync(DXImageRendererHost imageRendererHost, MipmapLevel level, CancellationToken cancellationToken, IProgress<MipmapProgress> progress);
    }
}
