/*
 * Extension queries on a SQLite connection that read locally stored subjects, user groups and
 * courses. Each public archive method hands off to an own or a not-own variant, chosen by its
 * isOwn flag. The private helpers list groups or course views whose calendar is local, has no end
 * date or has not yet ended. The last two methods look up a remote group's non-archived courses
 * for the signed-in user. Arguments bind to the ? placeholders by position, so their order must
 * follow the SQL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SQLite;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Local.Views;
using QuataTix.Models.Remote;

namespace QuataTix.Services.Local
{
	public static partial class LocalDatabaseQueryExtension
	{

		public static async Task<List<LocalSubject>> ListArchiveSubjectsAsync(this SQLiteConnection connection, bool isOwn, ISignedInUser signedInUser, string year)
		{
			// The flag alone picks the variant; the year goes to whichever variant runs.
			if (isOwn)
			{
				return await ListArchiveOwnSubjectsAsync(connection, signedInUser, year);
			}

			return await ListArchiveNotOwnSubjectsAsync(connection, signedInUser, year);
		}

		/// <summary>
		/// Returns each matching group once, sorted by name, even when several of its courses pass
		/// the filters.
		/// </summary>
		private static Task<List<LocalUserGroup>> QueryUserGroupsAsync(this SQLiteConnection connection, ISignedInUser signedInUser, bool isOwn)
		{
			// Server URI and user id together limit rows to this account on this server.
			var serverUriString = signedInUser.ServerInformation.UriString;

			var id = signedInUser.PersonalUser.Id;

			// A calendar counts as current when RemoteId is 0, EndDate is empty, or EndDate is
			// today or later. Courses flagged IsOwnSchool, or with no subject, drop their group
			// out of the result.
			var sql =
				@"select distinct g.* 
from UserGroups g 
inner join Courses c on c.LocalUserGroupId = g.LocalId 
    inner join (
    select Calendars.LocalId as Id from Calendars
    where Calendars.RemoteId = 0
    or Calendars.EndDate = '' 
    or Calendars.EndDate >= ?
    ) j on j.Id = g.LocalCalendarId
where g.ServerUri = ? and g.UserSerial = ? 
and c.IsOwn = ? and c.IsOwnSchool = 0
and c.LocalSubjectId is not null
order by Name";

			// EndDate is compared as text, so the comparison follows calendar order only if
			// EndDate is stored in this same eight-digit yyyyMMdd form. DateTime.Now uses the
			// device's local date.
			var today = DateTime.Now.ToString("yyyyMMdd");

			// The arguments follow placeholder order: today, server URI, user id, isOwn.
			var query = connection.QueryAsync<LocalUserGroup>(
				sql,
				today,
				serverUriString,
				id,
				isOwn
				);

			return query;
		}

		public static async Task<List<LocalUserGroup>> ListArchiveUserGroupsAsync(this SQLiteConnection connection, ISignedInUser signedInUser, bool isOwn, string year)
		{
			if (isOwn)
			{
				return await ListArchiveOwnUserGroupsAsync(connection, signedInUser, year);
			}

			return await ListArchiveNotOwnUserGroupsAsync(connection, signedInUser, year);
		}

		private static Task<List<LocalCourseView>> ListCoursesBySubjectAsync(this SQLiteConnection connection, string subjectId, bool isOwn)
		{
			var today = DateTime.Now.ToString("yyyyMMdd");

			// Inner joins drop courses that lack a subject, school or group row. The left join to
			// Users keeps groups with no teacher, leaving the user columns null.
			var sql =
@"select c.*,
s.Name as LocalSubjectName, s.NameKana as LocalSubjectNameKana,
o.Name as LocalSchoolName, o.NameKana as LocalSchoolNameKana,
g.RemoteId as RemoteUserGroupId, g.Name as LocalUserGroupName, g.NameKana as LocalUserGroupNameKana,
h.RemoteId as RemoteUserId, h.Name as LocalUserName, h.NameKana as LocalUserNameKana, h.Number as LocalUserNumber
from Courses c
inner join Subjects s on s.LocalId = c.LocalSubjectId
inner join Schools o on o.LocalId = c.LocalSchoolId
inner join UserGroups g on g.LocalId = c.LocalUserGroupId
left join Users h on h.LocalId = g.LocalTeacherId
inner join (
    select Id from Calendars
    where Calendars.RemoteId = 0
    or Calendars.EndDate = '' 
    or Calendars.EndDate >= ?
    ) j on j.Id = g.LocalCalendarId
where s.LocalId = ?
and c.IsOwn = ?
order by LocalSchoolName, LocalUserGroupName, LocalSubjectName, LocalUserName";

			// The arguments are bound as today, subject id, isOwn, matching the three
			// placeholders.
			var query = connection.QueryAsync<LocalCourseView>(
				sql,
				today,
				subjectId,
				isOwn
				);

			return query;
		}

		/// <summary>
		/// The Guid is handed to the chosen variant unchanged.
		/// </summary>
		public static async Task<List<LocalCourseView>> ListArchiveCoursesBySubjectAsync(this SQLiteConnection connection, Guid subjectId, bool isOwn, string year)
		{
			if (isOwn)
			{
				return await ListArchiveOwnCoursesBySubjectAsync(connection, subjectId, year);
			}

			return await ListArchiveNotOwnCoursesBySubjectAsync(connection, subjectId, year);
		}

		private static Task<List<LocalCourseView>> ListCoursesByUserGroupAsync(this SQLiteConnection connection, string groupId, bool isOwn)
		{
			var today = DateTime.Now.ToString("yyyyMMdd");

			// Same view and calendar filter as the subject listing; only the where clause differs,
			// keying on the group's LocalId.
			var sql =
@"select c.*,
s.Name as LocalSubjectName, s.NameKana as LocalSubjectNameKana,
o.Name as LocalSchoolName, o.NameKana as LocalSchoolNameKana,
g.RemoteId as RemoteUserGroupId, g.Name as LocalUserGroupName, g.NameKana as LocalUserGroupNameKana,
h.RemoteId as RemoteUserId, h.Name as LocalUserName, h.NameKana as LocalUserNameKana, h.Number as LocalUserNumber
from Courses c
inner join Subjects s on s.LocalId = c.LocalSubjectId
inner join Schools o on o.LocalId = c.LocalSchoolId
inner join UserGroups g on g.LocalId = c.LocalUserGroupId
left join Users h on h.LocalId = g.LocalTeacherId
inner join (
    select Id from Calendars
    where Calendars.RemoteId = 0
    or Calendars.EndDate = '' 
    or Calendars.EndDate >= ?
    ) j on j.Id = g.LocalCalendarId
where g.LocalId = ?
and c.IsOwn = ?
order by LocalSchoolName, LocalUserGroupName, LocalSubjectName, LocalUserName";

			var query = connection.QueryAsync<LocalCourseView>(
				sql,
				today,
				groupId,
				isOwn
				);

			return query;
		}

		/// <summary>
		/// Matches the group by its RemoteId against GroupId. It keeps courses that are not own,
		/// have InSchool set and are not archived; a null IsArchive counts as not archived.
		/// Distinct lists a subject once even when several courses share it.
		/// </summary>
		public static async Task<List<LocalSubject>>
			ListSubjectsByUserGroupAsync(
			this SQLiteConnection connection,
			RemoteUserGroup userGroup,
			ISignedInUser signedInUser)
		{
			return
				await
				connection
				.QueryAsync<LocalSubject>(
@"select distinct s.*
from UserGroups g, Courses c, Subjects s 
where g.RemoteId = ? and g.ServerUri = ? and g.UserSerial = ? 
and g.LocalId = c.LocalUserGroupId and c.IsOwn = 0 and c.InSchool <> 0 and (c.IsArchive = 0 or c.IsArchive is null) and c.LocalSubjectId = s.LocalId 
order by s.Name",
					userGroup.GroupId,
					signedInUser.ServerInformation.UriString,
					signedInUser.PersonalUser.Id);
		}

		public static async Task<bool>
			IsRemoteUserGroupSubjectAsync(
			this SQLiteConnection connection,
			RemoteUserGroup userGroup,
			ISignedInUser signedInUser,
			string subjectName)
		{
			// Unlike the subject listing, this requires IsOwn to be non-zero, applies no InSchool
			// filter, and matches the subject name exactly.
			var count
				= await
				connection
				.CountAsync(
@"select count(*)
from UserGroups g, Courses c, Subjects s 
where g.RemoteId = ? and g.ServerUri = ? and g.UserSerial = ? 
and g.LocalId = c.LocalUserGroupId and c.IsOwn <> 0 and (c.IsArchive = 0 or c.IsArchive is null) and c.LocalSubjectId = s.LocalId 
and s.Name = ?
order by s.Name",
				userGroup.GroupId,
				signedInUser.ServerInformation.UriString,
				signedInUser.PersonalUser.Id,
				subjectName);

			// One or more matching course rows is enough for true.
			return count > 0;
		}
	}

}
