/*
 * Runs the background note sync loop and tracks screen-sharing keep-alive state for the signed-in
 * user, and lists the user groups and subjects the user can reach. A sync pass uploads one
 * modified note at a time: it peeks the note, builds an UploadingNoteEntry, promotes or registers
 * missing assets, uploads asset groups, posts the card clip and then clears the note's modified
 * state. Deletions run only once no modified note is left. Screen-sharing methods share the
 * _keepAliveInfos map keyed by course id, and a single queued low-priority runner drains
 * _keepAliveActions. Group and subject listings drop invalid entries and keep one entry per id and
 * subject type.
 */
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Local.StandardItems;
using QuataTix.Logic.Models.Publishes;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Repositories;
using QuataTix.Logic.Services.Designs;
using QuataTix.Logic.Services.Documents;
using QuataTix.Logic.Services.Files;
using QuataTix.Logic.Services.NoteItems;
using QuataTix.Logic.Services.Publishes;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.Services.Styles;
using QuataTix.Logic.Services.Themes;
using QuataTix.Logic.Stores;
using QuataTix.Logic.Stores.Local;
using QuataTix.Logic.Stores.Remote;
using QuataTix.Logic.Utils;
using DravoNia;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.Series.Foundation;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.System.Threading;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        /// <summary>
        /// Uploads only the body of a material item: it has no assets, so a null local note is
        /// passed and UploadNoteBodyAsync backs up the body with no asset hash map. Progress covers
        /// a single step starting at 0 with weight 1.
        /// </summary>
        private async Task UploadMaterialItemAsync(PostMaterialTicket ticket, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress)
        {
            // Checked only in debug builds; release builds go straight to the cast below, which
            // fails if the card is not a MaterialItem.
            Debug.Assert(ticket.HasMaterialItemOnly);
            // MaterialItem の場合はアセットなし
            await UploadNoteBodyAsync(null, ((MaterialItem)ticket.CardClip.Card).MaterialFileItem.CardClip, cancellationToken, new AmountOfDataTransferredProgress(progress, ProgressKind.UploadingNote, 0, 1));
        }

        // ------
        // MARK: カードの新旧アセットのチェック

        private async Task<IEnumerable<StorageFile>> GetAssetThumbnailsAsync(Asset asset, IStorageFile file, CancellationToken cancellationToken)
        {
            // Loads every asset file grouped under this asset's id, then delegates the existence
            // checks to the grouping overload.
            var groupingAssets = await _assetRepository.ListByGroupIdAsync(_signedInUser.UserId, asset.AssetId, true, cancellationToken);
            var newAssetFiles = await GetAssetThumbnailsAsync(groupingAssets, file, cancellationToken);
            // Both a null result and an empty result collapse to an empty sequence, so callers
            // never need a null check.
            if (newAssetFiles?.Any() != true) return Enumerable.Empty<StorageFile>();

            _log.Trace($"Checking for asset thumbnails updates. new = {newAssetFiles.Count()}");
            return newAssetFiles;
        }

        /// <summary>
        /// Finds which assets in a group already have a file in the folder paired with the given
        /// file. The group's own master entry is skipped, and any newer unknown assets found next
        /// to a hit are also collected.
        /// </summary>
        private async Task<IEnumerable<StorageFile>> GetAssetThumbnailsAsync(IGrouping<Guid, AssetFile> groupingAssets, IStorageFile file, CancellationToken cancellationToken)
        {
            // The null-conditional Any covers both a null group and an empty group.
            if (groupingAssets?.Any() != true) return Enumerable.Empty<StorageFile>();

            // Update と New のどちらであれ、新しいアセットがあるかを確認する。
            var masterAsset = groupingAssets?.FirstOrDefault(p => p.Asset.IsIdenticalToAssetId);
            // Without an entry whose asset is identical to the group id, there is no master to
            // compare newer files against, so the method stops here.
            if (masterAsset == null)
            {
                // 新しいアセットがあるわけがない。
                return Enumerable.Empty<StorageFile>();
            }

            // Only the second tuple item is used, as the folder that candidate file names are
            // resolved in; without it no candidate path can be built.
            IStorageFile layout = (await file.GetGroupingStorageFileAsync()).Item2;
            if (layout == null) return Enumerable.Empty<StorageFile>();

            // 新しいアセットがあるかを確認する。
            // 指定したアセットそのものはスキップする。
            var newAssetFiles = new List<StorageFile>();
            // The master entry is excluded, so only sibling assets are probed.
            foreach (var assetEntry in groupingAssets.Where(p => !p.Asset.IsIdenticalToAssetId))
            {
                // The candidate name is the asset id followed by the stored extension; for
                // example, an asset id G with extension ".png" gives "G.png" inside the layout
                // folder.
                var quickCheckFile = new StorageFileInfo(layout, "{0}{1}".FormatInvariant(assetEntry.Asset.AssetId, assetEntry.File.Extension), FileNameKind.ExtensionIncluded);
                // Only assets whose file is present on disk count; absent files are silently
                // skipped.
                if (await quickCheckFile.ExistsAsync(cancellationToken))
                {
                    // さらに新しいアセットが隠れている可能性があるため、それらもリストに含める。
                    var evenMoreRecent = await ListEvenMoreRecentUnknownAssetIdsAsync(layout, assetEntry.Asset.AssetId, masterAsset.Asset, quickCheckFile, cancellationToken);
                    // Newer ids found beside the hit are added before the hit itself, so they come
                    // earlier in the returned list.
                    if (evenMoreRecent?.Any() == true)
                    {
                        newAssetFiles.AddRange(evenMoreRecent);
                    }

                    newAssetFiles.Add(quickCheckFile);
                }
            }

            // An empty list is returned when no candidate file exists.
            return newAssetFiles;
        }

        /// <summary>
        /// Groups the asset files used by the given cards. Only multimedia cards contribute, and a
        /// card with no asset id contributes Guid.Empty instead of being dropped.
        /// </summary>
        private async Task<List<IGrouping<Guid, AssetFile>>> GroupUploadingAssetsAsync(IEnumerable<ICard> cards, CancellationToken cancellationToken)
        {
            return await _assetRepository.ListByGroupIdAsync(_signedInUser.UserId, cards.Where(c => c.CardType.IsMultimediaCard()).Select(c => c.GetAssetId() ?? Guid.Empty), cancellationToken);
        }

        /// <summary>
        /// Turns the grouped assets into upload tickets and uploads them one by one with retry.
        /// Each ticket's rows are deleted only after its upload returns, so a failed upload leaves
        /// the ticket for a later pass.
        /// </summary>
        private async Task UploadAssetsAsync(List<IGrouping<Guid, AssetFile>> uploadingAssetGroup, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress)
        {
            var target = new AssetFileUploadTicketQueue();
            // Builds the ticket queue from the ticket repository and returns the total size used
            // to weight progress for tickets that have no asset id.
            double amountOfUploadedSize = await target.AddRangeAndCountUploadedSizeAsync(_postAssetTicketRepository, uploadingAssetGroup, cancellationToken);

            // Both count and max come from the queue as built above; count advances once per
            // finished ticket and drives the start fraction of each progress report.
            int count = 0, max = target.Count;
            await target.TryUploadAsync(async ticket =>
            {
                cancellationToken.ThrowIfCancellationRequested();

                // Progress weight is the ticket's own file size when it has an asset id, and
                // otherwise an even share of the total; for example, 300 over 3 tickets gives 100.
                var amountOfProgress = (ticket.AssetId.HasValue) ? ticket.AssetFileSize : amountOfUploadedSize / max;
                // The progress start is count/max: the third ticket of four starts at 2/4 = 0.5.
                // Each retry asks the repository for the next part of the same post ticket, and
                // the stream factory reopens the local file on each attempt.
                await UploadAssetWithRetryAsync(ticket.AssetId, (x, t, c) => _uploadingAssetRepository.TryUploadNextPartAsync(ticket.PostTicket, cancellationToken), () => ticket.File.OpenStreamForReadAsync(), ticket.AssetFileSize, cancellationToken, new AmountOfDataTransferredProgress(progress, ProgressKind.UploadingAsset, (double)count / max, amountOfProgress));

                {
                    // Only tickets tied to an asset id have a per-asset upload row to remove.
                    if (ticket.AssetId != null)
                    {
                        await _uploadAssetTicketRepository.DeleteAsync(ticket.AssetId.Value, cancellationToken);
                    }

                    // The post ticket is removed last, after the upload and the per-asset row
                    // cleanup have both finished.
                    await _postAssetTicketRepository.DeleteAsync(ticket, cancellationToken);
                }
                count++;
            }, 10, cancellationToken);
        }

        /// <summary>
        /// Handles assets the note needs that are absent from its own upload group. First, each one
        /// is probed for server-side creation. The creatable ones are then posted and promoted
        /// locally. Every id that could not be promoted is registered as requested from another
        /// device. For example, with missing {A, B, C} where only A is creatable, A is posted and
        /// promoted, and B and C are registered.
        /// </summary>
        private async Task UploadMissingAssetsAsync(List<Guid> missingAssets, CancellationToken cancellationToken)
        {
            /* アセットのプロモート（昇格）
             * 
             * 新規アップロード： デバイスからアップロードが完了したまま昇格処理に失敗して、テンポラリのままになっているアセット。
             */
            var promotableAssetIds = new HashSet<Guid>();
            // Pairs each local asset file with the server asset that the creation probe returned,
            // for the posting phase below.
            var promotableEntries = new List<PromotableEntry>();

            // TEMP: 一時アセットファイルのプロモート（昇格）の試行
            await _assetRepository.PeekAsAssetFilesAsync(_signedInUser.UserId, new HashSet<Guid>(missingAssets), async entry =>
            {
                cancellationToken.ThrowIfCancellationRequested();

                // The callback returns true on both success and failure, so one failed probe does
                // not change what the peek is told.
                try
                {
                    // A null result means the server will not create this asset; the id then stays
                    // out of the promotable set and is registered below.
                    var attempt = await _linksApiClient.TryCreatingAssetAsync(entry.AssetId, cancellationToken, _signedInUser);
                    if (attempt != null)
                    {
                        promotableEntries.Add(new PromotableEntry() { File = entry, Asset = attempt });
                        promotableAssetIds.Add(entry.AssetId);
                    }
                    return true;
                }
                catch (OperationFailedException ex)
                {
                    // A probe failure is only traced; the asset simply counts as not promotable.
                    _log.Trace($"Failed checking the asset create-able or not. Error: {ex.Message} Url: {ex.Url}");
                    return true;
                }
            }, cancellationToken);

            // TEMP: 一時アセットファイルのプロモート（昇格）
            var promotableAssetIdsZeroOrMore = promotableAssetIds.ToArray();
            // Each entry is posted before it is promoted, and every promotion receives the full
            // set of promotable ids gathered above.
            foreach (var entry in promotableEntries)
            {
                cancellationToken.ThrowIfCancellationRequested();

                // Content is streamed from the local asset store through a factory, so the stream
                // is opened only when the post needs it.
                await _linksApiClient.PostAssetAsync(entry.Asset, () => _assetRepository.GetContentStreamAsync(_signedInUser.UserId, entry.File.AssetId), cancellationToken, _signedInUser);
                await _assetRepository.PromoteAssetAsync(_signedInUser.UserId, entry.File.AssetId, promotableAssetIdsZeroOrMore, cancellationToken);
            }

            // 昇格し切れないものとして登録する。
            _log.Info($"Requesting assets created in an another device. count = {missingAssets.Count}");
            // Except removes the promoted ids, so only ids that could not be promoted are
            // registered; duplicates in missingAssets are also collapsed by Except.
            await _targetedAssetIdRepository.RegisterAsync(_signedInUser.UserId, missingAssets.Except(promotableAssetIds), cancellationToken);
        }

        // ------
        // MARK: 同期を開始する

        private async Task<LocalNote> TryPeekModifiedNoteAsync(CancellationToken cancellationToken)
        {
            /* ノートの更新
                * 
                * 更新日時降順で更新されているかを確認して、見つかった場合はそれを処理して返す。
                */
            LocalNote noteEntity;
            // Takes at most one note (offset 0, count 1) from the modified-note list; the ordering
            // is decided by the repository.
            var peeked = await _localNoteRepository.ListAsync(_signedInUser.UserId, 0, 1, cancellationToken);
            if (peeked.Any())
            {
                noteEntity = peeked.First();
            }
            else
            {
                // A null result tells TryGetUplodingTargetAsync, and in turn the upload loop, that
                // nothing is left to upload.
                return null;
            }
            return noteEntity;
        }

        /// <summary>
        /// Collects everything one upload needs: the subject, the note and its card clip, the
        /// remote note, the grouped assets and the ids requested from other devices. It creates the
        /// remote note when none is found, so a returned entry carries a remote note whenever the
        /// create call returns one.
        /// </summary>
        private async Task<UploadingNoteEntry> TryPrepareUploadingNoteEntryAsync(LocalNote noteEntity, CancellationToken cancellationToken)
        {
            var noteId = noteEntity.NoteId;
            var subject = await _localSubjectRepository.FindAsync(noteEntity.SubjectId, cancellationToken);
            // The note is read again by id, and that copy is the one used for the clip and for the
            // returned entry.
            var localNote = await _localNoteRepository.FindAsync(noteId, cancellationToken);
            var clip = await localNote.GetClipFromBodyFileAsync(this, cancellationToken);
            // The server is asked only when the note already has an API address; otherwise
            // remoteNote starts as null and is created further down.
            var remoteNote = (noteEntity.NoteApiAddress != null) ? await _linksApiClient.FindNoteAsync(noteEntity.NoteApiAddress, cancellationToken, _signedInUser) : null;
            // Only enforced in debug builds; in release builds a null note would throw on the
            // earlier GetClipFromBodyFileAsync call.
            Debug.Assert(localNote != null && clip != null);

            // アセットの処理
            var unreferencedAssets = await ListUnreferencedAssetsAsync(localNote, cancellationToken);

            // カードの抽出
            var cards = new List<ICard>() { clip.TitleCard };
            // The title card is placed first, followed by the body cards and then the unique
            // attachments, so assets from all three are grouped together.
            cards.AddRange(clip.BodyCards);
            cards.AddRange(localNote.ListUniqueAttachments().Select(c => c.Card));

            // 重複のないアセットを抽出する。
            var uploadingAssetGroup = await GroupUploadingAssetsAsync(cards.ToList(), cancellationToken);
            // Ids that other devices have asked this user to supply; TryUploadAsync subtracts the
            // note's own group keys from these.
            var missingAssets = await _targetedAssetIdRepository.ListRequestingIdsAsync(_signedInUser.UserId, cancellationToken);

            // RemoteNote を正規化する。
            if (remoteNote == null)
            {
                // The new remote note is created under the subject's API address and carries the
                // local note id.
                remoteNote = await _linksApiClient.CreateNoteAsync(subject.SubjectApiAddress, subject.SubjectId, noteId: noteId, cancellationToken: cancellationToken, credential: _signedInUser);
            }

            return new UploadingNoteEntry()
            {
                Subject = subject,
                LocalNote = localNote,
                CardClip = clip,
                RemoteNote = remoteNote,
                AssetGroup = uploadingAssetGroup,
                MissingAssets = missingAssets,
            };
        }

        /// <summary>
        /// Returns null when no modified note exists; otherwise returns the fully prepared entry
        /// for that note.
        /// </summary>
        private async Task<UploadingNoteEntry> TryGetUplodingTargetAsync(CancellationToken cancellationToken)
        {
            var noteEntity = await TryPeekModifiedNoteAsync(cancellationToken);
            return (noteEntity != null) ? await TryPrepareUploadingNoteEntryAsync(noteEntity, cancellationToken) : null;
        }

        /// <summary>
        /// Backs up the clip's body text. When a local note is given, the backup also gets a map
        /// from file hash to that note's asset files, which excludes files that are queued for
        /// deletion.
        /// </summary>
        private async Task UploadNoteBodyAsync(LocalNote localNote, CardClip cardClip, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            var userId = _signedInUser.UserId;
            var assets = (localNote != null) ? await _assetRepository.ListByLocalNoteAsync(userId, localNote.NoteId, false, cancellationToken, exceptToDelete: true) : null;
            // Files without a hash are dropped, and files that share a hash keep only the first,
            // so two files with hash H yield one entry. The map is null when there is no note or
            // no asset.
            var assetHash = (assets?.Any() == true) ? assets.Where(f => f.File.FileHash != null).GroupBy(f => f.File.FileHash).ToDictionary(g => g.Key, g => g.First()) : null;
            await _contentLiteralRepository.BackupBodyAsync(userId, _signedInUser.UniqueId, cardClip.BodyLiteral, assetHash, cancellationToken);
        }

        /// <summary>
        /// Returns every asset file of the note that has a file hash, converted to a
        /// temporary-asset reference; files without a hash are left out.
        /// </summary>
        private async Task<List<LocalTemporaryAssetReference>> ListUnreferencedAssetsAsync(LocalNote localNote, CancellationToken cancellationToken)
        {
            var assets = await _assetRepository.ListByLocalNoteAsync(_signedInUser.UserId, localNote.NoteId, false, cancellationToken);
            return assets.Where(f => f.File.FileHash != null).Select(LocalTemporaryAssetReference.CreateFrom).ToList();
        }

        /// <summary>
        /// Queues each hashed asset of the note in the public temporary file repository instead of
        /// deleting it directly.
        /// </summary>
        private async Task DeleteUnreferencedAssetsAsync(LocalNote localNote, CancellationToken cancellationToken)
        {
            var unreferencedAssets = await ListUnreferencedAssetsAsync(localNote, cancellationToken);
            foreach (var asset in unreferencedAssets)
            {
                await _publicTemporaryFileRepository.EnqueueAsync(asset, cancellationToken);
            }
        }

        /// <summary>
        /// Handles one modified note and returns true whenever a note was found. A failure is
        /// logged in finally and then propagates as an exception. A false return means nothing was
        /// left to upload.
        /// </summary>
        private async Task<bool> TryUploadAsync(CancellationToken cancellationToken)
        {
            var uploadingNote = await TryGetUplodingTargetAsync(cancellationToken);
            if (uploadingNote != null)
            {
                bool succeeded = false;
                try
                {
                    // Requested ids that are already in this note's own upload group are removed,
                    // because UploadAssetsAsync below uploads those.
                    var missingAssets = uploadingNote.MissingAssets.Except(uploadingNote.AssetGroup.Select(g => g.Key));
                    if (missingAssets.Any()) await UploadMissingAssetsAsync(missingAssets.ToList(), cancellationToken);

                    // マテリアルのみの場合は、本文の POST のみで完了する。
                    if (uploadingNote.LocalNote == null)
                    {
                        // With no local note, only the card clip is posted; no asset or clip
                        // upload runs on this path.
                        await _linksApiClient.PostCardClipAsync(uploadingNote.RemoteNote, uploadingNote.CardClip.TitleCard, uploadingNote.CardClip.BodyCards, cancellationToken, _signedInUser);
                    }
                    else
                    {
                        // For a local note, the order is: assets first, then the clip's local
                        // upload, then the clip post to the remote note.
                        await UploadAssetsAsync(uploadingNote.AssetGroup, cancellationToken, null);
                        await UploadCardClipAsync(uploadingNote.LocalNote, uploadingNote.CardClip, cancellationToken, null);
                        await _linksApiClient.PostCardClipAsync(uploadingNote.RemoteNote, uploadingNote.CardClip.TitleCard, uploadingNote.CardClip.BodyCards, cancellationToken, _signedInUser);
                    }

                    // The modified mark and the temporary body are cleared only after the post
                    // returns, so a failure before this point leaves the note to be picked up
                    // again on the next pass.
                    await _localNoteRepository.DeleteFromModifiedAsync(_signedInUser.UserId, uploadingNote.LocalNote.NoteId, cancellationToken);
                    await _temporaryItemBodyRepository.DeleteAsync(_signedInUser.UserId, uploadingNote.LocalNote.NoteId, cancellationToken);

                    // Runs last, so the note's assets are queued only once its upload and cleanup
                    // are done.
                    await DeleteUnreferencedAssetsAsync(uploadingNote.LocalNote, cancellationToken);

                    succeeded = true;
                }
                finally
                {
                    // Nothing in this method changes this flag, so it stays false and the error
                    // condition below rests on success and body cards.
                    bool avoidingConflict = false;
                    if (!succeeded)
                    {
                        if (uploadingNote.LocalNote != null)
                        {
                            // The log line includes the note id, subject id, API address and last
                            // known user name, so the failing note can be identified.
                            _log.Warn("Failed uploading note. id = {0} subject_id = {1} note_api_address = {2} username = \"{3}\" error = \"{4}\"", uploadingNote.LocalNote.NoteId, uploadingNote.LocalNote.SubjectId, uploadingNote.LocalNote.NoteApiAddress, _signedInUser.GetLastKnownUserName(), "Unkown");
                        }
                        else
                        {
                            _log.Warn("Failed uploading material item. id = {0} subject_id = {1} note_api_address = {2} username = \"{3}\" error = \"{4}\"", uploadingNote.UploadingFile.FileId, uploadingNote.UploadingFile.SubjectId, "", _signedInUser.GetLastKnownUserName(), "Unkown");
                        }
                    }

                    // An error is reported only for a failed upload of a local note that has body
                    // cards; for example, a failed note whose clip has no body cards is logged
                    // above but not reported.
                    bool errorSendingWanted =
                        // エラーは隠しません。
                        !succeeded
                        && !avoidingConflict
                        && (uploadingNote.LocalNote != null && uploadingNote.CardClip.BodyCards.Any());
                    HandledException error = null;
                    if (errorSendingWanted)
                    {
                        // RunSync blocks inside finally until the handler finishes, so the report
                        // is done before the original exception leaves the method.
                        AsyncHelper.RunSync(() => HandledException.HandleAsync(new AutoSaveFailedApplicationException()));
                    }

                    if (uploadingNote.LocalNote != null)
                    {
                        // This summary is logged on both success and failure, after the warning
                        // above.
                        _log.Info("Sent note. id = {0} subject_id = {1} username = {2} error = {3}", uploadingNote.LocalNote.NoteId, uploadingNote.LocalNote.SubjectId, _signedInUser.GetLastKnownUserName(), error?.Code);
                    }
                    else
                    {
                        _log.Info("Sent uploading_file. id = {0} subject_id = {1} username = {2} error = {3}", uploadingNote.UploadingFile.FileId, uploadingNote.UploadingFile.SubjectId, _signedInUser.GetLastKnownUserName(), error?.Code);
                    }

                    if (error != null)
                    {
                        if (!string.IsNullOrEmpty(error.Value))
                        {
                            _log.Trace("error = {0}", error.Value);
                        }
                        await HandledException.RaiseAsync(error);
                    }
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Picks a single deleted-note id with priority Deleted or Required, then loads the local
        /// note for it; it returns null when no id is listed.
        /// </summary>
        private async Task<LocalNote> PeekNoteDeletingTargetAsync(CancellationToken cancellationToken)
        {
            /* ノートの削除
                * 
                * Priority = 0 または 1 の対象を処理日時降順で確認して、見つかった場合はそれを処理して返す。
                */
            var noteId = (await _deletedNoteRepository.ListIdsAsync(_signedInUser.UserId, new[] { DeletedSupportFilePriority.Deleted, DeletedSupportFilePriority.Required }, 0, 1, cancellationToken)).SingleOrDefault();
            // SingleOrDefault gives Guid.Empty for an empty list, and that value is treated as
            // having no target.
            return (noteId != default(Guid)) ? await _localNoteRepository.FindAsync(noteId, cancellationToken) : null;
        }

        /// <summary>
        /// Finalizes one pending note deletion on the server and then removes the local records.
        /// When the finalize call returns false, the early return still runs finally, which raises
        /// a SynchronizeFailedApplicationException before false reaches the caller.
        /// </summary>
        private async Task<bool> TryDeleteNoteAsync(CancellationToken cancellationToken)
        {
            var note = await PeekNoteDeletingTargetAsync(cancellationToken);
            if (note != null)
            {
                bool succeeded = false;
                try
                {
                    // Both a false result and an exception leave succeeded false, so finally
                    // raises the sync failure in either case.
                    var attempt = await _linksApiClient.TryFinalizingNoteDeletingAsync(note, cancellationToken, _signedInUser);
                    if (!attempt) return false;

                    await _deletedNoteRepository.DeleteAsync(_signedInUser.UserId, note.NoteId, cancellationToken);
                    // A subject with no API address is deleted by its id; otherwise the id passed
                    // is 0 and the address identifies the subject.
                    await _localSubjectRepository.DeleteAsync(string.IsNullOrEmpty(note.SubjectApiAddress) ? note.SubjectId : 0, note.SubjectApiAddress, cancellationToken);

                    succeeded = true;
                }
                finally
                {
                    HandledException error = null;
                    if (!succeeded)
                    {
                        // This is the only place error is set, so raising below happens exactly
                        // when the deletion did not complete.
                        error = new SynchronizeFailedApplicationException();
                    }

                    // Logged for every deletion attempt, with the error code being null on
                    // success.
                    _log.Info("Sent deleting note. id = {0} subject_id = {1} username = {2} error = {3}", note.NoteId, note.SubjectId, _signedInUser.GetLastKnownUserName(), error?.Code);

                    if (error != null)
                    {
                        if (!string.IsNullOrEmpty(error.Value))
                        {
                            _log.Trace("error = {0}", error.Value);
                        }
                        await HandledException.RaiseAsync(error);
                    }
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Loads up to 30 recently modified notes. Each note is fetched by id, and each task's
        /// Result is waited on in turn, so the notes are loaded one at a time.
        /// </summary>
        private async Task<List<LocalNote>> ListModifiedNotesAsync(CancellationToken cancellationToken)
        {
            var noteIds = await _localNoteRepository.ListRecentlyModifiedIdsAsync(_signedInUser.UserId, 30, cancellationToken);
            return noteIds.Select(async n => await _localNoteRepository.FindAsync(n, cancellationToken)).Select(t => t.Result).ToList();
        }

        /// <summary>
        /// Same pattern as above, for up to 30 conflict notes; shouldModified is passed straight to
        /// the repository filter.
        /// </summary>
        private async Task<List<LocalNote>> ListConflictNotesAsync(bool shouldModified, CancellationToken cancellationToken)
        {
            var noteIds = await _localNoteRepository.ListConflictNoteIdsAsync(_signedInUser.UserId, shouldModified, 30, cancellationToken);
            return noteIds.Select(async n => await _localNoteRepository.FindAsync(n, cancellationToken)).Select(t => t.Result).ToList();
        }

        /// <summary>
        /// Same pattern as above, for up to 30 notes with version conflicts; this one is public.
        /// </summary>
        public async Task<List<LocalNote>> ListVersionConflictNotesAsync(CancellationToken cancellationToken)
        {
            var noteIds = await _localNoteRepository.ListVersionConflictNoteIdsAsync(_signedInUser.UserId, 30, cancellationToken);
            return noteIds.Select(async n => await _localNoteRepository.FindAsync(n, cancellationToken)).Select(t => t.Result).ToList();
        }

        /// <summary>
        /// Repeats the upload and delete steps until neither finds work, and returns true if at
        /// least one step ran. Because || short-circuits, deletions run only once TryUploadAsync
        /// finds no modified note.
        /// </summary>
        public async Task<bool> UploadAllDirtyNotesAsync(CancellationToken cancellationToken, IProgress<ProgressMessage> progress)
        {
            bool result = false;

            while (await TryUploadAsync(cancellationToken)
                || await TryDeleteNoteAsync(cancellationToken))
            {
                result = true;
                // Cancellation is checked after each productive step, so a long drain stops
                // between notes.
                cancellationToken.ThrowIfCancellationRequested();
            }

            // Also checked after the loop, so a pass that did no work still throws when
            // cancellation was requested.
            cancellationToken.ThrowIfCancellationRequested();

            return result;
        }

        /// <summary>
        /// Chooses the wait before the next upload check: 10 000 ms when no note was modified
        /// within the last 10 seconds, otherwise 5 minutes (300 000 ms).
        /// </summary>
        private async Task<int> EstimateWatingMillisecondsUntilNextNoteUploadAsync(CancellationToken cancellationToken)
        {
            // 次に実行すべきノートの summary を peek する。
            var statistics = await _localNoteRepository.IsAtLeastRecentlyModifiedAtAsync(_signedInUser.UserId, TimeSpan.FromSeconds(10), cancellationToken);
            if (statistics == false)
            {
                return 10000;
            }

            return (int)TimeSpan.FromMinutes(5).TotalMilliseconds;
        }

        /// <summary>
        /// Gives the retry delay in seconds: 3 after no failure, 4 after one, and so on, capped at
        /// 8 from the fifth failure on.
        /// </summary>
        private static int GetSynchronizeExponentialBackoffCount(int retryCount)
        {
            return Math.Min(8, 3 + retryCount);
        }

        /// <summary>
        /// Runs sync passes on the thread pool until one finishes without error. Any exception
        /// other than a cancellation is logged, raises the retry count and lengthens the delay
        /// before the next pass.
        /// </summary>
        public Task RunSynchronizeAsync(CancellationToken cancellationToken)
        {
            return Task.Run(async () =>
            {
                int retryCount = 0;
                int exponentialBackoffSeconds = GetSynchronizeExponentialBackoffCount(retryCount);
                bool succeeded = false;

                while (!succeeded)
                {
                    try
                    {
                        // When this call throws a cancellation exception, the filter below lets it
                        // through, and that ends the task.
                        await UploadAllRemainingNotesAsync(cancellationToken);

                        succeeded = true;
                    }
                    catch (Exception ex) when (!(ex is TaskCanceledException || ex is OperationCanceledException))
                    {
                        _log.Error(ex);

                        retryCount++;
                        exponentialBackoffSeconds = GetSynchronizeExponentialBackoffCount(retryCount);
                    }

                    if (!succeeded)
                    {
                        // The delay takes the token too, so cancelling during a wait ends the loop
                        // at once.
                        await Task.Delay(TimeSpan.FromSeconds(exponentialBackoffSeconds), cancellationToken);
                    }
                }
            }, cancellationToken);
        }

        /// <summary>
        /// For up to 30 conflict notes, compares the server's last-update time against the
        /// timestamp saved for course id 0. A newer server time refreshes the note's disk cache
        /// key; otherwise the note is only touched again.
        /// </summary>
        private async Task CheckConflictNotesAsync(CancellationToken cancellationToken)
        {
            var checkedAt = _activityRepository.RestoreLastCheckSubmittedFilesAt(_signedInUser, 0);
            var noteIds = await _localNoteRepository.ListConflictNoteIdsAsync(_signedInUser.UserId, false, 30, cancellationToken);
            foreach (var noteId in noteIds)
            {
                cancellationToken.ThrowIfCancellationRequested();

                // A null result skips the note entirely, without any server call.
                var noteEntity = await _localNoteRepository.TouchRecentlyUpdatedAtAsync(_signedInUser.UserId, noteId, cancellationToken);
                if (noteEntity != null)
                {
                    var remoteSubmittedFilesLastAccessTime = await _linksApiClient.FindCourseLastUpdatedTimeAsync(noteEntity.NoteApiAddress, cancellationToken, _signedInUser);
                    // A strictly later server time is required; an equal time counts as unchanged.
                    if (remoteSubmittedFilesLastAccessTime > checkedAt)
                    {
                        await _localNoteRepository.RefreshDiskCacheKeyAsync(_signedInUser.UserId, noteId, cancellationToken);
                    }
                    else
                    {
                        await _localNoteRepository.TouchRecentlyUpdatedAtAsync(_signedInUser.UserId, noteId, cancellationToken);
                    }
                }
            }
        }

        /// <summary>
        /// Asks the server to check for updates to the note currently open. It returns false when
        /// no note is open or the note has no API address, and true once the check was sent.
        /// </summary>
        private async Task<bool> CheckCurrentNoteUpdatesAsync(CancellationToken cancellationToken)
        {
            var currentNoteId = _currentNoteIdHolder.GetValue();
            if (!currentNoteId.HasValue) return false;

            var remoteNote = await _localNoteRepository.FindAsync(currentNoteId.Value, cancellationToken);
            if (remoteNote?.NoteApiAddress == null) return false;

            await _linksApiClient.CheckNoteUpdatesAsync(remoteNote.NoteApiAddress, cancellationToken, _signedInUser);
            return true;
        }

        /// <summary>
        /// Returns a screen-sharing id for the course in three stages: a cached keep-alive, then
        /// one already alive on the server, then a newly posted one. Each stage that yields an id
        /// first records the keep-alive locally, and null means the post also failed.
        /// </summary>
        public async Task<string> TryGetCurrentScreenSharingStateAsync(long courseId, CancellationToken cancellationToken)
        {
            KeepAliveInfo already;
            if (_keepAliveInfos.TryGetValue(courseId, out already))
            {
                // The test is now minus expiration ≤ 30 s, which holds for any future expiration
                // and for one up to 30 s past. For example, an expiration 10 s ahead gives −10 s
                // and is extended, while one 40 s ago falls through to the server lookup.
                if ((DateTimeOffset.Now - DateTimeOffset.FromUnixTimeMilliseconds((long)already.Expiration)) <= TimeSpan.FromSeconds(30))
                {
                    // すでに有効期限が迫っているので、延長する。延長は 20 秒とする。
                    await KeepAliveScreenSharingAsync(courseId, DateTimeOffset.Now.AddSeconds(10 + 10).ToUnixTimeMilliseconds(), cancellationToken);

                    // The cached screen id is returned without asking the server.
                    return already.ScreenId;
                }
            }

            // Looks for a keep-alive already on the server and adopts its expiration locally.
            var state = await _linksApiClient.TryGetScreenSharingKeepAlivedAsync(courseId, cancellationToken);
            if (state != null)
            {
                await KeepAliveScreenSharingAsync(courseId, state.Expiration, cancellationToken);

                return state.ScreenId;
            }

            // Every other local keep-alive is ended before a new one is posted, so only the new
            // course stays tracked.
            await ResetScreenSharingAsync(cancellationToken);

            var created = await _linksApiClient.TryPostScreenSharingKeepAlivedAsync(courseId, cancellationToken);
            if (created != null)
            {
                await KeepAliveScreenSharingAsync(courseId, created.Expiration, cancellationToken);

                return created.ScreenId;
            }

            return null;
        }

        /// <summary>
        /// Ends every tracked keep-alive. The keys are copied first because EndScreenSharingAsync
        /// removes entries, and removing from a dictionary while enumerating its keys would throw.
        /// </summary>
        private async Task ResetScreenSharingAsync(CancellationToken cancellationToken)
        {
            foreach (var key in _keepAliveInfos.Keys.ToArray())
            {
                await EndScreenSharingAsync(key, cancellationToken);
            }
        }

        /// <summary>
        /// Tries up to 21 times to push the shared-screen data, resetting all keep-alives on each
        /// attempt. When the update call gives nothing, it falls back to a first-time post. When
        /// the retries run out, it throws an OperationCanceledException that wraps a
        /// TimeoutException.
        /// </summary>
        public async Task EnsureNewScreenSharingAsync(long courseId, string data, CancellationToken cancellationToken)
        {
            const int waitableRetryCount = 20, minimumWaitThresoldInMilliseconds = 1000, maximumWaitThresoldInMilliseconds = 3000;
            var forOverWaiting = minimumWaitThresoldInMilliseconds;
            for (int i = 0; i <= waitableRetryCount; i++)
            {
                await ResetScreenSharingAsync(cancellationToken);
                var update = await _linksApiClient.TryUpdateSharedScreenAsync(courseId, null, data, cancellationToken);
                if (update == null)
                {
                    // データの更新に失敗しているので、起動して最初の設定作成なる可能性があります。
                    var setup = await _linksApiClient.TryPostShareScreenAsync(courseId, data, cancellationToken);
                    if (setup != null) return;

                    // Continue skips both the last-attempt check and the delay, so a failed
                    // fallback post retries at once.
                    continue;
                }
                else
                {
                    SocketException error;
                    // Returns when TryGetLastError reports no error and IsNotFoundOrConflicted is
                    // false for the error it outputs; any other outcome goes on to the retry wait.
                    if (!update.TryGetLastError(out error) && !error.IsNotFoundOrConflicted()) return;
                }

                // Fires at i = 19, so the wait path never reaches i = 20. After a final reset the
                // loop exits, and the method throws.
                if (i + 1 == waitableRetryCount)
                {
                    await ResetScreenSharingAsync(cancellationToken);
                    break;
                }

                // -- During unknown exception

                var randomizedWaitingInMilliseconds = minimumWaitThresoldInMilliseconds + forOverWaiting;
                if (forOverWaiting < maximumWaitThresoldInMilliseconds) forOverWaiting += minimumWaitThresoldInMilliseconds;

                // The wait is 1000 plus forOverWaiting: 2000 ms first, then 3000, then 4000, and
                // it stays at 4000 once forOverWaiting reaches 3000.
                await Task.Delay(randomizedWaitingInMilliseconds, cancellationToken);
            }

            throw ThrownDefaultException("", new OperationCanceledException("E_NO_SCREEN_SHARING_POSTABLE", new TimeoutException()));
        }

        /// <summary>
        /// Passes the update straight to the API client; its result is discarded.
        /// </summary>
        public async Task UpdateSharedScreenAsync(long courseId, string screenSharingId, string data, CancellationToken cancellationToken)
        {
            await _linksApiClient.TryUpdateSharedScreenAsync(courseId, screenSharingId, data, cancellationToken);
        }

        /// <summary>
        /// Passes the post straight to the API client; its result is discarded.
        /// </summary>
        public async Task ShareScreenAsync(long courseId, string data, CancellationToken cancellationToken)
        {
            await _linksApiClient.TryPostShareScreenAsync(courseId, data, cancellationToken);
        }

        /// <summary>
        /// Records or extends the local keep-alive for a course. An existing entry only gets a new
        /// expiration. A new heartbeat is stored in the map before it is registered with the
        /// expiring-ticket manager, and it is marked applied only after that registration
        /// completes.
        /// </summary>
        private async Task KeepAliveScreenSharingAsync(long courseId, long expiration, CancellationToken cancellationToken)
        {
            KeepAliveInfo already;
            if (_keepAliveInfos.TryGetValue(courseId, out already))
            {
                already.Expiration = expiration;
                return;
            }

            var nextKeepAlive = new ExpirableHeartbeat(this, courseId, expiration, cancellationToken);
            _keepAliveInfos[courseId] = nextKeepAlive;
            await _expiringTicketManager.AddAsync(nextKeepAlive, cancellationToken);
            nextKeepAlive.InitialKeepAliveIsApplied = true;
        }

        private async Task RunKeepAliveScreenSharingAsync(long courseId)
        {
            // The runner is reused while it is non-null. The queue item is added before the runner
            // is started, and the runner clears the field once it has drained the queue.
            _keepAliveActions.Enqueue(new KeepAliveInfo()
            {
                CourseId = courseId,
            });
            // Starts a low-priority Windows thread pool work item only when no runner is held, so
            // queued actions share one drain loop.
            _keepAliveRunner = _keepAliveRunner ?? ThreadPool.RunAsync(_ => StopKeepAliveScreenSharingAsync(), WorkItemPriority.Low);
        }

        /// <summary>
        /// Drains queued keep-alive actions. A tracked course whose expiration lies more than 30 s
        /// ahead gets a heartbeat and a keep-alive post at that expiration, and is then dropped
        /// from the map. Every other course gets a keep-alive post for now plus 30 s. No
        /// cancellation token is used, so each call runs to completion.
        /// </summary>
        private async Task StopKeepAliveScreenSharingAsync()
        {
            while (!_keepAliveActions.IsEmpty)
            {
                KeepAliveInfo ka;
                // A failed dequeue retries the loop, which ends once IsEmpty reports true.
                if (!_keepAliveActions.TryDequeue(out ka)) continue;

                var courseId = ka.CourseId;
                // This is the default expiration, 30 s from now, in Unix milliseconds; it is also
                // the bar that a tracked expiration must exceed.
                var expiration = (DateTimeOffset.Now + TimeSpan.FromSeconds(30)).ToUnixTimeMilliseconds();
                KeepAliveInfo already;
                if (_keepAliveInfos.TryGetValue(courseId, out already))
                {
                    if (already.Expiration > expiration)
                    {
                        // The wait handle is reset before the heartbeat is registered and posted.
                        _keepAliveWaitHandle.Reset();

                        await _expiringTicketManager.AddAsync(new ExpirableHeartbeat(this, courseId, already.Expiration, CancellationToken.None));
                        await _linksApiClient.PostScreenSharingKeepAlivedAsync(courseId, already.Expiration, CancellationToken.None);

                        // Removing the entry here means later lookups for this course no longer
                        // find a cached keep-alive.
                        _keepAliveInfos.Remove(courseId);
                        continue;
                    }
                }

                await _linksApiClient.TryPostScreenSharingKeepAlivedAsync(courseId, CancellationToken.None, expiration);
            }

            _keepAliveRunner = null;
            // Restarts the runner when actions arrived after the drain loop saw an empty queue, so
            // those items are not left waiting.
            if (!_keepAliveActions.IsEmpty) _keepAliveRunner = _keepAliveRunner ?? ThreadPool.RunAsync(_ => StopKeepAliveScreenSharingAsync(), WorkItemPriority.Low);
        }

        /// <summary>
        /// Ends the keep-alive on the server first; the local entry is dropped and marked not
        /// applied only after that call returns.
        /// </summary>
        public async Task EndScreenSharingAsync(long courseId, CancellationToken cancellationToken)
        {
            await _linksApiClient.EndScreenSharingKeepAlivedAsync(courseId, cancellationToken);

            KeepAliveInfo keepAlive;
            if (_keepAliveInfos.TryGetValue(courseId, out keepAlive))
            {
                _keepAliveInfos.Remove(courseId);
                keepAlive.InitialKeepAliveIsApplied = false;
            }
        }

        /// <summary>
        /// Publishes cards as a temporary course document during screen sharing. It ends the
        /// keep-alive, backs up the assets and body, associates the assets and uploads them, then
        /// creates the document. The id it returns is the current Unix time in milliseconds.
        /// </summary>
        public async Task<long> UploadScreenSharingTemporaryDocumentAsync(long courseId, IEnumerable<ICard> cards, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress)
        {
            await _linksApiClient.EndScreenSharingKeepAlivedAsync(courseId, cancellationToken);

            {
                var userId = _signedInUser.UserId;
                var cardClip = CardClip.CreateScreenSharingFileFactory(cards);
                // Cards without an asset id contribute Guid.Empty, as in
                // GroupUploadingAssetsAsync.
                await _assetRepository.BackupSharingScreenAssetsFileFactory(userId, _signedInUser.UniqueId, cards.Select(c => c.GetAssetId() ?? Guid.Empty), cancellationToken);
                await _contentLiteralRepository.BackupTemporaryBodyAsync(userId, _signedInUser.UniqueId, cardClip.BodyLiteral, cancellationToken);
            }

            // アセットの紐付け、サムネイルのキャッシュ化
            await TryAssociateAssetsAsync(Guid.Empty, cards, cancellationToken);
            {
                var groupingAssets = await GroupUploadingAssetsAsync(cards.ToList(), cancellationToken);
                await UploadAssetsAsync(groupingAssets, cancellationToken, null);
            }

            string possibleScreenSharingId = null;

            KeepAliveInfo already;
            // The cached screen id is sent when one exists; otherwise null is sent.
            if (_keepAliveInfos.TryGetValue(courseId, out already))
            { possibleScreenSharingId = already.ScreenId; }

            // For example, a call made at Unix time 1 000 000 000 000 ms uses that number as the
            // document id and also returns it.
            var id = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            var response = await _linksApiClient.CreateTemporaryCourseDocumentAsync(courseId, possibleScreenSharingId, id, string.Empty, cancellationToken);

            // The cached keep-alive is dropped only after the document request returns, so an
            // exception from that request leaves the entry in the map.
            if (_keepAliveInfos.TryGetValue(courseId, out already))
            {
                _keepAliveInfos.Remove(courseId);
                already.InitialKeepAliveIsApplied = false;
            }
            return id;
        }

        /// <summary>
        /// Passes the query straight through and returns the API client's list unchanged.
        /// </summary>
        public async Task<List<QuataTix.Logic.Models.Remote.RemoteScreenSharingReadyState>> GetScreenSharingReadiedUsersAsync(long courseId, string screenSharingId, CancellationToken cancellationToken)
        {
            return await _linksApiClient.GetScreenSharingReadiedUsersAsync(courseId, screenSharingId, cancellationToken);
        }

        /// <summary>
        /// Notifies the server that this user is preparing for the given screen id.
        /// </summary>
        public async Task NotifyScreenSharingPreparingAsync(long courseId, string screenId, CancellationToken cancellationToken)
        {
            await _linksApiClient.PostScreenSharingPreparingAsync(courseId, cancellationToken, screenId);
        }

        /// <summary>
        /// Notifies the server that this user is ready for the given screen id.
        /// </summary>
        public async Task NotifyScreenSharingReadiedAsync(long courseId, string screenId, CancellationToken cancellationToken)
        {
            await _linksApiClient.PostScreenSharingReadiedAsync(courseId, cancellationToken, screenId);
        }

        /// <summary>
        /// Stores the timestamp per signed-in user and course; CheckConflictNotesAsync reads it
        /// back for course id 0.
        /// </summary>
        public void SaveLastCheckSubmittedFilesAt(long courseId, DateTimeOffset timestamp)
        {
            _activityRepository.SaveLastCheckSubmittedFilesAt(_signedInUser, courseId, timestamp);
        }

        public DateTimeOffset RestoreLastCheckSubmittedFilesAt(long courseId)
        {
            return _activityRepository.RestoreLastCheckSubmittedFilesAt(_signedInUser, courseId);
        }

        #region Current Note Updated Detection

        /// <summary>
        /// Sets the note that CheckCurrentNoteUpdatesAsync will query.
        /// </summary>
        public void SetCurrentNoteId(Guid noteId)
        {
            _currentNoteIdHolder.SetValue(noteId);
        }

        /// <summary>
        /// After clearing, CheckCurrentNoteUpdatesAsync returns false without calling the server.
        /// </summary>
        public void ClearCurrentNoteId()
        {
            _currentNoteIdHolder.ClearValue();
        }
        #endregion

        #region Validations
        /// <summary>
        /// Builds the user's groups from the server list. Entries with a zero id, an empty name or
        /// an unknown subject type are dropped. The first entry for each id and type pair is kept,
        /// and entries without an accessible console are skipped.
        /// </summary>
        public async Task<List<RemoteUserGroup>> ListUserGroupAsync(CancellationToken cancellationToken)
        {
            var list = await _linksApiClient.ListUserGroupAsync(cancellationToken, _signedInUser);
            var cache = new HashSet<string>();
            var result = new List<RemoteUserGroup>();

            foreach (var entry in list)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // These filters run before deduplication, so an invalid entry never takes up a
                // key.
                if (entry.AtomId == 0 || string.IsNullOrEmpty(entry.Name) || !entry.SubjectType.IsKnown()) continue;

                // The key joins the id and the subject type with "@"; for example, id 42 gives 42@
                // followed by the type, so the same id under two types is kept twice.
                var key = "{0}@{1}".FormatUsingInvariantCultureInfo(entry.AtomId, entry.SubjectType);
                if (!cache.Add(key)) continue;

                var console = await _userInfoService.GetAccessingConsoleAsync(entry.AtomId, entry.SubjectType, cancellationToken);
                if (console == null) continue;
                // The subject type is stored in its lower-case form, and the console name is
                // copied in.
                result.Add(new RemoteUserGroup(entry.AtomId, entry.SubjectType.ToLowerFormat(), entry.Name, console.GetName(), entry.LastUpdatedOn));
            }

            return result;
        }

        /// <summary>
        /// Builds LocalSubject rows for a group's subjects, using the same filtering and
        /// deduplication as ListUserGroupAsync. Ownership is recorded in IsFlexible, and every row
        /// is marked not editable. A null group throws ArgumentNullException before any server
        /// call.
        /// </summary>
        public async Task<List<LocalSubject>> ListNotOwnSubjectsByUserGroupAsync(RemoteUserGroup userGroup, CancellationToken cancellationToken)
        {
            if (userGroup == null) throw new ArgumentNullException(nameof(userGroup));

            var list = await _linksApiClient.ListSubjectAsync(userGroup.Id, cancellationToken, _signedInUser);
            var cache = new HashSet<string>();
            var result = new List<LocalSubject>();

            foreach (var entry in list)
            {
                cancellationToken.ThrowIfCancellationRequested();
                if (entry.AtomId == 0 || string.IsNullOrEmpty(entry.Name) || !entry.SubjectType.IsKnown()) continue;

                var key = "{0}@{1}".FormatUsingInvariantCultureInfo(entry.AtomId, entry.SubjectType);
                if (!cache.Add(key)) continue;

                var publisher = await _userInfoService.GetAccessingConsoleAsync(entry.AtomId, entry.SubjectType, cancellationToken);
                if (publisher == null) continue;
                var owned = await _subjectPublishService.IsSubjectOwnedAsync(_signedInUser, entry.SubjectType, entry.AtomId);
                // When no accessory is found, the user name, avatar and last sign-in fields below
                // stay null.
                var user = await _userInfoService.GetUserAccessoryAsync(_signedInUser, userGroup.Id);

                result.Add(new LocalSubject()
                {
                    HasUnmergedProfile = false,
                    PublisherName = publisher.GetName(),
                    UserName = user?.GetCostMyName(),
                    AvatarImageFileName = user?.AvatarImageFileName,
                    LastSignedInOn = user?.LastSignedInOn,
                    IsEditable = false,
                    IsFlexible = owned,
                    IsUseProfile = true,
                    MyTintSpecification = null,
                    IsMyStyling = false,
                    SubjectApiAddress = entry.RestApiAddress,
                    SubjectId = entry.AtomId,
                    SubjectType = entry.SubjectType,
                    SubjectName = entry.Name,
                    ProfileMaterialImageFileName = null,
                    IsBlancPreviewImageFileName = null,
                });
            }

            return result;
        }
        #endregion
    }
}
