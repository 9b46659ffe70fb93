/*
 * Extension methods on a SQLite connection that run parameterized SQL for asset thumbnails,
 * temporary asset references, notes and documents. Temporary asset references pass through two
 * flags: IsSaveExperienced is set per asset, then IsUploading is set per note, but only on rows
 * already save-experienced. The uploadable selection and the waste deletion both read only rows
 * with IsUploading set, so the two flag updates must run before them.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Remote;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuataTix.Logic.Services.Local
{
	#region LocalStringView

	public sealed class LocalStringView
	{
		public string Value { get; set; }
	}

	#endregion

	public static partial class LocalDatabaseQueryExtension
	{
		#region Thumbnail

		public static async Task<LocalAssetThumbnail> FindLocalAssetThumbnailAsync(
			this SQLiteConnection connection, Guid assetId, int frameIndex, ThumbnailSize size)
		{
			var results = await connection.QueryAsync<LocalAssetThumbnail>(
				"select * from AssetThumbnails where LocalAssetId = ? and FrameIndex = ? and ThumbnailSize = ?",
				assetId, frameIndex, size);

			// Returns null when no thumbnail matches the asset, frame and size; if several match,
			// the query sets no order to decide which one is taken.
			return results.FirstOrDefault();
		}

		#endregion

		#region TemporaryAssetReference

		public static async Task<int> SetSaveExperiencedToTemporaryAssetReferencesAsync(
			this SQLiteConnection connection, Guid localAssetId)
		{
			// Flags every reference to the asset whatever its note; the return value is the
			// affected row count, which is 0 when none exist.
			var result = await connection.ExecuteAsync(@"update TemporaryAssetReferences set IsSaveExperienced = 1 where LocalAssetId = ?", localAssetId);

			Log.DebugFormat(Log.Current(), "Set SaveExperienced to TemporaryAssetReferences count={0}", result);

			return result;
		}

		public static async Task<int> SetUploadingToTemporaryAssetReferencesAsync(
			this SQLiteConnection connection, Guid noteId)
		{
			// Rows not yet save-experienced stay unflagged, which keeps them out of the later
			// select and delete.
			var result = await connection.ExecuteAsync(@"update TemporaryAssetReferences set IsUploading = 1 where LocalNoteId = ? and IsSaveExperienced <> 0", noteId);

			Log.DebugFormat(Log.Current(), "Set Uploading to TemporaryAssetReferences count={0}", result);

			return result;
		}

		public static async Task<int> DeleteWasteTemporaryAssetReferencesAsync(
			this SQLiteConnection connection, Guid noteId)
		{
			// Only this note's rows flagged as uploading are removed; its other rows stay.
			var result = await connection.ExecuteAsync(@"delete from TemporaryAssetReferences where LocalNoteId = ? and IsUploading <> 0", noteId);

			Log.DebugFormat(Log.Current(), "Delete TemporaryAssetReferences count={0}", result);

			return result;
		}

		public static async Task<List<LocalTemporaryAssetReference>> SelectUploadableTemporaryAssetReferenceAsync(
			this SQLiteConnection connection, Guid noteId)
		{
			// Keeps the note's uploading rows whose asset no other note references and whose asset
			// row is absent or has RemoteId equal to Guid.Empty; for example, an asset referenced
			// by notes N1 and N2 is left out for N1 even when its row there is flagged.
			var results =
				await connection.QueryAsync<LocalTemporaryAssetReference>(
					// 自身が保存済みで
					// かつ別のノートと関連付いていなくて
					// かつすでにエクスペリした資産ではないもの
					@"select * from TemporaryAssetReferences as a where a.LocalNoteId = ? and a.IsUploading <> 0 and not exists(" +
					@" select * from TemporaryAssetReferences as b where a.LocalAssetId = b.LocalAssetId and a.LocalNoteId <> b.LocalNoteId" +
					@" ) and not exists (" +
					@" select * from Assets c where a.LocalAssetId = c.LocalId and c.RemoteId <> ?" +
					@" )", noteId, Guid.Empty);

			return results;
		}

		/// <summary>
		/// EXISTS returns each local-only asset once, even when several of its references are
		/// unflagged.
		/// </summary>
		public static async Task<List<LocalAsset>> SelectLocalAssetAppearedInOutOfTransactionAsync(
			this SQLiteConnection connection)
		{
			// エクスペリしていない TemporaryAssetReferences を参照する資産を得る
			var results =
				await connection.QueryAsync<LocalAsset>(
					@"select * from assets a where a.RemoteId = ? and exists ( select * from TemporaryAssetReferences b where a.LocalId = b.LocalAssetId and b.IsSaveExperienced = 0 )", Guid.Empty);

			return results;
		}

		#endregion

		#region Note

		public static async Task<List<LocalNote>> FindLocalNotes(
			this SQLiteConnection connection, IEnumerable<Guid> noteIds)
		{
			// Each Guid is boxed to object so the array is passed as the argument list, one value
			// per placeholder.
			var noteIdArray = noteIds.Select(entry => (object)entry).ToArray();
			
			// Three ids give "?,?,?", one placeholder per id.
			var inValues = string.Join(",", Enumerable.Repeat("?", noteIdArray.Length));

			var sql = string.Format("select * from Notes where LocalId in ({0})", inValues);

			var results = await connection.QueryAsync<LocalNote>(sql, noteIdArray);

			return results;
		}

		#endregion

		#region Account

		public static async Task<LocalDocument> FindLocalDocumentByRemoteId(
			this SQLiteConnection connection, ServerInformation serverInformation, long remoteDocumentId)
		{
			// The remote id is matched together with the server URI, so equal ids from different
			// servers resolve to different rows; null when none match.
			var results = await connection.QueryAsync<LocalDocument>(
				"select * from Documents where ServerUri = ? and RemoteId = ? ",
				serverInformation.UriString, remoteDocumentId);

			return results.FirstOrDefault();
		}

		#endregion

		public static async Task DeleteDocumentAsync(
			this SQLiteConnection connection, Guid documentId)
		{
			// The document row is deleted by key, then its rows in four thumbnail tables; the
			// calls are awaited one after another with no transaction here, so a failure midway
			// leaves earlier deletions in place.
			await connection.DeleteAsync<LocalDocument>(documentId);

			await connection.ExecuteAsync("delete from DocumentThumbnails where LocalDocumentId = ?", documentId);

			await connection.ExecuteAsync("delete from DocumentAnnotationThumbnails where LocalDocumentId = ?", documentId);

			await connection.ExecuteAsync("delete from DocumentSnapshotThumbnails where LocalDocumentId = ?", documentId);

			await connection.ExecuteAsync("delete from DocumentSnapshotAnnotationThumbnails where LocalDocumentId = ?", documentId);
		}
	}
}
