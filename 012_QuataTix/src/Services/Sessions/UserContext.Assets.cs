using Bing.Maps;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Models.Documents;
using QuataTix.Models.Local.Entities;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;
using DravoNia.Foundation;
using DravoNia.UI;
using Windows.Devices.Geolocation;
using Windows.Foundation;
using Windows.Graphics.Display;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;
using Windows.System;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using ThumbnailTuple = System.Tuple<Windows.Storage.StorageFile, long>;

namespace QuataTix.Services.Sessions
{
	public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
	{
        #region ドキュメントサムネイル
        /// <summary>
        /// <para>指定されたドキュメントのキャッシュから指定されたサイズ、フレーム番号のサムネイル画像ファイルを取得する。サムネイルが存在しない場合はnullを返す。</para>
        /// </summary>
        /// <param name="document">検索対象のドキュメント。</param>
        /// <param name="size">検索対象のサムネイルサイズ。</param>
        /// <param name="frameIndex">検索対象のフレーム番号。</param>
        /// <returns>指定されたドキュメントのサムネイル画像ファイルおよび世代のタプル。サムネイル画像が存在しない場合はnull。</returns>
        [DebuggerStepThrough]
        private async Task<ThumbnailTuple> TryGetDocumentThumbnailFileCacheAsync(Document document, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
        {
            using (var db = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                // The row is matched on local document id, frame index and size; the connection
                // stays locked for the whole lookup so the row cannot change between the check and
                // the delete below.
                var stored = await db.Connection.FindAsync<LocalDocumentThumbnail>(entry => entry.LocalDocumentId == document.LocalId && entry.FrameIndex == (int)frameIndex && entry.ThumbnailSize == size);
                if (stored is null)
                {
                    return null;
                }

                // The file name depends on the stored extension, so the row must be read before
                // the file can be located.
                var file = await _localDataRepository.TryGetDocumentThumbnailFileAsync(document, stored.Extension, size, frameIndex, cancellationToken);
                if (file is null)
                {
                    // A row whose image file no longer exists is removed, so the next call sees no
                    // cache entry and downloads the thumbnail again.
                    using (var transaction = await db.BeginTransactionAsync())
                    {
                        await db.Connection.DeleteAsync<LocalDocumentThumbnail>(stored.LocalId);
                        await transaction.CommitAsync();
                    }

                    return null;
                }

                using (var transaction = await db.BeginTransactionAsync())
                {
                    // The thumbnail is returned only after the owning document row is ensured in
                    // the same transaction.
                    await EnsureLocalDocumentAsync(db.Connection, document);
                    await transaction.CommitAsync();

                    // Item2 is the stored generation of the thumbnail, returned with the file.
                    return Tuple.Create(file, stored.Generation);
                }
            }
        }
        #endregion
    }
}
