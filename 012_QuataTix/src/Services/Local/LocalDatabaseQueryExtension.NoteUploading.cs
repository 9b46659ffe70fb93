/*
 * Tracks the upload lifecycle of locally edited notes in the SQLite Notes table, scoped per
 * signed-in user by ServerUri and UserSerial. GetNoteForUploadRequestAsync picks one pending note,
 * gives it a fresh ModifiedAt stamp and stores that stamp in Uploading. After the upload, the
 * caller passes that stamp back to a CommitNoteUploadingAsync overload, which clears the pending
 * flags only while ModifiedAt still equals it. Edits made during the upload therefore leave the
 * note pending. ForceUpload lets a note skip the quiet-period delay.
 */
namespace QuataTix.Services.Local
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using DravoNia.Logging;

    using QuataTix.Models.Local.Entities;
    using QuataTix.Models.Remote;

    using SQLite;

    public static partial class LocalDatabaseQueryExtension
    {
        /// <summary>
        /// Marks a modified, not-yet-forced note as forced and returns true. The next selection
        /// then takes it without waiting out the delay. Returns false when the note was unmodified
        /// or already forced.
        /// </summary>
        public static async Task<bool> CommitNoteDeleteUploadingAsync(this SQLiteConnection connection, Guid noteId)
        {
            var note = await connection.GetAsync<LocalNote>(noteId);
            if (note.IsModified && !note.ForceUpload)
            {
                await connection.ExecuteAsync("update Notes set ForceUpload = 1 where LocalId = ?", noteId);
                return true;
            }
            else
            {
                return false;
            }
        }
        public static async Task CancelNoteUploadingAsync(this SQLiteConnection connection, Guid noteId)
        {
            var note = await connection.GetAsync<LocalNote>(noteId);
            // ModifiedAt differing from Uploading means the note changed after it was stamped.
            // Moving ModifiedAt to now restarts its delay window.
            if (note.IsModified && !note.ForceUpload && note.ModifiedAt != note.Uploading)
            {
                await connection.ExecuteAsync("update Notes set ModifiedAt = ? where LocalId = ?", DateTime.UtcNow, noteId);
            }
        }
        public static async Task CommitNoteUploadingAsync(this SQLiteConnection connection, Guid noteId, DateTime modifiedAt)
        {
            var note = await connection.GetAsync<LocalNote>(noteId);
            // A mismatch means the note was edited after the stamp was taken, so the flags stay
            // set and the note is uploaded again.
            if (note.ModifiedAt == modifiedAt)
            {
                await connection.ExecuteAsync(
                    "update Notes set IsModified = 0, ForceUpload = 0 where LocalId = ?",
                    noteId);
            }
        }

        public static async Task CommitNoteUploadingAsync(
            this SQLiteConnection connection, Guid noteLocalId, DateTime modifiedAt, long noteRemoteId, long version,
            DateTime forceUploadRequestAt)
        {
            var note = await connection.GetAsync<LocalNote>(noteLocalId);

            // IsModified is already cleared, so nothing is written and the remote id and version
            // are left as they are.
            if(!note.IsModified)
            {
                Log.Warn("Not was uploaded. but new version already downloaded.");
            }
            else if (note.ModifiedAt == modifiedAt)
            {
                
                // Still the exact stamp that was uploaded, so the note is fully settled and linked
                // to its remote id and version.
                await connection.ExecuteAsync(
                    "update Notes set IsModified = 0, ForceUpload = 0, RemoteId = ?, Version = ? where LocalId = ?",
                    noteRemoteId, version, noteLocalId);
            }
            else
            {
                // The note was edited during the upload. If the force request is the one that was
                // served, only ForceUpload is cleared; IsModified stays so the newer edit follows
                // through the normal delay.
                if (note.ForceUpload && note.ForceUploadRequestAt == forceUploadRequestAt)
                {
                    await
                        connection.ExecuteAsync(
                            "update Notes set ForceUpload = 0, RemoteId = ?, Version = ? where LocalId = ?",
                            noteRemoteId, version, noteLocalId);
                }
                else
                {
                    // Records the server identity so later uploads of the newer edit target the
                    // same remote note.
                    await
                        connection.ExecuteAsync(
                            "update Notes set RemoteId = ?, Version = ? where LocalId = ?",
                            noteRemoteId, version, noteLocalId);
                }
            }
        }

        public static async Task<DateTime?> GetFirstModifiedDateOfNoteAsync(
            this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            // Yields null when no pending note exists, since min over no rows is NULL.
            return
                await
                    connection.ExecuteScalarAsync<DateTime?>(
                        "select min(ModifiedAt) from Notes where IsDeleted = 0 and IsConflicted = 0 and IsModified <> 0 and ServerUri = ? and UserSerial = ?",
                        signedInUser.ServerInformation.UriString,
                        signedInUser.PersonalUser.Id);
        }

        public static async Task<List<LocalNote>> GetUploadRequestedNotesAsync(
            this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            // Unlike GetNoteForUploadRequestAsync, this ignores ForceUpload and the delay and
            // changes no stamps.
            var notes =
                await
                    connection.QueryAsync<LocalNote>(
                        "select * from Notes where IsDeleted = 0 and IsModified <> 0 and IsConflicted = 0 and ServerUri = ? and UserSerial = ? order by ModifiedAt",
                        signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);

            return notes.ToList();
        }

        /// <summary>
        /// En get the oldest request of record written in the note collection uploadable.
        /// </summary>
        /// <param name="connection">Access target database.
        ///  connection to Note collection </param>
        /// <param name="signedInUser">Access: User information.
        /// If you store more than one user information, for identifying the user * required.</param>
        /// <returns>Oldest upload of writing, or null (upload more records not found).</returns>
        public static async Task<LocalNote> GetNoteForUploadRequestAsync(
            this SQLiteConnection connection, ISignedInUser signedInUser, double delaySeconds = 1.5)
        {
            // With the default 1.5 s and now at 10:00:10.0, a note qualifies only if forced or
            // last modified at or before 10:00:08.5.
            DateTime lowerBound = DateTime.UtcNow - TimeSpan.FromSeconds(delaySeconds);
            var notes =
                await
                    connection.QueryAsync<LocalNote>(
                        "select * from Notes where IsDeleted = 0 and IsConflicted = 0 and IsModified <> 0 and ( ForceUpload <> 0 or ModifiedAt <= ? ) and ServerUri = ? and UserSerial = ? order by ModifiedAt limit 1 ",
                        lowerBound,
                        signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);

            var note = notes.FirstOrDefault();
            if (note != null)
            {
                // The same filter includes the picked note itself, so this maximum exists whenever
                // a note was found.
                var newerModifiedAt =
                    await
                        connection.ExecuteScalarAsync<DateTime?>(
                            "select max(ModifiedAt) from Notes where IsDeleted = 0 and IsConflicted = 0 and IsModified <> 0 and ( ForceUpload <> 0 or ModifiedAt <= ? ) and ServerUri = ? and UserSerial = ?",
                            lowerBound,
                            signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);

                if (newerModifiedAt.HasValue)
                {
                    // For example, with candidates at 08.0 and 08.3, the picked note becomes 08.3
                    // plus one tick. This makes its stamp unique and moves it behind every other
                    // candidate in the next selection.
                    note.ModifiedAt = newerModifiedAt.Value + TimeSpan.FromTicks(1);
                }
                note.Uploading = note.ModifiedAt;
                // Persisting the stamp lets a commit or cancel compare ModifiedAt against it
                // later.
                await connection.ExecuteAsync("update Notes set ModifiedAt = ?, Uploading = ? where LocalId = ?",
                    note.ModifiedAt, note.Uploading, note.LocalId);
            }
            return note;
        }
    }
}
