using QuataTix.Services.Local;
using QuataTix.Services.Remote;
using DravoNia.Foundation;
using DravoNia.UI;

using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;


namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext
	{
		#region Private Methods

		private async Task<TemporaryFile> CreateThumbnailTemporaryFileAsync( string thumbnailExtension, CancellationToken cancellationToken )
		{
			return await _localDataRepository.CreateUserTemporaryFileAsync( thumbnailExtension, cancellationToken );
		}


		/// <summary>
		/// Returns the stored thumbnail file; the caller still owns tempFile unless it is detached
		/// here.
		/// </summary>
		private async Task<StorageFile> SynchronizeAsync( RemoteDocumentInfo document, ThumbnailSize size, int frameIndex, string directUrl, string thumbnailExtension, TemporaryFile tempFile, IProgressSemaphoreToken<AmountOfDataTransferred> syncToken, CancellationToken cancellationToken )
		{
			IResponseInformation responseInfo = null;
			try
			{
				// Download the response content as a temporary file.
				responseInfo = await _remoteClientService.DirectDownloadAsync( directUrl, tempFile.Ref, cancellationToken, syncToken.Progress );

				// Update the thumbnail-extension if the server has reported the actual extension of the thumbnail.
				string responseExtension;
				// The extension from Content-Disposition overrides the requested one, and both the
				// database row and the moved file name use it.
				if( HttpAccessExtension.TryGetExtensionFromContentDisposition( responseInfo.Headers, out responseExtension ) )
					thumbnailExtension = responseExtension;

				SQLiteConnectionHandle connectionHandle = null;
				try
				{
					// The connection stays locked until the move and commit finish, so no other
					// writer interleaves with this transaction.
					connectionHandle = await _localDatabaseService.LockConnectionAsync( cancellationToken );

					SQLiteTransaction transaction = null;
					try
					{
						transaction = await connectionHandle.BeginTransactionAsync();

						// Ensure local Document saved.
						await EnsureLocalDocumentAsync( connectionHandle.Connection, document.Document );

						// Ensure local Document-Annotation-Thumbnail saved.
						await EnsureLocalDocumentAnnotationThumbnailAsync( connectionHandle.Connection, document.Document, size, frameIndex, thumbnailExtension, document.DirectAnnoThumbnailUrls.Generation, false );
						// The file is moved before commit, so a move failure leaves the
						// transaction uncommitted and its disposal discards both database rows.
						await _localDataRepository.OverwriteAnnotationThumbnailFileToTemporaryFileAsync( document.Document, tempFile.Ref, thumbnailExtension, size, frameIndex, cancellationToken );

						await transaction.CommitAsync();

						// Detaching hands the moved file to the caller; only this path detaches,
						// so on any earlier failure tempFile keeps its ownership.
						return tempFile.Detach();	// Document has been successfully synchronized.
					}
					finally
					{
						// Disposing a transaction that was never committed is expected to roll it
						// back, undoing the document and thumbnail rows.
						if( transaction != null )
							transaction.Dispose();
					}
				}
				finally
				{
					if( connectionHandle != null )
						connectionHandle.Dispose();
				}
			}
			finally
			{
				if( responseInfo != null )
					responseInfo.Dispose();
			}
		}


		#endregion
	}
}
