using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Pdf;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Assets;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Thumbnails;
using QuataTix.Services.Local;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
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
    }
}
