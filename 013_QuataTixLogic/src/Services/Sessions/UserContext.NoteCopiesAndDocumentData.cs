/*
 * Implements the note and document parts of the signed-in user context on top of a local SQLite
 * cache, a remote database client and a folder of cached files. Note operations edit the local
 * note row inside _localCache.EditNoteAsync callbacks, then rebuild the course transition, course
 * utilization and search rows for that note, and re-read the note when they return a view.
 * Document reads go through GetDocumentDataAsync: it makes sure the document file is downloaded
 * into a file named by its generation, deserializes it into a CardClip and stamps each card in the
 * chain with a page tag. The thumbnail methods share one pattern: ensure the thumbnail folder,
 * reuse or create a file named from the document generation, then overwrite it from a remote image
 * stream. GetDocumentThumbnailFileAsync chooses between keeping an immutable cached image and
 * refreshing by generation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia;
using DravoNia.Foundation;
using DravoNia.Series;
using DravoNia.UI;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Local.Databases.Tables;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Models.Submissions;
using SQLite;
using Windows.Storage;
using Windows.Web.Http;
using Windows.Web.Http.Headers;
using QuataTix.Logic.Models.Documents.Annotations;
using QuataTix.Logic.Services.Sessions.Dispensers;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext : DravoNia.Foundation.IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        /// <summary>
        /// Replaces the note's local contents with a downloaded copy and saves it under a suffixed
        /// title. When the course maps the note to another remote note id, that other note is
        /// downloaded and the local row keeps its RemoteId. Otherwise the note's own remote
        /// contents are downloaded and the row is detached by clearing RemoteId. Both paths return
        /// a freshly read view.
        /// </summary>
        public async Task<LocalCourseNoteView> CopyIncompatibleNoteFileAsync(Guid noteId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // This view is read before any edit, so it is stale once EditNoteAsync runs. That is
            // why each branch reads the note again before returning.
            var localNote = await _localCache.FindNoteAsync(noteId, cancellationToken);
            // Wraps RemoteNote in an optional value that is empty when there is no remote note, so
            // the SelectMany below produces nothing for a purely local note.
            var remoteNote = localNote.RemoteNote.XToSomeIfNotNull();
            // A course with no mapped note id yields Nothing for AnotherRemoteNoteId even though
            // anotherRemoteNote has a value. The check below also requires that id to have a
            // value before reading it.
            var anotherRemoteNote = remoteNote.SelectMany(s => _signedInUser.GetIncompatibleNoteIdOrRemoteOnly(s.RemoteCourseId), (s, anotherIdOrRemoteOnly) => new
                                                        {
                                                            AnotherRemoteNoteId = anotherIdOrRemoteOnly.Match(id => new OptionalValue<long>(id), (
                                                                                                                                                     ) => OptionalValue<long>.Nothing),
                                                            s.Note.CreatedById
                                                        });
            // Any other case falls to the else branch, including a note with no remote note at
            // all. That branch then depends on localNote.RemoteId having a value.
            if (anotherRemoteNote.HasValue && anotherRemoteNote.Value.AnotherRemoteNoteId.HasValue) {

                // Contents come from the mapped note, not from this note's own remote id, and the
                // download reports its progress through downloadProgress.
                var contents = await _signedInUser.DownloadNoteContentsAsync(anotherRemoteNote.Value.AnotherRemoteNoteId.Value, cancellationToken, downloadProgress);
                var visitor = new LocalCacheVisitor(visitorOptions);
                // 別名保存
                {
                    // The visitor derives the new title from the downloaded title by changing its
                    // suffix. The original local title is not used.
                    var title = await visitor.ChangeNoteSuffixAsync(contents.Note.Title, cancellationToken);
                    // The row update and the three rebuilds of derived rows run in a single
                    // EditNoteAsync callback on one connection. That way the derived rows are
                    // computed in the same unit of work as the title and contents change.
                    await _localCache.EditNoteAsync(noteId, async (connection, transaction, cancellationToken2) => {
                        await connection.UpdateAsync(localNote.Note with {
                            Title = title, Contents = contents.Note.Contents, Body = contents.Note.Body
                        });
                        await localNote.UpdateCoursesTransitionByEditingAsync(connection, cancellationToken2);
                        await localNote.UpdateCoursesUtilizationByEditingAsync(connection, cancellationToken2);
                        await localNote.UpdateSearchResultByEditingAsync(connection, cancellationToken2);
                    });
                }
                // Attachment evaluation runs only after the edit has been committed, because it
                // works from the stored note id rather than from the in-memory view.
                await EvaluateDocumentAttachmentToLocalDocumentAsync(noteId, cancellationToken);
                // Reading the note again picks up the new title, contents and any attachment
                // changes that the captured localNote does not show.
                var newNote = await _localCache.FindNoteAsync(noteId, cancellationToken);
                return newNote;
            }
            else {
                // The null-forgiving operator does not guard the value: if RemoteId were null,
                // reading .Value on the nullable long would throw InvalidOperationException before
                // any download starts.
                var contents = await _signedInUser.DownloadNoteContentsAsync(localNote.RemoteId!.Value, cancellationToken, downloadProgress);
                var visitor = new LocalCacheVisitor(visitorOptions);
                // 別名保存
                {
                    var title = await visitor.ChangeNoteSuffixAsync(contents.Note.Title, cancellationToken);
                    await _localCache.EditNoteAsync(noteId, async (connection, transaction, cancellationToken2) => {
                        // The note's transition, utilization and search rows are removed first, so
                        // the rebuild after the update starts from nothing and cannot keep entries
                        // computed for the remote-linked note.
                        await _localCache.RemoveCoursesTransitionOnlyOfIdAsync(connection, new []{noteId});
                        await _localCache.RemoveCoursesUtilizationOnlyOfIdAsync(connection, new []{noteId});
                        await _localCache.RemoveSearchResultsOnlyOfIdAsync(connection, new []{noteId});
                        // RemoteId = null detaches the local note from its remote copy. After
                        // this, the note is a purely local copy with the downloaded contents.
                        await connection.UpdateAsync(localNote.Note with {
                            Title = title, RemoteId = null, Contents = contents.Note.Contents, Body = contents.Note.Body
                        });
                        await localNote.UpdateCoursesTransitionByEditingAsync(connection, cancellationToken2);
                        await localNote.UpdateCoursesUtilizationByEditingAsync(connection, cancellationToken2);
                        await localNote.UpdateSearchResultByEditingAsync(connection, cancellationToken2);
                    });
                }
                await EvaluateDocumentAttachmentToLocalDocumentAsync(noteId, cancellationToken);
                var newNote = await _localCache.FindNoteAsync(noteId, cancellationToken);
                return newNote;
            }
        }

        /// <summary>
        /// Creates an empty local note in a course for the personal user, tags it with the user's
        /// suffix, announces it and returns its new id.
        /// </summary>
        public async Task<Guid> CreateNoteAsync(Guid courseId, string? title, CancellationToken cancellationToken)
        {
            var user = _signedInUser.PersonalUser;
            var course = await _localCache.FindCourseAsync(courseId, cancellationToken);
            var suffix = await _signedInUser.GetSuffixAsync(cancellationToken);
            var contents = new QuataTixContents();
            // A blank or whitespace-only title becomes null; any other title passes through. For
            // example, "   " gives null and "Lab 1" stays "Lab 1".
            var adjustedTitle = title.FunctionIfNotNull(string.IsNullOrWhiteSpace, _ => (string?)null, _ => title);
            var noteId = await _localCache.CreateNoteAsync(adjustedTitle, user, course, contents, suffix, cancellationToken);
            // The note is read back from the cache after creation, so listeners receive the stored
            // row rather than the inputs.
            await _publishedFacilities.NotifyNoteEditedAsync(_signedInUser.PersonalUser, course, await _localCache.FindNoteAsync(noteId, cancellationToken), cancellationToken);
            return noteId;
        }

        /// <summary>
        /// Returns null when the note is not in an unopened version conflict, and also after
        /// removing a conflicted note. A non-null view comes back only when the state changed
        /// between the two reads.
        /// </summary>
        public async Task<LocalNoteView?> ResolveNoteVersionConflictAsync(Guid noteId, CancellationToken cancellationToken)
        {
            var note = await _localCache.FindNoteAsync(noteId, cancellationToken);
            // Only conflicted notes that are not open are handled. An open note is left alone and
            // the result is null.
            if (note is {VersionConflict: true, IsOpened: false}) {
                // The note is read a second time and the condition is checked again, so a conflict
                // cleared or a note opened in the meantime is reported back instead of deleted.
                note = await _localCache.FindNoteAsync(noteId, cancellationToken);
                if (note is not {VersionConflict: true, IsOpened: false}) {
                    return note;
                }

                // The row is deleted and the note's derived course and search rows are recomputed
                // in the same edit, so those tables do not keep entries for the removed note.
                await _localCache.EditNoteAsync(noteId, async (connection, transaction, cancellationToken2) => {
                    await connection.DeleteAsync(note.Note with {
                        RemoteId = null, VersionConflict = false
                    });
                    await note.UpdateCoursesTransitionByEditingAsync(connection, cancellationToken2);
                    await note.UpdateCoursesUtilizationByEditingAsync(connection, cancellationToken2);
                    await note.UpdateSearchResultByEditingAsync(connection, cancellationToken2);
                });
                return null;
            }
            else {
                return null;
            }
        }

        /// <summary>
        /// Copies notes into a course through the cache. The callback runs once for each created
        /// note, on the cache's connection.
        /// </summary>
        public async Task CopyNotesAsync(IEnumerable<Guid> noteIds, Guid courseId, string suffix, CancellationToken cancellationToken, IProgress<double>? progress)
        {
            await _localCache.CopyNotesAsync(noteIds, courseId, async (connection, newNoteId, contents, noteOptions, cancellationToken2) => {
                // The new row is looked up by id on the same connection. If the row is missing,
                // that note is skipped without error.
                var note = await connection.Table<LocalNote>().Where(record => record.Id == newNoteId).FirstOrDefaultAsync();
                if (note is null) {
                    return;
                }

                // Attachments are evaluated inside the copy on the shared connection and
                // cancellation token, not in a separate unit of work.
                await EvaluateDocumentAttachmentToLocalDocumentAsync(connection, note, cancellationToken2);

                // Only overridden cards with a non-null TransitionTag raise a notification. Other
                // cards in the copied body are ignored.
                foreach (var overriddenCard in (from record in contents.Body.AsEnumerable()
                                                where record is Models.Cards.IOverriddenCard
                                               select (Models.Cards.IOverriddenCard) record).Where(overriddenCard => overriddenCard.TransitionTag != null)) {

                    // データを更新するのみにするので、念の為通知しておく。
                    _publishedFacilities.OnTransitionCardChanged(newNoteId, 0, overriddenCard.Id, overriddenCard.Contents);
                }
            }, cancellationToken, progress);
        }

        #region Document - private

        /// <summary>
        /// Creates a row tied to remoteId, downloads its file if needed and returns the row
        /// re-read by GetAsync, so changes written during EnsureLocalDocumentAsync appear in the
        /// returned value.
        /// </summary>
        private async Task<Models.Documents.Document> PrepareLocalDocumentAsync(SQLiteConnection connection, long remoteId, string extension, int frameCount)
        {
            // The row has to exist first so that EnsureLocalDocumentAsync has an Id and a RemoteId
            // to download against.
            var localDocument = await CreateLocalDocumentToAssignRemoteIdAsync(connection, remoteId, extension, frameCount);

            await EnsureLocalDocumentAsync(connection, localDocument);

            return await connection.GetAsync<Models.Documents.Document>(localDocument.Id);
        }

        /// <summary>
        /// Downloads the document file unless a cached file already exists for the document's
        /// current generation. When the file's frame count differs from the row, the row's
        /// FrameCount is corrected.
        /// </summary>
        private async Task EnsureLocalDocumentAsync(SQLiteConnection connection, Models.Documents.Document document)
        {
            var folder = await EnsureDocumentFolderAsync();
            var fileCache = document.FindCurrentFile(folder);
            // A cached file with a matching generation ends the method with no network call. A
            // file from another generation is overwritten in place.
            if (fileCache is null || fileCache.Generation != document.Generation) {
                // The stale file object is reused when there is one, so only a missing file needs
                // to be created and renamed.
                var file = fileCache?.File;
                if (file is null) {
                    file = await document.CreateFileAsync(folder);
                    // The new file is named by generation with the document's own extension, so
                    // later lookups rely on that name.
                    await file.RenameAsync(new StlStringBuilder().Append(document.Generation).Append(document.DravoNiaDocumentExtension).ToString(), NameCollisionOption.ReplaceExisting);
                }

                // Requires document.RemoteId to have a value. The callback receives the response
                // stream together with its headers.
                await _remoteDatabase.GetDocumentAsync(document.RemoteId!.Value, async (stream, contentLength, responseHeaders) => {
                    // The generation in the response header is compared only through Debug.Assert,
                    // so release builds do not check it.
                    if (TryGetDocumentGenerationFromContentDisposition(responseHeaders, out var generation)) {
                        Debug.Assert(generation == document.Generation);
                    }

                    await connection.UpdateAsync(document with {
                        IsCached = true
                    });

                    // The old contents are cleared before writing, so a shorter download cannot
                    // leave trailing bytes from the earlier file.
                    await file.DeleteContentAsync();
                    using var cacheStream = await file.OpenStreamForWriteAsync();
                    await stream.CopyToAsync(cacheStream);
                    await cacheStream.FlushAsync();
                });

                // The frame count is read from the file just written, and the row is updated only
                // when it differs from the stored value.
                var frameCount = await file.GetFrameCountAsync();
                if (frameCount != document.FrameCount) {
                    // This update starts from the document passed in, not from the row already
                    // saved with IsCached = true, so IsCached is set again here as well.
                    await connection.UpdateAsync(document with {
                        IsCached = true, FrameCount = frameCount
                    });
                }
            }
        }

        /// <summary>
        /// Fetches one frame's thumbnail at the given size for the document's current generation
        /// and writes it to a file named "{Generation}_{generation}{ext}". For example, generation
        /// 5, thumbnail generation 7 and ".png" give "5_7.png".
        /// </summary>
        private async Task EnsureLocalDocumentThumbnailAsync(SQLiteConnection connection, Models.Documents.Document document, ThumbnailSize size, uint frameIndex, string newExtension, long generation)
        {
            var folder = await document.EnsureThumbnailFolderAsync(await EnsureDocumentFolderAsync());
            // Item1 of the cache tuple is the existing thumbnail file, or null when none is cached
            // for this size and frame.
            var thumbnail = (await document.TryGetThumbnailFileCacheAsync(folder, size, frameIndex))?.Item1;
            if (thumbnail is null) {
                thumbnail = await document.CreateThumbnailFileAsync(folder, size, frameIndex);
                // The rename uses ReplaceExisting, so an older file with the same name is replaced
                // rather than causing a collision error.
                await thumbnail.RenameAsync(new StlStringBuilder().Append(document.Generation).Append('_').Append(generation).Append(newExtension).ToString(), NameCollisionOption.ReplaceExisting);
            }

            {
                // The image is downloaded even when a cached file was found, so this method always
                // refreshes the thumbnail contents.
                await _remoteDatabase.GetDocumentImageAsync(document.RemoteId!.Value, frameIndex, size.ToSizeString(), async (stream, contentLength, responseHeaders) => {
                    // Only SmallIcon responses are checked against the expected generation, and
                    // only in debug builds.
                    if (size == ThumbnailSize.SmallIcon && TryGetDocumentGenerationFromContentDisposition(responseHeaders, out var generation1)) {
                        Debug.Assert(generation1 == generation);
                    }

                    // The document row is marked cached before the image bytes are copied.
                    await connection.UpdateAsync(document with {
                        IsCached = true
                    });

                    await thumbnail.DeleteContentAsync();
                    using var cacheStream = await thumbnail.OpenStreamForWriteAsync();
                    await stream.CopyToAsync(cacheStream);
                    await cacheStream.FlushAsync();
                });
            }
        }

        /// <summary>
        /// Same flow as the plain thumbnail, but the file is keyed by snapshotId. For example,
        /// generation 5, snapshot 12 and ".png" give "5_12.png".
        /// </summary>
        private async Task EnsureLocalDocumentSnapshotThumbnailAsync(SQLiteConnection connection, Models.Documents.Document document, ThumbnailSize size, uint frameIndex, string newExtension, long snapshotId)
        {
            var folder = await document.EnsureThumbnailFolderAsync(await EnsureDocumentFolderAsync());
            var thumbnail = (await document.TryGetSnapshotThumbnailFileCacheAsync(folder, snapshotId, size, frameIndex))?.Item1;
            if (thumbnail is null) {
                thumbnail = await document.CreateSnapshotThumbnailFileAsync(folder, snapshotId, size, frameIndex);
                await thumbnail.RenameAsync(new StlStringBuilder().Append(document.Generation).Append('_').Append(snapshotId).Append(newExtension).ToString(), NameCollisionOption.ReplaceExisting);
            }

            {
                // ドキュメントはあくまで同じものを使用して、画像データの方を特定のスナップショット用に取得するようにAPIを拡張して使用
                await _remoteDatabase.GetDocumentImageAsync(document.RemoteId!.Value, frameIndex, size.ToSizeString(), async (stream, contentLength, responseHeaders) => {
                    if (size == ThumbnailSize.SmallIcon && TryGetDocumentGenerationFromContentDisposition(responseHeaders, out var generation1)) {
                        Debug.Assert(generation1 == snapshotId);//複数のスナップショットを処理中
                    }

                    // Only the file is written here: the document row is not updated and the
                    // existing content is not cleared first.
                    using var cacheStream = await thumbnail.OpenStreamForWriteAsync();
                    await stream.CopyToAsync(cacheStream);
                    await cacheStream.FlushAsync();
                });
            }
        }

        /// <summary>
        /// Annotation variant of the thumbnail fetch. The file name carries "_annotation_", for
        /// example "5_annotation_7.png", and notExist is passed through to the remote request.
        /// </summary>
        private async Task EnsureLocalDocumentAnnotationThumbnailAsync(SQLiteConnection connection, Models.Documents.Document document, ThumbnailSize size, uint frameIndex, string newExtension, long generation, bool notExist)
        {
            var folder = await document.EnsureThumbnailFolderAsync(await EnsureDocumentFolderAsync());
            // The "_annotation_" marker keeps annotation thumbnails apart from plain thumbnails of
            // the same size and frame.
            var thumbnail = (await document.TryGetThumbnailFileCacheAsync(folder, size, frameIndex, "_annotation_"))?.Item1;
            if (thumbnail is null) {
                thumbnail = await document.CreateThumbnailFileAsync(folder, size, frameIndex, "_annotation_");
                await thumbnail.RenameAsync(new StlStringBuilder().Append(document.Generation).Append("_annotation_").Append(generation).Append(newExtension).ToString(), NameCollisionOption.ReplaceExisting);
            }

            {
                await _remoteDatabase.GetDocumentAnnotationImageAsync(document.RemoteId!.Value, frameIndex, size.ToSizeString(), notExist, async (stream, contentLength, responseHeaders) => {
                    if (size == ThumbnailSize.SmallIcon && TryGetDocumentGenerationFromContentDisposition(responseHeaders, out var generation1)) {
                        // When notExist is true, the debug check accepts any generation in the
                        // header.
                        Debug.Assert(generation1 == generation || notExist);
                    }

                    await connection.UpdateAsync(document with {
                        IsCached = true
                    });

                    await thumbnail.DeleteContentAsync();
                    using var cacheStream = await thumbnail.OpenStreamForWriteAsync();
                    await stream.CopyToAsync(cacheStream);
                    await cacheStream.FlushAsync();
                });
            }
        }

        /// <summary>
        /// Snapshot annotation variant: the file is keyed by snapshotId with the "_annotation_"
        /// marker, and the image comes from TryGetSnapshotDocumentAnnotationImageAsync.
        /// </summary>
        private async Task EnsureLocalDocumentSnapshotAnnotationThumbnailAsync(SQLiteConnection connection, Models.Documents.Document document, ThumbnailSize size, uint frameIndex, string newExtension, long snapshotId, bool notExist)
        {
            var folder = await document.EnsureThumbnailFolderAsync(await EnsureDocumentFolderAsync());
            var thumbnail = (await document.TryGetSnapshotThumbnailFileCacheAsync(folder, snapshotId, size, frameIndex, "_annotation_"))?.Item1;
            if (thumbnail is null) {
                thumbnail = await document.CreateSnapshotThumbnailFileAsync(folder, snapshotId, size, frameIndex, "_annotation_");
                await thumbnail.RenameAsync(new StlStringBuilder().Append(document.Generation).Append("_annotation_").Append(snapshotId).Append(newExtension).ToString(), NameCollisionOption.ReplaceExisting);
            }

            {
                // ドキュメントはあくまで同じものを使用して、画像データの方を特定のスナップショット用に取得するようにAPIを拡張して使用
                await _remoteDatabase.TryGetSnapshotDocumentAnnotationImageAsync(document.RemoteId!.Value, frameIndex, size.ToSizeString(), notExist, async (stream, contentLength, responseHeaders) => {
                    if (size == ThumbnailSize.SmallIcon && TryGetDocumentGenerationFromContentDisposition(responseHeaders, out var generation1)) {
                        Debug.Assert(generation1 == snapshotId);//複数のスナップショットを処理中
                    }

                    // As with snapshot thumbnails, the row is left unchanged and the file is
                    // written without clearing it first.
                    using var cacheStream = await thumbnail.OpenStreamForWriteAsync();
                    await stream.CopyToAsync(cacheStream);
                    await cacheStream.FlushAsync();
                });
            }
        }

        /// <summary>
        /// Reads a generation from the Content-Disposition file name, which is taken as
        /// "{version}_{generation}". On every failure path it returns false, and generation is 0.
        /// </summary>
        private static bool TryGetDocumentGenerationFromContentDisposition(IReadOnlyDictionary<string, string> responseHeaders, out long generation)
        {
            if (responseHeaders.TryGetValue("Content-Disposition", out var contentDisposition) == false) {
                generation = 0;
                return false;
            }

            if (HttpContentDispositionHeaderValue.TryParse(contentDisposition, out var parsedContentDisposition) == false) {
                generation = 0;
                return false;
            }

            // Only the part of the file name before the extension is split on underscores. For
            // example, "5_42.pdf" gives ["5", "42"].
            var headerItems = System.IO.Path.GetFileNameWithoutExtension(parsedContentDisposition.FileName).Split('_');
            if (headerItems.Length < 2) {
                generation = 0;
                return false;
            }

            // Numbers are parsed with the invariant culture, so the result does not depend on the
            // device's regional settings.
            if (long.TryParse(headerItems[0], System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out var version) == false) {
                generation = 0;
                return false;
            }

            // Names whose first part is below 3 are rejected. For example, "2_42" returns false,
            // while "5_42" goes on and yields generation 42.
            if (version < 3) {
                generation = 0;
                return false;
            }

            // If the second part is not an integer, TryParse leaves generation at 0 and false is
            // returned.
            if (long.TryParse(headerItems[1], System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out generation) == false) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds a clip from the given cards, tagged with the personal user.
        /// </summary>
        private CardClip CreateDocumentData(IEnumerable<ICard> cards)
        {
            var clip = CardClip.From(cards, _signedInUser.PersonalUser.ToTag());
            return clip;
        }

        /// <summary>
        /// Serializes the clip into a new temporary document file and returns that file to the
        /// caller.
        /// </summary>
        private async Task<DravoNia.Foundation.TemporaryFile> CreateTemporaryDocumentFileAsync(CardClip clip, CancellationToken cancellationToken)
        {
            // The "ODOC" argument is passed unchanged to the temporary file factory.
            var documentFile = await _userTemporaryDocumentFileFactory.CreateTemporaryDocumentFileAsync("ODOC", cancellationToken);
            var writeBuffer = clip.Serialize();

            // A temporary file without a StorageFile is written through its write stream;
            // otherwise the bytes are written to the StorageFile directly.
            if (documentFile.File is null) {
                using (var documentFileStream = (await documentFile.OpenWriteAsync()).AsStream()) {
                    await documentFileStream.WriteAsync(writeBuffer);
                }
            }
            else {
                await StorageFileExtension.WriteBytesAsync(documentFile.File, writeBuffer);
            }

            return documentFile;
        }

        /// <summary>
        /// Deserializes a clip from a file. A StorageFile uses the file-based overload, and any
        /// other IStorageFile is read through a stream.
        /// </summary>
        private async Task<CardClip> DeserializeDocumentBodyAsync(IStorageFile documentFile, CancellationToken cancellationToken)
        {
            if (documentFile is StorageFile storageFile) {
                return await new CardClip().DeserializeAsync(storageFile);
            }
            else {
                using var fileStream = await documentFile.OpenStreamForReadAsync();
                return await new CardClip().DeserializeAsync(fileStream);
            }
        }

        /// <summary>
        /// 比較的大きいファイルなので、リモートとのパスが特殊な場合でも、そのアイテムをコピーして別名で登録し、アイテムを更新する方法では処理せずに、
        /// そのままファイルを直接格納する。その前に引数で受け取ったリモートドキュメントのファイル名で格納されていたファイルがあったら削除し、
        /// 更新された事を通知する
        /// </summary>
        private async Task StoreDocumentFileAsync(long documentId, string documentlExtension, int frameCount, IStorageFile file, CancellationToken cancellationToken)
        {
            // The document is stored before NotifyDocumentChangedAsync runs, so listeners see the
            // new file when notified.
            var document = await _localCache.EnsureCurrentDocumentAsync(documentId, file, documentlExtension, frameCount, cancellationToken);
            await _publishedFacilities.NotifyDocumentChangedAsync(documentId);
        }

        /// <summary>
        /// Downloads the document if needed, then loads the file that matches its current
        /// generation and extension.
        /// </summary>
        private async Task<CardClip> GetDocumentBodyAsync(Models.Documents.Document document, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred>? downloadProgress)
        {
            // EnsureDocumentAsync has to finish first, because the lookup below expects the file
            // for this generation to be present.
            await EnsureDocumentAsync(document.Id, cancellationToken, downloadProgress);
            var cachePath = await document.LocalFileIsCachedAsync(_documentFolderList, cancellationToken);
            Debug.Assert(cachePath.is_exist);
            // The file is located by generation and extension across all folders in
            // _documentFolderList, not by a stored path.
            var file = await DocumentExtensions.GetCurrentFileAsync(_documentFolderList, document.Generation, document.DravoNiaDocumentExtension.Extension, cancellationToken);
            if (file is not null) {
                return await DeserializeDocumentBodyAsync(file, cancellationToken);
            }

            {
                // If the file is missing, debug builds stop here; release builds log the ids and
                // the cache path and return an empty CardClip instead of throwing.
                Debug.Fail("ファイルを見失った。");
                Debug.Write($"ファイルを見失った。 id: {document.Id}, remoteId: {document.RemoteId}, generation: {document.Generation}, path: {cachePath.path}");
                return new CardClip();
            }
        }

        /// <summary>
        /// Makes sure the folder settings are in place, loads the body, then tags every page with
        /// the local document id, the author and the attachment.
        /// </summary>
        public async Task<CardClip> GetDocumentDataAsync(Models.Documents.Document document, long authorId, DocumentAttachment attachment, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred>? downloadProgress)
        {
            await _localCache.EnsureFolderSettingsAsync(this, cancellationToken);
            var documentData = await GetDocumentBodyAsync(document, cancellationToken, downloadProgress);
            SetDocumentTag(document.Id, authorId, attachment, documentData);
            return documentData;
        }

        /// <summary>
        /// Resolves the current document by remote id before loading its body, and reports failures
        /// with both ids in the message.
        /// </summary>
        private async Task<CardClip> GetDocumentBodyAsync(long documentRemoteId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred>? downloadProgress)
        {
            var document = await _localCache.FindCurrentDocumentByRemoteIdAsync(documentRemoteId, cancellationToken);
            // A document without a RemoteId is treated as not found, and an
            // InvalidOperationException is thrown.
            if (document.RemoteId is null) {
                throw new InvalidOperationException($"対象になるドキュメントを見付けられなかった。 documentId:{document.Id}, documentRemoteId:{documentRemoteId}.");
            }

            try {
                return await GetDocumentBodyAsync(document, cancellationToken, downloadProgress);
            }
            catch (Exception error) {
                // Any failure from loading the body is wrapped in an AggregateException that
                // carries the ids, with the original exception as its inner exception.
                throw new AggregateException($"対象になるドキュメントの格納ファイルを見付けられなかった。 documentId:{document.Id}, documentRemoteId:{documentRemoteId}.", error);
            }
        }

        /// <summary>
        /// Stamps each card in the chain with its zero-based page index. Without attachment
        /// support, the attachment is forced to Nothing.
        /// </summary>
        private void SetDocumentTag(long documentId, long authorId, DocumentAttachment attachment, CardClip documentData)
        {
            if (_signedInUser.GetCapabilities().IsDocumentAttachmentSupported == false) {
                attachment = DocumentAttachment.Nothing;
            }

            // The casts to object make this a reference null check that skips any overloaded ==
            // operator. Only the first card with no Prev starts the walk.
            var firstCard = documentData.Where(entry => (object) entry.Prev == null).ToList().FirstOrDefault();
            if (firstCard is not null) {
                var pageIndex = 0;
                // Pages are numbered in chain order. For example, three linked cards get indexes
                // 0, 1 and 2.
                foreach (var card in NodeExtension.EnumerateUntilEndOfSeries(firstCard)) {
                    card.DocumentPageTag = new DocumentPageTag(documentId, pageIndex, authorId, attachment);
                    pageIndex++;
                }
            }
        }

        /// <summary>
        /// Same as the Document overload but keyed by remote id, and the remote id is also the id
        /// written into each page tag.
        /// </summary>
        public async Task<CardClip> GetDocumentDataAsync(long documentRemoteId, long authorId, DocumentAttachment attachment, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred>? downloadProgress)
        {
            await _localCache.EnsureFolderSettingsAsync(this, cancellationToken);
            var documentData = await GetDocumentBodyAsync(documentRemoteId, cancellationToken, downloadProgress);
            SetDocumentTag(documentRemoteId, authorId, attachment, documentData);
            return documentData;
        }

        /// <summary>
        /// Submitted documents are loaded through the signed-in user, not the local cache, and
        /// tagged with the submitter's id and attachment.
        /// </summary>
        public async Task<CardClip> GetDocumentDataAsync(SubmittedDocumentInfo document, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred>? downloadProgress)
        {
            var documentData = await _signedInUser.GetDocumentBodyAsync(document.Id, cancellationToken, downloadProgress);
            SetDocumentTag(document.Id, document.UserId, document.Attachment, documentData);
            return documentData;
        }

        /// <summary>
        /// Returns the card for one page of a document, or throws KeyNotFoundException when no card
        /// in the group has a matching page tag.
        /// </summary>
        private async Task<ICard> GetDocumentPageAsync(long documentId, int page, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred>? downloadProgress)
        {
            var documentData = await GetDocumentBodyAsync(documentId, cancellationToken, downloadProgress);
            // A card matches only when its tag is a DocumentPageTag with both the same document id
            // and the same slide index.
            var candidate = documentData.EnumerateUntilEndOfGroup().FirstOrDefault(card => card.Tag is CardTag.DocumentPageTag tag && tag.DocumentId == documentId && tag.SlideIndex == page);
            if (candidate is not null) {
                return candidate;
            }

            throw new KeyNotFoundException();
        }

        /// <summary>
        /// Returns the cached thumbnail file paired with its generation, or null when nothing is
        /// cached. The folder comes from the cache's user folder.
        /// </summary>
        private async Task<Tuple<StorageFile, long>?> TryGetDocumentThumbnailFileCacheAsync(QuataTix.Logic.Models.Documents.Document document, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
        {
            var documentFolder = await _localCache.EnsureUserFolderAsync(cancellationToken);
            var folder = await document.EnsureThumbnailFolderAsync(documentFolder);
            return await document.TryGetThumbnailFileCacheAsync(folder, size, frameIndex);
        }

        /// <summary>
        /// For immutable documents, an already cached thumbnail is returned without checking its
        /// generation; otherwise it is downloaded and read back.
        /// </summary>
        private async Task<StorageFile> GetImmutableDocumentThumbnailFileAsync(QuataTix.Logic.Models.Documents.Document document, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred>? downloadProgress)
        {
            // The cached thumbnail is reused only when the document file itself is cached locally.
            var cachePath = await document.LocalFileIsCachedAsync(_documentFolderList, cancellationToken);
            if (cachePath.is_exist) {
                var fileCache = await _localCache.TryGetDocumentThumbnailFileCacheAsync(document, size, frameIndex, cancellationToken);
                if (fileCache is not null) {
                    // 情報が足りないが、変えてほしくないから、とりあえず、すでにローカルにあるものを返す。
                    return fileCache.Item1;
                }
            }

            // After the download, the thumbnail is looked up again; if it is still missing, an
            // exception is thrown rather than returning null.
            await _localCache.EnsureLocalDocumentThumbnailAsync(document, size, frameIndex, cancellationToken, downloadProgress);
            {
                var fileCache = await _localCache.TryGetDocumentThumbnailFileCacheAsync(document, size, frameIndex, cancellationToken);
                if (fileCache is null) {
                    throw new InvalidOperationException("格納したはずのサムネイルを見付けられなかった。");
                }

                return fileCache.Item1;
            }
        }

        /// <summary>
        /// Gives the generation recorded with the cached thumbnail, or null when there is no cached
        /// file.
        /// </summary>
        private async Task<long?> TryGetDocumentThumbnailGenerationAsync(long documentId, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
        {
            var cacheFile = await TryGetDocumentThumbnailFileCacheAsync(await _localCache.FindDocumentAsync(documentId, cancellationToken), size, frameIndex, cancellationToken);
            return cacheFile?.Item2;
        }

        /// <summary>
        /// Returns a thumbnail file. Immutable documents keep any cached image, while mutable ones
        /// are refreshed whenever the cached generation differs from document.Generation.
        /// </summary>
        public async Task<StorageFile> GetDocumentThumbnailFileAsync(Models.Documents.Document document, ThumbnailSize size, uint frameIndex, bool isImmutable, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred>? downloadProgress)
        {
            await _localCache.EnsureFolderSettingsAsync(this, cancellationToken);
            // The immutable path skips UpdateDocumentThumbnailAsync and all generation checks.
            if (isImmutable) {
                return await GetImmutableDocumentThumbnailFileAsync(document, size, frameIndex, cancellationToken, downloadProgress);
            }
            else {
                // The update runs before the generation check, so the comparison sees the cache
                // state after any refresh it makes.
                await UpdateDocumentThumbnailAsync(document.Id, (int) frameIndex, cancellationToken, downloadProgress);
                var outdatedGeneration = await TryGetDocumentThumbnailGenerationAsync(document.Id, size, frameIndex, cancellationToken);
                // A missing cache gives null, which never equals the document generation and so
                // leads to the clearing branch. For example, cached generation 4 against
                // generation 5 clears every file except those for generation 5.
                if (outdatedGeneration == document.Generation) {
                    var fileCache = await TryGetDocumentThumbnailFileCacheAsync(document, size, frameIndex, cancellationToken);
                    if (fileCache is not null) {
                        return fileCache.Item1;
                    }
                }
                else {
                    // クリアしたのは、アウトデートしたデータの掃除を含んでいる。
                    await _localCache.ClearAllDocumentThumbnailFilesExceptCurrentGenerationAsync(document.RemoteId ?? 0, document.Generation, cancellationToken);
                }

                // Reached when the generation was outdated or the matching file was missing. The
                // thumbnail is downloaded and then read back, and an exception is thrown if it
                // cannot be found.
                await _localCache.EnsureLocalDocumentThumbnailAsync(document, size, frameIndex, cancellationToken, downloadProgress);
                {
                    var fileCache = await TryGetDocumentThumbnailFileCacheAsync(document, size, frameIndex, cancellationToken);
                    if (fileCache is null) {
                        throw new InvalidOperationException("格納したはずのサムネイルを見付けられなかった。");
                    }

                    return fileCache.Item1;
                }
            }
        }

        #endregion
    }
}
