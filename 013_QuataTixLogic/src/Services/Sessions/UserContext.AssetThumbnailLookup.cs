/*
 * For a PDF, builds one large thumbnail file per page. Each page is first looked up in the local
 * database and the local data repository. A page with no stored thumbnail is rendered to an
 * in-memory bitmap, shrunk to fit the large thumbnail area as a JPEG in a user temporary file, and
 * moved into the asset's thumbnail folder. Other file types only get an existing stored thumbnail
 * at index 0, and nothing is generated for them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Pdf;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Streams;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.Services.Local;
using Models = QuataTix.Logic.Models;

namespace QuataTix.Logic.Services.Sessions
{
    partial class UserContext
    {
        /// <summary>
        /// ドキュメントに対応するアセットのサムネイルファイルを取得します。
        /// </summary>
        /// <param name="asset">サムネイルを取得するアセット。</param>
        /// <param name="file">検索に利用するドキュメントファイル。</param>
        /// <param name="cancellationToken">キャンセリングトークン。</param>
        /// <returns>検索したサムネイルファイルの一覧。</returns>
        async Task<IEnumerable<StorageFile>> IAssetResolver.FindAssetThumbnailsAsync(Models.Assets.Asset asset, IStorageFile file, CancellationToken cancellationToken)
        {
            // The comparison ignores case, so ".PDF" takes this branch too.
            if (String.Equals(file.FileType, ".pdf", StringComparison.OrdinalIgnoreCase))
            {
                var pdf = await PdfDocument.LoadFromFileAsync(file).AsTask(cancellationToken);

                var count = pdf.PageCount;
                var list = new List<StorageFile>();
                // The page index is a uint for GetPage and is cast to int for the database lookup.
                // With 3 pages, indices 0, 1 and 2 fill the list in page order.
                for (var i = 0u; i < count; i++)
                {
                    // The connection lock covers only the lookup. The using scope ends before
                    // rendering, so the lock is not held while a page is rendered.
                    using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                    {
                        var thumbnail = await connection.Connection.FindAssetThumbnailAsync(asset.LocalId, (int)i, ThumbnailSize.Large);
                        if (thumbnail != null)
                        {
                            var file2 = await _localDataRepository.TryGetAssetThumbnailFileAsync(asset, thumbnail.Extension, ThumbnailSize.Large, i, cancellationToken);
                            if (file2 != null)
                            {
                                list.Add(file2);
                                // Skips rendering for this page; leaving the using block releases
                                // the connection first.
                                continue;
                            }
                        }
                    }

                    var page = pdf.GetPage(i);
                    try
                    {
                        using (var fullSizeStream = new InMemoryRandomAccessStream())
                        {
                            var options = new PdfPageRenderOptions();
                            // The full-size page is rendered as BMP so that it is only
                            // JPEG-encoded once, at the thumbnail size.
                            options.BitmapEncoderId = BitmapEncoder.BmpEncoderId;
                            await page.RenderToStreamAsync(fullSizeStream, options);
                            await fullSizeStream.FlushAsync();
                            // Rendering leaves the stream position at its end, so it is rewound
                            // before FitWithinAreaAsync reads it.
                            fullSizeStream.Seek(0);

                            await Awaitables.Using(() => this.CreateUserTemporaryFileAsync(".jpg", cancellationToken)).ProcessAsync(async tempFile =>
                                {
                                    using (var s = await tempFile.Ref.OpenAsync(FileAccessMode.ReadWrite).AsTask(cancellationToken))
                                    {
                                        await ImageUtils.FitWithinAreaAsync(QuataTix.Logic.Models.Thumbnails.ThumbnailSpecifications.GetThumbnailArea(ThumbnailSize.Large), fullSizeStream, BitmapEncoder.JpegEncoderId, s, cancellationToken);
                                        await s.FlushAsync();
                                    }

                                    // The page index i is the same index that
                                    // TryGetAssetThumbnailFileAsync uses, so later calls find this
                                    // file instead of rendering again.
                                    await this.MoveToUserAssetThumbnailFolderAsync(asset, tempFile.Ref, ThumbnailSize.Large, i, cancellationToken);
                                    // The file is added only after it has been moved into the
                                    // thumbnail folder.
                                    list.Add(tempFile.Detach());
                                });
                        }
                    }
                    finally
                    {
                        // Runs in finally so the page is disposed even if rendering or resizing
                        // throws.
                        page.Dispose();
                    }
                }

                // On success the list holds one file per page.
                return list;
            }
            else
            {
                using (var lockConnection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                {
                    // Only index 0 is checked, and no thumbnail is generated here.
                    var thumbnail = await lockConnection.Connection.FindAssetThumbnailAsync(asset.LocalId, 0, ThumbnailSize.Large);
                    if (thumbnail != null)
                    {
                        var file2 = await _localDataRepository.TryGetAssetThumbnailFileAsync(asset, thumbnail.Extension, ThumbnailSize.Large, 0, cancellationToken);
                        if (file2 != null)
                        {
                            return new[] { file2 };
                        }
                    }
                }

                // Returned when there is no database record or no stored file.
                return Enumerable.Empty<StorageFile>();
            }
        }
    }
}
