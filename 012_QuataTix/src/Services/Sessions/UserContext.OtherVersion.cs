using Bing.Maps;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.Series;
using DravoNiaDX;
using QuataTix.Models;
using QuataTix.Models.Cards;
using QuataTix.Models.Documents;
using QuataTix.Models.Local;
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
using DravoNia;
using DravoNia.Logging;
using QuataTix.Events.BackgroundTasks;
using QuataTix.Models.Cards.Gadgets;
using QuataTix.Models.Materials;
using QuataTix.Models.Publishes;
using QuataTix.Services.Remote;
using System.Collections.Concurrent;
using Windows.UI.Popups;
using QuataTix.Services.Local;
using System.Runtime.CompilerServices;
using System.ComponentModel.DataAnnotations;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Local.Entities;
using IAsyncDisposable = DravoNia.Foundation.IAsyncDisposable;
using System.Runtime.InteropServices;
using QuataTix.Models.Assets;
using QuataTix.Services.Sessions;
using System.Diagnostics.CodeAnalysis;
using Unity;
using Windows.Storage.FileProperties;
using DravoNiaPdf;
using Windows.ApplicationModel.Core;
using Windows.Data.Xml.Dom;
using Windows.Foundation;
using Windows.Graphics.Display;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.Data.Pdf;
using QuataTix.Models.Thumbnails;
using QuataTix.Repositories;
using Models = QuataTix.Models.Local.Entities;

namespace QuataTix.Services.Sessions
{
    partial class UserContext
    {

        /// <summary>
        ///     コースのノートをコピーします。
        /// </summary>
        /// <param name="noteIds">
        ///     <see cref="IEnumerable{T}" />
        ///     &lt;<see cref="Guid" />&gt;, コピーするノートID。
        /// </param>
        /// <param name="courseId">
        ///     <see cref="Guid" />, コピー先コースのID。
        /// </param>
        /// <param name="suffix">
        ///     <see cref="string"/>, サフィックス（省略可能）。
        /// </param>
        /// <param name="cancellationToken">
        ///     <see cref="CancellationToken" />. キャンセル通知。
        /// </param>
        /// <param name="progress">
        ///     <see cref="IProgress{T}" />
        ///     &lt;<see cref="double"/>&gt;, 進捗。（省略可能）
        /// </param>
        /// <returns>
        ///     <see cref="Task"/>。
        /// </returns>
        public async Task CopyNotesAsync(IEnumerable<Guid> noteIds, Guid courseId, string suffix, CancellationToken cancellationToken,
            IProgress<double> progress = null)
        {
            cancellationToken.ThrowIfCancellationRequested();

            try
            {
                var graph = await _offlineDataGraph.Lazy;

                // The target course is loaded before the loop; this call fails fast for an unknown
                // course before any copying starts.
                var targetCourse         = await graph.GetCourseAsync(courseId,
                                                                      DataMembers.ExceptDefaults | DataMembers.HolderSnapshot |
                                                                          DataMembers.NoteSummary, cancellationToken);
                // The signed-in profile supplies the author id for annotations that are downgraded
                // further below.
                var user = (await (await _dataStorePool.GetStoreAsync<LocalProfileStore>()).Lazy).GetMe();
                foreach (var noteId in noteIds)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    var note    = await graph.GetNoteAsync(noteId);

                    var noteCopyApi    = GetApi<NoteCopyApi>();
                    // Maps each original document id to the id of its uploaded copy. Documents
                    // that fail to copy stay out of the map, so their page and card tags keep the
                    // old id.
                    var oldnew         = new Dictionary<long, long>();
                    // Groups the document page tags of the note's body by document id, so each
                    // referenced document is copied once per note. Pages without a document tag
                    // contribute nothing.
                    var documentsets   = (from page in note.Body
                                          let pageElement = page.Element.Value as DocumentPage
                                          where pageElement != null
                                          where pageElement.Element.Value.Tag.DocumentPageTag != null
                                          from documentpageTag in pageElement.Element.Value.Tag.DocumentPageTag.Tag
                                          group documentpageTag by documentpageTag.DocumentId).ToDictionary(pair => pair.Key, pair => pair.ToList());
                    var documentSources = new Dictionary<string,bool>();
                    //  ドキュメントを先にコピー
                    foreach (var documentset in documentsets)
                    {
                        // Never true on the first pass, since keys are unique and the map starts
                        // empty per note; it only guards against a duplicate key.
                        if (oldnew.ContainsKey(documentset.Key))
                        {
                            continue;
                        }
                        var copydocument = await noteCopyApi.CreateNoteDocumentCopyFileAsync(noteId, documentset.Key);
                            try
                            {
                                // A copy file that is not JSON, or that lacks Children, lands in
                                // the catch and the document is skipped. Its source file is then
                                // not deleted by the finally below, which only covers the second
                                // try.
                                var o = JsonObject.Parse(await FileIO.ReadTextAsync(copydocument));
                                IJsonValue value;
                                if (o.TryGetValue("SchemaVersion", out value))
                                {
                                    var schemaversion = value.GetNumber();

                                    var jarray = o["Children"].GetArray();
                                    var children = new SortedList<uint, IReadOnlyDictionary<String, IJsonValue>>(jarray.Select(v => v.GetObject()).WithIndex().ToDictionary(t => (uint)t.Item2, t => (IReadOnlyDictionary<String, IJsonValue>)t.Item1.ToDictionary(kv => kv.Key, kv => kv.Value as IJsonValue)));

                                    // Max throws on an empty Children array; that also lands in
                                    // the catch and skips the document.
                                    var maxindex = children.Keys.Max();
                                    var sourceinfo = await GetApiInvoker().WithBackgroundScheduler().WithNetworkSession(true).WithLongTimeout().GetDocumentSourceInfoAsync(documentset.Key);
                                    // When the source reports fewer children than the copy's
                                    // highest index, the document is skipped and is not uploaded.
                                    if (sourceinfo.Children.Count < maxindex)
                                    {
                                        continue;
                                    }
                                    // The flag is true when SchemaVersion is below 5.0 or when no
                                    // child has WeakRef set to true. It is keyed by the copy file
                                    // name, which the card loop below looks up as
                                    // "{postId}_{pageNumber}.jpg".
                                    documentSources.Add(copydocument.Name, (schemaversion < 5.0 || !children.Values.Any(v => v.ContainsKey("WeakRef") && v["WeakRef"].GetBoolean() == true)));
                                }
                            }
                            catch (Exception)
                            {
                                continue;
                            }
                        try
                        {
                            var portableFile = await PrepareCopyPortableFileAsync(copydocument, cancellationToken);
                            var original     = await graph.Documents.GetDocumentAsync(documentset.Key, cancellationToken);

                            // The body is rewritten under the file lock, and the clone re-parents
                            // each card to its new parent when that parent is a Note.
                            using (await portableFile.Lock.LockAsync())
                            {
                                var data = await GetDocumentBodyAsync(original,
                                                                      cancellationToken);
                                data = data.Clone(null, (card, parent) =>
                                {
                                    card.Parent = parent as Note;
                                });

                                await portableFile.SaveToTextAsync(data, cancellationToken);
                            }
                            // The JSON text is captured before EncodeAsync, because the format
                            // conversion below needs the unencoded text.
                            var text = IsDocumentJsonFile(portableFile.StorageFile) ? await FileIO.ReadTextAsync(portableFile.StorageFile): null;
                            await portableFile.EncodeAsync(cancellationToken);

                            // Only notes without a version get their file format converted.
                            if (note.Version == null)
                            {
                                portableFile.ChangeFileFormat(CommonDocumentFileJson(text));
                            }

                            var copiedDocument = await noteCopyApi.UploadNotesDocumentAsync(note.Title, suffix, courseId,
                                documentset.Key,
                                portableFile.AsStorageFile(), original);
                            // Recording the copy here lets the loops below retarget page and card
                            // tags to the uploaded document.
                            oldnew[documentset.Key] = copiedDocument.Id;
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                        finally
                        {
                            // The temporary copy is deleted whether upload succeeded or not, and
                            // progress advances by one per attempted document.
                            await copydocument.DeleteAsync();
                            progress?.Report(1);
                        }
                    }

                    //  ドキュメントのカードをコピー
                    foreach (var page in note.Body)
                    {
                        // Pages with no page tag are left untouched.
                        if (page.PageTag == null)
                        {
                            continue;
                        }

                        if (oldnew.ContainsKey(page.PageTag.DocumentId))
                        {
                            page.PageTag.DocumentId = oldnew[page.PageTag.DocumentId];
                        }
                    }
                    foreach (var card in note.Cards.Where(c => c.DocumentPageTag != null))
                    {
                        if (oldnew.ContainsKey(card.DocumentPageTag.DocumentId))
                        {
                            card.DocumentPageTag.DocumentId = oldnew[card.DocumentPageTag.DocumentId];
                        }

                        var postId = card.PostId;
                        bool isStrongReference;

                        // An annotation-with-laser-point card is downgraded to a plain annotation,
                        // authored by the signed-in user, only when its page file was recorded
                        // with the flag false. A missing entry leaves the card unchanged.
                        if (card.DocumentPageTag.AttachmentType == DocumentAttachment.AnnotationAndLaserPoint && documentSources.TryGetValue(postId + "_" + card.DocumentPageTag.PageNumber + ".jpg", out isStrongReference) && isStrongReference == false)
                        {
                            card.DocumentPageTag = new DocumentPageTag(card.DocumentPageTag.DocumentId, card.DocumentPageTag.PageNumber, user.ToAuthorId(), DocumentAttachment.Annotation);
                        }

                        // Progress is reported once per document card, on top of once per
                        // document, so totals count both.
                        progress?.Report(1);
                    }

                    // Once set from null, the default suffix carries into later notes, since the
                    // parameter itself is reassigned.
                    suffix = suffix ?? Strings.Messages.NoteNamePrefix;

                    var lmsNoteCopyApi = GetApi<LmsNoteCopyApi>();
                    // The id map is passed so the server-side copy can resolve references to the
                    // copied documents.
                    await lmsNoteCopyApi.CopyNoteAsync(courseId, note, suffix, oldnew);
                }
            }

            catch(Exception e)
            {
                System.Diagnostics.Debug.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// Inserts the document row and its id mapping on the caller's connection. Each insert must
        /// affect exactly one row or the method throws, leaving rollback to the caller's
        /// transaction if there is one.
        /// </summary>
        async Task<Document> PrepareLocalDocumentAsync(SQLiteConnection connection, long remoteId, string extension, int frameCount)
        {
            // A null extension is stored as an empty string.
            extension = extension ?? "";
            var now  = DateTime.Now.ToUnixTime();
            var data = new LocalDocument
            {
                Extension    = extension,
                GetTimestamp = now,
                RemoteId     = remoteId,
                Size         = 0L,
            };
            var affectRows = await connection.InsertAndGetAffectedRowsAsync(data);

            if (affectRows != 1L)
            {
                throw new InvalidOperationException();
            }

            var mapping = new LocalDocumentIdMapping
            {
                PageCount = frameCount,
                RemoteId  = remoteId,
            };
            affectRows = await connection.InsertAndGetAffectedRowsAsync(mapping);

            if (affectRows != 1L)
            {
                throw new InvalidOperationException();
            }

            return LocalDocument.From(data);
        }

        /// <summary>
        /// Writes the document row and, only when exactly one row changed, advances both thumbnail
        /// generations by one, both on the document row and on every snapshot of the document. Zero
        /// changed rows skips everything silently. More than one changed row throws, so callers
        /// must pass a document whose Id matches a single stored row.
        /// </summary>
        async Task EnsureLocalDocumentAsync(SQLiteConnection connection, Document document)
        {
            var affectRows = await connection.UpdateAndGetAffectedRowsAsync(document);
            // Both new generations are computed from the in-memory document before any SQL runs. A
            // document carrying ThumbnailGeneration 4 and AnnotationThumbnailGeneration 7 writes 5
            // and 8, whatever the table currently holds.
            var newThumbnailGeneration  = document.ThumbnailGeneration + 1L;
            var newAnnotationGeneration = document.AnnotationThumbnailGeneration + 1L;
            if (affectRows == 1L)
            {
                // The tile update is queued before the thumbnail rows are written and is not
                // cancellable, so it runs even if a later statement throws.
                _tileUpdater.EnqueueThumbnailDocumentData(document, cancellationToken: CancellationToken.None);
                affectRows = await connection.ExecuteAsync(
                    "UPDATE DocumentThumbnail" +
                    " SET ThumbnailGeneration = ?" +
                    ", AnnotationThumbnailGeneration = ?" +
                    " WHERE DocumentId = ?",
                    newThumbnailGeneration,
                    newAnnotationGeneration,
                    document.Id
                );
                // Update-then-insert acts as an upsert: no existing DocumentThumbnail row means
                // this is the first generation record for the document.
                if (affectRows == 0L)
                {
                    await connection.InsertAsync(new LocalDocumentThumbnail
                    {
                        AnnotationThumbnailGeneration = newAnnotationGeneration,
                        DocumentId = document.Id,
                        ThumbnailGeneration = newThumbnailGeneration,
                    });
                }
                else if (affectRows > 1L)
                {
                    throw new InvalidOperationException();
                }

                // Only snapshots already listed in DocumentSnapshot get their thumbnail
                // generations advanced. A document with no snapshots stops after the main
                // thumbnail row.
                var snapshotIds = await connection.QueryAsync<DocumentSnapshot.DocumentIdAndSnapshotId>(
                    "SELECT SnapshotId" +
                    " FROM DocumentSnapshot" +
                    " WHERE DocumentId = ?",
                    document.Id);
                const string THUMBNAIL_SNAPSHOT_SQL = "UPDATE DocumentThumbnailSnapshot" +
                                                      " SET ThumbnailGeneration = ?" +
                                                      " WHERE DocumentId = ?" +
                                                      " AND SnapshotId = ?";
                const string ANNOTATION_THUMBNAIL_SNAPSHOT_SQL = "UPDATE DocumentThumbnailSnapshot" +
                                                      " SET AnnotationThumbnailGeneration = ?" +
                                                      " WHERE DocumentId = ?" +
                                                      " AND SnapshotId = ?";
                var  thumbnailSnapshotGeneration = document.ThumbnailGeneration + 1L;
                var  annotationThumbnailSnapshotGeneration = document.AnnotationThumbnailGeneration + 1L;

                foreach (var snapshotId in snapshotIds)
                {
                    // Each snapshot takes two separate updates, thumbnail first and annotation
                    // second, each with its own upsert and its own more-than-one-row check.
                    affectRows = await connection.ExecuteAsync(THUMBNAIL_SNAPSHOT_SQL,
                                                               thumbnailSnapshotGeneration,
                                                               document.Id,
                                                               snapshotId.SnapshotId);
                    if (affectRows == 0L)
                    {
                        await connection.InsertAsync(new LocalDocumentThumbnailSnapshot
                        {
                            AnnotationThumbnailGeneration = thumbnailSnapshotGeneration,
                            DocumentId                    = document.Id,
                            SnapshotId                    = snapshotId.SnapshotId,
                            ThumbnailGeneration           = thumbnailSnapshotGeneration,
                        });
                    }
                    else if (affectRows > 1L)
                    {
                        throw new InvalidOperationException();
                    }
                    affectRows = await connection.ExecuteAsync(ANNOTATION_THUMBNAIL_SNAPSHOT_SQL,
                                                               annotationThumbnailSnapshotGeneration,
                                                               document.Id,
                                                               snapshotId.SnapshotId);
                    if (affectRows == 0L)
                    {
                        await connection.InsertAsync(new LocalDocumentThumbnailSnapshot
                        {
                            AnnotationThumbnailGeneration = annotationThumbnailSnapshotGeneration,
                            DocumentId                    = document.Id,
                            SnapshotId                    = snapshotId.SnapshotId,
                            ThumbnailGeneration           = thumbnailSnapshotGeneration,
                        });
                    }
                    else if (affectRows > 1L)
                    {
                        throw new InvalidOperationException();
                    }
                }
            }
            else if (affectRows > 1L)
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Stores an explicit thumbnail generation; callers pass the previous value plus one. When
        /// no row exists yet, the annotation generation is seeded one lower. Generation 1 inserts
        /// annotation 0 alongside thumbnail 1.
        /// </summary>
        async Task EnsureLocalDocumentThumbnailAsync(SQLiteConnection connection, Document document, ThumbnailSize size,
                                                     uint frameIndex, string newExtension, long generation)
        {
            var affectRows = await connection.UpdateAndGetAffectedRowsAsync(document);
            if (affectRows == 1L)
            {
                affectRows = await connection.ExecuteAsync(
                    "UPDATE DocumentThumbnail" +
                    " SET ThumbnailGeneration = ?" +
                    " WHERE DocumentId = ?",
                    generation,
                    document.Id
                );
                if (affectRows == 0L)
                {
                    await connection.InsertAsync(new LocalDocumentThumbnail
                    {
                        DocumentId                    = document.Id,
                        AnnotationThumbnailGeneration = generation - 1L,
                        ThumbnailGeneration           = generation,
                    });
                }
                else if (affectRows > 1L)
                {
                    throw new InvalidOperationException();
                }
            }
            else if (affectRows > 1L)
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Increments the snapshot thumbnail counter in SQL rather than from a passed-in value. A
        /// missing row starts at thumbnail 1 and annotation 0, matching what one increment from
        /// zero would give.
        /// </summary>
        async Task EnsureLocalDocumentSnapshotThumbnailAsync(SQLiteConnection connection, Document document, ThumbnailSize size,
                                                             uint frameIndex, string newExtension, long snapshotId)
        {
            var affectRows = await connection.UpdateAndGetAffectedRowsAsync(document);
            if (affectRows == 1L)
            {
                affectRows = await connection.ExecuteAsync(
                    "UPDATE DocumentThumbnailSnapshot" +
                    " SET ThumbnailGeneration = ThumbnailGeneration + 1" +
                    " WHERE DocumentId = ?" +
                    " AND SnapshotId = ?",
                    document.Id,
                    snapshotId
                );
                if (affectRows == 0L)
                {
                    await connection.InsertAsync(new LocalDocumentThumbnailSnapshot
                    {
                        AnnotationThumbnailGeneration = 0L,
                        DocumentId                    = document.Id,
                        SnapshotId                    = snapshotId,
                        ThumbnailGeneration           = 1L,
                    });
                }
                else if (affectRows > 1L)
                {
                    throw new InvalidOperationException();
                }
            }
            else if (affectRows > 1L)
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Mirror of the thumbnail variant. A missing row is seeded with the thumbnail generation
        /// one below the given annotation generation.
        /// </summary>
        async Task EnsureLocalDocumentAnnotationThumbnailAsync(SQLiteConnection connection, Document document, ThumbnailSize size,
                                                               uint frameIndex, string newExtension, long generation, bool notExist)
        {
            var affectRows = await connection.UpdateAndGetAffectedRowsAsync(document);
            if (affectRows == 1L)
            {
                affectRows = await connection.ExecuteAsync(
                    "UPDATE DocumentThumbnail" +
                    " SET AnnotationThumbnailGeneration = ?" +
                    " WHERE DocumentId = ?",
                    generation,
                    document.Id
                );
                if (affectRows == 0L)
                {
                    await connection.InsertAsync(new LocalDocumentThumbnail
                    {
                        DocumentId                    = document.Id,
                        AnnotationThumbnailGeneration = generation,
                        ThumbnailGeneration           = generation - 1L,
                    });
                }
                else if (affectRows > 1L)
                {
                    throw new InvalidOperationException();
                }
            }
            else if (affectRows > 1L)
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// When notExist is true, the update is skipped and a fresh row is always inserted with
        /// annotation 1 and thumbnail 0. The caller must be sure no row exists for this DocumentId
        /// and SnapshotId.
        /// </summary>
        async Task EnsureLocalDocumentSnapshotAnnotationThumbnailAsync(SQLiteConnection connection, Document document, ThumbnailSize size,
                                                                       uint frameIndex, string newExtension, long snapshotId, bool notExist)
        {
            var affectRows = await connection.UpdateAndGetAffectedRowsAsync(document);
            if (affectRows == 1L)
            {
                if (!notExist)
                {
                    affectRows = await connection.ExecuteAsync(
                        "UPDATE DocumentThumbnailSnapshot" +
                        " SET AnnotationThumbnailGeneration = AnnotationThumbnailGeneration + 1" +
                        " WHERE DocumentId = ?" +
                        " AND SnapshotId = ?",
                        document.Id,
                        snapshotId
                    );
                }
                else
                {
                    affectRows = 0L;
                }
                if (affectRows == 0L)
                {
                    await connection.InsertAsync(new LocalDocumentThumbnailSnapshot
                    {
                        AnnotationThumbnailGeneration = 1L,
                        DocumentId                    = document.Id,
                        SnapshotId                    = snapshotId,
                        ThumbnailGeneration           = 0L,
                    });
                }
                else if (affectRows > 1L)
                {
                    throw new InvalidOperationException();
                }
            }
            else if (affectRows > 1L)
            {
                throw new InvalidOperationException();
            }
        }

        async Task<Document> TryResolveDocumentAsync(long documentRemoteId, CancellationToken cancellationToken)
        {
            // Joins through DocumentIdMapping, so a remote id resolves only after both rows from
            // PrepareLocalDocumentAsync exist. Several matches yield the first one; none yields
            // null.
            const string QUERY_SQL = "SELECT _Document.*" +
                                     " FROM DocumentIdMapping, _Document" +
                                     " WHERE DocumentIdMapping.RemoteId = ?" +
                                     " AND DocumentIdMapping.LocalId = _Document.Id";
            using (var connection = await _databaseAgent.OpenReadLockedConnectionAsync(cancellationToken))
            {
                var result = await connection.QueryAsync<LocalDocument>(QUERY_SQL, documentRemoteId);
                return result.FirstOrDefault();
            }
        }

        /// <summary>
        ///     ドキュメントデータ上のページを取得します。
        /// </summary>
        /// <param name="documentId">
        ///     <see cref="long"/>, ドキュメントの ID。
        /// </param>
        /// <param name="page">
        ///     <see cref="long"/>, ドキュメントに含まれるページ番号。0 始まり。
        /// </param>
        /// <param name="cancellationToken">
        ///     <see cref="CancellationToken"/>. キャンセル通知。
        /// </param>
        /// <returns>
        ///     <see cref="ICard"/>, オブジェクトの画像をモデル化したもの。
        /// </returns>
        async Task<ICard> GetDocumentPageAsync(long documentId, int page, CancellationToken cancellationToken,
                                                IProgress<AmountOfDataTransferred> downloadProgress = null)
        {
            var documentData = await GetDocumentBodyAsync(documentId, cancellationToken, downloadProgress);
            if (documentData == null)
            {
                return null;
            }

            var firstCard = documentData.Where(entry => entry.Socket == null).ToList().FirstOrDefault();
            if (firstCard == null)
            {
                return null;
            }

            // page is a 0-based offset along the series; a page past the end returns null.
            return firstCard.EnumerateUntilEndOfSeries().Skip(page).FirstOrDefault();
        }

        public async Task<StorageFile> GetDocumentThumbnailFileAsync(SubmittedDocumentInfo document, ThumbnailSize size, uint frameIndex,
                                                            CancellationToken cancellationToken,
                                                            IProgress<AmountOfDataTransferred> downloadProgress = null)
        {
            // Submitted documents are mapped to a remote document first and are always served
            // through the immutable path.
            var remoteDocument = await FetchRemoteDocumentInfoAsync(document);
            return await GetImmutableDocumentThumbnailFileAsync(remoteDocument, size, frameIndex, cancellationToken, downloadProgress);
        }

        async Task UpdateDocumentThumbnailAsync(long documentId, int page, CancellationToken cancellationToken,
                                                IProgress<AmountOfDataTransferred> progress = null)
        {
            cancellationToken.ThrowIfCancellationRequested();

            var document = await GetDocumentAsync(documentId, cancellationToken);
            if (document == null)
            {
                return;
            }

            var root     = await GetDocumentFolder();
            // The file name "{Id}_{page}.jpg" must match the name built for snapshot id -1 in
            // TryGetDocumentThumbnailSnapshotFileCacheAsync, or freshly downloaded thumbnails are
            // never found in the cache. Document 42, page 3 gives "42_3.jpg".
            var fileName = String.Format(CultureInfo.InvariantCulture, "{0}_{1}.jpg", document.Id, page);
            var file     = await root.CreateFileAsync(fileName, CreationCollisionOption.ReplaceExisting);

            await GetApiInvoker().WithBackgroundScheduler().WithNetworkSession(true).WithLongTimeout()
                                 .WithPriority(NetworkPriority.Interactive)
                                 .DownloadDocumentThumbnailToFileAsync(
                                     documentId,
                                     page,
                                     file,
                                     cancellationToken,
                                     progress == null
                                         ? null
                                         : progress.Convert(
                                             d => new AmountOfDataTransferred(
                                                 (long)d.Received,
                                                 (long)d.TotalToReceive
                                             )
                                         )
                                 );

            // The generation is read before the write lock is taken, then advanced by one. A
            // document without a thumbnail row gets generation 1. The size argument is the default
            // value and is not used by the lookup query.
            var generation = (await TryGetDocumentThumbnailGenerationAsync(document.Id, default(ThumbnailSize), (uint)page, cancellationToken) ?? 0L) + 1L;

            using (var connection = await _databaseAgent.OpenReadWriteLockedConnectionAsync(cancellationToken))
            {
                // The size, frame index and extension passed here are not used by the callee; only
                // document and generation affect the stored row.
                await EnsureLocalDocumentThumbnailAsync(connection, document, default(ThumbnailSize), (uint)page, null, generation);
            }

            _tileUpdater.EnqueueThumbnailDocumentData(document, cancellationToken: CancellationToken.None);
        }

		/// <summary>
		/// ドキュメント注釈再生用画像格納用StorageFileを取得します。（不変キャッシュ対象）
		/// </summary>
		/// <param name="document">ドキュメント</param>
		/// <param name="size">画像サイズ</param>
		/// <param name="frameIndex">画像のフレームインデックス</param>
		/// <param name="cancellationToken">キャンセレーショントークン</param>
		/// <param name="downloadProgress">ダウンロード状態を通知する進捗オブジェクト</param>
		/// <exception cref="OperationCanceledException">cancellationTokenによって操作が取り消された場合にスローされます。</exception>
		public async Task<StorageFile> TryGetDocumentAnnotationThumbnailFileAsync(SubmittedDocumentInfo document, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress) {
			Trace.TraceMethodEntrance(() => document, () => size, () => cancellationToken);
			Trace.HandleIfOperationCanceled(cancellationToken);

			var attachmentLayerKey = DocumentAttachmentLayerKey.FromDocument(document, DocumentAttachmentLayerType.Annotation);
			var maxGenOfAnnotation = document.HighestAttachmentLayerGeneration.GetValueOrDefault(DocumentAttachmentLayerType.Annotation);

			var accessor = GetReadOnlyAccessor();
			var filename = accessor.GetDocumentAnnotationThumbnailFileName(attachmentLayerKey, maxGenOfAnnotation, size, frameIndex);
			var dir = accessor.GetAzureStorageImmutableDocumentAnnotationThumbnailFolderUri(attachmentLayerKey.DocumentId, attachmentLayerKey.PageCode);
			var blobFolder = CreateLocalCacheShardBlobStorageFolder(CacheDirectory, ShardedRole.Immutable, dir);

			return await TryDownloadAndCopyToTemporaryFileAsync(dir, filename, ApplicationScope.Immutable, blobFolder, filename, cancellationToken, downloadProgress).ConfigureAwait(false);
		}

		/// <summary>
		/// ドキュメント注釈再生用画像格納用StorageFileを保存を試みます。
		/// </summary>
		/// <param name="documentId">ドキュメントID</param>
		/// <param name="page">ページ</param>
		/// <param name="targetLayer">対象レイヤ</param>
		/// <param name="dataSet">更新後のデータセット</param>
		/// <param name="cancellationToken">キャンセレーショントークン</param>
		/// <param name="uploadProgress">サーバーアップロードの状態を通知する進捗オブジェクト</param>
		/// <exception cref="OperationCanceledException">cancellationTokenによって操作が取り消された場合にスローされます。</exception>
		public async Task PushDocumentAttachmentLayerAsync(long documentId, int page, DocumentAttachmentLayerType targetLayer, IInkObjectDataSet dataSet, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> uploadProgress) {
			Trace.TraceMethodEntrance(() => documentId, () => dataSet, () => cancellationToken);
			Trace.HandleIfOperationCanceled(cancellationToken);

			try {
				// すでに最新のファイルが保存されていればアップロードしない
				var cacheDataSet = await TryGetDocumentAttachmentLayerCacheDataAsync(documentId, page, targetLayer, cancellationToken);
				// This compares references only, so an equal but separate data set is still
				// uploaded.
				if (cacheDataSet == dataSet) {
					Log.Debug("データセットが変更されていないため、アップロードは行われませんでした。");
					return;
				}

				// 編集リビジョン番号（00,01,02いずれか昇順）を取得する
				var document = await GetDocumentInfoAsync(documentId, cancellationToken, 0);
				if (null == document) {
					return;
				}
				// The new generation is one above the highest known, or 1 when none is recorded,
				// e.g. highest 2 gives 3. Two pushes against the same document information would
				// choose the same number.
				var generation = (document.HighestAttachmentLayerGeneration?[targetLayer] ?? 0L) + 1;

				// ファイル名を決定
				var attachmentLayerKey = new DocumentAttachmentLayerKey(documentId, page, targetLayer, generation);

				// ファイルのコピー（保存用、キャッシュ置き場）
				var temporaryFile = await DocumentStorage.SaveAttachmentLayerAsync(attachmentLayerKey, dataSet, false, cancellationToken).ConfigureAwait(false);
				// The copy goes into the Normal shard under the generation-bearing file name, so
				// local readers can find it before the upload finishes.
				var cacheFolder = await CacheDirectory.CreateSubdirectoryAsync(ShardedRole.Normal.ToString(), cancellationToken);
				var filename = DocumentStorage.GetAttachmentLayerFilename(attachmentLayerKey, false);
				var cacheFile = await cacheFolder.CreateFileAsync(filename, CreationCollisionOption.OpenIfExists);
				await temporaryFile.CopyAndReplaceAsync(cacheFile);

				// アップロードを実行
				HandleClientNotoWebServiceOperationContext(AcdmServiceClient.PushAttachmentLayerAsync(new System.IO.FileInfo(temporaryFile.Path), document.Id, page, targetLayer, generation, progress: uploadProgress));

				// ローカルにもキャッシュデータセットを保存しておく
				await RegisterDocumentAttachmentLayerAsync(new DocumentAttachmentLayerCache(documentId, page, targetLayer, dataSet), cancellationToken).ConfigureAwait(false);
			} catch (Exception ex) {
				// Any failure, including cancellation, is logged and swallowed, so callers are
				// never told that the push failed.
				Log.Error($"{ex}");
			}
		}

		/// <summary>
		/// 各アップロードキューを処理するタスクを生成します。
		/// </summary>
		/// <param name="ticketType"></param>
		/// <param name="uploadFunc"></param>
		/// <param name="cancellationToken"></param>
		/// <returns></returns>
		private Task RunPublisherAsync<TTicket>(TicketType ticketType, Func<TTicket, CancellationToken, IProgress<UploadProgressInfo>, Task> uploadFunc, CancellationToken cancellationToken) {
			return Task.Run(async () => {
				foreach (var tuple in _publishQueue.Dequeue(ticketType)) {
					var ticket = (TTicket)tuple.item;

					Log.Info($"ticket が dequeueされました：{ticketType}");

					// Cancellation is checked after dequeueing, so a ticket taken from the queue
					// is not reported completed when the worker stops here.
					cancellationToken.ThrowIfCancellationRequested();
					try {
						await uploadFunc(ticket, cancellationToken, Progress.Create<UploadProgressInfo>((_) => {
							Log.Info($"[{ticketType}]]{_.Description}：{_.Progress.ToString("p3")}");
							_backgroundTaskEvent.Publish(new PublishTaskEventData(ticketType, _publishQueue.GetCount(ticketType), _.State, _.Progress));
						})).ConfigureAwait(false);
						_publishQueue.OnCompleted(tuple, true);
					} catch (NetworkStatusException ex) {
						// A network failure marks the ticket as unfinished and ends this worker
						// quietly; the rest of the queue waits for the next run.
						Log.Warn($"{ex}");
						_publishQueue.OnCompleted(tuple, false);
						return;
					} catch (Microsoft.WindowsAzure.Storage.StorageException ex) {
						// A storage error marks the ticket as unfinished but keeps going with the
						// next ticket.
						Log.Error($"{ex}");

						Log.Info($"エラーデータのためアップロードを破棄します。");
						_publishQueue.OnCompleted(tuple, false);
					} catch (Exception ex) {
						Log.Error($"{ex}");

						Log.Info($"例外が発生しました。アップロードを再度試行します。");
						_publishQueue.OnCompleted(tuple, false);
						// Any other exception is rethrown, which faults this worker, and
						// RunPublishersAsync's WhenAll then faults too.
						throw;
					}

					// This runs after success and also after a StorageException, so Completed is
					// published in both cases.
					_backgroundTaskEvent.Publish(new PublishTaskEventData(ticketType, _publishQueue.GetCount(ticketType), UploadState.Completed));
					cancellationToken.ThrowIfCancellationRequested();
				}
			}, cancellationToken);
		}

        /// <summary>
        /// Each asset group is packed into one in-memory archive and uploaded with its own ticket,
        /// one group at a time.
        /// </summary>
        private async Task UploadAssetsAsync(List<IGrouping<Guid, AssetFile>> uploadingAssetGroup, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress)
        {
            foreach (var assets in uploadingAssetGroup)
            {
                using (var stream = new MemoryStream())
                {
                    await this.ArchiveAssetsAsync(assets, stream, cancellationToken);

                    // Rewinds to the start, because archiving left the position at the end of the
                    // stream.
                    stream.Position = 0;

                    var ticket = await this.PostAssetFileUploadTicketAsync(assets.Key, cancellationToken);
                    using (var request = await this.PostAssetUploadTicketAsync(ticket, cancellationToken))
                    {
                        // Progress is rewritten only when the latest reported asset is this
                        // request's asset. Reports for other assets pass through unchanged.
                        await this.UploadFileAsync(
                            request.Content.UploadUrl,
                            stream,
                            cancellationToken,
                            progress.ToPartialProgress<UploadProgressInfo, DravoNia.Foundation.AmountOfDataTransferred>(
                            (info, message) => info.LatestAsset == null || info.LatestAsset.Item1 != request.Content.PostContents.AssetId
                                ? info
                                : this.CreateUploadProgressInfo(request.Content.PostContents.AssetId, message.Uploaded, message.TotalSize)));
                    }
                }                
            }
        }

        /// <summary>
        /// Repeats passes over the modified notes until a pass cannot lock or prepare a note, or
        /// there is nothing left to upload. Afterwards, notes whose versions are out of step are
        /// marked failed. Every note still marked modified is then marked succeeded. Returns false
        /// only when at least one conflict was found.
        /// </summary>
        public async Task<Boolean> UploadAllDirtyNotesAsync(CancellationToken cancellationToken, IProgress<ProgressMessage> progress)
        {
            var hasError = false;

            while (true)
            {
                cancellationToken.ThrowIfCancellationRequested();

                var finishCount = 0;
                var isFinish = false;

                // The modified count is read again on every pass, because uploads and edits made
                // during a pass change it.
                var totalCount = await this.UserContextNoteManager.CountModifiedAsync();
                // Waits for the server's retry-after moment plus a 3-second skew before each pass.
                await Task.Delay(TimeSpan.FromMilliseconds(EstimateWatingMillisecondsUntilNextNoteUploadAsync(cancellationToken).Result));

                for (var index = 0; index < totalCount; index++)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    // A false result means either no lockable note remained or an upload failed.
                    // Either case ends the current pass and then the outer loop.
                    if (!await this.TryUploadAsync(cancellationToken))
                    {
                        isFinish = true;
                        break;
                    }

                    finishCount += 1;

                    progress?.Report(new ProgressMessage(finishCount, totalCount));
                    this.GetReporter().Report(new Event("Upload", "UploadNewNotes"));
                }

                if (isFinish || totalCount < 1)
                {
                    break;
                }
            }

            var conflictNotes = await this.ListConflictNotesAsync(false, cancellationToken);
            foreach (var note in conflictNotes)
            {
                await this.UserContextNoteManager.OnUploadFailedAsync(note);
                hasError = true;
            }

            await this.UserContextNoteManager.RunForAllAsync(async noteEntity =>
            {
                if (!noteEntity.IsModified)
                {
                    return;
                }

                await this.UserContextNoteManager.OnUploadSucceededAsync(noteEntity);
            });

            return !hasError;
        }

        public async Task EndScreenSharingAsync(Int64 courseId, CancellationToken cancellationToken)
        {
            await this.ResetScreenSharingAsync(cancellationToken);

            await this.StopKeepAliveScreenSharingAsync();
        }
        // from UserContext.15.cs
        async Task<StorageFile?> IAssetResolver.TryGetAssetFileAsync(
            Asset asset, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            Task<TemporaryFile> CreateTemporaryFile() => _temporaryFileManager.CreateEmptyFile();

            async Task<StorageFile?> ProcessMainAsync()
            {
                // An empty LocalId cannot identify a database row or a sync token.
                if (asset.LocalId == Guid.Empty)
                {
                    throw new ArgumentException();
                }

                using var syncToken = _assetDownloadSyncContext.GetToken(
                    asset.LocalId, downloadProgress, null);

                // The semaphore is per LocalId, so concurrent requests for one asset wait here and
                // then find the file the first caller stored, instead of downloading it twice.
                using (await syncToken.Semaphore.WaitAsync(cancellationToken))
                {
                    {
                        using var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken);

                        var localAssetOrNull = await connection.Connection.FindAsync<LocalAsset>(asset.LocalId);

                        if (localAssetOrNull != null)
                        {
                            // The stored extension is copied onto the asset before the file
                            // lookup, since the local file name depends on it.
                            asset.Extension = localAssetOrNull.Extension;

                            var fileOrNull = await _localDataRepository.TryGetAssetFileAsync(
                                asset, cancellationToken);

                            if (fileOrNull != null)
                            {
                                using var transaction = await connection.BeginTransactionAsync();

                                await EnsureLocalAssetAsync(connection.Connection, asset, false);

                                await transaction.CommitAsync();

                                return (fileOrNull);
                            }
                        }
                    }

                    // With no local file and no RemoteId there is nothing to download, so a
                    // missing local copy is reported as FileNotFoundException.
                    if (asset.RemoteId == Guid.Empty)
                    {
                        throw new FileNotFoundException();
                    }

                    async Task<StorageFile> ProcessDownloadAsync(TemporaryFile tempFile)
                    {
                        using var nonNullResponse = await _remoteClientService.DownloadAssetAsync(
                            _signedInUser, asset.RemoteId, tempFile.Ref, cancellationToken,
                            syncToken.Progress);

                        // A Content-Disposition extension from the server takes precedence over
                        // the one the asset already carries, and it must be set before the record
                        // and the file are written.
                        if (nonNullResponse.Headers.TryGetExtensionFromContentDisposition(out var headerExtension))
                        {
                            asset.Extension = headerExtension;
                        }

                        using var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken);

                        using var transaction = await connection.BeginTransactionAsync();

                        // The record and the move into the asset folder share one transaction; if
                        // the move throws, the commit is never reached.
                        await EnsureLocalAssetAsync(connection.Connection, asset, true);

                        await _localDataRepository.MoveToTemporaryAssetFolderAsync(
                            asset, tempFile.Ref, cancellationToken);

                        await transaction.CommitAsync();

                        // Detach hands the file to the caller so that disposing the temporary-file
                        // wrapper does not delete it.
                        return tempFile.Detach();
                    }

                    // The temporary file is created only once the local lookup has failed.
                    return await Awaitables.Using(CreateTemporaryFile).ProcessAsync(ProcessDownloadAsync);
                }
            }

            return await RunDownloadAsync(ProcessMainAsync, cancellationToken);
        }
        // from UserContext.21.cs
        /// <summary>
        /// Resolves the assets a card clip refers to inside one locked connection and one
        /// transaction, so a failure before the commit leaves no partial asset rows behind.
        /// </summary>
        async Task IDocumentResolver.ResolveDocumentAsync(CardClip cardClip, CancellationToken cancellationToken)
        {
            using (var holder = await this._localDatabaseService.LockConnectionAsync(cancellationToken).ConfigureAwait(false))
            {
                using (var transaction = await holder.BeginTransactionAsync().ConfigureAwait(false))
                {
                    await this.SynchronizeAssetInClipAsync(holder.Connection, cardClip, cancellationToken).ConfigureAwait(false);

                    await transaction.CommitAsync().ConfigureAwait(false);
                }
            }
        }
        // from UserContext.34.cs
        async Task<CardClip> IResourceResolver.TryResolveDocumentAsync(string documentRemoteId, DocumentDownloadProgress downloadProgress, CancellationToken cancellationToken)
        {
            // One sync token per remote id, so concurrent requests for the same document wait here
            // instead of downloading it twice; a later caller finds the stored copy.
            using (var syncToken = _documentDownloadSyncContext.GetToken(documentRemoteId, downloadProgress, null))
            using (await ConcurrentRestrictor.WaitAsync(syncToken.Semaphore, cancellationToken))
            {
                Document document = await TryResolveDocumentAsync(documentRemoteId, cancellationToken);
                if (document != null)
                {
                    StorageFile file = await _localDataRepository.TryGetDocumentFileAsync(document, cancellationToken);
                    if (file != null)
                    {
                        var card = await DeserializeDocumentBodyAsync(file, cancellationToken);
                        using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                        using (var transaction = await connection.BeginTransactionAsync())
                        {
                            // The document record is ensured even for a file already on the
                            // device, so the local database matches what is stored.
                            await EnsureLocalDocumentAsync(connection.Connection, document);
                            await transaction.CommitAsync();
                        }
                        return card;
                    }
                    return await Awaitables.Using(async () => await _localDataRepository.CreateUserTemporaryFileAsync(document.Extension, cancellationToken))
                        .ProcessAsync(async downloadTempFile =>
                        {
                            using (var response = await _remoteClientService.DownloadDocumentAsync(_signedInUser, document.RemoteId, downloadTempFile.Ref, cancellationToken, syncToken.Progress))
                            {
                                string extension;
                                // The extension from Content-Disposition replaces the stored one
                                // before the record is written, so the moved file and the record
                                // agree.
                                if (response.Headers.TryGetExtensionFromContentDisposition(out extension))
                                {
                                    document.Extension = extension;
                                }
                                CardClip card = await DeserializeDocumentBodyAsync(downloadTempFile.Ref, cancellationToken);
                                // The frame count comes from the cards actually read, so it is set
                                // before the record is written.
                                document.FrameCount = card.Count;

                                using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                                using (var transaction = await connection.BeginTransactionAsync())
                                {
                                    await EnsureLocalDocumentAsync(connection.Connection, document);
                                    // The move runs inside the open transaction, so a failed move
                                    // leaves no committed database record pointing at a missing
                                    // file.
                                    await _localDataRepository.MoveToDocumentFolderAsync(document, downloadTempFile.Ref, cancellationToken);
                                    await transaction.CommitAsync();
                                    // Detach only after the commit succeeds, so the moved file is
                                    // no longer owned by the temporary handle; if the move or
                                    // commit throws, disposal still cleans up the temporary file.
                                    downloadTempFile.Detach();
                                    return card;
                                }
                            }
                        });
                }
                // Without a resolved document, the id is fetched as a fragment into a temporary
                // file with this fixed extension.
                string documentlExtension = ".lnfragment";
                return await Awaitables.Using(async () => await _localDataRepository.CreateUserTemporaryFileAsync(documentlExtension, cancellationToken))
                    .ProcessAsync(fragmentTempFile => DownloadDocumentFragmentAsync(documentRemoteId, fragmentTempFile, syncToken, cancellationToken));
            }
        }
        // from UserContext.36.cs
          /// <summary>
          /// Returns the document body from the local cache, else from DirectUrl, else from the
          /// server, and records the document in the local database on every path.
          /// </summary>
          async Task<CardClip> GetDocumentBodyAsync(DocumentContext context, CancellationToken cancellationToken)
          {
               if (context == null) throw new ArgumentNullException(nameof(context));

               // One token per RemoteId serializes concurrent opens of the same document, so a
               // second caller waits and then finds the file the first caller cached instead of
               // downloading it again.
               using (var syncToken = this._documentDownloadSyncContext.GetToken(context.Document.Document.RemoteId, context.downloadProgress))
               using (await syncToken.Semaphore.WaitAsync(context.cancellationToken))
               {
                    var storageFile = await _localDataRepository.TryGetDocumentFileAsync(context.Document.Document, context.cancellationToken);

                    if (storageFile != null)
                    {
                         // キャッシュから読み込みます。

                         var cardClip = await DeserializeDocumentBodyAsync(storageFile, context.cancellationToken);

                         using (var connection = await _localDatabaseService.LockConnectionAsync(context.cancellationToken))
                         using (var transaction = await connection.BeginTransactionAsync())
                         {
                              // The cached file is recorded in the local database as well, so a
                              // file already in the folder always ends up with a matching entry.
                              await EnsureLocalDocumentAsync(connection.Connection, context.Document.Document);
                              await transaction.CommitAsync();
                         }

                         return cardClip;
                    }
                    else if (context.Document.DirectUrl != null)
                    {
                         // DirectURL からのダウンロードを試行します。

                         try
                         {
                              return await DravoNia.Foundation.Awaitables.Using(
                                   () => TemporaryFile.GetFileAsync("downloadbody.bin"))
                                   .ProcessAsync(async tempFile =>
                              {
                                   using (var response = await _remoteClientService.DirectDownloadAsync(context.Document.DirectUrl, tempFile.Ref, context.cancellationToken, syncToken.Progress))
                                   {
                                        string extension;
                                        if (response.Headers.TryGetExtensionFromContentDisposition(out extension))
                                        {
                                             // The extension is taken from Content-Disposition
                                             // before the move so that the record and stored file
                                             // use it; when the header has none, the existing
                                             // extension is kept.
                                             context.Document.Document.Extension = extension;
                                        }

                                        // The body is deserialized before anything is stored, so
                                        // content that fails to deserialize is never moved into
                                        // the document folder.
                                        var cardClip = await DeserializeDocumentBodyAsync(tempFile.Ref, context.cancellationToken);

                                        using (var connection = await _localDatabaseService.LockConnectionAsync(context.cancellationToken))
                                        using (var transaction = await connection.BeginTransactionAsync())
                                        {
                                             await EnsureLocalDocumentAsync(connection.Connection, context.Document.Document);

                                             // The move runs inside the transaction, so a failed
                                             // move throws before the commit and the document is
                                             // not recorded.
                                             await _localDataRepository.MoveToDocumentFolderAsync(context.Document.Document, tempFile.Ref, context.cancellationToken);

                                             await transaction.CommitAsync();

                                             // Detach runs only after the commit, so the temporary
                                             // file is still cleaned up if the database work or
                                             // the move fails.
                                             tempFile.Detach();
                                             return cardClip;
                                        }
                                   }
                              });
                         }
                         catch (OperationCanceledException)
                         {
                              // Cancellation is rethrown so that it is not treated as a DirectUrl
                              // failure and does not start the server download.
                              throw;
                         }
                         catch (Exception ex)
                         {
                              // ファイル入出力エクセプション、通信エクセプションなどを無視して通常のダウンロードに移行します。

                              Log.Warn(ex);
                         }
                    }

                    // サーバーからダウンロードします。

                    return await DravoNia.Foundation.Awaitables.Using(
                         () => TemporaryFile.GetFileAsync("downloadbody.bin"))
                         .ProcessAsync(async tempFile =>
                    {
                         // The server download is reached when nothing is cached, when DirectUrl
                         // is null, or when the DirectUrl attempt failed with anything other than
                         // cancellation.
                         using (var response = await _remoteClientService.DownloadAsync(context.cancellationToken, syncToken.Progress))
                         {
                              string extension;
                              if (response.Headers.TryGetExtensionFromContentDisposition(out extension))
                              {
                                   context.Document.Document.Extension = extension;
                              }

                              var cardClip = await DeserializeDocumentBodyAsync(tempFile.Ref, context.cancellationToken);

                              using (var connection = await _localDatabaseService.LockConnectionAsync(context.cancellationToken))
                              using (var transaction = await connection.BeginTransactionAsync())
                              {
                                   await EnsureLocalDocumentAsync(connection.Connection, context.Document.Document);

                                   await _localDataRepository.MoveToDocumentFolderAsync(context.Document.Document, tempFile.Ref, context.cancellationToken);

                                   await transaction.CommitAsync();

                                   tempFile.Detach();
                              }

                              return cardClip;
                         }
                    });
               }
          }
        // from UserContext.39.cs
        async Task<StorageFile> IResourceResolver.TryGetDocumentThumbnailFileAsync(Document document, int size, int frameIndex, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            // Requests are keyed by local document id, size and frame index, so only concurrent
            // requests for the same thumbnail wait on one another.
            using (var syncToken = this._documentThumbnailDownloadSyncContext.GetToken(new ThumbnailKey(document.LocalId, size, frameIndex), progress: downloadProgress))
            using (await ConcurrentRestrictor.WaitAsync(((ISemaphoreToken)syncToken).Semaphore, cancellationToken))
            {
                // The generation is read before the database connection is locked, so the
                // connection is not held during that lookup.
                var generation = await this.TryGetDocumentThumbnailGenerationAsync(document.RemoteId, size, frameIndex, cancellationToken);

                SQLiteConnectionHandle connection = null;
                LocalDocumentThumbnail link = null;

                try
                {
                    connection = await this._localDatabaseService.LockConnectionAsync(cancellationToken);
                    link = await connection.Connection.FindAsync<LocalDocumentThumbnail>(entry => (entry.LocalDocumentId == document.LocalId && entry.FrameIndex == frameIndex && entry.ThumbnailSize == size));

                    // The cached copy is reused only when a record exists and either no remote
                    // generation was obtained (null) or it matches the stored one. Otherwise the
                    // code falls through to fetch a fresh copy.
                    if (link != null && (generation == null || generation.Value == link.Generation))
                    {
                        var file = await this._localDataRepository.TryGetDocumentThumbnailFileAsync(document, link.Extension, size, frameIndex, cancellationToken);
                        if (file != null)
                        {
                            // On a hit, the local document record is ensured inside a transaction
                            // before the cached file is returned.
                            using (var transaction = await connection.BeginTransactionAsync())
                            {
                                await this.EnsureLocalDocumentAsync(connection.Connection, document);
                                await transaction.CommitAsync();
                            }
                            return file;
                        }
                        // A record whose file no longer exists is deleted so later requests do not
                        // match it again.
                        using (var transaction = await connection.BeginTransactionAsync())
                        {
                            await connection.Connection.DeleteAsync<LocalDocumentThumbnail>(link.LocalId);
                            await transaction.CommitAsync();
                        }
                        link = null;
                    }
                }
                finally
                {
                    // The connection is released on every path, including cancellation and
                    // failure, before any temporary file is created.
                    if (connection != null)
                    {
                        connection.Dispose();
                    }
                }

                var thumbnailExtension = (string.Empty);

                return await DravoNia.Foundation.Awaitables.Using(
                    async () =>
                    {
                        return await this._localDataRepository.CreateUserTemporaryFileAsync(thumbnailExtension, cancellationToken);
                    }
                ).ProcessAsync<StorageFile>(
                    async tempFile =>
                    {
                        return (null);
                    }
                );
            }
        }
        // from UserContext.44.cs
        /// <summary>
        /// Returns the cached thumbnail when both its database record and its file exist. Otherwise
        /// it downloads the thumbnail into a temporary file and records it.
        /// </summary>
        async Task<StorageFile> IDocumentResolver.TryGetDocumentSnapshotThumbnailSourceFileCacheAsync(Document document, long snapshotId, ThumbnailSize size, uint frameIndex, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            // One semaphore per document, snapshot, size and frame key, so concurrent requests for
            // the same thumbnail wait here and only the first downloads it.
            using (var syncToken = this._documentSnapshotThumbnailDownloadSyncContext.GetToken(new ThumbnailSnapshotKey(document.LocalId, snapshotId, size, frameIndex), downloadProgress, null))
            using (await ((ISemaphoreToken)syncToken).Semaphore.WaitAsync(cancellationToken))
            {
                // Checked again under the semaphore, so a waiter that got in after another request
                // finished finds the cached file and skips a second download.
                var file = await this.TryGetDocumentThumbnailSnapshotFileCacheAsync(document, snapshotId, size, frameIndex, cancellationToken);
                if (file != null) return file;
                string thumbnailExtension = string.Empty;
                return await Awaitables.Using(async () =>
                {
                    return await this._localDataRepository.CreateUserTemporaryFileAsync(thumbnailExtension, cancellationToken);
                })
                .ProcessAsync(async tempFile =>
                {
                    // The download runs while the connection lock and the transaction are held. If
                    // the download throws or is cancelled, the commit is never reached and no
                    // record is written.
                    using (var db = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
                    using (var tran = await db.BeginTransactionAsync())
                    {
                        // Ensures the local document row exists in the same transaction that
                        // writes the thumbnail record.
                        await this.EnsureLocalDocumentAsync(db.Connection, document);

                        var rsp = await this._apiService.DownloadLargestDocumentSnapshotThumbnailAsync(document.RemotePath == null, document.RemoteDocumentId, snapshotId, tempFile.File.Path, downloadProgress, cancellationToken);

                        LocalDocumentSnapshotThumbnail localEntry;

                        localEntry = new LocalDocumentSnapshotThumbnail
                        {
                            LocalDocumentId = document.LocalId,
                            SnapshotId = snapshotId,
                            ThumbnailSize = size,
                            FrameIndex = (int)frameIndex,
                            Extension = thumbnailExtension ?? rsp.Extension,
                            UpdatedOn = DateTimeOffset.Now,
                        };
                        // Replace rather than insert, so a leftover record for the same thumbnail
                        // does not cause a duplicate.
                        await db.Connection.ReplaceAsync(localEntry);
                        await tran.CommitAsync();
                        return rsp.File;
                    }
                });
            }
        }
        // from UserContext.46.cs
        private async Task<StorageFile> TryGetDocumentPreviewImageAsync(Document document, int size, int frameIndex, DocumentThumbnailDownloadSyncContext.Progress downloadProgress, CancellationToken cancellationToken)
        {
            // Users without attachment support get null before any lock, database or network work.
            if (!_signedInUser.GetCapabilities().IsDocumentAttachmentSupported)
            {
                return null;
            }
            // Locking on one key per document, size and frame means concurrent requests for the
            // same preview run one at a time, so the server is asked only once per key.
            using (var syncToken = _documentAnnotationThumbnailDownloadSyncContext.GetToken(new ThumbnailKey(document.LocalId, size, frameIndex), downloadProgress))
            using (await syncToken.Semaphore.WaitAsync(cancellationToken))
            {
                // ローカルキャッシュの存在チェック
                using (var dbhandle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                {
                    var localThumbnail = await dbhandle.Connection.FindAsync<LocalDocumentAnnotationThumbnail>(entry => entry.LocalDocumentId == document.LocalId && entry.FrameIndex == frameIndex && entry.ThumbnailSize == size);
                    if (localThumbnail != null)
                    {
                        // This is a missing marker written when the server reported no image. It
                        // returns null without contacting the server for as long as the row stays.
                        if (localThumbnail.NotExist)
                        {
                            return null;
                        }
                        else
                        {
                            var localThumbnailFile = await _localDataRepository.TryGetAnnotationThumbnailFileAsync(document, localThumbnail.Extension, size, frameIndex, cancellationToken);
                            if (localThumbnailFile != null)
                            {
                                using (var tran = await dbhandle.BeginTransactionAsync())
                                {
                                    // The document row must exist alongside the cached thumbnail,
                                    // even when the image comes from disk.
                                    await EnsureLocalDocumentAsync(dbhandle.Connection, document);
                                    await tran.CommitAsync();
                                }
                                return localThumbnailFile;
                            }
                            else
                            {
                                // The row points to a file that is no longer on disk. Deleting the
                                // row lets the code below fetch the image again instead of
                                // returning null forever.
                                using (var tran = await dbhandle.BeginTransactionAsync())
                                {
                                    await dbhandle.Connection.DeleteAsync<LocalDocumentAnnotationThumbnail>(localThumbnail.LocalId);
                                    await tran.CommitAsync();
                                }
                            }
                        }
                    }
                }

                // フォルダーごとのロックの状態とかいろいろ考えると、ネットワーク経由かローカルキャッシュかどちらで取得できるかは事前に分からないので、ここで返すのでOK
                var thumbnailGeneration = await _remoteClientService.GetDocumentAnnotationThumbnailGenerationAsync(_signedInUser, document.RemoteId, size, frameIndex, cancellationToken);
                // A generation of zero or less means the server has no image. The missing marker
                // is stored so that later calls return null from the local row without asking the
                // server.
                if (thumbnailGeneration <= 0L)
                {
                    using (var dbhandle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                    {
                        using (var tran = await dbhandle.BeginTransactionAsync())
                        {
                            await EnsureLocalDocumentAsync(dbhandle.Connection, document);
                            // The empty extension and zero generation only fill the row; the true
                            // flag is what later calls read.
                            await EnsureLocalDocumentAnnotationThumbnailAsync(dbhandle.Connection, document, size, frameIndex, string.Empty, 0L, true);
                            await tran.CommitAsync();
                        }
                    }

                    return null;
                }

                // Image生成
                var thumbnailExtension = string.Empty;
                var imageFile = await Awaitables.Using(async () =>
                {
                    return await _localDataRepository.CreateUserTemporaryFileAsync(thumbnailExtension, cancellationToken);
                })
                .ProcessAsync(async tempFile =>
                {
                    // ※StorageFileでの取得は、現時点ではImageMagickでのサムネイル生成を実装してから有効になる
                    var preferredStorageItemAccess = UserTemporaryFileStorageItemAccess.Buffered;

                    // ネットワークから取得してファイルに保存。
                    await _remoteClientService.DownloadDocumentAnnotationThumbnailAsync(_signedInUser, document.RemoteId, tempFile.Path, size, frameIndex, preferredStorageItemAccess, downloadProgress.AmountOfDataTransferredSelectorOfReceivedBytes, cancellationToken);

                    // ローカルキャッシュに保存
                    return await CacheToLocalDatabase(async dbHandle =>
                    {
                        // The row is keyed by the server generation, so a newer generation on the
                        // server leads to a new cached file instead of reusing an older one.
                        var localThumbnail = await EnsureLocalDocumentAnnotationThumbnailAsync(dbHandle.Connection, document, size, frameIndex, thumbnailExtension, thumbnailGeneration, false);

                        // 他のスレッドでキャッシュされたかもしれないので
                        if (!localThumbnail.HasFile(size, frameIndex, thumbnailExtension, thumbnailGeneration))
                        {
                            // いったんローカルキャッシュ
                            await _localDataRepository.MoveDocumentAnnotationThumbnailAsync(localThumbnail, size, frameIndex, thumbnailExtension, thumbnailGeneration, tempFile.Path);
                        }

                        // ローカルキャッシュされかもしれないので改めて参照
                        var cachedImageFile = _localDataRepository.TryGetDocumentAnnotationThumbnailFile(localThumbnail, size, frameIndex, thumbnailExtension, thumbnailGeneration);

                        // This may be null if the file could not be found after the move.
                        return cachedImageFile;
                    });
                });

                return imageFile;
            }
        }
        // from UserContext.56.cs
        /// <summary>
        /// Returns one icon-size thumbnail file per PDF page, in page order. A page with a cached
        /// thumbnail reuses it; any other page is rendered now into a temporary JPEG that is not
        /// registered in the database. Non-PDF files only get a cached thumbnail for index 0, or an
        /// empty sequence.
        /// </summary>
        async Task<IEnumerable<StorageFile>> IDocumentResolver.ResolveThumbnailsFilesAsync(IStorageFile file, Asset asset, CancellationToken cancellationToken)
        {
            // -------------------------------------
            // サムネイル・ファイル置き場の準備
            // -------------------------------------

            if (string.Equals(file.FileType, ".pdf", System.StringComparison.OrdinalIgnoreCase))
            {
                var list = new List<StorageFile>();
                // The document stays loaded for the whole loop because every uncached page is
                // taken from it by index.
                var pdf = await PdfDocument.LoadFromFileAsync(file).AsTask(cancellationToken);
                var pageCount = pdf.PageCount;

                // -------------------------------------
                // 表紙の作成
                // -------------------------------------

                for (var i = 0u; i < pageCount; i++)
                {
                    // The connection lock is scoped to the lookup alone and released before any
                    // rendering, so slow page rendering never holds the database.
                    using (var sqlite = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                    {
                        // The page index is stored as int, so the unsigned loop counter is cast;
                        // page i maps to thumbnail index i.
                        var localAssetThumbnail = await sqlite.Connection.FindAssetThumbnailAsync(asset.LocalId, (int)i, ThumbnailSize.Icon);
                        if (localAssetThumbnail != null)
                        {
                            // A database row alone is not enough: the file must also exist,
                            // otherwise the page falls through and is rendered again.
                            var thumbnailFile = await _localDataRepository.TryGetAssetThumbnailFileAsync(asset, localAssetThumbnail.Extension, ThumbnailSize.Icon, i, cancellationToken);
                            if (thumbnailFile != null)
                            {
                                list.Add(thumbnailFile);
                                // サムネイルファイルが見つかったら、前へ
                                continue;
                            }
                        }
                    }

                    // -------------------------------------
                    // QuataTix上のサムネイルファイルがないので、作成する
                    // -------------------------------------
                    var page = pdf.GetPage(i);

                    try
                    {
                        // The full-size bitmap lives only in memory and is discarded after each
                        // page once the icon has been written.
                        using (var fullSizeStream = new InMemoryRandomAccessStream())
                        {
                            // -------------------------------------
                            // 指定された面積内に収める
                            // -------------------------------------

                            async Task CreateThumbnailFileAsync(TemporaryFile tempFile)
                            {
                                using (var stream = await tempFile.Ref.OpenAsync(FileAccessMode.ReadWrite).AsTask(cancellationToken))
                                {
                                    await ImageUtils.FitWithinAreaAsync(ThumbnailSpecifications.GetThumbnailArea(ThumbnailSize.Icon), fullSizeStream, BitmapEncoder.JpegEncoderId, stream, cancellationToken);
                                    await stream.FlushAsync();
                                }

                                // Detach keeps the temporary file alive after the Using scope
                                // disposes its wrapper, so the caller owns the returned file.
                                list.Add(tempFile.Detach());
                            }

                            // -------------------------------------
                            // PDFをBMPにレンダリング (フルサイズ)
                            // ※ JPEGにすると、ストリームが１枚目のページ以降、書き込まれない……不明
                            // -------------------------------------

                            var options = new PdfPageRenderOptions() { BitmapEncoderId = BitmapEncoder.BmpEncoderId };
                            await page.RenderToStreamAsync(fullSizeStream, options);
                            await fullSizeStream.FlushAsync();
                            // Rendering leaves the position at the end; without rewinding,
                            // FitWithinAreaAsync would read no image data.
                            fullSizeStream.Seek(0);

                            // The temporary file is created, filled by CreateThumbnailFileAsync
                            // and then released; only a detached file survives.
                            await Awaitables.Using<TemporaryFile>(async () => await CreateUserTemporaryFileAsync(".jpg", cancellationToken)).ProcessAsync(CreateThumbnailFileAsync);
                        }
                    }
                    finally
                    {
                        // Each page is disposed even when rendering or encoding fails, so an
                        // exception does not leak the page.
                        page.Dispose();
                    }
                }

                return list;
            }
            else
            {
                // Only index 0 is consulted; nothing is generated for non-PDF files.
                using (var sqlite = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                {
                    var localAssetThumbnail = await sqlite.Connection.FindAssetThumbnailAsync(asset.LocalId, 0, ThumbnailSize.Icon);
                    if (localAssetThumbnail != null)
                    {
                        var thumbnailFile = await _localDataRepository.TryGetAssetThumbnailFileAsync(asset, localAssetThumbnail.Extension, ThumbnailSize.Icon, 0, cancellationToken);
                        if (thumbnailFile != null)
                        {
                            return new []{ thumbnailFile };
                        }
                    }
                    return Enumerable.Empty<StorageFile>();
                }
            }
        }
        // from UserContext.Thumbnail.files.cs
        /// <summary>
        /// Same per-page scheme as the document resolver, but for a group of asset files sharing
        /// one key. Missing pages get an AssetFile row and their icon is moved into the user's
        /// asset thumbnail folder.
        /// </summary>
        async Task<IEnumerable<StorageFile>> IAssetResolver.ResolveThumbnailsFilesAsync(IStorageFile file, IGrouping<System.Guid, AssetFile> groupingAssets, CancellationToken cancellationToken)
        {
            // -------------------------------------
            // サムネイル・ファイル置き場の準備
            // -------------------------------------

            var list = new List<StorageFile>();

            // Thumbnails for the whole group are stored under the first asset; an empty group
            // would make First throw.
            var firstAsset = groupingAssets.First().Asset;
            if (string.Equals(file.FileType, ".pdf", System.StringComparison.OrdinalIgnoreCase))
            {
                // Keyed by FileIndex, so two entries with the same index make ToDictionary throw
                // before any page is processed.
                var assetFilesDictionary = groupingAssets.ToDictionary(k => k.FileIndex);
                var pdf = await PdfDocument.LoadFromFileAsync(file).AsTask(cancellationToken);
                var pageCount = pdf.PageCount;

                // -------------------------------------
                // 表紙の作成
                // -------------------------------------

                for (var i = 0u; i < pageCount; i++)
                {
                    using (var sqlite = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                    {
                        // Cached lookups use the first asset's local id, while the non-PDF branch
                        // looks up by the group key.
                        var localAssetThumbnail = await sqlite.Connection.FindAssetThumbnailAsync(firstAsset.LocalId, (int)i, ThumbnailSize.Icon);
                        if (localAssetThumbnail != null)
                        {
                            var thumbnailFile = await _localDataRepository.TryGetAssetThumbnailFileAsync(firstAsset, localAssetThumbnail.Extension, ThumbnailSize.Icon, i, cancellationToken);
                            if (thumbnailFile != null)
                            {
                                list.Add(thumbnailFile);
                                // サムネイルファイルが見つかったら、前へ
                                continue;
                            }
                        }
                    }

                    // -------------------------------------
                    // QuataTix上のサムネイルファイルがないので、作成する
                    // -------------------------------------
                    var page = pdf.GetPage(i);

                    try
                    {
                        AssetFile assetFile;
                        // Pages with no existing AssetFile get a new one for index i, so every
                        // rendered page ends up with a row.
                        if (!assetFilesDictionary.TryGetValue(i, out assetFile))
                        {
                            assetFile = new AssetFile(firstAsset.GuardedId, i);
                        }
                        // The row is written under its own short lock before rendering, so it
                        // exists even if the thumbnail creation below throws.
                        using (var handle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                        {
                            await handle.Connection.InsertOrReplaceEntityAsync(assetFile);
                        }

                        using (var fullSizeStream = new Windows.Storage.Streams.InMemoryRandomAccessStream())
                        {
                            // -------------------------------------
                            // 指定された面積内に収める
                            // -------------------------------------

                            async Task CreateThumbnailFileAsync(TemporaryFile tempFile)
                            {
                                using (var stream = await tempFile.Ref.OpenAsync(FileAccessMode.ReadWrite).AsTask(cancellationToken))
                                {
                                    await ImageUtils.FitWithinAreaAsync(ThumbnailSpecifications.GetThumbnailArea(ThumbnailSize.Icon), fullSizeStream, BitmapEncoder.JpegEncoderId, stream, cancellationToken);
                                    await stream.FlushAsync();
                                }

                                // The JPEG is moved into the user's thumbnail folder for page i
                                // before being handed out, so the returned file refers to its
                                // final location.
                                await MoveToUserAssetThumbnailFolderAsync(firstAsset, tempFile.Ref, ThumbnailSize.Icon, i, cancellationToken);

                                // Detach stops the Using scope from deleting the file that was
                                // just moved.
                                list.Add(tempFile.Detach());
                            }

                            // -------------------------------------
                            // PDFをBMPにレンダリング (フルサイズ)
                            // ※ JPEGにすると、ストリームが１枚目のページ以降、書き込まれない……不明
                            // -------------------------------------

                            var options = new Windows.Data.Pdf.PdfPageRenderOptions() { BitmapEncoderId = BitmapEncoder.BmpEncoderId };
                            await page.RenderToStreamAsync(fullSizeStream, options);
                            await fullSizeStream.FlushAsync();
                            // Rewind so the resize reads the bitmap from its first byte.
                            fullSizeStream.Seek(0);

                            await Awaitables.Using<TemporaryFile>(async () => await CreateUserTemporaryFileAsync(".jpg", cancellationToken)).ProcessAsync(CreateThumbnailFileAsync);
                        }
                    }
                    finally
                    {
                        // Disposed in finally so that a failed render or database write still
                        // releases the page.
                        page.Dispose();
                    }
                }
            }
            else
            {
                using (var sqlite = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                {
                    // Non-PDF groups only check index 0 and never render anything; a miss returns
                    // the empty list.
                    var localAssetThumbnail = await sqlite.Connection.FindAssetThumbnailAsync(groupingAssets.Key, 0, ThumbnailSize.Icon);
                    if (localAssetThumbnail != null)
                    {
                        var thumbnailFile = await _localDataRepository.TryGetAssetThumbnailFileAsync(firstAsset, localAssetThumbnail.Extension, ThumbnailSize.Icon, 0, cancellationToken);
                        if (thumbnailFile != null)
                        {
                            return new[] { thumbnailFile };
                        }
                    }
                }
            }

            return list;
        }
        // from UserContext.57.cs
        async Task<IEnumerable<StorageFile>> IResourceResolver.GetResourcesAsync(IGrouping<Guid, AssetFile> groupingAssets, IStorageFile file, CancellationToken cancellationToken)
        {
            // Only entries that have a thumbnail are kept, keyed by frame index. ToDictionary
            // throws on a repeated FrameIndex, so the comparer has to fold duplicates that share a
            // frame.
            var thumbnails = groupingAssets.Where(entry => entry.HasThumbnail).Distinct(new LocalAssetFileEqualityComparer()).ToDictionary(entry => entry.FrameIndex);
            if (0 < thumbnails.Count)
            {
                // The file type comparison ignores case, so ".PDF" also takes the per-page path.
                if (string.Equals(file.FileType, ".pdf", StringComparison.OrdinalIgnoreCase))
                {
                    var firstAsset = groupingAssets.First().Asset;
                    var document = await PdfDocument.LoadFromFileAsync(file).AsTask(cancellationToken);
                    var pageCount = document.PageCount;
                    var list = new List<StorageFile>();
                    // Pages are walked in order, so the returned list follows page order for pages
                    // whose stored thumbnail could be found. A page that has to be rendered adds
                    // nothing to the list.
                    for (uint i = 0; i < pageCount; ++i)
                    {
                        // A page missing from the dictionary, or one whose thumbnail row or file
                        // is missing, falls through to rendering.
                        if (thumbnails.TryGetValue(i, out var entry))
                        {
                            // The connection lock is held only for the lookup of this one page and
                            // is released before any rendering starts.
                            using (var handle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                            {
                                var thumbnail = await handle.Connection.FindAssetThumbnailAsync(entry.Asset.LocalId, (int)i, ThumbnailSize.Normal);
                                if (null != thumbnail)
                                {
                                    var image = await _localDataRepository.TryGetAssetThumbnailFileAsync(entry.Asset, thumbnail.Extension, ThumbnailSize.Normal, i, cancellationToken);
                                    if (null != image)
                                    {
                                        list.Add(image);
                                        // Skips rendering for this page once its stored thumbnail
                                        // has been added.
                                        continue;
                                    }
                                }
                            }
                        }

                        using (var page = document.GetPage(i))
                        using (var fullSizeStream = new InMemoryRandomAccessStream())
                        {
                            // The page is rendered to BMP in memory first, and the resize below
                            // reads from that stream.
                            var options = new PdfPageRenderOptions { BitmapEncoderId = BitmapEncoder.BmpEncoderId };
                            await page.RenderToStreamAsync(fullSizeStream, options);
                            await fullSizeStream.FlushAsync();
                            // The stream position must be back at zero after writing, otherwise
                            // the transform would read from the end and see no data.
                            fullSizeStream.Seek(0);
                            await Awaitables.Using(() => new TemporaryFile(IndividualFileExtension.Bmp, cancellationToken)).ProcessAsync(async newImageFile =>
                            {
                                using (var destination = await newImageFile.TryOpenAsync(cancellationToken))
                                using (var transaction = GraphicsTransform.CreateFromStreams(fullSizeStream, destination))
                                {
                                    // The shrunk image is 320 by 240 with bilinear filtering.
                                    transaction.AddResize(320, 240, InterpolationMode.Bilinear);
                                    await transaction.ExecuteAsync(cancellationToken);
                                }
                            });
                        }
                    }

                    return list;
                }
                else if (1 == thumbnails.Count)
                {
                    var thumbnail = thumbnails.First();
                    var asset = thumbnail.Value;
                    // Only frame 0 is looked up. Any other single frame yields an empty result.
                    if (0 == asset.FrameIndex)
                    {
                        using (var handle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                        {
                            var thumbnailInfo = await handle.Connection.FindAssetThumbnailAsync(asset.Asset.LocalId, (int)asset.FrameIndex, ThumbnailSize.Normal);
                            if (null != thumbnailInfo)
                            {
                                var pdf = await _localDataRepository.TryGetAssetThumbnailFileAsync(asset.Asset, thumbnailInfo.Extension, ThumbnailSize.Normal, asset.FrameIndex, cancellationToken);
                                if (null != pdf)
                                    return new[] { pdf };
                            }
                        }
                    }
                }
            }

            return Enumerable.Empty<StorageFile>();
        }
        // from UserContext.57.cs
        async Task<List<IGrouping<Guid, AssetFile>>> IAssetResolver.GetUploadingAssetsAsync(IEnumerable<ICard> cards, CancellationToken cancellationToken)
        {
            // The cards are materialized once, so the sync step and the query below read the same
            // sequence.
            var list = cards as IList<ICard> ?? cards.ToList();

            using (var handle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                // Syncing clip assets runs inside one transaction and commits before the query.
                // Assets with no remote id are then read after that sync.
                using (var transaction = await handle.BeginTransactionAsync())
                {
                    await SynchronizeAssetInClipAsync(handle.Connection, list, cancellationToken);
                    await transaction.CommitAsync();
                }

                // Groups each attachment that has no remote id (Guid.Empty) by its local asset id.
                // Each group is one upload.
                return
                    (from card in list
                     from entry in card.Assets
                     where (Guid.Empty == entry.Asset.RemoteId)
                     group entry by entry.Asset.LocalId).ToList();
            }
        }
        // from UserContext.57.cs
        async Task IUserContext.SynchronizeAssetsAsync(List<IGrouping<Guid, AssetFile>> uploadingAssetGroup, IProgress<UploadProgressInfo> progress, CancellationToken cancellationToken)
        {
            using (var syncToken = progress.BeginRecordProgress<UploadProgressInfo>())
            {
                // Runs one task per group. The group's index and the total count feed the progress
                // reports.
                await syncToken.TaskList(uploadingAssetGroup.Count, async assetIndex =>
                {
                    var groupingAssets = uploadingAssetGroup[assetIndex];
                    // The connection lock is held for the whole upload of this asset, including
                    // the cache updates after commit.
                    using (var handle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                    {
                        AssetUploadPackage package;
                        Guid remoteId;
                        DateTime lastUpdated;
                        using (var transaction = await handle.BeginTransactionAsync())
                        {
                            // The local id is expected to resolve; the null-forgiving operator
                            // means a missing asset fails at .Asset.
                            var asset = (await handle.Connection.FindAssetAsync(groupingAssets.Key, AssetLoadOptions.Default))!.Asset;
                            var file = (await GetUserFilesAsync(asset, AssetResourceKind.All, cancellationToken)).First();
                            var options = new StorageOptions(_configuration.GetAssetContent(asset.RemoteId).TableUriWithSasToken, _configuration.MaxAssetUploadChunkSize);
                            using var reporter = new AuthenticatedProvider(this);
                            package = reporter.CreateAssetUploadPackage(_localDataRepository, file, options, AzureStorageMode.Append);
                            // Progress is reported per asset as (total groups, index, percent of
                            // this asset transferred).
                            reporter.Progress = new Progress<AmountOfDataTransferred>(transferred => syncToken.Progress.Report(new UploadProgressInfo(uploadingAssetGroup.Count, assetIndex, transferred.Percentage)));
                            remoteId = await reporter.UploadAssetAsync(package, asset);
                            // The asset is marked distributed as soon as the upload returns a
                            // remote id. It is marked again below with the lastUpdated value that
                            // may have been refreshed inside the loop.
                            await handle.Connection.UpdateAssetAsDistributed(asset.LocalId, remoteId, lastUpdated = await handle.Connection.GetLastUpdatedAsync(cancellationToken));
                            var gen = (await handle.Connection.FetchAssetThumbnailAsync(asset.LocalId, (int)AssetThumbnailSize.Normal))?.FrameIndex ?? 0;
                            foreach (var gp in groupingAssets)
                            {
                                if (gp.ClipItem?.RemoteAssetId == asset.LocalId)
                                    await handle.Connection.UpdateClipItemAsDistributed(gp.ClipItem.LocalId, remoteId);
                                // Only the entry at the stored Normal thumbnail's frame moves its
                                // thumbnail, and each move takes a fresh lastUpdated.
                                if (gp.FrameIndex == gen)
                                    await _localDataRepository.MoveAssetThumbnailAsync(asset.LocalId, remoteId, lastUpdated = await handle.Connection.GetLastUpdatedAsync(cancellationToken));
                            }
                            await handle.Connection.UpdateAssetAsDistributed(asset.LocalId, remoteId, lastUpdated);

                            // The database changes become visible only after this commit. The
                            // in-memory caches are updated afterwards.
                            await transaction.CommitAsync();
                        }

                        var assetId = new PublishedAssetId(groupingAssets.Key, remoteId);
                        // Caches the local-to-remote id mapping so later lookups use the new
                        // remote id.
                        _publishedAssetIdCache[assetId.LocalId] = assetId.RemoteId;
                        // Every cached card that holds this asset is rebuilt with the published
                        // id.
                        foreach (var card in _cardCache.Range(entry => entry.Value.Item.Assets.Any(gp => gp.Asset.LocalId == groupingAssets.Key)).Select(entry => entry.Value))
                            _cardCache[card.Key] = new CardCacheEntry(card.Item, assetId);

                        foreach (var grouping in GetUploadingAssetGroup())
                        {
                            if (grouping.Key == groupingAssets.Key)
                            {
                                var fetchResult = await handle.Connection.FetchAssetThumbnailAsync(groupingAssets.Key, (int)AssetThumbnailSize.Normal);
                                if (null != fetchResult)
                                {
                                    var thumbnail = await _localDataRepository.TryGetAssetThumbnailFileAsync(new Asset(groupingAssets.Key, remoteId), fetchResult.Extension, ThumbnailSize.Normal, fetchResult.FrameIndex, cancellationToken);
                                    if (null != thumbnail)
                                        await handle.Connection.ReplaceAssetFilesAsync(grouping.First().Asset.RemoteId, thumbnail, cancellationToken);
                                }

                                // Stops after the first group matching this asset's local id.
                                break;
                            }
                        }
                    }
                });
            }
        }
        // from UserContext.Document.cs
		async Task<StorageFile> IAssetResolver.TryGetDocumentAnnotationThumbnailFileAsync(Document document, ThumbnailSize size, uint frameIndex, bool isImmutable, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
		{
			// Immutable thumbnails take their own path; only mutable ones are downloaded here on
			// every call.
			if (isImmutable)
			{
				return await this.TryGetImmutableDocumentAnnotationThumbnailFileAsync(document, size, frameIndex, cancellationToken, downloadProgress);
			}

			return await RunDownloadAsync(() => this.DownloadDocumentAnnotationThumbnailAsync(document, size, frameIndex, cancellationToken, downloadProgress), cancellationToken);
		}
        // from UserContext.LocalData.cs
		/// <summary>
		/// ファイルの拡張子を元にローカルフォルダに格納し、アセットのローカルサムネイルを保存します。
		/// </summary>
		async Task<string> IDocumentResolver.ResolveRemoteAssetIconFile(Asset asset, IStorageFile file, uint frameIndex, ThumbnailSize size, CancellationToken cancellationToken)
		{
			// Holds the database lock for the whole insert-and-move, so no other caller can touch
			// the thumbnail table in between. The transaction makes the inserted record roll back
			// if the file move fails or the token is cancelled.
			using(var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
			using(var transaction = await connection.BeginTransactionAsync())
			{
				// Each call makes a new record with a fresh LocalId, so repeated calls for the
				// same asset, frame and size add duplicate rows.
				var thumbnail = new Models.LocalAssetThumbnail {
					LocalId = Guid.NewGuid(),
					LocalAssetId = asset.LocalId,
					Extension = file.FileType,
					FrameIndex = (int)frameIndex,
					ThumbnailSize = size,
				};

				// データベースレコードを登録
				await connection.Connection.InsertAsync(thumbnail);

				// 対応したローカルファイルに移動
				await _localDataRepository.MoveToAssetThumbnailFolderAsync(asset, file, size, frameIndex, cancellationToken);
				// Commit comes only after the file has been moved, so a committed record always
				// has its file in the thumbnail folder.
				await transaction.CommitAsync();
				// Returns the file's extension, not a path; the stored record keys the thumbnail
				// by asset, frame index and size.
				return file.FileType;
			}
		}
        // from UserContext.ResourceResolver.cs
		async Task IDocumentPublisher.ExportSharingDataToLocalFileAndRaiseBeginOpen(
			Models.Cards.CardClip.IShareableData shareableData)
		{
			using (TemporaryFile clipFile = await this._localDataRepository.CreateUserTemporaryFileAsync(".json"))
			{
				await shareableData.ExportToLocalFile(clipFile.Ref);
				this.OpeningShareableDataPublisher.BeginOpenFileContentRequest(clipFile);

				try
				{
					// Once detached, the file is left for the opened content request; if detaching
					// throws, the file is disposed here and the exception rethrown.
					clipFile.Detach();
				}
				catch
				{
					await clipFile.DisposeAsync();
					throw;
				}
			}
		}
        // from UserContext.TemporaryFile.cs
		/// <summary>
		/// Returns the stored thumbnail file; the caller still owns tempFile unless it is detached
		/// here.
		/// </summary>
		private async Task<StorageFile> SynchronizeAsync( RemoteDocumentInfo document, ThumbnailSize size, int frameIndex, string directUrl, string thumbnailExtension, TemporaryFile tempFile, IProgressSemaphoreToken<AmountOfDataTransferred> syncToken, CancellationToken cancellationToken )
		{
			IResponseInformation responseInfo = null;
			try
			{
				// Download the response content as a temporary file.
				responseInfo = await _remoteClientService.DirectDownloadAsync( directUrl, tempFile.Ref, cancellationToken, syncToken.Progress );

				// Update the thumbnail-extension if the server has reported the actual extension of the thumbnail.
				string responseExtension;
				// The extension from Content-Disposition overrides the requested one, and both the
				// database row and the moved file name use it.
				if( HttpAccessExtension.TryGetExtensionFromContentDisposition( responseInfo.Headers, out responseExtension ) )
					thumbnailExtension = responseExtension;

				SQLiteConnectionHandle connectionHandle = null;
				try
				{
					// The connection stays locked until the move and commit finish, so no other
					// writer interleaves with this transaction.
					connectionHandle = await _localDatabaseService.LockConnectionAsync( cancellationToken );

					SQLiteTransaction transaction = null;
					try
					{
						transaction = await connectionHandle.BeginTransactionAsync();

						// Ensure local Document saved.
						await EnsureLocalDocumentAsync( connectionHandle.Connection, document.Document );

						// Ensure local Document-Annotation-Thumbnail saved.
						await EnsureLocalDocumentAnnotationThumbnailAsync( connectionHandle.Connection, document.Document, size, frameIndex, thumbnailExtension, document.DirectAnnoThumbnailUrls.Generation, false );
						// The file is moved before commit, so a move failure leaves the
						// transaction uncommitted and its disposal discards both database rows.
						await _localDataRepository.OverwriteAnnotationThumbnailFileToTemporaryFileAsync( document.Document, tempFile.Ref, thumbnailExtension, size, frameIndex, cancellationToken );

						await transaction.CommitAsync();

						// Detaching hands the moved file to the caller; only this path detaches,
						// so on any earlier failure tempFile keeps its ownership.
						return tempFile.Detach();	// Document has been successfully synchronized.
					}
					finally
					{
						// Disposing a transaction that was never committed is expected to roll it
						// back, undoing the document and thumbnail rows.
						if( transaction != null )
							transaction.Dispose();
					}
				}
				finally
				{
					if( connectionHandle != null )
						connectionHandle.Dispose();
				}
			}
			finally
			{
				if( responseInfo != null )
					responseInfo.Dispose();
			}
		}
    }
}

namespace QuataTix.Services.Sessions
{
    partial class UserContext
    {

        async Task<TemporaryFile> CreateTemporaryDocumentFileAsync(CardClip clip, CancellationToken cancellationToken)
        {
            return await _temporaryFileFactory.SaveAsTextAsync(clip, ".json", cancellationToken);
        }

        async Task<CardClip> DeserializeDocumentBodyAsync(IStorageFile documentFile, CancellationToken cancellationToken)
        {
            using (var json = await documentFile.OpenAsTextReaderAsync(cancellationToken))
            {
                return await CardClip.ReadFromAsync(json);
            }
        }

        // From UserContext.2.cs: TryGetMaterialBoxContentsAsync and AddMaterialBoxSubfolderAsync, another version (a MaterialBoxFolder/MaterialBoxFile database and remote calls that exist nowhere); the built bodies are PrepareMaterialBoxContentsAsync and AddMaterialBoxFolderAsync in UserContext.13.cs.

        /// <summary>
        /// Loads one material box folder from the server and stores its subfolders and files
        /// locally. null means the root folder (id 0). The root path runs all inserts and then
        /// throws NotSupportedException before the commit, so those rows are not committed.
        /// </summary>
        public async Task<MaterialBoxContents> TryGetMaterialBoxContentsAsync(MaterialBoxFolder folder, CancellationToken cancellationToken)
        {
            // Id 0 asks the server for the root folder.
            var c = await _remoteClientService.ListMaterialBoxContentsAsync(_signedInUser, (folder != null) ? folder.Id : 0, cancellationToken);
            // A null result skips all database work and returns null.
            if (c != null)
            {
                // Synchronous connection, unlike the course paths.
                using (var connection = _signedInUser.OpenConnection())
                {
                    // One transaction for folders, files and the folder flag.
                    connection.StartTransaction();

                    // フォルダを記録
                    var remoteFolders = c.Folders;
                    if (remoteFolders != null)
                    {
                        foreach (var remoteFolder in remoteFolders)
                        {
                            // Debug-only checks: a folder must be non-null and have a positive id.
                            Debug.Assert(remoteFolder != null);
                            Debug.Assert(remoteFolder.DocumentGroupId > 0);
                            // The folder's local key is DocumentGroupId.
                            var localFolder = connection.Find<MaterialBoxFolder>(remoteFolder.DocumentGroupId);
                            if (localFolder == null)
                            {
                                localFolder = new MaterialBoxFolder();
                                localFolder.InitializeBase();
                                localFolder.SetRemote(remoteFolder);
                                connection.Insert(localFolder);
                            }
                            else if (!MaterialBoxFolderEqualityComparer.Default.Equals(localFolder, remoteFolder))
                            {
                                localFolder.SetRemote(remoteFolder);
                                connection.Update(localFolder);
                            }
                        }
                    }

                    // 文書を記録
                    var remoteFiles = c.Files;
                    if (remoteFiles != null)
                    {
                        foreach (var remoteFile in remoteFiles)
                        {
                            // Debug-only checks: a file must be non-null and have a positive id.
                            Debug.Assert(remoteFile != null);
                            Debug.Assert(remoteFile.DocumentId > 0);
                            // The file's local key is DocumentId.
                            var localFile = connection.Find<MaterialBoxFile>(remoteFile.DocumentId);
                            if (localFile == null)
                            {
                                localFile = new MaterialBoxFile();
                                localFile.InitializeBase();
                                localFile.SetRemote(remoteFile);
                                connection.Insert(localFile);
                            }
                            else if (!MaterialBoxFileEqualityComparer.Default.Equals(localFile, remoteFile))
                            {
                                localFile.SetRemote(remoteFile);
                                connection.Update(localFile);
                            }
                        }
                    }

                    // フォルダを記録
                    if (folder != null)
                    {
                        // Marks the folder's contents as loaded once, in the same transaction as
                        // its children.
                        folder.IsFilled = true;
                        connection.Update(folder);
                    }
                    else
                    {
                        throw new NotSupportedException("root folder");
                    }

                    // A cancel here discards all rows of this call.
                    cancellationToken.ThrowIfCancellationRequested();
                    try
                    {
                        connection.Commit();
                    }
                    catch (SQLiteException ex)
                    {
                        // A commit failure is passed on as cancellation, with the SQLite error as
                        // the inner exception.
                        throw new CanceledException(ex.Message, ex);
                    }
                }
            }
            return c;
        }

        /// <summary>
        /// Creates a subfolder on the server and then records it locally. null destination means
        /// the root (id 0).
        /// </summary>
        public async Task<MaterialBoxFolder> AddMaterialBoxSubfolderAsync(MaterialBoxFolder toFolder, string name, CancellationToken cancellationToken)
        {
            // サーバを介して登録
            var remoteFolder = await _remoteClientService.AddMaterialBoxSubfolderAsync(_signedInUser,
                (toFolder != null) ? toFolder.Id : 0,
                name,
                cancellationToken
            );
            // Debug-only check; in release builds a null reply reaches SetRemote.
            Debug.Assert(remoteFolder != null);

            // データベースに記録
            using (var connection = _signedInUser.OpenConnection())
            {
                // Always inserted as a new row. Calling this twice for the same server folder
                // would try to insert the same key twice.
                var localFolder = new MaterialBoxFolder();
                localFolder.InitializeBase();
                localFolder.SetRemote(remoteFolder);
                connection.Insert(localFolder);
                // The row is inserted without a transaction.
                return localFolder;
            }
        }

        // From UserContext.2.cs: EnsureLocalAssetAsync, another version (Asset.IsLocal/DownloadUri/SetLocal, FileIOCompat, SessionService exist nowhere); the built body is RecordLocalAssetAsync in UserContext.14.cs.

        /// <summary>
        /// Makes an asset's file available locally. Attachments are downloaded into the user
        /// directory; all other assets are taken from the bundled file cache and renamed. The asset
        /// row is written in a transaction at the end. forceExtensionOverride is not read.
        /// </summary>
        private async Task EnsureLocalAssetAsync(SQLiteConnection connection, Asset asset, bool forceExtensionOverride)
        {
            // Local assets need no work.
            if (asset.IsLocal)
                return;

            // check naming
            var localFileName = asset.Name;
            // The row is saved with LocalFileName set to the asset name. Then the in-memory field
            // is reset to null, so the object and the row differ until the next load.
            if (!string.Equals(asset.LocalFileName, localFileName, StringComparison.Ordinal))
            {
                asset.LocalFileName = localFileName;
                connection.Update(asset);
                asset.LocalFileName = null;
            }

            // Used only as a label in the debug output.
            const string sourcePropertyName = "Services.UserContext.GetAssetFileAsync";

            if (asset.IsAttachment)
            {
                // The target path is fixed before the download: the asset name under the user
                // directory, or a path derived from the URI when the name is null.
                var source = asset.DownloadUri;
                string destinationPath;
                if (localFileName != null)
                    destinationPath = Path.Combine(_signedInUser.UserDirectory.Path, localFileName);
                else
                    destinationPath = _signedInUser.UserDirectory.GetDownloadDestination(source);
                Debug.WriteLine("{0} from {1} to {2}", sourcePropertyName, source, destinationPath);

                // CancellationToken.None: the download cannot be cancelled once started.
                await RunDownloadAsync(async delegate
                {
                    // 署名をつける
                    var storageFile = await FileIOCompat.TryDownloadAsync(source, destinationPath);
                    // Debug-only; in release a null file reaches SetLocal.
                    Debug.Assert(storageFile != null);

                    // 再ダウンロードの準備
                    asset.SetExpiry();
                    asset.SetLocal(storageFile, source);
                    // The row write is wrapped in its own transaction.
                    connection.RunInTransaction(delegate
                    {
                        // assumed attached
                        asset.ForceUpdate(_signedInUser, connection);
                    });
                }, CancellationToken.None);
            }
            else
            {
                // generate
                var destinationPath = await TemporaryFile.Factory.CreateTemporaryFileDestinationAsync(this, NameCollisionOption.ReplaceExisting);
                // ReplaceExisting lets a leftover temporary file be overwritten.
                var storageFile = await SessionService.Current.BundledFileCache.GetAsync(asset.DownloadUri, destinationPath);
                Debug.Assert(storageFile != null);
                // The query part is dropped from the recorded source. Example: a URI with "?v=2"
                // is stored without it.
                asset.SetLocal(storageFile, new Uri(asset.DownloadUri.GetLeftPart(UriPartial.Path)));

                // update and rename
                await asset.LoadStorageFileRecordAsync();
                {
                    // Cast to StorageFile because RenameAsync is needed.
                    var originalStorageFile = (StorageFile)asset.StorageFile;

                    var extension = Path.GetExtension(originalStorageFile.Name);
                    // The file keeps its cached extension but takes the asset's name. Example:
                    // NameWithoutExtension "notes" with a cached "x.pdf" gives "notes.pdf". On a
                    // name clash a unique name is generated.
                    await originalStorageFile.RenameAsync(Path.ChangeExtension(asset.NameWithoutExtension, extension), NameCollisionOption.GenerateUniqueName);

                    // Set again because the rename can change the file's name and path.
                    asset.SetLocal(originalStorageFile);
                }

                // postdownload
                connection.RunInTransaction(delegate
                {
                    // assumed attached
                    asset.ForceUpdate(_signedInUser, connection);
                });
            }
        }

        // From UserContext.3.cs: TryListNoteHeadersAsync(SQLiteConnection, Guid, CancellationToken), another version (ApiRequests, ConnectionContext exist nowhere); the built twin is TryListNoteHeadersAsync(Guid, SQLiteConnection, CancellationToken) in UserContext.21.cs.

		/// <exception cref="HttpRequestAggregateException"/>
		/// <exception cref="DatabaseAggregateException"/>
		/// <exception cref="SqlPerformanceMaintainanceInProgressException"/>
		/// <exception cref="CourseNotFoundException"/>
		/// <exception cref="WhiteboardMigrationException"/>
		/// <exception cref="NoteMigrationException"/>
		private async Task<List<RemoteNoteHeader>> TryListNoteHeadersAsync(SQLiteConnection connection, Guid localCourseId, CancellationToken cancellationToken)
		{
			return await ApiRequests.TryListNoteHeadersAsync(this.ConnectionContext, localCourseId, cancellationToken);
		}
    }
}

namespace QuataTix.Services.Sessions
{
    partial class UserContext
    {
        async Task IAsyncDisposable.DisposeAsync()
        {
            // The flag is set before the first await, so a second call made while disposal is
            // still running returns at once instead of releasing everything twice.
            if (_isDisposed)
                return;
            _isDisposed = true;

            // Screen sharing is stopped while the worker token is still live. Only after that is
            // the token cancelled for the remaining background work.
            await this.StopKeepAliveScreenSharingAsync();

            // Cancel first, then await both workers so they can see the cancellation and finish. A
            // cancelled worker ends in OperationCanceledException, which is expected here and
            // ignored. Any other failure is only logged, so the rest of disposal still runs.
            _workerCancellationTokenSource.Cancel();
            try
            {
                await Task.WhenAll(_resetScreenSharingTask, _publishTask);
            }
            catch (OperationCanceledException) { } // ignore
            catch (Exception exception)
            {
                Log.Warn(exception);
            }
            // The token source is disposed only after every task that holds its token has
            // completed.
            _workerCancellationTokenSource.Dispose();

            // These resources are released after the workers have stopped, so no background task
            // can touch them after disposal.
            await _remoteNotificationSession.DisposeAsync();
            _publishQueue.Dispose();
            _shareScreenSemaphore.Dispose();

        }

    }
}
