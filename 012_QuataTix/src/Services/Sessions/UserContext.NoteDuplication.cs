/*
 * Creates copies of notes inside a course in the local SQLite store, either one note with a name
 * made unique among the course's notes, or a batch whose names get a suffix chosen by the caller.
 * Both paths first refresh and list the course's notes. Then, inside one transaction, they read
 * the course's highest note order, insert each new LocalNote marked as modified and forced for
 * upload, reset the source note's conflict flag, and pass the source and new ids to the local data
 * repository. After the commit they set _awakeEvent, and the batch path also reports progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;
using DravoNia.Foundation;
using QuataTix.Models.Assets;
using QuataTix.Models.Cards;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Local.Views;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        public async Task<LocalNoteView> DuplicateAsync(Guid noteId, CancellationToken cancellationToken)
        {
            LocalCourseNoteView srcCourseNote;
            // This first lock is held only while reading the source note's view. It is released
            // before the course refresh and listing below, so those run without this handle.
            using (SQLiteConnectionHandle connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                srcCourseNote = await connection.Connection.GetCourseNoteViewAsync(noteId);
            }

            await TryUpdateCourseNotesAsync(srcCourseNote.LocalCourseId, cancellationToken);
            LocalCourseNotesView courseNotes = await ListCourseNotesAsync(srcCourseNote.LocalCourseId, cancellationToken);

            IEnumerable<string> noteNames = courseNotes.Notes.Select(entry => entry.Name);
            // ToUniqueName is given the source name and every name in the freshly listed course,
            // so the copy's name is chosen against the current list of notes.
            var noteName = RemoteDataHelper.ToUniqueName(srcCourseNote.NoteName, noteNames);

            using (SQLiteConnectionHandle connectionHandle = await _localDatabaseService.LockConnectionAsync( cancellationToken ) )
            {
                using (SQLiteTransaction trx = await connectionHandle.BeginTransactionAsync())
                {
                    {
                        int maxNoteOrder = await connectionHandle.Connection.MaxNoteOrderInCourseAsync(_signedInUser, srcCourseNote.LocalCourseId);
                        // The order saturates instead of overflowing: a maximum of 7 gives 8, and
                        // a maximum of Int32.MaxValue stays Int32.MaxValue rather than wrapping to
                        // a negative value.
                        var newOrder = maxNoteOrder == Int32.MaxValue ? Int32.MaxValue : maxNoteOrder + 1; //新規追加したノートの順番は最大の次
                        var now = DateTime.UtcNow;
                        var dstNote = new LocalNote
                        {
                            LocalId = Guid.NewGuid(), //重複なので新規に発行
                            LocalCourseId = srcCourseNote.LocalCourseId, //元ノートと同じコースに格納
                            Name = noteName, //同コース内でユニークな名前
                            LastAccessedAt = now,
                            IsModified = true,
                            ModifiedAt = now,
                            ForceUpload = true,
                            ForceUploadRequestAt = now,
                            Version = 1,
                            Order = newOrder,
                            ServerUri = _signedInUser.ServerInformation.UriString,
                            UserSerial = _signedInUser.PersonalUser.Id,
                        };

                        await connectionHandle.Connection.InsertAsync(dstNote);  //コピー先ノートの保存
                        
                        await connectionHandle.Connection.ResetNoteConflictAsync(srcCourseNote.LocalNoteId); //もとのノートのコンフリクトフラグを解除

                        /*
                         * Local File Movement
                         */
                        await _localDataRepository.MoveNoteAsync(srcCourseNote.LocalNoteId, dstNote.LocalId, cancellationToken);

                        // Everything since BeginTransactionAsync is committed together here. If an
                        // earlier step throws, the using blocks dispose the transaction without
                        // committing it, and _awakeEvent is not set.
                        await trx.CommitAsync();
                        
                        _awakeEvent.Set();

                        return new LocalNoteView
                        {
                            LocalNoteId = dstNote.LocalId,
                            RemoteNoteId = dstNote.RemoteId,
                            NoteName = dstNote.Name
                        };
                    }
                }
            }
        }
        
        /// <summary>
        /// Copies several notes of one course in a single transaction, appending suffix to each
        /// copy's name as it stands, with no uniqueness check.
        /// </summary>
        public async Task DuplicateAsync(IEnumerable<Guid> noteIds, Guid courseId, string suffix, IProgress<double> progress, CancellationToken cancellationToken)
        {
            // The HashSet collapses repeated ids, so each note is copied at most once.
            HashSet<Guid> noteIdsHash = new HashSet<Guid>(noteIds);
            // One step for the preparation report, one per note, and one for the final report. For
            // 3 notes this is 5.
            double allCount = 2 + noteIdsHash.Count;
            
            using (SQLiteConnectionHandle connectionHandle = await _localDatabaseService.LockConnectionAsync( cancellationToken ) )
            {

                // Unlike the single-note path, the refresh and listing here run while this
                // connection handle is held.
                await TryUpdateCourseNotesAsync(courseId, cancellationToken); //先に最新化しておく　同じ処理が複数回行われて重くなるのでここだけ・・・

                LocalCourseNotesView courseNotes = await ListCourseNotesAsync(courseId, cancellationToken);
                
                using (SQLiteTransaction trx = await connectionHandle.BeginTransactionAsync())
                {
                    // Only requested ids that belong to this course are copied, and ids from other
                    // courses are ignored. When none match, the method returns before any progress
                    // report and without committing.
                    HashSet<Guid> targetIds = noteIdsHash.Intersect(courseNotes.Notes.Select(n => n.LocalId)).ToHashSet();
                    if (targetIds.Count == 0)
                        return;
                    
                    int currentCount = 1;
                    progress.Report(currentCount++ / allCount); //処理の①の部分

                    DateTime now = DateTime.UtcNow;

                    int maxNoteOrder = await connectionHandle.Connection.MaxNoteOrderInCourseAsync(_signedInUser, courseId);
                    // Computed once before the loop, so every copy made in this call gets this
                    // same order value.
                    var newOrder = maxNoteOrder == Int32.MaxValue ? Int32.MaxValue : maxNoteOrder + 1; //新規追加したノートの順番は最大の次
                    foreach (LocalNote srcNote in courseNotes.Notes.Where(n => targetIds.Contains(n.LocalId)))
                    {
                        var dstNote = new LocalNote
                        {
                            LocalId = Guid.NewGuid(), //重複なので新規に発行
                            LocalCourseId = courseId,
                            Name = srcNote.Name + suffix,
                            LastAccessedAt = now,
                            IsModified = true,
                            ModifiedAt = now,
                            ForceUpload = true,
                            ForceUploadRequestAt = now,
                            Version = 1,
                            Order = newOrder,
                            ServerUri = _signedInUser.ServerInformation.UriString,
                            UserSerial = _signedInUser.PersonalUser.Id,
                        };
                        await connectionHandle.Connection.InsertAsync(dstNote);  //コピー先ノートの保存

                        await connectionHandle.Connection.ResetNoteConflictAsync(srcNote.LocalId); //もとのノートのコンフリクトフラグを解除
                        
                        /*
                         * Local File Movement
                         */
                        await _localDataRepository.MoveNoteAsync(srcNote.LocalId, dstNote.LocalId, cancellationToken);

                        // For 3 notes with allCount 5, the reports run 1/5, then 2/5, 3/5 and 4/5,
                        // and the final report gives 1. If fewer ids matched than were requested,
                        // the last jump to 1 is larger.
                        progress.Report(currentCount++ / allCount); //処理の②以降の部分
                    }
                
                    await trx.CommitAsync();
                
                    // Reported only after a successful commit, so a failure partway never reports
                    // completion.
                    progress.Report(1); //処理の完了

                    _awakeEvent.Set();
                }
            }
        }
    }
}
