/*
 * Builds the image files used to share a group of asset files, preferring stored medium
 * thumbnails. For a PDF, each page yields one file: either its stored thumbnail or a newly
 * rendered BMP, which is then stored as that page's thumbnail. Any other file type yields at most
 * the single frame-0 thumbnail.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Publishes;
using QuataTix.Logic.Models.Remote.Entities;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Remote;
using Windows.Data.Pdf;
using Windows.Graphics.Imaging;
using Windows.Storage;

namespace QuataTix.Logic.Services.Sessions
{


    public sealed partial class UserContext : DravoNia.Foundation.IAsyncDisposable
    {
        async Task<IEnumerable<StorageFile>> IUserTemporaryFileFactory.CreateSharingFilesAsync( IStorageFile file, IGrouping<Guid, AssetFile> groupingAssets, CancellationToken cancellationToken )
        {
            var thumbnailAssets = groupingAssets.Where( entry => entry.HasThumbnail ).Distinct( new LocalAssetFileEqualityComparer() );
            // Keyed by frame index so each PDF page can find its asset. ToDictionary throws if two
            // distinct assets share a frame index.
            var assetFileDictionary = thumbnailAssets.ToDictionary( entry => entry.FrameIndex );
            // If no asset file has a thumbnail, nothing is shared, even for a PDF.
            if ( assetFileDictionary.Count <= 0 )
            {
                return Enumerable.Empty<StorageFile>();
            }

            if ( string.Equals( file.FileType, ".pdf", StringComparison.OrdinalIgnoreCase ) )
            {
                // Rendered pages are stored under the group's first asset, not under the asset for
                // that frame.
                var firstAsset = groupingAssets.First().Asset;
                var pdf = await PdfDocument.LoadFromFileAsync( file ).AsTask( cancellationToken );
                var max = pdf.PageCount;
                var list = new List<StorageFile>();
                for ( var i = 0u; i < max; i++ )
                {
                    AssetFile currentAsset;
                    // A page with no thumbnail asset, no database row, or no stored file is
                    // rendered below. The lock is released when its using block ends, so rendering
                    // happens without it.
                    if ( assetFileDictionary.TryGetValue( i, out currentAsset ) )
                    {
                        using ( var connectionHandle = await _localDatabaseService.LockConnectionAsync( cancellationToken ) )
                        {
                            var localAssetThumbnail = await connectionHandle.Connection.FindAssetThumbnailAsync( currentAsset.Asset.LocalId, (int)i, ThumbnailSize.Medium );
                            if ( localAssetThumbnail != null )
                            {
                                var storageFile = await _localDataRepository.TryGetAssetThumbnailFileAsync( currentAsset.Asset, localAssetThumbnail.Extension, ThumbnailSize.Medium, i, cancellationToken );
                                if ( storageFile != null )
                                {
                                    list.Add( storageFile );
                                    // Skips rendering because the stored thumbnail already covers
                                    // this page.
                                    continue;
                                }
                            }
                        }
                    }

                    using ( var page = pdf.GetPage( i ) )
                    {
                        using ( var fullSizeStream = new Windows.Storage.Streams.InMemoryRandomAccessStream() )
                        {
                            var options = new PdfPageRenderOptions();
                            options.BitmapEncoderId = BitmapEncoder.BmpEncoderId;
                            await page.RenderToStreamAsync( fullSizeStream, options );
                            await fullSizeStream.FlushAsync();
                            // The stream is rewound after rendering so the temporary file is
                            // written from the first byte.
                            fullSizeStream.Seek( 0 );
                            await Awaitables.Using( () => _macFactory.CreateTemporaryLocalAssetFile( firstAsset, fullSizeStream.AsStreamForRead(), ".bmp" ) ).ProcessAsync(
                                async temporaryFile =>
                                {
                                    // The page index is the frame index, so the next call for this
                                    // page can find the stored thumbnail.
                                    var storageFile = await _localDataRepository.PutAssetThumbnailFileAsync( temporaryFile.ToLocalFile(), firstAsset, ThumbnailSize.Medium, i, cancellationToken );
                                    list.Add( storageFile );
                                } );
                        }
                    }
                }
                return list;
            }
            else
            {
                // A non-PDF file shares only when exactly one frame has a thumbnail and that frame
                // is 0. For example, one thumbnail at frame 2 returns empty.
                if ( assetFileDictionary.Count != 1 )
                {
                    return Enumerable.Empty<StorageFile>();
                }

                var first = assetFileDictionary.First();
                var asset = first.Value;
                if ( asset.FrameIndex != 0 )
                {
                    return Enumerable.Empty<StorageFile>();
                }

                // A missing database row or a missing file returns empty rather than rendering,
                // because only PDFs are rendered here.
                using ( var localConnectionHandle = await _localDatabaseService.LockConnectionAsync( cancellationToken ) )
                {
                    var localAssetThumbnail = await localConnectionHandle.Connection.FindAssetThumbnailAsync( asset.Asset.LocalId, (int)asset.FrameIndex, ThumbnailSize.Medium );
                    if ( localAssetThumbnail == null )
                    {
                        return Enumerable.Empty<StorageFile>();
                    }

                    var storageFile = await _localDataRepository.TryGetAssetThumbnailFileAsync( asset.Asset, localAssetThumbnail.Extension, ThumbnailSize.Medium, asset.FrameIndex, cancellationToken );
                    if ( storageFile == null )
                    {
                        return Enumerable.Empty<StorageFile>();
                    }

                    return new[] { storageFile };
                }
            }
        }
    }
}
