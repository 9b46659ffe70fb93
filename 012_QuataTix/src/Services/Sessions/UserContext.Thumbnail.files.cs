using System;
using System.Linq;
using System.Threading;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Assets;
using QuataTix.Models.Thumbnails;
using QuataTix.Services.Local;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Data.Pdf;
using Windows.Graphics.Imaging;
using Windows.Storage;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext
    {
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
    }
}
