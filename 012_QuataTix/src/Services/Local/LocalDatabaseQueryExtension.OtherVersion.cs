/*
 * Extension queries over the local SQLite cache for one signed-in account, mostly keyed by the
 * account's ServerUri and its user Id stored as UserSerial. Course helpers fan one request out to
 * per-category "set missing" or "clear" calls and sum the affected row counts. Archive listings
 * keep only courses whose user group's calendar has a server RemoteId, a year within a six-year
 * window around the requested year, and an EndDate before today. Note uploads move through flag
 * updates: ReserveNoteUploadingAsync or EnsureNoteForceUploadIfReservedAsync set ForceUploadAt,
 * PeekUploadTargetNoteAsync picks the oldest due unreserved note, and CommitNoteUploadingAsync or
 * CancelNoteUploadingAsync clear the flags only when the note was not edited in the meantime.
 */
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
        /// Matches groups by the subject's own ServerUri, Tag and UserSerial, so the subject object
        /// alone scopes the result to one server and user.
        /// </summary>
        public static async Task<List<LocalUserGroup>> ListUserGroupsBySubjectAsync(this SQLiteConnection connection, LocalSubject subject)
        {
            return await connection
                .QueryAsync<LocalUserGroup>(
                    "select * from UserGroups where ServerUri = ? and SubjectTag = ? and UserSerial = ?",
                    subject.ServerUri, subject.Tag, subject.UserSerial);
        }

        /// <summary>
        /// Only CourseQueryTypes.WithMissing does any work; every other value returns 0 without
        /// touching the database.
        /// </summary>
        public static async Task<int> SetMissingToCoursesAsync(this SQLiteConnection connection, ISignedInUser signedInUser, CourseQueryTypes queryTypes)
        {
            var result = 0;
            switch (queryTypes)
            {
                case CourseQueryTypes.WithMissing:
                    // The default-group course ids are collected first and passed on, then each
                    // course category is flagged in turn; the result is the sum of the affected
                    // row counts.
                    var courses = await connection.ListDefaultGroupCoursesAsync(signedInUser, false);
                    result += await connection.SetMissingToCoursesAsync(signedInUser, courses.ConvertAll(x => x.LocalId));
                    result += await connection.SetMissingToOwnCoursesAsync(signedInUser);
                    result += await connection.SetMissingToCoursesInSchoolAsync(signedInUser);
                    result += await connection.SetMissingToArchiveOwnCoursesAsync(signedInUser);
                    result += await connection.SetMissingToArchiveCoursesInSchoolAsync(signedInUser);
                    // The default-group missing flag is raised only when at least one course row
                    // changed; if the sum is 0, the flag is left as it was.
                    if (result > 0)
                    {
                        await connection.UpdateDefaultGroupCoursesMissingAsync(signedInUser, true);
                    }
                    break;
            }

            return result;
        }

        /// <summary>
        /// Resets the default-group missing flag before clearing the Default course categories, so
        /// the two steps together undo what SetMissingToCoursesAsync set.
        /// </summary>
        public static async Task ClearCourseMissingAsync(this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            await connection.UpdateDefaultGroupCoursesMissingAsync(signedInUser, false);
            await connection.ClearCoursesAsync(signedInUser, CourseQueryTypes.Default);
        }

        /// <summary>
        /// Only CourseQueryTypes.Default clears anything; other values return 0. The result is the
        /// total affected row count across the four categories.
        /// </summary>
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

        /// <summary>
        /// Filters on ServerUri alone, with no UserSerial condition, and returns each archived
        /// CreatedYear once, newest first.
        /// </summary>
        public static async Task<List<string>> ListArchiveCourseCreationYearsAsync(this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            const string sql =
                @"select distinct Courses.CreatedYear from Courses 
where Courses.ServerUri = ? 
and Courses.IsSentToArchive = 1
order by Courses.CreatedYear desc";

            return await connection.QueryAsync<string>(sql, signedInUser.ServerInformation.UriString);
        }


        public static async Task<List<LocalNote>> ListUploadTargetNotesAsync(this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            // The left join with Courses still maps each row to LocalNote; the rest of the
            // selection is done in memory below.
            const string sql = @"select * from Notes left outer join Courses on Notes.LocalCourseId = Courses.LocalId where Notes.ServerUri = ? and Notes.UserSerial = ? and Notes.IsModified = 1";
            var notes = await connection.QueryAsync<LocalNote>(sql, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
            // Keeps notes that are not deleted, not reserved, and whose ForceUploadAt has already
            // passed in UTC; the null-conditional yields null when the query returned null.
            return notes?.Where(x => !x.IsDeleted && !x.IsReserved && x.ForceUploadAt <= DateTime.UtcNow).ToList();
        }



		/// <summary>
		/// The SQL placeholders are positional, so the argument list below must keep the same
		/// order: six years, today, isOwn, then ServerUri and user Id for schools and again for
		/// groups.
		/// </summary>
		private static Task<List<LocalSubject>> QueryArchiveSubjectsAsync(this SQLiteConnection connection, bool isOwn, ISignedInUser signedInUser, string year)
		{
			var serverUriString = signedInUser.ServerInformation.UriString;

			var id = signedInUser.PersonalUser.Id;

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

			// The window runs from three years before to two years after the given year; for "50"
			// the bound years are "47" through "52". The string comes from ToInt followed by
			// ToString, so it carries no leading zeros.
			var thisYear = year.ToInt();

			var y8 = (thisYear - 3).ToString();
			var y7 = (thisYear - 2).ToString();
			var y6 = (thisYear - 1).ToString();
			var y5 = (thisYear - 0).ToString();
			var y4 = (thisYear + 1).ToString();
			var y3 = (thisYear + 2).ToString();

			// Local time, not UTC. EndDate is compared as text, so the order is correct only when
			// EndDate is stored as the same eight-digit yyyyMMdd form; the filter above also drops
			// rows with an empty EndDate.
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


		/// <summary>
		/// Same calendar window as QueryArchiveSubjectsAsync. The distinct keeps a group that has
		/// several matching courses from being listed more than once, and courses without a subject
		/// are excluded.
		/// </summary>
		private static Task<List<LocalUserGroup>> QueryArchiveUserGroupsAsync(this SQLiteConnection connection, ISignedInUser signedInUser, bool isOwn, string year)
		{
			var serverUriString = signedInUser.ServerInformation.UriString;

			var id = signedInUser.PersonalUser.Id;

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

			// Bound after the six years and before isOwn, matching the order of the placeholders
			// in the SQL.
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
		/// Unlike the subject and group queries, this one has no ServerUri or UserSerial filter;
		/// the subject id and the isOwn flag alone narrow the courses.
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



		/// <summary>
		/// Forwards to the shared group query with isOwn set to true; NotOwn below is the same call
		/// with false.
		/// </summary>
		public static async Task<List<LocalCourseView>> ListArchiveOwnCoursesByUserGroupAsync(this SQLiteConnection connection, Guid groupId, string year)
		{
			// The Guid is bound as its string form and compared with g.LocalId.
			return await ListArchiveCoursesByUserGroupAsync(connection, groupId.ToString(), true, year);
		}

		public static async Task<List<LocalCourseView>> ListArchiveNotOwnCoursesByUserGroupAsync(this SQLiteConnection connection, Guid groupId, string year)
		{
			return await ListArchiveCoursesByUserGroupAsync(connection, groupId.ToString(), false, year);
		}

		/// <summary>
		/// Returns the pending query task without awaiting it; the public wrappers await it.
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

        /// <summary>
        /// Finds groups whose SubjectTag belongs to any subject with the given MasterId, scoped to
        /// the signed-in server and user, most recently updated first.
        /// </summary>
        public static async Task<List<LocalUserGroup>> ListUserGroupsBySubjectAsync(this SQLiteConnection connection, ISignedInUser signedInUser, long subjectId)
        {
            const string sql = @"
select * 
from UserGroups 
where ServerUri = ? 
    and UserSerial = ?
    and SubjectTag in (
        select Tag 
        from Subjects
        where MasterId = ?
    )
order by UpdatedAt desc
";
            return await connection
                .QueryAsync<LocalUserGroup>(
                    sql,
                    signedInUser.ServerInformation.UriString,
                    signedInUser.PersonalUser.Id,
                    subjectId
                );
        }

        /// <summary>
        /// Deleted or missing assets are skipped; if several rows share the LocalUri, the first one
        /// returned is used, and null when none match.
        /// </summary>
        public static async Task<LocalAsset> FindAssetFromLocalUriAsync(this SQLiteConnection connection, ISignedInUser signedInUser, string localUri)
        {
            const string sql =
                @"select * from Assets 
where ServerUri = ? 
and UserSerial = ?
and LocalUri = ?
and IsDeleted = 0
and IsMissing = 0";

            var assets = await connection
                .QueryAsync<LocalAsset>(
                    sql,
                    signedInUser.ServerInformation.UriString,
                    signedInUser.PersonalUser.Id,
                    localUri
                );
            return assets.FirstOrDefault();
        }

        public static async Task<LocalNote> RenameNoteAsync(this SQLiteConnection connection, Guid noteId, string newName)
        {
            // Because the archive test sits in the where clause, a note with no matching course
            // has a null IsSentToArchive and is excluded, so renaming it throws as well.
            const string sql =
                @"select * from Notes left outer join Courses on Notes.LocalCourseId = Courses.LocalId
where Notes.LocalId = ?
and Courses.IsSentToArchive = 0
limit 1";

            var notes = await connection.QueryAsync<LocalNote>(sql, noteId);
            var note = notes.FirstOrDefault();
            if (note == null)
                throw new InvalidOperationException();

            const string name = "Name";
            // Marks the note as modified with a UTC timestamp so the upload queries pick it up
            // again.
            const string sql2 = @"update Notes set IsModified = 1, ModifiedAt = ?, " + name + " = ? where LocalId = ?";
            await connection.ExecuteAsync(sql2, DateTime.UtcNow, newName, noteId);
            // The note is read back after the update so the caller receives the stored values, not
            // the copy loaded above.
            return await connection.FindAsync<LocalNote>(x => x.LocalId == noteId);
        }

        public static async Task ReserveNoteUploadingAsync(this SQLiteConnection connection, Guid noteId, bool immediate)
        {
            const string sql = @"update Notes set IsReserved = 1, ReservedAt = ?, ForceUploadAt = ? where LocalId = ?";
            // An immediate reservation makes the note due at once; otherwise ForceUploadAt is
            // null.
            await connection.ExecuteAsync(sql, DateTime.UtcNow, immediate ? (DateTime?)DateTime.UtcNow : null, noteId);
        }

        public static async Task<bool> EnsureNoteForceUploadIfReservedAsync(this SQLiteConnection connection, Guid noteId)
        {
            // Only reserved notes are touched; the result is true when a row was updated, false
            // for an unreserved or unknown note.
            const string sql = @"update Notes set ForceUploadAt = ? where LocalId = ? and IsReserved = 1";
            var result = await connection.ExecuteAsync(sql, DateTime.UtcNow, noteId);
            return (result > 0);
        }

        public static async Task DelayNoteUploadingAsync(this SQLiteConnection connection, Guid noteId)
        {
            // Clears the reservation but keeps ForceUploadAt, so the note stays due for the upload
            // queries.
            const string sql = @"update Notes set IsReserved = 0 where LocalId = ?";
            await connection.ExecuteAsync(sql, noteId);
        }

        public static async Task CancelNoteUploadingAsync(this SQLiteConnection connection, Guid noteId, DateTime modifiedAt)
        {
            // Applies only if the note's ModifiedAt is earlier than the given time; a note edited
            // since then keeps its reservation and due time.
            const string sql = @"update Notes set IsReserved = 0, ForceUploadAt = null where LocalId = ? and ModifiedAt < ?";
            await connection.ExecuteAsync(sql, noteId, modifiedAt);
        }

        public static async Task CommitNoteUploadingAsync(this SQLiteConnection connection, Guid noteLocalId, long noteRemoteId, long version, DateTime modifiedAt, DateTime forceUploadRequestAt)
        {
            // Stores the remote Id and version and clears every pending flag, but only when the
            // note has not changed since modifiedAt and its ForceUploadAt is no later than
            // forceUploadRequestAt. A newer edit, a renewed force request or a null ForceUploadAt
            // leaves the row pending.
            const string sql = @"update Notes set Id = ?, Version = ?, IsModified = 0, IsReserved = 0, ForceUploadAt = null where LocalId = ? and ModifiedAt < ? and ForceUploadAt <= ?";
            await connection.ExecuteAsync(sql, noteRemoteId, version, noteLocalId, modifiedAt, forceUploadRequestAt);
        }

        public static async Task<DateTime?> MinNoteModifiedAtAsync(this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            // Oldest ModifiedAt among live, modified, unreserved notes; an empty result becomes
            // null rather than a default DateTime.
            const string sql = @"select ModifiedAt from Notes where ServerUri = ? and UserSerial = ? and IsDeleted = 0 and IsMissing = 0 and IsModified = 1 and IsReserved = 0 order by ModifiedAt asc limit 1";
            var result = await connection.QueryAsync<DateTime>(sql, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
            return result.Count > 0 ? result.First() : (DateTime?)null;
        }

        public static async Task<LocalNote> PeekUploadTargetNoteAsync(this SQLiteConnection connection, ISignedInUser signedInUser, double delaySeconds)
        {
            // A note with a null ForceUploadAt never matches, because comparing null with a value
            // is not true in SQL.
            const string sql = @"select * from Notes where ServerUri = ? and UserSerial = ? and IsDeleted = 0 and IsMissing = 0 and IsModified = 1 and IsReserved = 0 and ForceUploadAt <= ? order by ModifiedAt asc limit 1";

            // The cutoff is now minus delaySeconds in UTC; with 30 seconds a note qualifies only
            // if its ForceUploadAt is at least 30 seconds old. The earliest modified note comes
            // first.
            var notes = await connection.QueryAsync<LocalNote>(sql, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id, DateTime.UtcNow.AddSeconds(-delaySeconds));
            return notes.FirstOrDefault();
        }

		/// <summary>
		/// 対象のノートに属する、未使用アセットを検出して返します。
		/// </summary>
		/// <param name="noteId"></param>
		/// <returns></returns>
		public static async Task<List<LocalTemporaryAssetReference>> ListUnreferencedAssetsAsync( this SQLiteConnection connection, Guid noteId )
		{
			// Inner join on LocalAssetId, so a reference whose asset row is gone is not returned;
			// results follow the assets' Position order.
			var sql = @"select NoteAssets.* from NoteAssets, Assets where Uploading = 0 and NoteAssets.LocalNoteId = ? and NoteAssets.LocalAssetId = Assets.LocalId order by Assets.Position";
			return await connection.QueryAsync<LocalTemporaryAssetReference>( sql, noteId );
		}

        public static async Task<List<LocalNote>> ListConflictNotesAsync(this SQLiteConnection connection, bool shouldModified, ISignedInUser signedInUser)
        {
            // Only conflicted notes for the signed-in server and user are selected; deleted ones
            // are removed in memory afterwards.
            const string sql = @"select * from Notes left outer join Courses on Notes.LocalCourseId = Courses.LocalId where Notes.ServerUri = ? and Notes.UserSerial = ? and Notes.IsConflicted = 1";
            var notes = await connection.QueryAsync<LocalNote>(sql, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
            return notes?.Where(x => !x.IsDeleted).ToList();
        }
    }
}
