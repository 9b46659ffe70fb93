/*
 * Captures a web view into three PNG temporary files (full, low and extra-low resolution) and
 * turns them, with the capture's Uri and Title, into committed web-page content through a session
 * builder. Every temporary file is registered in an AsyncDisposables scope, which the outer
 * finally disposes on both success and failure. The files are detached from that scope only after
 * the builder commits, so any earlier exception lets the scope dispose all three. The builder is
 * disposed in its own finally whether or not the commit ran.
 */
using DravoNia.Foundation;
using QuataTix.Logic.Extensions;
using QuataTix.Logic.Models.Cards.Contents;
using QuataTix.Logic.Services.Sessions.Dispensers;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Streams;

namespace QuataTix.Logic.ViewModels.Cards
{
    public sealed partial class NoteSessionViewModel
    {
        private async Task<WebPageContent> CreateWebPageContentAsync(IWebViewCapture capture, CancellationToken cancellationToken)
        {
            var asyncScope = new AsyncDisposables();
            try
            {
                // Each file is added to the scope as soon as it is created, so a failure creating
                // a later file still leaves the earlier ones in the scope.
                var scshotFile = asyncScope.Add(await this.Session.CreateUserTemporaryFileAsync(".png"));
                var scshotLowResFile = asyncScope.Add(await this.Session.CreateUserTemporaryFileAsync(".png"));
                var scshotExLowResFile = asyncScope.Add(await this.Session.CreateUserTemporaryFileAsync(".png"));

                using (var scshotFilesStream = await scshotFile.Ref.OpenAsync(FileAccessMode.ReadWrite))
                {
                    using (var scshotLowResFileStream = await scshotLowResFile.Ref.OpenAsync(FileAccessMode.ReadWrite))
                    {
                        using (var scshotExLowResFileStream = await scshotExLowResFile.Ref.OpenAsync(FileAccessMode.ReadWrite))
                        {
                            // A single capture call writes all three images, each with the PNG
                            // encoder.
                            await capture.CaptureWebPageAsync(scshotFilesStream, BitmapEncoder.PngEncoderId, scshotLowResFileStream, BitmapEncoder.PngEncoderId, scshotExLowResFileStream, BitmapEncoder.PngEncoderId, cancellationToken);

                            // The three flushes run concurrently and must finish before the
                            // streams close, so the files hold the full images when the builder
                            // reads them.
                            await Task.WhenAll(scshotFilesStream.FlushAsync().AsTask(cancellationToken), scshotLowResFileStream.FlushAsync().AsTask(cancellationToken), scshotExLowResFileStream.FlushAsync().AsTask(cancellationToken));
                        }
                    }
                }

                var webContentBuilder = (await this.Session.PrepareWebPageContentAsync());

                try
                {
                    var webContent = await webContentBuilder.PayoutAsync(capture.Uri, capture.Title, scshotFile.Ref, scshotLowResFile.Ref, scshotExLowResFile.Ref, cancellationToken);
                    // Detaching follows the commit, so a failing payout or commit leaves the files
                    // in the scope.
                    await webContentBuilder.CommitAsync();
                    scshotFile.Detach();
                    scshotLowResFile.Detach();
                    scshotExLowResFile.Detach();

                    return webContent;
                }
                finally
                {
                    await webContentBuilder.DisposeAsync();
                }
            }
            finally
            {
                await asyncScope.DisposeAsync();
            }
        }
    }
}
