/*
 * Resolves a note to a local file and fetches a newer copy from the remote service when the server
 * reports a higher version. GetNoteFileAsync holds the local database connection lock for the
 * whole operation, records the access, and then chooses between the local copy and a download. A
 * download lands in a temporary zip and is deserialized, and the new version and saved file are
 * committed together. ForceDownloadNoteAsync and DeserializeNoteAsync both go through
 * GetNoteFileAsync, and DeserializeNoteAsync then reads the file back into a clip and synchronizes
 * its assets.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using Windows.Networking.Connectivity;
using Windows.Storage;
using Windows.Storage.Search;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Models.Cards;
using QuataTix.Models.Local.Entities;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;
using QuataTix.Serializing;

namespace QuataTix.Services.Sessions
{
	partial class UserContext
	{
		public async Task<StorageFile> GetNoteFileAsync(
			Guid noteId,
			CancellationToken cancellationToken,
			IProgress<AmountOfDataTransferred> downloadProgress)
		{
			return await RunDownloadAsync<StorageFile>(async () =>
			{
				using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
				{
					await connection.Connection.RecordNoteAccessTimeAsync(noteId);

					var localNote = await connection.Connection.GetAsync<LocalNote>(noteId);
					// A note with no remote id or flagged as missing is served only from local
					// storage, without contacting the server.
					if ((localNote.RemoteId == 0) || localNote.IsMissing)
					{
						return await _localDataRepository.GetNoteFileAsync(noteId, cancellationToken);
					}

					var localFile = await _localDataRepository.TryGetNoteFileAsync(noteId, cancellationToken);

					try
					{
						var version = await _remoteClientService.GetNoteVersionAsync(
							_signedInUser, localNote.RemoteId, cancellationToken);
						// If the server version is not newer, the existing local copy is used. For
						// example, server 5 and local 5 return localFile.
						if ((localFile != null) && (version <= localNote.Version))
						{
							return localFile;
						}

						var tempFile = await _localDataRepository.CreateUserTemporaryFileAsync(".zip", cancellationToken);
						try
						{
							using (var res = await _remoteClientService.DownloadNoteAsync(
								_signedInUser, localNote.RemoteId, tempFile.Ref, cancellationToken, downloadProgress))
							{
								var deserializeResult = await _DownloadCardClipAsync(tempFile.Ref, version, true, cancellationToken);
								var downloadedVersion = deserializeResult.Item1;
								var clip = deserializeResult.Item2;

								// The version reset and the file save share one transaction, so
								// the new version is committed only after SaveNoteFileAsync
								// returns.
								using (var transaction = await connection.BeginTransactionAsync())
								{
									await connection.Connection.ResetNoteVersionAsync(noteId, downloadedVersion);
									var file = await SaveNoteFileAsync(connection.Connection, noteId, clip, cancellationToken);
									await transaction.CommitAsync();
									return file;
								}
							}
						}
						finally
						{
							// The temporary zip is disposed whether the download succeeds or
							// throws.
							await tempFile.DisposeAsync();
						}
					}
					catch (Exception)
					{
						// Any failure on the remote path, including cancellation, falls back to an
						// existing local copy and otherwise is rethrown.
						if (localFile != null)
						{
							return localFile;
						}

						throw;
					}
				}
			}, cancellationToken);
		}

		public async Task ForceDownloadNoteAsync(
			Guid noteId,
			CancellationToken cancellationToken,
			IProgress<AmountOfDataTransferred> downloadProgress)
		{
			await GetNoteFileAsync(noteId, cancellationToken, downloadProgress);
		}

		public async Task<CardClip> DeserializeNoteAsync(
			Guid noteId,
			CancellationToken cancellationToken,
			IProgress<AmountOfDataTransferred> downloadProgress)
		{
			var file = await GetNoteFileAsync(noteId, cancellationToken, downloadProgress);
			using (var stream = await file.OpenReadAsync())
			{
				var clip = await CardClipDeserializer.DeserializeNoteAsync(stream, (uint)stream.Size, false, true, cancellationToken);
				await SynchronizeAssetInClipAsync(clip, cancellationToken);
				return (clip);
			}
		}
	}
}
