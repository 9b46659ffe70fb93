/*
 * Fetches a course's note headers from the remote service, or the free notes when no course is
 * given, and writes them into the local SQLite cache. It also builds course and note views from
 * that cache. Each public method holds the local database lock only for its own work.
 * TryListCourseNotesAsync calls the update and then the listing, each under a separate lock scope,
 * so other callers can take the lock between the two steps. Results are always read back from the
 * local store, never straight from the remote headers.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.Series;
using DravoNia.UI.Desktop;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Local.States;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Models.Notario;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Notario;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.Services.Web;
using Microsoft.Practices.Prism.PubSubEvents;
using SQLite;

namespace QuataTix.Logic.Services.Sessions
{
    /// <summary>
    /// UserContext
    /// </summary>
    public sealed partial class UserContext :
        IAsyncDisposable,
        IUserContext,
        IUserTemporaryFileFactory,
        ISignedInToken,
        IResourceResolver,
        IAssetResolver,
        IDocumentResolver,
        IDocumentPublisher
    {
        /// <summary>
        /// TryListNoteHeadersAsync
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="localCourseId"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task<List<RemoteNoteHeader>> TryListNoteHeadersAsync(
            SQLiteConnection connection, Guid localCourseId,
            CancellationToken cancellationToken)
        {
            // An empty course id means no course was chosen, so the free note headers are listed
            // instead of one course's headers.
            if (localCourseId != Guid.Empty)
            {
                // The result is checked through IsMissing rather than for null, so an absent local
                // course takes the same path as an unsynced one and yields null.
                var localCourse = await connection.GetAsync<LocalCourse>(localCourseId);
                if (!localCourse.IsMissing)
                {
                    // A RemoteId of zero marks a course with no server counterpart, so there is
                    // nothing to ask the remote service for.
                    if (localCourse.RemoteId != 0L)
                    {
                        return await this._remoteClientService.TryListNoteHeadersAsync(
                            this._signedInUser, localCourse.RemoteId, cancellationToken);
                    }
                }
                // Null means there is nothing to synchronise, and callers skip the transaction. A
                // non-null empty list from the remote call still goes through synchronisation.
                return null;
            }
            else
            {
                return await this._remoteClientService.TryListFreeNoteHeadersAsync(
                    this._signedInUser, cancellationToken);
            }
        }

        /// <summary>
        /// TryUpdateCourseNotesAsync
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<bool> TryUpdateCourseNotesAsync(
            Guid courseId, CancellationToken cancellationToken)
        {
            // The remote fetch runs while the database lock is held, so other local database work
            // waits for the network call to finish.
            using (var handle = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                var remoteHeaders = await this.TryListNoteHeadersAsync(
                    handle.Connection, courseId, cancellationToken);
                var updated = false;
                // When no headers come back, the method returns false without opening a
                // transaction.
                if (remoteHeaders != null)
                {
                    using (var transaction = await handle.BeginTransactionAsync())
                    {
                        // The synchronisation reports whether the cache changed. The transaction
                        // is committed in both cases, so any writes it made are kept either way.
                        if (await this.SynchronizeNoteHeadersCacheAsync(
                            handle.Connection, courseId, remoteHeaders))
                        {
                            updated = true;
                        }

                        await transaction.CommitAsync();
                    }
                }

                // False covers two cases: no remote data came back, or the cache was already up to
                // date.
                return updated;
            }
        }

        /// <summary>
        /// ListCourseNotesAsync
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<LocalCourseNotesView> ListCourseNotesAsync(
            Guid courseId, CancellationToken cancellationToken)
        {
            using (var handle = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                var courseView = await handle.Connection.GetCourseViewAsync(courseId);

                var notes = await handle.Connection.ListNotesInCourseAsync(
                    this._signedInUser, courseId);

                var noteView = new LocalCourseNotesView
                {
                    Course = courseView,
                    Notes = notes,
                };

                return noteView;
            }
        }

        /// <summary>
        /// TryListCourseNotesAsync
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<LocalCourseNotesView> TryListCourseNotesAsync(
            Guid courseId, CancellationToken cancellationToken)
        {
            // Null is returned whenever the update reports no change, not only on failure. For
            // example, remote headers identical to the cache make the synchronisation return
            // false, so this method gives null.
            if (!await this.TryUpdateCourseNotesAsync(courseId, cancellationToken))
            {
                return null;
            }

            // The lock from the update has been released by now, and the listing takes it again on
            // its own.
            return await this.ListCourseNotesAsync(courseId, cancellationToken);
        }

        /// <summary>
        /// GetCourseNoteViewAsync
        /// </summary>
        /// <param name="noteId"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<LocalCourseNoteView> GetCourseNoteViewAsync(
            Guid noteId, CancellationToken cancellationToken)
        {
            using (var handle = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                var noteView = await handle.Connection.GetCourseNoteViewAsync(noteId);

                return noteView;
            }
        }

        /// <summary>
        /// GetNoteViewAsync
        /// </summary>
        /// <param name="noteId"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<LocalNoteView> GetNoteViewAsync(
            Guid noteId, CancellationToken cancellationToken)
        {
            using (var handle = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                // Unlike the course note view, this view is built with the asset factory, which it
                // uses to resolve the note's stored assets.
                var noteView = await handle.Connection.GetNoteViewAsync(
                    this._localDataStoreAssetFactory, noteId);

                return noteView;
            }
        }
    }
}
