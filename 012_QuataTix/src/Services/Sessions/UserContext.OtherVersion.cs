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
using System.Diagnostics;
using Windows.Devices.Geolocation;
using Windows.System;
using Windows.UI.Xaml.Controls;
using ThumbnailTuple = System.Tuple<Windows.Storage.StorageFile, long>;
using DravoNia.UI.DX;
using Windows.Networking.Connectivity;
using Windows.Storage.Search;
using QuataTix.Serializing;
using Windows.ApplicationModel;
using Windows.Security.Authentication.Web.Core;
using QuataTix.Models.Cards.Imaging;
using System.Runtime.InteropServices.WindowsRuntime;
using Microsoft.Graphics.Canvas;
using Windows.UI.Xaml.Media.Imaging;
using Prism.Windows.AppModel;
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
        // from UserContext.AssetThumbnailEntry.cs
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
                using (await ConcurrentRestrictor.WaitAsync(syncToken.Semaphore, cancellationToken))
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
        // from UserContext.NoteHeaders.cs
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
        // from UserContext.DocumentDownload.cs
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
        // from UserContext.DocumentBodyRequest.cs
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
               using (await ConcurrentRestrictor.WaitAsync(syncToken.Semaphore, context.cancellationToken))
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
                         using (var response = await _remoteClientService.DownloadDocumentAsync(_signedInUser, context.Document.Document.RemoteId, tempFile.Ref, context.cancellationToken, syncToken.Progress))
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
        // from UserContext.DocumentThumbnailSnapshotCache.cs
        /// <summary>
        /// Returns the cached thumbnail when both its database record and its file exist. Otherwise
        /// it downloads the thumbnail into a temporary file and records it.
        /// </summary>
        async Task<StorageFile> IDocumentResolver.TryGetDocumentSnapshotThumbnailSourceFileCacheAsync(Document document, long snapshotId, ThumbnailSize size, uint frameIndex, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            // One semaphore per document, snapshot, size and frame key, so concurrent requests for
            // the same thumbnail wait here and only the first downloads it.
            using (var syncToken = this._documentSnapshotThumbnailDownloadSyncContext.GetToken(new ThumbnailSnapshotKey(document.LocalId, snapshotId, size, frameIndex), downloadProgress, null))
            using (await ConcurrentRestrictor.WaitAsync(((ISemaphoreToken)syncToken).Semaphore, cancellationToken))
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
        // from UserContext.ImageThumbnail.cs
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
            using (await ConcurrentRestrictor.WaitAsync(syncToken.Semaphore, cancellationToken))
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
                    // Pages are walked in order, so the returned list follows page order. A page
                    // without a stored thumbnail is rendered and its shrunk image added instead.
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
                                list.Add(newImageFile.Detach());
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

        // From UserContext.CoursesAndMaterialBox.cs: TryGetMaterialBoxContentsAsync and AddMaterialBoxSubfolderAsync, another version (a MaterialBoxFolder/MaterialBoxFile database and remote calls that exist nowhere); the built bodies are PrepareMaterialBoxContentsAsync and AddMaterialBoxFolderAsync in UserContext.ArchiveYearsStatusAndMaterialBox.cs.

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

        // From UserContext.CoursesAndMaterialBox.cs: EnsureLocalAssetAsync, another version (Asset.IsLocal/DownloadUri/SetLocal, FileIOCompat, SessionService exist nowhere); the built body is RecordLocalAssetAsync in UserContext.DownloadRetryAndLocalAssets.cs.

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

        // From UserContext.AssetThumbnailsAndNoteData.cs: TryListNoteHeadersAsync(SQLiteConnection, Guid, CancellationToken), another version (ApiRequests, ConnectionContext exist nowhere); the built twin is TryListNoteHeadersAsync(Guid, SQLiteConnection, CancellationToken) in UserContext.NoteHeaders.cs.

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

        // From UserContext.CoursesAndMaterialBox.cs: course caching and listing on a course-category table, a
        // Cacheable store and per-user SQLite connections, and the asset file and thumbnail
        // members on Asset caching members; superseded by the bodies there and the twins in
        // .CourseCache, .CourseCacheSynchronization, .CourseListUpdates, .ArchiveCourseLists,
        // .ArchiveYearsStatusAndMaterialBox, .DownloadRetryAndLocalAssets, .AssetThumbnailEntry
        // and .AssetThumbnailDownload.
        /// <summary>
        /// Stores one list of courses (categories) with their classes and subjects in the local
        /// database. This overload takes categories typed &lt;RemoteSubject, RemoteUserGroup&gt;;
        /// the one below takes &lt;RemoteUserGroup, RemoteSubject&gt;. Both do the same writes, but
        /// this one counts classes and the other counts subjects. It returns true only when it
        /// committed a transaction it opened itself.
        /// </summary>
        private async Task<bool> CacheOwnCoursesAsync(
            bool archive,
            IEnumerable<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>> userCourses,
            CancellationToken cancellationToken
        )
        {
            // The connection is opened per call and disposed at the end, so an open transaction
            // never outlives this method.
            using (var connection = await _signedInUser.OpenSQLiteConnectionAsync())
            {
                // Counts processed categories, new or existing. Used only for the trace line.
                int cachedCount = 0;

                // あらかじめデータをセットアップ
                int addedGroupCount = 0;
                // An empty sequence writes nothing, opens no transaction and returns false.
                foreach (var remoteCourseCategory in userCourses)
                {
                    // Checked once per category and once per class or subject. A cancel stops
                    // before the next row, and rows already written without a transaction stay in
                    // the database.
                    cancellationToken.ThrowIfCancellationRequested();

                    // 対象のカテゴリ用DBを読み取る
                    var remoteCourseCategoryId = remoteCourseCategory.Id;
                    // The category's local primary key is the remote category id, so Find looks it
                    // up directly.
                    var localCourseCategory = connection.Find<LocalCourseCategory>(remoteCourseCategoryId);
                    // An existing category with a LocalCachedAt value keeps its old subject and
                    // class rows. New rows are only merged into them.
                    if (localCourseCategory != null)
                    {
                        // キャッシュしていなければ古いデータをすべて削除する
                        if (localCourseCategory.LocalCachedAt == null)
                        {
                            // This is the only place this method opens a transaction. Whether the
                            // commit below runs depends on reaching this line at least once.
                            connection.StartTransaction();

                            // コースのカテゴリ
                            connection.Execute(
                                @"
                                    delete from [{0}] where [RemoteCourseCategoryId] = ?
                                ".FormatInvariant(nameof(LocalSubject)),
                                remoteCourseCategoryId
                            );

                            // 教科
                            connection.Execute(
                                @"
                                    delete from [{0}] where [RemoteCourseCategoryId] = ?
                                ".FormatInvariant(nameof(LocalSubject)),
                                remoteCourseCategoryId
                            );

                            // グループ
                            connection.Execute(
                                @"
                                    delete from [{0}] where [RemoteCourseCategoryId] = ?
                                ".FormatInvariant(nameof(LocalUserGroup)),
                                remoteCourseCategoryId
                            );
                        }
                    }
                    else
                    {
                        // A new category keeps Id 0 until the Insert at the end of the loop. That
                        // is how the Insert/Update choice below tells it apart.
                        localCourseCategory = new LocalCourseCategory();
                    }

                    // 必要な分だけDBを書き込む
                    foreach (var remoteGroup in remoteCourseCategory.Groups)
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        // クラスなしはクラスのリストに含めない
                        var remoteGroupId = remoteGroup.Id;
                        // Ids of zero or less mean "no class". They are skipped and neither stored
                        // nor counted.
                        if (remoteGroupId <= 0)
                            continue;

                        // または、キャッシュしていなければ書き込む
                        var localGroup = connection.Find<LocalUserGroup>(remoteGroupId);
                        // A class missing locally is created with base fields initialized before
                        // its remote values are copied in.
                        if (localGroup == null)
                        {
                            localGroup = new LocalUserGroup();
                            localGroup.InitializeBase();
                            UpdateClassInfo(localGroup, remoteGroup);
                            // After Insert, localGroup.Id is the value added to the category on
                            // the record step below.
                            connection.Insert(localGroup);
                        }
                        else if (!LocalUserGroupEqualityComparer.Default.Equals(localGroup, remoteGroup))
                        {
                            // The comparer checks the local row against the remote object.
                            // Unchanged classes are not rewritten, which saves a database write
                            // per row.
                            UpdateClassInfo(localGroup, remoteGroup);
                            connection.Update(localGroup);
                        }

                        // 通達済みのクラスであることを記録
                        localCourseCategory.AddUserGroup(localGroup.Id);

                        // カウントを加算
                        ++addedGroupCount;
                    }
                    // Subjects follow the same rules as classes: ids of zero or less are skipped,
                    // and rows are inserted or updated only when they differ.
                    foreach (var remoteSubject in remoteCourseCategory.Subjects)
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        // 教科なしは教科のリストに含めない
                        var remoteSubjectId = remoteSubject.Id;
                        // Ids of zero or less mean "no subject" and are skipped.
                        if (remoteSubjectId <= 0)
                            continue;

                        // または、キャッシュしていなければ書き込む
                        var localSubject = connection.Find<LocalSubject>(remoteSubjectId);
                        // A subject missing locally is created and initialized the same way as a
                        // class.
                        if (localSubject == null)
                        {
                            localSubject = new LocalSubject();
                            localSubject.InitializeBase();
                            UpdateSubjectInfo(localSubject, remoteSubject);
                            connection.Insert(localSubject);
                        }
                        else if (!LocalSubjectEqualityComparer.Default.Equals(localSubject, remoteSubject))
                        {
                            // Unchanged subjects are left untouched, the same as classes.
                            UpdateSubjectInfo(localSubject, remoteSubject);
                            connection.Update(localSubject);
                        }

                        // 通達済みの教科であることを記録
                        localCourseCategory.AddSubject(localSubject.Id);
                    }

                    // コース項目を作成
                    localCourseCategory.RemoteCourseCategoryId = remoteCourseCategoryId;
                    // Setting LocalCachedAt marks the category as cached. Because of this, a later
                    // run skips the delete step for it.
                    localCourseCategory.LocalCachedAt = DateTimeOffset.Now;
                    localCourseCategory.CourseCategoryName = remoteCourseCategory.Name;
                    // The archive flag decides which list reads this category back: IsArchive
                    // false for active lists, true for archive lists.
                    localCourseCategory.IsArchive = archive;
                    // This runs after the name and flags are set, so UpdateCourseInfo sees the new
                    // values.
                    UpdateCourseInfo(localCourseCategory, remoteCourseCategory);
                    // Id <= 0 means the category was created in this call and has not been
                    // inserted yet.
                    if (localCourseCategory.Id <= 0)
                        connection.Insert(localCourseCategory);
                    else
                        connection.Update(localCourseCategory);

                    // カウントを加算
                    ++cachedCount;
                }
                // Example: 3 categories with 2 valid classes each log "Added 6 classes on 3
                // courses".
                Trace.WriteLine(
                    ("Added {0} classes on {1} courses, archive = {2}").FormatInvariant(addedGroupCount, cachedCount, archive)
                );

                // データを反映
                if (connection.IsInTransaction)
                {
                    // A cancel here leaves the open transaction uncommitted when the connection is
                    // disposed.
                    cancellationToken.ThrowIfCancellationRequested();
                    connection.Commit();
                    // True means the delete-and-rewrite path ran and was committed.
                    return true;
                }
                else
                {
                    // reset
                    return false;
                }
            }
        }

        /// <summary>
        /// Fetches the student's active or archived courses from the server and stores them
        /// locally. It returns false when no one is signed in, on a server error other than 403, or
        /// when the store step reports false.
        /// </summary>
        private async Task<bool> TryUpdateCoursesForStudentAsync(bool archive, CancellationToken cancellationToken)
        {
            // Without a personal user there is nothing to fetch, so false is returned instead of
            // an exception.
            var user = _signedInUser.PersonalUser;
            if (user == null)
                return false;

            // キャッシュして返す
            List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>> userCourses;
            // Only WebException is caught. Any other failure, including cancellation, reaches the
            // caller.
            try
            {
                // この人がアクセスできるコースを取得する
                var courses = archive
                    ? await _remoteClientService.TryListArchiveCoursesForStudentAsync(
                        _signedInUser,
                        ListArchiveCoursesRequestType.Cache,
                        cancellationToken
                    ).ConfigureAwait(false)
                    : await _remoteClientService.TryListActiveCoursesForStudentAsync(
                        _signedInUser,
                        ListActiveCoursesRequestType.Cache,
                        cancellationToken
                    ).ConfigureAwait(false);

                // この人が受講者として受講できるコース一覧（公開されている一般のコース）
                userCourses = courses.GetStudentSchoolCourses(user).ToList();
            }
            catch (WebException ex)
            {
                // A WebException can come without a response, for example on a connection failure.
                // In that case it is treated as a plain failure.
                var response = ex.Response as HttpWebResponse;
                if (response != null)
                {
                    // A 403 from the server is mapped to token expiry, so callers can sign in
                    // again instead of treating it as a missing list.
                    if (response.StatusCode == HttpStatusCode.Forbidden)
                        throw new SignedInTokenExpiredException(ex.Message, ex);
                }

                // Any other web error ends the update quietly, and whatever is already cached
                // stays as it is.
                return false;
            }

            // わずかな待機時間を入れて心証をよくする
            await Task.Delay(300);

            // リストをデータベースに格納
            return await CacheOwnCoursesAsync(archive, userCourses, cancellationToken);
        }

        /// <summary>
        /// Overload for categories typed &lt;RemoteUserGroup, RemoteSubject&gt;, as built by the
        /// teacher listing below. Its writes are the same as the other overload, but here subjects
        /// are counted rather than classes.
        /// </summary>
        private async Task<bool> CacheOwnCoursesAsync(
            bool archive,
            IEnumerable<RemoteCourseCategory<RemoteUserGroup, RemoteSubject>> userCourses,
            CancellationToken cancellationToken
        )
        {
            // One connection per call, disposed before returning.
            using (var connection = await _signedInUser.OpenSQLiteConnectionAsync())
            {
                // Number of categories processed, for the trace line only.
                int cachedCount = 0;

                // あらかじめデータをセットアップ
                int addedSubjectCount = 0;
                // With no categories nothing is written and false is returned.
                foreach (var remoteCourseCategory in userCourses)
                {
                    // A cancel stops before the next category. Rows written outside a transaction
                    // are kept.
                    cancellationToken.ThrowIfCancellationRequested();

                    // 対象のカテゴリ用DBを読み取る
                    var remoteCourseCategoryId = remoteCourseCategory.Id;
                    // Looked up by remote category id, which is also the local key.
                    var localCourseCategory = connection.Find<LocalCourseCategory>(remoteCourseCategoryId);
                    // Categories that are already cached keep their rows and have them merged.
                    if (localCourseCategory != null)
                    {
                        // キャッシュしていなければ古いデータをすべて削除する
                        if (localCourseCategory.LocalCachedAt == null)
                        {
                            // The only transaction start in this method. The commit at the end
                            // depends on it.
                            connection.StartTransaction();

                            // コースのカテゴリ
                            connection.Execute(
                                @"
                                    delete from [{0}] where [RemoteCourseCategoryId] = ?
                                ".FormatInvariant(nameof(LocalSubject)),
                                remoteCourseCategoryId
                            );

                            // 教科
                            connection.Execute(
                                @"
                                    delete from [{0}] where [RemoteCourseCategoryId] = ?
                                ".FormatInvariant(nameof(LocalSubject)),
                                remoteCourseCategoryId
                            );

                            // グループ
                            connection.Execute(
                                @"
                                    delete from [{0}] where [RemoteCourseCategoryId] = ?
                                ".FormatInvariant(nameof(LocalUserGroup)),
                                remoteCourseCategoryId
                            );
                        }
                    }
                    else
                    {
                        // A new category keeps Id 0 until it is inserted at the end of the loop.
                        localCourseCategory = new LocalCourseCategory();
                    }

                    // 必要な分だけDBを書き込む
                    foreach (var remoteGroup in remoteCourseCategory.Groups)
                    {
                        // Checked once per class.
                        cancellationToken.ThrowIfCancellationRequested();

                        // クラスなしはクラスのリストに含めない
                        var remoteGroupId = remoteGroup.Id;
                        // Ids of zero or less mean "no class" and are skipped.
                        if (remoteGroupId <= 0)
                            continue;

                        // または、キャッシュしていなければ書き込む
                        var localGroup = connection.Find<LocalUserGroup>(remoteGroupId);
                        // Classes missing locally are created and inserted.
                        if (localGroup == null)
                        {
                            localGroup = new LocalUserGroup();
                            localGroup.InitializeBase();
                            UpdateClassInfo(localGroup, remoteGroup);
                            connection.Insert(localGroup);
                        }
                        else if (!LocalUserGroupEqualityComparer.Default.Equals(localGroup, remoteGroup))
                        {
                            // Only classes whose fields differ from the remote copy are written.
                            UpdateClassInfo(localGroup, remoteGroup);
                            connection.Update(localGroup);
                        }

                        // 通達済みのクラスであることを記録
                        localCourseCategory.AddUserGroup(localGroup.Id);
                    }
                    // Subjects are handled like classes. This overload counts them.
                    foreach (var remoteSubject in remoteCourseCategory.Subjects)
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        // 教科なしは教科のリストに含めない
                        var remoteSubjectId = remoteSubject.Id;
                        // Ids of zero or less mean "no subject" and are skipped.
                        if (remoteSubjectId <= 0)
                            continue;

                        // または、キャッシュしていなければ書き込む
                        var localSubject = connection.Find<LocalSubject>(remoteSubjectId);
                        // Subjects missing locally are created and inserted.
                        if (localSubject == null)
                        {
                            localSubject = new LocalSubject();
                            localSubject.InitializeBase();
                            UpdateSubjectInfo(localSubject, remoteSubject);
                            connection.Insert(localSubject);
                        }
                        else if (!LocalSubjectEqualityComparer.Default.Equals(localSubject, remoteSubject))
                        {
                            // Only changed subjects are written.
                            UpdateSubjectInfo(localSubject, remoteSubject);
                            connection.Update(localSubject);
                        }

                        // 通達済みの教科であることを記録
                        localCourseCategory.AddSubject(localSubject.Id);

                        // カウントを加算
                        ++addedSubjectCount;
                    }

                    // コース項目を作成
                    localCourseCategory.RemoteCourseCategoryId = remoteCourseCategoryId;
                    // Marks the category as cached, so a later call skips the delete step for it.
                    localCourseCategory.LocalCachedAt = DateTimeOffset.Now;
                    localCourseCategory.CourseCategoryName = remoteCourseCategory.Name;
                    // Decides whether the active lists or the archive lists read this category
                    // back.
                    localCourseCategory.IsArchive = archive;
                    // Applied after name and flags are set.
                    UpdateCourseInfo(localCourseCategory, remoteCourseCategory);
                    // Id <= 0 marks a category that is not stored yet.
                    if (localCourseCategory.Id <= 0)
                        connection.Insert(localCourseCategory);
                    else
                        connection.Update(localCourseCategory);

                    // カウントを加算
                    ++cachedCount;
                }

                // Example: 2 categories with 4 subjects each log "Added 8 subjects on 2 courses".
                Trace.WriteLine(
                    ("Added {0} subjects on {1} courses, archive = {2}").FormatInvariant(addedSubjectCount, cachedCount, archive)
                );

                // データを反映
                if (connection.IsInTransaction)
                {
                    // A cancel at this point leaves the transaction uncommitted.
                    cancellationToken.ThrowIfCancellationRequested();
                    connection.Commit();
                    // True only when the delete-and-rewrite path ran and committed.
                    return true;
                }
                else
                {
                    // reset
                    return false;
                }
            }
        }

        /// <summary>
        /// Builds the teacher's course list. isOwn true keeps every enabled class; false drops
        /// classes whose teacher is the signed-in user. It reads the local database first, asks the
        /// server for a refresh under a separate throttled cache key, and falls back to a blocking
        /// server load when both give nothing. It throws KeyNotFoundException when no list can be
        /// produced.
        /// </summary>
        private async Task<IReadOnlyCollection<LocalCourseGroupView>> ListCoursesForTeacherAsync(bool isOwn, CancellationToken cancellationToken)
        {
            // Teachers must be signed in here; unlike the TryUpdate methods this one throws
            // instead of returning null.
            var user = _signedInUser.PersonalUser;
            if (user == null)
                throw new UnauthorizedAccessException();

            // 結果を出力 : 連続して呼び出されないようにする
            const string cacheKey = "Services.UserContext.ListCoursesAsync/";

            // Own and other lists use separate cache keys. Their results are never shared, even
            // though both read the same tables.
            string activeCacheKey = (cacheKey + ((isOwn == true) ? "OwnActive" : "OtherActive"));
            // CacheTime is 1/3 second, about 333 ms. Calls closer together than that reuse the
            // last result instead of reading the database again. AllowsExpired lets an older
            // result stand in.
            var activeCourses = (await Cacheable.TryGetAsync<LocalCourseGroupView[]>(new CacheParameters
            {
                CacheKey = activeCacheKey,
                CacheTime = TimeSpan.FromSeconds(1 / 3.0),
                AllowsExpired = true
            },
            async () =>
            {
                // The database read runs on the thread pool, off the caller's context.
                var data = await Task.Run(async delegate
                {
                    using (var connection = await _signedInUser.OpenSQLiteConnectionAsync())
                    {
                        // Only non-archived categories go into the active list. The key is the
                        // remote category id.
                        var localCourseCategories = connection.Table<LocalCourseCategory>()
                            .Where(category => category.IsArchive == false)
                            .ToDictionary(category => category.RemoteCourseCategoryId);

                        // Subjects and classes are read in full and matched by id below, so rows
                        // of other categories are loaded as well.
                        var localSubjects = connection.Table<LocalSubject>().ToDictionary(subject => subject.Id);
                        var localGroups = connection.Table<LocalUserGroup>().ToDictionary(group => group.Id);

                        // All three tables must hold rows. With no subject row at all, even
                        // categories that have classes give no cached list, and the server path
                        // must supply it.
                        bool dataPresent = localCourseCategories.Any()
                        && localSubjects.Any()
                        && localGroups.Any();

                        return new
                        {
                            LocalCourseCategories = localCourseCategories,
                            LocalSubjects = localSubjects,
                            LocalGroups = localGroups,
                            IsDataPresent = dataPresent
                        };
                    }
                }).ConfigureAwait(false);

                // When this is false the factory returns null, so activeCourses ends up null.
                if (data.IsDataPresent)
                {
                    // Cancellation is honored only after the read, before the views are built.
                    cancellationToken.ThrowIfCancellationRequested();

                    // コースを取得する
                    var courseGroupViews = data.LocalCourseCategories
                        .Select(p => p.Value)
                        .Select(category =>
                        {
                            // コースに属する教科
                            List<LocalSubjectView> courseSubjects;
                            {
                                // CourseSubjectList holds the subject ids recorded by AddSubject.
                                // Ids that have no row are dropped by the null check.
                                var localSubjects = category.CourseSubjectList;
                                if (localSubjects != null)
                                {
                                    // Subjects sort by name, then by website URI, so two subjects
                                    // with the same name still come out in a fixed order.
                                    courseSubjects = (
                                        from localSubjectId in localSubjects
                                        let localSubject = data.LocalSubjects.GetOrNull(localSubjectId)
                                        where localSubject != null
                                        where localSubject.IsCourseEnabled
                                        orderby
                                            localSubject.SubjectName,
                                            localSubject.WebsiteUri
                                        select new LocalSubjectView(localSubject)
                                    ).ToList();
                                }
                                else
                                {
                                    courseSubjects = new List<LocalSubjectView>();
                                }
                            }

                            // コースに属するクラス
                            List<LocalUserGroupView> courseGroups;
                            {
                                var localGroups = category.CourseUserGroupList;
                                if (localGroups != null)
                                {
                                    // The own list keeps every enabled class in the category.
                                    if (isOwn)
                                    {
                                        courseGroups = (
                                            from localGroupId in localGroups
                                            let localGroup = data.LocalGroups.GetOrNull(localGroupId)
                                            where localGroup != null
                                            where localGroup.IsCourseEnabled
                                            orderby
                                                localGroup.CourseCategoryName,
                                                localGroup.GroupName
                                            select new LocalUserGroupView(localGroup)
                                        ).ToList();
                                    }
                                    else
                                    {
                                        // Classes taught by the signed-in user are excluded, so
                                        // the "other" list shows only colleagues' classes.
                                        courseGroups = (
                                            from localGroupId in localGroups
                                            let localGroup = data.LocalGroups.GetOrNull(localGroupId)
                                            where localGroup != null
                                            where localGroup.IsCourseEnabled
                                            where localGroup.TeacherUserId != user.Id
                                            orderby
                                                localGroup.CourseCategoryName,
                                                localGroup.GroupName
                                            select new LocalUserGroupView(localGroup)
                                        ).ToList();
                                    }
                                }
                                else
                                {
                                    courseGroups = new List<LocalUserGroupView>();
                                }
                            }

                            // Categories whose class list ends up empty are removed by the
                            // HasClasses filter that follows.
                            return new LocalCourseGroupView(category, courseGroups, courseSubjects);
                        })
                        .Where(courseGroup => courseGroup.HasClasses)
                        .OrderBy(courseGroup => courseGroup.CourseCategoryName)
                        .ToList();

                    // 確認して終わる
                    return new TimeBoundData<LocalCourseGroupView[]>(courseGroupViews.ToArray());
                }
                else
                {
                    // Null here means "no local data", and it is what triggers the forced reload
                    // below.
                    return null;
                }
            }).ConfigureAwait(false))
            .DataOrNull;

            // The fetch key throttles the server refresh separately from the local read, with the
            // same 1/3 second window.
            string fetchCacheKey = (cacheKey + ((isOwn == true) ? "OwnFetch" : "OtherFetch"));
            // This factory always returns null. It refreshes the database as a side effect, so
            // fetchCourses carries no list from it.
            var fetchCourses = (await Cacheable.TryGetAsync<LocalCourseGroupView[]>(new CacheParameters
            {
                CacheKey = fetchCacheKey,
                CacheTime = TimeSpan.FromSeconds(1 / 3.0),
                AllowsExpired = true
            },
            async () =>
            {
                // この人がアクセスできるコースを取得する
                var courses = await _remoteClientService.TryListActiveCoursesForTeacherAsync(
                    _signedInUser,
                    ListActiveCoursesRequestType.NoCache,
                    cancellationToken
                ).ConfigureAwait(false);

                // この人が受講者として受講できるコース一覧（公開されている一般のコース）
                List<RemoteCourseCategory<RemoteUserGroup, RemoteSubject>> userCourses;
                {
                    // Keeps only categories that have at least one teacher group for this user.
                    // Subjects are made distinct by website URI, so two subjects sharing a URI
                    // keep only the first.
                    var query = (
                        from category in courses
                        orderby category.Name descending
                        select new RemoteCourseCategory<RemoteUserGroup, RemoteSubject>
                            {
                                // The projection creates new category objects with the
                                // teacher-filtered groups and subjects. The original remote
                                // objects are not changed.
                                Id = category.Id,
                                Name = category.Name,
                                Groups = category.GetTeacherUserGroups(user).ToList(),
                                Subjects = category.GetTeacherSubjects(user).Distinct(RemoteSubjectByWebsiteUriEqualityComparer.Default).ToList(),
                                UpdatedAt = category.UpdatedAt,
                            }
                        into category
                        where category.Groups.Count > 0
                        select category
                    );

                    // 現在認められているコース
                    if (isOwn)
                    {
                        // 自分がたてたもの
                        userCourses = (
                            from category in query
                            from @group in category.Groups
                            where @group.IsTeacherUser
                            select category
                        ).ToList();
                    }
                    else
                    {
                        // 自分がたてたもの以外
                        userCourses = (
                            from category in query
                            from @group in category.Groups
                            where !@group.IsTeacherUser
                            select category
                        ).ToList();
                    }
                }
                // Removes a category when every group is null or disabled. A group with Id <= 0
                // stops the removal even if disabled. Example: groups {null, disabled id 5} remove
                // the category; {disabled id 5, id 0} keep it.
                userCourses.RemoveAll(category =>
                {
                    return category.Groups.All(@group =>
                    {
                        // Null groups count as "nothing to show" for the removal.
                        if (@group == null)
                            return true;
                        // Placeholder groups (Id <= 0) keep the category in the list.
                        if (@group.Id <= 0)
                            return false;

                        // Otherwise only the enabled flag decides.
                        return !@group.IsEnabled;
                    });
                });

                // わずかな待機時間を入れて心証をよくする
                await Task.Delay(300);

                // リストをデータベースに格納
                await CacheOwnCoursesAsync(false, userCourses, cancellationToken);

                // The refreshed rows are read on the next call through the active key, not
                // returned from here.
                return null;
            }).ConfigureAwait(false))
            .DataOrNull;

            // キャッシュしていない分については強制的に取り直す
            if (activeCourses == null && fetchCourses == null)
            {
                // Both keys are cleared so the reload below runs its factory now, not a throttled
                // result.
                Cacheable.Clear(activeCacheKey);
                Cacheable.Clear(fetchCacheKey);

                // No CacheTime is given here; only the key and AllowsExpired are set. The list
                // built here is stored under the active key.
                activeCourses = (await Cacheable.TryGetAsync<LocalCourseGroupView[]>(new CacheParameters
                {
                    CacheKey = activeCacheKey,
                    AllowsExpired = true
                },
                async () =>
                {
                    // この人がアクセスできるコースを取得する
                    var courses = await _remoteClientService.TryListActiveCoursesForTeacherAsync(
                        _signedInUser,
                        ListActiveCoursesRequestType.CacheOrNoCache,
                        cancellationToken
                    ).ConfigureAwait(false);

                    // Here the whole server result is written in one transaction, instead of row
                    // by row.
                    using (var connection = await _signedInUser.OpenSQLiteConnectionAsync())
                    {
                        // Subjects by remote id. A subject listed under several categories is
                        // merged into one entry.
                        var subjects = new Dictionary<long, LocalSubject>(); // 更新したものをマージ
                        // Classes by remote id, merged the same way as subjects.
                        var groups = new Dictionary<long, LocalUserGroup>(); // 更新したものをマージ
                        // Only categories not yet in the database are added here. Only these are
                        // written and returned below.
                        var categories = new Dictionary<long, LocalCourseCategory>(); // ここから記録を拾う

                        // データを列挙
                        int addedSubjectCount = 0;
                        int addedGroupCount = 0;
                        {
                            // Sorted by name, descending, to match the order used for the refresh
                            // query.
                            var remoteCategories = (
                                from category in courses
                                orderby category.Name descending
                                select category
                            );

                            // コース項目を作成
                            foreach (var remoteCategory in remoteCategories)
                            {
                                // The remote category id is the local key.
                                var remoteCategoryId = remoteCategory.Id;
                                // Categories that already exist are updated in memory but are not
                                // put into the categories map.
                                var localCategory = connection.Find<LocalCourseCategory>(remoteCategoryId);
                                if (localCategory == null)
                                {
                                    // New categories start with empty group and subject sets,
                                    // which the matching below fills in.
                                    localCategory = new LocalCourseCategory();
                                    localCategory.RemoteCourseCategoryId = remoteCategoryId;
                                    localCategory.GroupSet = new LongSet();
                                    localCategory.SubjectSet = new LongSet();
                                    // Marked as cached at creation, so CacheOwnCoursesAsync later
                                    // skips the delete step for them.
                                    localCategory.LocalCachedAt = DateTimeOffset.Now;
                                    categories[remoteCategoryId] = localCategory;
                                }
                                localCategory.CourseCategoryName = remoteCategory.Name;
                                // Applied to both new and existing categories.
                                UpdateCourseInfo(localCategory, remoteCategory);
                            }

                            // コースに属する教科
                            foreach (var remoteSubject in courses.SelectMany(category => category.Subjects))
                            {
                                // キャッシュを取得
                                var remoteSubjectId = remoteSubject.Id;
                                // The map is checked first, so a subject listed twice is fetched
                                // once and updated twice.
                                var localSubject = subjects.GetOrNull(remoteSubjectId);
                                // On a miss the database row is used, so local-only fields are
                                // kept.
                                if (localSubject == null)
                                {
                                    // データベースから取得
                                    localSubject = connection.Find<LocalSubject>(remoteSubjectId);
                                }
                                // The remote values are merged into the existing object.
                                if (localSubject != null)
                                {
                                    // 情報をマージ
                                    UpdateSubjectInfo(localSubject, remoteSubject);
                                }
                                else
                                {
                                    // 新しい情報を区別
                                    localSubject = new LocalSubject();
                                    // Base fields are initialized before the remote values are
                                    // copied in.
                                    localSubject.InitializeBase();
                                    UpdateSubjectInfo(localSubject, remoteSubject);
                                }
                                // The last remote occurrence of a subject id wins.
                                subjects[remoteSubjectId] = localSubject;
                                // Counts every subject occurrence, duplicates included. Example:
                                // one subject in 3 categories counts 3.
                                ++addedSubjectCount;
                            }

                            // コースに属するクラス
                            foreach (var remoteGroup in courses.SelectMany(category => category.Groups))
                            {
                                // クラスなしはクラスのリストに含めない
                                var remoteGroupId = remoteGroup.Id;
                                // Ids of zero or less mean "no class" and are skipped.
                                if (remoteGroupId <= 0)
                                    continue;

                                // キャッシュを取得
                                var localGroup = groups.GetOrNull(remoteGroupId);
                                // Falls back to the stored row on a miss.
                                if (localGroup == null)
                                {
                                    // データベースから取得
                                    localGroup = connection.Find<LocalUserGroup>(remoteGroupId);
                                }
                                // Stored or already-merged classes get the remote values merged
                                // in.
                                if (localGroup != null)
                                {
                                    // 情報をマージ
                                    UpdateClassInfo(localGroup, remoteGroup);
                                }
                                else
                                {
                                    // 新しい情報を区別
                                    localGroup = new LocalUserGroup();
                                    // New classes are initialized first.
                                    localGroup.InitializeBase();
                                    UpdateClassInfo(localGroup, remoteGroup);
                                }
                                // The last occurrence of a class id wins.
                                groups[remoteGroupId] = localGroup;
                                // Counts occurrences, including repeats across categories.
                                ++addedGroupCount;
                            }

                            // 関連するコースごとにクラスを振り分ける
                            foreach (var group in groups.Values)
                            {
                                // Matches by id. A class that occurs in several remote categories
                                // is added to each of those that is in the map.
                                long groupId = group.Id;
                                // Every remote group is scanned for every local group, so the work
                                // grows with groups × groups.
                                foreach (var remoteGroup in courses.SelectMany(category => category.Groups))
                                {
                                    // 対象ではないか
                                    if (remoteGroup.Id != groupId)
                                        continue;

                                    // 存在しないコースか
                                    long categoryId = remoteGroup.CourseCategoryId;
                                    LocalCourseCategory category;
                                    // Categories that already existed in the database are not in
                                    // the map, so their classes are not linked here.
                                    if (!categories.TryGetValue(categoryId, out category))
                                        continue;

                                    // このグループが教師のもの
                                    category.AddUserGroup(group);

                                    // 同じコース内から探す
                                    var remoteSubjectByUri = courses.SelectMany(c => c.Subjects)
                                        .ToLookup(s => new Uri(s.WebsiteUri), s => s);

                                    // 対応する教科
                                    foreach (var webTag in remoteGroup.Tags)
                                    {
                                        RemoteSubject remoteSubject;
                                        // A tag whose URI matches no subject is skipped.
                                        if (!remoteSubjectByUri[new Uri(webTag.Uri)].Any())
                                            continue;
                                        // When several subjects share a URI, the first one in the
                                        // lookup is linked.
                                        remoteSubject = remoteSubjectByUri[new Uri(webTag.Uri)].First();

                                        // 見つけたものを登録
                                        var localSubject = subjects.GetOrNull(remoteSubject.Id);
                                        // Only subjects collected above are linked.
                                        if (localSubject != null)
                                            category.AddSubject(localSubject);
                                    }
                                }
                            }
                        }
                        // Example: 4 class occurrences, 6 subject occurrences and 2 new categories
                        // log "Added 4 classes on 6 subjects 2 courses".
                        Trace.WriteLine(
                            ("Added {0} classes on {1} subjects {2} courses").FormatInvariant(addedGroupCount, addedSubjectCount, categories.Count)
                        );

                        // データを反映
                        var wroteSQLite = false;
                        {
                            // Opened even when there is nothing to write. The commit runs only if
                            // some row was written.
                            connection.StartTransaction();
                            foreach (var category in categories.Values)
                            {
                                // ForceUpdate is used for every entity, new or existing, so
                                // categories are written first, then classes, then subjects.
                                ForceUpdate(connection, category);
                                wroteSQLite = true;
                            }
                            foreach (var group in groups.Values)
                            {
                                ForceUpdate(connection, group);
                                wroteSQLite = true;
                            }
                            foreach (var subject in subjects.Values)
                            {
                                ForceUpdate(connection, subject);
                                wroteSQLite = true;
                            }
                            // With no rows, the transaction is left open and ends when the
                            // connection is disposed.
                            if (wroteSQLite)
                            {
                                // A cancel just before the commit discards every write of this
                                // pass.
                                cancellationToken.ThrowIfCancellationRequested();
                                connection.Commit();
                            }
                        }

                        // クラス一覧のデータ確認 : データベースを利用
                        {
                            // Built from the in-memory maps just written, not read back from the
                            // database.
                            var localCourses = new List<LocalCourseGroupView>();
                            foreach (var category in categories.Values)
                            {
                                List<LocalSubjectView> courseSubjects;
                                {
                                    // The subject ids recorded on the category by the matching
                                    // above.
                                    var localSubjects = category.CourseSubjectList;
                                    if (localSubjects != null)
                                    {
                                        // Same filter and order as the local read: enabled
                                        // subjects, by name, then by URI.
                                        courseSubjects = (
                                            from localSubjectId in localSubjects
                                            let localSubject = subjects.GetOrNull(localSubjectId)
                                            where localSubject != null
                                            where localSubject.IsCourseEnabled
                                            orderby
                                                localSubject.SubjectName,
                                                localSubject.WebsiteUri
                                            select new LocalSubjectView(localSubject)
                                        ).ToList();
                                    }
                                    else
                                    {
                                        courseSubjects = new List<LocalSubjectView>();
                                    }
                                }

                                List<LocalUserGroupView> courseGroups;
                                {
                                    var localGroups = category.CourseUserGroupList;
                                    if (localGroups != null)
                                    {
                                        // Own list: all enabled classes.
                                        if (isOwn)
                                        {
                                            courseGroups = (
                                                from localGroupId in localGroups
                                                let localGroup = groups.GetOrNull(localGroupId)
                                                where localGroup != null
                                                where localGroup.IsCourseEnabled
                                                orderby
                                                    localGroup.CourseCategoryName,
                                                    localGroup.GroupName
                                                select new LocalUserGroupView(localGroup)
                                            ).ToList();
                                        }
                                        else
                                        {
                                            // Other list: enabled classes not taught by the
                                            // signed-in user.
                                            courseGroups = (
                                                from localGroupId in localGroups
                                                let localGroup = groups.GetOrNull(localGroupId)
                                                where localGroup != null
                                                where localGroup.IsCourseEnabled
                                                where localGroup.TeacherUserId != user.Id
                                                orderby
                                                    localGroup.CourseCategoryName,
                                                    localGroup.GroupName
                                                select new LocalUserGroupView(localGroup)
                                            ).ToList();
                                        }
                                    }
                                    else
                                    {
                                        courseGroups = new List<LocalUserGroupView>();
                                    }
                                }

                                // Unlike the local read, empty categories are not filtered out and
                                // the list is not sorted by name.
                                localCourses.Add(new LocalCourseGroupView(category, courseGroups, courseSubjects));
                            }
                            return new TimeBoundData<LocalCourseGroupView[]>(localCourses.ToArray());
                        }
                    }
                }).ConfigureAwait(false))
                .DataOrNull;
            }

            // 古い方を返す
            if (activeCourses == null)
            {
                // The fetch entry only has data if a list was stored under its key by some other
                // path.
                if (fetchCourses != null)
                    return fetchCourses;
                // Nothing local and nothing from the server.
                throw new KeyNotFoundException("No local cache found.");
            }
            return activeCourses;
        }

        /// <summary>
        /// Refreshes the teacher's own active courses in the database. It always returns null;
        /// callers read the result through ListOwnCoursesAsync. A 403 raises
        /// SignedInTokenExpiredException.
        /// </summary>
        private async Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListOwnCoursesForTeacherAsync(CancellationToken cancellationToken)
        {
            // Returns null instead of throwing when no one is signed in.
            var user = _signedInUser.PersonalUser;
            if (user == null)
                return null;

            // キャッシュして返す
            List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>> userCourses;
            // Only WebException is caught here.
            try
            {
                // この人がアクセスできるコースを取得する
                var courses = await _remoteClientService.TryListActiveCoursesForTeacherAsync(
                    _signedInUser,
                    ListActiveCoursesRequestType.CacheOrNoCache,
                    cancellationToken
                ).ConfigureAwait(false);

                // この人が受講者として受講できるコース一覧（公開されている一般のコース）
                userCourses = courses.GetTeacherSchoolCourses(user).ToList();

                Trace.WriteLine(
                    ("Teacher own {0} courses").FormatInvariant(userCourses.Count)
                );
            }
            catch (WebException ex)
            {
                // Errors without a response are treated as plain failures.
                var response = ex.Response as HttpWebResponse;
                if (response != null)
                {
                    // 403 means the token has expired.
                    if (response.StatusCode == HttpStatusCode.Forbidden)
                        throw new SignedInTokenExpiredException(ex.Message, ex);
                }

                // Other web errors leave the cache as it is.
                return null;
            }

            // わずかな待機時間を入れて心証をよくする
            await Task.Delay(300);
        
            // リストをデータベースに格納
            await CacheOwnCoursesAsync(false, userCourses, cancellationToken);
            // Null both on success and on failure, so the return value carries no status.
            return null;
        }

        /// <summary>
        /// Refreshes the teacher's courses that include colleagues' classes. It always returns
        /// null.
        /// </summary>
        private async Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListOtherCoursesForTeacherAsync(CancellationToken cancellationToken)
        {
            // Null when no one is signed in.
            var user = _signedInUser.PersonalUser;
            if (user == null)
                return null;

            // キャッシュして返す
            List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>> userCourses;
            // Only WebException is caught.
            try
            {
                // この人がアクセスできるコースを取得する
                var courses = await _remoteClientService.TryListActiveCoursesForTeacherAsync(
                    _signedInUser,
                    ListActiveCoursesRequestType.CacheOrNoCache,
                    cancellationToken
                ).ConfigureAwait(false);

                // この人が受講者として受講できるコース一覧（公開されている一般のコース）
                userCourses = courses.GetTeacherSchoolCourses(user).Where(course =>
                        {
                            // A course is kept when at least one class is not the user's own, has
                            // a real id and is enabled. Example: classes {own, other disabled,
                            // other id 7 enabled} keep the course.
                            return course.Groups.Any(group =>
                                {
                                    return !group.IsTeacherUser && group.Id > 0 && group.IsEnabled;
                                }
                            );
                        }
                ).ToList();

                Trace.WriteLine(
                    ("Teacher others {0} courses").FormatInvariant(userCourses.Count)
                );
            }
            catch (WebException ex)
            {
                // Errors without a response are treated as plain failures.
                var response = ex.Response as HttpWebResponse;
                if (response != null)
                {
                    // 403 is turned into token expiry.
                    if (response.StatusCode == HttpStatusCode.Forbidden)
                        throw new SignedInTokenExpiredException(ex.Message, ex);
                }

                // Other web errors return null.
                return null;
            }

            // わずかな待機時間を入れて心証をよくする
            await Task.Delay(300);
        
            // リストをデータベースに格納
            await CacheOwnCoursesAsync(false, userCourses, cancellationToken);
            // Always null; the data is read through ListOtherCoursesAsync.
            return null;
        }

        /// <summary>
        /// Student version of the course list. It uses the "Own" keys that the teacher own-list
        /// also uses, so both roles share those cache entries under the same keys. There is no
        /// own/other split.
        /// </summary>
        private async Task<IReadOnlyCollection<LocalCourseGroupView>> ListCoursesForStudentAsync(CancellationToken cancellationToken)
        {
            // Throws when no one is signed in.
            var user = _signedInUser.PersonalUser;
            if (user == null)
                throw new UnauthorizedAccessException();

            // 結果を出力 : 連続して呼び出されないようにする
            const string cacheKey = "Services.UserContext.ListCoursesAsync/";

            // Same key text as the teacher own-active key.
            string activeCacheKey = (cacheKey + "OwnActive");
            // 1/3 second throttle, with expired results allowed.
            var activeCourses = (await Cacheable.TryGetAsync<LocalCourseGroupView[]>(new CacheParameters
            {
                CacheKey = activeCacheKey,
                CacheTime = TimeSpan.FromSeconds(1 / 3.0),
                AllowsExpired = true
            },
            async () =>
            {
                // The database read runs on the thread pool.
                var data = await Task.Run(async delegate
                {
                    using (var connection = await _signedInUser.OpenSQLiteConnectionAsync())
                    {
                        // Active categories only.
                        var localCourseCategories = connection.Table<LocalCourseCategory>()
                            .Where(category => category.IsArchive == false)
                            .ToDictionary(category => category.RemoteCourseCategoryId);

                        // Full tables, matched by id below.
                        var localSubjects = connection.Table<LocalSubject>().ToDictionary(subject => subject.Id);
                        var localGroups = connection.Table<LocalUserGroup>().ToDictionary(group => group.Id);

                        // All three tables must be non-empty for a cached list to count.
                        bool dataPresent = localCourseCategories.Any()
                        && localSubjects.Any()
                        && localGroups.Any();

                        return new
                        {
                            LocalCourseCategories = localCourseCategories,
                            LocalSubjects = localSubjects,
                            LocalGroups = localGroups,
                            IsDataPresent = dataPresent
                        };
                    }
                }).ConfigureAwait(false);

                // Without local data the factory returns null.
                if (data.IsDataPresent)
                {
                    // Cancellation is checked after the read.
                    cancellationToken.ThrowIfCancellationRequested();

                    // コースを取得する
                    var courseGroupViews = data.LocalCourseCategories
                        .Select(p => p.Value)
                        .Select(category =>
                        {
                            // コースに属する教科
                            List<LocalSubjectView> courseSubjects;
                            {
                                // Subject ids stored on the category.
                                var localSubjects = category.CourseSubjectList;
                                if (localSubjects != null)
                                {
                                    // Enabled subjects, by name, then by URI.
                                    courseSubjects = (
                                        from localSubjectId in localSubjects
                                        let localSubject = data.LocalSubjects.GetOrNull(localSubjectId)
                                        where localSubject != null
                                        where localSubject.IsCourseEnabled
                                        orderby
                                            localSubject.SubjectName,
                                            localSubject.WebsiteUri
                                        select new LocalSubjectView(localSubject)
                                    ).ToList();
                                }
                                else
                                {
                                    courseSubjects = new List<LocalSubjectView>();
                                }
                            }

                            // コースに属するクラス
                            List<LocalUserGroupView> courseGroups;
                            {
                                // Class ids stored on the category.
                                var localGroups = category.CourseUserGroupList;
                                if (localGroups != null)
                                {
                                    // Students see every enabled class; no teacher filter applies.
                                    courseGroups = (
                                        from localGroupId in localGroups
                                        let localGroup = data.LocalGroups.GetOrNull(localGroupId)
                                        where localGroup != null
                                        where localGroup.IsCourseEnabled
                                        orderby
                                            localGroup.CourseCategoryName,
                                            localGroup.GroupName
                                        select new LocalUserGroupView(localGroup)
                                    ).ToList();
                                }
                                else
                                {
                                    courseGroups = new List<LocalUserGroupView>();
                                }
                            }

                            // Categories without classes are dropped by the filter that follows.
                            return new LocalCourseGroupView(category, courseGroups, courseSubjects);
                        })
                        .Where(courseGroup => courseGroup.HasClasses)
                        .OrderBy(courseGroup => courseGroup.CourseCategoryName)
                        .ToList();

                    // 確認して終わる
                    return new TimeBoundData<LocalCourseGroupView[]>(courseGroupViews.ToArray());
                }
                else
                {
                    // Null marks "no local data".
                    return null;
                }
            }).ConfigureAwait(false))
            .DataOrNull;

            // Throttles the student refresh under its own key.
            string fetchCacheKey = (cacheKey + "OwnFetch");
            // This factory returns null, so fetchCourses stays null from this path.
            var fetchCourses = (await Cacheable.TryGetAsync<LocalCourseGroupView[]>(new CacheParameters
            {
                CacheKey = fetchCacheKey,
                CacheTime = TimeSpan.FromSeconds(1 / 3.0),
                AllowsExpired = true
            },
            async () =>
            {
                // The result is ignored. A failed refresh only shows as missing local data on the
                // next call.
                await TryUpdateCoursesForStudentAsync(false, cancellationToken);
                // The refreshed rows are read through the active key on a later call.
                return null;
            }).ConfigureAwait(false))
            .DataOrNull;

            // キャッシュしていない分については強制的に取り直す
            if (activeCourses == null && fetchCourses == null)
            {
                // Both keys are cleared so the forced load runs now.
                Cacheable.Clear(activeCacheKey);
                Cacheable.Clear(fetchCacheKey);

                // Stored under the active key with no CacheTime set.
                var coursesFromRemote = (await Cacheable.TryGetAsync<LocalCourseGroupView[]>(new CacheParameters
                {
                    CacheKey = activeCacheKey,
                    AllowsExpired = true
                },
                async () =>
                {
                    // この人がアクセスできるコースを取得する
                    var courses = await _remoteClientService.TryListActiveCoursesForStudentAsync(
                        _signedInUser,
                        ListActiveCoursesRequestType.NoCache,
                        cancellationToken
                    ).ConfigureAwait(false);

                    // One transaction for the whole result.
                    using (var connection = await _signedInUser.OpenSQLiteConnectionAsync())
                    {
                        // Subjects by remote id, merged across categories.
                        var subjects = new Dictionary<long, LocalSubject>(); // 更新したものをマージ
                        // Classes by remote id, merged across categories.
                        var groups = new Dictionary<long, LocalUserGroup>(); // 更新したものをマージ
                        // Only categories new to the database.
                        var categories = new Dictionary<long, LocalCourseCategory>(); // ここから記録を拾う

                        // データを列挙
                        int addedSubjectCount = 0;
                        int addedGroupCount = 0;
                        {
                            // Sorted by name, descending.
                            var remoteCategories = (
                                from category in courses
                                orderby category.Name descending
                                select category
                            );

                            // コース項目を作成
                            foreach (var remoteCategory in remoteCategories)
                            {
                                // Remote id equals local key.
                                var remoteCategoryId = remoteCategory.Id;
                                // Existing categories are updated in memory only.
                                var localCategory = connection.Find<LocalCourseCategory>(remoteCategoryId);
                                if (localCategory == null)
                                {
                                    // New categories start with empty sets. Unlike the teacher
                                    // path, no classes or subjects are linked to them afterwards.
                                    localCategory = new LocalCourseCategory();
                                    localCategory.RemoteCourseCategoryId = remoteCategoryId;
                                    localCategory.GroupSet = new LongSet();
                                    localCategory.SubjectSet = new LongSet();
                                    // Marked as cached at creation.
                                    localCategory.LocalCachedAt = DateTimeOffset.Now;
                                    categories[remoteCategoryId] = localCategory;
                                }
                                localCategory.CourseCategoryName = remoteCategory.Name;
                                // Applied to new and existing categories.
                                UpdateCourseInfo(localCategory, remoteCategory);
                            }

                            // コースに属する教科
                            foreach (var remoteSubject in courses.SelectMany(category => category.Subjects))
                            {
                                // キャッシュを取得
                                var remoteSubjectId = remoteSubject.Id;
                                // Map first, so repeats merge into one object.
                                var localSubject = subjects.GetOrNull(remoteSubjectId);
                                // Database row on a miss.
                                if (localSubject == null)
                                {
                                    // データベースから取得
                                    localSubject = connection.Find<LocalSubject>(remoteSubjectId);
                                }
                                // Merge remote values.
                                if (localSubject != null)
                                {
                                    // 情報をマージ
                                    UpdateSubjectInfo(localSubject, remoteSubject);
                                }
                                else
                                {
                                    // 新しい情報を区別
                                    localSubject = new LocalSubject();
                                    // Initialize a new subject.
                                    localSubject.InitializeBase();
                                    UpdateSubjectInfo(localSubject, remoteSubject);
                                }
                                // The last occurrence wins.
                                subjects[remoteSubjectId] = localSubject;
                                // Counts occurrences.
                                ++addedSubjectCount;
                            }

                            // コースに属するクラス
                            foreach (var remoteGroup in courses.SelectMany(category => category.Groups))
                            {
                                // クラスなしはクラスのリストに含めない
                                var remoteGroupId = remoteGroup.Id;
                                // Ids of zero or less are skipped.
                                if (remoteGroupId <= 0)
                                    continue;

                                // キャッシュを取得
                                var localGroup = groups.GetOrNull(remoteGroupId);
                                // Database row on a miss.
                                if (localGroup == null)
                                {
                                    // データベースから取得
                                    localGroup = connection.Find<LocalUserGroup>(remoteGroupId);
                                }
                                // Merge remote values.
                                if (localGroup != null)
                                {
                                    // 情報をマージ
                                    UpdateClassInfo(localGroup, remoteGroup);
                                }
                                else
                                {
                                    // 新しい情報を区別
                                    localGroup = new LocalUserGroup();
                                    // Initialize a new class.
                                    localGroup.InitializeBase();
                                    UpdateClassInfo(localGroup, remoteGroup);
                                }
                                // The last occurrence wins.
                                groups[remoteGroupId] = localGroup;
                                // Counts occurrences.
                                ++addedGroupCount;
                            }
                        }
                        // Trace counts, the same format as the teacher path.
                        Trace.WriteLine(
                            ("Added {0} classes on {1} subjects {2} courses").FormatInvariant(addedGroupCount, addedSubjectCount, categories.Count)
                        );

                        // データを反映
                        var wroteSQLite = false;
                        {
                            // Opened always; committed only if something was written.
                            connection.StartTransaction();
                            foreach (var category in categories.Values)
                            {
                                // Categories are written first, then classes, then subjects.
                                ForceUpdate(connection, category);
                                wroteSQLite = true;
                            }
                            foreach (var group in groups.Values)
                            {
                                ForceUpdate(connection, group);
                                wroteSQLite = true;
                            }
                            foreach (var subject in subjects.Values)
                            {
                                ForceUpdate(connection, subject);
                                wroteSQLite = true;
                            }
                            // An empty result leaves the transaction uncommitted.
                            if (wroteSQLite)
                            {
                                // A cancel here discards the whole pass.
                                cancellationToken.ThrowIfCancellationRequested();
                                connection.Commit();
                            }
                        }

                        // クラス一覧のデータ確認 : データベースを利用
                        {
                            // Built from memory, not from the database.
                            var localCourses = new List<LocalCourseGroupView>();
                            foreach (var category in categories.Values)
                            {
                                List<LocalSubjectView> courseSubjects;
                                {
                                    // Subject ids on the category.
                                    var localSubjects = category.CourseSubjectList;
                                    if (localSubjects != null)
                                    {
                                        // Enabled subjects, by name, then by URI.
                                        courseSubjects = (
                                            from localSubjectId in localSubjects
                                            let localSubject = subjects.GetOrNull(localSubjectId)
                                            where localSubject != null
                                            where localSubject.IsCourseEnabled
                                            orderby
                                                localSubject.SubjectName,
                                                localSubject.WebsiteUri
                                            select new LocalSubjectView(localSubject)
                                        ).ToList();
                                    }
                                    else
                                    {
                                        courseSubjects = new List<LocalSubjectView>();
                                    }
                                }

                                List<LocalUserGroupView> courseGroups;
                                {
                                    // Class ids on the category.
                                    var localGroups = category.CourseUserGroupList;
                                    if (localGroups != null)
                                    {
                                        // Every enabled class, no teacher filter.
                                        courseGroups = (
                                            from localGroupId in localGroups
                                            let localGroup = groups.GetOrNull(localGroupId)
                                            where localGroup != null
                                            where localGroup.IsCourseEnabled
                                            orderby
                                                localGroup.CourseCategoryName,
                                                localGroup.GroupName
                                            select new LocalUserGroupView(localGroup)
                                        ).ToList();
                                    }
                                    else
                                    {
                                        courseGroups = new List<LocalUserGroupView>();
                                    }
                                }

                                // Not filtered by HasClasses, and not sorted.
                                localCourses.Add(new LocalCourseGroupView(category, courseGroups, courseSubjects));
                            }
                            // Stored under the active key.
                            return new TimeBoundData<LocalCourseGroupView[]>(localCourses.ToArray());
                        }
                    }
                }).ConfigureAwait(false))
                .DataOrNull;

                // The forced load result is returned directly.
                if (coursesFromRemote != null)
                    return coursesFromRemote;

                // Thrown when the forced load produced nothing.
                throw new KeyNotFoundException("No local cache found.");
            }

            // 古い方を返す
            if (activeCourses == null)
            {
                // Fetch data only exists if stored by another path.
                if (fetchCourses != null)
                    return fetchCourses;
                // No list from any source.
                throw new KeyNotFoundException("No local cache found.");
            }
            return activeCourses;
        }

        /// <summary>
        /// Refreshes the student's active courses. It returns null whether the refresh succeeded or
        /// not.
        /// </summary>
        private async Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListOwnCoursesForStudentAsync(CancellationToken cancellationToken)
        {
            // The result only decides which null is returned.
            if (!await TryUpdateCoursesForStudentAsync(false, cancellationToken).ConfigureAwait(false))
                return null;

            // キャッシュして返す
            return null;
        }

        /// <summary>
        /// Archive list for one year, for teachers. isOwn works the same as for active lists. It
        /// reads the local database only and throws KeyNotFoundException when nothing is there.
        /// </summary>
        private async Task<IReadOnlyCollection<LocalCourseGroupView>> ListArchiveCoursesForTeacherAsync(string year, bool isOwn, CancellationToken cancellationToken)
        {
            // Throws when no one is signed in.
            var user = _signedInUser.PersonalUser;
            if (user == null)
                throw new UnauthorizedAccessException();

            // 結果を出力 : 連続して呼び出されないようにする
            const string cacheKey = "Services.UserContext.ListCoursesAsync/";
            // Own and other archive lists use separate keys. The year is not part of the key, so
            // within 1/3 second a second year can get the first year's result.
            string archiveCacheKey = cacheKey + ((isOwn == true) ? "OwnArchive" : "OtherArchive");
            // 1/3 second throttle, with expired results allowed.
            var archiveCourses = (await Cacheable.TryGetAsync<LocalCourseGroupView[]>(new CacheParameters
            {
                CacheKey = archiveCacheKey,
                CacheTime = TimeSpan.FromSeconds(1 / 3.0),
                AllowsExpired = true
            },
            async () =>
            {
                // Read on the thread pool.
                var data = await Task.Run(async delegate
                {
                    using (var connection = await _signedInUser.OpenSQLiteConnectionAsync())
                    {
                        // Archived categories only.
                        var localCourseCategories = connection.Table<LocalCourseCategory>()
                            .Where(category => category.IsArchive == true)
                            .ToDictionary(category => category.RemoteCourseCategoryId);

                        // Full tables, matched by id.
                        var localSubjects = connection.Table<LocalSubject>().ToDictionary(subject => subject.Id);
                        var localGroups = connection.Table<LocalUserGroup>().ToDictionary(group => group.Id);

                        // All three tables must hold rows.
                        bool dataPresent = localCourseCategories.Any()
                        && localSubjects.Any()
                        && localGroups.Any();

                        return new
                        {
                            LocalCourseCategories = localCourseCategories,
                            LocalSubjects = localSubjects,
                            LocalGroups = localGroups,
                            IsDataPresent = dataPresent
                        };
                    }
                }).ConfigureAwait(false);

                // No local data gives null and then an exception.
                if (data.IsDataPresent)
                {
                    // Cancellation is checked after the read.
                    cancellationToken.ThrowIfCancellationRequested();

                    // コースを取得する
                    var courseGroupViews = (from category in data.LocalCourseCategories.Select(p => p.Value)
                        where category.ArchiveYear == year
                        select category
                    ).Select(category =>
                    {
                        // コースに属する教科
                        List<LocalSubjectView> courseSubjects;
                        {
                            // Subject ids on the category.
                            var localSubjects = category.CourseSubjectList;
                            if (localSubjects != null)
                            {
                                // Enabled subjects, by name, then by URI.
                                courseSubjects = (
                                    from localSubjectId in localSubjects
                                    let localSubject = data.LocalSubjects.GetOrNull(localSubjectId)
                                    where localSubject != null
                                    where localSubject.IsCourseEnabled
                                        orderby
                                            localSubject.SubjectName,
                                            localSubject.WebsiteUri
                                    select new LocalSubjectView(localSubject)
                                ).ToList();
                            }
                            else
                            {
                                courseSubjects = new List<LocalSubjectView>();
                            }
                        }

                        // コースに属するクラス
                        List<LocalUserGroupView> courseGroups;
                        {
                            // Class ids on the category.
                            var localGroups = category.CourseUserGroupList;
                            if (localGroups != null)
                            {
                                // Own: all enabled classes.
                                if (isOwn)
                                {
                                    courseGroups = (
                                        from localGroupId in localGroups
                                        let localGroup = data.LocalGroups.GetOrNull(localGroupId)
                                        where localGroup != null
                                        where localGroup.IsCourseEnabled
                                        orderby
                                            localGroup.CourseCategoryName,
                                            localGroup.GroupName
                                        select new LocalUserGroupView(localGroup)
                                    ).ToList();
                                }
                                else
                                {
                                    // Other: enabled classes not taught by the signed-in user.
                                    courseGroups = (
                                        from localGroupId in localGroups
                                        let localGroup = data.LocalGroups.GetOrNull(localGroupId)
                                        where localGroup != null
                                        where localGroup.IsCourseEnabled
                                        where localGroup.TeacherUserId != user.Id
                                        orderby
                                            localGroup.CourseCategoryName,
                                            localGroup.GroupName
                                        select new LocalUserGroupView(localGroup)
                                    ).ToList();
                                }
                            }
                            else
                            {
                                courseGroups = new List<LocalUserGroupView>();
                            }
                        }

                        // Empty categories are removed by the filter that follows.
                        return new LocalCourseGroupView(category, courseGroups, courseSubjects);
                    })
                    .Where(courseGroup => courseGroup.HasClasses)
                    .OrderBy(courseGroup => courseGroup.CourseCategoryName)
                    .ToList();

                    // 確認して終わる
                    return new TimeBoundData<LocalCourseGroupView[]>(courseGroupViews.ToArray());
                }

                // Null leads to the KeyNotFoundException below.
                return null;
            }).ConfigureAwait(false))
            .DataOrNull;

            // There is no server fallback here; callers refresh first through the TryUpdate
            // method.
            if (archiveCourses == null)
                throw new KeyNotFoundException("No local cache found.");

            return archiveCourses;
        }

        /// <summary>
        /// Refreshes the teacher's own archived courses for a year. It always returns null.
        /// </summary>
        private async Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListArchiveOwnCoursesForTeacherAsync(string year, CancellationToken cancellationToken)
        {
            // Null when no one is signed in.
            var user = _signedInUser.PersonalUser;
            if (user == null)
                return null;

            // キャッシュして返す
            List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>> userCourses;
            // Only WebException is caught.
            try
            {
                // この人がアクセスできるコースを取得する
                var courses = await _remoteClientService.TryListArchiveCoursesForTeacherAsync(
                    _signedInUser,
                    ListArchiveCoursesRequestType.CacheOrNoCache,
                    cancellationToken
                ).ConfigureAwait(false);

                // この人が受講者として受講できるコース一覧（公開されている一般のコース）
                userCourses = courses.GetTeacherSchoolCourses(year, user).ToList();

                Trace.WriteLine(
                    ("Archive teacher own {0} courses").FormatInvariant(userCourses.Count)
                );
            }
            catch (WebException ex)
            {
                // Errors without a response are plain failures.
                var response = ex.Response as HttpWebResponse;
                if (response != null)
                {
                    // 403 means the token has expired.
                    if (response.StatusCode == HttpStatusCode.Forbidden)
                        throw new SignedInTokenExpiredException(ex.Message, ex);
                }

                // Other web errors return null.
                return null;
            }

            // わずかな待機時間を入れて心証をよくする
            await Task.Delay(300);
        
            // リストをデータベースに格納
            await CacheOwnCoursesAsync(true, userCourses, cancellationToken);
            // The data is read through ListArchiveOwnCoursesAsync.
            return null;
        }

        /// <summary>
        /// Refreshes archived courses that include colleagues' classes. It always returns null.
        /// </summary>
        private async Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListArchiveOtherCoursesForTeacherAsync(string year, CancellationToken cancellationToken)
        {
            // Null when no one is signed in.
            var user = _signedInUser.PersonalUser;
            if (user == null)
                return null;

            // キャッシュして返す
            List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>> userCourses;
            // Only WebException is caught.
            try
            {
                // この人がアクセスできるコースを取得する
                var courses = await _remoteClientService.TryListArchiveCoursesForTeacherAsync(
                    _signedInUser,
                    ListArchiveCoursesRequestType.CacheOrNoCache,
                    cancellationToken
                ).ConfigureAwait(false);

                // この人が受講者として受講できるコース一覧（公開されている一般のコース）
                userCourses = courses.GetTeacherSchoolCourses(year, user).Where(course =>
                        {
                            // Kept when at least one class is someone else's, has a real id and is
                            // enabled.
                            return course.Groups.Any(group =>
                                {
                                    return !group.IsTeacherUser && group.Id > 0 && group.IsEnabled;
                                }
                            );
                        }
                ).ToList();

                Trace.WriteLine(
                    ("Archive teacher others {0} courses").FormatInvariant(userCourses.Count)
                );
            }
            catch (WebException ex)
            {
                // Errors without a response are plain failures.
                var response = ex.Response as HttpWebResponse;
                if (response != null)
                {
                    // 403 means the token has expired.
                    if (response.StatusCode == HttpStatusCode.Forbidden)
                        throw new SignedInTokenExpiredException(ex.Message, ex);
                }

                // Other web errors return null.
                return null;
            }

            // わずかな待機時間を入れて心証をよくする
            await Task.Delay(300);
        
            // リストをデータベースに格納
            await CacheOwnCoursesAsync(true, userCourses, cancellationToken);
            // Always null.
            return null;
        }

        /// <summary>
        /// Archive list for one year, for students. It shares the "OwnArchive" key with the teacher
        /// own archive list.
        /// </summary>
        private async Task<IReadOnlyCollection<LocalCourseGroupView>> ListArchiveCoursesForStudentAsync(string year, CancellationToken cancellationToken)
        {
            // Throws when no one is signed in.
            var user = _signedInUser.PersonalUser;
            if (user == null)
                throw new UnauthorizedAccessException();

            // 結果を出力 : 連続して呼び出されないようにする
            const string cacheKey = "Services.UserContext.ListCoursesAsync/";

            // The year is not part of the key.
            string archiveCacheKey = (cacheKey + "OwnArchive");
            // 1/3 second throttle.
            var archiveCourses = (await Cacheable.TryGetAsync<LocalCourseGroupView[]>(new CacheParameters
            {
                CacheKey = archiveCacheKey,
                CacheTime = TimeSpan.FromSeconds(1 / 3.0),
                AllowsExpired = true
            },
            async () =>
            {
                // Read on the thread pool.
                var data = await Task.Run(async delegate
                {
                    using (var connection = await _signedInUser.OpenSQLiteConnectionAsync())
                    {
                        // Archived categories only.
                        var localCourseCategories = connection.Table<LocalCourseCategory>()
                            .Where(category => category.IsArchive == true)
                            .ToDictionary(category => category.RemoteCourseCategoryId);

                        // Full tables.
                        var localSubjects = connection.Table<LocalSubject>().ToDictionary(subject => subject.Id);
                        var localGroups = connection.Table<LocalUserGroup>().ToDictionary(group => group.Id);

                        // All three tables must hold rows.
                        bool dataPresent = localCourseCategories.Any()
                        && localSubjects.Any()
                        && localGroups.Any();

                        return new
                        {
                            LocalCourseCategories = localCourseCategories,
                            LocalSubjects = localSubjects,
                            LocalGroups = localGroups,
                            IsDataPresent = dataPresent
                        };
                    }
                }).ConfigureAwait(false);

                // No local data gives null.
                if (data.IsDataPresent)
                {
                    // Cancellation is checked after the read.
                    cancellationToken.ThrowIfCancellationRequested();

                    // コースを取得する
                    var courseGroupViews = (from category in data.LocalCourseCategories.Select(p => p.Value)
                        where category.ArchiveYear == year
                        select category
                    ).Select(category =>
                    {
                        // コースに属する教科
                        List<LocalSubjectView> courseSubjects;
                        {
                            // Subject ids on the category.
                            var localSubjects = category.CourseSubjectList;
                            if (localSubjects != null)
                            {
                                // Enabled subjects, by name, then by URI.
                                courseSubjects = (
                                    from localSubjectId in localSubjects
                                    let localSubject = data.LocalSubjects.GetOrNull(localSubjectId)
                                    where localSubject != null
                                    where localSubject.IsCourseEnabled
                                        orderby
                                            localSubject.SubjectName,
                                            localSubject.WebsiteUri
                                    select new LocalSubjectView(localSubject)
                                ).ToList();
                            }
                            else
                            {
                                courseSubjects = new List<LocalSubjectView>();
                            }
                        }

                        // コースに属するクラス
                        List<LocalUserGroupView> courseGroups;
                        {
                            // Class ids on the category.
                            var localGroups = category.CourseUserGroupList;
                            if (localGroups != null)
                            {
                                // Every enabled class.
                                courseGroups = (
                                    from localGroupId in localGroups
                                    let localGroup = data.LocalGroups.GetOrNull(localGroupId)
                                    where localGroup != null
                                    where localGroup.IsCourseEnabled
                                    orderby
                                        localGroup.CourseCategoryName,
                                        localGroup.GroupName
                                    select new LocalUserGroupView(localGroup)
                                ).ToList();
                            }
                            else
                            {
                                courseGroups = new List<LocalUserGroupView>();
                            }
                        }

                        // Empty categories are filtered out afterwards.
                        return new LocalCourseGroupView(category, courseGroups, courseSubjects);
                    })
                    .Where(courseGroup => courseGroup.HasClasses)
                    .OrderBy(courseGroup => courseGroup.CourseCategoryName)
                    .ToList();

                    // 確認して終わる
                    return new TimeBoundData<LocalCourseGroupView[]>(courseGroupViews.ToArray());
                }

                // Null leads to the exception below.
                return null;
            }).ConfigureAwait(false))
            .DataOrNull;

            // Local data only; there is no server fallback.
            if (archiveCourses == null)
                throw new KeyNotFoundException("No local cache found.");

            return archiveCourses;
        }

        /// <summary>
        /// The year is not passed on; the student refresh loads every archived course. It always
        /// returns null.
        /// </summary>
        private async Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListArchiveOwnCoursesForStudentAsync(string year, CancellationToken cancellationToken)
        {
            // The result only picks which null is returned.
            if (!await TryUpdateCoursesForStudentAsync(true, cancellationToken).ConfigureAwait(false))
                return null;

            // キャッシュして返す
            return null;
        }

        /// <summary>
        /// Collects the archive years of all cached archived categories, without duplicates, in
        /// first-seen order. It returns null when no archived category is stored.
        /// </summary>
        public async Task<IReadOnlyCollection<string>> ListArchiveYearsAsync(CancellationToken cancellationToken)
        {
            // Read on the thread pool.
            var data = await Task.Run(async delegate
            {
                // キャッシュして返す
                using (var connection = await _signedInUser.OpenSQLiteConnectionAsync())
                {
                    // Keyed by remote id. Only the values are used below.
                    var localCourseCategories = connection.Table<LocalCourseCategory>().Where(category => category.IsArchive == true).ToDictionary(category => category.RemoteCourseCategoryId);
                    bool dataPresent = localCourseCategories.Any();
                    return new
                    {
                        LocalCourseCategories = localCourseCategories,
                        IsDataPresent = dataPresent
                    };
                }
            }).ConfigureAwait(false);

            // Cancellation is checked after the read, before the list is built.
            cancellationToken.ThrowIfCancellationRequested();

            if (data.IsDataPresent)
            {
                var list = new List<string>();

                var categories = data.LocalCourseCategories.Select(category => category.Value);
                foreach (var category in categories)
                {
                    if (category == null)
                        continue;

                    var archiveYears = category.CourseArchiveYearList;
                    // Categories without years add nothing.
                    if (archiveYears == null || !archiveYears.Any())
                        continue;

                    foreach (var archiveYear in archiveYears)
                    {
                        // List.Contains keeps the first-seen order. The cost grows with the square
                        // of the number of years, which is fine for short lists.
                        if (list.Contains(archiveYear))
                            continue;
                        list.Add(archiveYear);
                    }
                }

                return list;
            }

            // Null, not an empty list, when no archived category exists.
            return null;
        }

        /// <summary>
        /// Fetches the archive years from the server and deletes cached archived categories whose
        /// year is no longer listed. Returns the years, or null on no user or on a web error other
        /// than 403.
        /// </summary>
        public async Task<IReadOnlyCollection<string>> TryUpdateAndListArchiveYearsAsync(CancellationToken cancellationToken)
        {
            // Null when no one is signed in.
            var user = _signedInUser.PersonalUser;
            if (user == null)
                return null;

            // キャッシュして返す
            try
            {
                // この人がアクセスできるアーカイブを取得する
                var courses = await _remoteClientService.TryListArchiveYearsAsync(
                    _signedInUser,
                    ListArchiveYearsRequestType.Auto,
                    cancellationToken
                ).ConfigureAwait(false);

                // この人が受講者として受講できるコース一覧（公開されている一般のコース）
                var years = courses.ListStudentArchiveYears(user).ToList();

                // リストをデータベースに格納
                await Task.Run(async delegate
                {
                    // One transaction for all deletes.
                    using (var connection = await _signedInUser.OpenSQLiteConnectionAsync())
                    {
                        connection.StartTransaction();
                        {
                            // 消えたアーカイブ年を削除する
                            var query = connection.Table<LocalCourseCategory>().Where(category => category.IsArchive == true && years.Contains(category.ArchiveYear) == false);
                            foreach (var category in query)
                            {
                                // Only the category rows are deleted; their subject and class rows
                                // stay.
                                connection.Delete(category);
                            }
                        }
                        connection.Commit();
                    }
                }).ConfigureAwait(false);

                // Checked after the deletes are committed, so a cancel here does not undo them.
                cancellationToken.ThrowIfCancellationRequested();

                return years;
            }
            catch (WebException ex)
            {
                // Errors without a response are plain failures.
                var response = ex.Response as HttpWebResponse;
                if (response != null)
                {
                    // 403 means the token has expired.
                    if (response.StatusCode == HttpStatusCode.Forbidden)
                        throw new SignedInTokenExpiredException(ex.Message, ex);
                }

                // Other web errors return null and delete nothing.
                return null;
            }
        }

        /// <summary>
        /// Returns an asset's local file, downloading it when needed. Downloads run one at a time
        /// under Cacheable.ExclusiveAccess. With downloadProgress the fetch reports progress and
        /// can be cancelled; without it the file comes from GetStorageFileAsync.
        /// </summary>
        public async Task<StorageFile> GetAssetFileAsync(Asset asset, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // 同期が完了しているなら返す
            if (asset.IsLocal)
            {
                // Fast path without taking the lock.
                var storageFile = asset.StorageFile;
                Debug.Assert(storageFile != null, asset.DownloadUri != null ? asset.DownloadUri.AbsoluteUri : "");
                return (StorageFile)storageFile;
            }

            // プロパティ名でキーを割り当て : ファイル名よりもキー
            const string propertyName = "DocumentResolver.GetFileAsync";

            // 同時に同一ファイルをダウンロードしないように逐次実行
            await Cacheable.ExclusiveAccess.WaitAsync();
            try
            {
                // 同期が完了していたなら中断
                if (asset.IsLocal)
                {
                    var storageFile = asset.StorageFile;
                    Debug.Assert(storageFile != null, asset.DownloadUri != null ? asset.DownloadUri.AbsoluteUri : "");
                    return (StorageFile)storageFile;
                }

                // 再ダウンロードの期限切れ
                if (asset.IsExpired)
                {
                    // データベースを更新した状態で編集
                    using (var connection = _signedInUser.OpenConnection())
                    {
                        // Caching state is reset before the refresh, so EnsureLocalAssetAsync does
                        // not return early.
                        asset.InitializeCaching();
                        await EnsureLocalAssetAsync(connection, asset, false);
                    }
                    // Calls itself to serve the refreshed file through the normal path.
                    return await GetAssetFileAsync(asset, cancellationToken, downloadProgress);
                }

                // キャンセルを検査
                cancellationToken.ThrowIfCancellationRequested();

                // ダウンロードするように指示を受けているか
                if (downloadProgress != null)
                {
                    try
                    {
                        Trace.WriteLine(string.Concat("BeginOperationAsync for Download : ", propertyName, " (", cancellationToken.IsCancellationRequested, ")"));
                        // AsyncInfo.Run gives the fetch its own token, and the Register below
                        // cancels the fetch operation when that token fires.
                        return (StorageFile)await AsyncInfo.Run(async token =>
                            {
                                // Progress values are converted with
                                // AmountOfDataTransferred.GetAccurate.
                                var fetchOperation = asset.GetFetchOperation((c, i) => AmountOfDataTransferred.GetAccurate(c, i));
                                // useSynchronizationContext false: the cancel callback runs on
                                // whatever thread signals, not on the UI context.
                                using (token.Register(() => fetchOperation.Cancel(), useSynchronizationContext: false))
                                {
                                    fetchOperation.Progress += delegate(IAsyncOperationWithProgress<IStorageFile, Loi.Lib.Net.FetchProgress> operation, Loi.Lib.Net.FetchProgress args)
                                    {
                                        // Progress is forwarded without switching threads.
                                        downloadProgress.Report(args.AmountOfDataTransferred);
                                    };

                                    // キャンセルチェック
                                    Debug.Assert(token.IsCancellationRequested == false);

                                    // Awaiting the operation gives the file or throws when the
                                    // fetch is cancelled.
                                    var storageFile = await fetchOperation;

                                    // キャンセルチェック
                                    if (token.IsCancellationRequested)
                                        await storageFile.DeleteAsync();

                                    return storageFile;
                                }
                            }
                        );
                    }
                    finally
                    {
                        Trace.WriteLine(string.Concat("FinishOperationAsync for Download : ", propertyName, " (", cancellationToken.IsCancellationRequested, ")"));
                    }
                }
                else
                {
                    // Waits for deployment to finish before reading the file.
                    await ApplicationCompat.AfterDeployment;
                    return (StorageFile)await asset.GetStorageFileAsync();
                }
            }
            finally
            {
                // Released in finally, so an exception never keeps the lock held.
                Cacheable.ExclusiveAccess.Pulse();
            }
        }

        /// <summary>
        /// Loads a thumbnail of one frame in the given size, creating it when needed. A Big
        /// thumbnail is made by copying the Small file; a Small one is downloaded from the server.
        /// newExtension is not read.
        /// </summary>
        private async Task EnsureLocalAssetThumbnailAsync(SQLiteConnection connection, Asset asset, ThumbnailSize size, uint frameIndex, string newExtension)
        {
            try
            {
                // ロードして取り出すのはまだ
                await asset.LoadLocalAssetThumbnailAsync(size, frameIndex);
                // An already-loaded thumbnail ends the work here.
                return;
            }
            catch (NullReferenceException)
            {
            }

            // Big thumbnails are not downloaded; the Small file is copied in their place. This
            // needs a local Small thumbnail for the same frame.
            if (size == ThumbnailSize.Big)
            {
                var smallAsset = asset.GetLocalAssetThumbnail(ThumbnailSize.Small, frameIndex);
                var bigAsset = asset.GetLocalAssetThumbnail(ThumbnailSize.Big, frameIndex);
                {
                    // Long-path support is enabled for source and target before the copy.
                    await DravoNiaFile.EnableLongPath(smallAsset.StorageFile.Path);

                    // The extension is removed from the target path. Example: "x/big.png" becomes
                    // "x/big".
                    var destinationPath = Path.ChangeExtension(bigAsset.StorageFile.Path, null);
                    await DravoNiaFile.EnableLongPath(destinationPath);

                    // ReplaceExisting overwrites any earlier copy.
                    await FileIOCompat.TryCopyAsync(
                        smallAsset.StorageFile.Path,
                        _signedInUser.UserDirectory.Documents.Path,
                        destinationPath,
                        NameCollisionOption.ReplaceExisting
                    );
                    var storageFile = bigAsset.SetLocal(
                        await FileIOCompat.GetFileFromPathAsync(destinationPath)
                    );
                    // The asset's download URI is recorded as the source of the copied file.
                    bigAsset.SetLocal(storageFile, asset.DownloadUri);
                }
                // The row is written in its own transaction.
                connection.RunInTransaction(delegate
                {
                    // assumed attached
                    bigAsset.ForceUpdate(_signedInUser, connection);
                });

                // ロードして終了
                await bigAsset.LoadLocalAssetThumbnailAsync(size, frameIndex);
                return;
            }

            // generate remote
            var source = size == ThumbnailSize.Big ? asset.GetRemoteThumbnailBigUri(_signedInUser.UserDirectory.Network, frameIndex) : asset.GetRemoteThumbnailSmallUri(_signedInUser.UserDirectory.Network, frameIndex);
            // The target path is relative to the user's Documents folder.
            var destinationPath = Path.Combine(_signedInUser.UserDirectory.Documents.Path, await asset.GenerateLocalAssetThumbnailPathAsync(size, frameIndex));
            // Enables long-path support before writing.
            await DravoNiaFile.EnableLongPath(destinationPath);
            // Not cancellable once started; a 403 becomes token expiry.
            await RunDownloadAsync(async delegate
            {
                var storageFile = await FileIOCompat.TryDownloadAsync(source, destinationPath);
                // Debug-only null check.
                Debug.Assert(storageFile != null);

                // register
                var thisAsset = asset.GetLocalAssetThumbnail(size, frameIndex);
                // Base fields are reset before the new file is recorded.
                thisAsset.InitializeBase();
                thisAsset.SetLocal(storageFile, source);
                // The row is written in its own transaction.
                connection.RunInTransaction(delegate
                {
                    // assumed attached
                    thisAsset.ForceUpdate(_signedInUser, connection);
                });

                // ロードして終了
                await thisAsset.LoadLocalAssetThumbnailAsync(size, frameIndex);
                return;
            }, CancellationToken.None);
        }

        public async Task<LocalNoteView> ResolveNoteVersionConflictAsync(Guid noteId, CancellationToken cancellationToken)
        {
            // Cancellation is observed only up front; the server query below is not given the
            // token.
            cancellationToken.ThrowIfCancellationRequested();

            GetHighestVersionNoteResponse response = null;

            try
            {
                // A 404 leaves response null, meaning the server holds no competing version and
                // the local note is kept as a renamed copy. Any other HTTP failure propagates
                // before anything local is touched.
                response = await GetApi<GenericApi>().GetHighestVersionNoteAsync(noteId, null);
            }

            catch (HttpRequestException e)
            {
                if (e.Status != HttpStatusCode.NotFound)
                {
                    throw;
                }
            }

            ILocalTransaction transaction = null;
            var graph             = await _offlineDataGraph.Lazy;
            LocalNote localNote   = null;
            LocalNote modifiedNote;
            try
            {
                localNote = await graph.GetNoteAsync(noteId);

                if (response != null)
                {
                    // A server version at or above the current API version cannot be resolved by
                    // taking the server copy, so the conflict is reported to the caller with the
                    // note's title.
                    if (response.Version >= QuataTixApi.Current.Version)
                    {
                        throw new InvalidOperationException(Strings.Messages.ConflictOccurred(localNote.Title));
                    }

                    // The server copy wins: it is written locally and returned without opening a
                    // transaction, so the catch below has nothing to roll back in this path.
                    await graph.SynchronizeNoteAsync(response.Note);
                    return LocalNoteView.From(response.Note);
                }

                // The transaction spans the note write, the card re-parenting and the body commit,
                // so a failure in any of them rolls back together.
                transaction = ((ILocalDataGraphEntry)graph).BeginTransaction();

                // The clone is modified so that localNote still identifies the stored row for the
                // recovery call in the catch block.
                modifiedNote = localNote.Clone<LocalNote>();

                modifiedNote.Title = Strings.Messages.ConflictOccurred(modifiedNote.Title);

                modifiedNote.Version = QuataTixApi.Current.Version;

                await graph.ApplyNoteAsync(modifiedNote, cancellationToken);

                var pageDocuments = await ((LocalDocumentSet)graph.Documents).GetNoteDocumentsAsync(localNote.Id);

                // Pairs each page of the body with the stored document whose PageId matches it.
                // Pages without a stored document are dropped by the inner join.
                var mapped = from page in new PageCollection(modifiedNote.Body)
                            join pageDocument in pageDocuments
                            on page.Id equals pageDocument.PageId
                            select new { PageId = page.Id, Document = pageDocument };

                foreach (var pair in mapped)
                {
                    // Selects the cards that sit on a document page whose tag points at this
                    // pair's document. Those cards are re-parented to the document and re-tagged
                    // with a null page number and their post author.
                    var annotationCards = from card in modifiedNote.Cards
                                          where (from certainOnePage in modifiedNote.Body
                                                 where
                                                   certainOnePage is DocumentPage &&
                                                   ((DocumentPage)certainOnePage).Element.Value.Tag.DocumentPageTag != null &&
                                                   ((DocumentPage)certainOnePage).Element.Value.Tag.DocumentPageTag.DocumentId == pair.Document.Id
                                                   &&
                                                   card.PageId == certainOnePage.Id
                                                 select certainOnePage).Any()
                                          select card;

                    foreach (var annotationCard in annotationCards)
                    {
                        annotationCard.Parent = pair.Document;
                        annotationCard.DocumentPageTag = new DocumentPageTag(pair.Document.Id, null, annotationCard.Post.User.ToAuthorId());
                    }

                    // The document now belongs to the modified note, and the note lists it among
                    // its relatives, so both sides of the link are written together.
                    pair.Document.Parent    = modifiedNote;
                    modifiedNote.Relatives += pair.Document;
                }

                await modifiedNote.Body.EnsureTransactionIsCommittedAsync(
                     transaction,
                     graph,
                     cancellationToken,
                     DravoNia.Foundation.Unit.Instance
                );

                // The document cache is saved before Commit, so a failure here still rolls back
                // the note changes.
                var documentCache = ((LocalDocumentSet)graph.Documents).GetCacheSet(modifiedNote.Id).Documents;
                await documentCache.SaveAsync(modifiedNote.Body);

                transaction.Commit();

                // EnsureNoteAsync runs only after Commit, so it sees the committed row.
                await graph.EnsureNoteAsync(modifiedNote.Id);

                return LocalNoteView.From(modifiedNote);
            }
            catch (Exception e)
            {
                // The note is re-ensured on every failure path whenever it was loaded, even when
                // no transaction was begun.
                if (localNote != null)
                {
                    await graph.EnsureNoteAsync(localNote.Id);
                }
                transaction?.Rollback();

                // Only these exception kinds emit the ConflictOccurred event, which is
                // fire-and-forget. Every exception is still rethrown.
                if (e is MemberAccessException || e is ArgumentException || e is SQLiteException)
                {
                    Logger.Event("ConflictOccurred")
                        .AddDescription(noteId.ToString())
                        .EmitAsync(System.Threading.CancellationToken.None).Ignore();
                }
                throw;
            }
        }

        async Task EnsureDocumentAsync(long documentId, CancellationToken cancellationToken,
                                       IProgress<AmountOfDataTransferred> downloadProgress = null)
        {
            cancellationToken.ThrowIfCancellationRequested();

            try
            {
                var invoker = GetApiInvoker().WithBackgroundScheduler().WithNetworkSession(true)
                                             .WithLongTimeout()
                                             .WithPriority(NetworkPriority.Interactive);
                var sourceinfo = await invoker.GetDocumentSourceInfoAsync(documentId);

                // A source name without an extension is stored as ".jpg".
                var extension = Path.GetExtension(sourceinfo.Name);
                if (String.IsNullOrEmpty(extension))
                {
                    extension = ".jpg";
                }
                // A missing Children list counts as a single frame.
                var frameCount = sourceinfo.Children == null ? 1 : sourceinfo.Children.Count;

                // The body is downloaded into a temporary file under its lock, then copied into
                // the document folder, so a failed download never replaces the stored file.
                using (var temporary = _temporaryFileFactory.CreateLocal(".data"))
                {
                    using (await temporary.Lock.LockAsync())
                    {
                        await invoker.DownloadDocumentBodyToFileAsync(
                            documentId,
                            temporary.StorageFile,
                            cancellationToken,
                            downloadProgress == null ? null : downloadProgress.Convert(d => new AmountOfDataTransferred((long)d.Received, (long)d.TotalToReceive))
                        );
                    }

                    await StoreDocumentFileAsync(documentId, extension, frameCount, temporary.StorageFile, cancellationToken);
                }
            }
            catch (ApiInvocationFailureException e)
            {
                // A 404 becomes the application's NotFound error for the document id; other
                // failures are rethrown unchanged.
                if (e.StatusCode == 404)
                    throw ExceptionFactory.NotFound(typeof(Document).ToString(), DataColumns.Id, documentId.ToString());
                throw;
            }
        }

        async Task<CardClip> GetDocumentBodyAsync(Document document, CancellationToken cancellationToken,
                                                  IProgress<AmountOfDataTransferred> downloadProgress = null)
        {
            var local = document as LocalDocument;

            // A document that is not a LocalDocument is fetched from the server into a temporary
            // file each time, never from the document folder.
            if (local == null)
            {
                using (var webTempFile = _temporaryFileFactory.CreateLocal(".data"))
                {
                    using (await webTempFile.Lock.LockAsync())
                    {
                        await GetApiInvoker().WithBackgroundScheduler().WithNetworkSession(true).WithLongTimeout()
                                             .WithPriority(NetworkPriority.Interactive)
                                             .DownloadDocumentBodyToFileAsync(
                                                 document.Id,
                                                 webTempFile.StorageFile,
                                                 cancellationToken,
                                                 downloadProgress == null
                                                     ? null
                                                     : downloadProgress.Convert(
                                                         d => new AmountOfDataTransferred(
                                                             (long)d.Received,
                                                             (long)d.TotalToReceive
                                                         )
                                                     )
                                             );
                    }

                    return await DeserializeDocumentBodyAsync(webTempFile.StorageFile, cancellationToken);
                }
            }

            var root = await GetDocumentFolder();
            try
            {
                var dxfile = await root.GetFileAsync(GetDocumentFileName(document));
                return await DeserializeDocumentBodyAsync(dxfile, cancellationToken);
            }
            catch (IOException)
            {
                throw ExceptionFactory.NotFound(
                    document.GetType().ToString(),
                    DataColumns.Id,
                    document.Id.ToString()
                );
            }
        }
    }
}

namespace QuataTix.Services.Sessions
{
    partial class UserContext
    {
        // From UserContext.AssetThumbnailsAndNoteData.cs, another version (NoteLocalStore, SyncingUserContext, ApiRequests, NoteDataReader, ImageX, PictureAssetThumbnailUtil, BlackPageRenderer, StorageFile.UsePdf and the other types they use exist nowhere): StoreAssetThumbnailFileAsync, which nothing calls; SynchronizeNoteHeadersCacheAsync, UpdateNoteFileAsync, DeserializeDownloadedNoteAsync and ReadAndWriteNoteFileWithoutCheckCompatibilityAsync(Guid, Guid), whose callers now use the built twins SynchronizeHeadersAsync (.NoteHeaders), SaveUpdatedNoteAsync (.NoteSaving), _DownloadCardClipAsync (.NoteDownload) and LocalDataRepository.CopyNoteAsync; and the old bodies of the thumbnail creators, SynchronizeAssetInClipAsync, SaveNoteDataAsync, TriggerUploadNoteAsync, DelayNoteUploadingAsync, IsNewerNoteAvailableAsync, GetNoteDataAsync and CopyIncompatibleNoteFileAsync, which .AssetThumbnailsAndNoteData now writes on the DX card renderer, ImageUtils, EnsureLocalAssetsAsync, UpdateSavedNoteAsync, EnsureNoteUploadingIfReservedAsync, DelayReservationNoteUploadingAsync, CanDownloadNoteAsync, DeserializeNoteAsync and CloneCourseNoteAsync.

		private async Task StoreAssetThumbnailFileAsync(StorageFile thumbnailFile, Asset asset, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
		{
			// Strokes are not accepted here, unlike in GetAssetThumbnailFileAsync. Only picture,
			// PDF and video thumbnails are stored through this path.
			if (asset.FileType != AssetFileType.Picture && asset.FileType != AssetFileType.Pdf && asset.FileType != AssetFileType.Video)
			{
				Debug.Assert(false);
				throw new ArgumentException();
			}

			// ローカル資源。
			var localFile = await this.GetAssetFileAsync(asset, cancellationToken);

			// サムネイル。
			var ext = new StorageFileThumbnailCacheExtension(thumbnailFile, size, frameIndex, this);
			// Original-size thumbnails are not saved to the cache. Only the derived sizes are
			// written.
			if (size != ThumbnailSize.Original)
			{
				await ext.SaveFileAsync(cancellationToken);
			}
		}

		/// <exception cref="UnexpectedFileFormatException"/>
		private async Task<TemporaryFile> CreatePictureAssetThumbnailFileAsync(StorageFile pictureFile, ThumbnailSize size, CancellationToken cancellationToken)
		{
			var bitmapSource = await ImageX.CreateBitmapSourceAsync(pictureFile, OptimalCanvasBitmapSize.ForThumbnailSize(size), cancellationToken);
			// This throws when the decoded picture needs an online check, tagging the error with
			// the note that owns the asset.
			CheckOnlineEncryptedFileRequest.EnsureNoRequest(bitmapSource.IsCheckOnlineRequired(), new NoteId(this.GetAssetNoteBelonging(cancellationToken)));
			var temporaryThumbnailFile = new TemporaryFile(PictureAssetThumbnailUtil.CreateTemporaryFileName());
			using (var thumbnailStream = await temporaryThumbnailFile.AsFile().OpenAsync(FileAccessMode.ReadWriteUnsafe))
			{
				await ImageX.EncodePictureAssetThumbnailAsync(bitmapSource, thumbnailStream, cancellationToken, size);
				// The temporary file is returned from inside the using block, so the stream is
				// closed before the caller gets the file.
				return temporaryThumbnailFile;
			}
		}

		/// <exception cref="EncryptedFileException"/>
		private async Task<TemporaryFile> CreatePdfAssetThumbnailFileAsync(StorageFile pdfFile, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
		{
			Debug.Assert(size != ThumbnailSize.Original);

			AssetFile thumbnailFile;
			
			// CardClip 側で PDF にアス比指定しても即座に反映されない都合で、
			// 標準規格の 1.414 にしておく。
			var pdfAspectRatio = asInstance<IReadableWritable>(pdfFile).AspectRatio;
			// When no ratio is stored, the PDF thumbnail falls back to 1.414, the standard paper
			// ratio described above.
			if (pdfAspectRatio == null) pdfAspectRatio = 1.414;
			
			thumbnailFile = await pdfFile.UsePdf(async (pdf) =>
			{
				using (await pdf.Mutex.LockAsync(cancellationToken))
				{	
					AssetFile pageThumbnailFile;
					var pdfDocument = pdf.PdfDocument;
					try
					{
						var pdfPage = pdfDocument.GetPage(frameIndex);
						// The render width is the shorter edge length defined for the requested
						// thumbnail size, and the height follows from the aspect ratio.
						pageThumbnailFile = await pdfPage.RenderPageThumbnailFileAsync(PictureAssetThumbnailUtil.CreateTemporaryFileName(), (double)pdfAspectRatio, (prop) => prop.DestinationWidth = (uint)OptimalCanvasBitmapSize.PdfThumbnailSizeInfo.ForThumbnailSize(size).ShorterLength);
					}
					catch (UnexpectedPdfException ex)
					{
						throw new UnexpectedFileFormatException(ex.Interpretable, ex);
					}
					finally
					{
						((IDisposable)pdfDocument)?.Dispose();
					}
					return pageThumbnailFile;
				}
			});
			// The rendered page file is disposed after it has been converted to a cached file,
			// even if that conversion throws.
			StorageFile resultFile;
			try
			{
				resultFile = thumbnailFile.ToCachedFile(this);
			}
			finally
			{
				((IDisposable)thumbnailFile)?.Dispose();
			}
			return new TemporaryFile(resultFile);
		}

		private async Task<TemporaryFile> CreateVideoAssetThumbnailFileAsync(StorageFile videoFile, ThumbnailSize size, CancellationToken cancellationToken)
		{
			Debug.Assert(size != ThumbnailSize.Original);

			// CardClip 側で Video にアス比指定しても即座に反映されない都合で、
			// 標準規格の 16:9 にしておく・・・
			// それもどうかと思うが今回は、
			// 16:9 が標準規格だと勘違いしているであろう、あまたのユーザーのため・・・
			var videoAspectRatio = asInstance<IReadableWritable>(videoFile).AspectRatio;
			// When no ratio is stored, the video thumbnail falls back to 16/9, about 1.7778.
			if (videoAspectRatio == null) videoAspectRatio = 1.777777777777778;

			// Video から標準規格の 16:9 のサムネは精度良く生成できないので、
			// 真っ黒なサムネを生成して返す（ぬるぽ
			var optimalCanvasBitmapSize = OptimalCanvasBitmapSize.ForThumbnailSize(size).GetSizeByAspectRatio((double)videoAspectRatio);
			var temporaryFile = new TemporaryFile(PictureAssetThumbnailUtil.CreateTemporaryFileName());
			using (var stream = await temporaryFile.AsFile().OpenAsync(FileAccessMode.ReadWriteUnsafe))
			using (var canvasRenderer = new CanvasRenderer(BlackPageRenderer.Current, optimalCanvasBitmapSize))
			using (var canvasBitmap = canvasRenderer.CreateCanvasBitmap())
			{
				canvasBitmap.SaveAsPng(stream.AsStream());

				await WriteStreamAsync(cancellationToken, stream);
			}
			return temporaryFile;
		}

		private async Task<TemporaryFile> CreateStrokeAssetThumbnailFileAsync(StorageFile strokeFile, ThumbnailSize size, CancellationToken cancellationToken)
		{
			IResourceResolver resourceResolver = this;
			StorageFile bitmapFile = await resourceResolver.ResourceRepository.CardStrokeResolver.GetCardStrokeBitmapFileAsync(await resourceResolver.ReadAsStrokeBitmapReferenceAsync(strokeFile)).ResultTask;
			// A stroke whose bitmap cannot be resolved has no thumbnail and fails here.
			if (bitmapFile == null)
			{
				throw new InvalidOperationException();
			}
			return new TemporaryFile(bitmapFile);
		}

		/// <exception cref="UnexpectedFileFormatException"/>
		private async Task SynchronizeAssetInClipAsync(SQLiteConnection connection, IEnumerable<ICard> cards, CancellationToken cancellationToken)
		{
			await this.SaveCardDataToDatabaseAsync(connection, cards, cancellationToken);
		}

		/// <exception cref="UnexpectedFileFormatException"/>
		private async Task SynchronizeAssetInClipAsync(CardClip cardClip, CancellationToken cancellationToken)
		{
			await this.SynchronizeAssetInClipAsync(connection: null, cards: cardClip, cancellationToken: cancellationToken);
		}

		/// <exception cref="WhiteboardMigrationException"/>
		/// <exception cref="NoteMigrationException"/>
		/// <exception cref="UploadPermissionException"/>
		/// <exception cref="HttpRequestAggregateException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="DatabaseAggregateException"/>
		/// <exception cref="CourseNotFoundException"/>
		/// <exception cref="DownloadCredentialException"/>
		private async Task<bool> SynchronizeNoteHeadersCacheAsync(SQLiteConnection connection, Guid localCourseId, List<RemoteNoteHeader> remoteNoteHeaders)
		{
			// Both the connection and the header list are required. An empty header list is passed
			// through as is.
			if (connection == null) throw new ArgumentNullException(nameof(connection));
			if (remoteNoteHeaders == null) throw new ArgumentNullException(nameof(remoteNoteHeaders));

			try
			{
				using (var client = this.CreateLocalStoreClient())
				{
					return await client.SynchronizeNoteHeadersCacheAsync(connection, localCourseId, remoteNoteHeaders);
				}
			}
			catch (AggregateException ex)
			{
				throw new HttpRequestAggregateException(ex);
			}
		}

		/// <exception cref="DirectoryNotFoundException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="DatabaseAggregateException"/>
		/// <exception cref="IOException"/>
		/// <exception cref="OperationCanceledException"/>
		/// <exception cref="NoteFormatException"/>
		/// <exception cref="UnexpectedFileFormatException"/>
		private async Task UpdateNoteFileAsync(Guid noteId, CardClip cardClip, bool immediateUpload, CancellationToken cancellationToken)
		{
			if (cardClip == null) throw new ArgumentNullException(nameof(cardClip));
			// An empty clip is refused, so a note file is never written without cards.
			if (cardClip.IsEmpty) throw new ArgumentException();

			SQLiteConnection connection = null;
			try
			{
				connection = await this.CreateUserDatabaseConnectionAsync(cancellationToken);

				// Saving goes through a separate SyncingUserContext that shares this context's
				// connection, request, resource and thumbnail objects. The upload task registered
				// below is bound to that same instance.
				var syncingUserContext = new SyncingUserContext(this.ConnectionContext, this.RequestContext, this.ResourceRepository, this.ThumbnailRepository);
				var updatingNoteFile = await syncingUserContext.SaveNoteFileAsync(connection, noteId, cardClip, cancellationToken);
				var addingSrcFile = updatingNoteFile;
				var addedFile = await this.GetUserNoteDataFolder(cancellationToken).CreateNoteDataFileAsync(connection, noteId, addingSrcFile, cancellationToken);

				// Old data is cleared only for an immediate upload, and an upload task is
				// registered only in that case. Otherwise the note is saved locally and its upload
				// is left to later scheduling.
				var clearOldData = immediateUpload;
				connection.UpdateNoteTime(noteId, clearOldData);
				if (immediateUpload)
				{
					await this.Services.Retrieve<IUserContextTasker>().RegisterAsync(this, syncingUserContext, x => x.CreateUploadNoteTask(noteId));
				}
			}
			finally
			{
				((IDisposable)connection)?.Dispose();
			}
		}

		/// <exception cref="DatabaseAggregateException"/>
		/// <exception cref="UnexpectedFileFormatException"/>
		public async Task SaveNoteDataAsync(Guid noteId, CardClip cardClip, bool immediateUpload, CancellationToken cancellationToken)
		{
			if (cardClip == null) throw new ArgumentNullException(nameof(cardClip));
			if (cardClip.IsEmpty) throw new ArgumentException();

			// 部品情報を DB に反映するフェーズ (同期的エラーあり)、
			// 監物の実ファイルを保存するフェーズ (非同期的エラーあり)、
			// UI に反映するフェーズ (同期的エラーのみ) があることに注意が必要だ！

			try
			{
				using (var connection = await this.CreateUserDatabaseConnectionAsync(cancellationToken))
				{
					await this.SynchronizeAssetInClipAsync(connection, cardClip, cancellationToken);
				}
			}
			catch (AggregateException ex)
			{
				throw new DatabaseAggregateException(ex);
			}

			await this.UpdateNoteFileAsync(noteId, cardClip, immediateUpload, cancellationToken);
		}

		public async Task TriggerUploadNoteAsync(Guid localNoteId, CancellationToken cancellationToken)
		{
			using (var connection = await this.CreateUserDatabaseConnectionAsync(cancellationToken))
			{
				connection.UpdateNoteTime(localNoteId, clearOldData: true);
			}
		}

		public async Task DelayNoteUploadingAsync(Guid localNoteId, CancellationToken cancellationToken)
		{
			using (var connection = await this.CreateUserDatabaseConnectionAsync(cancellationToken))
			{
				connection.DelayNoteUploading(localNoteId);
			}
		}

		/// <exception cref="UnexpectedFileFormatException"/>
		private async Task<Tuple<long, CardClip>> DeserializeDownloadedNoteAsync(IStorageFile downloadedFile, long headVersion, bool checkCompatibility, CancellationToken cancellationToken)
		{
			using (var encryptedMemento = new EncryptedMemento(this.RandomProvider.GetBytes))
			{
				using (var fileStreamSource = new FileContentStreamSource(downloadedFile))
				using (var source = await fileStreamSource.OpenSourceAsync())
				{
					var cardClip = new NoteDataReader().Read(new NoteDataStreamSource(), source, encryptedMemento, cancellationToken);
					var noteVersion = source.Properties.UpdateVersion;

					// ダウンロードしたデータを暗号化された状態で保存したい場合にも、
					// フォーマット互換性エラーを知っておく必要がある。
					if (checkCompatibility && noteVersion > headVersion)
					{
						// The flag is cleared before ensureCompatible(false) runs, so the
						// incompatibility is reported once per read, and only when the stored note
						// version is newer than headVersion. For example, a file at version 5 read
						// with a headVersion of 4 is reported, while one at version 4 is not.
						checkCompatibility = false;
						ensureCompatible(false);
					}

					return Tuple.Create(noteVersion, cardClip);
				}
			}
		}

		/// <exception cref="DatabaseAggregateException"/>
		/// <exception cref="PartException"/>
		public async Task<bool> IsNewerNoteAvailableAsync(Guid noteId, CancellationToken cancellationToken)
		{
			NoteLocalStore localStore;
			using (var connection = await this.CreateUserDatabaseConnectionAsync(cancellationToken))
			{
				localStore = connection.GetNoteLocalStore(new NoteId(noteId));
			}
			if (localStore == null) return false;

			var noteState = localStore.TryGetNoteState();
			if (noteState == null) return false;

			// UpdateCount が大きい側が、データ転送における最新版。
			return noteState.UploadUpdateCount < noteState.DownloadUpdateCount;
		}

		// NoteDataReader の利用者向けの薄いラッパーメソッド。
		//
		// とりあえず監物用に開発しているファイルフォーマットを、
		// フォーマットが異なる系統のサーバーと、
		// フォーマットには依存しないクライアント側のコードが介することから、
		// 「フォーマットをほとんど知っていないアクセスは全て NoteDataReader 系のメソッドが行う」
		// という事実が予想できたのでこういうメソッドを作ってみた。

		/// <exception cref="PartException"/>
		/// <exception cref="DatabaseAggregateException"/>
		/// <exception cref="WhiteboardMigrationException"/>
		/// <exception cref="NoteMigrationException"/>
		/// <exception cref="EncryptedFileException"/>
		/// <exception cref="UnexpectedFileFormatException"/>
		/// <exception cref="HttpRequestAggregateException"/>
		/// <exception cref="ApiResponseAggregateException"/>
		public async Task<CardClip> GetNoteDataAsync(Guid noteId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			var userDataFile = await this.GetNoteFileAsync(noteId, cancellationToken, downloadProgress);
			try
			{
				using (var stream = await userDataFile.OpenForReadAsync())
				using (var source = new NoteDataStreamSource())
				using (var bufferedStream = new WritableBufferedStreamSource(stream, source))
				using (var encryptedMemento = new EncryptedMemento(this.RandomProvider.GetBytes))
				{
					return new NoteDataReader().Read(source, bufferedStream, encryptedMemento, cancellationToken);
				}
			}
			catch (FileFormatException ex)
			{
				throw new UnexpectedFileFormatException(ex.Interpretable, ex);
			}
		}

		/// <exception cref="OperationCanceledException"/>
		/// <exception cref="HttpRequestAggregateException"/>
		/// <exception cref="ApiResponseAggregateException"/>
		/// <exception cref="ApiInvalidResponseException"/>
		/// <exception cref="ApiDecodeException"/>
		/// <exception cref="UnexpectedFileFormatException"/>
		private async Task ReadAndWriteNoteFileWithoutCheckCompatibilityAsync(Guid srcNoteId, Guid dstNoteId, CancellationToken cancellationToken)
		{
			var selfNoteFileDownloadHandler = new DefaultNoteFileDownloadHandler();
			selfNoteFileDownloadHandler.CancellationToken = cancellationToken;

			using (var client = this.CreateLocalStoreClient())
			using (CancellationTokenSources.LinkAndAssign(ref client.NoteFileDownloadHandler, selfNoteFileDownloadHandler))
			using (var connection = await this.CreateUserDatabaseConnectionAsync(cancellationToken))
			{
				var remoteNote = await client.ListNoteHeaderAsync(dstNoteId);
				// The destination must already exist as an empty note that can be reached with the
				// remote download credential, and this is checked before any download starts.
				var note = await dstNoteId.FindEmptyNoteAsync(connection, remoteNote.DownloadCredential, cancellationToken);

				// 空のノートへの作成途中処理なので、本質的にキャンセル不可なはずだが、ひとまずキャンセルしておいて、
				// 中途アプリは DB にダミーノート作っておくが、上書きできるところからやり直す・・・のを GUI でやりたいかな。
				//
				// そのために最低限、事前チェックをして、空のノートがあるかを調べれるようにある。
			}

			var dstFileName = dstNoteId.ToString() + LocalFileExtensions.Note;
			var dstFolder = this.GetUserNoteDataFolder(cancellationToken);
			using (var srcDownloadStream = new NoteFileDownloadStream(srcNoteId, this, cancellationToken))
			using (var srcBufferedStream = new BufferedStream(srcDownloadStream, LocalIOUtil.QuataTixDefaultBufferSize * 2)) // HACK: 変換処理率からくる限界かは不明。
			using (var dstBufferedStream = new StorageFileCachingLoader(dstFileName).ConnectToWriter(dstFolder))
			using (var encryptedMemento = new EncryptedMemento(this.RandomProvider.GetBytes))
			using (var buffered2StreamHub = new Buffered2StreamHub(srcBufferedStream, dstBufferedStream))
			{
				try
				{
					// The resource resolver here moves resources through the database connection
					// source instead of using this context directly.
					var resourceResolver = new ResourceMovingResolver(this, this.DBConnectionSource);

					// 一元化しない理由については Models/Local/NoteDataReader.cs 参照。
					// 一元化できると処理系統がキレイになるが、うまいこと遅延を小さくできない。
					using (var stream = await buffered2StreamHub.ReaderSource.OpenReadableStreamAsync()) // .Stream を使わず、ReadAsync の例外を統一して、ダウンロード読み取りの進捗を得る効率的な手段を使っている。
					{
						while (true)
						{
							// 構造ヘッダを得る。
							await LocalIOUtil.ReadAsync(stream, cancellationToken);

							var chunk = await ChunkConsumers.Of((RawChunk x) => x).ConsumeAsync(stream, cancellationToken);
							Debug.Assert(chunk != null);
							// The footer chunk is written before the loop breaks, so the copy
							// always ends with the end-of-file marker. Any other chunk has its
							// header written first and then its body, in stream order.
							if (chunk == EndOfFileChunk.Instance)
							{
								// フッタを書き込む。
								await buffered2StreamHub.WriterSource.WriteChunkAsync(chunk);
								break;
							}
							else
							{
								// ヘッダを書き込む。
								await buffered2StreamHub.WriterSource.WriteChunkAsync(chunk);

								// 構造の書き込み。
								await resourceResolver.UploadCardsAsync(stream, buffered2StreamHub, encryptedMemento, chunk);
							}
						}
					}

					// The destination file is looked up only after the EndOfFileChunk footer is
					// written, so the file being checked is complete.
					var dstStorageFile = await dstFolder.GetFileAsync(dstFileName);
					bool checkOnlineRequired = dstStorageFile.IsCheckOnlineRequired();
					// The flag passed to SaveAllAsync comes from the written destination file, so
					// it is read only after the chunk loop has finished writing it.
					ensureCompatible(await buffered2StreamHub.WriterSource.SaveAllAsync(dstNoteId, checkOnlineRequired));
				}
				catch (DownloadException ex)
				{
					var httpException = ex.InnerException as HttpException;
					if (httpException != null)
					{
						if (httpException.HttpErrorStatus == HttpStatus.Unauthorized) throw new DownloadCredentialException(httpException);
						if (httpException.HttpErrorStatus == HttpStatus.Forbidden) throw new NoteCollectionUploadPermittedException(httpException);
						if (httpException.HttpErrorStatus.IsFileNotFound()) throw new NoteFileNotFoundException(httpException);
						throw new HttpRequestAggregateException(httpException);
					}

					var apiException = ex.InnerException as ApiException;
					// A DownloadException that wraps neither an HttpException nor an ApiException
					// is treated as a credential failure.
					if (apiException == null) throw new DownloadCredentialException(ex);
					if (apiException is ForbiddenResponseException) throw new NoteCollectionUploadPermittedException((ForbiddenResponseException)apiException);
					if (apiException is LoginRequestCancellationException) throw new AccountUnavailableException((LoginRequestCancellationException)apiException);
					var remoteErrorMessage = apiException as ApiRemoteErrorMessageException;
					if (remoteErrorMessage == null) throw new ApiResponseAggregateException(apiException);
					// Of the remote API error codes, only "file_not_found" maps to a missing note
					// file. Every other remote error is wrapped unchanged.
					if (remoteErrorMessage.ErrorCode == "file_not_found") throw new NoteFileNotFoundException(remoteErrorMessage); // GET /api/v3/notes/show
					throw new ApiResponseAggregateException(apiException);
				}
			}
		}

		/// <exception cref="DatabaseAggregateException"/>
		/// <exception cref="CourseNotFoundException"/>
		/// <exception cref="DownloadCredentialException"/>
		/// <exception cref="OperationCanceledException"/>
		/// <exception cref="HttpRequestAggregateException"/>
		/// <exception cref="ApiResponseAggregateException"/>
		/// <exception cref="ApiInvalidResponseException"/>
		/// <exception cref="ApiDecodeException"/>
		/// <exception cref="UnexpectedFileFormatException"/>
		/// <exception cref="NoteCollectionUploadPermittedException"/>
		public async Task<LocalCourseNoteView> CopyIncompatibleNoteFileAsync(Guid noteId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			// An empty note id cannot name a source note, so it is refused up front.
			if (noteId.IsEmpty()) throw new ArgumentException();

			// オンラインは，NewIncompatibleNoteUploadRequest の削除関係で，
			// 簡単に「実行途中の状況から，実行する前の状況」への操作が困難なので、
			// 非互換ノートを，最新version部品になるまでリロード(アンドゥ作業)するのは，
			// オンランの場合には「コピー先コースの指定」を含むので，ローカル上では行わない方針とする．
			//
			// UIからも ダウンロードのプロパティーパネル上から
			// 「ローカル上での最新版への更新」の操作は行えない仕様にする．

			// 非互換ノートのダウンロード状態を調べるのは，単なるキャッシュなのでトランザクションは不要。
			if (!await this.IsThereNoteContentUploadRequestAsync(noteId, cancellationToken))
			{
				throw new NoteConflictStateException();
			}

			int revision;
			var selfNoteFileDownloadHandler = new DefaultNoteFileDownloadHandler();
			selfNoteFileDownloadHandler.CancellationToken = cancellationToken;
			using (var client = this.CreateLocalStoreClient())
			using (selfNoteFileDownloadHandler.ForwardTo(downloadProgress))
			using (CancellationTokenSources.LinkAndAssign(ref client.NoteFileDownloadHandler, selfNoteFileDownloadHandler))
			using (var connection = await this.CreateUserDatabaseConnectionAsync(cancellationToken))
			{
				var remoteNote = await client.ListNoteHeaderAsync(noteId);
				await (await noteId.FindSelfNoteAsync(connection, remoteNote.DownloadCredential, cancellationToken)).CopyNoteToAsync(remoteNote.ConflictState, cancellationToken);

				// The revision is read while the client is still open, because it is compared
				// later against the cached partial data of the source file.
				revision = remoteNote.AsyncActualHead();
			}

			// ひとまず非互換ノートをダウンロードしてコピーし、
			// コースページで２度切りの「Note 作成」操作を利用可能にしておく、雑な実装。
			var dstNoteId = new NoteId(
				(await this.CreateNoteAsync(courseId: noteId.SelectCourseIdOrDefault(), title: ResourceLoaders.AppResources.GetString("Text.ImportedNoteNew"), cancellationToken: cancellationToken))
				.ToGuidOrDefault());

			var srcStorageFile = await this.GetUserNoteDataFolder(CancellationToken.None).GetFileAsync(noteId + LocalFileExtensions.Note);
			var destination = new StorageFileNoteFileSource(srcStorageFile, downloadIfNeeded: true);
			(await noteId.EnsureBinderAsync(destination, CancellationToken.None, null)).ThrowIfFaulted(); // 非互換ノートなので，リビジョン不整合は起こりえない．
			// The cached partial fragments are cleared only when their valid revision matches the
			// head revision read from the server above. Fragments from another revision are left
			// in place.
			if (srcStorageFile.GetResolver().ResourceLoader.FilePartialData.ValidRevision == revision) srcStorageFile.GetResolver().ResourceLoader.FilePartialData.ClearFragments();
			var sourceReference = new ReadableStorageFileNoteFileSource(srcStorageFile);
			// The copy and the steps after it pass CancellationToken.None. Once the new note
			// exists, these steps run to the end regardless of the caller's cancellation.
			await this.ReadAndWriteNoteFileWithoutCheckCompatibilityAsync(await sourceReference.GetRepositoryReferenceAsync(CancellationToken.None), dstNoteId, CancellationToken.None);

			// 部品更新。
			await dstNoteId.DownloadNoteByJrAsync(this.Services, this.DBConnectionSource, CancellationToken.None);

			// Compatibility is reset only after the copied file and its parts are in place, so the
			// new note is never flagged compatible while it is incomplete.
			await this.ResetNoteCompatibilityAsync(dstNoteId, cancellationToken);

			// 他の target.GetDownloadNoteByJrTask() と独立させて実行するのでインスタンスはここ限定。
			{
				var remoteMessageSource = new RemoteMessageSource(this.ConnectionContext);
				var courseDownloadDelegate = new UserContextCourseDownloadDelegate(this, remoteMessageSource, this.DBConnectionSource);
				await this.Services.Retrieve<IUserContextTasker>().RegisterAsync(null, remoteMessageSource, x => new EnsureNoteTask(courseDownloadDelegate, dstNoteId, x.JrRoomName));
			}

			// The returned view is the first listed note flagged as a new incompatible-note copy.
			// It is null when no note carries that flag.
			var dstLocalNoteView = (await this.ListNoteAsync(cancellationToken)).FirstOrDefault(x => x.IsNewIncompatibleNoteForCopy);

			// コマンドハブとして使われているので、監物を開き直して
			// コマンドによる resolveRemote 成功時の形式で ResolveEventArgs を省略して発行。
			Services.Retrieve<IPartsManageService>().PartsChangedProcess(gatherConflictParts: conflictParts => conflictParts.Count);

			return dstLocalNoteView;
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
		private async Task<StorageFile> TryGetImmutableDocumentAnnotationThumbnailFileAsync(Document document, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress) {
			Trace.TraceMethodEntrance(() => document, () => size, () => cancellationToken);
			Trace.HandleIfOperationCanceled(cancellationToken);

			var attachmentLayerKey = DocumentAttachmentLayerKey.FromDocument(document, DocumentAttachmentLayerType.Annotation);
			// The generation is part of the file name, so a document whose highest annotation
			// generation is missing gets the default value and looks up a different thumbnail than
			// one that has generations recorded.
			var maxGenOfAnnotation = document.HighestAttachmentLayerGeneration.GetValueOrDefault(DocumentAttachmentLayerType.Annotation);

			var accessor = GetReadOnlyAccessor();
			var filename = accessor.GetDocumentAnnotationThumbnailFileName(attachmentLayerKey, maxGenOfAnnotation, size, frameIndex);
			var dir = accessor.GetAzureStorageImmutableDocumentAnnotationThumbnailFolderUri(attachmentLayerKey.DocumentId, attachmentLayerKey.PageCode);
			var blobFolder = CreateLocalCacheShardBlobStorageFolder(CacheDirectory, ShardedRole.Immutable, dir);

			return await TryDownloadAndCopyToTemporaryFileAsync(dir, filename, ApplicationScope.Immutable, blobFolder, filename, cancellationToken, downloadProgress).ConfigureAwait(false);
		}

		public async Task<StorageFile> TryGetDocumentAnnotationThumbnailFileAsync(Document document, ThumbnailSize size, uint frameIndex, bool isImmutable, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress) {
			Trace.TraceMethodEntrance(() => document, () => size, () => cancellationToken);
			Trace.HandleIfOperationCanceled(cancellationToken);
			// When isImmutable is true, the work goes to the private overload, which caches under
			// the Immutable shard. The file name includes the highest annotation generation, so a
			// new generation produces a new name rather than overwriting an old entry.
			if (isImmutable) {
				return await TryGetImmutableDocumentAnnotationThumbnailFileAsync(document, size, frameIndex, cancellationToken, downloadProgress).ConfigureAwait(false);
			}

			var attachmentLayerKey = DocumentAttachmentLayerKey.FromDocument(document, DocumentAttachmentLayerType.Annotation);
			var maxGenOfAnnotation = document.HighestAttachmentLayerGeneration.GetValueOrDefault(DocumentAttachmentLayerType.Annotation);

			var accessor = GetReadOnlyAccessor();
			var filename = accessor.GetDocumentAnnotationThumbnailFileName(attachmentLayerKey, maxGenOfAnnotation, size, frameIndex);
			var dir = accessor.GetAzureStorageImmutableDocumentAnnotationThumbnailFolderUri(attachmentLayerKey.DocumentId, attachmentLayerKey.PageCode);
			var blobFolder = CreateLocalCacheShardBlobStorageFolder(CacheDirectory, ShardedRole.Normal, dir);

			// The non-immutable path differs from the immutable one only in caching under the
			// Normal shard of the local cache, so the file can be replaced when the annotation
			// changes. The blob folder and scope passed for download are still the immutable ones.
			return await TryDownloadAndCopyToTemporaryFileAsync(dir, filename, ApplicationScope.Immutable, blobFolder, filename, cancellationToken, downloadProgress).ConfigureAwait(false);
		}

		private async Task UpdateDocumentAnnotationThumbnailAsync(long documentId, int page, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress) {
			// Every ThumbnailSize except None is rendered, so adding a value to the enum adds a
			// render and upload per frame here.
			var sizes = EnumUtility.GetValues<ThumbnailSize>().Where(n => n != ThumbnailSize.None).ToArray();
			// Only one frame is generated, and i is passed on as the frame index, so thumbnails
			// are always written for frame 0.
			var frameCount = 1;

			var mainLibrary = new MainLibrary(DocumentFormatOption.AlignImagesToCenter);
				
			// セッションごとに個別のファイルが使えるよう、サブフォルダを作成する。
			var annotationThumbnailTemporaryFolder = await TemporaryDirectory.CreateSubdirectoryAsync("annotation-thumbnail-generation");

			// 最新版のドキュメントを取得する
			var document = await GetDocumentInfoAsync(documentId, cancellationToken).ConfigureAwait(false);

			if (null == document) {
				Log.Warn($"documentId:{documentId} のドキュメント情報が取得できなかったため、注釈のサムネイル取得をスキップした。", tag: "sync", memberName: "UpdateDocumentAnnotationThumbnailAsync");
				return;
			}

			// 存在するページ以外は処理しない
			if (page < 0 || page >= document.PageCount) {
				// This keeps page within the range 0 to PageCount - 1; the page is later cast to
				// uint for the intermediate save, which must not receive a negative value.
				Log.Warn($"page:{page} が documentId:{documentId} のページ外であったため、注釈のサムネイル取得をスキップした。", tag: "sync", memberName: "UpdateDocumentAnnotationThumbnailAsync");
				return;
			}

			var attachmentLayerKey = DocumentAttachmentLayerKey.FromDocument(document, DocumentAttachmentLayerType.Annotation);

			// サムネイルがレンダリングできる asset は Body なので、Bodyを取得する
			var assetKey = DocumentAssetKey.FromDocument(document, DocumentAssetType.Body);
			var assetGeneration = document.HighestAssetGeneration.GetValueOrDefault(assetKey.AssetType);
			var cacheFile = await TryGetDocumentAssetFileAsync(document, assetKey.AssetType, false, cancellationToken, progress).ConfigureAwait(false);

			// ファイルが取得できなかった場合にも処理を抜ける
			if (null == cacheFile) {
				Log.Warn($"cacheFile が取得できなかったため、注釈のサムネイル取得をスキップした。", tag: "sync", memberName: "UpdateDocumentAnnotationThumbnailAsync");
				return;
			}

			InMemoryInkObjectDataSet annotationLayerDataSet;
			using (var s = await cacheFile.OpenAsync(FileAccessMode.Read))
			using (var r = new DataReader(s)) {
				// The whole asset is read into memory in one buffer; the size is cast to uint, so
				// the read assumes the file is under 4 GiB.
				await r.LoadAsync((uint)s.Size);
				var data = new byte[s.Size];
				r.ReadBytes(data);

				annotationLayerDataSet = AttachmentLayerSerializer.DeserializeInMemoryInkObjectDataSetFromMemory(data);

			}

			// フレーム数分 for で回す
			for (int i = 0; i < frameCount; i++) {
				try {
				// 取得したMainFileから、 Thumbnailの生成

				{ // DocumentImageCacheで Thumbnail依存のLru 解法処理をするので、Dispose出来るようadaptiveのスコープを作る
					// 指定したページが主キーになっているレイヤのデータをDocument単位で取得

					if(AuthorId.IsNull(document.AuthorId)) {
						Log.Warn("document.AuthorId が読み込めませんでした。", memberName: "UpdateDocumentAnnotationThumbnailAsync");
						// The library calls below read AuthorId.Value, so a null author is
						// replaced with ZeroId first to avoid a null access.
						document.AuthorId = MagicNumbers.ZeroId;
					}

					using(var annotationLibrary = mainLibrary.CreateProxy()) {
						// The Body asset is added first as the base layer; the annotation ink is
						// merged onto it below as the Ink label.
						annotationLibrary.AddOrUpdateLayerDataSet(document.Id, document.AuthorId.Value, MagicNumbers.ZeroId, LibraryLayerLabel.Body, cacheFile, page, true);

						// 最低限の主レイヤのみを取得する
						InMemoryInkObjectDataSet annotationCacheDataSet = null;

						var cacheDataSet = await TryGetDocumentAttachmentLayerCacheDataAsync(attachmentLayerKey.DocumentId, attachmentLayerKey.PageCode, attachmentLayerKey.AttachmentLayerType, cancellationToken).ConfigureAwait(false);

						annotationCacheDataSet = cacheDataSet as InMemoryInkObjectDataSet;

						// A cache hit of a type other than InMemoryInkObjectDataSet is treated as
						// a miss and falls through to a fresh download.
						if (null == annotationCacheDataSet) {
							if (null != cacheDataSet) {
								Log.Error($"キャッシュが異常な型です。このキャッシュの情報は表示できません。({cacheDataSet.GetType()})", memberName:"UpdateDocumentAnnotationThumbnailAsync");
							}

							// 注釈レイヤの何世代を表示するか（一世代のみ）
							var highestGen = 1;

							// 情報をダウンロードし、取得結果をキャッシュへ登録
							var downloaded = await DownloadDocumentAttachmentLayerAsync(attachmentLayerKey, cancellationToken, highestGen, progress).ConfigureAwait(false);
							if (null != downloaded) {
								System.Diagnostics.Debug.Assert(downloaded is InMemoryInkObjectDataSet);
								annotationCacheDataSet = downloaded as InMemoryInkObjectDataSet;

								await RegisterDocumentAttachmentLayerAsync(new DocumentAttachmentLayerCache(document.Id, attachmentLayerKey.PageCode, attachmentLayerKey.AttachmentLayerType, downloaded), cancellationToken).ConfigureAwait(false);
							} else {
								Log.Error($"{attachmentLayerKey.AttachmentLayerType} レイヤのダウンロードに失敗しました。");
							}

							// キャッシングに失敗した場合は失敗記録を残す。
							if (null == annotationCacheDataSet) {
								Log.Error($"{attachmentLayerKey.AttachmentLayerType} レイヤの取得に失敗しました。表示できませんでした。");
							}

						}
					    // MainFile のレイヤ達に InkData をマージする
						else {
							if(AuthorId.IsNull(document.AuthorId)) {
								Log.Warn("document.AuthorId が読み込めませんでした。", memberName: "UpdateDocumentAnnotationThumbnailAsync");
								document.AuthorId = MagicNumbers.ZeroId;
							}


							annotationLibrary.AddOrUpdateLayerDataSet(document.Id, document.AuthorId.Value, MagicNumbers.ZeroId, LibraryLayerLabel.Ink, annotationCacheDataSet, page, true);
						}

						// レイヤーたちを MainFile へ合わせて並択して、TemporaryFolder に保存（作成する親フォルダは Subdirectory（TemporaryDirectory.CreateSubfolderAsync））
						using(var intermediateFile = await annotationThumbnailTemporaryFolder.CreateTemporaryFileAsync().ConfigureAwait(false)) {
							// レイヤー合成
							await annotationLibrary.SaveIntermediateLibraryAsync(intermediateFile, new LibraryId(document.Id, document.AuthorId, MagicNumbers.ZeroId), (uint)page, 1).ConfigureAwait(false);

								// TemporaryFolder のファイル（当処理で作ったファイル） から Thumbnail を生成し、当処理で生成したファイルを削除する

							DocumentImageCache imageCache;
							using(imageCache = new DocumentImageCache(
								new SizeI((int)document.ImageWidth, (int)document.ImageHeight),
								annotationThumbnailTemporaryFolder)) {
								foreach (var size in sizes) {

									// Each size opens a new read stream on the same intermediate
									// file, so every size renders from the start of the composed
									// page.
									await GetOrCreateThumbnailAsync(document, size, (uint)i, cancellationToken, await intermediateFile.OpenReadAsync(), imageCache).ConfigureAwait(false);
								}
							}
						}

						// 最大世代を更新
						await UpdateDocumentHighestGenerationAsync(document.Id, GetAccessToken().UserId, DocumentAttachmentLayerType.Annotation, cancellationToken).ConfigureAwait(false);
					}
				}
				} catch (OutOfMemoryException oomex) {
					Log.Error($"UpdateDocumentAnnotationThumbnailAsync で {documentId}(page:{page}) の処理中に {oomex} が発生しました。"
								+ $"私たちはこの障害を報告を求めています。このエラーが発生した場合は開発元に【サムネイル生成時メモリ不足】ということと、"
								+ $"付属の【{documentId},{page}】を添えて連絡していただければ幸いです。よろしくお願いいたします。");

					// This forces a collection after running out of memory, before a dialog is
					// shown that needs memory of its own.
					GC.Collect();

					var content = $@"サムネイル生成処理が完了しませんでした。

このエラーが発生した場合は以下の文面を添えて support@notes.example へご報告いただけると幸いです。
不足しているメモリについて新たな問題点の把握やQuataTixのサポートにつながります。
よろしくお願いいたします。

＠サムネイル生成処理が完了しませんでした。
詳細はエラーログを参照してください（{documentId},{page}）。";

				// The dialog is not awaited; the method returns at once and gives up on any
				// remaining frames.
				new MessageDialog(content, title: "Classroom Board").ShowAsync();

					// 量に依らずこのエラーが発生するのであれば、余分な処理をせずに抜けてもよさそう。
					return;
				}
			}
		}

		public async Task<StorageFile> TryGetDocumentAnnotationThumbnailSnapshotFileAsync(Document document, long snapshotId, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress) {
			Trace.TraceMethodEntrance(() => document, () => size, () => cancellationToken);
			Trace.HandleIfOperationCanceled(cancellationToken);

			var attachmentLayerKey = DocumentAttachmentLayerKey.FromDocument(document, DocumentAttachmentLayerType.Annotation);
			var maxGenOfAnnotation = document.HighestAttachmentLayerGeneration.GetValueOrDefault(DocumentAttachmentLayerType.Annotation);

			var accessor = GetReadOnlyAccessor();
			var filename = accessor.GetDocumentAnnotationThumbnailFileName(attachmentLayerKey, snapshotId, maxGenOfAnnotation, size, frameIndex);
			var dir = accessor.GetAzureStorageImmutableDocumentAnnotationThumbnailFolderUri(attachmentLayerKey.DocumentId, snapshotId: snapshotId, page: attachmentLayerKey.PageCode);
			var blobFolder = CreateLocalCacheShardBlobStorageFolder(CacheDirectory, ShardedRole.Immutable, dir);

			// The snapshot id is part of both the folder and the file name, so each snapshot has
			// its own cache entries apart from the live document's thumbnails.
			return await TryDownloadAndCopyToTemporaryFileAsync(dir, filename, ApplicationScope.Immutable, blobFolder, filename, cancellationToken, downloadProgress).ConfigureAwait(false);
		}

		private async Task<IInkObjectDataSet> TryDeserializeInkObjectDataSetAsync(IStorageFile file, CancellationToken cancellationToken) {
			Trace.TraceMethodEntrance();
			Trace.HandleIfOperationCanceled(cancellationToken);

			try {
				if (null == file) {
					return null;
				}

				// Files without basic properties give null instead of throwing. Any read or
				// deserialise failure below is also logged and gives null, so callers only ever
				// see null for a failure.
				if (null == await file.GetBasicPropertiesAsync()) {
					return null;
				}
				// The properties are queried a second time for the size; the buffer length is cast
				// to uint for LoadAsync.
				var buffer = new byte[(await file.GetBasicPropertiesAsync()).Size];
				using (var stream = await file.OpenAsync(FileAccessMode.Read))
				using (var reader = new DataReader(stream)) {
					await reader.LoadAsync((uint)buffer.Length);
					reader.ReadBytes(buffer);
				}

				var dataSet = AttachmentLayerSerializer.DeserializeInMemoryInkObjectDataSetFromMemory(buffer);
				Log.Verbose($"InkObjectDataSet の復号結果： {dataSet}");

				return dataSet;
			} catch (Exception ex) {
				Log.Error($"AttachmentLayerを生成できませんでした。: {ex}");
				return null;
			}
		}

		public async Task<IInkObjectDataSet> TryGetDocumentAttachmentLayerAsync(long documentId, int page, DocumentAttachmentLayerType layerType, long generation, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress) {
			Trace.TraceMethodEntrance(() => documentId, () => generation, () => cancellationToken);
			Trace.HandleIfOperationCanceled(cancellationToken);
			var attachmentLayerKey = new DocumentAttachmentLayerKey(documentId, page, layerType, generation);
			var cacheDataSet = await TryGetDocumentAttachmentLayerCacheDataAsync(attachmentLayerKey.DocumentId, attachmentLayerKey.PageCode, attachmentLayerKey.AttachmentLayerType, cancellationToken).ConfigureAwait(false);
			// The cached data set is returned as is, without checking it against the generation
			// that was asked for.
			if (null != cacheDataSet) {
				// キャッシュデータ
				return cacheDataSet;
			}
			// ドキュメントに書かれている最大世代を予測し取得を試みる
			var inkDataSet = await DownloadDocumentAttachmentLayerAsync(attachmentLayerKey, cancellationToken, null, downloadProgress).ConfigureAwait(false);
			if (null != inkDataSet) {
				// キャッシュ保存
				await RegisterDocumentAttachmentLayerAsync(new DocumentAttachmentLayerCache(documentId, page, layerType, inkDataSet), cancellationToken).ConfigureAwait(false);

			}
			return inkDataSet;
		}

		private async Task<IInkObjectDataSet> TryGetImmutableFullsetDocumentAttachmentLayerAsync(long documentId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress) {
			Trace.TraceMethodEntrance(() => documentId, () => cancellationToken);
			Trace.HandleIfOperationCanceled(cancellationToken);

			// 取得できなかった場合、ドキュメントから取得する。
			var blob = AcdmServiceClient.StorageAgent.TryGetImmutableFullSetDocumentAttachmentLayerStorageBlob(documentId, page, layerType, cancellationToken);
			try {
				var file = await TryDownloadAndCopyToTemporaryFileAsync(blob, cancellationToken, downloadProgress).ConfigureAwait(false);
				var dataSet = await TryDeserializeInkObjectDataSetAsync(file, cancellationToken).ConfigureAwait(false);
				if (null == dataSet) {
					return null;
				}
				return dataSet;
			} catch (Exception ex) {
				Log.Error($"{ex}");
				return null;
			}
		}

		private async Task<IInkObjectDataSet> TryGetDocumentAttachmentLayerCacheDataAsync(long documentId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken) {
			Trace.TraceMethodEntrance(() => documentId, () => cancellationToken);
			Trace.HandleIfOperationCanceled(cancellationToken);

			var attachmentLayerKey = new DocumentAttachmentLayerKey(documentId, page, layerType, MagicNumbers.ZeroId);

			var highestAttachmentLayerGeneration = await TryGetDocumentAttachmentLayerGenerationAsync(documentId, page, layerType, cancellationToken).ConfigureAwait(false);
			// When no generation is known, the cache counts as missing, so callers fall back to a
			// download.
			if (!highestAttachmentLayerGeneration.HasValue) {
				return null;
			}

			// ドキュメントのサイズ情報は世代を問わないので世代を specify して取得
			var dataSet = await DownloadDocumentAttachmentLayerAsync(attachmentLayerKey, cancellationToken).ConfigureAwait(false);
			var cacheDataSet = await DeserializeInkObjectDataSetAsync(dataSet, cancellationToken);

			return cacheDataSet;
		}

		private async Task<long?> TryGetDocumentAttachmentLayerGenerationAsync(long documentId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken) {
			Trace.TraceMethodEntrance(() => documentId, () => cancellationToken);
			Trace.HandleIfOperationCanceled(cancellationToken);

			try {
				// ドキュメント情報から 世代番号を抽出する
				var document = await GetDocumentInfoAsync(documentId, cancellationToken).ConfigureAwait(false);

				// The null-conditional operator gives null when the generation map is missing. A
				// document that is null, or a layer type absent from the map, throws here and ends
				// in the catch, which also gives null.
				var highestAttachmentLayerGeneration = document.HighestAttachmentLayerGeneration?[layerType]; // レイヤの中でも最大世代のデータセットを探す（Local Layerのみが LocalID、それ以外は世代を利用するため）

				return highestAttachmentLayerGeneration;
			} catch (Exception ex) {
				Log.Error($"Generationの抽出中に例外が発生：{ex}");
				return null;
			}
		}

		public async Task<IInkObjectDataSet> TryGetFullsetDocumentAttachmentLayerAsync(long documentId, int page, DocumentAttachmentLayerType layerType, bool isImmutable, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress) {
			Trace.TraceMethodEntrance(() => documentId, () => cancellationToken);
			Trace.HandleIfOperationCanceled(cancellationToken);
			if (isImmutable) {
				return await TryGetImmutableFullsetDocumentAttachmentLayerAsync(documentId, page, layerType, cancellationToken, downloadProgress).ConfigureAwait(false);
			}

			// A missing generation returns null before any download, so documents without an
			// annotation generation never produce a full set on the mutable path.
			var highestDocumentAttachmentLayerGeneration = await TryGetDocumentAttachmentLayerGenerationAsync(documentId, page, layerType, cancellationToken).ConfigureAwait(false);
			if (!highestDocumentAttachmentLayerGeneration.HasValue) {
				return null;
			}

			var dataSet = await TryGetDocumentAttachmentLayerAsync(documentId, page, layerType, highestDocumentAttachmentLayerGeneration.Value, cancellationToken, downloadProgress).ConfigureAwait(false);

			return dataSet;
		}

		private async Task<IInkObjectDataSet> TryGetLatestDocumentDrawnLayerDataSetForThumbnailAsync(DrawnGadget drawnGadget, long documentId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress) {
			Log.Verbose($"ドキュメントの{layerType}レイヤを探す...");
			// Live ink is used only when the gadget belongs to the requested document, and also
			// only when its asset id equals the document id; otherwise null is returned.
			if(documentId != drawnGadget.DocumentId) {
				Log.Warn($"要求された document.id {documentId} と現在編集中のドキュメント id {drawnGadget.DocumentId} が異なっているので、最新の注釈編集情報を取得出来ませんでした。");
				return null;
			}


			if (drawnGadget.AssetId != documentId) {
				Log.Error($"UpdateDocumentAnnotationThumbnailAsync 内 drawnGadget.AssetId と documentId のidが異なっています。（解決方法未実装）：{drawnGadget.AssetId},{documentId}");
				return null;
			}


			DrawnGadgetLayer drawnGadgetLayerCache = null;

			// Only Annotation and Submission map to gadget layers; any other layer type gives
			// null.
			if (DocumentAttachmentLayerType.Annotation == layerType) {
				drawnGadgetLayerCache = drawnGadget.Annotation;
			}
			else if(DocumentAttachmentLayerType.Submission == layerType ) {
				drawnGadgetLayerCache = drawnGadget.Submission;
			}

			if (null == drawnGadgetLayerCache) {
				Log.Info("ドキュメントの最新編集データが取得できませんでした（null）。");
				return null;
			}
			Log.Verbose($"ドキュメント最新編集データ： {drawnGadgetLayerCache.DataSet}");

			var dataSet = drawnGadgetLayerCache.DataSet;
			return dataSet;
		}

		private async Task<AnnotationLayerUploadPackage> CreateAnnotationUploadPackage(CardClip document, CancellationToken cancellationToken) {
			var ticket = new AnnotationLayerUploadPackage();

			// Only DrawnGadget children contribute; media, image and pdf devices match the filter
			// but add no action.
			foreach (var child in document.All(n => n is DrawnGadget || n is MediaFileDevice || n is ImageDevice || n is PdfDevice)) {
				// actual cache file へのリンクとして動いているので、指定されるデータセットの更新が必要
				var gadget = child as DrawnGadget;
				if (null != gadget) {
					var annotationLayerCache = gadget.Annotation;
					var stream = annotationLayerCache.DataSet?.SaveAsToStream();
					if (null != stream) {
						// The stream is created eagerly and captured, so the factory returns the
						// same stream instance every time it is called.
						ticket.AddAction(gadget, LocalId.FromLocalKey(annotationLayerCache), UploadMethodType.Annotation, stream.Value.size, () => Task.FromResult(stream.Value.stream));
					}
				}
			}

			return await Task.FromResult(ticket);
		}

		public async Task SendBackCardsAsync(long remoteCourseId, long documentId, CardClip cardClip, IEnumerable<RemoteUser> sendTo, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress) {
			var sendToArray = new JsonArray();

			var annotationLayerUploadPackage = await CreateAnnotationUploadPackage(cardClip, cancellationToken);

			sendTo.ForEach(n => sendToArray.Add(JsonValue.CreateNumberValue(n.Id)));
			var ticket = new SendBackTicket(remoteCourseId, documentId, cardClip, sendToArray.Stringify(), annotationLayerUploadPackage);
			// The online check is repeated here after the package has been built; PushTicket
			// checks again as well.
			_networkStatusMonitor.EnsureOnline();

			PushTicket(ticket);
		}

		private async Task UploadSendBackItemAsync(long documentId, long remoteCourseId, CardClip document, string sendTo, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress) {
			try {
				await AcdmServiceClient.SendBackAsync(remoteCourseId, documentId, document, sendTo, progress: progress);

				Log.Info($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}] document={document}", tag: "upload");
				document.All(n => {
					Log.Verbose($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}][document.all()] gadget={n}", tag: "upload");
				});
			} catch (Microsoft.WindowsAzure.Storage.StorageException ex) {
				if (null == ex.InnerException) {
					Log.Error($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}][storagex] exception={ex}", tag: "upload");
				} else {
					Log.Error($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}][storagex.innerexception({ex.DetailType()})] exception={ex.InnerException}", tag: "upload");
					foreach (var ie in ex.InnerExceptionNestingStack()) {
						Log.Info($"{ie.index}:{ie.exception.GetType()}:{ie.exception.Message}:{ie.exception.InnerException?.GetType()}");
					}
				}
				// The exception is rethrown after logging, so the caller decides whether to retry;
				// the same logging and rethrow pattern is used by every upload method below.
				throw;
			} catch (Exception ex) {
				Log.Error($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}] exception={ex}", tag: "upload");
				throw;
			}
		}

		private async Task UploadShareItemAsync(ShareTicket ticket, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress) {
			try {
				// The cancellation token is not passed on to the service call, so cancellation
				// only takes effect between tickets.
				await AcdmServiceClient.ShareAsync(ticket.RemoteCourseId, ticket.Document, ticket.SendTo, progress: progress);

				Log.Info($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}] document={ticket.Document}", tag: "upload");
				ticket.Document.All(n => {
					Log.Verbose($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}][document.all()] gadget={n}", tag: "upload");
				});
			} catch (Microsoft.WindowsAzure.Storage.StorageException ex) {
				if (null == ex.InnerException) {
					Log.Error($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}][storagex] exception={ex}", tag: "upload");
				} else {
					Log.Error($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}][storagex.innerexception({ex.DetailType()})] exception={ex.InnerException}", tag: "upload");
					foreach (var ie in ex.InnerExceptionNestingStack()) {
						Log.Info($"{ie.index}:{ie.exception.GetType()}:{ie.exception.Message}:{ie.exception.InnerException?.GetType()}");
					}
				}
				throw;
			} catch (Exception ex) {
				Log.Error($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}] exception={ex}", tag: "upload");
				throw;
			}
		}

		private async Task UploadDistributeItemAsync(DistributeTicket ticket, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress) {
			try {
				await AcdmServiceClient.DistributeAsync(ticket.RemoteCourseId, ticket.Document, progress: progress);

				Log.Info($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}] document={ticket.Document}", tag: "upload");
				ticket.Document.All(n => {
					Log.Verbose($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}][document.all()] gadget={n}", tag: "upload");
				});
			} catch (Microsoft.WindowsAzure.Storage.StorageException ex) {
				if (null == ex.InnerException) {
					Log.Error($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}][storagex] exception={ex}", tag: "upload");
				} else {
					Log.Error($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}][storagex.innerexception({ex.DetailType()})] exception={ex.InnerException}", tag: "upload");
					foreach (var ie in ex.InnerExceptionNestingStack()) {
						Log.Info($"{ie.index}:{ie.exception.GetType()}:{ie.exception.Message}:{ie.exception.InnerException?.GetType()}");
					}
				}
				throw;
			} catch (Exception ex) {
				Log.Error($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}] exception={ex}", tag: "upload");
				throw;
			}
		}

		private async Task UploadSubmitItemAsync(SubmitTicket ticket, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress) {
			try {
				await AcdmServiceClient.SubmitAsync(ticket.RemoteCourseId, ticket.Document, progress: progress);

				Log.Info($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}] document={ticket.Document}", tag: "upload");
				ticket.Document.All(n => {
					Log.Verbose($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}][document.all()] gadget={n}", tag: "upload");
				});
			} catch (Microsoft.WindowsAzure.Storage.StorageException ex) {
				if (null == ex.InnerException) {
					Log.Error($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}][storagex] exception={ex}", tag: "upload");
				} else {
					Log.Error($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}][storagex.innerexception({ex.DetailType()})] exception={ex.InnerException}", tag: "upload");
					foreach (var ie in ex.InnerExceptionNestingStack()) {
						Log.Info($"{ie.index}:{ie.exception.GetType()}:{ie.exception.Message}:{ie.exception.InnerException?.GetType()}");
					}
				}
				throw;
			} catch (Exception ex) {
				Log.Error($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}] exception={ex}", tag: "upload");
				throw;
			}
		}

		private async Task UploadMaterialItemAsync(PostMaterialTicket ticket, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress) {
			try {
				await AcdmServiceClient.PostMaterialAsync(ticket.RemoteCourseId, ticket.Name, ticket.Document, ticket.Destination, progress: progress);

				Log.Info($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}] document={ticket.Document}", tag: "upload");
				ticket.Document.All(n => {
					Log.Verbose($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}][document.all()] gadget={n}", tag: "upload");
				});
			} catch (Microsoft.WindowsAzure.Storage.StorageException ex) {
				if (null == ex.InnerException) {
					Log.Error($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}][storagex] exception={ex}", tag: "upload");
				} else {
					Log.Error($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}][storagex.innerexception({ex.DetailType()})] exception={ex.InnerException}", tag: "upload");
					foreach (var ie in ex.InnerExceptionNestingStack()) {
						Log.Info($"{ie.index}:{ie.exception.GetType()}:{ie.exception.Message}:{ie.exception.InnerException?.GetType()}");
					}
				}
				throw;
			} catch (Exception ex) {
				Log.Error($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}] exception={ex}", tag: "upload");
				throw;
			}
		}

        private async Task UploadUnusableMaterialItemAsync(PostUnusableMaterialTicket ticket, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress)
        {
            using (var request = await this.PostAssetUploadTicketAsync(ticket.AssetId, ticket.CourseId, ticket.MaterialAssetId, cancellationToken).ConfigureAwait(false))
            {
            }
        }

        private async Task<LocalNote> TryPeekModifiedNoteAsync(CancellationToken cancellationToken)
        {
            var localNotes = await this.UserContextNoteManager.ListModifiedAsync();

            foreach (var note in localNotes.ToArray())
            {
                cancellationToken.ThrowIfCancellationRequested();

                if (!await this.UserContextNoteManager.TryLockAsync(note.Id, this.UserSource.ScreenIdentifier))
                {
                    await Task.Delay(100).ConfigureAwait(false);
                    continue;
                }

                return note;
            }

            return null;
        }

        private async Task DeleteUnreferencedAssetsAsync(LocalNote localNote, CancellationToken cancellationToken)
        {
            var references = await this.ListUnreferencedAssetsAsync(localNote, cancellationToken);
            if (references.Count < 1)
            {
                return;
            }

            var assetFolder = await this.NoteClipContentManager.GetTemporaryStorageFolderAsync(nameof(Asset));

            foreach (var reference in references)
            {
                var file = await assetFolder.GetFolderAsync(reference.AssetId.ToString())
                    .Then(folder => folder.GetFileAsync(reference.FileName));
                if (file == null)
                {
                    continue;
                }

                await file.DeleteAsync();
            }
        }

        private async Task<LocalNote> PeekNoteDeletingTargetAsync(CancellationToken cancellationToken)
        {
            var notes = await this.UserContextNoteManager.ListDeletedAsync();

            foreach (var note in notes.ToArray())
            {
                cancellationToken.ThrowIfCancellationRequested();

                if (!await this.UserContextNoteManager.TryLockAsync(note.Id, this.UserSource.ScreenIdentifier))
                {
                    await Task.Delay(100).ConfigureAwait(false);
                    continue;
                }

                return note;
            }

            return null;
        }

        private async Task<List<LocalNote>> ListModifiedNotesAsync(CancellationToken cancellationToken)
        {
            var modifiedNotes = (await this.UserContextNoteManager.ListModifiedAsync())
                .Select(note =>
                {
                    note.Version += 1;
                    return note;
                })
                .OrderBy(note => note.Version)
                .ToList();

            return modifiedNotes.ToList();
        }

        private async Task<Int32> EstimateWatingMillisecondsUntilNextNoteUploadAsync(CancellationToken cancellationToken)
        {
            const int SkewMilliesecond = 3000;

            var nextRetryAfter = await this.RestoreNextRetryAfterAsync(cancellationToken);
            if (nextRetryAfter == null)
            {
                return SkewMilliesecond;
            }

            var remainingMiliseconds = (nextRetryAfter.Value - DateTimeOffset.Now).TotalMilliseconds;

            return remainingMiliseconds < 0
                ? SkewMilliesecond
                : ((int)remainingMiliseconds + SkewMilliesecond);
        }

        public async Task EnsureNewScreenSharingAsync(Int64 courseId, String data, CancellationToken cancellationToken)
        {
            await this.ResetScreenSharingAsync(cancellationToken);
            await this.PostNewScreenSharingAsync(this.SignedInUser, courseId, data, cancellationToken);
        }

        public async Task UpdateSharedScreenAsync(Int64 courseId, String screenSharingId, String data, CancellationToken cancellationToken)
        {
            await this.PutScreenSharingAsync(this.SignedInUser, courseId, screenSharingId, data, cancellationToken);
        }

        public async Task ShareScreenAsync(Int64 courseId, String data, CancellationToken cancellationToken)
        {
            await this.UpdateSharedScreenAsync(
                this.SignedInUser,
                courseId,
                this.SharedScreen.Id,
                data,
                cancellationToken);
            await this.UpdateSharedScreenAsync(
                this.StudentScreenSharingCandidate.SignedInUser,
                courseId,
                this.StudentScreenSharingCandidate.SharedScreen.Id,
                data,
                cancellationToken);
        }

        public async Task<long> UploadScreenSharingTemporaryDocumentAsync(long courseId, IEnumerable<ICard> cards, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress)
        {
            var noteId = this._currentNoteIdHolder.Value;

            var uploadingAssetGroup = await this.GroupUploadingAssetsAsync(
                cards.Where(_ => _.CardType == CardTypes.Material),
                cancellationToken);

            // Limit upload file size
            var totalAssetSize = uploadingAssetGroup.Sum(group => group.Sum(asset => asset.FileSize));
            // The total size of all pending asset files must stay below the maximum. Reaching the
            // limit exactly is already rejected.
            if (totalAssetSize >= Constants.UploadedDocumentMaxBytes)
            {
                throw new Exception("UploadedDocumentSizeMax");
            }

            await this.UploadAssetsAsync(uploadingAssetGroup, progress, cancellationToken);

            var localNote = await this.UserContextNoteManager.FindAsync(noteId);
            var temporarilyDocumentResult = await this.PublishAsTemporarilyDocumentAsync(localNote, cancellationToken);

            // Each missing id arrives as JSON and is converted back to a Guid.
            var missingAssets = temporarilyDocumentResult.MissingAssetsIds
                .Select(m => m.Identity.FromJson<Guid>())
                .ToList();

            await this.UploadMissingAssetsAsync(missingAssets, cancellationToken);

            return temporarilyDocumentResult.TemporarilyDocumentId;
        }

        public async Task NotifyScreenSharingReadiedAsync(long courseId, string screenId, CancellationToken cancellationToken)
        {
            await this.PostScreenSharingStatusReadiedAsync(this.SignedInUser, courseId, screenId, cancellationToken);
        }

        public async Task<List<RemoteUserGroup>> ListUserGroupAsync(CancellationToken cancellationToken)
        {
            var enrolledCourses = await this.GetAllEnrolledCoursesAsync(this.SignedInUser, cancellationToken).ConfigureAwait(false);
            var userGroups = enrolledCourses.Content.Courses
                .GroupBy(course => new { course.TermCode, course.TermName, })
                .Select(group => new RemoteUserGroup(
                    group.Key.TermCode,
                    group.Key.TermName,
                    group))
                .OrderByDescending(_ => _.EndOn)
                .ToList();

            return userGroups;
        }

        public async Task<List<LocalSubject>> ListNotOwnSubjectsByUserGroupAsync(RemoteUserGroup userGroup, CancellationToken cancellationToken) 
        {
            var publicSubjects = await this.ListPublicSubjectsAsync(this.SignedInUser, userGroup.TermCode, cancellationToken).ConfigureAwait(false);

            var localSubjects = new List<LocalSubject>();

            foreach (var item in publicSubjects)
            {
                var course = await this.GetCourseAsync(this.SignedInUser, item.CourseId, cancellationToken).ConfigureAwait(false);
                // The full local note list is loaded again for every subject, so each subject sees
                // the current local notes.
                var noteEntities = await this.UserContextNoteManager.ListAllAsync().ConfigureAwait(false);

                var localSubject = new LocalSubject(item.CourseId);
                await localSubject.WriteOwnershipAsync(course.Content.Meta.Account == this.SignedInUser.Identity, noteEntities, cancellationToken).ConfigureAwait(false);
                await localSubject.WriteAsync(item, cancellationToken).ConfigureAwait(false);

                localSubjects.Add(localSubject);
            }

            return localSubjects;
        }

        private static async Task<List<KeyValuePair<LocalSubject, string>>> GetUserGroupsGroupBySubjectAsync(IEnumerable<LocalSubject> subjects,SQLiteConnectionHandle handle)
        {
            // This query is deferred and is enumerated twice, once for the ids and once in the
            // loop. The subjects sequence must therefore give the same items each time it is
            // enumerated. Disabled subjects are left out of both the lookup and the result.
            var enabledSubjects = subjects.Where(e => e.Enabled);
            var userGroupIds = enabledSubjects.Select(s => s.UserGroupId).Distinct();
            // Distinct ids let one query fetch the actors of every group, rather than one query
            // per subject.
            var actors = await handle.GetUserGroupActorsAsync(userGroupIds);

            var result = new List<KeyValuePair<LocalSubject, string>>();
            foreach (var subject in enabledSubjects)
            {
                // The nickname is that of the first actor in the subject's group. It is null when
                // no actor matches, but the subject is still added. Result order follows the
                // enabled subjects.
                result.Add(
                    new KeyValuePair<LocalSubject, string>(
                        subject,
                        actors.Where(r => r.UserGroupId == subject.UserGroupId).Select(r => r.Nickname).FirstOrDefault()));
            }
            return result;
        }

        private async Task<List<KeyValuePair<LocalSubject, string>>> GetTeachersOfSubjectAsync(IEnumerable<LocalSubject> subjects, CancellationToken cancellationToken)
        {

            var response = await _remoteConnection.Call(
                    IsSignedIn,
                async remote => await remote.ListSubjectExistenceUserGroupsAsync((long)_signedInUser.Id, cancellationToken),
                cancellationToken);
            if (response == null)
                return new List<KeyValuePair<LocalSubject, string>>();

            InvalidateHandled(response.Warning);
            // 先生(ユーザーグループ)のニックネームを携帯にして取得します。
            using (var handle = _localDatabaseService.GetConnectionHandle())
            {
                List<KeyValuePair<LocalSubject, string>> ret = new List<KeyValuePair<LocalSubject, string>>();

                // The pairs are built from the subjects passed in. The response above only decides
                // whether an empty list comes back first.
                ret = await GetUserGroupsGroupBySubjectAsync(subjects, handle);

                return ret;
            }
        }

        public async Task ThrowIfExistSameNameOwnSubjectAsync(RemoteUserGroup userGroup, string subjectName, CancellationToken cancellationToken)
        {

            // Only student-category groups are checked. Any other group type returns with no
            // remote call at all.
            if (userGroup.GroupType == RemoteUserGroup.CategoryForStudents)
            {
                // Equals(object, object) on strings compares exactly, so the match is
                // case-sensitive and a null name matches only a null subjectName.
                var subjects = (await ListSubjectsAsync(cancellationToken, null))
                    .Where(s => Equals(s.Subject.Name, subjectName))
                    .ToList();
                if (subjects.Count > 0)
                {

                    // 同じ科目の先生一覧にも登録されている場合は先生桁を先に出す
                    var teachers = await GetTeachersOfSubjectAsync(subjects.Select(s => s.Subject), cancellationToken);
                    // Only Name and UserGroupId are carried over, because those two values form
                    // the join key below.
                    var exteachers = teachers.Select(e => new LocalSubject() { Name = e.Key.Name, UserGroupId = e.Key.UserGroupId }).ToList();
                    // Anonymous types compare by value, so a subject joins only when both its name
                    // and its group id match. Duplicate pairs on either side multiply the joined
                    // rows.
                    var candidates = exteachers.Join(
                        subjects,
                        o => new { Name = o.Name, UserGroupId = o.UserGroupId },
                        i => new { Name = i.Subject.Name, UserGroupId = i.Subject.UserGroupId },
                        (o, i) => new KeyValueView<string, long>(o.Name, o.UserGroupId));

                    //競合科目がまったくないか、存在していても管理者権限を持っていない場合はスルーする
                    if (candidates.Count() > 1)
                        throw new SameNameSubjectException(subjects.FirstOrDefault().Subject.Name);
                }
            }
        }


        /// <summary>
        /// 受講科目の競合科目の一覧を取得します。先生桁で受講科目を作ったあとは Enabled のものは入っていない
        /// 状態になるので Enabled 扱いは抑止しています。
        /// 受講科目の登録を買うんするタイミングで present　がなく、ダイアログは裏で表示されるので早めにこの 
        /// メソッドをよんでおきます。
        /// </summary>
        /// <param name="userGroup"></param>
        /// <param name="subjectName"></param>
        /// <param name="cancellationToken"></param>
        /// <returns>科目の一覧とその科目をかけているかのflag</returns>
        public async Task<Tuple<List<KeyValuePair<LocalSubject, string>>, bool>> ListConflictSubjectsAsync(RemoteUserGroup userGroup, string subjectName, CancellationToken cancellationToken)
        {
            //先生桁の2行目をもってきて、有効でないか
            var info = await _remoteConnection.Call(
                IsSignedIn,
                async remote => await remote.GetUserGroupInfoAsync((long)_signedInUser.Id, (long)userGroup.Id, cancellationToken),
                cancellationToken);
            //先生桁の登録で不具合が起こっている場合
            if (info == null || info.Second == null)
                return new Tuple<List<KeyValuePair<LocalSubject, string>>, bool>(new List<KeyValuePair<LocalSubject, string>>(), false);
            //無効なら return
            if (!info.Second.Enabled)
                return new Tuple<List<KeyValuePair<LocalSubject, string>>, bool>(new List<KeyValuePair<LocalSubject, string>>(), false);

            // 先生桁だった場合はここまでで十分。
            if (userGroup.GroupType == RemoteUserGroup.CategoryForTeachers)
                return new Tuple<List<KeyValuePair<LocalSubject, string>>, bool>(new List<KeyValuePair<LocalSubject, string>>(), false);

            // 受講科目を登録してくれていれば少なくともこの時点では enabled = false になっているはずだが
            // ユーザーが手動で解除してしまうことも考えられる。redis キャッシュを無視して調べるかの
            // フラグを渡しておく
            var args = new WrappedArgument<bool>();
            // IsForce is set because the server-side cache may still show a subject as enabled
            // when the user has manually reversed it.
            args.IsForce = true;

            var response = await _remoteConnection.Call(
                IsSignedIn,
                async remote => await remote.ListSubjectExistenceUserGroupsWithArgAsync((long)_signedInUser.Id, args, cancellationToken),
                cancellationToken);
            if (response == null)
                return null;

            InvalidateHandled(response.Warning);

            using (var handle = _localDatabaseService.GetConnectionHandle())
            {
                var ret = await GetUserGroupsGroupBySubjectAsync(response, handle);
                // Exact name match, the same as in ThrowIfExistSameNameOwnSubjectAsync. Note that
                // this is a deferred query over ret.
                var rret = ret.Where(e => Equals(e.Key.Name, subjectName));

                // True when at least one same-named subject already belongs to the group that was
                // passed in.
                bool selfCording = rret.Where(e => e.Key.UserGroupId == (long)userGroup.Id).Count() > 0;

                // Only Name and UserGroupId are copied into the new LocalSubject. All other fields
                // keep their defaults, while the nickname value is kept.
                var retList = rret.Select(item1 => new KeyValuePair<LocalSubject, string>(
                    new LocalSubject()
                    {
                        Name = item1.Key.Name,
                        UserGroupId = item1.Key.UserGroupId,
                    }, item1.Value)).ToList();
                return new Tuple<List<KeyValuePair<LocalSubject, string>>, bool>(retList, selfCording);
            }

        }

        public async Task<LocalCourseView> CreateCourseAsync(RemoteSubject subject, RemoteUserGroup userGroup, CancellationToken cancellationToken)
        {
            var courses = await _remoteConnection.Call(
                IsSignedIn,
                async remote => await remote.CreateCourseFromSubjectAsync((long)subject.Id, (long)userGroup.Id, cancellationToken),
                cancellationToken);
            if (courses == null)
                return null;

            // The stored value is the server's UpdatedAt. A later identical key overwrites the
            // earlier one, so the last write wins.
            _receivedCourses["" + courses.Id] = (long)subject.UpdatedAt;
            _receivedCategories["" + subject.Id] = (long)subject.UpdatedAt;
            _receivedCategories["" + userGroup.Id] = (long)userGroup.UpdatedAt;
            return await CacheCoursesAndGetView(courses, userGroup, cancellationToken);
        }

        public async Task<List<string>> ListSubjectSuggestionNamesAsycn(long userGroupId, CancellationToken cancellationToken)
        {
            var response = await _remoteConnection.CallSingle(
                IsSignedIn,
                async remote => await remote.ListSubjectSuggestionNamesAsycn((long)_signedInUser.Id, userGroupId, cancellationToken),
                cancellationToken);

            return response;
        }

        public async Task ReplyDocumentAsync(long documentId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            // This is a fixed 500 ms pause. Cancelling during the pause throws before the database
            // or the server is touched.
            await Task.Delay(500, cancellationToken);
            using (var handle = _localDatabaseService.GetConnectionHandle())
            {
                var results = await handle.GetDocumentResultStudentUploadWithAttributeAsync(documentId, (long)_signedInUser.Id);
                var task = await _remoteConnection
                    .CallSingle(
                    IsSignedIn,
                    async remote => await remote.GetTaskInformationAsync((long)_signedInUser.Id, documentId, cancellationToken),
                    cancellationToken);

                var mode = TaskSubmissionMode.None;
                // When the task lookup fails, or TaskAttribute is null, the mode stays None. Any
                // other integer is cast to the enum as it is.
                if (task != null)
                    mode = (TaskSubmissionMode)(task.TaskAttribute??(int)mode);


                // Select is lazy, so each FileReference is created when the upload call enumerates
                // files. That happens while the handle is still open, and enumerating again
                // creates new objects.
                var files = results.Select(e =>
                {
                    return new FileReference()
                    {
                        FileId = e.BlobId,
                        Source = new RemoteFileAccessor(e, this.ArchiveService),
                        Name = e.Name,
                        Size = (uint)e.BlobSize,
                        DocumentResultId =e.Id,
                        ScoreAbility = e.ScoreAbility ??Score.None,
                        ScoreCreativity = e.ScoreCreativity ?? Score.None,
                        ScoreExpressivity = e.ScoreExpressivity ?? Score.None,
                        ScoreWithoutAssessment = e.ScoreWithoutAssessment??false,
                    };
                });

                // The upload runs inside the using block, so the connection handle stays open
                // until it has finished.
                await _remoteConnection.Call(IsSignedIn, async remote =>
                    await remote.PutTaskResorcesFilesAsync((long)_signedInUser.Id, (long)documentId, files, mode, cancellationToken, progress), cancellationToken);
            }
        }

        /// <summary>
        /// Looks in a folder named after the asset id, next to the given file, and creates that
        /// folder if it is missing. Keeps only files whose names parse as a thumbnail resize code.
        /// </summary>
        private async Task<IEnumerable<StorageFile>> GetAssetThumbnailsAsync(Asset asset, IStorageFile file, CancellationToken cancellationToken)
        {
            var storageFolder = await file.GetParentAsync();
            var assetFolder = await storageFolder.GetFolderAsync(asset.AssetId.ToString(), CreationCollisionOption.OpenIfExists);

            return
                from tempFile in await assetFolder.GetFilesAsync()
                where AssetThumbnailResizeCode.TryParse(tempFile.Name) != null
                select tempFile;
        }

        /// <summary>
        /// Same as the single-asset lookup, but a file also needs a display name that matches one
        /// of the grouped asset file names.
        /// </summary>
        private async Task<IEnumerable<StorageFile>> GetAssetThumbnailsAsync(IGrouping<Guid, AssetFile> groupingAssets, IStorageFile file, CancellationToken cancellationToken)
        {
            var storageFolder = await file.GetParentAsync();
            var assetFolder = await storageFolder.GetFolderAsync(groupingAssets.Key.ToString(), CreationCollisionOption.OpenIfExists);

            return
                from tempFile in await assetFolder.GetFilesAsync()
                where AssetThumbnailResizeCode.TryParse(tempFile.Name) != null &&
                      groupingAssets.Any(e => e.FileName == tempFile.DisplayName)
                select tempFile;
        }

        /// <summary>
        /// Collects, per material card, the asset files still waiting to be uploaded. Non-material
        /// cards are skipped. Assets with no pending files produce no group.
        /// </summary>
        private async Task<List<IGrouping<Guid, AssetFile>>> GroupUploadingAssetsAsync(IEnumerable<ICard> cards, CancellationToken cancellationToken)
        {
            var uploadingAssetGroup = new List<IGrouping<Guid, AssetFile>>();
            foreach (var card in cards.ToList())
            {
                if (card.CardType != CardTypes.Material)
                {
                    continue;
                }

                // The nullable AssetId is cast directly, so a material card without an AssetId
                // throws here.
                var assetId = (Guid)card.AssetId;

                var uploadingAssets = await this.ListUploadingAssetsAsync(assetId, cancellationToken);
                if (uploadingAssets.Any())
                {
                    uploadingAssetGroup.Add(new Grouping<Guid, AssetFile>(assetId, uploadingAssets));
                }
            }

            return uploadingAssetGroup;
        }

		public async Task DisposeAsync() {
			// Once disposal has completed, a second call returns at once.
			if (_isDisposed) return;
			// Taking and releasing the share-screen semaphore here disposes it before the
			// keep-alive job is stopped, so no new screen-sharing call can enter once disposal has
			// begun.
			using (_shareScreenSemaphore) { }
			if (_screenSharingKeepAliveService != null) {
				await _screenSharingKeepAliveService.DisposeAsync();
				_screenSharingKeepAliveService = null;
			}
			// The IDs are copied into an array before cancelling because cancelling an upload can
			// unregister it from the context while it is still being walked.
			var registeredPublishIds = new Guid[_assetUploadSyncContext.RegisteredCount];
			await _assetUploadSyncContext.TryForEachAsync(i => registeredPublishIds[i] = _assetUploadSyncContext.TryGetLocalResourceId(i));
			foreach (var id in registeredPublishIds)
				await CancelUploadAssetFileAsync(id);
			var assetTasks = new List<Task>();
			assetTasks.Add(_assetDownloadSyncContext.DisposeAsync());
			assetTasks.Add(_assetThumbnailDownloadSyncContext.DisposeAsync());
			assetTasks.Add(_documentDownloadSyncContext.DisposeAsync());
			assetTasks.Add(_documentThumbnailDownloadSyncContext.DisposeAsync());
			assetTasks.Add(_documentSnapshotThumbnailDownloadSyncContext.DisposeAsync());
			assetTasks.Add(_documentAnnotationThumbnailDownloadSyncContext.DisposeAsync());
			assetTasks.Add(_documentSnapshotAnnotationThumbnailDownloadSyncContext.DisposeAsync());
			assetTasks.Add(_documentAttachmentDownloadSyncContext.DisposeAsync());
			assetTasks.Add(_snapshotDocumentAttachmentDownloadSyncContext.DisposeAsync());
			assetTasks.Add(_assetUploadSyncContext.DisposeAsync());
			// All ten transfer contexts are independent of each other, so they are disposed
			// concurrently and awaited together.
			await Task.WhenAll(assetTasks);
			// 停止してから Remote* のリソースを解放する
			_workerCancellationTokenSource.Cancel();
			// The notification session and the local repository are disposed before the worker
			// tasks are awaited, which lets workers blocked on them wake up and finish.
			await _remoteNotificationSession.DisposeAsync();
			await _localDataRepository.DisposeAsync();
			// Both worker tasks must end before their queues, the token source and the awake event
			// are disposed, because the loops still use those objects until they return.
			await _publishTask;
			await _resetScreenSharingTask;
			_documentThumbnailUpdateKeyedQueue.Dispose();
			_publishQueue.Dispose();
			_workerCancellationTokenSource.Dispose();
			_awakeEvent.Dispose();
			// The flag is set only at the very end, so a second call made while disposal is still
			// running is not turned away and will run the same steps again.
			_isDisposed = true;
		}

		public async Task<IUserTransaction> BeginTransactionAsync(Guid localNoteId, CancellationToken cancellationToken) {
			if (_isDisposed) throw Errors.CreateObjectAlreadyDisposed();
			var transaction = await _localDataRepository.BeginTransactionAsync(localNoteId.ToLocalStorageKey(), cancellationToken);
			try {
				// Disposal may have started while the repository transaction was opening, so the
				// flag is checked a second time before the transaction is handed out.
				if (_isDisposed) throw Errors.CreateObjectAlreadyDisposed();
				var userTransaction = UserTransaction.CreateFromTransaction(transaction);
				// The returned task is not awaited, so activation runs after the transaction is
				// returned and any failure in it is not caught by the catch below.
				userTransaction.Notes[0].ActivateForStudentAsync(_signedInUser, cancellationToken);
				return userTransaction;
			}
			catch {
				await transaction.DisposeAsync();
				throw;
			}
		}

		private async Task<string> MoveToUserAssetThumbnailFolderAsync(Asset asset, IStorageFile file, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken) {
			var mimeType = asset.MimeType;
			GraphicsImageFileExtension extension;
			// A null MIME type or one that does not map to an image extension is rejected before
			// any folder or file is created.
			if (mimeType == null || !mimeType.TryParseAsImageExtension(out extension)) {
				var ex = Errors.CreateInvalidThumbnail();
				ex.Source = this;
				throw ex;
			}
			var filename = Thumbnail.CreateName(size.Names, AssetThumbnail.CreateNamePrefix(frameIndex), extension);
			var userAssetStorageFolder = _localDataRepository.GetUserAssetStorageFolder(asset);
			var folder = await userAssetStorageFolder.CreateFolderAsync(ThumbnailFolder.Name, CreationCollisionOption.OpenIfExists);
			using (var releasePool = new ReleasePool()) {
				// OpenIfExists combined with CopyAndReplaceAsync overwrites a thumbnail that
				// already exists for the same size and frame instead of failing.
				var destFile = await folder.CreateFileAsync(filename, CreationCollisionOption.OpenIfExists);
				releasePool.Add(destFile);
				await file.CopyAndReplaceAsync(destFile);
				// The content is read while the release pool still holds the destination file,
				// before the using block releases it.
				return destFile.GetContent();
			}
		}


		public async Task SetSubmissionSuppressNameStateAsync(long courseId, long submissionNumber, bool hideAuthor, CancellationToken cancellationToken) {
			try {
				await _remoteClientService.SetSubmissionSuppressNameStateAsync(_signedInUser, courseId, submissionNumber, hideAuthor, cancellationToken);
			}
			catch (DravoNiaRemoteForbiddenException ex) {
				// A forbidden reply from the server is reported as a share-board permission error.
				throw Errors.CreateForbiddenShareBoard(ex);
			}
			catch (DravoNiaRemoteNotFoundException ex) {
				// 解答受付履歴またはコースに対する権限がない場合
				throw Errors.CreateForbiddenSubmission(ex);
			}
		}

		public async Task UpdateRevealAnswerInSubmissionAsync(long courseId, long submissionNumber, RevealAnswer revealAnswer, CancellationToken cancellationToken) {
			try {
				await _remoteClientService.UpdateRevealAnswerInSubmissionAsync(_signedInUser, courseId, submissionNumber, revealAnswer, cancellationToken);
			}
			catch (DravoNiaRemoteForbiddenException ex) {
				throw Errors.CreateForbiddenShareBoard(ex);
			}
			catch (DravoNiaRemoteNotFoundException ex) {
				// 解答受付履歴またはコースに対する権限がない場合
				throw Errors.CreateForbiddenSubmission(ex);
			}
		}

		public async Task UpdateExpiryDateInSubmissionAsync(long courseId, long submissionNumber, DateTimeOffset expiryDate, CancellationToken cancellationToken) {
			try {
				await _remoteClientService.UpdateExpiryDateInSubmissionAsync(_signedInUser, courseId, submissionNumber, expiryDate, cancellationToken);
			}
			catch (DravoNiaRemoteForbiddenException ex) {
				throw Errors.CreateForbiddenShareBoard(ex);
			}
			catch (DravoNiaRemoteNotFoundException ex) {
				// 解答受付履歴またはコースに対する権限がない場合
				throw Errors.CreateForbiddenSubmission(ex);
			}
			catch (DravoNiaRemoteInvalidDateTimeFormatException ex) {
				// The server's date and time format errors are mapped to the app's own separate
				// error types so that callers can tell them apart.
				throw Errors.CreateInvalidDateFormat(ex);
			}
			catch (DravoNiaRemoteInvalidTimeFormatException ex) {
				throw Errors.CreateInvalidTimeFormat(ex);
			}
		}

		private async Task<KeyValuePair<LocalSubject, bool>> EnsureLocalSubjectAsync(SQLiteConnection connection, RemoteSubject remoteSubject) {
			// The load context is set first because the subject resource lookup below depends on
			// it.
			LoadContext.Set(QuataTixSetting.LoadContext);
			// 教科キャッシュの保存
			var localSubject = await LocalSubject.GetByIdAsync(connection, remoteSubject.Id);
			var modified = false;
			if (localSubject == null) {
				var subjectResource = await ResourcesContext.GetSubjectResourceAsync(remoteSubject.Group, _resourceLoader);
				localSubject = new LocalSubject {
					Id = remoteSubject.Id,
					Group = remoteSubject.Group,
					Name = remoteSubject.Name,
					Fullname = subjectResource?.Fullname ?? remoteSubject.Name, // fullName はアプリで定義済みのリソースなので、見つからなかったら name を使う。
					Color = subjectResource?.Color ?? 0 // color もアプリで定義済みのリソースなので、見つからなかったら 0 を使う。
				};
				await LocalSubject.CreateAsync(connection, localSubject);
				modified = true;
			}
			else {
				// For a subject that is already cached, only the name is refreshed; the full name
				// and colour kept from when it was first created stay as they are.
				if (localSubject.Name != remoteSubject.Name) {
					localSubject.Name = remoteSubject.Name;
					await localSubject.UpdateAsync(connection);
					modified = true;
				}
			}
			return new KeyValuePair<LocalSubject, bool>(localSubject, modified);
		}

		private async Task<bool> SynchronizeCourseCacheAsync(SQLiteConnection connection, IEnumerable<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>> remoteCourseCategories, CourseQueryTypes queryTypes) {
			var modified = false;
			foreach (var remoteCourseCategory in remoteCourseCategories) {
				var subject = await EnsureLocalSubjectAsync(connection, remoteCourseCategory.Subject);
				// Once modified is true it is never reset, so a later unchanged item cannot clear
				// an earlier change.
				if (!modified) modified = subject.Value;
				var userGroup = await EnsureLocalUserGroupAsync(connection, remoteCourseCategory.UserGroup);
				if (!modified) modified = userGroup.Value;
				foreach (var remoteCourse in remoteCourseCategory.Courses) {
					// コースキャッシュの保存
					var value = await EnsureLocalCourseAsync(connection, remoteCourse, subject.Key, userGroup.Key, queryTypes);
					if (!modified) modified = value;
				}
			}
			return modified;
		}

		/// <summary>
		/// Failures are logged and reported as no change, so a failure here does not stop the
		/// caller from going on to other updates.
		/// </summary>
		private async Task<bool> TryUpdateCoursesInSchoolAsync(bool archive, CancellationToken cancellationToken) {
			try {
				return await UpdateCoursesInSchoolAsync(archive, cancellationToken);
			}
			catch (Exception ex) {
				// 常設コース以外で先に何らかの例外が発生すると、常設コースが更新されないので、
				// 常設コースのみ例外が発生した場合は無視する。
				_exceptionHandlingService.HandleException(this, ErrorId.CannotUpdateCurriculumCourses, ex, new object[] { archive });
				return false;
			}
		}

		private async Task<bool> UpdateCoursesInSchoolAsync(bool archive, CancellationToken cancellationToken) {
			var remoteCourseCategories = await _remoteClientService.GetCoursesInSchoolAsync(_signedInUser, new[] { QueryCourseType.Multi, QueryCourseType.Single, QueryCourseType.Special }, archive, cancellationToken);
			return await CacheShoolCoursesAsync(archive, cancellationToken, remoteCourseCategories);
		}

		private async Task<bool> TryUpdateCoursesForTeacherAsync(bool archive, CancellationToken cancellationToken) {
			try {
				return await UpdateCoursesForTeacherAsync(archive, cancellationToken);
			}
			catch (Exception ex) {
				// 常設コース以外で先に何らかの例外が発生すると、常設コースが更新されないので、
				// 常設コースのみ例外が発生した場合は無視する。
				_exceptionHandlingService.HandleException(this, ErrorId.CannotUpdateCurriculumCourses, ex, new object[] { archive });
				return false;
			}
		}

		private async Task<bool> UpdateCoursesForTeacherAsync(bool archive, CancellationToken cancellationToken) {
			List<RemoteCourseCategory<RemoteUserGroup, RemoteSubject>> remoteCourseCategories = null;
			// This branch always runs, because the list was set to null on the line just above.
			if (remoteCourseCategories == null) {
				remoteCourseCategories = await _remoteClientService.GetCoursesForTeacherAsync(_signedInUser, new[] { QueryCourseType.Multi, QueryCourseType.Single, QueryCourseType.Special }, archive, grade: null, cancellationToken: cancellationToken);
			}
			// cahce multi/single/special courses
			using (var operation = await _localDatabaseService.OpenAsync(cancellationToken)) {
				LocalItemBase.Set(operation.Value, operation.ConnectionPool);
				using (var atomic = await operation.Value.Connection.LockAsync(cancellationToken)) {
					try {
						// This follows the same delete, sync and recreate order as the school
						// cache, but courses are tagged ForTeacher, which is the value the status
						// comparison uses.
						var modified = (archive ? false : CurriculumCourses.DeleteAll(atomic.Value.Connection));
						modified = (await SynchronizeCourseCacheAsync(atomic.Value.Connection, remoteCourseCategories, CourseQueryTypes.ForTeacher)) || modified;
						if (!archive)
							modified = LocalCourse.CreateCurriculumCourses(atomic.Value.Connection) || modified;
						await atomic.CommitAsync();
						// The result is true only if the database actually changed and the
						// transaction committed.
						return modified;
					}
					catch (SQLiteException ex) {
						await atomic.RollbackAsync(cancellationToken);
						var ex2 = Errors.CreateCacheError(ex);
						ex2.Source = this;
						throw ex2;
					}
				}
			}
		}


		private async Task<LocalCourseNoteView> MaybePullBackupAndAddNoteAsync(
			Guid noteId, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
		{
			using (var handle = await this._localDatabaseManager.RentConnectionHandleAsync(cancellationToken))
			using (var transaction = handle.Connection.BeginTransaction())
			{
				var note = await this._localDataRepository.GetNoteAsync(transaction, noteId, cancellationToken);
				var noteCourseInfo = await this._localDataRepository.GetNoteCourseInfoAsync(
					transaction, note.Domain.Id, cancellationToken);
				var noteInfo = await this._localDataRepository.GetNoteInfoAsync(transaction, noteId, cancellationToken);

				// A backup is pulled either when configured for every migration or when the note
				// has not changed since it was last opened.
				if (this._applicationLocalConfig.DoesPullBackupForEveryMigration || noteInfo.LastModDateTime <= noteInfo.LastOpenDateTime)
				{
					if (note.RemoteNoteId == null)
					{
						// With no remote id, the alert depends on whether every course has sailed,
						// meaning no new course could be added.
						if (this._remoteFaye.CoursesView.Courses.All(course => course.HasSailed == true))
						{
							await this._noteEditor.ShowAlertAsync(note.Name + "\n" + this._localizedResourcesAccessor.NoteManagementResources.AlertResources.CannotBackUpNoPermissionToAddNewCourse);
						}
						else
						{
							await this._noteEditor.ShowAlertAsync(note.Name + "\n" + this._localizedResourcesAccessor.NoteManagementResources.AlertResources.CannotBackUpBecauseInconsistentNoteData);
						}
						return null;
					}

					LocalCourseNoteView noteCourseView;
					// If the remote note has no local course view yet, one is created from the
					// remote head; if that fails, nothing is written.
					if (!this._remoteFaye.CoursesView.TryCreateLocalNoteView(note.RemoteNoteId.Value, out noteCourseView))
					{
						var remoteNoteHead = await this._remoteClientService.GetNoteHeadAsync(this._signedInUser, note.RemoteNoteId.Value, cancellationToken);
						bool isCreated = await this.TryAddNoteCourseFromRemoteNoteHeadAndUpdateCoursesViewAsync(remoteNoteHead, cancellationToken);
						if (!isCreated)
						{
							if (remoteNoteHead.HasSailed == true)
							{
								await this._noteEditor.ShowAlertAsync(note.Name + "\n" + this._localizedResourcesAccessor.NoteManagementResources.AlertResources.CannotBackUpProhibitToChangeSailingCourse);
							}
							else
							{
								await this._noteEditor.ShowAlertAsync(note.Name + "\n" + this._localizedResourcesAccessor.NoteManagementResources.AlertResources.CannotBackUpBecauseInconsistentNoteData);
							}
							return null;
						}

						this._applicationHistory.TrailUserAction(UserActions.NoteCoursesCreated);
					}

					// A sailed local course may only be matched to a remote course that has also
					// sailed.
					if(noteCourseInfo.HasSailed == true && noteCourseView.HasSailed != true)
					{
						await this._noteEditor.ShowAlertAsync(note.Name + "\n" + this._localizedResourcesAccessor.NoteManagementResources.AlertResources.CannotBackUpProhibitToChangeSailingCourse);
						return null;
					}

					TemporaryFile temporaryNoteFile = await this._localDataRepository.CreateUserTemporaryFileAsync(".zip", cancellationToken);
					try
					{
						using (var response = await this._remoteClientService.DownloadNoteAsync(
							this._signedInUser, noteCourseView.RemoteNoteId, temporaryNoteFile.Ref, cancellationToken, downloadProgress))
						{
							var tuple = await this._DownloadCardClipAsync(
								temporaryNoteFile.Ref, serverHeadVersion: null, checkIsModified: false, cancellationToken: cancellationToken);
							var serverNote = tuple.Item2;
							// The downloaded server copy replaces the local note file while the
							// transaction is still open, so the record updates below commit
							// together.
							await this.SaveNoteFileAsync(handle.Connection, note.LocalId, serverNote, cancellationToken);
						}
					}
					finally
					{
						await temporaryNoteFile.DisposeAsync();
					}

					// The note record is rebuilt from only its source and domain, so any other
					// fields take their defaults.
					note = new LocalNote
					{
						Source = note.Source,
						Domain = note.Domain,
					};
					note.Domain.Id = noteCourseInfo.Id;
					note.RemoteNoteId = noteId;
					await this._localDataRepository.UpdateNoteAsync(transaction, note, cancellationToken);

					noteInfo = new LocalNoteInfo
					{
						LocalNoteId = noteId,
						LastOpenDateTime = noteInfo.LastOpenDateTime,
						LastModDateTime = DateTimeOffset.Now,
					};
					await this._localDataRepository.UpdateNoteInfoAsync(transaction, noteInfo, cancellationToken);

					// Every earlier return leaves without a commit, so nothing in the transaction
					// is kept unless this point is reached.
					transaction.Commit();

					this._applicationHistory.TrailUserAction(UserActions.NoteDataBackedUp);
					return noteCourseView;
				}
				else
				{
					// When no backup is pulled, a sailed course must have a remote id and an
					// unsailed one must not; any other pairing is reported as possibly
					// inconsistent data.
					if((noteCourseInfo.HasSailed == true) != (note.RemoteNoteId != null))
					{
						await this._noteEditor.ShowAlertAsync(note.Name + "\n" + this._localizedResourcesAccessor.NoteManagementResources.AlertResources.CannotReadBecauseNoteDataMaybeInconsistent);
						return null;
					}
				}

				return null;
			}
		}

        public async Task DownloadDocumentAsync(long documentId,
            IProgress<AmountOfDataTransferred> downloadProgress,
            CancellationToken cancellationToken)
        {
            // Lock per download, not every local document opening.
            var syncToken = _documentDownloadSyncContext.GetToken(documentId, downloadProgress);
            // Disposing the sync token releases this document's download slot, so it must outlive
            // the semaphore wait nested inside it.
            using (syncToken)
            using (await ConcurrentRestrictor.WaitAsync(((ISemaphoreToken)syncToken).Semaphore, cancellationToken))
            {
                // The connection lock is released before the download starts, so a long transfer
                // never holds up other database work.
                using (var connectionHandle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                {
                    var document = await connectionHandle.Connection.FindDocumentByRemoteIdAsync(this._signedInUser.ServerInformation, documentId);
                    // A local copy already exists, so only its last-opened time is updated and
                    // nothing is fetched from the server.
                    if (document != null)
                    {
                        using (var transaction = await connectionHandle.BeginTransactionAsync())
                        {
                            // Stored in UTC so the value compares consistently across time zones.
                            document.LastAccessedAt = DateTime.UtcNow;
                            await connectionHandle.Connection.UpdateAsync(document);
                            await transaction.CommitAsync();
                            return;
                        }
                    }
                }

                // Download document from remote.
                var documlExtension = ".lnfragment";
                // The temporary file is created through Awaitables.Using, so it is disposed when
                // ProcessAsync finishes on failure or cancellation; after the commit it is detached,
                // as the document row keeps its path.
                await Awaitables.Using(async () => await _localDataRepository.CreateUserTemporaryFileAsync(documlExtension, cancellationToken))
                    .ProcessAsync(async tempFile =>
                    {
                        using (var proxy = new DocumentApiProxy(this.SessionAccessor))
                        using (var downloadStream = await proxy.GetDocumentAsync(documentId, cancellationToken))
                        using (var workStream = await tempFile.Ref.Ref.OpenAsync(FileAccessMode.ReadWrite).AsTask(cancellationToken))
                        {
                            var findMapConversionMethod = new FindConversionMethodFromOwner<CardClip>(typeof(BingMapFiller).GetInstancePropertyConversionMethods());
                            // The whole download is copied into the temporary file before any of
                            // it is read, and progress is reported per 81920-byte buffer.
                            await downloadStream.CopyToAsync(workStream, 81920, downloadProgress, cancellationToken);
                            // Each preprocess result that has an association moves the work stream
                            // to that result's offset, so the archive below is opened from the
                            // last such position.
                            await this._localDocumentNotifier.PreprocessAsync(this._signedInUser.ServerInformation, documentId, tempFile).Where(x => x.Association != null).ForEachAsync(x => workStream.Seek(x.WorkStreamOffset));
                            // Read mode, because the archive is read in place from the downloaded
                            // file through a read-only stream.
                            using (var metadataArchive = new ZipArchive(workStream.AsStreamForRead(), ZipArchiveMode.Read))
                            {
                                // The file size is read as an unsigned value and cast to long for
                                // the slice reader.
                                var clip = await this.ReadClipSliceAsync(metadataArchive, (long)workStream.Size, findMapConversionMethod, cancellationToken);
                                // The temporary file gets a fresh GUID name before its path is
                                // stored, and ReplaceExisting turns a name collision into an
                                // overwrite instead of an error.
                                await tempFile.Ref.Ref.RenameAsync(Guid.NewGuid().ToString(), NameCollisionOption.ReplaceExisting);
                                // Reopening the connection lock after the download keeps the write
                                // phase in a transaction of its own.
                                using (var writeSemaphoreLock = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                                using (var connection = (await writeSemaphoreLock.BeginTransactionAsync()))
                                {
                                    // ConfigureAwait(false) means the rest of this block may
                                    // continue off the calling context.
                                    var document = await this._localDocumentNotifier.RecreateDocumentAsync(connection.Connection, this.SessionAccessor.ServerInformation, clip, tempFile.Ref.Ref.Path).ConfigureAwait(false);
                                    var findResourceConversionMethod =
                                        new CancelableFindConversionMethodFromOwner<DocumentResource, string>(
                                            typeFilter: _ =>
                                                _ == typeof(ResourcePrimaryKey) ||
                                                _ == typeof(ResourceDescriptor) ||
                                                _ == typeof(ResourceFallbackCommand) ||
                                                _ == typeof(ResourceFallbackDestination));
                                    // These key names line up with the four conversion types
                                    // allowed just above.
                                    var resourceKeys = new[]
                                    {
                                        nameof(DocumentResource.RemoteResourceId), nameof(DocumentResource.ResourcePath),
                                        nameof(DocumentResource.Descriptor),
                                        nameof(DocumentResource.FallbackCommand), nameof(DocumentResource.FallbackDestination)
                                    };
                                    var resourceConverter =
                                        document.DocumentResources.GetFromDictionaryConverter(resourceKeys)
                                            .Filter(findResourceConversionMethod);
                                    // Each resource is linked to the recreated document before its
                                    // stored values are applied.
                                    foreach (var resource in clip.Resources)
                                    {
                                        resource.Document = document;
                                        resource.ApplyJsonDictionary(resourceConverter.ToReadonlyDictionary());
                                    }
                                    var findAssetConversionMethod = new CancelableFindConversionMethodFromOwner<DocumentAsset, string>(
                                        typeFilter: _ => _ == typeof(AssetPrimaryKey) || _ == typeof(AssetDescriptor));
                                    var assetKeys = new[] { nameof(DocumentAsset.RemoteAssetId), nameof(DocumentAsset.Descriptor) };
                                    var assetConverter = document.DocumentAssets.GetFromDictionaryConverter(assetKeys)
                                        .Filter(findAssetConversionMethod);
                                    // Assets are handled the same way as resources, with only the
                                    // id and descriptor keys.
                                    foreach (var asset in clip.Assets)
                                    {
                                        asset.Document = document;
                                        asset.ApplyJsonDictionary(assetConverter.ToReadonlyDictionary());
                                    }

                                    await this._localDatabaseService.UpdateDocumentAsync(document, connection, cancellationToken);
                                    // Waiting downloads for this document are notified before the
                                    // commit, so a failure in postprocessing or the commit can
                                    // still follow this notification.
                                    await _documentDownloadSyncContext.PublishAsync(documentId, null, cancellationToken);

                                    await this._localDocumentNotifier.PostprocessAsync(this._signedInUser.ServerInformation, document.RemoteId, tempFile);
                                    // Nothing from the download becomes visible in the database
                                    // unless every step above succeeds.
                                    await connection.CommitAsync();
                                    tempFile.Detach();
                                }
                            }
                        }
                    });
            }
        }



        public async Task<CardClip> DownloadDocumentAsync(SubmittedDocumentInfo document, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            return await RunDownloadAsync<CardClip>(
                async () =>
                {
                    var syncToken = this.CreateDownloadSyncToken(downloadProgress);

                    // Unlike the overload above, the file is never detached here, so the temporary
                    // file is deleted on dispose once its stamps are in the database.
                    using (var target = await this._localDataRepository.CreateUserTemporaryFileAsync(document.Document.Extension, cancellationToken))
                    {
                        //Load
                        using (var response = await this._remoteClientService.DownloadDocumentAsync(_signedInUser, document.Id, target.Ref, cancellationToken, syncToken.Progress))
                        {
                        }

                        // Parsing starts after the response is disposed, because the downloaded
                        // body is read from the temporary file.
                        var stamps = await this.DecompressAndDeserializeStampListAsync(target.Ref, cancellationToken);

                        //Save
                        using (var dbHandle = await this._localDataRepository.OpenUserDatabaseAsync(cancellationToken))
                        using (var ldbTransaction = await dbHandle.BeginTransactionAsync(cancellationToken))
                        {
                            // Both saves share one transaction, so the stamp list and its question
                            // link are committed together or not at all.
                            await this._localDataRepository.SaveStampListAsync(dbHandle, stamps, cancellationToken);
                            await this._localDataRepository.SaveQuestionStampsAsync(dbHandle, document.Id, document.RelatedQuestion, cancellationToken);

                            ldbTransaction.Commit();
                        }

                        return stamps;
                    }
                }, 
                cancellationToken);
        }

                var headers = await this.TryListNoteHeadersAsync(connection.Connection, courseId, cancellationToken);


        /// <summary>
        /// Returns null on any failure instead of throwing; each failure is reported to the event
        /// broker with its reason.
        /// </summary>
        public async Task<List<RemoteNoteHeader>> TryListNoteHeadersAsync(
            SQLiteConnection connection,
            Guid? courseId,
            CancellationToken cancellationToken = default(CancellationToken)
            )
        {
            // The attempt event is created before the call so success and every failure path
            // report against the same event.
            var event_ = EventBroker.RetrieveNoteHeadersAttempting(this.IsPersonalSpace, courseId, this.UserName);

            try
            {
                // Personal space and shared space use different server lists for the same session
                // token and course.
                var headers =
                    this.IsPersonalSpace
                        ? await this._namazuApiService.ListPersonalNotesAsync(this.SessionToken, courseId, cancellationToken)
                        : await this._namazuApiService.ListSharedNotesAsync(this.SessionToken, courseId, cancellationToken);

                EventBroker.RetrieveNoteHeadersAttemptSucceed(event_);

                return headers;
            }
            catch (TaskCanceledException)
            {
                EventBroker.RetrieveNoteHeadersAttemptFailed(event_, FailureReason.Cancelled);
            }
            catch (HttpRequestException)
            {
                EventBroker.RetrieveNoteHeadersAttemptFailed(event_, FailureReason.ConnectionFailure);
            }
            catch (ResponseException responseException)
            {
                EventBroker.RetrieveNoteHeadersAttemptFailed(event_, responseException);
            }
            catch (Exception)
            {
                EventBroker.RetrieveNoteHeadersAttemptFailed(event_, FailureReason.Unknown);
            }

            return null;
        }

    async Task<StorageFile> DowndloadDocumentThumbnailAsync(SubmittedDocumentInfo document, ThumbnailSize size, uint frameIndex, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
    {
      return await RunDownloadAsync(async () =>
      {
        // The sync token is held across the download, the database write and the move, and it
        // reports progress for all of them.
        using (var syncToken = this._syncSemaphore.AcquireProgressToken(downloadProgress, cancellationToken))
        {
          string directUrl = document.DirectThumbnailUrls?.GetUrl(size, frameIndex);
          if (directUrl != null)
          {
            // The temp file is created before the response tells us the extension, so it starts
            // without one.
            string thumbnailExtension = null;

            using (var tempFile = await this._localDataRepository.CreateUserTemporaryFileAsync(thumbnailExtension, cancellationToken))
            using (var response = await this._remoteClientService.DirectDownloadAsync(directUrl, tempFile.Ref, cancellationToken, syncToken.Progress))
            {
              string extension;
              // The extension stays null when Content-Disposition gives none, and it is stored and
              // moved as such.
              if (HttpAccessExtension.TryGetExtensionFromContentDisposition(response.Headers, out extension))
              {
                thumbnailExtension = extension;
              }

              using (var connection = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
              using (var sqliteTransaction = await connection.BeginTransactionAsync())
              {
                await this.EnsureLocalDocumentAsync(connection.Connection, document.Document);
                // On the direct path the generation comes from the URL set, not from the response
                // headers.
                await this.EnsureLocalDocumentThumbnailAsync(connection.Connection, document.Document, size, frameIndex, thumbnailExtension, document.DirectThumbnailUrls.Generation);
                // The move runs before the commit, so an exception from the move skips the commit
                // and the rows are never committed without the file.
                await this._localDataRepository.MoveToDocumentThumbnailFolderAsync(document.Document, tempFile.Ref, thumbnailExtension, size, frameIndex, cancellationToken);
                await sqliteTransaction.CommitAsync();
                // The file is handed back only after the commit has succeeded.
                return tempFile.Detach();
              }
            }
          }
          else
          {
            string thumbnailExtension = null;
            long generation;

            using (var tempFile = await this._localDataRepository.CreateUserTemporaryFileAsync(thumbnailExtension, cancellationToken))
            using (var response = await this._remoteClientService.DownloadDocumentThumbnailAsync(this._signedInUser, document.Document.RemoteId, size, frameIndex, tempFile.Ref, cancellationToken, syncToken.Progress))
            {
              string extension;
              if (HttpAccessExtension.TryGetExtensionFromContentDisposition(response.Headers, out extension))
              {
                thumbnailExtension = extension;
              }
              if (!UserContext.TryGetDocumentGenerationFromContentDisposition(response.Headers, out generation))
              {
                // When the response carries no generation, the thumbnail is recorded with
                // generation 0.
                generation = 0;
              }

              using (var connection = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
              using (var sqliteTransaction = await connection.BeginTransactionAsync())
              {
                await this.EnsureLocalDocumentAsync(connection.Connection, document.Document);
                await this.EnsureLocalDocumentThumbnailAsync(connection.Connection, document.Document, size, frameIndex, thumbnailExtension, generation);
                // The move runs before the commit, so an exception from the move skips the commit
                // and the rows are never committed without the file.
                await this._localDataRepository.MoveToDocumentThumbnailFolderAsync(document.Document, tempFile.Ref, thumbnailExtension, size, frameIndex, cancellationToken);
                await sqliteTransaction.CommitAsync();
                return tempFile.Detach();
              }
            }
          }
        }
      }, cancellationToken);
    }

    async Task EnsureLocalDocumentPageLayersAsync(IEnumerable<IDXLayerFactory> layerFactories, ICard card, long documentId, int page, DXInkLayerFactory inkLayerFactory, TransferProgress transferProgress, CancellationToken cancellationToken)
    {
      // Stored layers for the current generation are reused, and nothing is rendered again.
      if (await this._assetService.ExistsLocalDocumentPageLayersAsync(documentId, page, ImageFileTypes.FileExtensionForPageLayers, this.DocumentGeneration))
      {
        return;
      }

      // The layers file is built before the connection is locked, so building it never holds the
      // database lock.
      using (var tempFile = await this.CreatePageLayersTemporaryFileAsync(layerFactories, card, documentId, page, inkLayerFactory, transferProgress, cancellationToken))
      {
        using (var connection = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
        using (var sqliteTransaction = await connection.BeginTransactionAsync())
        {
          // The document row is ensured before the page rows that belong to it.
          await this.EnsureLocalDocumentAsync(connection.Connection, documentId);

          await this.EnsureLocalDocumentPageLayersAsync(connection.Connection, documentId, page);

          await this._assetService.EnsureLocalDocumentPageAsync(connection, documentId, page);

          // The file is moved inside the transaction, so a failed move skips the commit.
          await this._assetService.MoveToLocalDocumentPageLayersAsync(tempFile.Ref, documentId, page, ImageFileTypes.FileExtensionForPageLayers, this.DocumentGeneration);

          await sqliteTransaction.CommitAsync();
        }
      }
    }


        public async Task<List<LocalSubject>> SearchCoursesAsync(CancellationToken cancellationToken, RemoteUserGroup userGroup)
        {
            // A group id of 0 searches without a group filter. Courses whose id is 0 are dropped
            // in both branches, and the remote search runs while the restrictor is held.
            if (userGroup.UserGroupId == 0)
                using (var handle = await ConcurrentRestrictor.WaitAsync(_restrictor, cancellationToken))
                return _remoteClientService.SearchCourses(_signedInUser, handle.Instance)
                    .Where(_ => _.CourseId != 0)
                    .Select(_ => _.ToLocalSubject(_signedInUser, _activityRepository.ListLocalCourses(_signedInUser.PersonalUser.Id, _)))
                    .ToList();
            else
                using (var handle = await ConcurrentRestrictor.WaitAsync(_restrictor, cancellationToken))
                return _remoteClientService.SearchCourses(_signedInUser, handle.Instance, userGroup.UserGroupId)
                    .Where(_ => _.CourseId != 0)
                    .Select(_ => _.ToLocalSubject(_signedInUser, _activityRepository.ListLocalCourses(_signedInUser.PersonalUser.Id, _), userGroup))
                    .ToList();
        }

        /// <summary>
        /// Lists the local notes of the signed-in user that are waiting for upload.
        /// </summary>
        public async Task<List<LocalNote>> ListUploadTargetNotesAsync(CancellationToken cancellationToken)
        {
            // The connection lock is held only for the read and released when the list is
            // returned.
            using (SQLiteConnectionHandle connectionHandle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                return await connectionHandle.Connection.ListUploadTargetNotesAsync(_signedInUser);
            }
        }



        public async Task<StorageFile> DownloadAssetThumbnailAsync(Asset asset,
                ThumbnailSize size, uint frameIndex,
                IProgress<AmountOfDataTransferred> downloadProgress,
                CancellationToken cancellationToken)
        {
            return await RunDownloadAsync(async () =>
            {
                // Holding the download semaphore for the whole body limits concurrent downloads;
                // its Progress reports this download's transfer.
                using (var syncToken = await _downloadSemaphore.WaitAsync(downloadProgress, cancellationToken))
                {
                    // Created inside the semaphore so no temporary file exists while waiting for a
                    // slot.
                    var tempFile = await CreateUserTemporaryFileAsync(null, cancellationToken);
                    try
                    {
                        return await RunDownloadAssetThumbnailAsync(
                                asset, size, frameIndex, syncToken, tempFile, cancellationToken);
                    }
                    finally
                    {
                        await tempFile.FinalizeAsync();
                    }
                }
            }, cancellationToken);
        }

		/// <summary>
		/// Returns the cached preview for the asset, size and frame, or downloads it once into a
		/// temporary file. Throws ArgumentException when the asset has no local id, and
		/// FileNotFoundException when nothing is cached and it has no remote id.
		/// </summary>
		private async Task<StorageFile> DownloadAssetThumbnailFileAsync(Asset asset, ThumbnailSize size, uint frameIndex, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
		{
			if (asset.LocalId == Guid.Empty)
				throw new ArgumentException();

			// The token is keyed by local id, size and frame, so concurrent callers for the same
			// key wait on one semaphore. The cache is checked again after the wait, so a file
			// written by the earlier holder is reused.
			using (var syncToken = _assetThumbnailDownloadSyncContext.GetToken(new ThumbnailKey(asset.LocalId, size, frameIndex), downloadProgress))
			using (await ConcurrentRestrictor.WaitAsync(((ISemaphoreToken)syncToken).Semaphore, cancellationToken))
			{
				var thumbnailFile = await this.TryGetLocalAssetThumbnailFileCacheAsync(asset, size, frameIndex, cancellationToken);
				if (thumbnailFile != null) return thumbnailFile;

				if (asset.RemoteId == Guid.Empty)
					throw new FileNotFoundException();

				string thumbnailExtension = string.Empty;
				return await Awaitables.Using<TemporaryFile>(() => _localDataRepository.CreateUserTemporaryFileAsync(thumbnailExtension, cancellationToken))
					.ProcessAsync(async tempFile =>
					{
						using (var stream = await tempFile.File.OpenStreamForWriteAsync())
						{
							await this.WebClient.GetAsync(new Uri(WebClient.Endpoints.AssetFileThumbnail.Replace("{assetKey}", $"{asset.RemoteId}"))).CopyToAsync(stream);
						}
						// FailIfExists makes the rename throw if a file with this name is already
						// there.
						await tempFile.File.RenameAsync($"asset-{asset.LocalId}-{size}.{thumbnailExtension}", NameCollisionOption.FailIfExists);
						return tempFile.Detach();
					});
			}
		}


		/// <summary>
		/// The frame is saved as JPEG without scaling to the thumbnail area.
		/// </summary>
		public async Task<TemporaryFile> ComposeSmallThumbnailAsync( VideoFrame frame, ThumbnailSize size, CancellationToken cancellationToken )
		{
			return await Awaitables.Using( async () => await this.CreateUserTemporaryFileAsync( ".jpg", cancellationToken ) ).ProcessWithDetachableAsync( async thumbnailFile =>
			{
				using ( var fileStream = await thumbnailFile.Ref.Ref.OpenAsync( FileAccessMode.ReadWrite ).AsTask( cancellationToken ) )
				{
					await frame.composeSoftwareBitmap().SaveAsync( fileStream, BitmapEncoder.JpegEncoderId, cancellationToken );
				}
				return thumbnailFile.Detach();
			} );
		}

		/// <summary>
		/// Deletes the subject on the server only; cached subject rows are left in place.
		/// </summary>
		public async Task DeleteSubjectAsync(long subjectId, CancellationToken cancellationToken) {
			await this._remoteClientService.DeleteSubjectAsync(this._signedInUser, subjectId, cancellationToken);
		}

		public async Task ExecutePublishAsync(SubmitTicket ticket, IProgress<UploadProgressInfo> progress, CancellationToken cancellationToken)
		{
			var uploadingAssetGroup = await this.GroupUploadingAssetsAsync(ticket.Document, cancellationToken);

			await this.UploadAssetsAsync(uploadingAssetGroup, cancellationToken, new Progress<UploadProgressInfo>(info =>
			{
				progress.Report(new UploadProgressInfo(info.TotalItemCount + 1, info.CurrentItemIndex, info.ItemProgressPercentage));
			}));

			await Awaitables.Using(() => new AsyncDisposables()).ProcessAsync(async resources =>
			{
				var contentFile = resources.Add(await this.CreateTemporaryDocumentFileAsync(ticket.Document, cancellationToken));
				var assetReference = this.PickAssetReference(ticket.Document);

				var package = new SubmitUploadPackage()
				{
					CourseId = ticket.RemoteCourseId,
					FrameCount = ticket.Document.Count,
					Content = contentFile.Ref,
					AssetReference = assetReference,
				};

				var capabilities = _signedInUser.GetCapabilities();
				if (capabilities.IsDocumentAttachmentSupported)
				{
					package.Annotations = await this.CreateAnnotationUploadPackage(ticket.Document, cancellationToken);
				}

				// Without thumbnail support the array is empty, so the size check counts only the
				// document package.
				var thumbnails = capabilities.IsDocumentThumbnailsSupported
					? (await ticket.Document.GetStandaloneThumbnailFilesAsync(_resourceLoader, this, this, resources, true, cancellationToken)).First().ToArray()
					: new IStorageFile[0];

				// Package.Thumbnails is still unset here, so the thumbnails are measured
				// separately and added once. This gives the size of a single request carrying
				// both.
				var multipartTotalBytes = package.ToMultipartLength() + Multiparts.FromStorage(thumbnails).Item2;

				// A total exactly equal to the limit also takes the split path.
				if (multipartTotalBytes >= capabilities.LimitDocumentUploadMultipartTotalBytes)
				{
					// ---------------------------------------------------
					// マルチパートの合計サイズがサーバーの許容量を超えている場合は、
					// ドキュメントとサムネールをそれぞれのリクエストに分割する。
					// ---------------------------------------------------

					package.Thumbnails = new IStorageFile[0];

					var courseId = await _remoteClientService.SubmitDocumentAsync(_signedInUser, package, cancellationToken, new Progress<AmountOfDataTransferred>(transferred =>
					{
						// Same last-step index as the single-request path, so the bar position
						// does not depend on whether the upload is split.
						progress.Report(new UploadProgressInfo(uploadingAssetGroup.Count + 1, uploadingAssetGroup.Count, transferred.Percentage));
					}));

					// Runs after the document request because it needs the courseId that request
					// returns. It reports on the same last step, so the percentage restarts for
					// this second request.
					await _remoteClientService.SubmitThumbnailsAsync(_signedInUser, courseId, ticket.Document.Count, thumbnails, cancellationToken, new Progress<AmountOfDataTransferred>(transferred =>
					{
						progress.Report(new UploadProgressInfo(uploadingAssetGroup.Count + 1, uploadingAssetGroup.Count, transferred.Percentage));
					}));

					// Detached so that the resources block does not dispose the content file once
					// the upload finishes.
					contentFile.Detach();
				}
				else
				{
					// ---------------------------------------------------
					// マルチパートの合計サイズがサーバーの許容量を超えていない場合は、
					// ドキュメントとサムネールを同時にアップロードする。
					// ---------------------------------------------------

					package.Thumbnails = thumbnails;

					var courseId = await _remoteClientService.SubmitDocumentAsync(_signedInUser, package, cancellationToken, new Progress<AmountOfDataTransferred>(transferred =>
					{
						progress.Report(new UploadProgressInfo(uploadingAssetGroup.Count + 1, uploadingAssetGroup.Count, transferred.Percentage));
					}));

					// Detached here as in the split path, so both paths leave the content file
					// undisposed.
					contentFile.Detach();
				}
			});
		}


        /// <summary>
        /// Reads the first eight bytes as a version and compares them with headVersion before
        /// opening the same file as a zip archive; on a mismatch VersionMismatchException is thrown
        /// and the archive is never read. Returns the version that was read together with the
        /// parsed note.
        /// </summary>
        private async Task<Tuple<long, CardClip>> ExtractRemoteNoteFileAndVersionAsync(IStorageFile downloadedFile, long headVersion, bool checkCompatibility, CancellationToken cancellationToken)
        {
            long currentVersion;

            using (var dataReader = new DataReader((await downloadedFile.OpenStreamForReadAsync()).AsInputStream()))
            {
                await dataReader.LoadAsync(sizeof(long));
                currentVersion = dataReader.ReadInt64();
            }

            if (headVersion != currentVersion)
            {
                throw new VersionMismatchException();
            }

            using (var downloadedStream = await downloadedFile.OpenStreamForReadAsync())
            using (var zipStream = new ZipArchive(downloadedStream, ZipArchiveMode.Read))
            {
                // GetEntry returns null when the archive has no "NB10" entry, so Open then throws
                // instead of returning a note.
                var fileStream = await zipStream.GetEntry("NB10").Open().AsRandomAccessStreamAsync();

                // The progress callback always returns true, so reading is never stopped from
                // here.
                var cardClip = await noteFormatter.ReadNoteAsync(fileStream, checkCompatibility, (bytesRead, bytesTotal) => true);

                return new Tuple<long, CardClip>(currentVersion, cardClip);
            }
        }

        //------------------------------
        //
        // PUBLIC METHODS
        //
        //------------------------------

        public async Task PopulateDocumentPageThumbnailAsync(long documentId, int page, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            // Nothing is rendered or downloaded when the server does not support document
            // attachments.
            ServerCapabilities capabilities = _signedInUser.GetCapabilities();
            if (!capabilities.IsDocumentAttachmentSupported) return;

            // A single progress adapter is shared by the page fetch and the ink layer fetch, so
            // both transfers report through the caller's progress.
            TransferProgress transferProgress = new TransferProgress(progress);

            var card = await GetDocumentPageAsync(documentId, page, cancellationToken, transferProgress);

            IInkObjectDataSet dataSet = await TryGetLatestDocumentDrawnLayerDataSetForThumbnailAsync(card.AnnotationGadget, documentId, page, DocumentAttachmentLayerType.AnnotationLayer, cancellationToken, transferProgress);
            // With no annotation ink there is nothing to draw over the page, so no thumbnail is
            // produced.
            if (dataSet == null) return;

            InkLayerFactory inkLayerFactory = new DXInkLayerFactory(dataSet);

            // The render goes to a temporary png file that is disposed once the callback finishes,
            // so the callback must finish with the file before it returns.
            await Awaitables.Using(() => CreateTemporaryFileAsync("png"))
                .ProcessAsync(async tempFile =>
                    {
                        var document = await GetDocumentAsync(documentId, cancellationToken).ConfigureAwait(false);
                        await DocumentAnnotationLayerAppearanceManager.RenderDocumentThumbnailAsync(_documentResolveService, card, document.ToImageSource(), inkLayerFactory, UseAccurateInking(), ThumbnailSize.Small, tempFile.Path, cancellationToken).ConfigureAwait(false);
                        // The extension is set from the rendered temporary file for this page of
                        // the document.
                        ImageFileSerializer.SetThumbnailExtension(tempFile, (document as RemoteDocument), page);
                    });
        }


        /// <summary>
        /// Returns the cached snapshot thumbnail when one is recorded and its file exists,
        /// otherwise renders it again. Returns null when attachments are unsupported or the
        /// snapshot is recorded as having no thumbnail.
        /// </summary>
        async Task<StorageFile> GetDocumentAttachmentSnapshotThumbnail(QuataTix.Models.Documents.Document document, long snapshotId, ThumbnailSize size, uint frameIndex, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            if (!_signedInUser.GetCapabilities().IsDocumentAttachmentSupported) return null;

            var key = new ThumbnailSnapshotKey(document.LocalId, snapshotId, size, frameIndex);
            // The token is keyed by document, snapshot, size and frame, so concurrent requests for
            // the same thumbnail wait here and only one of them renders or downloads it.
            using (var syncToken = _documentSnapshotAnnotationThumbnailDownloadSyncContext.GetToken(key, downloadProgress, null))
            using (await ConcurrentRestrictor.WaitAsync(syncToken.Semaphore, cancellationToken))
            {
                using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                {
                    // Frame index and size are compared as int because the stored columns are
                    // integers.
                    var ss = await connection.Connection.FindAsync<LocalDocumentSnapshotAnnotationThumbnail>(entry => entry.LocalDocumentId == document.LocalId && entry.SnapshotId == snapshotId && entry.FrameIndex == (int)frameIndex && (int)entry.ThumbnailSize == (int)size);
                    if (ss != null)
                    {
                        // A record marked NotExist is a cached negative result, and it returns
                        // null without any render attempt.
                        if (ss.NotExist)
                        {
                            return null;
                        }
                        else
                        {
                            StorageFile file = await _localDataRepository.TryGetServerTemporaryAnnotationThumbnailFileAsync(document, snapshotId, ss.Extension, size, frameIndex, cancellationToken);
                            if (file != null)
                            {
                                using (SQLiteTransaction transaction = await connection.BeginTransactionAsync())
                                {
                                    // Ensures the local document record exists for a cached file
                                    // that is being reused.
                                    await EnsureLocalDocumentAsync(connection.Connection, document);
                                    await transaction.CommitAsync();
                                }
                                return file;
                            }
                            else
                            {
                                // The record points to a file that is gone, so the stale row is
                                // deleted and the code falls through to regenerate the thumbnail.
                                using (SQLiteTransaction transaction = await connection.BeginTransactionAsync())
                                {
                                    await connection.Connection.DeleteAsync<LocalDocumentSnapshotAnnotationThumbnail>(ss.LocalId);
                                    await transaction.CommitAsync();
                                }
                            }
                        }
                    }
                }

                // This stays empty when there is no ink or no attachment support, and the lookup
                // below then uses an empty extension.
                string thumbnailExtension = string.Empty;

                return await Awaitables.Using(() => CreateTemporaryFileAsync("png")).ProcessAsync(
                    async tempFile =>
                        {
                            // Capabilities are read again because they may have changed while
                            // waiting for the semaphore and the database.
                            ServerCapabilities capabilities = _signedInUser.GetCapabilities();

                            if (capabilities.IsDocumentAttachmentSupported)
                            {
                                var card = await GetDocumentSnapshotPageAsync(document.LocalId, snapshotId, (int)frameIndex, cancellationToken);

                                IInkObjectDataSet dataSet = await TryGetLatestDocumentDrawnLayerDataSetForThumbnailAsync(card.AnnotationGadget, document.LocalId, (int)frameIndex, DocumentAttachmentLayerType.AnnotationLayer, cancellationToken, downloadProgress);
                                if (dataSet != null)
                                {
                                    InkLayerFactory inkLayerFactory = new DXInkLayerFactory(dataSet);

                                    await DocumentAnnotationLayerAppearanceManager.RenderDocumentThumbnailAsync(_documentResolveService, card, document.ToImageSource(), inkLayerFactory, UseAccurateInking(), size, tempFile.Path, cancellationToken).ConfigureAwait(false);
                                    thumbnailExtension = ImageFileSerializer.GetThumbnailExtension(tempFile, document as RemoteDocument, (int)frameIndex);
                                }
                            }

                            // The rendered result is fetched back through the repository by
                            // extension, and nothing is returned when it cannot be found there.
                            var file = await _localDataRepository.TryGetServerTemporaryAnnotationThumbnailFileAsync(document, snapshotId, thumbnailExtension, size, frameIndex, cancellationToken).ConfigureAwait(false);
                            if (file != null)
                            {
                                // The database lock is taken again here because the earlier lock
                                // was released before rendering began.
                                using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                                using (SQLiteTransaction transaction = await connection.BeginTransactionAsync())
                                {
                                    await EnsureLocalDocumentAsync(connection.Connection, document).ConfigureAwait(false);
                                    await transaction.CommitAsync();
                                }
                                return file;
                            }
                            return null;
                        });
            }
        }


		// Note を即時にアップロード再スケジューリング
		public async Task RescheduleDataUploadingAsync(Guid noteId, CardClip cardClip, bool immediateUpload, CancellationToken cancellationToken)
		{
			if (immediateUpload)
			{
				using (var connHandle = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
				using (var tran = await connHandle.BeginTransactionAsync())
				{
					var conn = connHandle.Connection;

					// 依存アセットのアップロードを先に要求
					var assetIds = conn.SelectNoteAssets(noteId).Select(link => link.AssetId).ToList();
					// Assets are rescheduled before the note so the note is never queued for
					// upload ahead of the images it refers to.
					foreach (var assetId in assetIds)
					{
						await conn.RescheduleAssetDataUploadingAsync(assetId);
					}

					// Note のアップロードを要求
					await conn.RescheduleNoteDataUploadingAsync(noteId);

					// 再スケジュールの場合、状態フラグは 0 に戻す
					await conn.UpdateNoteRemoteUploadUnstickedAsync(noteId);

					// 再スケジュールの場合、パージ完了フラグを解除する
					await conn.UpdateNoteRemoteDataPurgedAsync(noteId, null);

					await tran.CommitAsync();
				}
			}

			// The sync is woken even when immediateUpload is false, so pending work is still
			// picked up.
			this._awakeEvent.Set();
		}



		/// <summary>
		/// ユーザ情報が異なる等や、コースリストに更新されたサブジェクト情報があれば、ローカルDBを更新します。
		/// </summary>
		private async Task<KeyValuePair<LocalSubject, bool>> ResolveSubjectAsync(RemoteSubject remoteSubject, SQLiteConnection connection)
		{
			// A subject is local per server and per user: the same RemoteId under another server
			// URI or user serial is a separate row.
			var localSubject = await connection
				.FindAsync<Models.LocalSubject>(entry =>
					(entry.RemoteId == remoteSubject.SubjectId) &&
					(entry.ServerUri == this._signedInUser.ServerInformation.UriString) &&
					(entry.UserSerial == this._signedInUser.PersonalUser.Id));
				
			if (localSubject == null)
			{
				localSubject = new LocalSubject() {
					LocalId = Guid.NewGuid(),
					RemoteId = remoteSubject.SubjectId,
					Name = remoteSubject.SubjectName,
					ServerUri = this._signedInUser.ServerInformation.UriString,
					UserSerial = this._signedInUser.PersonalUser.Id,
				};
				await connection.InsertAsync(localSubject);
				// The bool is true when the local database was written (insert or rename) and
				// false when nothing changed.
				return new KeyValuePair<LocalSubject, bool>(localSubject, true);
			}
			else
			{
				// Only the name is synchronised; other fields of an existing row are left as
				// stored.
				if (localSubject.Name != remoteSubject.SubjectName)
				{
					localSubject.Name = remoteSubject.SubjectName;
					await connection.UpdateAsync(localSubject);
					return new KeyValuePair<LocalSubject, bool>(localSubject, true);
				}
				else
				{
					return new KeyValuePair<LocalSubject, bool>(localSubject, false);
				}
			}
		}


		/// <summary>
		/// Same matching and result rules as ResolveSubjectAsync, applied to user groups.
		/// </summary>
		private async Task<KeyValuePair<LocalUserGroup, bool>> ResolveUserGroupAsync(RemoteUserGroup remoteUserGroup, SQLiteConnection connection)
		{
			var localUserGroup = await connection
				.FindAsync<Models.LocalUserGroup>(entry =>
					(entry.RemoteId == remoteUserGroup.UserGroupId) &&
					(entry.ServerUri == this._signedInUser.ServerInformation.UriString) &&
					(entry.UserSerial == this._signedInUser.PersonalUser.Id));
				
			if (localUserGroup == null)
			{
				localUserGroup = new LocalUserGroup() {
					LocalId = Guid.NewGuid(),
					RemoteId = remoteUserGroup.UserGroupId,
					Name = remoteUserGroup.UserGroupName,
					ServerUri = this._signedInUser.ServerInformation.UriString,
					UserSerial = this._signedInUser.PersonalUser.Id,
				};
				await connection.InsertAsync(localUserGroup);
				return new KeyValuePair<LocalUserGroup, bool>(localUserGroup, true);
			}
			else
			{
				if (localUserGroup.Name != remoteUserGroup.UserGroupName)
				{
					localUserGroup.Name = remoteUserGroup.UserGroupName;
					await connection.UpdateAsync(localUserGroup);
					return new KeyValuePair<LocalUserGroup, bool>(localUserGroup, true);
				}
				else
				{
					return new KeyValuePair<LocalUserGroup, bool>(localUserGroup, false);
				}
			}
		}

        public async Task<StorageFile> GetDocumentAnnotationThumbnailAsync(Document document, ThumbnailSize size, uint frameIndex, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            return await RunDownloadAsync<StorageFile>(async () =>
            {
                // The synchronization token stays held for the whole download and database update,
                // and server progress is reported through it.
                using var syncToken = await _synchronizationService.TrySynchronizeIndefinitelyAsync<AmountOfDataTransferred>(downloadProgress, cancellationToken).ConfigureAwait(false);
                // A null token means synchronization could not be obtained, which is surfaced to
                // the caller as cancellation.
                if (syncToken == null) throw new OperationCanceledException();

                string? thumbnailExtension = null;

                async Task<StorageFile> DownloadIntoAsync(TemporaryFile tempFile)
                {
                    // Download latest data from the server into the temporary file.
                    using var response = await _remoteClientService.TryDownloadDocumentAnnotationThumbnailAsync(_signedInUser!, document.RemoteId!, size, frameIndex, tempFile.Ref, cancellationToken, syncToken.Progress);

                    if (response == null)
                    {
                        using var connection2 = await _localDatabaseService.LockConnectionAsync(cancellationToken);
                        using var transaction2 = await connection2.BeginTransactionAsync();
                        await EnsureLocalDocumentAsync(connection2.Connection, document);
                        // When the server sends no data, the entry is still recorded with an empty
                        // extension, generation 0 and the flag set, so the absence is stored
                        // locally.
                        await EnsureLocalDocumentAnnotationThumbnailAsync(connection2.Connection, document, size, frameIndex, string.Empty, 0, true);
                        await transaction2.CommitAsync();

                        return null;
                    }

                    if (response.Headers.TryGetExtensionFromContentDisposition(out var extension)) thumbnailExtension = extension;
                    // A missing generation header is stored as 0.
                    if (!TryGetDocumentGenerationFromContentDisposition(response.Headers, out var lastModified)) lastModified = 0;

                    using var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken);
                    // The record and the file move share one transaction, which is committed only
                    // after the move, so a failed move leaves the record uncommitted.
                    using var transaction = await connection.BeginTransactionAsync();

                    // Move the downloaded thumbnail to the annotation thumbnail folder.

                    await EnsureLocalDocumentAsync(connection.Connection, document);
                    await EnsureLocalDocumentAnnotationThumbnailAsync(connection.Connection, document, size, frameIndex, thumbnailExtension!, lastModified, false);
                    var temporaryFilePath = await _localDataRepository.OverwriteAnnotationThumbnailFileToTemporaryFileAsync(document, tempFile.Ref, thumbnailExtension!, size, frameIndex, cancellationToken);

                    await transaction.CommitAsync();

                    // Detaching hands the file to the caller so that disposing the temporary file
                    // does not remove it.
                    return tempFile.Detach();
                }

                var temporaryFile = _temporaryFileService.CreateFile();
                // The temporary file is disposed on every path, including the no-data return and
                // exceptions.
                await using var _ = temporaryFile.ConfigureAwait(false);
                return await DownloadIntoAsync(temporaryFile);
            }, cancellationToken);
        }


		public async Task RegisterNoteAsync(
			StorageFile srcFile,
			Guid dstNoteId,
			CancellationToken cancellationToken)
		{
			// Registration reads from this temporary copy rather than from the source file. The
			// copy is released in the finally block.
			var tempFile = await _localDataRepository.CreateUserTemporaryFileAsync(".zip", cancellationToken);
			try
			{
				using (var srcStream = await srcFile.OpenReadAsync())
				using (var dstStream = await tempFile.Ref.OpenAsync(FileAccessMode.ReadWrite))
				{
					await srcStream.AsStream().CopyToAsync(dstStream.AsStreamForWrite());
					await RegisterNoteAsync(dstNoteId, tempFile.Ref, cancellationToken);
				}
			}
			finally
			{
				await tempFile.DisposeAsync();
			}
		}

        /// <summary>
        /// このドキュメント書類のページ注釈層に指定されたフレームインデックスのサムネイルをリモートサーバーから取得します。
        /// </summary>
        /// <remarks>
        /// ダウンロードしたサムネールはキャッシュに保存され、ローカルストレージに保存して、このユーザーコンテキストを終了した後も再利用できるようにします。
        /// </remarks>
        /// <param name="document">サムネイルを参照するドキュメント書類。</param>
        /// <param name="size">参照のヒントとして使用されるサムネイルのサイズ。</param>
        /// <param name="frameIndex">予め生成されたフレームのインデックス。</param>
        /// <param name="downloadProgress">ダウンロード転送進行状況を報告する進行状況トラッカー。</param>
        /// <param name="cancellationToken">操作をキャンセルするキャンセル トークン。</param>
        /// <returns>ダウンロードしたサムネイル画像の一時ファイルを表すストレージ ファイルを返す非同期タスク。</returns>
        public async Task<StorageFile> TryDownloadDocumentAnnotationThumbnailAsync(SubmittedDocumentInfo document, ThumbnailSize size, uint frameIndex, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            return await RunDownloadAsync(async () =>
            {
                var thumbnailExtension = string.Empty;

                // The file is created without an extension because the real extension is only
                // known from the response headers.
                using (var tempFile = await this.CreateUserTemporaryFileAsync(string.Empty, cancellationToken))
                {
                    // リモートサーバーにクエリして書類の注釈レイヤーを取得します。
                    using (var res = await _remoteClientService.TryDownloadDocumentAnnotationThumbnailAsync(this._signedInUser, document.Document.RemoteId, size, frameIndex, tempFile.Ref, cancellationToken, downloadProgress))
                    {
                        if (res == null)
                        {
                            // 404 は書類が参照されていないかもしれず、これは有効なケースです。
                            // サムネイルが存在しないことをローカル データベースに記録します。
                            using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                            using (var transaction = await connection.BeginTransactionAsync())
                            {
                                // The document row is ensured first because the thumbnail row is
                                // recorded against this document.
                                await this.EnsureLocalDocumentAsync(connection.Connection, document.Document);
                                // An empty extension with generation 0 marks that the server has
                                // no thumbnail for this frame; the row is marked not existing,
                                // which keeps later lookups from asking the server again.
                                await this.EnsureLocalDocumentAnnotationThumbnailAsync(connection.Connection, document.Document, size, frameIndex, string.Empty, 0, notExist: true);
                                await transaction.CommitAsync();
                            }
                            return null;
                        }

                        // 最新の注釈レイヤー ID の一時ファイルを削除せずに保持するローカル データベースのトランザクションを作成します。

                        // HTTP 応答から保存ファイルの拡張子を設定します。
                        string extension;
                        // If the header gives no extension, the empty string set above is kept and
                        // the file is stored without one.
                        if (HttpAccessExtension.TryGetExtensionFromContentDisposition(res.Headers, out extension))
                            thumbnailExtension = extension;

                        long generation;
                        // When the header carries no generation, 0 is stored. A later thumbnail
                        // that does report a generation is then compared against 0.
                        if (!TryGetDocumentGenerationFromContentDisposition(res.Headers, out generation))
                            generation = 0;

                        using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                        using (var transaction = await connection.BeginTransactionAsync())
                        {
                            // The document row is ensured again in this new transaction, because
                            // the 404 branch above returned before reaching here.
                            await this.EnsureLocalDocumentAsync(connection.Connection, document.Document);
                            await this.EnsureLocalDocumentAnnotationThumbnailAsync(connection.Connection, document.Document, size, frameIndex, thumbnailExtension, generation, notExist: false);
                            // The move runs inside the transaction, so a failed move or commit
                            // leaves no database row pointing to a missing file.
                            await _localDataRepository.OverwriteAnnotationThumbnailFileToTemporaryFileAsync(document.Document, tempFile.Ref, thumbnailExtension, size, frameIndex, cancellationToken);
                            await transaction.CommitAsync();
                            // Detach hands the file to the caller so the using block does not
                            // delete it. This runs only after the commit succeeds, so if any
                            // earlier step throws, the temporary file is still cleaned up.
                            return tempFile.Detach();
                        }
                    }
                }
            }, cancellationToken);
        }

        /// <summary>
        /// Returns a thumbnail file for one frame of the document at the given size. Immutable
        /// documents go through a separate path; all others are downloaded, recorded in the local
        /// database and moved into the thumbnail cache.
        /// </summary>
        public async Task<StorageFile> RequestDocumentThumbnailFileAsync(Document document, ThumbnailSize size, UInt32 frameIndex, bool isImmutable, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            if (isImmutable)
            {
                return await GetImmutableDocumentThumbnailFileAsync(document, size, frameIndex, cancellationToken, downloadProgress);
            }

            return await RunDownloadAsync(async () =>
            {
                // The download and the database work run while the remote client's synchronize
                // token is held, and download progress is reported through that token.
                using (var syncToken = _remoteClientService.Synchronize())
                {
                    String thumbnailExtension;
                    Int64 thumbnailGeneration;
                    using (var temporaryFile = CreateTemporaryFile())
                    using (var response = await _remoteClientService.DownloadDocumentThumbnailAsync(_signedInUser, document.RemoteId, size, frameIndex, temporaryFile.Ref, cancellationToken, syncToken.Progress))
                    {
                        // KEEP: This is a temporary hack to support to use '.image' instead of '.pdf'.
                        if (response.Headers.TryGetExtensionFromContentDisposition(out thumbnailExtension))
                        {
                            // The extension is kept in a field, so when the reply carries no
                            // extension the value from an earlier download is reused.
                            _thumbnailExtension = thumbnailExtension;
                        }

                        if (!TryGetDocumentGenerationFromContentDisposition(response.Headers, out thumbnailGeneration))
                        {
                            // A reply without a generation in its headers is recorded as
                            // generation 0.
                            thumbnailGeneration = 0;
                        }

                        // The database rows and the moved file are handled under one locked
                        // connection and transaction, so the transaction only commits after the
                        // file has been moved.
                        using (var handle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                        using (var transaction = await handle.BeginTransactionAsync())
                        {
                            // Ensure the document exists.
                            await EnsureLocalDocumentAsync(handle.Connection, document);

                            // Update the thumbnail.
                            await EnsureLocalDocumentThumbnailAsync(handle.Connection, document, size, frameIndex, _thumbnailExtension, thumbnailGeneration);

                            // Make the downloaded PDF as a thumbnail.
                            await _localDataRepository.MoveToDocumentThumbnailFolderAsync(document, temporaryFile.Ref, _thumbnailExtension, size, frameIndex, cancellationToken);

                            // Commit the changes.
                            await transaction.CommitAsync();

                            // The downloaded files should be the temporary files.
                            return temporaryFile.Detach();
                        }
                    }
                }
            }, cancellationToken);
        }


        /// <summary>
        /// ドキュメントのサムネイルをダウンロードして、ローカルのキャッシュに反映します。
        /// </summary>
        [
            DebuggerStepThrough
        ]
        private async Task<StorageFile> DownloadDocumentThumbnailAsync(Document document, ThumbnailSize size, uint frameIndex, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            // The token is keyed by document, size and frame, so only one download for the same
            // thumbnail runs at a time while downloads of other thumbnails proceed.
            using (var syncToken = _documentThumbnailDownloadSyncContext.GetToken(key: new ThumbnailKey(document.LocalId, size, frameIndex), progress: downloadProgress, argumentFactory: null))
            using (await ConcurrentRestrictor.WaitAsync(semaphore: syncToken.Semaphore, cancellationToken: cancellationToken))
            {
                // A caller that waited on the semaphore may find the thumbnail already saved by
                // the previous holder and return it without downloading again.
                var cache = await TryGetDocumentThumbnailFileCacheAsync(document, size, frameIndex, cancellationToken);
                if (cache != null)
                {
                    return cache.Item1;
                }

                var thumbnailExtension = String.Empty;
                // The downloaded image goes to a temporary file that is released when this block
                // finishes.
                return await Awaitables.Using(async () => await _localDataRepository.CreateUserTemporaryFileAsync(thumbnailExtension, cancellationToken))
                    .ProcessAsync<StorageFile>(async (tempFile) =>
                {
                    using
                    (
                        var responseInfo = await _remoteDataRepository.DownloadFileAsync(path: $"/userdata/{document.Cover.Id}", destination: tempFile, downloadProgress: null, cancellationToken: cancellationToken)
                    )
                    using (var tempFileStream = await tempFile.OpenForReadAsync())
                    {
                        // With an empty extension the decoder falls back to the JPEG decoder id;
                        // the PNG id is used only if that id is null.
                        var source = await BitmapDecoder.CreateAsync(
                            stream: tempFileStream,
                            decoderId: Imaging.Pages.IsSupportedFileExtension(thumbnailExtension)
                            ? Imaging.Pages.GetCanvasDecoderIds(thumbnailExtension)
                            : (BitmapDecoder.JpegDecoderId as Guid?) ?? BitmapDecoder.PngDecoderId);
                        using
                        (
                            var converted = await
                                Imaging.Pages.ConvertToThumbnailAsync(bitmap: source, thumbnailSize: size.ToInt32())
                        )
                        using (var convertedStream = converted.AsStream().AsInputStream())
                        {
                            // サムネイルをローカルの一時ファイルキャッシュに保存します。
                            await UpdateDocumentThumbnailCacheAsync(document, convertedStream.AsStreamForRead(), frameIndex, size, cancellationToken);
                        }
                    }

                    // The result is read back through the cache lookup, so the caller gets the
                    // file recorded in the database, or null if it could not be found.
                    return
                    (
                        await TryGetDocumentThumbnailFileCacheAsync(document: document, size: size, frameIndex: frameIndex, cancellationToken: cancellationToken)
                    )?.Item1;
                });
            }
        }

        public async Task UploadNoteBodyAsync(LocalNote localNote, CardClip cardClip, IProgress<AmountOfDataTransferred> progress, CancellationToken cancellationToken)
        {
            // Logs the version transition before the increment, so it reads as old → new.
            Log.DebugFormat(Log.Current(), "Uploading Note Body {0}({1} / {2}) Version {3} → {4}", localNote.Name, localNote.LocalId, localNote.RemoteId, localNote.Version, localNote.Version + 1);

            // 更新後のバージョンをノートファイルに記載（このメソッド終了時点で通信が終わっている可能性があるため）
            localNote.Version++;

            // The temporary note file is disposed after ProcessAsync finishes, so the upload must
            // complete inside the callback while the path is still valid.
            await Awaitables.Using(() =>
            {
                // 常に新規のファイルを最初から書き込む
                return NoteFileSerializer.WriteNoteFileWithoutAssetAsync(localNote, cardClip.Cards.ToList(), SessionReservedFolderName.NoteUploadTemporary);
            }).ProcessAsync(async file =>
            {
                // The version was bumped before the file was written, so the published version
                // matches the one recorded inside the uploaded file.
                await _notePublishConduit.PublishNoteFileAsync(file.Path, localNote.RemoteVisibility, localNote.Version, progress, cancellationToken);
            });

            Log.DebugFormat(Log.Current(), "Uploaded Note Body {0}({1} / {2})", localNote.Name, localNote.LocalId, localNote.RemoteId);
        }

		private async Task<StorageFile> DownloadDocumentAnnotationThumbnailAsync(Document document,
			ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken,
			IProgress<AmountOfDataTransferred> downloadProgress = null)
		{
			var syncToken = this.SyncObject.GetSyncToken(new CriticalizeTaskContext("DocumentAnnotationThumbnail download : " + document.NativePath, "DocumentAnnotationThumbnail download", TaskCategory.Unspecified));

			// Stays null when Content-Disposition gives no extension, and is stored and passed on
			// as null.
			string thumbnailExtension = null;

			using (var tempFile = new TemporaryFile(cancellationToken))
			using (var response = await this._remoteClientService.TryDownloadDocumentAnnotationThumbnailAsync(this._signedInUser, document.RemoteId, size, frameIndex,
				tempFile.Ref, cancellationToken, syncToken.Progress))
			{
				// A null response means the server has no thumbnail for this frame, so a "none"
				// row is stored with an empty extension and generation zero.
				if (response == null)
				{
					using (var handle = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
					using (var transaction = await handle.BeginTransactionAsync())
					{
						// The document row is ensured first in the same transaction so the
						// thumbnail row always has a parent.
						await this.EnsureLocalDocumentAsync(handle.Connection, document);

						await this.EnsureLocalDocumentAnnotationThumbnailAsync(handle.Connection, document, size, frameIndex, String.Empty, 0, true);

						await transaction.CommitAsync();
					}

					return null;
				}

				string extension;
				if (response.Headers.TryGetExtensionFromContentDisposition(out extension))
				{
					thumbnailExtension = extension;
				}

				long documentGeneration;
				// A missing generation in Content-Disposition is recorded as zero, not treated as
				// a failure.
				if (!TryGetDocumentGenerationFromContentDisposition(response.Headers, out documentGeneration))
				{
					documentGeneration = 0;
				}

				{
					using (var handle = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
					using (var transaction = await handle.BeginTransactionAsync())
					{
						await this.EnsureLocalDocumentAsync(handle.Connection, document);

						await this.EnsureLocalDocumentAnnotationThumbnailAsync(handle.Connection, document, size,
							frameIndex, thumbnailExtension, documentGeneration, false);

						// The file move sits inside the transaction, so if it throws, the
						// thumbnail row is never committed.
						await this._localDataRepository.OverwriteAnnotationThumbnailFileToTemporaryFileAsync(
							document,
							tempFile.Ref, thumbnailExtension, size,	frameIndex, cancellationToken);

						await transaction.CommitAsync();

						// Detach runs only after the commit, so the TemporaryFile no longer owns
						// the file and does not delete it on dispose.
						return tempFile.Detach();
					}
				}
			}
		}

        public async Task CreateDocumentAnnotationThumbnailAsync(long documentId, int page, IProgress<AmountOfDataTransferred> progress, CancellationToken cancellationToken)
        {
            var inkLayerFactory = new DXInkLayerFactory(
                InkDatabase.GetFromDocument(documentId),
                page,
                DravoNia.Foundation.Resolver.Resolve<IDXModelRepresenter>(),
                DravoNia.Foundation.Resolver.Resolve<IUserTemporaryFileFactory>());

            try
            {
                 var card = await this.GetDocumentAnnotationAsync(documentId, page, cancellationToken);

                using (var tempFile = await this.CreateUserTemporaryFileAsync(".png", cancellationToken))
                {
                    // Render and upload failures are swallowed, but cancellation during the card
                    // lookup above still reaches the caller.
                    try
                    {
                        using (var stream = await tempFile.Ref.OpenAsync(FileAccessMode.ReadWrite).AsTask(cancellationToken))
                        {
                            // Always renders at the regular size, whatever size callers later ask
                            // for when downloading.
                            await DXCardRenderer.RenderThumbnailToStreamAsync(new DXImageRendererHost(), Enumerable.Repeat(inkLayerFactory, 1), card.Content.Size, ThumbnailSize.Medium, DXImageContainerFormats.Png, stream, cancellationToken);
                            await stream.FlushAsync().AsTask(cancellationToken);
                        }

                        // Uses the generation from the same factory that rendered the image, so
                        // the uploaded thumbnail is tagged with the ink state it was drawn from.
                        await _remoteClientService.UpdateDocumentAnnotationThumbnailAsync(this._signedInUser, documentId, page, inkLayerFactory.Generation, tempFile.Ref, cancellationToken, progress);
                    }
                    catch
                    {   // サムネイルの自動更新失敗時は何もエラーの通知を行いません。
                    }
                }
            }
            finally
            {
                // Disposed in finally because the factory is created before the awaits that can
                // throw.
                inkLayerFactory.Dispose();
            }
        }

        // From UserContext.NoteCreation.cs: CloneCourseNoteAsync's download of a newer remote note, another
        // version (a remote data spool service, RemoteDataUniqueKey, RemoteContentKind and
        // GetNoteFileWithSpoolAsync exist nowhere); the built body downloads it with DownloadNoteAsync
        // and _DownloadCardClipAsync, as UpdateEntityAndFile (.NoteEntityAndFileUpdate) does.
                            await RunDownloadAsync(async () =>
                            {
                                using (var remoteHandle = await _remoteDataSpoolService.LockSpoolAsync(cancellationToken))
                                {
                                    // The same head version is passed for all three version
                                    // fields, so the request names exactly that one version.
                                    var key = new RemoteDataUniqueKey(
                                        RemoteContentKind.Note,
                                        noteCourseView.RemoteNoteId,
                                        headVersion,
                                        headVersion, headVersion);
                                    await _remoteClientService.GetNoteFileWithSpoolAsync(remoteHandle, key, downloadProgress, cancellationToken);
                                    StorageFile remoteFile = remoteHandle.Cache.GetNextFile();
                                    await this.ReadAndWriteNoteFileWithoutCheckCompatibilityAsync(remoteFile, copy.LocalId, cancellationToken);
                                    // The spooled file is cleared only after its content has been
                                    // written into the copy, so the spool cache does not keep the
                                    // download.
                                    remoteHandle.Cache.ClearFiles();
                                    await remoteHandle.Cache.ClearCacheAsync();
                                }
                            }, cancellationToken);
    }
}
