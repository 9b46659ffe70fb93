/*
 * Extension methods on SQLiteConnection that delete a document with its thumbnail rows, look up
 * notes and documents, and move temporary asset references through stages. References are marked
 * save-experienced per asset, then uploading per note (only those already save-experienced), then
 * the note's uploading references are queried and deleted. A separate query finds assets with an
 * empty RemoteId that still have references not yet save-experienced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Remote;
using SQLite;

namespace QuataTix.Services.Local
{
    public static partial class LocalDatabaseQueryExtension
    {
        public static async Task DeleteDocumentAndThumbnailsAsync(this SQLiteConnection connection, Guid documentId)
        {
            // The document row is removed by primary key, then each of the four thumbnail tables
            // is cleared by LocalDocumentId.
            await connection.DeleteAsync<LocalDocument>(documentId);
            await connection.ExecuteAsync("delete from DocumentThumbnails where LocalDocumentId = ?", documentId);
            await connection.ExecuteAsync("delete from DocumentAnnotationThumbnails where LocalDocumentId = ?", documentId);
            await connection.ExecuteAsync("delete from DocumentSnapshotThumbnails where LocalDocumentId = ?", documentId);
            await connection.ExecuteAsync("delete from DocumentSnapshotAnnotationThumbnails where LocalDocumentId = ?", documentId);
        }

        public static async Task<List<LocalNote>> FindNotesAsync(this SQLiteConnection connection, IEnumerable<Guid> noteIds)
        {
            // Each Guid is boxed to object so the array can be passed as the query's parameter
            // list. The placeholder list gets one "?" per id, so three ids give "in (?,?,?)".
            var incides = noteIds.Select(entry => (object) entry).ToArray();
            var indexesString = String.Join(",", Enumerable.Repeat("?", incides.Length));
            var query = String.Format("select * from Notes where LocalId in ({0})", indexesString);
            return await connection.QueryAsync<LocalNote>(query, incides);
        }

        public static async Task<LocalDocument> FindLocalDocumentByRemoteDocumentIdAsync(this SQLiteConnection connection, ServerInformation serverInformation, long remoteDocumentId)
        {
            var documents = await connection.QueryAsync<LocalDocument>(
                "select * from Documents where ServerUri = ? and RemoteId = ? ", serverInformation.UriString, remoteDocumentId);
            // Null when no document matches both the server URI and the remote id.
            return documents.FirstOrDefault();
        }

        public static async Task<int> SetSaveExperiencedToTemporaryAssetReferencesAsync(this SQLiteConnection connection, Guid localAssetId)
        {
            int count = await connection.ExecuteAsync("update TemporaryAssetReferences set IsSaveExperienced = 1 where LocalAssetId = ?", localAssetId);
            Log.Current().DebugFormat("Set SaveExperienced to TemporaryAssetReferences count={0}", count);
            return count;
        }

        public static async Task<int> SetUploadingToTemporaryAssetReferencesAsync(this SQLiteConnection connection, Guid noteId)
        {
            // References not yet save-experienced keep their IsUploading value, so they are left
            // out of the later uploading query and delete.
            int count = await connection.ExecuteAsync("update TemporaryAssetReferences set IsUploading = 1 where LocalNoteId = ? and IsSaveExperienced <> 0", noteId);
            Log.Current().DebugFormat("Set Uploading to TemporaryAssetReferences count={0}", count);
            return count;
        }

        public static async Task<List<LocalTemporaryAssetReference>> FindUploadingTemporaryAssetReferencesAsync(this SQLiteConnection connection, Guid noteId)
        {
            // Keeps the note's uploading references whose asset no other note references, and
            // whose Assets row, if one exists, still has an empty RemoteId. A reference with no
            // Assets row also qualifies.
            return await connection.QueryAsync<LocalTemporaryAssetReference>(
                "select * from TemporaryAssetReferences as a where a.LocalNoteId = ? and a.IsUploading <> 0 and not exists( select * from TemporaryAssetReferences as b where a.LocalAssetId = b.LocalAssetId and a.LocalNoteId <> b.LocalNoteId ) and not exists ( select * from Assets c where a.LocalAssetId = c.LocalId and c.RemoteId <> ? )", noteId, Guid.Empty);
        }

        public static async Task<int> DeleteWasteTemporaryAssetReferencesAsync(this SQLiteConnection connection, Guid noteId)
        {
            // Deletes every uploading reference of the note, without the sharing and RemoteId
            // filters used by FindUploadingTemporaryAssetReferencesAsync.
            int count = await connection.ExecuteAsync("delete from TemporaryAssetReferences where LocalNoteId = ? and IsUploading <> 0", noteId);
            Log.Current().DebugFormat("Delete TemporaryAssetReferences count={0}", count);
            return count;
        }

        public static async Task<List<LocalAsset>> FindNotSavedExperiencedAssetsAsync(this SQLiteConnection connection)
        {
            // Matches assets whose RemoteId equals Guid.Empty and that have at least one reference
            // with IsSaveExperienced still 0.
            return await connection.QueryAsync<LocalAsset>(
                @"select * from assets a where a.RemoteId = ? and exists ( select * from TemporaryAssetReferences b where a.LocalId = b.LocalAssetId and b.IsSaveExperienced = 0 )", Guid.Empty);
        }
    }
}
