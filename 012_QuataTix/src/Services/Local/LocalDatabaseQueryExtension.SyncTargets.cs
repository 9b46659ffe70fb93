/*
 * Holds the local SQLite queries used for sync and for trimming the cache. Note queries are always
 * limited to the signed-in user by both server URI and user id, so notes of other accounts or
 * servers on the device are left untouched. The asset and document lookups each return just the
 * least recently accessed row older than ten minutes, or null when none qualifies, and pair with
 * the delete methods that remove that row and its dependent rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SQLite;
using QuataTix.Models.Local.Entities;
using DravoNia.Logging;
using QuataTix.Models.Remote;


namespace QuataTix.Services.Local
{
    public static partial class LocalDatabaseQueryExtension
    {
        /// <summary>
        /// Both branches keep non-deleted notes with a nonzero IsConflicted for this user;
        /// shouldModified adds the IsModified filter. The whole result set is materialised into a
        /// list.
        /// </summary>
        public async static Task<List<LocalNote>> FetchLocalUploadingTargetNotes(
            this SQLiteConnection connection, ISignedInUser signedInUser, bool shouldModified = false)
        {
            
            List<LocalNote> localnotes;
            
            if (shouldModified)
            {
                localnotes = (await connection.QueryAsync<LocalNote>
                ("select * from Notes where IsDeleted = 0 and IsModified <> 0 and IsConflicted <> 0 and ServerUri = ? and UserSerial = ?",
                    signedInUser.ServerInformation.UriString,
                    signedInUser.PersonalUser.Id)).ToList();
            }
            else
            {
                localnotes = (await connection.QueryAsync<LocalNote>
                ("select * from Notes where IsDeleted = 0 and IsConflicted <> 0 and ServerUri = ? and UserSerial = ?",
                    signedInUser.ServerInformation.UriString,
                    signedInUser.PersonalUser.Id)).ToList();
            }
            

            return localnotes;
        }

        /// <summary>
        /// Returns one deleted note per call, the one with the oldest LastAccessedAt, or null when
        /// this user has none.
        /// </summary>
        public async static Task<LocalNote> FetchLocalDeletingTargetNote(this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            return (await connection.QueryAsync<LocalNote>
                    ("select * from Notes where IsDeleted <> 0 and ServerUri = ? and UserSerial = ? order by LastAccessedAt limit 1 ",
                    signedInUser.ServerInformation.UriString,
                    signedInUser.PersonalUser.Id)).FirstOrDefault();
        }

        /// <summary>
        /// Reads the largest Order among this user's live, non-missing notes in the course, through
        /// CountAsync's scalar result.
        /// </summary>
        public async static Task<int> GetNextOrderAsync(this SQLiteConnection connection, Guid courseId, ISignedInUser signedInUser)
        {
                return await connection.CountAsync(
                    @"select max(""Order"") from Notes where LocalCourseId = ? and ServerUri = ? and UserSerial = ? and IsDeleted = 0 and IsMissing = 0",
                    courseId, 
                    signedInUser.ServerInformation.UriString,
                    signedInUser.PersonalUser.Id);

        }

        /// <summary>
        /// Flags only notes that carry a nonzero RemoteId, so notes never given a server id keep
        /// IsMissing as it was. Returns the number of rows updated.
        /// </summary>
        public async static Task<int> MarkMissingAsync(this SQLiteConnection connection, Guid courseId, ISignedInUser signedInUser)
        {
            return await connection.ExecuteAsync(@"update Notes set IsMissing = 1 where LocalCourseId = ? and ServerUri = ? and UserSerial = ? and RemoteId <> 0 and IsDeleted = 0", courseId, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
        }

        public async static Task UpdateAssetRemoteIdAsync(this SQLiteConnection connection, Guid remoteId, DateTime localModifiedAt, Guid localId)
        {
            // Keyed on LocalId; if no asset row matches, nothing changes.
            await connection.ExecuteAsync(@"update Assets set RemoteId = ?, LocalModifiedAt = ? where LocalId = ?", remoteId, localModifiedAt, localId);
        }

        public async static Task<LocalAsset> FetchOldestCachedAssetAsync(this SQLiteConnection connection)
        {
            // Ten-minute grace window: an asset last accessed nine minutes ago is skipped, one
            // accessed eleven minutes ago may be picked.
            var expireDate = DateTime.UtcNow - TimeSpan.FromMinutes(10);
            // Rows whose RemoteId equals Guid.Empty are never picked.
            return (await connection.QueryAsync<LocalAsset>(@"select * from Assets where RemoteId <> ? and LastAccessedAt < ? order by LastAccessedAt limit 1", Guid.Empty, expireDate)).FirstOrDefault();
        }

        public async static Task DeleteAssetAsync(this SQLiteConnection connection, Guid assetId)
        {

            // Removes the asset row by primary key, then its thumbnail and temporary reference
            // rows, logging each affected-row count.
            Log.DebugFormat(Log.Current(), "Delete Assets count={0}", await connection.DeleteAsync<LocalAsset>(assetId));
 
            Log.DebugFormat(Log.Current(), "Delete AssetThumbnails count={0}", await connection.ExecuteAsync(@"delete from AssetThumbnails where LocalAssetId = ?", assetId));

            Log.DebugFormat(Log.Current(), "Delete TemporaryAssetReferences count={0}", await connection.ExecuteAsync(@"delete from TemporaryAssetReferences where LocalAssetId = ?", assetId));
        }

        public async static Task<LocalDocument> FetchOldestCachedDocumentAsync(this SQLiteConnection connection)
        {
            var expireDate = DateTime.UtcNow - TimeSpan.FromMinutes(10);
            // Unlike assets, documents have no RemoteId condition, so any document past the window
            // qualifies.
            return (await connection.QueryAsync<LocalDocument>(@"select * from Documents where LastAccessedAt < ? order by LastAccessedAt limit 1", expireDate)).FirstOrDefault();
        }

        public async static Task DeleteDocumentAsync(this SQLiteConnection connection, Guid documentId)
        {
            // Pages of the document are removed first, then the document row by primary key.
            await connection.ExecuteAsync(@"delete from Pages where LocalDocumentId = ?", documentId);
            await connection.DeleteAsync<LocalDocument>(documentId);

        }

    }
}
