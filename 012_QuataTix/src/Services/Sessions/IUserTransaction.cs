/*
 * The transaction object returned by IUserContext.BeginTransactionAsync exposes the signed-in
 * user, temporary files, asset lookup and registration from a StorageFile, and thumbnail placement
 * per size and frame index. It also has a CommitAsync without a token, and it extends
 * IAsyncDisposable, so the holder disposes it.
 */
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Assets;
using QuataTix.Models.Remote;
using Windows.Storage;

namespace QuataTix.Services.Sessions
{
    public interface IUserTransaction : IAsyncDisposable
    {
        ISignedInUser SignedInUser { get; }

        Task<TemporaryFile> CreateUserTemporaryFileAsync(string extension, CancellationToken cancellationToken);

        Task<Asset?> FindAssetFromLocalFileAsync(StorageFile file, CancellationToken cancellationToken);

        Task<Asset> RegisterLocalAssetFileAsync(StorageFile file, string description, CancellationToken cancellationToken);

        Task<Asset> RegisterAndMoveToLocalAssetFolderAsync(StorageFile file, string description, CancellationToken cancellationToken);

        /// <summary>
        /// Unlike its neighbours, this lacks the Async suffix and a cancellation token, and it may
        /// yield null.
        /// </summary>
        Task<string?> TryGetAssetThumbnailExtension(Asset asset, ThumbnailSize size, uint frameIndex);

        Task<string> MoveToUserAssetThumbnailFolderAsync(Asset asset, StorageFile file, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken);

        Task CommitAsync();
    }
}
