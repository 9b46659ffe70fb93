/*
 * Extension methods on an SQLite connection that prune orphaned course data, build note views, and
 * update asset and note rows. The cleanup deletes run in dependency order: courses without live
 * notes go first, then user groups and subjects that no remaining course references, so the later
 * deletes also catch rows freed by the first. The lookups are scoped by the signed-in user's
 * server URI and user id. The update methods target one row by local id and stamp the current UTC
 * time. The view methods load a note by key and copy its fields into view objects.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DravoNia.Logging;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Models.Remote;
using SQLite;

namespace QuataTix.Logic.Services.Local
{
    public static partial class LocalDatabaseQueryExtension
    {
        /// <summary>
        /// Returns true when at least one of the three deletes removed a row. For example, counts
        /// of 0, 2 and 0 give true, and 0, 0 and 0 give false.
        /// </summary>
        public static async Task<bool> DeleteUnknownCoursesAsync(
            this SQLiteConnection connection,
            ISignedInUser signedInUser
            )
        {
            var resultValue = false;

            // Removes only courses that are neither own nor school courses and that have no
            // undeleted note for the same server and user. Notes flagged IsDeleted do not keep a
            // course alive.
            var n1 = await connection.ExecuteAsync(
                "delete from Courses " +
                "where Courses.IsOwn = 0 and Courses.InSchool = 0 " +
                "and Courses.ServerUri = ? and Courses.UserSerial = ? " +
                "and not exists( select * from Notes N where N.IsDeleted = 0 " +
                "and Courses.LocalId = N.LocalCourseId and N.ServerUri = Courses.ServerUri " +
                "and N.UserSerial = Courses.UserSerial )",
                signedInUser.ServerInformation.UriString,
                signedInUser.PersonalUser.Id
                );

            Log.DebugFormat(Log.Current(), "Delete Course count = {0}", n1);

            if (n1 > 0)
            {
                resultValue = true;
            }

            // Unlike the course delete, this one has no IsOwn or InSchool filter. Any group with
            // no course row for the same server and user is removed, including groups whose
            // courses were deleted just above.
            var n2 = await connection.ExecuteAsync(
                "delete from UserGroups " +
                "where UserGroups.ServerUri = ? and UserGroups.UserSerial = ? " +
                "and not exists( select * from Courses C " +
                "where UserGroups.LocalId = C.LocalUserGroupId and C.ServerUri = UserGroups.ServerUri " +
                "and C.UserSerial = UserGroups.UserSerial )",
                signedInUser.ServerInformation.UriString,
                signedInUser.PersonalUser.Id
                );

            Log.DebugFormat(Log.Current(), "Delete UserGroup count = {0}", n2);

            if (n2 > 0)
            {
                resultValue = true;
            }

            // Same rule as for user groups: a subject survives only while some course of this
            // server and user still points at it.
            var n3 = await connection.ExecuteAsync(
                "delete from Subjects where Subjects.ServerUri = ? " +
                "and Subjects.UserSerial = ? " +
                "and not exists( select * from Courses C " +
                "where Subjects.LocalId = C.LocalSubjectId and C.ServerUri = Subjects.ServerUri " +
                "and C.UserSerial = Subjects.UserSerial )",
                signedInUser.ServerInformation.UriString,
                signedInUser.PersonalUser.Id
                );

            Log.DebugFormat(Log.Current(), "Delete Subject count = {0}", n3);

            if (n3 > 0)
            {
                resultValue = true;
            }

            return resultValue;
        }

        public static async Task<LocalNoteView> GetNoteViewAsync(
            this SQLiteConnection connection,
            Guid noteId
        )
        {
            var note = await connection.GetAsync<LocalNote>(noteId);

            var noteview = new LocalNoteView
            {
                LocalNoteId = note.LocalId,
                RemoteNoteId = note.RemoteId,
                NoteName = note.Name,
            };

            return noteview;
        }

        public static async Task<LocalCourseNoteView> GetCourseNoteViewAsync(
            this SQLiteConnection connection,
            Guid noteId
        )
        {
            var note = await connection.GetAsync<LocalNote>(noteId);

            // The course view is found through the note's LocalCourseId, which is why the note has
            // to be read first.
            var courseview = await connection.GetCourseViewAsync(
                note.LocalCourseId
            );

            // LocalNoteId takes the noteId argument, which is the same key the note was loaded
            // with.
            var courseNoteView = new LocalCourseNoteView
            (
                courseview,
                new LocalNoteView
                {
                    LocalNoteId = noteId,
                    NoteName = note.Name,
                    RemoteNoteId = note.RemoteId,
                }
            );

            return courseNoteView;
        }

        public static async Task<LocalAsset> FindLocalAssetAsync(
            this SQLiteConnection connection,
            ISignedInUser signedInUser,
            string localUri
        )
        {
            // When several assets share a local URI for this server and owner, ordering by
            // CreatedAt descending with limit 1 picks the newest. FirstOrDefault gives null when
            // nothing matches.
            var result = await connection.QueryAsync<LocalAsset>(
                "select * from Assets where LocalUri = ? and ServerUri = ? " +
                "and LocalOwner = ? order by CreatedAt desc limit 1 ",
                localUri,
                signedInUser.ServerInformation.UriString,
                signedInUser.PersonalUser.Id
            );

            return result.FirstOrDefault();
        }

        public static async Task UpdateAssetLastAccessAsync(
            this SQLiteConnection connection,
            Guid assetId
        )
        {
            // Matches on LocalId only. An unknown id makes the SQL update touch zero rows.
            await connection.ExecuteAsync(
                "update Assets set LastAccessedAt = ? where LocalId = ?",
                DateTime.UtcNow,
                assetId
            );
        }

        public static async Task UpdateAssetExtensionAndLastAccessAsync(
            this SQLiteConnection connection,
            string extension,
            Guid assetId
        )
        {
            // The extension is stored lower-cased, so "PDF" and "pdf" end up as the same value. A
            // null extension throws here, before any row is changed.
            var ext = extension.ToLowerInvariant();
            var now = DateTime.UtcNow;

            await connection.ExecuteAsync(
                "update Assets set Extension = ?, LastAccessedAt = ? where LocalId = ?",
                ext,
                now,
                assetId
            );
        }

        public static async Task<LocalNote> FindLatestNoteAsync(
            this SQLiteConnection connection,
            ISignedInUser signedInUser
        )
        {
            // Skips deleted notes and returns the live note with the latest LastAccessedAt.
            // Returns null when the user has no live notes on this server.
            var result = await connection.QueryAsync<LocalNote>(
                "select * from Notes where IsDeleted = 0 " +
                "and ServerUri = ? and UserSerial = ? order by LastAccessedAt desc limit 1 ",
                signedInUser.ServerInformation.UriString,
                signedInUser.PersonalUser.Id
            );

            return result.FirstOrDefault();
        }

        public static async Task<LocalNote> ChangeNoteNameAsync(
            this SQLiteConnection connection,
            Guid noteId,
            string newName
        )
        {
            // Sets IsModified and ModifiedAt together with the new name. The note is then read
            // back so the caller gets the stored values.
            await connection.ExecuteAsync(
                "update Notes set Name = ?, IsModified = 1, ModifiedAt = ? where LocalId = ?",
                newName,
                DateTime.UtcNow,
                noteId
            );

            var note = await connection.GetAsync<LocalNote>(noteId);

            return note;
        }

        public static async Task SetNoteIsModifiedAsync(
            this SQLiteConnection connection,
            Guid noteId,
            bool immediate
        )
        {
            // Captured once, so in the immediate branch ModifiedAt and ForceUploadRequestAt
            // receive the identical time.
            var changeTime = DateTime.UtcNow;

            if (immediate)
            {
                await connection.ExecuteAsync(
                    "update Notes set IsModified = 1, ModifiedAt = ?, " +
                    "ForceUpload = 1, ForceUploadRequestAt = ? where LocalId = ?",
                    changeTime,
                    changeTime,
                    noteId
                );
            }
            else
            {
                // The non-immediate path only marks the note modified and leaves ForceUpload and
                // ForceUploadRequestAt as they were.
                await connection.ExecuteAsync(
                    "update Notes set IsModified = 1, ModifiedAt = ? where LocalId = ?",
                    changeTime,
                    noteId
                );
            }
        }
    }
}
