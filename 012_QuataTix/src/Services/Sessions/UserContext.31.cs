using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Models.Cards;
using QuataTix.Models.Local.Entities;
using QuataTix.Services.Local;
using QuataTix.Serializing;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel.Background;
using Windows.Globalization.Fonts;
using Windows.Graphics.Display;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Popups;
using DravoNiaDX;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext : IDocumentResolver, IDocumentPublisher, IResourceResolver, IAssetResolver, ISignedInToken, IUserTemporaryFileFactory, IUserContext, IAsyncDisposable
    {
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
                // ProcessAsync finishes, including on failure or cancellation.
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
                            // Update mode is used because the archive is read in place from the
                            // downloaded file.
                            using (var metadataArchive = new ZipArchive(workStream.AsStreamForRead(), ZipArchiveMode.Update))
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
                                }
                            }
                        }
                    });
            }
        }

        /// <summary>
        /// Builds a fresh archive holding one "body" entry with the serialized clip, which is the
        /// layout ReadClipAsync expects.
        /// </summary>
        private async Task<TemporaryFile> RecreateClipToTempFromStorageFile(CardClip clip, CancellationToken cancellationToken)
        {
            return await Awaitables.Using(() => _localDataRepository.CreateUserTemporaryFileAsync(".lnfrompub", cancellationToken))
                .ProcessWithDetachableAsync(async tempDocument =>
                {
                    using (var documentStream = await tempDocument.Ref.Ref.OpenAsync(FileAccessMode.ReadWrite).AsTask(cancellationToken))
                    using (var documentArchive = new ZipArchive(documentStream.AsStreamForWrite(), ZipArchiveMode.Create))
                    {
                        var documentEntry = documentArchive.CreateEntry("body");
                        using (var documentBodyStream = documentEntry.Open())
                        {
                            await CardClipSerializer.SerializeDocumentAsync(clip, documentBodyStream.AsOutputStream(),
                                cancellationToken);
                            // The entry stream is flushed before the archive is disposed, which is
                            // when the archive writes its central directory.
                            await documentBodyStream.FlushAsync(cancellationToken);
                        }
                    }

                    return tempDocument.Detach();
                });
        }

        /// <summary>
        /// Reads a clip from an archive with a "body" entry, the layout written by
        /// RecreateClipToTempFromStorageFile.
        /// </summary>
        private async Task<CardClip> ReadClipAsync(IStorageFile documentFile, CancellationToken cancellationToken)
        {
            using (var documentStream = await documentFile.OpenReadAsync())
            using (var documentArchive = new ZipArchive(documentStream.AsStreamForRead(), ZipArchiveMode.Read, true))
            {
                // GetEntry returns null when the archive has no "body" entry.
                var documentEntry = documentArchive.GetEntry("body");
                using (var documentBodyStream = documentEntry.Open())
                {
                    var clip = await CardClipDeserializer.DeserializeDocumentAsync(
                        documentBodyStream.AsInputStream(),
                        (uint)documentEntry.Length,
                        true,
                        cancellationToken);
                    // Assets are synchronized before the clip is returned, so callers get the clip
                    // with its assets already in sync.
                    await this.SynchronizeAssetInClipAsync(clip, cancellationToken);
                    return clip;
                }
            }
        }
    }
}
