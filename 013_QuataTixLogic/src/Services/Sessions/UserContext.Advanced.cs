/*
 * Copies a set of notes into a course. Notes that exist only locally, or that carry local edits,
 * are duplicated one at a time in the local database and file store; each copy runs in its own
 * transaction and is marked for forced upload. Unchanged notes that are already on the server are
 * copied by one remote request. The local connection lock is held from the first read through the
 * remote call. Progress is reported as a percentage after each local copy and once for the remote
 * batch.
 */
using QuataTix.Logic.Services.Local;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext
    {
        /// <summary>
        /// ノートを複製してコースに格納します。リモートにも転送します。
        /// </summary>
        /// <param name="courseId">複製先のコース ID。</param>
        /// <param name="noteIds">複製先のコースに格納する対象のノート ID。</param>
        /// <param name="suffix">ノート名に付与する名称。</param>
        /// <param name="progress">進捗。</param>
        /// <param name="cancellationToken">キャンセル トークン。</param>
        /// <returns>非同期操作。</returns>
        public async Task DuplicateNotesToCourseAsync(Guid courseId, IEnumerable<Guid> noteIds, string suffix, IProgress<double> progress, CancellationToken cancellationToken)
        {
            // The set drops duplicate IDs, so a note passed twice is listed and copied only once.
            var left = new HashSet<Guid>(noteIds);

            using (var scope = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                var notes = await scope.Connection.ListNotesAsync(left);
                // Notes with no remote ID, or with local changes, are copied from their local
                // files here; the rest go to the server together in one call.
                var entries = notes
                    .Where(entry => entry.RemoteId == 0 || (entry.RemoteId != 0 && entry.IsModified))
                    .ToList();
                var knownIds = notes
                    .Where(entry => entry.RemoteId != 0 && !entry.IsModified)
                    .ToList();

                // The remote batch counts as a single step whatever its size. For example, 3 local
                // notes and 5 remote ones give a total of 4, reported as 0, 25, 50, 75 and 100.
                var total = entries.Count + Math.Min(1, knownIds.Count);
                // When no notes match, the method returns before reporting anything, not even 0.
                if (total == 0) { return; }

                var success = 0;
                progress.Report((double)success / (double)total * 100.0);

                foreach (var baseNote in entries)
                {
                    // Each copy commits on its own, so a failure part way through keeps the notes
                    // already copied.
                    using (var transaction = await scope.BeginTransactionAsync())
                    {
                        // The order is read from the target courseId.
                        var maxNoteOrder = await scope.Connection.MaxNoteOrderInCourseAsync(this._signedInUser, courseId);
                        // The new order is one past the course maximum, capped at int.MaxValue so
                        // the addition cannot overflow. Once the cap is reached, later copies
                        // share that order; otherwise a maximum of 7 gives 8, then 9 on the next
                        // pass.
                        var noteOrder = maxNoteOrder == int.MaxValue ?
                            int.MaxValue : maxNoteOrder + 1;
                        var now = DateTime.UtcNow;

                        var newNote = new Models.Local.Entities.LocalNote()
                        {
                            LocalId = Guid.NewGuid(),
                            LocalCourseId = courseId,
                            Name = (string.IsNullOrEmpty(suffix) ? baseNote.Name : string.Format("{0}{1}", baseNote.Name, suffix)),
                            LastAccessedAt = now,
                            IsModified = true,
                            ModifiedAt = now,
                            ForceUpload = true,
                            ForceUploadRequestAt = now,
                            Version = 1L,
                            Order = noteOrder,
                            ServerUri = this._signedInUser.ServerInformation.UriString,
                            UserSerial = this._signedInUser.PersonalUser.Id
                        };

                        // 作成したノートをローカルの DB に保存しておく。
                        await scope.Connection.InsertAsync(newNote);

                        // 元のノートのクリップを読み込む。
                        var file = await this._localDataRepository.GetNoteFileAsync(baseNote.LocalId, cancellationToken);
                        // The original note's file is read only to find its assets; the file
                        // itself is copied unchanged further down.
                        using (var stream = await file.OpenReadAsync())
                        {
                            var clip = await Serializing.CardClipDeserializer.DeserializeNoteAsync(
                                stream, (uint)stream.Size, false, false, cancellationToken);

                            await this.SynchronizeAssetInClipAsync(
                                scope.Connection, clip, cancellationToken);

                            // ローカルの DB に参照を保存しておく。
                            var assets = clip
                                .SelectMany(entry => entry.Assets)
                                .Where(entry => entry.Asset.RemoteId == Guid.Empty)
                                .Select(entry => entry.Asset.LocalId)
                                .Distinct()
                                .ToList();
                            // Only assets still lacking a remote ID get a temporary reference to
                            // the new note, one per distinct asset even when several cards use it.
                            foreach (var localId in assets)
                            {
                                var newReference = new Models.Local.Entities.LocalTemporaryAssetReference()
                                {
                                    LocalId = Guid.NewGuid(),
                                    LocalNoteId = newNote.LocalId,
                                    LocalAssetId = localId,
                                    IsSaveExperienced = true,
                                    IsUploading = false
                                };
                                await scope.Connection.InsertAsync(newReference);
                            }
                        }

                        // ローカルのノート ファイルを複製する。
                        await this._localDataRepository.CopyNoteFileAsync(
                            baseNote.LocalId, newNote.LocalId, cancellationToken);

                        // 処理を反映させる。
                        await transaction.CommitAsync();

                        // The event is set only after the commit, so the signal never comes before
                        // the new note is stored.
                        this._awakeEvent.Set();

                        // 処理しているノートの処理対象から削除しておく。
                        left.Remove(baseNote.LocalId);

                        success += 1;
                        progress.Report((double)success / (double)total * 100.0);
                    }
                }

                if (knownIds.Count > 0)
                {
                    var courseRemoteId = 0L;
                    // An empty course ID sends a remote course ID of 0 without looking up any
                    // course.
                    if (courseId != Guid.Empty)
                    {
                        var course = await scope.Connection.GetAsync<Models.Local.Entities.LocalCourse>(courseId);
                        courseRemoteId = course.RemoteId;
                    }

                    // 転送する。
                    await this._remoteClientService.CopyNotesAsync(
                        this._signedInUser, knownIds.Select(entry => entry.RemoteId), courseRemoteId, suffix, cancellationToken);

                    // All remote notes are removed from the remaining set together, since the
                    // single request covers them all.
                    foreach (var entry in knownIds)
                    {
                        left.Remove(entry.LocalId);
                    }

                    // 進捗を報告する。
                    success += 1;
                    // This final step brings progress to 100 percent, because the total counts the
                    // remote batch as one.
                    progress.Report((double)success / (double)total * 100.0);
                }
            }
        }
    }
}
