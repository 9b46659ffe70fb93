using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DravoNia.Logging;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Local.Managers;
using QuataTix.Logic.Models.Remote;
using SQLite;

namespace QuataTix.Logic.Services.Local
{
    public static partial class LocalDatabaseQueryExtension
    {
        /// <summary>
        /// Set ForceUpload flag if note is modified.
        /// for avoid concurrent modified problem on ReadyToUpload state.
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="noteId"></param>
        /// <returns></returns>
        public static async Task<bool> ForceUploadIfModifiedAsync(this SQLiteConnection connection, Guid noteId)
        {
            var latest = await connection.GetAsync<LocalNote>(noteId);
            // Already forced notes are skipped so the update runs at most once per modification,
            // and the result reports whether this call set the flag.
            if (latest.IsModified && !latest.ForceUpload)
            {
                await connection.ExecuteAsync("update Notes set ForceUpload = 1 where LocalId = ?", noteId);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Update ModifiedAt field if it is modified, still not forced and modified again since the upload started.
        /// for avoid concurrent modified problem on ReadyToUpload state.
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="noteId"></param>
        /// <returns></returns>
        public static async Task IncreaseModifiedAtIfUploadingAsync(SQLiteConnection connection, Guid noteId)
        {
            var latest = await connection.GetAsync<LocalNote>(noteId);
            // Touch ModifiedAt only when the note was edited again after its upload began; an
            // unchanged note keeps ModifiedAt equal to Uploading.
            if (latest.IsModified && !latest.ForceUpload && latest.ModifiedAt != latest.Uploading)
            {
                await connection.ExecuteAsync("update Notes set ModifiedAt = ? where LocalId = ?", DateTime.UtcNow, noteId);
            }
        }

        /// <summary>
        /// Update Uploaded ModifiedAt if exactly same modified at.
        /// for avoid concurrent modified problem on ReadyToUpload state.
        /// </summary>
        /// <returns></returns>
        public static async Task CommitUploadAsync(this SQLiteConnection connection, Guid noteId, DateTime modifiedAt)
        {
            var latest = await connection.GetAsync<LocalNote>(noteId);
            // A mismatch means the note was edited after the upload began, so it must stay
            // modified for another upload.
            if (latest.ModifiedAt == modifiedAt)
            {
                await connection.ExecuteAsync("update Notes set IsModified = 0, ForceUpload = 0 where LocalId = ?", noteId);
            }
        }

        /// <summary>
        /// Update Uploaded flags if exactly same modified at.
        /// for avoid concurrent modified problem on ReadyToUpload state.
        /// </summary>
        /// <returns></returns>
        public static async Task CommitNoteUploadingAsync(this SQLiteConnection connection, Guid noteLocalId, DateTime modifiedAt, long noteRemoteId, long version, DateTime forceUploadRequestAt)
        {
            var latest = await connection.GetAsync<LocalNote>(noteLocalId);
            if (latest.IsModified)
            {
                // ModifiedAt unchanged since the upload began means the server holds the latest
                // content, so the note can be marked clean.
                if (latest.ModifiedAt == modifiedAt)
                {
                    var result1 = await connection.ExecuteAsync("update Notes set IsModified = 0, ForceUpload = 0, RemoteId = ?, Version = ? where LocalId = ?", noteRemoteId, version, noteLocalId);
                    return;
                }

                // The note changed during the upload, but if this upload served the same force
                // request, that request is satisfied. IsModified stays set so the newer edit is
                // uploaded later.
                if (latest.ForceUpload && latest.ForceUploadRequestAt == forceUploadRequestAt)
                {
                    var result2 = await connection.ExecuteAsync("update Notes set ForceUpload = 0, RemoteId = ?, Version = ? where LocalId = ?", noteRemoteId, version, noteLocalId);
                    return;
                }

                // The note changed during the upload and the force request is newer, so keep both
                // flags and store only the server id and version just received.
                var result3 = await connection.ExecuteAsync("update Notes set RemoteId = ?, Version = ? where LocalId = ?", noteRemoteId, version, noteLocalId);
                return;
            }
            // IsModified already cleared means a newer server version replaced the local note, so
            // the ids from this upload are not written.
            DravoNia.Logging.Log.Warn("Not was uploaded. but new version already downloaded.");
        }

        /// <summary>
        /// Find the oldest modified note that is forced or older than delaySeconds,
        /// and increase its ModifiedAt beyond the latest matching one.
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="signedInUser"></param>
        /// <param name="delaySeconds"></param>
        /// <returns></returns>
        public static async Task<LocalNote> GetFirstModifiedNoteWithModifiedAtIncreasedAsync(this SQLiteConnection connection, ISignedInUser signedInUser, double delaySeconds)
        {
            // Unforced notes wait until they are at least delaySeconds old, which collects quick
            // successive edits into one upload.
            var delayed = DateTime.UtcNow - TimeSpan.FromSeconds(delaySeconds);
            var note = (await connection.QueryAsync<LocalNote>("select * from Notes where IsDeleted = 0 and IsConflicted = 0 and IsModified <> 0 and ( ForceUpload <> 0 or ModifiedAt <= ? ) and ServerUri = ? and UserSerial = ? order by ModifiedAt limit 1 ", delayed, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id)).FirstOrDefault();
            if (note != null)
            {
                var modifiedAt = await connection.ExecuteScalarAsync<DateTime?>("select max(ModifiedAt) from Notes where IsDeleted = 0 and IsConflicted = 0 and IsModified <> 0 and ( ForceUpload <> 0 or ModifiedAt <= ? ) and ServerUri = ? and UserSerial = ?", delayed, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
                // The max is null only when no row matches, which cannot happen after a note was
                // found, so ModifiedAt is then left as it is.
                if (modifiedAt.HasValue)
                {
                    // Move this note's ModifiedAt one tick past the newest eligible one so it goes
                    // to the back of the order by ModifiedAt. With a newest eligible value of
                    // 10:00:00.0000000 it becomes 10:00:00.0000001, and the next call picks a
                    // different note first.
                    note.ModifiedAt = modifiedAt.Value + TimeSpan.FromTicks(1);
                }
                // Uploading records the ModifiedAt this upload started with, so a later edit is
                // detected by ModifiedAt no longer matching Uploading.
                note.Uploading = note.ModifiedAt;
                await connection.ExecuteAsync("update Notes set ModifiedAt = ?, Uploading = ? where LocalId = ?", note.ModifiedAt, note.Uploading, note.LocalId);
            }
            return note;
        }

        /// <summary>
        /// Find min modifiedAt
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="signedInUser"></param>
        /// <returns></returns>
        public static async Task<DateTime?> GetFirstModifiedDateTimeAsync(this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            // Returns null when the user has no modified notes.
            return await connection.ExecuteScalarAsync<DateTime?>("select min(ModifiedAt) from Notes where IsDeleted = 0 and IsConflicted = 0 and IsModified <> 0 and ServerUri = ? and UserSerial = ?", signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
        }

        /// <summary>
        /// Unlike the upload pick, this ignores ForceUpload and the delay, listing every modified
        /// note oldest first.
        /// </summary>
        public static async Task<List<LocalNote>> GetModifiedNotesAsync(this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            return (await connection.QueryAsync<LocalNote>("select * from Notes where IsDeleted = 0 and IsModified <> 0 and IsConflicted = 0 and ServerUri = ? and UserSerial = ? order by ModifiedAt", signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id)).ToList();
        }
    }
}
