/*
 * Downloads a remote note into a temporary file, reads a card clip from it for the given version,
 * and saves that clip as the note's local file within a database transaction on a locked
 * connection.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Models.Cards;
using QuataTix.Models.Local;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Remote;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;

namespace QuataTix.Services.Sessions
{
	public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
	{
		async Task<StorageFile> UpdateEntityAndFile(TemporaryFile tempFile, LocalNote noteEntity, long version, CancellationToken cancellationToken = default(CancellationToken))
		{
			StorageFile noteFile;
			using (var response = await _remoteClientService.DownloadNoteAsync(_signedInUser, noteEntity.RemoteId, tempFile.Ref, cancellationToken, new Progress<AmountOfDataTransferred>()))
			{
				// Only the tuple's second element is kept; the clip is read through the same
				// temporary file reference given to the download.
				var clip = (await _DownloadCardClipAsync(tempFile.Ref, version, false, cancellationToken)).Item2;
				// The lock wraps the transaction, so the save and commit run on one locked
				// connection.
				using (var connectionLock = await _localDatabaseService.LockConnectionAsync(cancellationToken))
				using (var transaction = await connectionLock.BeginTransactionAsync())
				{
					noteFile = await SaveNoteFileAsync(connectionLock.Connection, noteEntity.LocalId, clip, cancellationToken);
					await transaction.CommitAsync();
				}
			}
			return noteFile;
		}
	}
}
