/*
 * Renames and deletes notes in the local database, and writes a note's card clip out as a JSON
 * file. Rename and delete each lock the database connection and commit inside a transaction before
 * setting the awake event. Saving first synchronizes the clip's assets, then serializes the clip
 * into a temporary file, passes it to the repository and returns that file.
 */
namespace QuataTix.Services.Sessions
{
	using System;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Collections.Generic;
	using Windows.Storage;
	using Windows.Storage.Streams;
	using DravoNia.Foundation;
	using DravoNia.Logging;
	using SQLite;
	using QuataTix.Models;
	using QuataTix.Models.Local;
	using QuataTix.Models.Local.Entities;
	using QuataTix.Models.Cards;
	using QuataTix.Serializing;
	using QuataTix.Services.Local;

	public sealed partial class UserContext : DravoNia.Foundation.IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
	{
		// Note の名前変更 (ローカル DB 上)
		public async Task<LocalNote> RenameNoteAsync(Guid noteId, string newName, CancellationToken cancellationToken)
		{
			using (var conn = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
			{
				LocalNote note;
				using (var tran = await conn.BeginTransactionAsync())
				{
					// The updated note from this call is what the method returns, but only after
					// the commit succeeds.
					note = await conn.Connection.UpdateLocalAssetPathAsync(noteId, newName);
					await tran.CommitAsync();
				}
				// Set after the transaction closes but while the connection lock is still held.
				this._awakeEvent.Set();
				return note;
			}
		}

		// Note の削除 (ローカル DB 上)
		public async Task DeleteNoteAsync(Guid noteId, CancellationToken cancellationToken)
		{
			using (var conn = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
			using (var tran = await conn.BeginTransactionAsync())
			{
				await conn.Connection.ReserveNoteDeletingAsync(noteId);
				await tran.CommitAsync();
			}
			// Unlike rename, the event is set only after the transaction and connection lock are
			// both released.
			this._awakeEvent.Set();
		}

		// Note のファイルを保存
		public async Task<StorageFile> SaveNoteFileAsync(SQLiteConnection connection, Guid noteId, CardClip cardClip, CancellationToken cancellationToken)
		{
			Log.DebugFormat(Log.Current(), "Saving note file. Id={0}", noteId);

			// Uses the caller's connection, so assets are synchronized before the clip is
			// serialized.
			await this.SynchronizeAssetInClipAsync(connection, cardClip, cancellationToken);

			return await Awaitables.Using(async () => await this._localDataRepository.CreateUserTemporaryFileAsync(".json", cancellationToken))
				.ProcessAsync(async tempFile =>
				{
					using (var stream = await tempFile.Ref.OpenAsync(FileAccessMode.ReadWrite).AsTask(cancellationToken))
					{
						// ダダッと JSON 生成
						await CardClipSerializer.SerializeNoteAsync(cardClip, stream, false, cancellationToken);
						// Flushing before the stream closes puts the whole JSON in the file before
						// the repository saves it.
						await stream.FlushAsync().AsTask(cancellationToken);
					}
					await this._localDataRepository.SaveNoteFileAsync(noteId, tempFile.Ref, cancellationToken);

					Log.DebugFormat(Log.Current(), "Saved note file. Id={0}", noteId);

					// Detach hands the temporary file out of the Using scope as the result.
					return tempFile.Detach();
				});
		}
	}
}
