/*
 * Resolves the annotation thumbnail for one frame and size of a submitted document, first from the
 * local cache and then from the network. Concurrent requests for the same document, size and frame
 * wait on a shared per-key semaphore, so only one fills the cache while the others share its
 * progress reporting. A cached row is used only when the remote generation is unknown or equals
 * the stored one. Otherwise the thumbnail is downloaded, trying a direct URL first when one
 * applies. A remote generation of zero or less is stored as a "does not exist" row.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using DravoNiaDX;
using Windows.Foundation;
using Windows.Storage;
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.TableDocuments;
using QuataTix.Logic.Models.Network;
using QuataTix.Logic.Models.Network.Documents;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Submissions;
using QuataTix.Logic.Services.I18n;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Network;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Graphics.Imaging;
using Windows.UI.Xaml;
using QuataTix.Logic.Models.Infrastructures;
using QuataTix.Logic.Models.Users;
using QuataTix.Logic.Services.Network.Http;

namespace QuataTix.Logic.Services.Sessions
{
	public sealed partial class UserContext : IAsyncDisposable, IUserContext, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher, IUserTemporaryFileFactory, ISignedInToken
	{
		/// <summary>
		/// Returns null when attachments are unsupported or no thumbnail exists, and throws
		/// FileNotFoundException when the server gives no generation and no usable cache entry
		/// exists.
		/// </summary>
		public async Task<StorageFile> TryGetDocumentAnnotationThumbnailFileAsync(SubmittedDocumentInfo document, uint size, uint frameIndex, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
	        if (!this._signedInUser.GetCapabilities().IsDocumentAttachmentSupported)
	        {
		        return null;
	        }

	        // The key is built from the local id, while the generation lookup below uses the
	        // remote id.
	        using (var syncToken = this._documentAnnotationThumbnailDownloadSyncContext.GetToken(new ThumbnailKey(document.Document.LocalId, size, frameIndex), downloadProgress))
	        using (await ConcurrentRestrictor.WaitAsync(syncToken.Semaphore, cancellationToken))
	        {
		        // A null generation means the server gave none, so the code trusts whatever is
		        // cached.
		        var remoteGeneration =
			        await this.TryGetDocumentAnnotationThumbnailGenerationAsync(document.Document.RemoteId, size, frameIndex, cancellationToken);

		        using (var connection = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
		        {
			        var annotationThumbnail = await connection.Connection.FindAsync<LocalDocumentAnnotationThumbnail>(
				        x =>
					        x.LocalDocumentId == document.Document.LocalId &&
					        x.FrameIndex == frameIndex &&
					        x.ThumbnailSize == size);
			        // With remote generation 3, a row stored at generation 3 is used and a row at
			        // 2 is skipped. The skipped row is not deleted here.
			        if (annotationThumbnail != null && (!remoteGeneration.HasValue || remoteGeneration.Value == annotationThumbnail.Generation))
			        {
				        // A cached "does not exist" marker short-circuits to null without touching
				        // the file store.
				        if (annotationThumbnail.NotExist)
				        {
					        return null;
				        }

				        var thumbnailFile =
					        await this._localDataRepository.TryGetDocumentAnnotationThumbnailFileAsync(
						        document.Document, annotationThumbnail.Extension, size, frameIndex, cancellationToken);

				        if (thumbnailFile != null)
				        {
					        using (var transaction = await connection.BeginTransactionAsync())
					        {
						        // The cached file is returned only after EnsureLocalDocumentAsync
						        // commits in its own transaction.
						        await this.EnsureLocalDocumentAsync(connection.Connection, document.Document);
						        await transaction.CommitAsync();
					        }
					        return thumbnailFile;
				        }

				        using (var transaction = await connection.BeginTransactionAsync())
				        {
					        // A row whose file is gone is removed, and control falls through to
					        // the download path below.
					        await connection.Connection.DeleteAsync<LocalDocumentAnnotationThumbnail>(annotationThumbnail.LocalId);
					        await transaction.CommitAsync();
				        }
			        }
		        }

		        if (!remoteGeneration.HasValue)
		        {
			        // There is no cache and no generation to download against.
			        throw new FileNotFoundException();
		        }

		        if (remoteGeneration.Value > 0)
		        {
			        // The direct URL applies only to frame 0, and only when its generation matches
			        // the server's. Otherwise it could serve an outdated image.
			        if (frameIndex == 0 && document.DirectAnnoThumbnailUrls != null && remoteGeneration.Value == document.DirectAnnoThumbnailUrls.Generation)
			        {
				        var directUrl = document.DirectAnnoThumbnailUrls.GetUrl(size);
				        if (directUrl != null)
				        {
					        try
					        {
						        return await DravoNia.Foundation.Awaitables
							        .Using(() => this.CreateTemporaryFileFromUrlAsync(directUrl, string.Empty, cancellationToken))
							        .ProcessAsync(this.TryAddDocumentAnnotationThumbnailToLocalAsync);
					        }
					        catch (OperationCanceledException)
					        {
						        // Cancellation propagates instead of triggering the fallback
						        // download.
						        throw;
					        }
					        catch (Exception exception)
					        {
						        // Any other failure is logged, and the regular download below is
						        // tried.
						        Log.Warn(exception);
					        }
				        }
			        }

			        // The downloaded temporary file is handed to
			        // TryAddDocumentAnnotationThumbnailToLocalAsync, which decides what is
			        // returned.
			        return await DravoNia.Foundation.Awaitables.Using(() =>
					        this.DownloadDocumentAnnotationThumbnailToLocalAsync(document.Document, size, frameIndex, string.Empty, cancellationToken))
				        .ProcessAsync(tempFile => this.TryAddDocumentAnnotationThumbnailToLocalAsync(tempFile));
		        }

		        using (var connection = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
		        {
			        using (var transaction = await connection.BeginTransactionAsync())
			        {
				        await this.EnsureLocalDocumentAsync(connection.Connection, document.Document);
				        // The trailing true flags the row as non-existent. A later call whose
				        // remote generation matches it then returns null from the cache check.
				        await this.EnsureLocalDocumentAnnotationThumbnailAsync(connection.Connection, document.Document, size, frameIndex, string.Empty, 0, true);
				        await transaction.CommitAsync();
			        }
		        }

		        return null;
	        }
        }
	}
}
