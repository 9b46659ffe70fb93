using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Pdf;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Streams;
using DravoNia.Foundation;
using QuataTix.Models.Assets;
using QuataTix.Models.Cards;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Publishes;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext
        : IAsyncDisposable,
          IUserContext,
          IUserTemporaryFileFactory,
          ISignedInToken,
          IResourceResolver,
          IAssetResolver,
          IDocumentResolver,
          IDocumentPublisher
    {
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
    }
}
