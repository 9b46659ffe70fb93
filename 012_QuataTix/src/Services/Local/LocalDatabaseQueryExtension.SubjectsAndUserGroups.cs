/*
 * Extension methods that read and flag rows in the local SQLite tables UserGroups, Courses and
 * Subjects, each as one parameterized SQL statement. Placeholders are bound by position, so
 * argument order must match the order of the ? marks. A course counts as not archived when
 * IsArchive is 0 or null, and as archived when it is nonzero. Signed-in users are matched by
 * server URI and personal user id, stored as ServerUri and UserSerial.
 */
using System.Threading.Tasks;
using Windows.Storage;
using System.Collections.Generic;
using System;

using System.Linq;
using System.Linq.Expressions;
using Windows.Storage.Streams;
using DravoNia.Compat;
using Prism.Windows.Mvvm;
using SQLite;
using QuataTix.Models.Remote;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Local.Views;

namespace QuataTix.Services.Local {
	public static partial class LocalDatabaseQueryExtension {

		/// <summary>
		/// ユーザーグループと教科名による教科名の昇順リスト取得<br />
		/// </summary>
		/// <remarks>
		/// 自分で作成していない校内のコースのうち、アーカイブされていないものが対象。
		/// </remarks>
		public static async Task<List<LocalSubject>> ListSubjectByUserGroupOwnCourseAsync(
			this SQLiteConnection connection, RemoteUserGroup userGroup, ISignedInUser signedInUser, string subjectName
		) {
			// The group is found by its remote id, server and user. Only courses with IsOwn = 0
			// and a nonzero InSchool are joined, so subjects reached only through own courses are
			// left out. Distinct collapses a subject shared by several courses into one row.
			return await connection.QueryAsync<LocalSubject>(
			@"select distinct s.*
from UserGroups g, Courses c, Subjects s 
where g.RemoteId = ? and g.ServerUri = ? and g.UserSerial = ? 
and g.LocalId = c.LocalUserGroupId and c.IsOwn = 0 and c.InSchool <> 0 and (c.IsArchive = 0 or c.IsArchive is null) and c.LocalSubjectId = s.LocalId 
and s.Name = ?
order by s.Name",
userGroup.GroupId, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id,
				subjectName);
		}

		/// <summary>
		/// 移行専用。<br />
		/// 指定ユーザーグループに属さない自分のコースの教科を教科名で昇順に取得<br />
		/// </summary>
		/// <remarks>
		/// アーカイブされていない自分のコースが対象。
		/// </remarks>
		public static async Task<List<LocalSubject>> ListSubjectsLackingUserGroupArchiveOwnCourseAsync(
			this SQLiteConnection connection, RemoteUserGroup userGroup, ISignedInUser signedInUser, string subjectName
		) {
			// The subquery collects local ids of subjects that have an own, non-archived course in
			// the given group, and reuses the aliases c and s only inside itself. The outer query
			// keeps the user's own, non-archived courses on other subjects with the given name.
			// The six arguments bind in order: three for the subquery, two for the outer user
			// filter, then the name.
			return await connection.QueryAsync<LocalSubject>(
			@"select distinct s.*
from Courses c, Subjects s 
where c.LocalSubjectId not in (select distinct s.LocalId 
from UserGroups g, Courses c, Subjects s 
where g.RemoteId = ? and g.ServerUri = ? and g.UserSerial = ? and g.LocalId = c.LocalUserGroupId 
and c.IsOwn <> 0 and (c.IsArchive = 0 or c.IsArchive is null) and c.LocalSubjectId = s.LocalId 
order by s.Name)
and c.ServerUri = ? and c.UserSerial = ?
and c.IsOwn <> 0 and (c.IsArchive = 0 or c.IsArchive is null) and c.LocalSubjectId = s.LocalId and s.Name = ? 
order by s.Name",
userGroup.GroupId, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id,
signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id,
				subjectName);
		}

		/// <summary>
		/// 教科によるユーザーグループ名の昇順リスト取得<br />
		/// </summary>
		/// <remarks>
		/// アーカイブされていないコースが対象。
		/// </remarks>
		public static async Task<List<LocalUserGroup>> ListUserGroupBySubjectOwnCourseAsync(
			this SQLiteConnection connection, LocalSubject subject
		) {
			// Matches on the local subject id alone, with no server, user or IsOwn filter. Any
			// non-archived course linking the subject to a group yields that group once, ordered
			// by group name.
			return await connection.QueryAsync<LocalUserGroup>(
			@"select distinct g.* 
from Courses c, UserGroups g 
where c.LocalSubjectId = ? and c.LocalUserGroupId = g.LocalId and (c.IsArchive = 0 or c.IsArchive is null) 
order by g.Name",
					subject.LocalId);
		}

		/// <summary>
		/// 教科のリモートIDによるユーザーグループ名の昇順リスト取得<br />
		/// </summary>
		/// <remarks>
		/// アーカイブされていないコースが対象。
		/// </remarks>
		public static async Task<List<LocalUserGroup>> ListUserGroupBySubjectArchiveOwnCourseAsync(
			this SQLiteConnection connection, long subjectId, ISignedInUser signedInUser
		) {
			// The remote subject id is resolved to local rows through Subjects, scoped to the
			// signed-in user's server and id, then joined as in the local-id variant.
			return await connection.QueryAsync<LocalUserGroup>(
			@"select distinct g.* 
from Courses c, UserGroups g, Subjects s 
where s.RemoteId = ? and s.ServerUri = ? and s.UserSerial = ? and c.LocalSubjectId = s.LocalId and c.LocalUserGroupId = g.LocalId and (c.IsArchive = 0 or c.IsArchive is null) order by g.Name",
					subjectId, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
		}

		/// <summary>
		/// ユーザーグループと作成年によるアーカイブ済みの自分のコースの取得<br />
		/// </summary>
		/// <remarks>
		/// 作成日時のないコースは2014年に作成されたものとして扱う。
		/// </remarks>
		public static async Task<List<LocalCourseView>> ListArchiveOwnCoursesByUserGroupAsync(this SQLiteConnection connection,
			Guid groupId, string year
		) {
			// CreatedAt is divided by 10,000,000 and reduced by 62135596800 to turn .NET ticks
			// into Unix seconds. For example, 635556672000000000 gives 1420070400, which is
			// midnight UTC on 1 January 2015; converted with localtime in a zone west of UTC,
			// strftime returns '2014'. A null CreatedAt fails the first branch. The second branch
			// adds courses with no date only when year is '2014'. Union drops duplicate rows.
			return await connection.QueryAsync<LocalCourseView>(
			@"select 
 s.LocalId as LocalSubjectId, 
 s.RemoteId as RemoteSubjectId, 
 s.Name as SubjectName, 
 cv.LocalId as LocalCourseId, 
 cv.RemoteId as RemoteCourseId, 
 g.LocalId as LocalUserGroupId, 
 g.RemoteId as RemoteUserGroupId, 
 g.Name as UserGroupName,
 cv.IsOwn as IsOwn,
 cv.CreatedAt as CreatedAt,
 cv.IsArchive as IsArchive 
 from Subjects s, UserGroups g 
 inner join ( select * from (
 select * from Courses
 where LocalUserGroupId = ? and IsArchive <> 0 and IsOwn <> 0 and CreatedAt <> 0 and strftime('%Y', CreatedAt / 10000000 - 62135596800, 'unixepoch', 'localtime') = ? 
 union
 select * from Courses
 where LocalUserGroupId = ? and IsArchive <> 0 and IsOwn <> 0 and (CreatedAt = 0 or CreatedAt is null ) and '2014' = ?
 )) cv on cv.LocalSubjectId = s.LocalId and cv.LocalUserGroupId = g.LocalId 
 order by s.Name",
				groupId, year, groupId, year);
		}

		/// <summary>
		/// ユーザーグループと作成年によるアーカイブ済みの自分で作成していない校内コースの取得<br />
		/// </summary>
		/// <remarks>
		/// 作成日時のないコースは2014年に作成されたものとして扱う。
		/// </remarks>
		public static async Task<List<LocalCourseView>> ListArchiveNotOwnCoursesByUserGroupAsync(this SQLiteConnection connection,
			Guid groupId, string year
		) {
			// Same year logic as the own-course query, but it keeps archived courses with IsOwn =
			// 0 and a nonzero InSchool.
			return await connection.QueryAsync<LocalCourseView>(
			@"select 
 s.LocalId as LocalSubjectId, 
 s.RemoteId as RemoteSubjectId, 
 s.Name as SubjectName, 
 cv.LocalId as LocalCourseId, 
 cv.RemoteId as RemoteCourseId, 
 g.LocalId as LocalUserGroupId, 
 g.RemoteId as RemoteUserGroupId, 
 g.Name as UserGroupName,
 cv.IsOwn as IsOwn,
 cv.CreatedAt as CreatedAt,
 cv.IsArchive as IsArchive 
 from Subjects s, UserGroups g 
 inner join ( select * from (
 select * from Courses
 where LocalUserGroupId = ? and IsArchive <> 0 and IsOwn = 0 and InSchool <> 0 and CreatedAt <> 0 and strftime('%Y', CreatedAt / 10000000 - 62135596800, 'unixepoch', 'localtime') = ?
 union 
 select * from Courses
 where LocalUserGroupId = ? and IsArchive <> 0 and IsOwn = 0 and InSchool <> 0 and (CreatedAt = 0 or CreatedAt is null ) and '2014' = ?
 )) cv on cv.LocalSubjectId = s.LocalId and cv.LocalUserGroupId = g.LocalId 
 order by s.Name",
				groupId, year, groupId, year);
		}

		/// <summary>
		/// 自分のコースか否かによるアーカイブ済みコースの取得<br />
		/// </summary>
		public static async Task<List<LocalCourseView>> ListCoursesByUserGroupAndOwnStatusAsync(this SQLiteConnection connection,
			Guid groupId, string year, bool isOwn
		) {
			// Picks one of the two archived-course queries; both take the same group id and year.
			if (isOwn) {
				return await connection.ListArchiveOwnCoursesByUserGroupAsync(groupId, year);
			} else {
				return await connection.ListArchiveNotOwnCoursesByUserGroupAsync(groupId, year);
			}
		}

		/// <summary>
		/// アーカイブされていない自分のコースを欠落として記録する<br />
		/// </summary>
		public static async Task<int> SetMissingAttendCoursesByUserGroupAsync(this SQLiteConnection connection, ISignedInUser signedInUser) {
			// Flags every own, non-archived course of the signed-in user as missing. The task
			// result is the row count reported by ExecuteAsync.
			return await connection.ExecuteAsync(
			@"update Courses set IsMissing = 1 where IsOwn <> 0 and ( IsArchive = 0 or IsArchive is null ) and ServerUri = ? and UserSerial = ?",
			signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
		}

		/// <summary>
		/// アーカイブされていない校内のコースを欠落として記録する<br />
		/// </summary>
		public static async Task<int> SetMissingSchoolCoursesByUserGroupAsync(this SQLiteConnection connection, ISignedInUser signedInUser) {
			// Keys on InSchool rather than IsOwn, so both own and other school courses that are
			// not archived are flagged.
			return await connection.ExecuteAsync(
			@"update Courses set IsMissing = 1 where InSchool <> 0 and ( IsArchive = 0 or IsArchive is null ) and ServerUri = ? and UserSerial = ?",
			signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
		}

		/// <summary>
		/// アーカイブ済みの自分のコースを欠落として記録する<br />
		/// </summary>
		public static async Task<int> SetMissingArchiveOwnCoursesByUserGroupAsync(this SQLiteConnection connection, ISignedInUser signedInUser) {
			// Requires a nonzero IsArchive, so a null IsArchive row is not flagged here. Such rows
			// fall under the non-archived own-course update.
			return await connection.ExecuteAsync(
			@"update Courses set IsMissing = 1 where IsOwn <> 0 and IsArchive <> 0 and ServerUri = ? and UserSerial = ?",
			signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
		}
	}
}
