/*
 * View side of a map. It reports whether it is initialized, its content size and its current
 * layout. It captures the map asynchronously into three streams: the content, a medium thumbnail
 * and a small thumbnail, each paired with its own encoder id Guid.
 */
using QuataTix.Models.Cards.Contents;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Storage.Streams;
using Windows.UI;

namespace QuataTix.Views
{
    public interface IMapView
    {
        bool IsInitialized { get; }

        Size ContentSize { get; }

        MapLayout GetCurrentLayout();

        Task CaptureMapAsync(IRandomAccessStream contentStream, Guid contentBitmapEncoderId, IRandomAccessStream mediumThumbnailStream, Guid mediumThumbnailBitmapEncoderId, IRandomAccessStream smallThumbnailStream, Guid smallThumbnailBitmapEncoderId, CancellationToken cancellationToken);
    }
}
