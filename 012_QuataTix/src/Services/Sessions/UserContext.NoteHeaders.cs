/*
 * Fetches a course's note headers from the remote service, or the free notes when no course is
 * given, and reconciles them with the local SQLite note rows. The fetch returns null when the
 * local course cannot be listed remotely. Reconciliation first runs a helper over the user's notes
 * in the course. It then inserts, renames, reorders and un-flags notes by their position in the
 * remote list, places the course's remaining local-only notes after them, and reserves notes for
 * deletion. Finally it wakes a waiting event and reports whether anything changed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using QuataTix.Models.Cards;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Remote;
using QuataTix.Services.Local;
using SQLite;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        #region IDocumentResolver


        #endregion

        #region Free

        private async Task<List<RemoteNoteHeader>> TryListNoteHeadersAsync(Guid localCourseId, SQLiteConnection connection, CancellationToken cancellationToken)
        {
            // An empty course id selects the free-notes listing instead of a course listing.
            if (localCourseId != Guid.Empty)
            {
                var course = await connection.GetAsync<LocalCourse>(localCourseId).ConfigureAwait(false);
                // A course flagged missing, or one with no remote id (0), yields null rather than
                // an empty list.
                if (!course.IsMissing && course.RemoteId != 0L)
                {
                    return await this._remoteClientService.TryListNoteHeadersAsync(this._signedInUser, course.RemoteId, cancellationToken).ConfigureAwait(false);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return await this._remoteClientService.TryListFreeNoteHeadersAsync(this._signedInUser, cancellationToken).ConfigureAwait(false);
            }
        }

        private async Task<bool> SynchronizeHeadersAsync(SQLiteConnection connection, Guid localCourseId, List<RemoteNoteHeader> remoteNoteHeaders)
        {
            await Local.LocalDatabaseQueryExtension.SetMissingToAllNotesAsync(connection, this._signedInUser, localCourseId).ConfigureAwait(false);

            // Becomes true on an insert, a rename, an order change or a deletion reservation.
            // Clearing IsMissing alone leaves it false.
            var synchronized = false;
            for (var i = 0; i < remoteNoteHeaders.Count; i++)
            {
                var header = remoteNoteHeaders[i];
                // Orders are 1-based and follow the remote list position, so index 0 gets order 1.
                var order = i + 1;
                // The match is scoped to the current server and user, so the same remote id under
                // another account is not reused.
                var localNote = await connection.FindAsync<LocalNote>(scrap => scrap.RemoteId == header.NoteId && scrap.ServerUri == this._signedInUser.ServerInformation.UriString && scrap.UserSerial == this._signedInUser.PersonalUser.Id).ConfigureAwait(false);
                if (localNote == null)
                {
                    localNote = new LocalNote()
                    {
                        LocalId = Guid.NewGuid(),
                        LocalCourseId = localCourseId,
                        Name = header.NoteName,
                        RemoteId = header.NoteId,
                        Version = header.Version,
                        LastAccessedAt = DateTime.UtcNow,
                        Order = order,
                        ServerUri = this._signedInUser.ServerInformation.UriString,
                        UserSerial = this._signedInUser.PersonalUser.Id,
                    };
                    await connection.InsertAsync(localNote).ConfigureAwait(false);
                    synchronized = true;
                }
                else
                {
                    // Locally deleted notes are left untouched: not renamed, reordered or
                    // un-flagged.
                    if (localNote.IsDeleted) continue;

                    // A rename needs both a newer remote version and a different name. The local
                    // Version itself is not updated here.
                    if (localNote.Version < header.Version && localNote.Name != header.NoteName)
                    {
                        localNote.Name = header.NoteName;
                        synchronized = true;
                    }

                    if (localNote.Order != order)
                    {
                        localNote.Order = order;
                        synchronized = true;
                    }

                    // This flag reset is saved for every matched note, even when nothing else
                    // changed.
                    localNote.IsMissing = false;

                    await connection.UpdateAsync(localNote).ConfigureAwait(false);
                }
            }

            var missingNotes = await connection.ListOnlyLocalNotesInCourseAsync(this._signedInUser, localCourseId).ConfigureAwait(false);
            if (0 < missingNotes.Count)
            {
                // For example, with 3 remote headers, two local-only notes get orders 4 and 5.
                var startOrder = remoteNoteHeaders.Count;
                for (var i = 0; i < missingNotes.Count; i++)
                {
                    var missingNote = missingNotes[i];
                    var order = startOrder + i + 1;

                    if (missingNote.Order != order)
                    {
                        missingNote.Order = order;
                        synchronized = true;
                    }

                    await connection.UpdateAsync(missingNote).ConfigureAwait(false);
                }
            }

            // Any nonzero count of reserved records counts as a change.
            var deletedRecords = await connection.ReserveMissingNotesDeletingAsync(this._signedInUser).ConfigureAwait(false);
            if (0 < deletedRecords)
            {
                synchronized = true;
            }

            // The event is set whether or not anything changed.
            this._awakeEvent.Set();
            return synchronized;
        }

        #endregion
    }
}
