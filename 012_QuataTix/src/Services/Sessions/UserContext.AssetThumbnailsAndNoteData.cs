using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models;
using QuataTix.Models.Assets;
using QuataTix.Models.Cards;
using QuataTix.Models.Local;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Local.Views;
using QuataTix.Models.Remote;
using SQLite;
using Windows.Storage;
using Windows.UI.Xaml.Media;
using DravoNia.UI.DX;
using DravoNiaDX;
using QuataTix.Models.Cards.Imaging;
using QuataTix.Models.Thumbnails;
using QuataTix.Serializing;
using Windows.Data.Pdf;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Storage.Streams;
using Colors = Windows.UI.Colors;

namespace QuataTix.Services.Sessions
{
	public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
	{
		/// <summary>
		/// Writes a thumbnail through writeAsync into a new user temporary file with the given
		/// extension. A failed write deletes the file; otherwise the caller owns it.
		/// </summary>
		private Task<TemporaryFile> WriteThumbnailTemporaryFileAsync(string extension, Func<IRandomAccessStream, Task> writeAsync, CancellationToken cancellationToken)
		{
			return Awaitables.Using(() => this.CreateThumbnailTemporaryFileAsync(extension, cancellationToken)).ProcessWithDetachableAsync(async tempFile =>
			{
				using (var stream = await tempFile.Ref.Ref.OpenAsync(FileAccessMode.ReadWrite).AsTask(cancellationToken))
				{
					await writeAsync(stream);
					await stream.FlushAsync().AsTask(cancellationToken);
				}
				return tempFile.Detach();
			});
		}

		/// <summary>
		/// Renders one layer at the thumbnail size of contentSize as PNG with the DX card renderer.
		/// </summary>
		private Task<TemporaryFile> RenderAssetThumbnailFileAsync(IDXLayerFactory layerFactory, Size contentSize, ThumbnailSize size, CancellationToken cancellationToken)
		{
			return this.WriteThumbnailTemporaryFileAsync(".png", stream => DXCardRenderer.RenderThumbnailToStreamAsync(new DXImageRendererHost(), Enumerable.Repeat(layerFactory, 1), contentSize, size, DXImageContainerFormats.Png, stream, cancellationToken), cancellationToken);
		}

		/// <summary>
		/// The picture is shrunk to the area of the thumbnail size as JPEG, as the picture card
		/// dispenser does.
		/// </summary>
		private async Task<TemporaryFile> CreatePictureAssetThumbnailFileAsync(StorageFile pictureFile, ThumbnailSize size, CancellationToken cancellationToken)
		{
			using (var source = await pictureFile.OpenReadAsync().AsTask(cancellationToken))
			{
				return await this.WriteThumbnailTemporaryFileAsync(".jpg", stream => ImageUtils.FitWithinAreaAsync(ThumbnailSpecifications.GetThumbnailArea(size), source, BitmapEncoder.JpegEncoderId, stream, cancellationToken), cancellationToken);
			}
		}

		/// <summary>
		/// The page is rendered at its full size and then shrunk as JPEG, as the PDF page card
		/// dispenser does.
		/// </summary>
		private async Task<TemporaryFile> CreatePdfAssetThumbnailFileAsync(StorageFile pdfFile, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
		{
			var pdf = await PdfDocument.LoadFromFileAsync(pdfFile).AsTask(cancellationToken);
			using (var page = pdf.GetPage(frameIndex))
			using (var bitmapStream = new InMemoryRandomAccessStream())
			{
				await page.RenderToStreamAsync(bitmapStream, new PdfPageRenderOptions { BitmapEncoderId = BitmapEncoder.BmpEncoderId }).AsTask(cancellationToken);
				await bitmapStream.FlushAsync();
				// Rewound so the shrink reads the whole rendered page.
				bitmapStream.Seek(0);
				return await this.WriteThumbnailTemporaryFileAsync(".jpg", stream => ImageUtils.FitWithinAreaAsync(ThumbnailSpecifications.GetThumbnailArea(size), bitmapStream, BitmapEncoder.JpegEncoderId, stream, cancellationToken), cancellationToken);
			}
		}

		/// <summary>
		/// No frame is taken from the video: the thumbnail is a black 16:9 image.
		/// </summary>
		private Task<TemporaryFile> CreateVideoAssetThumbnailFileAsync(StorageFile videoFile, ThumbnailSize size, CancellationToken cancellationToken)
		{
			var contentSize = new Size(16, 9);
			return this.RenderAssetThumbnailFileAsync(new DXColorLayerFactory(contentSize, Colors.Black), contentSize, size, cancellationToken);
		}

		/// <summary>
		/// The strokes are drawn at the thumbnail size of their canvas.
		/// </summary>
		private async Task<TemporaryFile> CreateStrokeAssetThumbnailFileAsync(StorageFile strokeFile, ThumbnailSize size, CancellationToken cancellationToken)
		{
			IInkObjectDataSet dataSet;
			using (var source = await strokeFile.OpenReadAsync().AsTask(cancellationToken))
			{
				dataSet = await InkObjectDeserializer.DeserializeAsync(source, cancellationToken);
			}
			return await this.RenderAssetThumbnailFileAsync(new DXInkLayerFactory(dataSet), dataSet.Size, size, cancellationToken);
		}

		private async Task SynchronizeAssetInClipAsync(SQLiteConnection connection, IEnumerable<ICard> cards, CancellationToken cancellationToken)
		{
			await this.EnsureLocalAssetsAsync(cards, connection, cancellationToken);
		}

		/// <summary>
		/// Takes the database lock itself, so the caller must not hold it.
		/// </summary>
		private async Task SynchronizeAssetInClipAsync(CardClip cardClip, CancellationToken cancellationToken)
		{
			using (var handle = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
			{
				await this.SynchronizeAssetInClipAsync(handle.Connection, cardClip, cancellationToken);
			}
		}

		/// <summary>
		/// The result holds each remote asset id only once across all entries. Every entry is cast
		/// to IAssetHolder, so a clip entry that is not an asset holder throws here.
		/// </summary>
		private IEnumerable<Guid> PickAssetReference(CardClip clip)
		{
			return clip.SelectMany(entry => entry.Assets).Select(entry => entry.Asset.RemoteId).Distinct().ToList();
		}

		public async Task SaveNoteDataAsync(Guid noteId, CardClip cardClip, bool immediateUpload, CancellationToken cancellationToken)
		{
			if (cardClip == null) throw new ArgumentNullException(nameof(cardClip));
			// An empty clip is refused, so a note file is never written without cards.
			if (cardClip.Count == 0) throw new ArgumentException();

			await this.UpdateSavedNoteAsync(noteId, cardClip, immediateUpload, cancellationToken);
		}

		public async Task TriggerUploadNoteAsync(Guid localNoteId, CancellationToken cancellationToken)
		{
			await this.EnsureNoteUploadingIfReservedAsync(localNoteId, cancellationToken);
		}

		public async Task DelayNoteUploadingAsync(Guid localNoteId, CancellationToken cancellationToken)
		{
			await this.DelayReservationNoteUploadingAsync(localNoteId, cancellationToken);
		}

		public async Task<bool> IsNewerNoteAvailableAsync(Guid noteId, CancellationToken cancellationToken)
		{
			return await this.CanDownloadNoteAsync(noteId, cancellationToken);
		}

		/// <exception cref="PartException"/>
		/// <exception cref="DatabaseAggregateException"/>
		/// <exception cref="WhiteboardMigrationException"/>
		/// <exception cref="NoteMigrationException"/>
		/// <exception cref="EncryptedFileException"/>
		/// <exception cref="HttpRequestAggregateException"/>
		/// <exception cref="ApiResponseAggregateException"/>
		public async Task EnsureNoteFileAsync(Guid noteId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			await this.GetNoteFileAsync(noteId, cancellationToken, downloadProgress);
		}

		public async Task<CardClip> GetNoteDataAsync(Guid noteId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			return await this.DeserializeNoteAsync(noteId, cancellationToken, downloadProgress);
		}

		/// <summary>
		/// The copy is a new note in the same course, read without the format compatibility check.
		/// </summary>
		public async Task<LocalCourseNoteView> CopyIncompatibleNoteFileAsync(Guid noteId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			return await this.CloneCourseNoteAsync(noteId, downloadProgress, cancellationToken);
		}
	}
}
