/*
 * Downloads one document from the remote service into the user's local cache.
 * SynchronizeDocumentAsync serializes work per document through a download token and its
 * semaphore. PrepareLocalDocumentAsync then streams the body into a temporary file, picks the file
 * extension and counts the deserialized entries. StoreDocumentFileAsync records the document on a
 * locked database connection inside a transaction, then moves the file into the document folder
 * before committing.
 */
namespace QuataTix.Services.Sessions
{
	using System;
	using System.IO;
	using System.Threading;
	using System.Threading.Tasks;
	using Windows.Storage;
	using DravoNia.Foundation;
	using QuataTix.Models.Cards;
	using QuataTix.Models.Documents;
	using QuataTix.Services.Local;
	using QuataTix.Services.Remote;

	/// <summary>
	/// The UserContext provides some services in the user scope.
	/// </summary>
	public sealed partial class UserContext : DravoNia.Foundation.IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
	{
		/// <summary>
		/// Confirm the local storage cache that has been retrieved and updated the online document and synchronizes with the online database to cache.
		/// </summary>
		public async Task SynchronizeDocumentAsync(long documentId, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
		{
			await RunDownloadAsync(async () =>
			{
				// Holding the document's download token for the whole fetch keeps concurrent
				// synchronizations from writing the same document at once.
				using (var lockDownload = this._documentDownloadSyncContext.GetToken(documentId, downloadProgress))
				using (await ConcurrentRestrictor.WaitAsync(lockDownload.Semaphore, cancellationToken))
				{
					await PrepareLocalDocumentAsync(lockDownload, documentId, documentId.ToString(), cancellationToken);
				};

			}, cancellationToken);
		}
		/// <summary>
		/// The extension argument is the id as text, so Path.GetExtension finds no dot; for id 42
		/// the temporary file name suffix is "-42".
		/// </summary>
		private async Task PrepareLocalDocumentAsync(IProgressSemaphoreToken<AmountOfDataTransferred> lockDownload,
			long documentId, string documentlExtension, CancellationToken cancellationToken)
		{
			var tempFile = await this._localDataRepository.CreateUserTemporaryFileAsync("-" + documentId.ToString() + Path.GetExtension(documentlExtension), cancellationToken);
			{
				using (var res = await this._remoteClientService.DownloadDocumentAsync(this._signedInUser, documentId
					, tempFile.Ref, cancellationToken, lockDownload.Progress))
				{
					string downloadedExt;
					// A Content-Disposition extension from the response replaces the id text;
					// otherwise the id text, such as "42", is passed on as the extension.
					if (HttpAccessExtension.TryGetExtensionFromContentDisposition(res.Headers, out downloadedExt)) documentlExtension = downloadedExt;
					// The deserialized collection's Count becomes the frame count stored with the
					// document.
					var clip = await this.DeserializeDocumentBodyAsync(tempFile.Ref, cancellationToken);
					await this.StoreDocumentFileAsync(documentId, documentlExtension, clip.Count, tempFile.Ref, cancellationToken);
					// Detach is reached only when storing finished without an exception.
					tempFile.Detach();
				};
			};
		}

		private async Task StoreDocumentFileAsync(long documentId, string documentlExtension, int frameCount, IStorageFile file, CancellationToken cancellationToken)
		{
			// The record and the file move share one transaction, so CommitAsync is skipped if the
			// move throws.
			using (var connectionHandle = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
			using (var transaction = await connectionHandle.BeginTransactionAsync())
			{
				// This overload takes the locked connection and differs from the download method
				// of the same name.
				var document = await this.PrepareLocalDocumentAsync(connectionHandle.Connection, documentId, documentlExtension, frameCount);
				await this._localDataRepository.MoveToDocumentFolderAsync(document, file, cancellationToken);
				await transaction.CommitAsync();
			}
		}
	}
}
