/*
 * Reads and refreshes the locally cached notes of a course for the signed-in user. Every method
 * holds the connection returned by LockConnectionAsync only inside its using block, and disposes
 * it before returning. TryUpdateCourseNotesAsync gets note headers for a course and, when a list
 * comes back, syncs them into the local store inside one transaction.
 * TryUpdateAndListCourseNotesAsync runs that update and rebuilds the course view only when the
 * sync reports a change.
 */
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Local.Views;
using QuataTix.Models.Remote;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;
using Unity;
using SQLite;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext
    {
        #region document_resolver

        /// <summary>
        /// Returns null both when no headers were obtained and when the sync changed nothing, so
        /// callers cannot tell these cases apart.
        /// </summary>
        public async Task<LocalCourseNotesView> TryUpdateAndListCourseNotesAsync(Guid courseId, CancellationToken cancellationToken = default(CancellationToken))
        {
            var updated = await this.TryUpdateCourseNotesAsync(courseId, cancellationToken);

            if (updated)
            {
                // This runs after the update has disposed its connection lock, so taking the lock
                // again here does not nest inside it.
                return await this.ListCourseNotesAsync(courseId, cancellationToken);
            }

            return null;
        }

        /// <summary>
        /// コースノートリストのキャッシュの更新を試行します。
        /// </summary>
        public async Task<bool> TryUpdateCourseNotesAsync(Guid courseId, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var connection = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                // The header lookup gets the locked connection. A null result skips the
                // transaction and falls through to return false.
                var headers = await this.TryListNoteHeadersAsync(courseId, connection.Connection, cancellationToken);

                if (null != headers)
                {
                    using (var transaction = await connection.BeginTransactionAsync())
                    {
                        var updated = await this.SynchronizeHeadersAsync(
                            connection.Connection,
                            courseId,
                            headers);

                        if (updated)
                        {
                            Debug.WriteLine("[Session] Updating complete.");
                        }

                        // The commit runs even when updated is false. If SynchronizeHeadersAsync
                        // throws, the commit is skipped and the using block disposes the
                        // transaction.
                        await transaction.CommitAsync();

                        return updated;
                    }
                }
            }

            return false;
        }

        #endregion

        public async Task<LocalNote> FindLastAccessedNoteAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var connection = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                // The lookup is limited to the signed-in user's notes.
                return await connection.Connection.FindLastAccessedNoteAsync(this._signedInUser);
            }
        }

        public async Task<LocalCourseNotesView> ListCourseNotesAsync(Guid courseId, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var connection = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                // The course and its notes are read under one lock hold. Only the note list is
                // filtered by the signed-in user.
                var course = await connection.Connection.GetCourseViewAsync(courseId);
                var notes = await connection.Connection.ListNotesInCourseAsync(this._signedInUser, courseId);

                return new LocalCourseNotesView
                {
                    Course = course,
                    Notes = notes,
                };
            }
        }

        public async Task<LocalNoteView> GetNoteViewAsync(Guid noteId, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var connection = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                return await connection.Connection.GetNoteViewAsync(noteId);
            }
        }

        public async Task<LocalCourseNoteView> GetCourseNoteViewAsync(Guid noteId, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var connection = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                return await connection.Connection.GetCourseNoteViewAsync(noteId);
            }
        }
    }
}
