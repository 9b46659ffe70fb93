/*
 * Fetches a document from the remote service into local storage, or, if a local copy already
 * exists, only refreshes its last-accessed time. It also creates a local document record and moves
 * a given file into the document folder inside one database transaction. The download path locks
 * the local database for the lookup, then releases it before the network transfer.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.InteropServices.WindowsRuntime;

using DravoNia;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Logic.Data;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.Users;
using QuataTix.Logic.Models.Catalogs;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Strokes;
using QuataTix.Logic.Models.Sources;
using QuataTix.Logic.Models.Bitmaps;
using QuataTix.Logic.Models.Resources;
using QuataTix.Logic.Models.Pasteboard;
using QuataTix.Logic.Models.Pasteboard.PasteContents;
using QuataTix.Logic.Models.Preferences;
using QuataTix.Logic.Models.BuildInImages;
using QuataTix.Logic.Models.Announcements;
using QuataTix.Logic.Pdf;
using QuataTix.Logic.Models.Keypad.Operators;
using QuataTix.Logic.Models.Local.Entities;
using Windows.Storage;
using Windows.Graphics.Imaging;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Media.Imaging;
using Windows.Foundation;
using Windows.Graphics.Printing;
using Windows.UI.Xaml.Printing;
using DravoNia.UI.DX;
using DravoNia.UI;
using DravoNia.UI.Mouse;
using Faye;
using QuataTix.Logic.Models.Keypad;
using QuataTix.Logic.Models.Catalogs.Categories;
using System.ComponentModel.DataAnnotations;
using QuataTix.Logic.Logics;
using System.Linq.Expressions;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Data;
using DravoNia.Series;
using System.IO.Compression;
using DravoNia.UI.Controls;


namespace QuataTix.Logic.Services.Sessions
{
	public sealed partial class UserContext : IAsyncDisposable, IUserContext
	{
		// Documents

		/// <summary>
		/// ドキュメントをダウンロードして格納します。
		/// </summary>
		/// <param name="documentId">ドキュメントの ID</param>
		/// <param name="downloadProgress">進行状況の通知先</param>
		/// <param name="cancellationToken">取り消しのトークン</param>
		/// <returns>作業中の非同期タスク</returns>
		public async Task DownloadDocumentAsync(long documentId, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
		{
			await RunDownloadAsync(async () => {
				// The token for this document ID carries the progress sink. Its semaphore is
				// awaited before any work starts.
				using (var syncToken = _documentDownloadSyncContext.GetToken(documentId, downloadProgress))
				using (await ConcurrentRestrictor.WaitAsync(syncToken.Semaphore, cancellationToken))
				{
					// This lock is scoped to the lookup only, so the database is not held for the
					// whole download.
					using (var localDatabase = await _localDatabaseService.LockConnectionAsync(cancellationToken))
					{
						// The lookup is keyed by the signed-in user's server information as well
						// as the remote ID.
						var localDocument = await localDatabase.Connection.FindDocumentByRemoteIdAsync(_signedInUser.ServerInformation, documentId);
						if (localDocument != null)
						{
							using (var transaction = await localDatabase.BeginTransactionAsync())
							{
								// A hit only stamps the access time in UTC, commits, and returns
								// without contacting the server.
								localDocument.LastAccessedAt = DateTime.UtcNow;
								await localDatabase.Connection.UpdateAsync(localDocument);

								await transaction.CommitAsync();
							}
							return;
						}
					}

					// This is the fallback extension, used when the response's Content-Disposition
					// header yields none.
					var documentlExtension = ".lnfragment";

					await Awaitables
						.Using(async () => await _localDataRepository.CreateUserTemporaryFileAsync(documentlExtension, cancellationToken))
						.ProcessAsync(async tempFile => {
							// The response body is written into the temporary file, and progress
							// is reported through the token's Progress.
							using (var response = await _remoteClientService.DownloadDocumentAsync(_signedInUser, documentId, tempFile.Ref, cancellationToken, syncToken.Progress))
							{
								string @string;
								if (response.Headers.TryGetExtensionFromContentDisposition(out @string))
								{
									documentlExtension = @string;
								}

								// The downloaded file is deserialized before anything is stored,
								// so a body that fails here is never stored. Its Count is passed
								// on to StoreDocumentFileAsync.
								var body = await DeserializeDocumentBodyAsync(tempFile.Ref, cancellationToken);

								await StoreDocumentFileAsync(documentId, documentlExtension, body.Count, tempFile.Ref, cancellationToken);

								// Detach is reached only after storing succeeds. Any exception
								// before it leaves the temporary file with the Using wrapper.
								tempFile.Detach();
							}
						});
				}
			}, cancellationToken);
		}

		/// <summary>
		/// ドキュメントのデータベースレコードを作成し、必要に応じてファイルをコピーします。
		/// </summary>
		/// <param name="documentId">ドキュメントの ID</param>
		/// <param name="documentlExtension">ドキュメントのファイル拡張子</param>
		/// <param name="frameCount">フレーム数</param>
		/// <param name="file">ファイル</param>
		/// <param name="cancellationToken">取り消しのトークン</param>
		/// <returns>作業中の非同期タスク</returns>
		public async Task PrepareDocumentAsync(long documentId, string documentlExtension, int frameCount, IStorageFile file, CancellationToken cancellationToken)
		{
			// The database lock is held for the whole transaction, including the file move.
			using (var localDatabase = await _localDatabaseService.LockConnectionAsync(cancellationToken))
			using (var transaction = await localDatabase.BeginTransactionAsync())
			{
				// This receives the connection so the record is created within the open
				// transaction.
				var document = await PrepareLocalDocumentAsync(localDatabase.Connection, documentId, documentlExtension, frameCount);

				await _localDataRepository.MoveToDocumentFolderAsync(document, file, cancellationToken);

				// The commit comes last, so a cancelled or failed move leaves the record
				// uncommitted.
				await transaction.CommitAsync();
			}
		}
	}
}
