/*
 * Turns a stored video or ink-stroke file into a thumbnail image written to a user temporary file.
 * Each method opens the source stream, builds its image source, then creates the temporary file
 * through CreateUserTemporaryFileAsync. It writes into that file inside ProcessWithDetachableAsync
 * and returns the file after calling Detach on it. Videos become JPEG thumbnails and ink strokes
 * become PNG thumbnails.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNiaDX;
using QuataTix.Models.Cards;
using QuataTix.Models.Cards.Imaging;
using QuataTix.Models.Documents;
using QuataTix.Models.Thumbnails;
using QuataTix.Serializing;
using DravoNia.UI.DX;
using DravoNia.UI;

namespace QuataTix.Services.Sessions {
	public sealed partial class UserContext: IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher {
		async Task<TemporaryFile> CreateImageFileByVideoAsync(StorageFile videoFile, ThumbnailSize size, CancellationToken cancellationToken) {
			using(IRandomAccessStreamWithContentType videoStream = await videoFile.OpenReadAsync().AsTask(cancellationToken)) {
				VideoStreamReader stream = new MediaReader(videoStream, MediaStreamTypes.Video).OpenFirstVideoStream();
				// Only the first decoded frame is used, and its width and height set the
				// thumbnail's aspect.
				VideoFrame frame = await stream.NextFrameAsync();

				// Detach is called only after the image is written, flushed and its stream closed,
				// so the returned file holds the complete image.
				return await Awaitables.Using(() => this.CreateUserTemporaryFileAsync(".jpg", cancellationToken)).ProcessWithDetachableAsync(async thumbnailFile => {
					using(IRandomAccessStream thumbnailStream = await thumbnailFile.Ref.Ref.OpenAsync(FileAccessMode.ReadWrite).AsTask(cancellationToken)) {
						// The requested thumbnail size is fitted to the frame's dimensions to get
						// the pixel size that is rendered.
						PixelSize pixelSize = ThumbnailSpecifications.GetThumbnailRenderSize(size, new Windows.Foundation.Size(frame.Width, frame.Height));
						await frame.RenderToStreamAsync(pixelSize.Width, pixelSize.Height, DXImageContainerFormats.Jpeg, thumbnailStream).AsTask(cancellationToken);
						await thumbnailStream.FlushAsync();
					}
					return thumbnailFile.Detach();
				});
			}
		}
		async Task<TemporaryFile> CreateImageFileByInkStrokeAsync(StorageFile strokeFile, ThumbnailSize size, CancellationToken cancellationToken) {
			using(IRandomAccessStreamWithContentType inkFileStream = await strokeFile.OpenReadAsync().AsTask(cancellationToken)) {
				// The deserialized data set supplies both the single ink layer and the source size
				// for rendering.
				IInkObjectDataSet dataSet = await InkObjectDeserializer.DeserializeAsync(inkFileStream, cancellationToken);
				DXInkLayerFactory inkLayerFactory = new DXInkLayerFactory(dataSet);

				return await Awaitables.Using(() => this.CreateUserTemporaryFileAsync(".png", cancellationToken)).ProcessWithDetachableAsync(async thumbnailFile => {

					using(IRandomAccessStream thumbnailStream = await thumbnailFile.Ref.Ref.OpenAsync(FileAccessMode.ReadWrite).AsTask(cancellationToken)) {
						var renderSpecify = new DXImageRendererHost();
						// The renderer takes a sequence of layers, so the one ink layer is wrapped
						// as a one-item sequence.
						await DXCardRenderer.RenderThumbnailToStreamAsync(renderSpecify, Enumerable.Repeat(inkLayerFactory, 1),
							dataSet.Size, size, DXImageContainerFormats.Png, thumbnailStream, cancellationToken);
						await thumbnailStream.FlushAsync().AsTask(cancellationToken);
					}
					return thumbnailFile.Detach();

				});
			}
		}
	}
}
