/*
 * Keeps the local SQLite rows for the signed-in user's documents and thumbnails in step with what
 * gets opened or rendered. Each helper is an upsert. It looks a row up by a natural key, inserts a
 * new row with a fresh GUID when none exists, and otherwise updates the changeable columns. The
 * overloads that take a connection run inside whatever lock and transaction the caller already
 * holds. Only the overload without one acquires the lock and opens a transaction itself.
 */
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using SQLite;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Services.Local;

namespace QuataTix.Logic.Services.Sessions
{
    /// <summary>
    /// サインインされているユーザに対するコンテキストを提供します。
    /// </summary>
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken,
        IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        /// <summary>
        /// The lookup key is the remote id plus the signed-in server's URI, so the same remote id
        /// on two servers gets two separate local ids. The returned Document is built from the
        /// arguments, not the stored row. On an existing row with frameCount 0, the row keeps its
        /// old count but the returned Document carries 0.
        /// </summary>
        private async Task<Document> PrepareLocalDocumentAsync(SQLiteConnection connection, long remoteId, string extension, int frameCount)
        {
            // 一時ファイルと紐づくローカルドキュメントをレコードに書き込みします。
            var entry = await connection.FindAsync<LocalDocument>(
                e => e.RemoteId == remoteId && e.ServerUri == _signedInUser.ServerInformation.UriString);
            if (entry == null)
            {
                entry = new LocalDocument
                {
                    LocalId = Guid.NewGuid(),
                    Extension = extension,
                    RemoteId = remoteId,
                    ServerUri = _signedInUser.ServerInformation.UriString,
                    LastAccessedAt = DateTime.UtcNow,
                    FrameCount = frameCount,
                };
                await connection.InsertAsync(entry);
            }
            else
            {
                entry.Extension = extension;
                // Zero is treated as "no count given". A stored count of 12 stays 12 when called
                // with 0, and becomes 5 when called with 5.
                if (frameCount != 0) entry.FrameCount = frameCount;
                entry.LastAccessedAt = DateTime.UtcNow;
                await connection.UpdateAsync(entry);
            }
            return new Document(entry.LocalId, remoteId, extension, frameCount);
        }

        /// <summary>
        /// Takes the database lock first, then a transaction, and commits only after the upsert
        /// returns. If the upsert throws, the using blocks dispose the transaction without
        /// committing it.
        /// </summary>
        private async Task<Document> PrepareLocalDocumentAsync(long remoteId, string extension, int frameCount, CancellationToken cancellationToken)
        {
            // The cancellation token is passed only to waiting for the lock; the later awaits do
            // not observe it.
            using (var handle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            using (var transaction = await handle.BeginTransactionAsync())
            {
                var document = await PrepareLocalDocumentAsync(handle.Connection, remoteId, extension, frameCount);
                await transaction.CommitAsync();
                return document;
            }
        }

        /// <summary>
        /// Unlike PrepareLocalDocumentAsync, this looks the row up by the document's own LocalId
        /// and reuses that id on insert, so a Document created elsewhere keeps its identity.
        /// ServerUri always comes from the current user, not from the document.
        /// </summary>
        private async Task RegisterOrUpdateDocumentAsync(SQLiteConnection connection, Document document)
        {
            var entry = await connection.FindAsync<LocalDocument>(document.LocalId);
            if (entry == null)
            {
                entry = new LocalDocument
                {
                    LocalId = document.LocalId,
                    Extension = document.Extension,
                    RemoteId = document.RemoteId,
                    ServerUri = _signedInUser.ServerInformation.UriString,
                    LastAccessedAt = DateTime.UtcNow,
                    FrameCount = document.FrameCount,
                };
                await connection.InsertAsync(entry);
            }
            else
            {
                entry.Extension = document.Extension;
                if (document.FrameCount != 0) entry.FrameCount = document.FrameCount;
                entry.LastAccessedAt = DateTime.UtcNow;
                await connection.UpdateAsync(entry);
            }
        }

        /// <summary>
        /// The key is document, frame index and size, so each frame has at most one row per size.
        /// On an existing row, both the extension and the generation are replaced by the passed
        /// values.
        /// </summary>
        private async Task TouchLocalDocumentThumbnailEntry(
            SQLiteConnection connection, Document document, uint frameIndex, ThumbnailSize size, string newExtension, long generation)
        {
            var entry = await connection.FindAsync<LocalDocumentThumbnail>(
                e => e.LocalDocumentId == document.LocalId && e.FrameIndex == (int)frameIndex && e.ThumbnailSize == size);
            if (entry == null)
            {
                entry = new LocalDocumentThumbnail
                {
                    LocalId = Guid.NewGuid(),
                    LocalDocumentId = document.LocalId,
                    Extension = newExtension,
                    FrameIndex = (int)frameIndex,
                    ThumbnailSize = size,
                    Generation = generation,
                };
                await connection.InsertAsync(entry);
            }
            else
            {
                entry.Extension = newExtension;
                entry.Generation = generation;
                await connection.UpdateAsync(entry);
            }
        }

        /// <summary>
        /// Follows the same upsert pattern, keyed by snapshot id, frame index and size. There is no
        /// generation column here, so only the extension is refreshed on an existing row.
        /// </summary>
        private async Task TouchLocalDocumentSnapshotThumbnailEntry(
            SQLiteConnection connection, Document document, long snapshotId, uint frameIndex, ThumbnailSize size, string newExtension)
        {
            var entry = await connection.FindAsync<LocalDocumentSnapshotThumbnail>(
                e => e.LocalDocumentSnapshotId == snapshotId
                    && e.FrameIndex == (int)frameIndex
                    && e.ThumbnailSize == size);
            if (entry == null)
            {
                entry = new LocalDocumentSnapshotThumbnail
                {
                    LocalId = Guid.NewGuid(),
                    LocalDocumentSnapshotId = snapshotId,
                    Extension = newExtension,
                    FrameIndex = (int)frameIndex,
                    ThumbnailSize = size,
                };
                await connection.InsertAsync(entry);
            }
            else
            {
                entry.Extension = newExtension;
                await connection.UpdateAsync(entry);
            }
        }
    }
}
