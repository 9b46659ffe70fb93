/*
 * Looks up a user's document by its remote id in the local SQLite database, and records which
 * thumbnail and preview images exist for a document. The lookup opens its own database handle and
 * closes it once the row has been converted. The three static save helpers take a connection the
 * caller already holds and never open or close it. Each helper is an upsert: it searches for a row
 * by document LocalId, frame index and size, plus the snapshot id where it has one. It inserts a
 * row with a fresh Guid when none matches, and otherwise overwrites only the mutable columns.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DravoNia;
using DravoNia.Collections.Generic;
using DravoNia.Logging;
using DravoNia.Storage;
using DravoNia.Text;
using QuataTix.Logic.Models.Annotations;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Local;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Services.Local;
using QuataTix.Users;
using Microsoft.Practices.Prism.StoreApps;
using Windows.Storage;
using Microsoft.Practices.ObjectBuilder2;
using System.Linq.Expressions;
using QuataTix.Logic.Models.Local.CriteriaObjects;
using QuataTix.DataModel.WebProtocol;
using Microsoft.Practices.Unity;
using QuataTix.Logic.Services.Complements;
using QuataTix.Logic.Services.Network;
using QuataTix.Logic.Services.Native;
using QuataTix.Logic.Services.RentalServer;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.Services.Telemetry;
using QuataTix.Resolvers.AssetConverter;
using QuataTix.Resolvers.DataStructureConverter;
using QuataTix.Resolvers.InternalPathFormatter;
using QuataTix.Resolvers.Rfc5987Formatter;
using QuataTix.Resolvers.Xopp;
using QuataTix.Resolvers.Xopp.Models;
using QuataTix.Resolvers.Xopp.Services;
using QuataTix.Resolvers.ZipContentReaderWriters;
using DravoNia.UI;
using SQLite;

#pragma warning disable 4014

namespace QuataTix.Logic.Services.Sessions
{
    /// <summary>
    /// ユーザ操作ごとのコンテキストを表すクラスを定義します。
    /// </summary>
    public sealed partial class UserContext : DravoNia.Foundation.IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        /// <summary>
        /// Returns null both when no row matches and when the matching row is marked deleted, so
        /// callers cannot tell those two cases apart.
        /// </summary>
        public async Task<Document> FindDocumentRemoteIdAsync(
            long documentRemoteId,
            CancellationToken cancellationToken)
        {
            using (var handle = await this.OpenLocalDatabaseAsync())
            {
                // The filter includes the signed-in user's RemoteId, so a row with the same
                // DocumentRemoteId but another UserRemoteId is never returned.
                var entry = await handle.Connection.FindAsync<LocalDocument>(x =>
                    x.UserRemoteId == this.User.RemoteId &&
                    x.DocumentRemoteId == documentRemoteId);

                // The null-conditional yields null for a missing entry, and null != false is true,
                // so execution only continues past this line when a row exists and its IsDeleted
                // is false.
                if (entry?.IsDeleted != false)
                    return null;

                // The conversion is awaited inside the using block because it reuses
                // handle.Connection, which is released when the block ends.
                return await entry.ToSingleDocumentAsync(handle.Connection, this.ApplicationDataFolder);
            }
        }

        /// <summary>
        /// Within a snapshot, one row exists per (document, snapshot, frame, size); saving again
        /// for the same key changes only Extension.
        /// </summary>
        private static async Task SaveDocumentThumbnailAsync(
            SQLiteConnection connection,
            Document document,
            long snapshotId,
            uint frameIndex,
            ThumbnailSize size,
            string newExtension)
        {
            // frameIndex is cast to int both here and when the row is built, so the lookup
            // compares against the same value that an insert stores.
            var entry = await connection.FindAsync<LocalDocumentSnapshotThumbnail>(x =>
                   x.LocalDocumentId == document.LocalId &&
                   x.SnapshotId == snapshotId &&
                   x.FrameIndex == (int)frameIndex &&
                   x.ThumbnailSize == size);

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
                // Only Extension is rewritten; LocalId and the key columns of an existing row stay
                // as first inserted.
                entry.Extension = newExtension;

                await connection.UpdateAsync(entry);
            }
        }

        /// <summary>
        /// Unlike the snapshot helpers, this key has no snapshot id, so each (document, frame,
        /// size) has a single annotation preview row. Saving it replaces Extension, Generation and
        /// NotExist together.
        /// </summary>
        private static async Task SaveDocumentAnnotationPreviewAsync(
            SQLiteConnection connection,
            Document document,
            uint frameIndex,
            ThumbnailSize size,
            string newExtension,
            long generation,
            bool notExist)
        {
            var entry = await connection.FindAsync<LocalDocumentAnnotationThumbnail>(x =>
                   x.LocalDocumentId == document.LocalId &&
                   x.FrameIndex == (int)frameIndex &&
                   x.ThumbnailSize == size);

            // A first save inserts Generation and NotExist as passed, so a row can be created
            // already flagged NotExist.
            if (entry == null)
            {
                entry = new LocalDocumentAnnotationThumbnail
                {
                    LocalId = Guid.NewGuid(),
                    LocalDocumentId = document.LocalId,
                    Extension = newExtension,
                    FrameIndex = (int)frameIndex,
                    ThumbnailSize = size,
                    Generation = generation,
                    NotExist = notExist,
                };

                await connection.InsertAsync(entry);
            }
            else
            {
                entry.Extension = newExtension;
                // Generation is overwritten as given, with no comparison against the stored value;
                // a smaller number replaces a larger one.
                entry.Generation = generation;
                entry.NotExist = notExist;

                await connection.UpdateAsync(entry);
            }
        }

        /// <summary>
        /// Keyed like the snapshot thumbnail, but it also stores NotExist and, unlike the
        /// document-level annotation preview, has no Generation column to set.
        /// </summary>
        private static async Task SaveDocumentSnapshotAnnotationPreviewAsync(
            SQLiteConnection connection,
            Document document,
            long snapshotId,
            uint frameIndex,
            ThumbnailSize size,
            string newExtension,
            bool notExist)
        {
            var entry = await connection.FindAsync<LocalDocumentSnapshotAnnotationThumbnail>(x =>
                   x.LocalDocumentId == document.LocalId &&
                   x.SnapshotId == snapshotId &&
                   x.FrameIndex == (int)frameIndex &&
                   x.ThumbnailSize == size);

            if (entry == null)
            {
                entry = new LocalDocumentSnapshotAnnotationThumbnail
                {
                    LocalId = Guid.NewGuid(),
                    LocalDocumentId = document.LocalId,
                    Extension = newExtension,
                    FrameIndex = (int)frameIndex,
                    ThumbnailSize = size,
                    SnapshotId = snapshotId,
                    NotExist = notExist,
                };

                await connection.InsertAsync(entry);
            }
            else
            {
                // Both mutable fields are replaced on every save, so passing notExist false clears
                // an earlier true.
                entry.Extension = newExtension;
                entry.NotExist = notExist;

                await connection.UpdateAsync(entry);
            }
        }
    }
}
