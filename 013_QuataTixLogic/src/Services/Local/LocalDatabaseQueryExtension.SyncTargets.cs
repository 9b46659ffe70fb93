/*
 * Extension methods on the SQLite connection that read and change the Notes, Assets and Documents
 * tables. Note queries are limited to the signed-in user's server URI and user id. Assets and
 * documents are picked one at a time, least recently accessed first, and only after ten minutes
 * without access. Deleting an asset also removes its thumbnail and temporary reference rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using QuataTix.Logic.Models.Local;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Remote.LegacyEntities;

using DravoNia.Logging;

using SQLite;

namespace QuataTix.Logic.Services.Local
{
    public static partial class LocalDatabaseQueryExtension
    {
        /// <summary>
        /// Both queries skip deleted notes and return notes flagged as conflicted. When
        /// shouldModified is true, a note must also be flagged as modified, so conflicted notes
        /// without local edits are left out.
        /// </summary>
        public static async Task<List<LocalNote>> GetAnyConflictedNotesAsync(this SQLiteConnection connection, ISignedInUser signedInUser, bool shouldModified)
        {
            if (shouldModified)
            {
                return (await connection.QueryAsync<LocalNote>("select * from Notes where IsDeleted = 0 and IsModified <> 0 and IsConflicted <> 0 and ServerUri = ? and UserSerial = ?", signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id)).ToList();
            }
            else
            {
                return (await connection.QueryAsync<LocalNote>("select * from Notes where IsDeleted = 0 and IsConflicted <> 0 and ServerUri = ? and UserSerial = ?", signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id)).ToList();
            }
        }

        public static async Task<LocalNote> GetAnyDeletedNoteAsync(this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            // Ascending order on LastAccessedAt with limit 1 returns the deleted note accessed
            // longest ago; FirstOrDefault gives null when the user has no deleted notes.
            return (await connection.QueryAsync<LocalNote>("select * from Notes where IsDeleted <> 0 and ServerUri = ? and UserSerial = ? order by LastAccessedAt limit 1 ", signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id)).FirstOrDefault();
        }

        public static async Task<int> GetMaxLocalNoteOrderCount(this SQLiteConnection connection, Guid courseId, ISignedInUser signedInUser)
        {
            // "Order" is double-quoted because ORDER is a reserved SQL word. The scalar is the
            // highest order value among the course's notes that are neither deleted nor missing.
            return await connection.CountAsync("select max(\"Order\") from Notes where LocalCourseId = ? and ServerUri = ? and UserSerial = ? and IsDeleted = 0 and IsMissing = 0", courseId, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
        }

        public static async Task DeleteNoteAsync(this SQLiteConnection connection, Guid noteId)
        {
            await connection.ExecuteAsync("delete from Notes where LocalId = ?", noteId);
        }

        /// <summary>
        /// Only notes with a nonzero RemoteId are flagged, so notes that never received a remote id
        /// keep IsMissing unchanged. The return value is the number of rows updated.
        /// </summary>
        public static async Task<int> SetMissingToMissedNotesAsync(this SQLiteConnection connection, Guid courseId, ISignedInUser signedInUser)
        {
            return await connection.ExecuteAsync("update Notes set IsMissing = 1 where LocalCourseId = ? and ServerUri = ? and UserSerial = ? and RemoteId <> 0 and IsDeleted = 0", courseId, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
        }

        /// <summary>
        /// Writes the remote id and the modification time together on the asset row whose LocalId
        /// matches.
        /// </summary>
        public static async Task SetRemoteIdToLocalAssetAsync(this SQLiteConnection connection, Guid remoteId, DateTime localModifiedAt, Guid localId)
        {
            await connection.ExecuteAsync("update Assets set RemoteId = ?, LocalModifiedAt = ? where LocalId = ?", remoteId, localModifiedAt, localId);
        }

        public static async Task<LocalAsset> GetAnyDirtyAssetAsync(this SQLiteConnection connection)
        {
            // A cutoff ten minutes back: an asset last accessed at 12:00
            // UTC becomes eligible from 12:10 UTC on.
            var cutoffTime = DateTime.UtcNow - TimeSpan.FromMinutes(10.0);

            // Assets whose RemoteId still equals Guid.Empty never qualify. Of the rest, the one
            // idle longest is returned, or null if none passed the cutoff.
            var assets = await connection.QueryAsync<LocalAsset>("select * from Assets where RemoteId <> ? and LastAccessedAt < ? order by LastAccessedAt limit 1", Guid.Empty, cutoffTime);
            var asset = assets.FirstOrDefault();

            return asset;
        }

        public static async Task DeleteAssetAsync(this SQLiteConnection connection, Guid assetId)
        {
            // Each of the three deletes reports an affected-row count, which is logged.
            var result0 = await connection.DeleteAsync<LocalAsset>(assetId);

            Log.DebugFormat("Delete Assets count={0}", result0);

            // The thumbnail and temporary-reference deletes remove rows keyed by LocalAssetId, so
            // none point at the removed asset.
            var result1 = await connection.ExecuteAsync("delete from AssetThumbnails where LocalAssetId = ?", assetId);

            Log.DebugFormat("Delete AssetThumbnails count={0}", result1);

            var result2 = await connection.ExecuteAsync("delete from TemporaryAssetReferences where LocalAssetId = ?", assetId);

            Log.DebugFormat("Delete TemporaryAssetReferences count={0}", result2);
        }

        public static async Task<LocalDocument> GetAnyDirtyDocumentAsync(this SQLiteConnection connection)
        {
            var cutoffTime = DateTime.UtcNow - TimeSpan.FromMinutes(10.0);

            // Unlike the asset query there is no RemoteId condition: any document idle past the
            // cutoff can be returned.
            var documents = await connection.QueryAsync<LocalDocument>("select * from Documents where LastAccessedAt < ? order by LastAccessedAt limit 1", cutoffTime);
            var document = documents.FirstOrDefault();

            return document;
        }

        public static async Task DeleteDocumentAsync(this SQLiteConnection connection, Guid documentId)
        {
            // Rows are matched on the Id column, not on a LocalId column as in the note and asset
            // deletes.
            var result0 = await connection.ExecuteAsync("delete from Documents where Id = ?", documentId);
        }
    }
}
