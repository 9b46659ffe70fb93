/*
 * Extension queries on the local SQLite store that drive note syncing and cleanup: they pick notes
 * ready to upload or in conflict, flag notes for deletion and remove them with their assets and
 * documents, and find assets, documents and temporary asset references left without use. Most note
 * queries are scoped to the signed-in user's server URI and user id. Note deletion takes two
 * steps: a flag is set by ReserveNoteDeletingAsync or ReserveMissingNotesDeletingAsync,
 * PeekDeleteTargetNoteAsync returns one flagged note, and DeleteNoteAsync removes the row.
 * Throughout, a RemoteId of 0 marks a row that has no server copy yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using SQLite;

using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Local.Parameters;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Remote.Parameters;
using Windows.Storage;
using Windows.ApplicationModel.Resources.Core;
using DravoNia.Foundation.Annotations;
using DravoNia.Logging;
using QuataTix.Logic.Utilities;
using DravoNia.UI;



namespace QuataTix.Logic.Services.Local
{
    public static partial class LocalDatabaseQueryExtension
    {
        /// <summary>
        /// アップロードが必要なノートをListします。
        /// </summary>
        public static async Task<List<LocalNote>> ListUploadTargetNotesAsync(this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            // A note qualifies if it is new (RemoteId 0) or edited after its last remote change,
            // and if its body asset, view asset and document all have a remote id. A referenced
            // row still at RemoteId 0 makes its count 1 and holds the note back until that asset
            // or document has a remote id. A reference that matches no row counts 0 and does not
            // block.
            return await connection.QueryAsync<LocalNote>(
                @"select * from Notes n
                where 
                 n.IsDeleted = 0 and
                 n.ServerUri = ? and n.UserSerial = ? and
                 (n.RemoteId = 0 or 
                 (n.RemoteId <> 0 and n.LocalModifiedAt > n.RemoteModifiedAt ))
                 and (select count(*) from Assets as a where a.LocalId = n.LocalBodyAssetId and a.RemoteId = 0) = 0
                 and (select count(*) from Assets as a where a.LocalId = n.LocalViewAssetId and a.RemoteId = 0) = 0
                 and (select count(*) from Documents as d where d.LocalId = n.LocalDocumentId and d.RemoteId = 0) = 0",
                signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id
                );
        }

        /// <summary>
        /// リモートでコンフリクトが発生しているノートをリストします。
        /// </summary>
        public static async Task<List<LocalNote>> ListConflictNotesAsync(this SQLiteConnection connection, bool shouldModified, ISignedInUser signedInUser)
        {
            // shouldModified picks the comparison spliced into the SQL: true returns notes edited
            // locally after their remote timestamp, false returns notes whose local time is equal
            // or older. Unlike the upload query, deleted notes are not filtered out, and the same
            // asset and document checks apply.
            return await connection.QueryAsync<LocalNote>(
                @"select * from Notes n
                where n.ServerUri = ? and n.UserSerial = ? and
                n.LocalModifiedAt " + (shouldModified ? ">" : "<=") + @" n.RemoteModifiedAt
                and (select count(*) from Assets as a where a.LocalId = n.LocalBodyAssetId and a.RemoteId = 0) = 0
                and (select count(*) from Assets as a where a.LocalId = n.LocalViewAssetId and a.RemoteId = 0) = 0
                and (select count(*) from Documents as d where d.LocalId = n.LocalDocumentId and d.RemoteId = 0) = 0",
                signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
        }

        /// <summary>
        /// 削除が必要なノートをListします。
        /// </summary>
        public static async Task<LocalNote> PeekDeleteTargetNoteAsync(this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            // Returns at most one note flagged for deletion for this user and server, so callers
            // take flagged notes one at a time.
            return await connection.FindWithQueryAsync<LocalNote>(
                @"select * from Notes where ServerUri = ? and UserSerial = ? and IsDeleted <> 0 limit 1",
                signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
        }

        /// <summary>
        /// 削除予約を入れます。
        /// </summary>
        public static Task ReserveNoteDeletingAsync(this SQLiteConnection connection, Guid noteId)
        {
            // Only sets the flag. The row stays until DeleteNoteAsync runs, and the flag keeps it
            // out of the upload and local-only listings.
            return connection.ExecuteAsync(@"update Notes set IsDeleted = 1 where LocalId = ?", noteId);
        }

        /// <summary>
        /// 失われていた（リモートから見えなくなっていた）ノートをまとめて削除予約を入れます。
        /// </summary>
        public static Task<Int32> ReserveMissingNotesDeletingAsync(this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            // Turns every note marked by SetMissingToAllNotesAsync for this user and server into a
            // deletion reservation, and returns the number of rows changed.
            return connection.ExecuteAsync(
                @"update Notes set IsDeleted = 1 where IsMissing <> 0 and ServerUri = ? and UserSerial = ? ",
                signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
        }

        /// <summary>
        /// Lists notes in the course that exist only on this device (RemoteId 0), are neither
        /// deleted nor missing, in their stored Order.
        /// </summary>
        public static Task<List<LocalNote>> ListOnlyLocalNotesInCourseAsync(this SQLiteConnection connection, ISignedInUser signedInUser, Guid courseId)
        {
            return connection.QueryAsync<LocalNote>(
                @"select * from Notes where LocalCourseId = ? and ServerUri = ? and UserSerial = ? and IsDeleted = 0 and RemoteId = 0 and IsMissing = 0 order by ""Order""",
                courseId, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
        }

        /// <summary>
        /// Reads the highest Order among the course's non-deleted notes, whether they have a remote
        /// copy or not.
        /// </summary>
        public static async Task<Int32> MaxNoteOrderInCourseAsync(this SQLiteConnection connection, ISignedInUser signedInUser, Guid courseId)
        {
            foreach (var note in await connection.QueryAsync<LocalNote>(
                @"select * from Notes where LocalCourseId = ? and ServerUri = ? and UserSerial = ? and IsDeleted = 0 order by ""Order"" desc limit 1",
                courseId, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id))
            {
                // The query has limit 1 and descending order, so the first row is the maximum, for
                // example Order 7 among notes ordered 3, 5 and 7.
                return note.Order;
            }
            // An empty course yields 0.
            return 0;
        }


        /// <summary>
        /// ノートを削除予約を解除した上で削除する。
        /// </summary>
        public static async Task DeleteNoteAsync(this SQLiteConnection connection, Guid noteId)
        {
            // Asset を消したとき、システム的に Note が参照を失うなら、消してよい。
            foreach (var assetId in await connection.QueryScalarsAsync<Guid>(
                @"SELECT a.LocalId FROM Assets AS a 
                LEFT JOIN Notes AS n ON a.LocalId = n.LocalBodyAssetId OR a.LocalId = n.LocalViewAssetId
                WHERE n.LocalId = ? AND a.SyncingCount = 0
                GROUP BY a.LocalId
                HAVING count(a.LocalId) = 1",
                noteId))
            {
                // Assets in this list are the note's body or view asset with SyncingCount 0.
                // Assets being synced are kept and only lose this note's reference once the note
                // row is gone.
                await connection.DeleteAssetAsync(assetId);
            }
            // Document を消したとき、システム的に Note が参照を失うなら、消してよい。
            foreach (var documentId in await connection.QueryScalarsAsync<Guid>(
                @"SELECT d.LocalId FROM Documents AS d 
                LEFT JOIN Notes AS n ON d.LocalId = n.LocalDocumentId
                WHERE n.LocalId = ? AND d.SyncingCount = 0
                GROUP BY d.LocalId
                ",
                noteId))
            {
                // Documents go through the same path, limited to the note's document and to rows
                // with SyncingCount 0.
                await connection.DeleteDocumentAsync(documentId);
            }
            // The note row goes last, because both queries above find the note's assets and
            // documents through this row.
            await connection.ExecuteAsync(@"delete from Notes where LocalId = ?", noteId);
        }

        /// <summary>
        /// すべてのノートを失われている状態にする。
        /// </summary>
        public static async Task<Int32> SetMissingToAllNotesAsync(this SQLiteConnection connection, ISignedInUser signedInUser, Guid courseId)
        {
            // Marks only the course's notes that have a remote id. Local-only notes are never
            // marked missing and so never reach ReserveMissingNotesDeletingAsync. Returns the
            // number of rows changed.
            return await connection.ExecuteAsync(@"update Notes set IsMissing = 1 where RemoteId <> 0 and ServerUri = ? and UserSerial = ? and LocalCourseId = ?", signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id, courseId);
        }

        public static async Task SetRemoteAssetIdAsync(this SQLiteConnection connection, Guid localId, Guid remoteId, DateTime localModifiedAt)
        {
            // Once RemoteId is non-zero, the asset no longer holds back notes in
            // ListUploadTargetNotesAsync and drops out of ListMissingAssetsAsync.
            await connection.ExecuteAsync(@"update Assets set RemoteId = ?, LocalModifiedAt = ? where LocalId = ?", remoteId, localModifiedAt, localId);
        }

        /// <summary>
        /// 参照するノートが1つもない、かつ最近利用されていないアセットを1つ取ります。
        /// </summary>
        public static async Task<LocalAsset> PeekRecentryUnusedAssetAsync(this SQLiteConnection connection)
        {
            // The left join leaves n.LocalId null only for assets that no note uses as body or
            // view asset. Rows still syncing are skipped, and GROUP BY gives one row per asset.
            return await connection.FindWithQueryAsync<LocalAsset>(
                // 参照を持つかどうか、同期中かどうかで消す
                @"SELECT a.* FROM Assets AS a 
                LEFT JOIN Notes AS n ON a.LocalId = n.LocalBodyAssetId OR a.LocalId = n.LocalViewAssetId 
                WHERE n.LocalId IS NULL AND a.SyncingCount = 0
                GROUP BY a.LocalId
                ");
        }

        /// <summary>
        /// 利用されていないアセットをローカルのデータベースから削除します。
        /// </summary>
        public static async Task DeleteAssetAsync(this SQLiteConnection connection, Guid assetId)
        {
            // Deletes only the Assets row, so thumbnails or temporary references that point at it
            // are untouched here.
            await connection.ExecuteAsync(@"delete from Assets where LocalId = ?", assetId);
        }

        /// <summary>
        /// 参照するノートが1つもないドキュメントを1つ取ります。
        /// </summary>
        public static async Task<LocalDocument> PeekRecentryUnusedDocumentAsync(this SQLiteConnection connection)
        {
            // Same pattern as the asset query, against a note's LocalDocumentId, for documents
            // that are not syncing.
            return await connection.FindWithQueryAsync<LocalDocument>(
                        @"SELECT d.* FROM Documents AS d 
                LEFT JOIN Notes AS n ON d.LocalId = n.LocalDocumentId 
                WHERE n.LocalId IS NULL AND d.SyncingCount = 0
                GROUP BY d.LocalId");
        }

        
        /// <summary>
        /// 利用されていないドキュメントをローカルのデータベースから削除します。
        /// </summary>
        public static async Task DeleteDocumentAsync(this SQLiteConnection connection, Guid documentId)
        {
            // Deletes only the Documents row by its local id.
            await connection.ExecuteAsync(@"delete from Documents where LocalId = ?", documentId);
        }

        /// <summary>
        /// ローカルのデータベースから指定のアセットに関連付けされたサムネイルを取得します。
        /// </summary>
        public static async Task<LocalAssetThumbnail> FindAssetThumbnailAsync(
            this SQLiteConnection connection, 
            Guid assetId, 
            Int32 frameIndex, 
            ThumbnailSize size)
        {
            // The size enum is passed as its integer value, matching the ThumbSize column, and one
            // row is looked up per asset, frame and size.
            return await connection.FindWithQueryAsync<LocalAssetThumbnail>(
                @"SELECT * FROM AssetThumbnails AS a
                WHERE a.LocalAssetId = ? AND FrameIndex = ? AND ThumbSize = ?",
                assetId, frameIndex, (int)size);
        }

        /// <summary>
        /// ノートリストをローカルのデータベースから取得します。
        /// </summary>
        public static async Task<List<LocalNote>> ListNotesAsync(this SQLiteConnection connection, IEnumerable<Guid> noteIds)
        {
            // With no ids the WHERE clause would be empty and invalid SQL, so an empty list is
            // returned without a query.
            if (noteIds.Count() == 0)
            {
                return new List<LocalNote>();
            }

            // Builds one placeholder per id, so the parameter array lines up with them.
            var sb = new StringBuilder();
            sb.Append("select * from Notes where ");
            // For three ids the text becomes "select * from Notes where LocalId = ? or LocalId = ?
            // or LocalId = ? ".
            for (int i = 0; i < noteIds.Count(); i++ )
            {
                if (i > 0){ sb.Append("or "); }
                sb.Append("LocalId = ? ");
            }
            // Each Guid is boxed into the object array that binds the placeholders in order. The
            // sequence is enumerated more than once, so it must yield the same ids each time.
            return await connection.QueryAsync<LocalNote>(sb.ToString(), noteIds.Cast<object>().ToArray());
        }

        /// <summary>
        /// ローカルのドキュメントをリモートのドキュメントから探し出します。
        /// </summary>
        public static async Task<LocalDocument> FindDocumentByRemoteIdAsync(this SQLiteConnection connection, ServerInformation serverInformation, Int64 remoteDocumentId)
        {
            // Matches by server URI and remote id only, with no user filter.
            return await connection.FindWithQueryAsync<LocalDocument>(
                @"select * from Documents where ServerUri = ? and RemoteId = ?",
                serverInformation.UriString, remoteDocumentId
                );
        }
        

        /// <summary>
        /// 一時アセットを使用した記録に、セーブされたことのあるリモートアセットが参照されていることをマークします。
        /// </summary>
        public static async Task<Int32> SetSaveExperiencedToTemporaryAssetReferencesAsync(this SQLiteConnection connection, Guid localAssetId)
        {
            // Flags every temporary reference to this local asset and returns how many rows were
            // updated.
            return await connection.ExecuteAsync(
                @"update TemporaryAssetReferences set AnyRemoteAssetSaveExperienced = 1 where LocalAssetId = ?",
                localAssetId);
        }

        /// <summary>
        /// 一時アセットを使用した記録に、アップロード対象となっていることをマークします。
        /// </summary>
        public static async Task<Int32> SetUploadingToTemporaryAssetReferencesAsync(this SQLiteConnection connection, Guid noteId)
        {
            // Flags every temporary reference recorded for the note as part of an upload.
            return await connection.ExecuteAsync(
                @"update TemporaryAssetReferences set IsUploading = 1 where LocalNoteId = ?",
                noteId);
        }

        /// <summary>
        /// 一時アセットの参照リストを noteId 毎に取ります
        /// </summary>
        public static async Task<List<LocalTemporaryAssetReference>> ListUnreferencedAssetsAsync(this SQLiteConnection connection, Guid noteId)
        {
            // GROUP BY collapses duplicate references so each asset appears once, ordered by
            // CreatedAt, for the given note.
            return await connection.QueryAsync<LocalTemporaryAssetReference>(
                @"SELECT * FROM TemporaryAssetReferences t
                WHERE t.LocalNoteId = ? GROUP BY t.LocalAssetId ORDER BY t.CreatedAt",
                noteId);
        }

        /// <summary>
        /// 一時アセットの参照を noteId 毎にすべて削除します
        /// </summary>
        public static async Task<int> DeleteWasteTemporaryAssetReferencesAsync(this SQLiteConnection connection, Guid noteId)
        {
            // The condition is "!=", so this removes the references of every other note and keeps
            // those of noteId. It returns the number of rows removed.
            return await connection.ExecuteAsync(
                @"delete from TemporaryAssetReferences where LocalNoteId != ?",
                noteId);
        }

        /// <summary>
        /// アセットテーブルに登録されていたがアップロードされなかった物の一覧を取得します。
        /// </summary>
        public static async Task<List<LocalAsset>> ListMissingAssetsAsync(this SQLiteConnection connection)
        {
            // Returns all assets without a remote id, including ones that notes still reference.
            return await connection.QueryAsync<LocalAsset>(
                @"select * FROM Assets a WHERE RemoteId = 0");
        }

    }
}
