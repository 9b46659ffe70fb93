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
        /// Reads a generation counter from the download's Content-Disposition file name, which is
        /// split on '_' after the extension is dropped. For "5_12.jpg" the portions are "5" and
        /// "12", so generation becomes 12. It returns false with generation 0 when the header is
        /// absent or unparsable, when there are fewer than two portions, or when the first portion
        /// is not an integer.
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
            // A first portion below 3 is rejected even when the second portion would parse.
            // "2_12.jpg" yields false and 0.
            if (v < 3)
            {
                generation = 0;
                return false;
            }
            // On a parse failure, TryParse itself leaves generation at 0, so this branch needs no
            // explicit reset.
            if (!Int64.TryParse(portions[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out generation))
            {
                return false;
            }

            return true;
        }

        CardClip CreateDocumentData(IEnumerable<ICard> cards)
        {
            return CardClip.From(cards, _signedInUser.PersonalUser.ToTag());
        }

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

        async Task<CardClip> GetDocumentBodyAsync(long documentRemoteId, CancellationToken cancellationToken,
                                                  IProgress<AmountOfDataTransferred> downloadProgress = null)
        {
            var document = await TryResolveDocumentAsync(documentRemoteId, cancellationToken);
            if (document == null)
            {
                // The document is downloaded only when no local row exists. A second lookup that
                // still finds nothing returns null instead of throwing.
                await EnsureDocumentAsync(documentRemoteId, cancellationToken, downloadProgress);

                document = await TryResolveDocumentAsync(documentRemoteId, cancellationToken);
                if (document == null)
                {
                    return null;
                }
            }

            return await GetDocumentBodyAsync(document, cancellationToken, downloadProgress);
        }

        void SetDocumentTag(long documentId, long authorId, DocumentAttachment attachment, CardClip documentData)
        {
            // Without attachment capability, tags are still written but carry
            // DocumentAttachment.Nothing.
            if (!_signedInUser.GetCapabilities().IsDocumentAttachmentSupported)
            {
                attachment = DocumentAttachment.Nothing;
            }

            // The series head is the card with no Prev. Pages are numbered from 0 along the
            // series, so the third card gets page number 2. An empty clip sets no tags.
            var firstCard = documentData.Where(entry => entry.Socket == null).ToList().FirstOrDefault();

            if (firstCard != null)
            {
                var pageNumber = 0;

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
            SetDocumentTag(document.Id, authorId, attachment, documentData);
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
            var documentData = await GetDocumentBodyAsync(documentRemoteId, cancellationToken, downloadProgress);
            // The tag uses the remote id passed in, not a local id. A null body from an unresolved
            // document fails inside SetDocumentTag.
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
            return await GetDocumentBodyAsync(document, cancellationToken, downloadProgress);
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
        #region ViewerDataser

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

            // After a miss, exactly one download is attempted and the cache is checked again. A
            // second miss returns null instead of retrying.
            await UpdateDocumentThumbnailAsync(document.Id, (int)frameIndex, cancellationToken, downloadProgress);

            cached = await TryGetDocumentThumbnailFileCacheAsync(document, size, frameIndex, cancellationToken);
            return cached?.Item1;
        }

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

            try
            {
                var cached = await TryGetDocumentThumbnailFileCacheAsync(document, size, frameIndex, cancellationToken);
                if (cached != null)
                {
                    return cached.Item1;
                }

                await UpdateDocumentThumbnailAsync(document.Id, (int)frameIndex, cancellationToken, downloadProgress);

                cached = await TryGetDocumentThumbnailFileCacheAsync(document, size, frameIndex, cancellationToken);
                return cached?.Item1;
            }
            catch (FileNotFoundException)
            {
                // 存在しない場合はサムネイルを生成しない。
            }

            return null;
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

        public async Task<StorageFile> GetDocumentThumbnailSnapshotFileAsync(Document document, long snapshotId, ThumbnailSize size, uint frameIndex,
                                                                     CancellationToken cancellationToken,
                                                                     IProgress<AmountOfDataTransferred> downloadProgress = null)
        {
            var file =
                await TryGetDocumentThumbnailSnapshotFileCacheAsync(document, snapshotId, size, frameIndex,
                                                                    cancellationToken);
            if (file != null)
            {
                return file;
            }

            // The size and frame index are forwarded; null extension and -1 generation are passed
            // as they stand.
            await UpdateDocumentThumbnailSnapshotAsync(
                document.Id, snapshotId, size, frameIndex, null, -1L, cancellationToken, downloadProgress);

            return await TryGetDocumentThumbnailSnapshotFileCacheAsync(document, snapshotId, size, frameIndex,
                                                                       cancellationToken);
        }
        #endregion
    }
}
