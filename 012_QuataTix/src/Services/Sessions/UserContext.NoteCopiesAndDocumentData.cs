/*
 * Gives the user session its note-copy and document entry points, reads a generation number from a
 * download's Content-Disposition header, loads document bodies as card clips, and serves document
 * thumbnail files. Many members only forward to other members of UserContext, often with their
 * parameters in a different order. A document body is fetched by remote id through a lookup, a
 * synchronize when the lookup misses, and one more lookup. After that, SetDocumentTag stamps each
 * card in the clip's leading series with a page tag. Thumbnails are read from the cache first and
 * are downloaded only on a miss, one download at a time for each document, size and frame, and the
 * cache is then read again.
 */
using Bing.Maps;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.Series;
using DravoNiaDX;
using QuataTix.Models;
using QuataTix.Models.Cards;
using QuataTix.Models.Documents;
using QuataTix.Models.Local;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Local.Views;
using QuataTix.Models.Remote;
using QuataTix.Models.Submissions;
using QuataTix.Services.Sessions.Dispensers;
using SQLite;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Foundation.Collections;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.Web.Http;
using Windows.Web.Http.Headers;
using HttpStatusCode = Windows.Web.Http.HttpStatusCode;

namespace QuataTix.Services.Sessions
{
    partial class UserContext
    {
        /// <summary>
        ///     ノートバージョンの競合を解消します。
        /// </summary>
        /// <param name="noteId">
        ///     <see cref="Guid" />。ノートの ID。
        /// </param>
        /// <param name="cancellationToken">
        ///     <see cref="CancellationToken" />。キャンセル通知。
        /// </param>
        /// <returns>
        ///     <see cref="Task" />。
        /// </returns>
        public Task<LocalNoteView> ResolveNoteVersionConflictAsync(Guid noteId, CancellationToken cancellationToken) => DuplicateAsync(noteId, cancellationToken);

        /// <summary>
        /// Calls ToList on noteIds, so a lazy sequence is enumerated once here, and the forwarded
        /// call takes progress before the cancellation token, the reverse of this signature.
        /// </summary>
        public Task CopyNotesAsync(IEnumerable<Guid> noteIds, Guid courseId, string suffix, CancellationToken cancellationToken, IProgress<double> progress = null) => PublishCopiedNotesAsync(noteIds.ToList(), courseId, suffix, progress, cancellationToken);

        Task<Document> PrepareLocalDocumentAsync(SQLiteConnection connection, long remoteId, string extension, int frameCount) => GetOrRegisterDocumentAsync(connection, remoteId, extension, frameCount);

        /// <summary>
        /// Calls the PrepareLocalDocumentAsync overload that takes a Document, not the remote-id
        /// overload declared just above.
        /// </summary>
        Task EnsureLocalDocumentAsync(SQLiteConnection connection, Document document) => PrepareLocalDocumentAsync(connection, document);

        /// <summary>
        /// The forwarded call takes frameIndex before size, so the size and frameIndex arguments
        /// are swapped relative to this signature.
        /// </summary>
        Task EnsureLocalDocumentThumbnailAsync(SQLiteConnection connection, Document document, ThumbnailSize size, uint frameIndex, string newExtension, long generation) => SaveDocumentFrameThumbnailAsync(connection, document, frameIndex, size, newExtension, generation);

        /// <summary>
        /// Passes snapshotId second, so the forwarded order is document, snapshot, frame, size,
        /// extension.
        /// </summary>
        Task EnsureLocalDocumentSnapshotThumbnailAsync(SQLiteConnection connection, Document document, ThumbnailSize size, uint frameIndex, string newExtension, long snapshotId) => SaveDocumentSnapshotFrameThumbnailAsync(connection, document, snapshotId, frameIndex, size, newExtension);

        /// <summary>
        /// Both annotation variants call UpdateDocumentThumbnailAsync, and the overload chosen
        /// depends on argument position: here the long generation follows newExtension, while the
        /// snapshot variant passes its long snapshotId second.
        /// </summary>
        Task EnsureLocalDocumentAnnotationThumbnailAsync(SQLiteConnection connection, Document document, ThumbnailSize size, uint frameIndex, string newExtension, long generation, bool notExist) => UpdateDocumentThumbnailAsync(document, frameIndex, size, connection, newExtension, generation, notExist);

        Task EnsureLocalDocumentSnapshotAnnotationThumbnailAsync(SQLiteConnection connection, Document document, ThumbnailSize size, uint frameIndex, string newExtension, long snapshotId, bool notExist) => UpdateDocumentThumbnailAsync(document, snapshotId, frameIndex, size, connection, newExtension, notExist);

        /// <summary>
        /// A null result is what makes GetDocumentBodyAsync(long) call EnsureDocumentAsync and look
        /// the document up again.
        /// </summary>
        Task<Document> TryResolveDocumentAsync(long documentRemoteId, CancellationToken cancellationToken) => FindDocumentByRemoteIdAsync(documentRemoteId, cancellationToken);

        /// <summary>
        /// Reads the file name from the Content-Disposition header, drops its extension, splits it
        /// on underscores and takes the second segment as the generation. For example, "5_42.png"
        /// gives segments "5" and "42" and returns true with generation 42, while "2_42.png" or
        /// "abc.png" returns false with generation 0.
        /// </summary>
        static bool TryGetDocumentGenerationFromContentDisposition(IReadOnlyDictionary<String, String> responseHeaders, out Int64 generation)
        {
            String dispstr;
            if (!responseHeaders.TryGetValue("Content-Disposition", out dispstr))
            {
                generation = 0;
                return false;
            }
            HttpContentDispositionHeaderValue disp;
            if (!HttpContentDispositionHeaderValue.TryParse(dispstr, out disp))
            {
                generation = 0;
                return false;
            }
            // Any segments after the second are ignored, so "5_42_x" still gives generation 42.
            var portions = Path.GetFileNameWithoutExtension(disp.FileName).Split('_');
            if (portions.Length < 2)
            {
                generation = 0;
                return false;
            }
            Int64 v;
            if (!Int64.TryParse(portions[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out v))
            {
                generation = 0;
                return false;
            }
            // A first segment that parses but is below 3 is rejected like an unparsable one.
            if (v < 3)
            {
                generation = 0;
                return false;
            }
            // On failure TryParse sets generation to 0 itself, so no explicit assignment is needed
            // here.
            if (!Int64.TryParse(portions[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out generation))
            {
                return false;
            }

            return true;
        }

        CardClip CreateDocumentData(IEnumerable<ICard> cards)
        {
            // Reads _signedInUser.PersonalUser, so this needs a signed-in user, and the resulting
            // clip carries that user's tag.
            return CardClip.From(cards, _signedInUser.PersonalUser.ToTag());
        }

        Task<TemporaryFile> CreateTemporaryDocumentFileAsync(CardClip clip, CancellationToken cancellationToken) => RecreateClipToTempFromStorageFile(clip, cancellationToken);

        Task<CardClip> DeserializeDocumentBodyAsync(IStorageFile documentFile, CancellationToken cancellationToken) => ReadClipAsync(documentFile, cancellationToken);

        /// <summary>
        /// Like the other forwarders here, this passes progress before the cancellation token to
        /// the target.
        /// </summary>
        Task EnsureDocumentAsync(long documentId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress = null) => SynchronizeDocumentAsync(documentId, downloadProgress, cancellationToken);

        Task<CardClip> GetDocumentBodyAsync(Document document, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress = null) => DownloadDocumentByLocalIdAsync(document, downloadProgress, cancellationToken);

        /// <summary>
        /// Resolves the local document by remote id and, on a miss, synchronizes it and tries the
        /// lookup once more before reading the body.
        /// </summary>
        async Task<CardClip> GetDocumentBodyAsync(long documentRemoteId, CancellationToken cancellationToken,
                                                  IProgress<AmountOfDataTransferred> downloadProgress = null)
        {
            var document = await TryResolveDocumentAsync(documentRemoteId, cancellationToken);
            if (document == null)
            {
                // This synchronize step is what lets a document never stored locally be found by
                // the second lookup.
                await EnsureDocumentAsync(documentRemoteId, cancellationToken, downloadProgress);

                document = await TryResolveDocumentAsync(documentRemoteId, cancellationToken);
                if (document == null)
                {
                    // Still missing after synchronizing, so null is returned and no body is read.
                    return null;
                }
            }

            return await GetDocumentBodyAsync(document, cancellationToken, downloadProgress);
        }

        /// <summary>
        /// Gives each card in the first socketless series a DocumentPageTag with consecutive page
        /// numbers, and replaces the attachment with Nothing when the signed-in user's capabilities
        /// do not support document attachments.
        /// </summary>
        void SetDocumentTag(long documentId, long authorId, DocumentAttachment attachment, CardClip documentData)
        {
            if (!_signedInUser.GetCapabilities().IsDocumentAttachmentSupported)
            {
                attachment = DocumentAttachment.Nothing;
            }

            // Uses the first card whose Socket is null as the start of the series, and if no such
            // card exists, no card is tagged.
            var firstCard = documentData.Where(entry => entry.Socket == null).ToList().FirstOrDefault();

            if (firstCard != null)
            {
                var pageNumber = 0;

                // Pages count from zero along the series: a clip whose series holds three cards
                // tags them as pages 0, 1 and 2. Cards outside this series keep their existing
                // tags.
                foreach (var card in firstCard.EnumerateUntilEndOfSeries())
                {
                    card.DocumentPageTag = new DocumentPageTag(documentId, pageNumber, authorId, attachment);
                    pageNumber++;
                }
            }
        }

        /// <summary>
        ///     ドキュメントのデータを取得します。
        /// </summary>
        /// <param name="document">
        ///     <see cref="Document"/>、ドキュメント。<see cref="Command.Load"/> のパラメータとして取得したもの。
        /// </param>
        /// <param name="authorId">
        ///     <see cref="long"/>、著者ID。<see cref="Command.Load"/> のパラメータとして取得したもの。
        /// </param>
        /// <param name="attachment">
        ///     <see cref="DocumentAttachment"/>、ドキュメントへの付加要素。<see cref="Command.Load"/> のパラメータとして取得したもの。
        /// </param>
        /// <returns>
        ///     <see cref="CardClip"/>、ドキュメントのカード集合。
        /// </returns>
        public async Task<CardClip> GetDocumentDataAsync(Document document, long authorId, DocumentAttachment attachment, CancellationToken cancellationToken,
                                                          IProgress<AmountOfDataTransferred> downloadProgress = null)
        {
            var documentData = await GetDocumentBodyAsync(document, cancellationToken, downloadProgress);
            // The tag uses the document's RemoteId, not its LocalId, so tags match those made by
            // the remote-id overload below.
            SetDocumentTag(document.RemoteId, authorId, attachment, documentData);
            return documentData;
        }

        /// <summary>
        ///     ドキュメントのデータを取得します。
        /// </summary>
        /// <param name="documentRemoteId">
        ///     <see cref="long"/>、ドキュメントのリモートID。
        /// </param>
        /// <param name="authorId">
        ///     <see cref="long"/>、著者ID。
        /// </param>
        /// <param name="attachment">
        ///     <see cref="DocumentAttachment"/>、ドキュメントへの付加要素。
        /// </param>
        /// <returns>
        ///     <see cref="CardClip"/>、ドキュメントのカード集合。
        /// </returns>
        public async Task<CardClip> GetDocumentDataAsync(long documentRemoteId, long authorId, DocumentAttachment attachment,
                                                          CancellationToken cancellationToken,
                                                          IProgress<AmountOfDataTransferred> downloadProgress = null)
        {
            // The tag uses the remote id that was passed in, the same id used to resolve and fetch
            // the body.
            var documentData = await GetDocumentBodyAsync(documentRemoteId, cancellationToken, downloadProgress);
            SetDocumentTag(documentRemoteId, authorId, attachment, documentData);
            return documentData;
        }

        /// <summary>
        ///     ドキュメントのデータを取得します。
        /// </summary>
        /// <param name="document">
        ///     <see cref="SubmittedDocumentInfo"/>、提出済みドキュメント情報。
        /// </param>
        /// <returns>
        ///     <see cref="CardClip"/>、ドキュメントのカード集合。
        /// </returns>
        public async Task<CardClip> GetDocumentDataAsync(SubmittedDocumentInfo document, CancellationToken cancellationToken,
                                                          IProgress<AmountOfDataTransferred> downloadProgress = null)
        {
            // Unlike the other two overloads, this one sets no page tags and returns the body as
            // the SubmittedDocumentInfo overload of GetDocumentBodyAsync gives it.
            return await GetDocumentBodyAsync(document, cancellationToken, downloadProgress);
        }
        #region ViewerDataser

        /// <summary>
        /// Downloads one thumbnail frame of the document from the server into the thumbnail cache,
        /// holding its download slot as the submitted-document path does.
        /// </summary>
        private async Task DownloadDocumentThumbnailAsync(Document document, ThumbnailSize size, uint frameIndex, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            // The token is keyed by local id, size and frame, so concurrent requests for the same
            // thumbnail wait on the same semaphore, and the wait can be cancelled.
            using (var syncToken = _documentThumbnailDownloadSyncContext.GetToken(new ThumbnailKey(document.LocalId, size, frameIndex), downloadProgress))
            using (await ConcurrentRestrictor.WaitAsync(syncToken.Semaphore, cancellationToken))
            {
                // Runs the fuller DownloadDocumentThumbnailAsync overload with a newly created
                // temporary file and the held sync token, passing null and 0 for its fourth and
                // fifth arguments.
                await Awaitables.Using(() => _localDataRepository.CreateUserTemporaryFileAsync(String.Empty, cancellationToken))
                    .ProcessAsync(tempFile => DownloadDocumentThumbnailAsync(document, size, frameIndex, null, 0, tempFile, syncToken, cancellationToken));
            }
        }

        /// <summary>
        /// Cache lookup, then a download, then a second lookup. Exceptions here,
        /// FileNotFoundException included, reach the caller.
        /// </summary>
        async Task<StorageFile> GetImmutableDocumentThumbnailFileAsync(Document document, ThumbnailSize size, uint frameIndex,
                                                                       CancellationToken cancellationToken,
                                                                       IProgress<AmountOfDataTransferred> downloadProgress = null
        )
        {
            var cached = await TryGetDocumentThumbnailFileCacheAsync(document, size, frameIndex, cancellationToken);
            if (cached != null)
            {
                return cached.Item1;
            }

            // The downloaded file is not returned directly: the result comes from the cache lookup
            // that follows.
            await DownloadDocumentThumbnailAsync(document, size, frameIndex, downloadProgress, cancellationToken);

            cached = await TryGetDocumentThumbnailFileCacheAsync(document, size, frameIndex, cancellationToken);
            // Null when the download left no cache entry for this document, size and frame.
            return cached?.Item1;
        }

        /// <summary>
        /// Returns the cached or newly downloaded thumbnail file. The immutable path lets
        /// FileNotFoundException propagate, while the other path turns it into a null result.
        /// </summary>
        public async Task<StorageFile> GetDocumentThumbnailFileAsync(Document document, ThumbnailSize size, uint frameIndex,
                                                            Boolean isImmutable,
                                                            CancellationToken cancellationToken,
                                                            IProgress<AmountOfDataTransferred> downloadProgress = null
        )
        {
            if (isImmutable)
            {
                return await GetImmutableDocumentThumbnailFileAsync(document, size, frameIndex, cancellationToken, downloadProgress);
            }

            // Apart from its catch clause, this block takes the same steps as
            // GetImmutableDocumentThumbnailFileAsync.
            try
            {
                var cached = await TryGetDocumentThumbnailFileCacheAsync(document, size, frameIndex, cancellationToken);
                if (cached != null)
                {
                    return cached.Item1;
                }

                await DownloadDocumentThumbnailAsync(document, size, frameIndex, downloadProgress, cancellationToken);

                cached = await TryGetDocumentThumbnailFileCacheAsync(document, size, frameIndex, cancellationToken);
                return cached?.Item1;
            }
            catch (FileNotFoundException)
            {
                // 存在しない場合はサムネイルを生成しない。
            }

            // Reached only after a FileNotFoundException, so callers must handle null as well as a
            // file.
            return null;
        }

        /// <summary>
        /// Looks up the snapshot thumbnail in the cache first and downloads it only on a miss.
        /// </summary>
        public async Task<StorageFile> GetDocumentThumbnailSnapshotFileAsync(Document document, long snapshotId, ThumbnailSize size, uint frameIndex,
                                                                     CancellationToken cancellationToken,
                                                                     IProgress<AmountOfDataTransferred> downloadProgress = null)
        {
            var file =
                await TryGetDocumentThumbnailSnapshotFileCacheAsync(document, snapshotId, size, frameIndex,
                                                                    cancellationToken);
            // A cache hit returns at once, with no download and no progress reports.
            if (file != null)
            {
                return file;
            }

            // A miss downloads the snapshot thumbnail, which also records it in the cache.
            return await GetThumbnailStorageFileAsync(document, snapshotId, size, frameIndex, downloadProgress, cancellationToken);
        }
        #endregion
    }
}
