/*
 * Extension methods on SQLiteConnection for two-phase note deletion and for lookups of assets,
 * documents, thumbnails, subjects and course views. Most queries limit rows to the signed-in user
 * by pairing the server URI string with the personal user Id. To delete a note,
 * ReserveNoteDeletingAsync or ReserveMissingNotesDeletingAsync first sets IsDeleted.
 * PeekDeleteTargetNoteAsync then hands out one marked row at a time, and DeleteNoteAsync removes
 * the row itself. SetMissingToAllNotesAsync flags a course's notes with IsMissing, which
 * ReserveMissingNotesDeletingAsync reads. Assets and documents count as unused when no NoteAssets
 * or NoteDocuments row links to them.
 */
using DravoNia.UI;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Local.Views;
using QuataTix.Models.Remote;
using QuataTix.Services.Remote;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuataTix.Services.Local
{
	/// <summary>
	/// ローカル・データベース・コネクションに向けた拡張メソッドを提供します。
	/// </summary>
	public static partial class LocalDatabaseQueryExtension
	{
		/// <summary>
		/// 削除対象のノートを一つ返します。
		/// </summary>
		/// <param name="connection"></param>
		/// <param name="signedInUser"></param>
		/// <returns></returns>
		public static async Task<LocalNote> PeekDeleteTargetNoteAsync( this SQLiteConnection connection, ISignedInUser signedInUser )
		{
			var serverUri = signedInUser.ServerInformation.UriString;
			var userSerial = signedInUser.PersonalUser.Id;
			// Rows with IsMissing set are excluded, so notes marked by
			// ReserveMissingNotesDeletingAsync never come back here. With limit 1 the caller must
			// remove or unmark each returned row, or the next peek returns that same row again.
			var result = await connection.QueryAsync<LocalNote>( "select * from Notes where ServerUri = ? and UserSerial = ? and IsDeleted <> 0 and IsMissing = 0 limit 1", serverUri, userSerial );
			// Null once no marked row remains for this user.
			return result.FirstOrDefault();
		}
	
		/// <summary>
		/// ノートを削除します。
		/// 該当の行には削除マークが付くだけで、サーバーに対する送信が完了するまで、
		/// レコード自体の削除は行われません。
		/// クリーンナップAPIの中で、該当の行を探して、サーバーに削除リクエストを投げます。
		/// </summary>
		public static async Task ReserveNoteDeletingAsync( this SQLiteConnection connection, Guid noteId )
		{
			// Matched by LocalId alone, with no server or user filter. The row stays in the table
			// but drops out of the queries below that require IsDeleted = 0.
			var sql = "update Notes set IsDeleted = 1 where LocalId = ?";
			await connection.ExecuteAsync( sql, noteId );
		}

		/// <summary>
		/// サーバー側に削除されたフラグ(IsMissing=True)が立っているノートに
		/// 削除をマークする
		/// </summary>
		public static async Task<int> ReserveMissingNotesDeletingAsync( this SQLiteConnection connection, ISignedInUser signedInUser )
		{
			var serverUri = signedInUser.ServerInformation.UriString;
			var userSerial = signedInUser.PersonalUser.Id;
			// Only rows already flagged IsMissing are marked. Because PeekDeleteTargetNoteAsync
			// requires IsMissing = 0, these rows are not handed to it.
			var sql = "update Notes set IsDeleted = 1 where IsMissing <> 0 and ServerUri = ? and UserSerial = ? ";
			// ExecuteAsync returns the number of rows updated; it is 0 when none were missing.
			return await connection.ExecuteAsync( sql, serverUri, userSerial );
		}

		/// <summary>
		/// ローカルのみに存在するノートの一覧を返します。
		/// </summary>
		/// <returns></returns>
		public static async Task<List<LocalNote>> ListOnlyLocalNotesInCourseAsync( this SQLiteConnection connection, ISignedInUser signedInUser, Guid courseId )
		{
			var serverUri = signedInUser.ServerInformation.UriString;
			var userSerial = signedInUser.PersonalUser.Id;

			// RemoteId = 0 picks notes that have no server id yet. Order is quoted because it is
			// an SQL keyword.
			var sql = "select * from Notes where LocalCourseId = ? and ServerUri = ? and UserSerial = ? and IsDeleted = 0 and RemoteId = 0 and IsMissing = 0 order by \"Order\"";
			return await connection.QueryAsync<LocalNote>( sql, courseId, serverUri, userSerial );
		}
		
		/// <summary>
		/// 指定の授業の「並び順」の最大値を求めます。
		/// </summary>
		public static async Task<Int32> MaxNoteOrderInCourseAsync( this SQLiteConnection connection, ISignedInUser signedInUser, Guid courseId )
		{
			var serverUri = signedInUser.ServerInformation.UriString;
			var userSerial = signedInUser.PersonalUser.Id;

			// MAX over no rows is NULL, so ifnull turns an empty course into 0. For example, notes
			// with Order 3 and 7 give 7, and no live notes give 0.
			var sql = "select ifnull(MAX(\"Order\"), 0) from Notes where LocalCourseId = ? and ServerUri = ? and UserSerial = ? and IsDeleted = 0 and IsMissing = 0";
			return await connection.ExecuteScalarAsync<Int32>( sql, courseId, serverUri, userSerial );
		}

		/// <summary>
		/// ローカル上のノートを削除します
		/// </summary>
		public static async Task DeleteNoteAsync( this SQLiteConnection connection, Guid noteId )
		{
			// A physical delete, unlike the IsDeleted mark set by ReserveNoteDeletingAsync.
			var sql = "DELETE FROM Notes WHERE LocalId = ?";
			await connection.ExecuteAsync( sql, noteId );
		}

		/// <summary>
		/// ノートのMissingフラグを1に。馬鹿のようだけど。。。
		/// </summary>
		/// <param name="connection"></param>
		/// <param name="signedInUser"></param>
		/// <param name="courseId"></param>
		/// <returns></returns>
		public static async Task<int> SetMissingToAllNotesAsync( this SQLiteConnection connection, ISignedInUser signedInUser, Guid courseId )
		{
			var serverUri = signedInUser.ServerInformation.UriString;
			var userSerial = signedInUser.PersonalUser.Id;
			// Every note of the course for this user is flagged, including ones already marked
			// deleted. The returned value is the count of updated rows.
			var sql = "update Notes set IsMissing = 1 where LocalCourseId = ? and ServerUri = ? and UserSerial = ?";
			return await connection.ExecuteAsync( sql, courseId, serverUri, userSerial );
		}

		/// <summary>
		/// リモートアセットの識別番号をアップデートします
		/// </summary>
		/// <param name="connection"></param>
		/// <param name="localId"></param>
		/// <param name="remoteId"></param>
		/// <param name="localModifiedAt"></param>
		/// <returns></returns>
		public static async Task SetRemoteAssetIdAsync( this SQLiteConnection connection, Guid localId, Guid remoteId, DateTime localModifiedAt )
		{
			var sql = "UPDATE Assets SET RemoteId = ?, LocalModifiedAt = ? WHERE LocalId = ?";
			// The time is stored as DateTime.Ticks, counted in 100-nanosecond units since
			// 0001-01-01, rather than as a DateTime value.
			var modifiedTime = localModifiedAt.Ticks;
			await connection.ExecuteAsync( sql, remoteId, modifiedTime, localId );
		}

		/// <summary>
		/// 使用されていない、最も古いアセットを検出して返します
		/// </summary>
		/// <param name="connection"></param>
		/// <returns></returns>
		public static async Task<LocalAsset> PeekRecentryUnusedAssetAsync( this SQLiteConnection connection )
		{
			// The correlated subquery only tests whether a link exists, so the column it selects
			// does not matter. Ascending CreatedAt puts the oldest unlinked asset first. The
			// result is null when every asset is linked.
			var sql = "select * from Assets as A where not exists( select A.LocalId from NoteAssets where NoteAssets.LocalAssetId = A.LocalId ) order by A.CreatedAt limit 1";
			var list = await connection.QueryAsync<LocalAsset>( sql );
			return list.FirstOrDefault();
		}

		/// <summary>
		/// 使用されていない、最も古いドキュメントを検出して返します
		/// </summary>
		/// <param name="connection"></param>
		/// <returns></returns>
		public static async Task<LocalDocument> PeekRecentryUnusedDocumentAsync( this SQLiteConnection connection )
		{
			// Same as the asset query, using NoteDocuments links. The result is null when every
			// document is referenced.
			var sql = "select * from Documents as A where not exists( select A.LocalId from NoteDocuments where NoteDocuments.LocalDocumentId = A.LocalId ) order by A.CreatedAt limit 1";
			var list = await connection.QueryAsync<LocalDocument>( sql );
			return list.FirstOrDefault();
		}

		/// <summary>
		/// アセットからサムネイルを検索してくる
		/// </summary>
		/// <param name="connection"></param>
		/// <param name="assetId"></param>
		/// <param name="frameIndex"></param>
		/// <param name="size"></param>
		/// <returns></returns>
		public static async Task<LocalAssetThumbnail> FindAssetThumbnailAsync( this SQLiteConnection connection, Guid assetId, int frameIndex, ThumbnailSize size )
		{
			var sql = "select * from AssetThumbnails where LocalAssetId = ? and FrameIndex = ? and ThumbnailSize = ?";
			// All three keys must match. Null when no thumbnail exists for that frame and size.
			var list = await connection.QueryAsync<LocalAssetThumbnail>( sql, assetId, frameIndex, size );
			return list.FirstOrDefault();
		}

		/// <summary>
		/// すでに作成されているノートを列挙します
		/// </summary>
		/// <param name="noteIds"></param>
		/// <returns></returns>
		public static async Task<List<LocalNote>> ListNotesAsync( this SQLiteConnection connection, IEnumerable<Guid> noteIds )
		{
			var notes = new List<LocalNote>();
			// One query is run per id, and the results keep the input order. Ids with no row are
			// skipped silently. Duplicate ids give duplicate entries, and an empty input returns
			// an empty list without touching the database.
			foreach ( var noteId in noteIds ) {
				var notesQuery = "SELECT * FROM Notes WHERE LocalId = ?";
				var existNotes = await connection.QueryAsync<LocalNote>( notesQuery, noteId );

				if ( 0 < existNotes.Count ) {
					notes.AddRange( existNotes );
				}
			}

			return notes;
		}


		/// <summary>
		/// ドキュメントをサーバーの識別IDから逆算して探してくる
		/// </summary>
		/// <returns></returns>
		public static async Task<LocalDocument> FindDocumentByRemoteIdAsync( this SQLiteConnection connection, ServerInformation serverInformation, long remoteDocumentId )
		{
			// Scoped by server only, not by user, so the first matching row from any user on that
			// server is returned.
			var sql = "select * from Documents where ServerUri = ? and RemoteId = ?";
			var list = await connection.QueryAsync<LocalDocument>( sql, serverInformation.UriString, remoteDocumentId );
			return list.FirstOrDefault();
		}
		

		/// <summary>
		/// 自分が所有者かどうかに応じた科目一覧を返します。
		/// </summary>
		/// <returns></returns>
		public static async Task<List<LocalSubject>> ListAppropriateSubjectsAsync( 
			this SQLiteConnection connection, ISignedInUser signedInUser, bool isOwn )
		{
			// Delegates to ListOwnSubjectsAsync or ListNotOwnSubjectsAsync depending on isOwn.
			if ( isOwn ) {
				return await connection.ListOwnSubjectsAsync( signedInUser );
			}
			else {
				return await connection.ListNotOwnSubjectsAsync( signedInUser );
			}
		}

		public static async Task<List<LocalSubject>> ListSubjectInYearAsync(
			this SQLiteConnection connection, ISignedInUser signedInUser, string year )
		{
			// Keeps subjects that have at least one archived, not-own, in-school course in the
			// given year, sorted by name. CreatedAt holds ticks, so dividing by 10000000 gives
			// seconds since year 1. Subtracting 62135596800 gives Unix seconds. For example,
			// 635556672000000000 becomes 1420070400, which is 2015-01-01 UTC; its local year can
			// differ near midnight. Courses with a zero or null CreatedAt are counted only when
			// year is '2014'.
			var sql = 
				"select S.* from Subjects S where exists(\r\n" +
				"select LocalSubjectId from (\r\n" +
				"select LocalSubjectId from Courses \r\n" +
				"where ServerUri = ? and UserSerial = ? and IsArchive <> 0 and IsOwn = 0 and InSchool <> 0 and CreatedAt <> 0 and strftime('%Y', CreatedAt / 10000000 - 62135596800, 'unixepoch', 'localtime') = ?\r\n" +
				"union\r\n" +
				"select LocalSubjectId from Courses \r\n" +
				"where ServerUri = ? and UserSerial = ? and IsArchive <> 0 and IsOwn = 0 and InSchool <> 0 and (CreatedAt = 0 or CreatedAt is null ) and '2014' = ?\r\n" +
				") C where S.LocalId = C.LocalSubjectId ) order by S.Name";

			// Each branch of the union has its own three placeholders, so the server, user and
			// year values are passed twice in that order.
			return await connection.QueryAsync<LocalSubject>( sql, 
				signedInUser.ServerInformation.UriString, 
				signedInUser.PersonalUser.Id, 
				year,
				signedInUser.ServerInformation.UriString, 
				signedInUser.PersonalUser.Id, 
				year
				);
		}

		/// <summary>
		/// <seealso cref="Models.Local.Views.LocalCourseView"/>で定義されているクエリ呼ばれる、ビューの列挙を表すメソッド。
		/// Fluentなビュー列挙メソッド。
		/// </summary>
		/// <returns></returns>
		public static async Task<LocalCourseView> FirstCourseViewAsync( this SQLiteConnection connection, Guid courseId )
		{
			// An empty id returns the view from CreateFreeCourseView without querying the
			// database.
			if ( courseId == Guid.Empty ) {
				return CreateFreeCourseView();
			}

			// Inner join across three tables: the course matches only if its subject row and user
			// group row both exist.
			var sql = @"select 
 s.LocalId as LocalSubjectId,
 s.RemoteId as RemoteSubjectId, 
 s.Name as SubjectName, 
 c.LocalId as LocalCourseId, 
 c.RemoteId as RemoteCourseId, 
 g.LocalId as LocalUserGroupId, 
 g.RemoteId as RemoteUserGroupId, 
 g.Name as UserGroupName,
 c.IsOwn as IsOwn,
 c.CreatedAt as CreatedAt,
 c.IsArchive as IsArchive
 from Courses c, Subjects s, UserGroups g
 where c.LocalId = ? and c.LocalSubjectId = s.LocalId and c.LocalUserGroupId = g.LocalId";
			var list = await connection.QueryAsync<LocalCourseView>( sql, courseId );
			// First throws InvalidOperationException when the course or its joined subject or
			// group row is absent, unlike the FirstOrDefault lookups above.
			return list.First();
		}


		/// <summary>
		/// <seealso cref="Models.Local.Views.LocalCourseView"/>で定義されているクエリ呼ばれる、ビューの列挙を表すメソッド。
		/// Fluentなビュー列挙メソッド。
		/// </summary>
		/// <returns></returns>
		public static async Task<LocalCourseView> FirstCourseViewAsync( this SQLiteConnection connection, long courseId, ISignedInUser signedInUser )
		{
			// This overload finds the course by its server-side RemoteId, scoped to the signed-in
			// user's server and user serial.
			var sql = @"select 
 s.LocalId as LocalSubjectId,
 s.RemoteId as RemoteSubjectId, 
 s.Name as SubjectName, 
 c.LocalId as LocalCourseId, 
 c.RemoteId as RemoteCourseId, 
 g.LocalId as LocalUserGroupId, 
 g.RemoteId as RemoteUserGroupId, 
 g.Name as UserGroupName,
 c.IsOwn as IsOwn,
 c.CreatedAt as CreatedAt,
 c.IsArchive as IsArchive
 from Courses c, Subjects s, UserGroups g
 where c.RemoteId = ? and c.ServerUri = ? and c.UserSerial = ? and c.LocalSubjectId = s.LocalId and c.LocalUserGroupId = g.LocalId";
			var list = await connection.QueryAsync<LocalCourseView>( sql, courseId, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id );
			// Throws the same way as the Guid overload when no course matches.
			return list.First();
		}

		/// <summary>
		/// アセット一覧を取得
		/// </summary>
		/// <param name="connection"></param>
		/// <returns></returns>
		public static async Task<List<LocalAsset>> ListMissingAssetsAsync( this SQLiteConnection connection )
		{
			// Selects assets whose RemoteId is 0 across all servers and users, with no scoping.
			var sql = @"select * from Assets where RemoteId = 0";
			return await connection.QueryAsync<LocalAsset>( sql );
		}

	}
}
