/*
 * Exposes a page Uri and Title and one capture call taking three caller-supplied
 * IRandomAccessStream targets (content, medium thumbnail and small thumbnail), each paired with
 * its own Guid encoder id.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage.Streams;

namespace QuataTix.Services.Sessions.Dispensers
{
    public interface IWebViewCapture
    {
        Uri Uri { get; }

        string Title { get; }

        Task CaptureWebPageAsync(IRandomAccessStream contentStream, Guid contentBitmapEncoderId, IRandomAccessStream mediumThumbnailStream, Guid mediumThumbnailBitmapEncoderId, IRandomAccessStream smallThumbnailStream, Guid smallThumbnailBitmapEncoderId, CancellationToken cancellationToken);
    }
}
