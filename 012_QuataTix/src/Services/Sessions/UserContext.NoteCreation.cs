/*
 * Adds notes to a course in the local database: one clones an existing note under a new unique
 * name, the other creates an empty note. Both hold the database connection lock and a transaction
 * while they insert a LocalNote placed after the course's highest order and flagged as modified
 * and for forced upload, write its note file, commit, and then set _awakeEvent. Cloning first
 * refreshes and lists the course's notes outside the lock to pick a free name. It then copies the
 * note file locally, reuses the local file, or downloads the server copy, depending on the source
 * note's remote state.
 */
namespace QuataTix.Services.Sessions
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using Windows.Storage;
    using Windows.Storage.Streams;
    using global::DravoNia.Foundation;
    using DravoNia.Logging;
    using QuataTix.Models.Cards;
    using QuataTix.Models.Local.Entities;
    using QuataTix.Models.Local.Views;
    using QuataTix.Models.Remote;
    using QuataTix.Services.Local;
    using QuataTix.Services.Remote;

    public sealed partial class UserContext
    {
        public async Task<LocalCourseNoteView> CloneCourseNoteAsync(Guid noteId, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            LocalCourseNoteView noteCourseView;
            // This first lock only covers reading the source view; it is released before the
            // update and listing calls below, and taken again for the write.
            using (var handle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                noteCourseView = await handle.Connection.GetCourseNoteViewAsync(noteId);
            }
            // The update runs before listing, so the name check sees the course's notes as they
            // stand after that update attempt.
            await TryUpdateCourseNotesAsync(noteCourseView.LocalCourseId, cancellationToken);
            var localNoteList = await this.ListCourseNotesAsync(noteCourseView.LocalCourseId, cancellationToken);
            var existingNameList = localNoteList.Notes.Select(entry => entry.Name);
            // The new name is built from the source name, the localized duplicate affix and every
            // name already in the course.
            var uniqueName = RemoteDataHelper.ToUniqueNoteName(noteCourseView.NoteName, _resourceLoader.GetString("Code_DuplicatedNoteAffix"), existingNameList);
            using (var handle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                using (var transaction = await handle.BeginTransactionAsync())
                {
                    var maxOrder = await handle.Connection.MaxNoteOrderInCourseAsync(this._signedInUser, noteCourseView.LocalCourseId);
                    // Clamps instead of overflowing: a max order of 4 gives 5, but Int32.MaxValue
                    // stays Int32.MaxValue, so the copy then shares the last order.
                    var nextOrder = (maxOrder == Int32.MaxValue) ? Int32.MaxValue : (maxOrder + 1);

                    var now = DateTime.UtcNow;
                    // All timestamps come from one `now`, and Version starts at 1 whatever the
                    // source note's version was.
                    var copy = new LocalNote()
                    {
                        LocalId = Guid.NewGuid(),
                        LocalCourseId = noteCourseView.LocalCourseId,
                        Name = uniqueName,
                        LastAccessedAt = now,
                        IsModified = true,
                        ModifiedAt = now,
                        ForceUpload = true,
                        ForceUploadRequestAt = now,
                        Version = 1,
                        Order = nextOrder,
                        ServerUri = _signedInUser.ServerInformation.UriString,
                        UserSerial = _signedInUser.PersonalUser.Id,
                    };
                    // The row is inserted before its file is written; the commit further down is
                    // reached only if the file step completes without throwing.
                    await handle.Connection.InsertAsync(copy);
                    // With no remote id there is nothing on the server to compare, so the stored
                    // file is copied directly.
                    if (noteCourseView.RemoteNoteId == 0)
                    {
                        await this._localDataRepository.CopyNoteAsync(noteCourseView.LocalNoteId, copy.LocalId, cancellationToken);
                    }
                    else
                    {
                        StorageFile pdf = await _localDataRepository.TryGetNoteFileAsync(noteId, cancellationToken);
                        // The server's head version decides below whether the local file is
                        // current enough to copy.
                        long headVersion = await _remoteClientService.GetNoteVersionAsync(this._signedInUser, noteCourseView.RemoteNoteId, cancellationToken);

                        var db = await handle.Connection.GetAsync<LocalNote>(noteId);
                        // Example: local Version 3 with head 3 reuses the local file; head 4, or
                        // no local file at all, takes the download path instead.
                        if (pdf != null && (headVersion <= db.Version))
                        {
                            await this.ReadAndWriteNoteFileWithoutCheckCompatibilityAsync(pdf, copy.LocalId, cancellationToken);
                        }
                        else
                        {
                            // Read without the compatibility check, like the local file above, so that a
                            // note this version cannot open can still be copied.
                            await RunDownloadAsync(() => Awaitables.Using(() => _localDataRepository.CreateUserTemporaryFileAsync(".zip", cancellationToken)).ProcessAsync(async tempFile =>
                            {
                                // The download goes into a temporary .zip file, and the clip is
                                // read from it with the head version before the file is disposed.
                                using (await _remoteClientService.DownloadNoteAsync(_signedInUser, noteCourseView.RemoteNoteId, tempFile.Ref, cancellationToken, downloadProgress))
                                {
                                    var clip = (await _DownloadCardClipAsync(tempFile.Ref, headVersion, false, cancellationToken)).Item2;
                                    // The clip is saved through the same locked connection, so it
                                    // belongs to the open transaction.
                                    await SaveNoteFileAsync(handle.Connection, copy.LocalId, clip, cancellationToken);
                                }
                            }), cancellationToken);
                        }
                    }
                    await transaction.CommitAsync();
                    // _awakeEvent is set only after a successful commit.
                    this._awakeEvent.Set();
                    // The returned view is read while the lock is still held, so it reflects the
                    // committed copy.
                    return await handle.Connection.GetCourseNoteViewAsync(copy.LocalId);
                }
            }
        }
    }

    public sealed partial class UserContext
    {
        /// <summary>
        /// Returns the local id of the new note; the title is used as given, with no uniqueness
        /// check like the clone's.
        /// </summary>
        public async Task<Guid> CreateNoteAsync(Guid courseId, string title, CancellationToken cancellationToken)
        {
            using (var handle = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                using (var transaction = await handle.BeginTransactionAsync())
                {
                    var maxOrder = await handle.Connection.MaxNoteOrderInCourseAsync(this._signedInUser, courseId);
                    // Same clamp as in cloning: a max order of Int32.MaxValue is not incremented.
                    var nextOrder = (maxOrder == Int32.MaxValue) ? Int32.MaxValue : (maxOrder + 1);

                    var now = DateTime.UtcNow;
                    var note = new LocalNote()
                    {
                        LocalId = Guid.NewGuid(),
                        LocalCourseId = courseId,
                        Name = title,
                        LastAccessedAt = now,
                        IsModified = true,
                        ModifiedAt = now,
                        ForceUpload = true,
                        ForceUploadRequestAt = now,
                        Version = 1,
                        Order = nextOrder,
                        ServerUri = _signedInUser.ServerInformation.UriString,
                        UserSerial = _signedInUser.PersonalUser.Id,
                    };
                    await handle.Connection.InsertAsync(note);
                    // A new, empty CardClip becomes the note's initial file.
                    var card = new CardClip();
                    await this.SaveNoteFileAsync(handle.Connection, note.LocalId, card, cancellationToken);
                    await transaction.CommitAsync();
                    this._awakeEvent.Set();
                    return note.LocalId;
                }
            }
        }
    }
}
