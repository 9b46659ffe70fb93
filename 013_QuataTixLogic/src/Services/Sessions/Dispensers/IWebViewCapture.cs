/*
 * Declares a capture of a web page that exposes its Uri and Title and writes a content image and
 * two thumbnails into caller-supplied streams, each with its own encoder id.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using Windows.Storage.Streams;

namespace QuataTix.Logic.Services.Sessions.Dispensers
{
    public interface IWebViewCapture
    {
        Uri Uri { get; }
        string Title { get; }

        Task CaptureWebPageAsync(
            IRandomAccessStream contentStream,
            Guid contentBitmapEncoderId,
            IRandomAccessStream mediumThumbnailStream,
            Guid mediumThumbnailBitmapEncoderId,
            IRandomAccessStream smallThumbnailStream,
            Guid smallThumbnailBitmapEncoderId,
            CancellationToken cancellationToken
            );
    }
}
