/*
 * Produces a thumbnail temporary file for an asset by choosing a renderer from the asset file's
 * extension. Pictures, PDFs and videos go to their own thumbnail methods. Stroke files are handled
 * here: the ink data is deserialized, wrapped in a single ink layer and rendered as PNG into a
 * newly created thumbnail file. That file is detached from its creation scope and returned to the
 * caller.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Xaml;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.Series;
using DravoNia.UI;
using DravoNia.UI.DX;
using DravoNiaDX;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Boards;
using QuataTix.Logic.Models.Boards.Events;
using QuataTix.Logic.Models.Calendar;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Cards.Events;
using QuataTix.Logic.Models.Cards.Imaging;
using QuataTix.Logic.Models.Constraints;
using QuataTix.Logic.Models.Navigation;
using QuataTix.Logic.Models.Notes;
using QuataTix.Logic.Models.Playback;
using QuataTix.Logic.Models.Reminders;
using QuataTix.Logic.Models.Storage;
using QuataTix.Logic.Models.Tags;
using QuataTix.Logic.Serializing;
using QuataTix.Logic.Services.Diagnosis;
using QuataTix.Logic.Services.Documents;
using QuataTix.Logic.Services.Media;
using QuataTix.Logic.Services.Reminders;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.Services.Storage;
using QuataTix.Logic.ViewModels;
using QuataTix.Logic.ViewModels.Albums;
using QuataTix.Logic.ViewModels.Documents;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext
        : IAsyncDisposable
        , IUserContext
        , IUserTemporaryFileFactory
        , ISignedInToken
        , IResourceResolver
        , IAssetResolver
        , IDocumentResolver
        , IDocumentPublisher
    {
        /// <summary>
        /// Renders a stroke asset to a PNG thumbnail at the requested size, using the stroke data's
        /// own size as the source dimensions.
        /// </summary>
        private async Task<TemporaryFile> CreateStrokeAssetThumbnailFileAsync(StorageFile strokeFile,
            ThumbnailSize size, CancellationToken cancellationToken)
        {
            // The input stream stays open until the thumbnail is written, because the returned
            // task only completes after rendering finishes inside this block.
            using (var inputStream = await strokeFile.OpenReadAsync().AsTask(cancellationToken))
            {
                var dataSet = await InkObjectDeserializer.DeserializeAsync(inputStream, cancellationToken);

                // The ink layer factory is built once from the deserialized data and is the only
                // layer passed to the renderer.
                var inkLayerFactory = new DXInkLayerFactory(dataSet);

                // The thumbnail file is obtained inside a Using scope. Only the value returned
                // from the callback leaves that scope.
                return await Awaitables.Using(() => this.CreateThumbnailFileAsync())
                    .ProcessWithDetachableAsync(async thumbnailFile =>
                    {
                        using (var outputStream = await thumbnailFile.Ref.Ref.OpenAsync(FileAccessMode.ReadWrite)
                            .AsTask(cancellationToken))
                        {
                            await DXCardRenderer.RenderThumbnailToStreamAsync(new DXImageRendererHost(),
                                Enumerable.Repeat(inkLayerFactory, 1),
                                dataSet.Size, size,
                                DXImageContainerFormats.Png,
                                outputStream,
                                cancellationToken);

                            // Flushes before the stream is disposed, so the rendered PNG bytes are
                            // written before the file is handed out.
                            await outputStream.FlushAsync().AsTask(cancellationToken);
                        }

                        // Detaching passes the file out of the Using scope as the method's result.
                        return thumbnailFile.Detach();
                    });
            }
        }

        /// <summary>
        /// The checks run in order, so a file type listed in more than one extension set goes to
        /// the first matching handler. The frameIndex argument is used only by the PDF path.
        /// </summary>
        private async Task<TemporaryFile> CreateAssetThumbnailFileAsync(StorageFile assetFile,
            ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
        {
            if (FileExtensions.PictureFileExtensions.Contains(assetFile.FileType))
                return await this.CreatePictureAssetThumbnailFileAsync(assetFile, size, cancellationToken);
            if (FileExtensions.PdfFileExtensions.Contains(assetFile.FileType))
                return await this.CreatePdfAssetThumbnailFileAsync(assetFile, size, frameIndex, cancellationToken);
            if (FileExtensions.VideoFileExtensions.Contains(assetFile.FileType))
                return await this.CreateVideoAssetThumbnailFileAsync(assetFile, size, cancellationToken);
            // Both stroke extensions are compared by exact string equality with FileType.
            if (".lnstroke" == assetFile.FileType || ".instroke" == assetFile.FileType)
                return await this.CreateStrokeAssetThumbnailFileAsync(assetFile, size, cancellationToken);

            // Any file type that matches none of the checks above ends here without producing a
            // thumbnail.
            throw new ServerResourceMissingException();
        }
    }
}
