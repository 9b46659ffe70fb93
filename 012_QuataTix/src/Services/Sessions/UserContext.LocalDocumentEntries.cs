/*
 * Records local SQLite entries for documents and their per-frame thumbnails, inserting a row when
 * none matches and otherwise updating it in place. The public method locks the shared local
 * database connection, opens a transaction, and delegates to the overload that takes a raw
 * connection. The private helpers take an already-open connection, so the caller owns locking and
 * transactions. Each helper looks a row up by its key, then either builds a new entity or changes
 * only its mutable fields.
 */
using System;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using Windows.Graphics.Display;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Faye;
using SQLite;
using QuataTix.Converters;
using QuataTix.Models.Documents;
using QuataTix.Models.Local.Entities;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;
using QuataTix.Models;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext :
        IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        public async Task<Document> PrepareLocalDocumentAsync(long remoteId, string extension, int frameCount, CancellationToken cancellationToken)
        {
            // The lock is taken before the transaction begins, and the using blocks dispose them
            // in reverse order. If the delegated call throws, CommitAsync is never reached.
            using (var connection = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
            using (var transaction = await connection.BeginTransactionAsync())
            {
                var document = await this.PrepareLocalDocumentAsync(connection.Connection, remoteId, extension, frameCount);
                await transaction.CommitAsync();
                return document;
            }
        }

        private async Task PrepareLocalDocumentAsync(SQLiteConnection connection, Document document)
        {
            // The document's LocalId is the row's key, so at most one entry exists per local
            // document.
            var entry = await connection.FindAsync<LocalDocument>(document.LocalId);
            if (entry == null)
            {
                // A new entry also stores the signed-in server's URI and the current UTC time as
                // its last access.
                entry = new LocalDocument
                {
                    LocalId = document.LocalId,
                    Extension = document.Extension,
                    RemoteId = document.RemoteId,
                    ServerUri = this._signedInUser.ServerInformation.UriString,
                    LastAccessedAt = DateTime.UtcNow,
                    FrameCount = document.FrameCount,
                };
                await connection.InsertAsync(entry);
            }
            else
            {
                entry.Extension = document.Extension;
                // A frame count of zero is treated as unknown and keeps the stored value: stored
                // 12 with an incoming 0 stays 12, while an incoming 15 replaces it.
                if (document.FrameCount != 0) entry.FrameCount = document.FrameCount;
                entry.LastAccessedAt = DateTime.UtcNow;
                await connection.UpdateAsync(entry);
            }
        }

        private async Task SaveDocumentFrameThumbnailAsync(SQLiteConnection connection, Document document, uint frameIndex, ThumbnailSize size, string newExtension, long generation)
        {
            // A thumbnail is identified by document, frame index and size. The uint index and the
            // enum size are cast to int inside the expression.
            var entry = await connection.FindAsync<LocalDocumentThumbnail>(x => x.LocalDocumentId == document.LocalId && x.FrameIndex == (int)frameIndex && (int)x.ThumbnailSize == (int)size);
            if (entry == null)
            {
                // New thumbnail rows get a fresh Guid as their own key, separate from the
                // document's LocalId.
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
                // Only the extension and generation change here, because the other columns form
                // the lookup key.
                entry.Extension = newExtension;
                entry.Generation = generation;
                await connection.UpdateAsync(entry);
            }
        }

        private async Task SaveDocumentSnapshotFrameThumbnailAsync(SQLiteConnection connection, Document document, long snapshotId, uint frameIndex, ThumbnailSize size, string newExtension)
        {
            // Snapshot thumbnails add the snapshot id to the same key, so each snapshot keeps its
            // own row per frame and size.
            var entry = await connection.FindAsync<LocalDocumentSnapshotThumbnail>(x => x.LocalDocumentId == document.LocalId && x.SnapshotId == snapshotId && x.FrameIndex == (int)frameIndex && (int)x.ThumbnailSize == (int)size);
            if (entry == null)
            {
                entry = new LocalDocumentSnapshotThumbnail
                {
                    LocalId = Guid.NewGuid(),
                    LocalDocumentId = document.LocalId,
                    Extension = newExtension,
                    FrameIndex = (int)frameIndex,
                    ThumbnailSize = size,
                    SnapshotId = snapshotId,
                };
                await connection.InsertAsync(entry);
            }
            else
            {
                // Snapshot thumbnails carry no generation, so the extension is the only field that
                // is updated.
                entry.Extension = newExtension;
                await connection.UpdateAsync(entry);
            }
        }
    }
}
