/*
 * Extension queries on the local SQLite store for courses, notes and assets, each a single SQL
 * statement run through the connection's QueryAsync or ExecuteAsync with positional ? parameters.
 * Rows for one signed-in user are scoped by the pair of server URI and user id, which most queries
 * take from ISignedInUser. The set-missing helpers flag courses in bulk. The note helpers read or
 * update the IsModified, IsConflicted, Version and LastAccessedAt columns of one row by its local
 * id. The note reads shown here skip rows flagged deleted, and most also skip rows flagged
 * missing.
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
    public static partial class LocalDatabaseQueryExtension
    {
        /// <summary>
        /// The groups in which the subject has a course, matched through the Courses table.
        /// </summary>
        public static async Task<List<LocalUserGroup>> ListUserGroupsBySubjectAsync(this SQLiteConnection connection, LocalSubject subject)
        {
            // The IN subquery lists each group once even when the subject has several courses in
            // it. A subject with no courses gives an empty list.
            return await connection.QueryAsync<LocalUserGroup>(
                "select * from UserGroups where LocalId in (select LocalUserGroupId from Courses where LocalSubjectId = ?)", subject.LocalId);
        }

        /// <summary>
        /// The user's groups in which the subject with this server id has a course.
        /// </summary>
        public static async Task<List<LocalUserGroup>> ListUserGroupsBySubjectAsync(this SQLiteConnection connection, ISignedInUser signedInUser, long subjectId)
        {
            // Unlike the overload above, the subject is matched by its server id. Only courses
            // stored for this user on this server count, so the same remote subject seen under
            // another account adds no groups.
            return await connection.QueryAsync<LocalUserGroup>(
                "select * from UserGroups where LocalId in (select c.LocalUserGroupId from Courses c, Subjects s where c.LocalSubjectId = s.LocalId and s.RemoteId = ? and c.ServerUri = ? and c.UserSerial = ?)",
                subjectId, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
        }

        public static async Task<List<LocalCourseView>> ListArchiveCoursesByUserGroupAsync(this SQLiteConnection connection, Guid groupId, string year, bool isOwn)
        {
            // Only one of the two queries runs, chosen by isOwn, and groupId and year pass through
            // unchanged.
            return isOwn
                ? await connection.ListArchiveOwnCoursesByUserGroupAsync(groupId, year)
                : await connection.ListArchiveNotOwnCoursesByUserGroupAsync(groupId, year);
        }

        /// <summary>
        /// Flags as missing every course of this user on this server that is neither archived nor
        /// deleted, and returns the row count the update reports.
        /// </summary>
        static async Task<int> SetMissingToOwnCoursesAsync(this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            const string sql =
                @"update Courses
set IsMissing = 1
where Courses.ServerUri = ?
and Courses.UserSerial = ?
and Courses.IsSentToArchive = 0
and Courses.IsDeleted = 0";

            return await connection.ExecuteAsync(sql, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
        }

        static async Task<int> SetMissingToCoursesInSchoolAsync(this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            // This update is scoped by server only, not by user. A course is flagged when its own
            // user is an active, non-deleted member of the master group of the course's group, and
            // that group is not deleted. Because the filters on Groups sit in the where clause, a
            // course whose GroupLocalId matches no Groups row is left unflagged.
            const string sql = @"
update Courses
set IsMissing = 1
where Courses.ServerUri = ?
and Courses.IsSentToArchive = 0
and Courses.IsDeleted = 0
and Exists
    (select * 
     from Members
     left outer join Groups on Groups.LocalId = Courses.GroupLocalId
     where Members.ServerUri = Courses.ServerUri
     and Members.UserSerial = Courses.UserSerial
     and Members.LocalGroupId = Groups.MasterLocalId
     and Members.IsActive = 1
     and Members.IsDeleted = 0
     and Groups.IsDeleted = 0
    )";

            return await connection.ExecuteAsync(sql, signedInUser.ServerInformation.UriString);
        }

        static async Task<int> SetMissingToArchiveOwnCoursesAsync(this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            // Same as the own-courses update above but for archived courses, so the two together
            // cover all of the user's non-deleted courses.
            const string sql = @"
update Courses
set IsMissing = 1
where Courses.ServerUri = ?
and Courses.UserSerial = ?
and Courses.IsSentToArchive = 1
and Courses.IsDeleted = 0";

            return await connection.ExecuteAsync(sql, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
        }

        public static async Task<List<LocalNote>> ListNotesInCourseAsync(this SQLiteConnection connection, ISignedInUser signedInUser, Guid courseId)
        {
            // Order is quoted because it is an SQL keyword, and the highest Order comes first.
            const string sql =
                @"select * from Notes
where LocalCourseId = ?
and ServerUri = ?
and UserSerial = ?
and IsDeleted = 0
and IsMissing = 0
order by ""Order"" desc";

            return await connection
                .QueryAsync<LocalNote>(
                    sql,
                    courseId,
                    signedInUser.ServerInformation.UriString,
                    signedInUser.PersonalUser.Id
                );
        }

        public static async Task RecordAssetAccessTimeAsync(this SQLiteConnection connection, Guid assetId)
        {
            const string sql = @"update Assets set LastAccessedAt = ? where LocalId = ?";
            // The access time is stored in UTC. An asset id with no row updates nothing.
            await connection.ExecuteAsync(sql, DateTime.UtcNow, assetId);
        }

        public static async Task UpdateAssetExtensionAndRecordAssetAccessTimeAsync(this SQLiteConnection connection, Guid assetId, string extension)
        {
            const string sql = @"update Assets set Extension = ?, LastAccessedAt = ? where LocalId = ?";
            // The extension and the access time change in one statement, so neither is written
            // without the other.
            await connection.ExecuteAsync(sql, extension, DateTime.UtcNow, assetId);
        }

        public static async Task<LocalNote> FindLastAccessedNoteAsync(this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            // Picks the note with the latest ModifiedAt among the user's notes that are neither
            // deleted nor missing. Limit 1 keeps at most one row.
            const string sql =
                @"select * from Notes 
where ServerUri = ?
and UserSerial = ?
and IsDeleted = 0
and IsMissing = 0
order by ModifiedAt desc
limit 1";

            var notes = await connection.QueryAsync<LocalNote>(sql, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
            // Returns null when the user has no such note.
            return notes.FirstOrDefault();
        }

        public static async Task RecordNoteAccessTimeAsync(this SQLiteConnection connection, Guid noteId)
        {
            const string sql = @"update Notes set LastAccessedAt = ? where LocalId = ?";
            await connection.ExecuteAsync(sql, DateTime.UtcNow, noteId);
        }

        public static async Task ResetNoteVersionAsync(this SQLiteConnection connection, Guid noteId, long version)
        {
            // Stores the given version and clears both the modified and conflicted flags in the
            // same update.
            const string sql = @"update Notes set IsModified = 0, IsConflicted = 0, Version = ? where LocalId = ?";
            await connection.ExecuteAsync(sql, version, noteId);
        }

        public static async Task SetNoteConflictAsync(this SQLiteConnection connection, Guid noteId)
        {
            // Only sets the flag and leaves IsModified and Version as they are.
            // ResetNoteConflictAsync or ResetNoteVersionAsync clears it again.
            const string sql = @"update Notes set IsConflicted = 1 where LocalId = ?";
            await connection.ExecuteAsync(sql, noteId);
        }

        public static async Task ResetNoteConflictAsync(this SQLiteConnection connection, Guid noteId)
        {
            // Clears the same two flags as ResetNoteVersionAsync but keeps the stored Version.
            const string sql = @"update Notes set IsModified = 0, IsConflicted = 0 where LocalId = ?";
            await connection.ExecuteAsync(sql, noteId);
        }

        /// <summary>
        /// The user's conflicted notes that are not deleted.
        /// </summary>
        public static async Task<List<LocalNote>> ListConflictNotesAsync(this SQLiteConnection connection, bool shouldModified, ISignedInUser signedInUser)
        {
            // Notes flagged missing are still returned, unlike the other note reads here.
            return await connection.QueryAsync<LocalNote>("select * from Notes where ServerUri = ? and UserSerial = ? and IsConflicted = 1 and IsDeleted = 0",
                signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
        }
    }
}
