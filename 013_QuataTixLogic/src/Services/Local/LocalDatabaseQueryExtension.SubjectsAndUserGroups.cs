/*
 * Extension queries on a SQLiteConnection over the local UserGroups, Courses and Subjects tables,
 * returning entities, course views, a yes/no answer or an updated-row count. Most queries scope
 * rows to the signed-in user through the server URI string and personal user id, and a group
 * through its RemoteId. Non-archived means IsArchive is 0 or null, while the archive listings
 * require IsArchive to be non-zero. Archive listings filter by a year string, and one statement
 * flags own courses as missing.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using QuataTix.Logic.Extensions;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Models.Remote;
using SQLite;

namespace QuataTix.Logic.Services.Local
{
	public static partial class LocalDatabaseQueryExtension
	{
		/// <summary>
		/// Returns true when at least one own, non-archived course in the given group (matched by
		/// RemoteId, server URI and user id) has a subject with exactly this name; a count of zero
		/// gives false.
		/// </summary>
		public static async Task<bool> CountMyOwnCourseBySubjectNameAsync(this SQLiteConnection connection, RemoteUserGroup userGroup, ISignedInUser signedInUser, string subjectName)
		{
			return await connection.CountAsync(@"select count(*)
from UserGroups g, Courses c, Subjects s 
where g.RemoteId = ? and g.ServerUri = ? and g.UserSerial = ? 
and g.LocalId = c.LocalUserGroupId and c.IsOwn <> 0 and (c.IsArchive = 0 or c.IsArchive is null) and c.LocalSubjectId = s.LocalId 
and s.Name = ?
order by s.Name", 
								userGroup.GroupId, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id, subjectName) > 0;

		}

		/// <summary>
		/// Lists subjects with this name that come from non-own courses flagged InSchool in the
		/// group; distinct collapses a subject reached through several courses into one row.
		/// </summary>
		public static async Task<List<LocalSubject>> ListSubjectBySubjectNameAsync(this SQLiteConnection connection, RemoteUserGroup userGroup, ISignedInUser signedInUser, string subjectName)
		{
			return await connection.QueryAsync<LocalSubject>(@"select distinct s.*
from UserGroups g, Courses c, Subjects s 
where g.RemoteId = ? and g.ServerUri = ? and g.UserSerial = ? 
and g.LocalId = c.LocalUserGroupId and c.IsOwn = 0 and c.InSchool <> 0 and (c.IsArchive = 0 or c.IsArchive is null) and c.LocalSubjectId = s.LocalId 
and s.Name = ?
order by s.Name",
							 userGroup.GroupId, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id, subjectName);
		}

		/// <summary>
		/// Finds subjects with this name taught in the user's own non-archived courses on this
		/// server, excluding any subject already linked to an own non-archived course in the given
		/// group. The first three arguments fill the subquery, then the server URI and user id
		/// repeat for the outer filter, then the name.
		/// </summary>
		public static async Task<List<LocalSubject>> ListSubjectBySubjectNameInMyUserGroupAsync(this SQLiteConnection connection, RemoteUserGroup userGroup, ISignedInUser signedInUser, string subjectName)
		{
			return await connection.QueryAsync<LocalSubject>(@"select distinct s.*
from Courses c, Subjects s 
where c.LocalSubjectId not in (select distinct s.LocalId 
from UserGroups g, Courses c, Subjects s 
where g.RemoteId = ? and g.ServerUri = ? and g.UserSerial = ? and g.LocalId = c.LocalUserGroupId 
and c.IsOwn <> 0 and (c.IsArchive = 0 or c.IsArchive is null) and c.LocalSubjectId = s.LocalId 
order by s.Name)
and c.ServerUri = ? and c.UserSerial = ?
and c.IsOwn <> 0 and (c.IsArchive = 0 or c.IsArchive is null) and c.LocalSubjectId = s.LocalId and s.Name = ? 
order by s.Name",
							 userGroup.GroupId, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id, subjectName);
		}

		/// <summary>
		/// Matches only on the subject's LocalId, with no server or user filter, and returns groups
		/// having any non-archived course for it.
		/// </summary>
		public static async Task<List<LocalUserGroup>> ListUserGroupBySubjectAsync(this SQLiteConnection connection, LocalSubject subject)
		{
			return await connection.QueryAsync<LocalUserGroup>(@"select distinct g.* 
from Courses c, UserGroups g 
where c.LocalSubjectId = ? and c.LocalUserGroupId = g.LocalId and (c.IsArchive = 0 or c.IsArchive is null) 
order by g.Name", 
							subject.LocalId);
		}

		/// <summary>
		/// Here subjectId is compared with the subject's RemoteId, so it is scoped by server URI
		/// and user id to locate the local subject first.
		/// </summary>
		public static async Task<List<LocalUserGroup>> ListUserGroupBySubjectIdAsync(this SQLiteConnection connection, long subjectId, ISignedInUser signedInUser)
		{
			return await connection.QueryAsync<LocalUserGroup>(@"select distinct g.* 
from Courses c, UserGroups g, Subjects s 
where s.RemoteId = ? and s.ServerUri = ? and s.UserSerial = ? and c.LocalSubjectId = s.LocalId and c.LocalUserGroupId = g.LocalId and (c.IsArchive = 0 or c.IsArchive is null) order by g.Name",
								 subjectId, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
		}

		/// <summary>
		/// CreatedAt holds .NET ticks: dividing by 10,000,000 gives seconds since 0001-01-01, and
		/// subtracting 62135596800 shifts to Unix seconds before taking the local-time year. For
		/// example, 635000000000000000 ticks becomes 63500000000 s, then 1364403200 Unix seconds,
		/// which falls in 2013. Courses without a CreatedAt (0 or null) are returned only when year
		/// is "2014". Each union branch has its own placeholders, so groupId and year are passed
		/// twice.
		/// </summary>
		public static async Task<List<LocalCourseView>> ListArchiveOwnCoursesByUserGroupAsync(this SQLiteConnection connection, System.Guid groupId, string year)
		{
			return await connection.QueryAsync<LocalCourseView>(@"select 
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
								 groupId,
								 year,
								 groupId,
								 year);
		}

		/// <summary>
		/// Same year logic as the own-course listing, but limited to non-own courses that have
		/// InSchool set.
		/// </summary>
		public static async Task<List<LocalCourseView>> ListArchiveNotOwnCoursesByUserGroupAsync(this SQLiteConnection connection, System.Guid groupId, string year)
		{
			return await connection.QueryAsync<LocalCourseView>(@"select 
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
							 groupId,
							 year,
							 groupId,
							 year);
		}

		/// <summary>
		/// The isOwn flag only picks between the own and non-own archive queries; both receive the
		/// same group id and year.
		/// </summary>
		public static async Task<List<LocalCourseView>> ListArchiveOwnCoursesByUserGroupAsync(this SQLiteConnection connection, System.Guid groupId, string year, bool isOwn)
		{
			if (isOwn == true)
			{
				return await connection.ListArchiveOwnCoursesByUserGroupAsync(groupId, year);
			}
			else
			{
				return await connection.ListArchiveNotOwnCoursesByUserGroupAsync(groupId, year);
			}
		}

		public static async Task<int> MakeNotExistOwnCourseToMissingAsync(this SQLiteConnection connection, ISignedInUser signedInUser)
		{
			// Sets IsMissing on every own, non-archived course of this user on this server and
			// returns how many rows changed.
			return await connection.ExecuteAsync("update Courses set IsMissing = 1 where IsOwn <> 0 and ( IsArchive = 0 or IsArchive is null ) and ServerUri = ? and UserSerial = ?", signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
		}

	}
}
