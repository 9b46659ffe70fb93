/*
 * Adds notes to a course in the local database, either by copying an existing note under a name
 * not yet used in that course or by creating an empty one. Both paths take the connection lock and
 * open a transaction, give the new row an order after the course's highest, mark it modified and
 * flagged for upload, write its note file, commit, and then set _awakeEvent. The copy path reads
 * the source view and refreshes and lists the course before taking the lock a second time. A note
 * with a remote id reuses its cached file only when the server's head version is not newer;
 * otherwise the file is downloaded first.
 */
using DravoNia.Foundation;
using QuataTix.Logic.Models.Bodies.Requests;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.Services.Sessions.DocumentHandlers;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Security.Cryptography;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext
    {
        /// <summary>
        /// 指定のローカルのデータベース ID で定義されるローカルのノートを新規追加します。
        /// </summary>
        /// <param name="noteId">コピーするノートのローカルのデータベース ID。</param>
        /// <param name="downloadProgress">進行状況の報告の実装。</param>
        /// <param name="cancellationToken">キャンセル用の通知。</param>
        public async Task<LocalCourseNoteView> InsertLocalExampleNoteAsync(Guid noteId, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            // The view is read under a short lock that is released before the course refresh and
            // listing below run.
            LocalCourseNoteView noteCourseView = null;
            using (var handle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                noteCourseView = await handle.Connection.GetCourseNoteViewAsync(noteId);
            }

            await TryUpdateCourseNotesAsync(noteCourseView.LocalCourseId, cancellationToken);
            var courseNotes = await ListCourseNotesAsync(noteCourseView.LocalCourseId, cancellationToken);
            var existingNames = courseNotes.Notes.Select(entry => entry.Name);
            // The candidate title is checked against the names listed for the course after the
            // refresh above, so the copy's name is unique among them.
            var title = RemoteDataHelper.ToUniqueName(noteCourseView.NoteName, existingNames);

            using (var handle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                using (var transaction = await handle.BeginTransactionAsync())
                {
                    var maxOrder = await handle.Connection.MaxNoteOrderInCourseAsync(_signedInUser, noteCourseView.LocalCourseId);
                    // The new note goes after the last one, e.g. a highest order of 4 gives 5; at
                    // int.MaxValue the order is kept as is rather than adding 1, which would wrap
                    // to int.MinValue.
                    var order = maxOrder == int.MaxValue ? int.MaxValue : maxOrder + 1;

                    var now = DateTime.UtcNow;
                    // The copy starts as a local change with version 1 and an upload request, tied
                    // to the signed-in user's server and user id.
                    var copy = new LocalNote()
                    {
                        LocalId = Guid.NewGuid(),
                        LocalCourseId = noteCourseView.LocalCourseId,
                        Name = title,
                        LastAccessedAt = now,
                        IsModified = true,
                        ModifiedAt = now,
                        ForceUpload = true,
                        ForceUploadRequestAt = now,
                        Version = 1,
                        Order = order,
                        ServerUri = _signedInUser.ServerInformation.UriString,
                        UserSerial = _signedInUser.PersonalUser.Id,
                    };

                    await handle.Connection.InsertAsync(copy);

                    // A RemoteNoteId of 0 takes the path that copies the source's local file
                    // directly, without asking the server for a version.
                    if (noteCourseView.RemoteNoteId == 0)
                    {
                        await ReadAndWriteNoteFileWithoutCheckCompatibilityAsync(noteCourseView.LocalNoteId, copy.LocalId, cancellationToken);
                    }
                    else
                    {
                        var noteFile = await _localDataRepository.TryGetNoteFileAsync(noteId, cancellationToken);
                        var headVersion = await _remoteClientService.GetNoteVersionAsync(_signedInUser, noteCourseView.RemoteNoteId, cancellationToken);
                        var localNote = await handle.Connection.GetAsync<LocalNote>(noteId);
                        // The cached file is reused only if it exists and the server's head
                        // version is not newer, e.g. head 3 with local 3 reuses it, while head 4
                        // with local 3 downloads.
                        if (noteFile != null && headVersion <= localNote.Version)
                        {
                            await ReadAndWriteNoteFileWithoutCheckCompatibilityAsync(noteFile, copy.LocalId, cancellationToken);
                        }
                        else
                        {
                            // The download refreshes the source note's own file on the same
                            // connection inside the open transaction, and only then is that file
                            // copied to the new note.
                            await RunDownloadAsync(async () =>
                            {
                                await DownloadNoteFileAsync(handle.Connection, noteCourseView.RemoteNoteId, localNote, cancellationToken);
                                await ReadAndWriteNoteFileWithoutCheckCompatibilityAsync(noteId, copy.LocalId, cancellationToken);
                            }, cancellationToken);
                        }
                    }

                    // Commit runs only after the file copy finishes, so an exception in any branch
                    // above leaves the inserted row uncommitted.
                    await transaction.CommitAsync();

                    _awakeEvent.Set();

                    // Return a copied note.
                    return await handle.Connection.GetCourseNoteViewAsync(copy.LocalId);
                }
            }
        }


        /// <summary>
        /// 指定のローカルのデータベース ID で定義されるローカルのノートを新規追加します。
        /// </summary>
        /// <param name="courseId">ノートを追加するコースのローカルのデータベース ID。</param>
        /// <param name="title">生成するノートのタイトル。</param>
        /// <param name="cancellationToken">キャンセル用の通知。</param>
        public async Task<Guid> InsertNewNoteAsync(Guid courseId, string title, CancellationToken cancellationToken)
        {
            using (var handle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                using (var transaction = await handle.BeginTransactionAsync())
                {
                    // Same order rule as the copy path: one past the course's highest order, held
                    // at int.MaxValue once reached.
                    var maxOrder = await handle.Connection.MaxNoteOrderInCourseAsync(_signedInUser, courseId);
                    var order = maxOrder == int.MaxValue ? int.MaxValue : maxOrder + 1;

                    var now = DateTime.UtcNow;
                    var entity = new LocalNote()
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
                        Order = order,
                        ServerUri = _signedInUser.ServerInformation.UriString,
                        UserSerial = _signedInUser.PersonalUser.Id,
                    };
                    await handle.Connection.InsertAsync(entity);

                    // An empty CardClip is written as the new note's file on the same connection
                    // before the transaction commits.
                    var note = new CardClip();
                    await SaveNoteFileAsync(handle.Connection, entity.LocalId, note, cancellationToken);

                    await transaction.CommitAsync();

                    _awakeEvent.Set();
                    // The caller gets only the new local id, not a view of the inserted note.
                    return entity.LocalId;
                }
            }
        }
    }
}
