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
            return await connection.QueryAsync<LocalUserGroup>(
                "select * from UserGroups where LocalId in (select LocalUserGroupId from Courses where LocalSubjectId = ?)", subject.LocalId);
        }

        /// <summary>
        /// Groups are matched through Subjects.MasterId rather than a subject tag, and the newest
        /// update comes first.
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
        /// isOwn selects the query variant. Both variants filter on the group, the creation year
        /// and the archived flag.
        /// </summary>
        public static async Task<List<LocalCourseView>> ListArchiveCoursesByUserGroupAsync(this SQLiteConnection connection, Guid groupId, string year, bool isOwn)
        {
            return isOwn
                ? await connection.ListArchiveOwnCoursesByUserGroupAsync(groupId, year)
                : await connection.ListArchiveNotOwnCoursesByUserGroupAsync(groupId, year);
        }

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
            // Only a live asset matches. Deleted or missing rows return null.
            return assets.FirstOrDefault();
        }

        public static async Task RecordAssetAccessTimeAsync(this SQLiteConnection connection, Guid assetId)
        {
            const string sql = @"update Assets set LastAccessedAt = ? where LocalId = ?";
            // Access times are stored in UTC, like the other timestamps in this class.
            await connection.ExecuteAsync(sql, DateTime.UtcNow, assetId);
        }

        public static async Task UpdateAssetExtensionAndRecordAssetAccessTimeAsync(this SQLiteConnection connection, Guid assetId, string extension)
        {
            const string sql = @"update Assets set Extension = ?, LastAccessedAt = ? where LocalId = ?";
            await connection.ExecuteAsync(sql, extension, DateTime.UtcNow, assetId);
        }

        public static async Task<LocalNote> FindLastAccessedNoteAsync(this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            const string sql =
                @"select * from Notes 
where ServerUri = ?
and UserSerial = ?
and IsDeleted = 0
and IsMissing = 0
order by ModifiedAt desc
limit 1";

            var notes = await connection.QueryAsync<LocalNote>(sql, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
            // The most recently modified live note is used, not LastAccessedAt.
            return notes.FirstOrDefault();
        }

        public static async Task RecordNoteAccessTimeAsync(this SQLiteConnection connection, Guid noteId)
        {
            const string sql = @"update Notes set LastAccessedAt = ? where LocalId = ?";
            await connection.ExecuteAsync(sql, DateTime.UtcNow, noteId);
        }

        public static async Task ResetNoteVersionAsync(this SQLiteConnection connection, Guid noteId, long version)
        {
            // Adopting a server version also drops the local-edit and conflict flags. Local
            // changes not yet uploaded are no longer marked.
            const string sql = @"update Notes set IsModified = 0, IsConflicted = 0, Version = ? where LocalId = ?";
            await connection.ExecuteAsync(sql, version, noteId);
        }

        public static async Task SetNoteConflictAsync(this SQLiteConnection connection, Guid noteId)
        {
            const string sql = @"update Notes set IsConflicted = 1 where LocalId = ?";
            await connection.ExecuteAsync(sql, noteId);
        }

        public static async Task ResetNoteConflictAsync(this SQLiteConnection connection, Guid noteId)
        {
            // Unlike ResetNoteVersionAsync, this leaves Version unchanged.
            const string sql = @"update Notes set IsModified = 0, IsConflicted = 0 where LocalId = ?";
            await connection.ExecuteAsync(sql, noteId);
        }

        public static async Task<LocalNote> RenameNoteAsync(this SQLiteConnection connection, Guid noteId, string newName)
        {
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
            // The column name is fixed by the constant. Only the values are bound as parameters.
            const string sql2 = @"update Notes set IsModified = 1, ModifiedAt = ?, " + name + " = ? where LocalId = ?";
            await connection.ExecuteAsync(sql2, DateTime.UtcNow, newName, noteId);
            // Returns the row as re-read after the update, so the caller sees the new name,
            // ModifiedAt and IsModified.
            return await connection.FindAsync<LocalNote>(x => x.LocalId == noteId);
        }

        public static async Task ReserveNoteUploadingAsync(this SQLiteConnection connection, Guid noteId, bool immediate)
        {
            const string sql = @"update Notes set IsReserved = 1, ReservedAt = ?, ForceUploadAt = ? where LocalId = ?";
            // An immediate reservation stamps ForceUploadAt with the current UTC time. Otherwise
            // it stores null. A null ForceUploadAt never satisfies "ForceUploadAt <= ?" in
            // PeekUploadTargetNoteAsync, so such a note waits until
            // EnsureNoteForceUploadIfReservedAsync sets a time.
            await connection.ExecuteAsync(sql, DateTime.UtcNow, immediate ? (DateTime?)DateTime.UtcNow : null, noteId);
        }

        public static async Task<bool> EnsureNoteForceUploadIfReservedAsync(this SQLiteConnection connection, Guid noteId)
        {
            // Returns false when the note is not reserved or no row has this id. In either case no
            // force time is written.
            const string sql = @"update Notes set ForceUploadAt = ? where LocalId = ? and IsReserved = 1";
            var result = await connection.ExecuteAsync(sql, DateTime.UtcNow, noteId);
            return (result > 0);
        }

        public static async Task DelayNoteUploadingAsync(this SQLiteConnection connection, Guid noteId)
        {
            // Clears only the reservation. ForceUploadAt is kept, so once IsReserved is 0 again
            // the note becomes eligible in PeekUploadTargetNoteAsync as soon as that time passes
            // the delay.
            const string sql = @"update Notes set IsReserved = 0 where LocalId = ?";
            await connection.ExecuteAsync(sql, noteId);
        }

        public static async Task CancelNoteUploadingAsync(this SQLiteConnection connection, Guid noteId, DateTime modifiedAt)
        {
            // Cancels only when the note has not been edited since modifiedAt. A newer edit keeps
            // its reservation and force time. ForceUploadAt is cleared here but not by
            // DelayNoteUploadingAsync.
            const string sql = @"update Notes set IsReserved = 0, ForceUploadAt = null where LocalId = ? and ModifiedAt < ?";
            await connection.ExecuteAsync(sql, noteId, modifiedAt);
        }

        public static async Task CommitNoteUploadingAsync(this SQLiteConnection connection, Guid noteLocalId, long noteRemoteId, long version, DateTime modifiedAt, DateTime forceUploadRequestAt)
        {
            // Commits only if the row is unchanged since the upload snapshot: ModifiedAt must be
            // earlier than the snapshot's modifiedAt, and ForceUploadAt no later than
            // forceUploadRequestAt. An edit or a new force request made during the upload keeps
            // IsModified and the reservation, so the note is uploaded again. A null ForceUploadAt
            // makes the comparison null in SQL, so no row is updated.
            const string sql = @"update Notes set Id = ?, Version = ?, IsModified = 0, IsReserved = 0, ForceUploadAt = null where LocalId = ? and ModifiedAt < ? and ForceUploadAt <= ?";
            await connection.ExecuteAsync(sql, noteRemoteId, version, noteLocalId, modifiedAt, forceUploadRequestAt);
        }

        public static async Task<DateTime?> MinNoteModifiedAtAsync(this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            // This is the earliest pending local edit not yet reserved for upload. It returns null
            // when there is none, so callers can tell "nothing to upload" apart from a real time.
            const string sql = @"select ModifiedAt from Notes where ServerUri = ? and UserSerial = ? and IsDeleted = 0 and IsMissing = 0 and IsModified = 1 and IsReserved = 0 order by ModifiedAt asc limit 1";
            var result = await connection.QueryAsync<DateTime>(sql, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
            return result.Count > 0 ? result.First() : (DateTime?)null;
        }

        public static async Task<LocalNote> PeekUploadTargetNoteAsync(this SQLiteConnection connection, ISignedInUser signedInUser, double delaySeconds)
        {
            // Picks the oldest edit whose force time is at least delaySeconds in the past. For
            // example, with delaySeconds 30 at 12:00:30 UTC, only notes with ForceUploadAt at or
            // before 12:00:00 qualify. Reserved, deleted and missing notes are skipped, and so are
            // notes with a null ForceUploadAt.
            const string sql = @"select * from Notes where ServerUri = ? and UserSerial = ? and IsDeleted = 0 and IsMissing = 0 and IsModified = 1 and IsReserved = 0 and ForceUploadAt <= ? order by ModifiedAt asc limit 1";

            var notes = await connection.QueryAsync<LocalNote>(sql, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id, DateTime.UtcNow.AddSeconds(-delaySeconds));
            return notes.FirstOrDefault();
        }

        public static async Task<List<LocalNote>> ListConflictNotesAsync(this SQLiteConnection connection, bool shouldModified, ISignedInUser signedInUser)
        {
            const string sql = @"select * from Notes left outer join Courses on Notes.LocalCourseId = Courses.LocalId where Notes.ServerUri = ? and Notes.UserSerial = ? and Notes.IsConflicted = 1";
            var notes = await connection.QueryAsync<LocalNote>(sql, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
            // Deleted notes are dropped in memory. Missing and reserved notes are kept.
            return notes?.Where(x => !x.IsDeleted).ToList();
        }
    }
}
