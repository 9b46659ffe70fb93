/*
 * Checks whether the currently open note has a newer version on the server, and manages a
 * teacher's screen sharing sessions for a course. Screen sharing start and reset both run under
 * _shareScreenSemaphore, so they never overlap. _activityRepository keeps the last screen sharing
 * id per course for the signed-in user. StartScreenSharingAsync writes that id, and
 * ResetScreenSharingAsync later reads it to end any sessions left open. The state and reset paths
 * first check that the server supports screen sharing.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI.Desktop;
using QuataTix.Logic.Data.Remote;
using QuataTix.Logic.Events;
using QuataTix.Logic.Events.BackgroundTasks;
using QuataTix.Logic.Exceptions;
using QuataTix.Logic.Models.Local;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Remote.Entities;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.Services.Remote.Clients;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Media.Imaging;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        /// <summary>
        /// Returns true only when it has just marked the note as conflicted. It returns false when
        /// there is no current note, when the remote version is unknown or not newer, or on any
        /// other logged exception.
        /// </summary>
        private async Task<bool> CheckCurrentNoteUpdatesAsync(CancellationToken cancellationToken)
        {
            try
            {
                Guid localId;
                if (!_currentNoteIdHolder.TryGetValue(out localId))
                {
                    return false;
                }
                LocalNote localNote;
                // The connection lock is released before the remote call and taken again for the
                // write, so it is not held during the network request.
                using (SQLiteConnectionHandle connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                {
                    localNote = await connection.Connection.GetAsync<LocalNote>(localId);
                }
                // Notes already marked conflicted are skipped, as are notes with no remote id
                // (zero), which have no server version to compare.
                if (localNote.IsConflicted || localNote.RemoteId == default(long))
                {
                    return false;
                }
                long? remoteVersion = await _remoteClientService.TryGetNoteVersionAsync(_signedInUser, localNote.RemoteId, cancellationToken);
                if (!remoteVersion.HasValue)
                {
                    return false;
                }
                // Remote 5 against local 5 returns false; remote 6 against local 5 marks the note
                // conflicted.
                if (remoteVersion.Value <= localNote.Version)
                {
                    return false;
                }
                using (SQLiteConnectionHandle connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                using (SQLiteTransaction transaction = await connection.BeginTransactionAsync())
                {
                    Log.InfoFormat("Note version conflicted.　{0}({1} / {2}) Remote={3}, Local={4}", localNote.Name, localNote.LocalId, localNote.RemoteId, remoteVersion.Value, localNote.Version);
                    await connection.Connection.SetNoteConflictAsync(localNote.LocalId);
                    await transaction.CommitAsync();
                }
                // Published only after the commit, with a one-element list holding the note's
                // local id.
                _backgroundTaskEvent.Publish(new NoteVersionConflictTaskEventData(new List<Guid>() { localNote.LocalId }));
                return true;
            }
            catch (OperationCanceledException)
            {
                // Cancellation and sign-out are rethrown so the caller sees them instead of a
                // plain false.
                throw;
            }
            catch (SignedOutException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
                return false;
            }
        }

        /// <summary>
        /// Returns null without any remote call when the server lacks screen sharing support.
        /// </summary>
        public async Task<string> TryGetCurrentScreenSharingStateAsync(long courseId, CancellationToken cancellationToken)
        {
            ServerCapabilities cap = _signedInUser.GetCapabilities();
            if (!cap.IsScreenSharingSupported)
            {
                return null;
            }
            return await _remoteClientService.TryGetCurrentScreenSharingStateAsync(_signedInUser, courseId, cancellationToken);
        }

        /// <summary>
        /// Ends every recorded screen sharing session for a teacher. A session that fails to end is
        /// logged and its id is kept, so a later reset tries it again.
        /// </summary>
        private async Task ResetScreenSharingAsync(CancellationToken cancellationToken)
        {
            ServerCapabilities cap = _signedInUser.GetPersonalToken().GetCapabilities();
            if (!cap.IsScreenSharingSupported)
            {
                return;
            }
            if (_signedInUser.PersonalUser.Role != Role.Teacher)
            {
                return;
            }
            using (await ConcurrentRestrictor.WaitAsync(_shareScreenSemaphore, cancellationToken))
            {
                // Copied to a list first, because the loop removes entries from the repository as
                // it goes.
                var lastIds = _activityRepository
                    .EnumerateLastScreenSharingId(_signedInUser)
                    .ToList();
                foreach (var i in lastIds)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    try
                    {
                        await _remoteClientService.EndScreenSharingAsync(_signedInUser, i.Key, i.Value, cancellationToken);
                        // The stored id is cleared only after the server confirms the session
                        // ended.
                        _activityRepository.ClearLastScreenSharingId(_signedInUser, i.Key);
                    }
                    catch (OperationCanceledException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        Log.Warn(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Non-teachers get UnauthorizedAccessException before any lock or remote call.
        /// </summary>
        public async Task StartScreenSharingAsync(long courseId, string data, CancellationToken cancellationToken)
        {
            if (_signedInUser.PersonalUser.Role != Role.Teacher)
            {
                throw new UnauthorizedAccessException();
            }

            using (await ConcurrentRestrictor.WaitAsync(_shareScreenSemaphore, cancellationToken))
            {
                // The previous id is cleared before the remote start. If the start throws, no id
                // is recorded for this course.
                _activityRepository.ClearLastScreenSharingId(_signedInUser, courseId);
                string screenSharingId = await _remoteClientService.StartScreenSharingAsync(_signedInUser, courseId, data, cancellationToken);
                _activityRepository.SaveLastScreenSharingId(
                    _signedInUser,
                    courseId,
                    screenSharingId
                    );
            }
            // Awaited after the semaphore is released and without the cancellation token, so this
            // method finishes only when that call does.
            await RunKeepAliveScreenSharingAsync(courseId);
        }

        public async Task UpdateScreenSharingAsync(long courseId, string screenSharingId, string data, CancellationToken cancellationToken)
        {
            try
            {
                await _remoteClientService.UpdateScreenSharingAsync(_signedInUser, courseId, screenSharingId, data, cancellationToken);
            }
            catch (Exception ex)
            {
                // A not-found response is ignored, so updating a session the server no longer has
                // does nothing. Every other error is rethrown.
                if (ex.HResult != HResults.HTTP_E_STATUS_NOT_FOUND)
                {
                    throw;
                }
            }
        }
    }
}
