/*
 * Looks up a document for the signed-in user's server by remote id, and adds or updates per-frame
 * annotation thumbnail rows in the local SQLite database. The lookup holds a locked connection
 * while it queries and maps the stored row to a Document. The two private overloads use a
 * connection the caller already holds. They find the row for the document, frame and size (plus
 * snapshot for the snapshot variant), then update it or insert a new one.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Documents;
using QuataTix.Models.Local.Entities;
using QuataTix.Services.Local;
using SQLite;

namespace QuataTix.Services.Sessions
{
	public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
	{
		public async Task<Document> FindDocumentByRemoteIdAsync(long documentRemoteId, CancellationToken cancellationToken = default(CancellationToken))
		{
			// Disposing the handle at the end of the block releases the lock, so the query has to
			// run inside it.
			using (var handle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
			{
				// Matching is scoped to the signed-in user's server information, not just the
				// remote id.
				var document = await handle.Connection.FindDocumentByRemoteIdAsync(_signedInUser.ServerInformation, documentRemoteId);
				// Returns null when no row matches.
				return document == null ? null : new Document(document.LocalId, document.RemoteId, document.Extension, document.FrameCount);
			}
		}
		/// <summary>
		/// Takes no lock itself, so callers should already hold the connection.
		/// </summary>
		private async Task UpdateDocumentThumbnailAsync(Document document, long snapshotId, UInt32 frameIndex, ThumbnailSize size, SQLiteConnection connection, string newExtension, bool notExist)
		{
			//	既存のサムネイルを検索する
			var thumbnail = await connection.FindAsync<LocalDocumentSnapshotAnnotationThumbnail>(entry =>
				entry.LocalDocumentId == document.LocalId &&
				entry.SnapshotId == snapshotId &&
				entry.FrameIndex == (int)frameIndex &&
				(int)entry.ThumbnailSize == (int)size);
			// For a found row, only Extension and NotExist change; its key fields stay as stored.
			if (thumbnail != null)
			{
				thumbnail.Extension = newExtension;
				thumbnail.NotExist = notExist;
				await connection.UpdateAsync(thumbnail);
			}
			else
			{
				thumbnail = new LocalDocumentSnapshotAnnotationThumbnail
				{
					LocalId = Guid.NewGuid(),
					LocalDocumentId = document.LocalId,
					Extension = newExtension,
					FrameIndex = (int)frameIndex,
					ThumbnailSize = size,
					SnapshotId = snapshotId,
					NotExist = notExist
				};
				await connection.InsertAsync(thumbnail);
			}
			return;

		}
		/// <summary>
		/// Same find-then-update-or-insert without a snapshot id, but it also records the
		/// generation.
		/// </summary>
		private async Task UpdateDocumentThumbnailAsync(Document document, UInt32 frameIndex, ThumbnailSize size, SQLiteConnection connection, string newExtension, long generation, bool notExist)
		{
			//	既存のサムネイルを検索する
			var thumbnail = await connection.FindAsync<LocalDocumentAnnotationThumbnail>(entry =>
				entry.LocalDocumentId == document.LocalId &&
				entry.FrameIndex == (int)frameIndex &&
				(int)entry.ThumbnailSize == (int)size);
			if (thumbnail != null)
			{
				thumbnail.Extension = newExtension;
				thumbnail.Generation = generation;
				thumbnail.NotExist = notExist;
				await connection.UpdateAsync(thumbnail);
			}
			else
			{
				// A new row gets a fresh Guid as its local id.
				thumbnail = new LocalDocumentAnnotationThumbnail
				{
					LocalId = Guid.NewGuid(),
					LocalDocumentId = document.LocalId,
					Extension = newExtension,
					FrameIndex = (int)frameIndex,
					ThumbnailSize = size,
					Generation = generation,
					NotExist = notExist
				};
				await connection.InsertAsync(thumbnail);
			}
			return;
		}
	}
}
