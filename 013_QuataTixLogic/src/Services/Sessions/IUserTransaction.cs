/*
 * Declares an asynchronously disposable unit of work bound to a signed-in user. Through it, local
 * files are looked up or registered as Assets, and thumbnail files are placed by asset, size and
 * frame index. CommitAsync takes no cancellation token.
 */
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Remote;
using DravoNia.Foundation;
using DravoNia.UI;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;

namespace QuataTix.Logic.Services.Sessions
{
    public interface IUserTransaction : IAsyncDisposable
    {
        ISignedInUser SignedInUser { get; }

        Task<TemporaryFile> CreateUserTemporaryFileAsync(
            string extension, 
            CancellationToken cancellationToken
            );

        Task<Asset> FindAssetFromLocalFileAsync(
            StorageFile file, 
            CancellationToken cancellationToken
            );

        Task<Asset> RegisterLocalAssetFileAsync(
            StorageFile file,
            string description,
            CancellationToken cancellationToken
            );

        Task<Asset> RegisterAndMoveToLocalAssetFolderAsync(
            StorageFile file,
            string description,
            CancellationToken cancellationToken
            );

        /// <summary>
        /// Uses the same asset, size and frame-index triple as MoveToUserAssetThumbnailFolderAsync
        /// but, unlike it, takes no CancellationToken.
        /// </summary>
        Task<string> TryGetAssetThumbnailExtension(
            Asset asset,
            ThumbnailSize size,
            uint frameIndex
            );

        Task<string> MoveToUserAssetThumbnailFolderAsync(
            Asset asset,
            StorageFile file,
            ThumbnailSize size,
            uint frameIndex,
            CancellationToken cancellationToken
            );
        Task CommitAsync();
    }
}
