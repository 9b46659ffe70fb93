using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Local.Views;
using QuataTix.Models.Remote;
using SQLite;

namespace QuataTix.Services.Local
{
    // Members of another version of LocalDatabaseQueryExtension, out of the build (QuataTix.csproj: src/**/*.OtherVersion.cs).
    public static partial class LocalDatabaseQueryExtension
    {

        /// <summary>
        /// Matches on the subject's server, tag and user. The result order is not specified.
        /// </summary>
        public static async Task<List<LocalUserGroup>> ListUserGroupsBySubjectAsync(this SQLiteConnection connection, LocalSubject subject)
        {
            return await connection
                .QueryAsync<LocalUserGroup>(
                    "select * from UserGroups where ServerUri = ? and SubjectTag = ? and UserSerial = ?",
                    subject.ServerUri, subject.Tag, subject.UserSerial);
        }

        public static async Task<int> SetMissingToCoursesAsync(this SQLiteConnection connection, ISignedInUser signedInUser, CourseQueryTypes queryTypes)
        {
            var result = 0;
            switch (queryTypes)
            {
                case CourseQueryTypes.WithMissing:
                    var courses = await connection.ListDefaultGroupCoursesAsync(signedInUser, false);
                    // The default-group course ids come first, then the four scoped updates. The
                    // counts are summed, so the flag on the default group is raised only when at
                    // least one row actually changed. Any value other than WithMissing changes
                    // nothing and returns 0.
                    result += await connection.SetMissingToCoursesAsync(signedInUser, courses.ConvertAll(x => x.LocalId));
                    result += await connection.SetMissingToOwnCoursesAsync(signedInUser);
                    result += await connection.SetMissingToCoursesInSchoolAsync(signedInUser);
                    result += await connection.SetMissingToArchiveOwnCoursesAsync(signedInUser);
                    result += await connection.SetMissingToArchiveCoursesInSchoolAsync(signedInUser);
                    if (result > 0)
                    {
                        // This runs after the course updates because it depends on their combined
                        // row count.
                        await connection.UpdateDefaultGroupCoursesMissingAsync(signedInUser, true);
                    }
                    break;
            }

            return result;
        }

        public static async Task ClearCourseMissingAsync(this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            // The default-group flag is cleared first, then every own and school course, archived
            // or not, via the Default branch.
            await connection.UpdateDefaultGroupCoursesMissingAsync(signedInUser, false);
            await connection.ClearCoursesAsync(signedInUser, CourseQueryTypes.Default);
        }

        public static async Task<int> ClearCoursesAsync(this SQLiteConnection connection, ISignedInUser signedInUser, CourseQueryTypes queryTypes)
        {
            var result = 0;
            switch (queryTypes)
            {
                case CourseQueryTypes.Default:
                    result += await connection.ClearOwnCoursesAsync(signedInUser);
                    result += await connection.ClearCoursesInSchoolAsync(signedInUser);
                    result += await connection.ClearArchiveOwnCoursesAsync(signedInUser);
                    result += await connection.ClearArchiveCoursesInSchoolAsync(signedInUser);
                    break;
            }

            return result;
        }

        public static async Task<List<string>> ListArchiveCourseCreationYearsAsync(this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            const string sql =
                @"select distinct Courses.CreatedYear from Courses 
where Courses.ServerUri = ? 
and Courses.IsSentToArchive = 1
order by Courses.CreatedYear desc";

            // Years are compared as text, so the descending order is chronological only while
            // every year has the same number of digits. This query is not limited to one user.
            return await connection.QueryAsync<string>(sql, signedInUser.ServerInformation.UriString);
        }


        public static async Task<List<LocalNote>> ListUploadTargetNotesAsync(this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            const string sql = @"select * from Notes left outer join Courses on Notes.LocalCourseId = Courses.LocalId where Notes.ServerUri = ? and Notes.UserSerial = ? and Notes.IsModified = 1";
            var notes = await connection.QueryAsync<LocalNote>(sql, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
            // Filtering happens in memory after the query. Comparing a null ForceUploadAt with the
            // lifted <= operator yields false, so notes without a force time are excluded, as in
            // the SQL version. The time is read again for each row.
            return notes?.Where(x => !x.IsDeleted && !x.IsReserved && x.ForceUploadAt <= DateTime.UtcNow).ToList();
        }



		/// <summary>
		/// Only courses with IsOwnSchool = 0 are included, and both the school and the class must
		/// belong to the signed-in user's server and user id.
		/// </summary>
		private static Task<List<LocalSubject>> QueryArchiveSubjectsAsync(this SQLiteConnection connection, bool isOwn, ISignedInUser signedInUser, string year)
		{
			var serverUriString = signedInUser.ServerInformation.UriString;

			var id = signedInUser.PersonalUser.Id;

			// Archive rule: a calendar counts as past only when it has a RemoteId other than 0, a
			// non-empty EndDate, and an EndDate before today. This is the complement of the
			// current-year filter used by the non-archive queries.
			var sql =
				@"select s.* from Subjects s
inner join Courses c on c.LocalSubjectId = s.LocalId
inner join Schools o on o.LocalId = c.LocalSchoolId
inner join UserGroups g on g.LocalId = c.LocalUserGroupId
inner join (
    select j.LocalId, j.year from Calendars j
    where (j.Year = ? or j.Year = ? or j.Year = ? or j.Year = ? or j.Year = ? or j.Year = ?)
    and j.RemoteId <> 0
    and j.EndDate <> ''
    and j.EndDate < ?
    ) l on l.LocalId = g.LocalCalendarId
where c.IsOwn = ? and c.IsOwnSchool = 0
and o.ServerUri = ? and o.UserSerial = ?
and g.ServerUri = ? and g.UserSerial = ?
order by s.Name";

			// Archive views match calendars whose Year is within three years before to two years
			// after the given year; for year "2015" the six placeholders get "2012" through
			// "2017", in the order the SQL lists them.
			var thisYear = year.ToInt();

			var y8 = (thisYear - 3).ToString();
			var y7 = (thisYear - 2).ToString();
			var y6 = (thisYear - 1).ToString();
			var y5 = (thisYear - 0).ToString();
			var y4 = (thisYear + 1).ToString();
			var y3 = (thisYear + 2).ToString();

			// Calendar EndDate is compared as text, so "yyyyMMdd" keeps string order equal to date
			// order; a calendar ending today is not yet archived, because the filter is EndDate <
			// today.
			var today = DateTime.Now.ToString("yyyyMMdd");

			// query
			return connection.QueryAsync<LocalSubject>(
				sql,
				y8,
				y7,
				y6,
				y5,
				y4,
				y3,
				today,
				isOwn,
				serverUriString,
				id,
				serverUriString,
				id
				);
		}


		private static Task<List<LocalUserGroup>> QueryArchiveUserGroupsAsync(this SQLiteConnection connection, ISignedInUser signedInUser, bool isOwn, string year)
		{
			var serverUriString = signedInUser.ServerInformation.UriString;

			var id = signedInUser.PersonalUser.Id;

			// Distinct is needed because one class joins to one row per course; without it, a
			// class with several subjects would be listed several times.
			var sql =
				@"select distinct g.*
from UserGroups g
inner join Courses c on c.LocalUserGroupId = g.LocalId
inner join Schools o on o.LocalId = c.LocalSchoolId
inner join (
    select j.LocalId, j.year from Calendars j
    where (j.Year = ? or j.Year = ? or j.Year = ? or j.Year = ? or j.Year = ? or j.Year = ?)
    and j.RemoteId <> 0
    and j.EndDate <> ''
    and j.EndDate < ?
    ) l on l.LocalId = g.LocalCalendarId
where c.IsOwn = ? and c.IsOwnSchool = 0 and c.LocalSubjectId is not null
and o.ServerUri = ? and o.UserSerial = ?
and g.ServerUri = ? and g.UserSerial = ?
order by g.Name";

			var thisYear = year.ToInt();

			var y8 = (thisYear - 3).ToString();
			var y7 = (thisYear - 2).ToString();
			var y6 = (thisYear - 1).ToString();
			var y5 = (thisYear - 0).ToString();
			var y4 = (thisYear + 1).ToString();
			var y3 = (thisYear + 2).ToString();

			var today = DateTime.Now.ToString("yyyyMMdd");

			// query
			return connection.QueryAsync<LocalUserGroup>(
				sql,
				y8,
				y7,
				y6,
				y5,
				y4,
				y3,
				today,
				isOwn,
				serverUriString,
				id,
				serverUriString,
				id
				);
		}


		/// <summary>
		/// This is the same projection as the current-course list, with only the calendar filter
		/// switched to the archive year window.
		/// </summary>
		private static Task<List<LocalCourseView>> ListArchiveCoursesBySubjectAsync(this SQLiteConnection connection, string subjectId, bool isOwn, string year)
		{
			var today = DateTime.Now.ToString("yyyyMMdd");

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
    select j.LocalId, j.year from Calendars j
    where (j.Year = ? or j.Year = ? or j.Year = ? or j.Year = ? or j.Year = ? or j.Year = ?)
    and j.RemoteId <> 0
    and j.EndDate <> ''
    and j.EndDate < ?
    ) l on l.LocalId = g.LocalCalendarId
where s.LocalId = ?
and c.IsOwn = ?
order by LocalSchoolName, LocalUserGroupName, LocalSubjectName, LocalUserName";

			// The year window is the same as the one used for the archive subjects: year-3 through
			// year+2.
			var thisYear = year.ToInt();

			var y8 = (thisYear - 3).ToString();
			var y7 = (thisYear - 2).ToString();
			var y6 = (thisYear - 1).ToString();
			var y5 = (thisYear - 0).ToString();
			var y4 = (thisYear + 1).ToString();
			var y3 = (thisYear + 2).ToString();

			// query
			return connection.QueryAsync<LocalCourseView>(
				sql,
				y8,
				y7,
				y6,
				y5,
				y4,
				y3,
				today,
				subjectId,
				isOwn
				);
		}



		public static async Task<List<LocalCourseView>> ListArchiveOwnCoursesByUserGroupAsync(this SQLiteConnection connection, Guid groupId, string year)
		{
			return await ListArchiveCoursesByUserGroupAsync(connection, groupId.ToString(), true, year);
		}

		public static async Task<List<LocalCourseView>> ListArchiveNotOwnCoursesByUserGroupAsync(this SQLiteConnection connection, Guid groupId, string year)
		{
			return await ListArchiveCoursesByUserGroupAsync(connection, groupId.ToString(), false, year);
		}

		/// <summary>
		/// Lists the courses of a single class whose calendar is archived within the year window
		/// around the given year.
		/// </summary>
		private static Task<List<LocalCourseView>> ListArchiveCoursesByUserGroupAsync(this SQLiteConnection connection, string groupId, bool isOwn, string year)
		{
			var today = DateTime.Now.ToString("yyyyMMdd");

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
    select j.LocalId, j.year from Calendars j
    where (j.Year = ? or j.Year = ? or j.Year = ? or j.Year = ? or j.Year = ? or j.Year = ?)
    and j.RemoteId <> 0
    and j.EndDate <> ''
    and j.EndDate < ?
    ) l on l.LocalId = g.LocalCalendarId
where g.LocalId = ?
and c.IsOwn = ?
order by LocalSchoolName, LocalUserGroupName, LocalSubjectName, LocalUserName";

			var thisYear = year.ToInt();

			var y8 = (thisYear - 3).ToString();
			var y7 = (thisYear - 2).ToString();
			var y6 = (thisYear - 1).ToString();
			var y5 = (thisYear - 0).ToString();
			var y4 = (thisYear + 1).ToString();
			var y3 = (thisYear + 2).ToString();

			var query = connection.QueryAsync<LocalCourseView>(
				sql,
				y8,
				y7,
				y6,
				y5,
				y4,
				y3,
				today,
				groupId,
				isOwn
				);

			return query;
		}
    }
}
