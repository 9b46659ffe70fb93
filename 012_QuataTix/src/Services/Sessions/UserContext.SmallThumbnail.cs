/*
 * Builds small thumbnails as user temporary files, either from a picture file or from one page of
 * a PDF. Each path creates a temporary file, writes into it an image scaled by
 * ImageUtils.FitWithinAreaAsync to the area for the requested ThumbnailSize, flushes it, and
 * detaches it so the caller receives it after the processing scope ends.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Windows.Data.Pdf;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Streams;

using DravoNia.Foundation;
using DravoNiaDX;
using DravoNia.UI;

using QuataTix.Models.Thumbnails;

namespace QuataTix.Services.Sessions
{
	public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
	{
		public async Task<TemporaryFile> ComposeSmallThumbnailAsync( StorageFile pictureFile, ThumbnailSize size, CancellationToken cancellationToken )
		{
			string extension;
			Guid encoderId;
			// The check ignores case, so ".PNG" stays PNG, while any other type, such as ".gif" or
			// ".jpeg", is re-encoded as JPEG.
			if ( string.Equals( pictureFile.FileType, ".png", StringComparison.OrdinalIgnoreCase ) )
			{
				extension = ".png";
				encoderId = BitmapEncoder.PngEncoderId;
			}
			else
			{
				extension = ".jpg";
				encoderId = BitmapEncoder.JpegEncoderId;
			}
			return await Awaitables.Using( async () => await this.CreateUserTemporaryFileAsync( extension, cancellationToken ) ).ProcessWithDetachableAsync( async smallThumbnail =>
			{
				using ( var fileStream = await smallThumbnail.Ref.Ref.OpenAsync( FileAccessMode.ReadWrite ).AsTask( cancellationToken ) )
				using ( var inputStream = await pictureFile.OpenReadAsync().AsTask( cancellationToken ) )
				{
					await ImageUtils.FitWithinAreaAsync( ThumbnailSpecifications.GetThumbnailArea( size ), inputStream, encoderId, fileStream, cancellationToken );
					// Flushing before the stream is disposed makes sure the encoded bytes are in
					// the file before it is detached and returned.
					await fileStream.FlushAsync().AsTask( cancellationToken );
				}
				return smallThumbnail.Detach();
			} );
		}

		public async Task<TemporaryFile> ComposeSmallThumbnailAsync( StorageFile pdfFile, uint frameIndex, ThumbnailSize size, CancellationToken cancellationToken )
		{
			var pdfDocument = await PdfDocument.LoadFromFileAsync( pdfFile ).AsTask( cancellationToken );
			// frameIndex is passed to GetPage as the page index.
			using ( var pdfPage = pdfDocument.GetPage( frameIndex ) )
			using ( var fullSizeStream = new InMemoryRandomAccessStream() )
			{
				var renderOptions = new PdfPageRenderOptions();
				// The page is rendered at full size as an uncompressed BMP in memory and is only
				// scaled down in the next step.
				renderOptions.BitmapEncoderId = BitmapEncoder.BmpEncoderId;
				await pdfPage.RenderToStreamAsync( fullSizeStream, renderOptions );
				await fullSizeStream.FlushAsync();
				// Rendering leaves the position at the end, so it is reset to zero for
				// FitWithinAreaAsync to read the bitmap from the start.
				fullSizeStream.Seek( 0 );

				return await Awaitables.Using( async () => await this.CreateUserTemporaryFileAsync( ".jpg", cancellationToken ) ).ProcessWithDetachableAsync( async thumbnailFile =>
				{
					using ( var fileStream = await thumbnailFile.Ref.Ref.OpenAsync( FileAccessMode.ReadWrite ).AsTask( cancellationToken ) )
					{
						// PDF thumbnails are always JPEG, whatever the page holds.
						await ImageUtils.FitWithinAreaAsync( ThumbnailSpecifications.GetThumbnailArea( size ), fullSizeStream, BitmapEncoder.JpegEncoderId, fileStream, cancellationToken );
						await fileStream.FlushAsync();
					}
					return thumbnailFile.Detach();
				} );
			}
		}
	}
}
