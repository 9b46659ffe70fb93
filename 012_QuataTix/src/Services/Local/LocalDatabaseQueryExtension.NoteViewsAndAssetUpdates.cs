/*
 * SQLite extension methods that tidy and update the local cache of one signed-in user, always
 * filtering by that user's server URI and user serial where they touch more than one row.
 * DeleteUnknownCoursesAsync prunes courses that no live note references, then user groups and
 * subjects that no course references. The remaining methods build note views, pick the most
 * recently used note or asset, and stamp UTC modification or access times on Notes and Assets
 * rows.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DravoNia.Logging;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Local.Views;
using QuataTix.Models.Remote;
using SQLite;

namespace QuataTix.Services.Local
{
    public static partial class LocalDatabaseQueryExtension
    {
        /// <summary>
        /// Runs three deletes and returns true if any of them removed at least one row. Courses go
        /// first, so a user group or subject whose only referencing course is deleted here is freed
        /// by the later passes of the same call.
        /// </summary>
        public static async Task<bool> DeleteUnknownCoursesAsync(
            this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            bool deleted = false;

            // Only courses that are neither own nor in school are candidates. A course counts as
            // in use only while a note with IsDeleted = 0 points at it, so a course whose notes
            // are all flagged deleted is removed.
            var deleteCourseCount = await connection.ExecuteAsync(
                "delete from Courses " +
                "where Courses.IsOwn = 0 " +
                "and Courses.InSchool = 0 " +
                "and Courses.ServerUri = ? " +
                "and Courses.UserSerial = ? " +
                "and not exists( " +  // can't delete existing course.
                "select * from Notes N " +
                "where N.IsDeleted = 0 " +
                "and Courses.LocalId = N.LocalCourseId " +
                "and N.ServerUri = Courses.ServerUri " +
                "and N.UserSerial = Courses.UserSerial " +
                ")",
                signedInUser.ServerInformation.UriString,
                signedInUser.PersonalUser.Id);

            Log.Current().DebugFormat("Delete Course count = {0}", deleteCourseCount);

            // The flag stays true once set, so later passes that delete nothing cannot clear it.
            if (deleteCourseCount > 0)
            {
                deleted = true;
            }

            // Unlike courses, user groups have no IsOwn or InSchool filter: any group of this user
            // that no course row references is removed, whatever that course's state.
            var deleteUserGroupCount = await connection.ExecuteAsync(
                "delete from UserGroups " +
                "where UserGroups.ServerUri = ? " +
                "and UserGroups.UserSerial = ? " +
                "and not exists( " +  // can't delete existing user group.
                "select * from Courses C " +
                "where UserGroups.LocalId = C.LocalUserGroupId " +
                "and C.ServerUri = UserGroups.ServerUri " +
                "and C.UserSerial = UserGroups.UserSerial " +
                ")",
                signedInUser.ServerInformation.UriString,
                signedInUser.PersonalUser.Id);

            Log.Current().DebugFormat("Delete UserGroup count = {0}", deleteUserGroupCount);

            if (deleteUserGroupCount > 0)
            {
                deleted = true;
            }

            // Same rule as user groups, matched through the course's LocalSubjectId.
            var deleteSubjectCount = await connection.ExecuteAsync(
                "delete from Subjects " +
                "where Subjects.ServerUri = ? " +
                "and Subjects.UserSerial = ? " +
                "and not exists( " +  // can't delete existing subject.
                "select * from Courses C " +
                "where Subjects.LocalId = C.LocalSubjectId " +
                "and C.ServerUri = Subjects.ServerUri " +
                "and C.UserSerial = Subjects.UserSerial " +
                ")",
                signedInUser.ServerInformation.UriString,
                signedInUser.PersonalUser.Id);

            Log.Current().DebugFormat("Delete Subject count = {0}", deleteSubjectCount);

            if (deleteSubjectCount > 0)
            {
                deleted = true;
            }

            return deleted;
        }

        public static async Task<LocalNoteView> GetNoteViewAsync(
            this SQLiteConnection connection, Guid noteId)
        {
            // Looked up by primary key, and the view copies only the note's identifiers and name.
            var note = await connection.GetAsync<LocalNote>(noteId);
            return new LocalNoteView
            {
                LocalNoteId = note.LocalId,
                RemoteNoteId = note.RemoteId,
                NoteName = note.Name,
            };
        }

        public static async Task<LocalCourseNoteView> GetCourseNoteViewAsync(
            this SQLiteConnection connection, Guid noteId)
        {
            var note = await connection.GetAsync<LocalNote>(noteId);

            // The course view is found through the note's LocalCourseId, so the pair always
            // describes the note's own course.
            var course = await connection.GetCourseViewAsync(note.LocalCourseId);

            return new LocalCourseNoteView(
                course,
                new LocalNoteView
                {
                    LocalNoteId = noteId,
                    NoteName = note.Name,
                    RemoteNoteId = note.RemoteId,
                });
        }

        public static async Task<LocalNote> GetProperLocalNoteAsync(
            this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            // Takes the non-deleted note with the latest LastAccessedAt, e.g. notes last accessed
            // at 09:00 and 10:00 yield the 10:00 one. The result is null when the user has no live
            // notes.
            var result = await connection.QueryAsync<LocalNote>(
                "select * from Notes " +
                "where IsDeleted = 0 " +
                "and ServerUri = ? " +
                "and UserSerial = ? " +
                "order by LastAccessedAt desc limit 1 ",
                signedInUser.ServerInformation.UriString,
                signedInUser.PersonalUser.Id);
            return result.FirstOrDefault();
        }

        public static async Task UpdateNoteModifiedAsync(
            this SQLiteConnection connection, Guid noteId, bool immediate = false)
        {
            // One timestamp is taken so that ModifiedAt and ForceUploadRequestAt hold the same
            // value.
            var now = DateTime.UtcNow;

            // With immediate set, the note is also flagged ForceUpload. The default path only
            // marks it modified.
            if (immediate)
            {
                await connection.ExecuteAsync(
                    "update Notes set IsModified = 1, " +
                    "ModifiedAt = ?, ForceUpload = 1, ForceUploadRequestAt = ? " +
                    "where LocalId = ?",
                    now, now, noteId);
            }
            else
            {
                await connection.ExecuteAsync("update Notes set IsModified = 1, ModifiedAt = ? where LocalId = ?",
                    now, noteId);
            }
        }

        /// <summary>
        /// Stores newName in the note's Name column and marks the note modified, then reads the row
        /// back so the caller receives the updated entity.
        /// </summary>
        public static async Task<LocalNote> UpdateLocalAssetPathAsync(
            this SQLiteConnection connection, Guid noteId, string newName)
        {
            await connection.ExecuteAsync(
                "update Notes set Name = ?, IsModified = 1, ModifiedAt = ? where LocalId = ?",
                newName, DateTime.UtcNow, noteId);

            return await connection.GetAsync<LocalNote>(noteId);
        }

        public static async Task UpdateAssetExtensionAsync(
            this SQLiteConnection connection, Guid assetId, string extension)
        {
            // Invariant lowercasing stores ".PNG" as ".png" whatever the device culture. The
            // update also refreshes LastAccessedAt.
            string lowerExtension = extension.ToLowerInvariant();
            DateTime now = DateTime.UtcNow;

            await connection.ExecuteAsync("update Assets set Extension = ?, LastAccessedAt = ? where LocalId = ?", lowerExtension, now, assetId);
        }

        public static async Task<LocalAsset> ProperAssetForLocalUriAsync(this SQLiteConnection connection, string localUri, ISignedInUser signedInUser)
        {
            // Matches on LocalUri, server and LocalOwner. If several rows match, the newest
            // CreatedAt wins, and null is returned when none match.
            var result = await connection.QueryAsync<LocalAsset>(
                "select * from Assets where LocalUri = ? and ServerUri = ? and LocalOwner = ? order by CreatedAt desc limit 1 ",
                localUri,
                signedInUser.ServerInformation.UriString,
                signedInUser.PersonalUser.Id);
            return result.FirstOrDefault();
        }

        public static async Task UpdateAssetLastAccessedTimeAsync(this SQLiteConnection connection, Guid assetId)
        {
            // Only LastAccessedAt changes. Extension and the other columns are left as they are.
            await connection.ExecuteAsync("update Assets set LastAccessedAt = ? where LocalId = ?", DateTime.UtcNow, assetId);
        }
    }
}
