/*
 * Map view that exposes readiness, content size and current layout, and captures the map into
 * streams.
 */
using QuataTix.Logic.Models.Cards.Contents;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace QuataTix.Logic.Views
{
    public interface IMapView
    {
        bool IsInitialized { get; }
        Size ContentSize { get; }
        MapLayout GetCurrentLayout();
        /// <summary>
        /// Content, medium thumbnail and small thumbnail each get a stream with its own encoder id,
        /// so their formats may differ. A token cancels the capture.
        /// </summary>
        Task CaptureMapAsync(IRandomAccessStream contentStream, Guid contentBitmapEncoderId, IRandomAccessStream mediumThumbnailStream, Guid mediumThumbnailBitmapEncoderId, IRandomAccessStream smallThumbnailStream, Guid smallThumbnailBitmapEncoderId, CancellationToken cancellationToken);
    }
}
